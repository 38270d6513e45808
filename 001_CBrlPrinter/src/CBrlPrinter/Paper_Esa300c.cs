/*
 * Esa300c paper: builds print lines for both pages with the first builder in Factory that accepts
 * the current print style and page 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CBrlPrinter
{
    public class CEsaPaper_Esa300c : CEsaPaper_Base
    {
        public override brlprinter Device { get { return brlprinter.esa300c; } }
        public override bool IsMyPrinter(brlprinter brlp)
        {
            // Only the exact esa300c value matches.
            if (this.Device != brlp) return false;
            return true;
        }
        public override string BrlPrinterName { get { return Device.ToString(); } }


        #region <========= Printable Object  ========>
        private readonly CMakePrintList_Base[] Factory = {
            new CMakePrintListEsa300c_PlusEndOfLine(),
            new CMakePrintListEsa300c_InsertSpaceLine(),
            new CMakePrintListEsa300c_PlusFrameClosed(),
            new CMakePrintListEsa300c_PlusOneLineOfNextPage(),
            new CMakePrintListEsa300c_NormalWithExtendedDots(),
            new CMakePrintListEsa300c_Single25(),
            new CMakePrintListEsa721_RightSide(),
            new CMakePrintListEsa721_UnderSide(),
            new CMakePrintListEsa300c_Normal(),
        };
        #endregion
        public override List<PrintLine> GetPrintLines()
        {
            // Array order sets priority. The fallback is PlusEndOfLine, the first entry, while
            // Normal sits last and is tried only after every other builder refuses.
            var printer = (Factory.FirstOrDefault(d => d.IsMyName(PrintStyle, cpg1)) ?? Factory.First());
            return printer.GetBrlLinesListForPrint(cpg1, cpg2, 21); 
        }
    }
}
