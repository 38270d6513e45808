/*
 * Prints double-sided-capable text pages line by line and sends no paper code. The print style can
 * be toggled between one side and double sided. Each line waits for esa_onoff to return zero, and
 * a line that is blank after trimming is sent as a single space so that the line still advances.
 * Each page ends with a form feed, except space pages.
 */
using System;
using System.IO.Ports;
using RalveTor;

namespace CBrlPrinter
{
    public class CBrlPrinterEsa919 : CBrlPrint_Base
    {
        public override brlprinter Device { get { return brlprinter.esa919; } }
        public override bool IsMyPrinter(brlprinter bp) { if(Device != bp) return false; return true; }
        public override string BrlPrinterName { get { return Device.ToString(); } }
        public override bool Graph { get { return false; } }
        public override bool JTR { get { return true; } }
        public override bool DoubleSided { get { return true; } }
        public override bool SizeA4 { get { return false; } }
        public override bool Density { get { return false; } }
        /// <summary>
        /// OneSide becomes DoubleSided, and any other value becomes OneSide.
        /// </summary>
        public override Style_Print ChangePrintStyle(Style_Print stp)
        {
            Style_Print sp = Style_Print.Style_OneSide;
            if(stp == Style_Print.Style_OneSide)
                sp = Style_Print.Style_DoubleSided;
            return sp;
        }
        public override int PrintBrlPaper(CEsaPaper_Base esapr)
        {
            if (esapr == null) return 0;

            String sptr = " ";
            // 'N' is sent before the space-page check, so space pages also receive it.
            esc_sequence('N');
            if (esapr.IsSpacePage())
            {
                // Returns after one space line, without PrintFf.
                Println(sptr, 1, 1, 1);
                return 1;
            }
            foreach (PrintLine pl in esapr.GetPrintLines())
            {
                while (esa_onoff() != 0)
                {
                    ;
                }
                string ptr = pl.Line.TrimEnd(' ');
                // A blank line is printed as one space, which keeps its vertical position.
                if (ptr.Length == 0)
                {
                    Println(sptr, 1, 1, 0);
                    continue;
                }
                Println(ptr, 1, 1, 0);
                continue;
            }
            PrintFf(1);
            return 1;
        }
    }
}
