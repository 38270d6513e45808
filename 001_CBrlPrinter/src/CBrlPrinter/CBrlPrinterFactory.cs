/*
 * Holds one shared instance of each printer class. It looks up a printer by device value and can
 * list the devices in registration order.
 */
using System.Collections.Generic;
using System.Linq;

namespace CBrlPrinter
{
    public static class CBrlPrinterFactory
    {
        /// <summary>
        /// These instances are static and shared, so every caller asking for the same device gets
        /// the same object and any state it holds.
        /// </summary>
        static CBrlPrint_Base[] BrlPrinters = new CBrlPrint_Base[]
        {
            new CBrlPrinterEsa721(),
            new CBrlPrinterEsa300(),
            new CBrlPrinterEsa300c(),
            new CBrlPrinterEsa300X2(),
            new CBrlPrinterEsa300X2a(),
            new CBrlPrinterEsa919(),
            new CBrlPrinterEsa2000l(),
            new CBrlPrinterTen100(),
        };
        static public CBrlPrint_Base GetBrlPrint(brlprinter bp)
        {
            // An unmatched device falls back to the first entry, the Esa721 printer, so the result
            // is never null.
            return        BrlPrinters.FirstOrDefault(c =>       c.IsMyPrinter(bp)) ??            BrlPrinters.First();
        }
        static public IEnumerable<brlprinter> GetBrlDevice()
        {
            // Devices come out in array order, starting with esa721.
            return BrlPrinters.Select(bp => bp.Device);
        }
    }
}
