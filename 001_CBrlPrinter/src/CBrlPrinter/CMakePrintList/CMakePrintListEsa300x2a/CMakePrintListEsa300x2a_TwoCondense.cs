/*
 * Produces the one-sided print list for the TwoCondense print type by placing the rows of a second
 * page after those of the first and fitting the result to a fixed page length. IsMyName requires
 * the one-sided style and that print type. PageCode returns the 35- or 39-line code matching that
 * length. GetBrlLinesListForPrint joins the two pages, pads or trims the result, and mirrors it
 * for a reversed page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveTor;

namespace CBrlPrinter
{
    public class CMakePrintListEsa300x2a_TwoCondense : CMakePrintList_Base
    {
        /// <summary>
        /// 指定されたスタイルを扱うかどうか
        /// </summary>
        /// <param name="stp"></param>
        /// <param name="cpg"></param>
        /// <returns></returns>
        public override bool IsMyName(Style_Print stp, CPage cpg)
        {
            if (stp != Style_Print.Style_OneSide)
            {
                return false;
            }
            if (GetTypeOfPrint(cpg).Item1 != Type_Print.TwoCondense)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ページ情報コード取得
        /// </summary>
        /// <param name="cpg"></param>
        /// <returns></returns>
        public override BrlPrinterCode PageCode(CPage cpg)
        {
            if (cpg.Cell <= 32)
            {
                return BrlPrinterCode.SingleSided35;
            }
            else
            {
                return BrlPrinterCode.SingleSided39;
            }
        }

        /// <summary>
        /// 製作リストを作る
        /// </summary>
        /// <param name="cpg1"></param>
        /// <param name="cpg2"></param>
        /// <returns></returns>
        public override List<PrintLine> GetBrlLinesListForPrint(CPage cpg1, CPage cpg2, int cr_step = 21)
        {
            // Width 21 is used for both base calls and for every added line, whatever cr_step is.
            List<PrintLine> cpg1_lines = base.GetBrlLinesListForPrint(cpg1, cpg2, 21);
            // If the first page yields nothing, the second page is never read and the empty list
            // is returned.
            if (cpg1_lines.Count() < 1)
            {
                return cpg1_lines;
            }

            string s = new string(' ', cpg1.Cell);
            int row_cnt = ((cpg1.Cell <= 32) ? 35 : 39);
            // The second page's first line is skipped, so its rows continue straight after the
            // first page's lines.
            cpg1_lines.AddRange(base.GetBrlLinesListForPrint(cpg2, null, 21).Skip(1));
            // The joined list is padded with blank lines to 35 lines (32 cells or fewer) or 39,
            // and anything beyond that is then removed, so the result has exactly row_cnt lines.
            // Example: 20 + 19 = 39 lines on a 32-cell page loses its last 4.
            while (cpg1_lines.Count() < row_cnt)
            {
                cpg1_lines.Add(new PrintLine() { Line = s, ULine = s, Width = 21 });
            }
            int l_count = cpg1_lines.Count();
            if (l_count > row_cnt) 
            {
                cpg1_lines.RemoveRange(row_cnt, (l_count - row_cnt));           
            }
           // 印刷順で並び替える
            List<PrintLine> rtlines = new List<PrintLine>();
            // Reversal uses the same rule as the other layouts: Line through chnbrl.Change123_456
            // and reversed, ULine with space turned to '=' and other characters to space, then
            // reversed.
            if (cpg1.PageReverse)
            {
                // 左右反転
                rtlines.AddRange(from l in cpg1_lines
                                 select new PrintLine
                                 {
                                     Line = new string(chnbrl.Change123_456(l.Line.ToList()).ToArray().Reverse().ToArray()),
                                     ULine = new string(l.ULine.Select(d => d == ' ' ? '=' : ' ').Reverse().ToArray()),
                                     Width = 21,
                                 });
            }
            else
            {
                rtlines.AddRange(cpg1_lines);
            }

            return rtlines;
        }
    }
}
