/*
 * Esa300x2a paper: one factory array supplies both the page code and the print lines, with the
 * first builder that accepts the print style and page 1 winning.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CBrlPrinter
{
    public class CEsaPaper_Esa300x2a : CEsaPaper_Base
    {
        public override brlprinter Device { get { return brlprinter.esa300x2a; } }
        public override bool IsMyPrinter(brlprinter brlp)
        {
            if (this.Device != brlp) return false;
            return true;
        }
        public override string BrlPrinterName { get { return Device.ToString(); } }
        public override BrlPrinterCode PageCode()
        {
            // PageCode and GetPrintLines use the same selection, so for the same PrintStyle and
            // page the code comes from the builder that makes the lines. NormalWithExtendedDots is
            // the fallback.
            var printer = (PrintFactory.FirstOrDefault(c => c.IsMyName(PrintStyle, cpg1)) ?? PrintFactory.First());
            return printer.PageCode(cpg1);
        }

        #region <========= Printable Object  ========>
        private readonly CMakePrintList_Base[] PrintFactory = {
            new CMakePrintListEsa300x2A_NormalWithExtendedDots(),
            new CMakePrintListEsa300x2A_DoubleSidedX(),
            new CMakePrintListEsa300x2a_OneCondense(),
            new CMakePrintListEsa300x2a_TwoCondense(),
            new CMakePrintListEsa300x2A_TwoDouble(),
            new CMakePrintListEsa300x2a_SpecialForms(),
        };
        #endregion
        public override List<PrintLine> GetPrintLines()
        {
            var printer = PrintFactory.FirstOrDefault(c => c.IsMyName(PrintStyle, cpg1)) ?? PrintFactory.First();
            return printer.GetBrlLinesListForPrint(cpg1, cpg2, 21);
        }
    }
}
