/*
 * Esa300 paper: picks a line builder from Factory by print style and page 1, then builds the print
 * lines for both pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CBrlPrinter
{
    public class CEsaPaper_Esa300 : CEsaPaper_Base
    {
        public override brlprinter Device { get { return brlprinter.esa300; } }
        public override bool IsMyPrinter(brlprinter brlp)
        {
            if (this.Device != brlp) return false;
            return true;
        }
        public override string BrlPrinterName { get { return Device.ToString(); } }

        #region <========= Printable Object  ========>
        private readonly CMakePrintList_Base[] Factory = {
            new CMakePrintListEsa300_NormalWithExtendedDots(),
            new CMakePrintListEsa721_OneCondense(),
            new CMakePrintListEsa721_TwoCondense(),
            new CMakePrintListEsa721_RightSide(),
            new CMakePrintListEsa721_UnderSide(),
            new CMakePrintListEsa300c_Normal()
        };
        #endregion
        // 印刷手続き GetPrintLines
        public override List<PrintLine> GetPrintLines()
        {
            // The first entry whose IsMyName accepts the style and page wins, so array order sets
            // priority. If none accepts, NormalWithExtendedDots is used.
            var printer = (Factory.FirstOrDefault(d => d.IsMyName(PrintStyle, cpg1)) ?? Factory.First());
            return printer.GetBrlLinesListForPrint(cpg1, cpg2, 21);

        }
    }
}
