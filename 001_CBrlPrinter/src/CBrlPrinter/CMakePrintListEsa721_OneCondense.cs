/*
 * Lays out a one-sided condensed page: every page line is emitted at width 21 and the list is
 * padded with blank lines, while a reversed page has its line order inverted and each non-blank
 * line rotated with chnbrl.RotatePie and mirrored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RalveTor;

namespace CBrlPrinter
{
    public class CMakePrintListEsa721_OneCondense : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, CPage cpg)
        {
            if (stp != Style_Print.Style_OneSide) return false;

            if (GetTypeOfPrint(cpg).Item1 != Type_Print.OneCondense) return false;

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
            int row_cnt = (cpg1.Cell == 32) ? 35 : 37;

            //  行出力
            for (int i = 0; i < cpg1.MaxLine(); i++)
            {
                printLines.Add(new PrintLine { Line = GetBrlLineFromPage(cpg1, i), Width = 21 });
            }
            while (printLines.Count() <= row_cnt) printLines.Add(new PrintLine { Line = space, Width = 21 });

            if (!cpg1.PageReverse) return printLines;
            return Reverse(printLines);
        }
        private List<PrintLine> Reverse(List<PrintLine> pls)
        {
            List<PrintLine> reverses = new List<PrintLine>();
            foreach (PrintLine pl in pls)
            {
                // Blank lines keep their object and width and are only moved to the front.
                if (string.IsNullOrWhiteSpace(pl.Line)) { reverses.Insert(0, pl); continue; }

                List<char> cs = chnbrl.RotatePie(pl.Line.ToList());
                reverses.Insert(0, new PrintLine { Line = new string(cs.ToArray().Reverse().ToArray()), Width = pl.Width });
            }

            return reverses;
        }
    }
}
