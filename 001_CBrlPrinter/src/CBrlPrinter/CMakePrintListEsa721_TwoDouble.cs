/*
 * Builds the print lines for one-sided pages of type TwoDouble. It takes the first 18 rows of the
 * first page (32 cells) or 19 rows (other widths) at width 42, then the same number of rows from
 * an optional second page.
 */
using System.Collections.Generic;
using System.Linq;

using RalveTor;     

namespace CBrlPrinter
{
    public class CMakePrintListEsa721_TwoDouble : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, CPage cpg)
        {
            if (stp != Style_Print.Style_OneSide) return false;

            if (GetTypeOfPrint(cpg).Item1 != Type_Print.TwoDouble) return false;

            return true;
        }
        public override BrlPrinterCode PageCode(CPage cpg)
        {
            // Pages above 32 cells use the 24 code, and all others use the 22 code.
            if (cpg.Cell > 32) return BrlPrinterCode.SingleSided24;
            return BrlPrinterCode.SingleSided22;
        }
        public override List<PrintLine> GetBrlLinesListForPrint(CPage cpg1, CPage cpg2, int cr_step = 21)
        {
            List<PrintLine> printLines = new List<PrintLine>();

            if (cpg1 == null) return printLines;

            string space = new string(' ', cpg1.Cell);

            int end = (cpg1.Cell == 32) ? 18 : 19;

            //  mmmm | nnnn | oooo
            for (int i = 0; i < end; i++)
            {
                printLines.Add(new PrintLine { Line = GetBrlLineFromPage(cpg1, i), Width = 42 });
            }

            if (cpg2 != null)
            {
                List<PrintLine> opl = new List<PrintLine>();

                //  pppp | qqqq | rrrr
                opl.AddRange(base.GetBrlLinesListForPrint(cpg2, null, 42).Take(end));

                printLines.AddRange(NormalReverse(opl));
            }

            return printLines;
        }
    }
}
