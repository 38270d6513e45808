/*
 * Matches the UnderSide style for any page and prints only the first page. Row 0 is replaced by a
 * line of spaces as wide as the cell count, at width 21, followed by rows 1 up to MaxLine at width
 * 42.
 */
using System.Collections.Generic;

using RalveTor;     

namespace CBrlPrinter
{
    public class CMakePrintListEsa721_UnderSide : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, CPage cpg)
        {
            if (stp != Style_Print.Style_UnderSide) return false;
            return true;
        }
        public override BrlPrinterCode PageCode(CPage cpg)
        {
            if (cpg.Cell > 32) return BrlPrinterCode.SingleSided24;
            return BrlPrinterCode.SingleSided22;
        }
        public override List<PrintLine> GetBrlLinesListForPrint(CPage cpg1, CPage cpg2, int cr_step = 21)
        {
            List<PrintLine> printLines = new List<PrintLine>();

            if (cpg1 == null) return printLines;

            string space = new string(' ', cpg1.Cell);
            int end = cpg1.MaxLine();

            //  ''''   | mmmm | nnnn | oooo
            printLines.Add(new PrintLine { Line = space, Width = 21 });
            // Starting at 1 means row 0 is never printed. A page whose MaxLine is 0 or 1 yields
            // only the blank line.
            for (int i = 1; i < end; i++)
            {
                printLines.Add(new PrintLine { Line = GetBrlLineFromPage(cpg1, i), Width = 42 });
            }

            return printLines;
        }
    }
}
