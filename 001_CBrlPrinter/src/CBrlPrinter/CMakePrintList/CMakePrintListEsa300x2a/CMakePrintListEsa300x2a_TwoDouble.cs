/*
 * Builds the print-line list for one-sided pages of the TwoDouble print type, printing two braille
 * pages together. IsMyName picks this builder and PageCode picks a code from the cell width.
 * GetBrlLinesListForPrint interleaves converted, reversed rows of the second page with rows of the
 * first page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveTor;

namespace CBrlPrinter
{
    /// <summary>
    /// 2行同時高低両方印刷
    /// </summary>
    public class CMakePrintListEsa300x2A_TwoDouble : CMakePrintList_Base
    {
        /// <summary>
        /// 指定されたスタイルを扱うかどうか
        /// </summary>
        /// <param name="stp"></param>
        /// <param name="cpg"></param>
        /// <returns></returns>
        public override bool IsMyName(Style_Print stp, CPage cpg)
        {
            // Only the one-sided style can qualify; the TwoDouble type check then decides.
            if (stp != Style_Print.Style_OneSide)
            {
                return false;
            }
            if (GetTypeOfPrint(cpg).Item1 != Type_Print.TwoDouble)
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
            // Pages up to 32 cells wide get SingleSided35, and wider pages get SingleSided39.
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
            // nullってることは無い気がするけど
            List<PrintLine> retlines = new List<PrintLine>();
            // With no first page an empty list is returned, even when cpg2 is given.
            if (cpg1 == null)
            {
                return retlines;
            }

            // A page of 32 cells gives 18 rows, so 1 + 2×17 = 35 lines; a wider page gives 20 rows
            // and 39 lines.
            int row_cnt = cpg1.Cell <= 32 ? 18 : 20;
            // The blank row is the underline for first-page lines and replaces second-page rows
            // when cpg2 is null.
            string empty_line = new string(' ', cpg1.Cell);
            for (int cntp = 0; cntp < row_cnt; cntp++)
            {
                // Row 0 is taken only from cpg1, so cpg2's row 0 is never printed.
                if (cntp == 0)
                {
                    // 1行目（非回転、反転済み想定）
                    string rtls1 = GetBrlLineFromPage(cpg1, cntp);
                    retlines.Add(new PrintLine()
                    {
                        Line = rtls1,
                        ULine = empty_line,
                        Width = cr_step,
                    });
                }
                else
                {
                    string rtls1;
                    if (cpg2 != null)
                    {
                        rtls1 = GetBrlLineFromPage(cpg2, cntp);
                    }
                    else
                    {
                        rtls1 = empty_line;
                    }

                    // The second-page row passes through Change123_456 and its characters are then
                    // reversed, so cells a, b, c come out as c, b, a.
                    rtls1 = new string(chnbrl.Change123_456(rtls1.ToList()).ToArray().Reverse().ToArray());
                    // The converted row is set as both Line and ULine.
                    retlines.Add(new PrintLine()
                    {
                        Line = rtls1,
                        ULine = rtls1,
                        Width = cr_step,
                    });
                    // Each later row adds the cpg2 line first, then the matching cpg1 row.
                    retlines.Add(new PrintLine()
                    {
                        Line = GetBrlLineFromPage(cpg1, cntp),
                        ULine = empty_line,
                        Width = cr_step,
                    });
                }
            }
            // Every line carries cr_step, 21 by default, as its Width.
            return retlines;

        }
    }
}
