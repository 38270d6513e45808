/*
 * Builds the one-sided print list for pages of the Coordinates_Free print type, generating a ruled
 * grid with an axis of marks and one highlighted point from the numbers GetTypeOfPrint returns.
 * IsMyName accepts only that style and type, and PageCode returns the 105- or 117-line code.
 * GetBrlLinesListForPrint passes the tuple's values to Coordinates and mirrors the result for a
 * reversed page. Coordinates first builds a few template strings (axis, ruling and their marked
 * variants), groups them into blocks of equal height, then stacks blocks to fill the page height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveTor;

namespace CBrlPrinter
{
    /// <summary>
    /// 「各種線分申請書」専用クラス
    /// </summary>
    public class CMakePrintListEsa300x2a_SpecialForms : CMakePrintList_Base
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
            bool rt = false;
            // 印刷形態取得
            Type_Print tp = GetTypeOfPrint(cpg).Item1;
            // Only Coordinates_Free is accepted; every other print type leaves rt false.
            switch (tp)
            {
                case Type_Print.Coordinates_Free:
                    rt = true;
                    break;
            }
            return rt;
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
                return BrlPrinterCode.SingleSided105;
            }
            else
            {
                return BrlPrinterCode.SingleSided117;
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
            List<PrintLine> cpg1_lines = null;

            // データ取得 
            // 作る
            Tuple<Type_Print, int, int, int, bool, bool> ppp = GetTypeOfPrint(cpg1);
            // The tuple's Item2 to Item6 are passed on, in order, as stp, XPos, YPos, PgStr and
            // PgLspc.
            switch(ppp.Item1)
            {
                case Type_Print.Coordinates_Free:
                    cpg1_lines = Coordinates(cpg1, ppp.Item2, ppp.Item3, ppp.Item4, ppp.Item5, ppp.Item6);
                    break;
                default:
                    break;
            }

            // 印刷順で並び替える
            List<PrintLine> rtlines = new List<PrintLine>();
            // Mirroring follows the same rule as the condensed layouts: Line through
            // chnbrl.Change123_456 then reversed, ULine inverted between space and '=' then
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

        /// <summary>
        /// 座標リスト生成
        /// </summary>
        /// <param name="cpg"></param>
        /// <param name="stp"></param>
        /// <param name="XPos"></param>
        /// <param name="YPos"></param>
        /// <param name="PgStr"></param>
        /// <param name="PgLspc"></param>
        /// <returns></returns>
        private List<PrintLine> Coordinates(CPage cpg, int stp, int XPos, int YPos, bool PgStr, bool PgLspc)
        {
            int row_cell = cpg.Cell;    // マス数
            // Output height in lines: exactly 32 cells gives 105, any other width 118; the final
            // loop pads up to this count.
            int row_box = (row_cell == 32 ? 105 : 118);    // 枠幅

            List<char> WkList = new List<char>();   // データ用ワーク領域

            string s = new String(' ', row_cell);    //   空白

            // 目盛数および最新値を調整
            if (stp < 3) {stp = 5;}  // デフォルト５

            // StoreEveryOtherDotの判定
            var StoreEveryOtherDot = ((stp % 2) == 0) ? 1 : 0;      // 偶数なら1

            // 最大値を調整
            int MaxValueAdjusted = (stp % 2) == 1 ? stp + 1 : stp;

            // ドット間隔
            int DotInterval = MaxValueAdjusted / 2;

            // ドットの数
            int MaxDotCount = row_cell * 2 / (stp + 1);
            if ((row_cell * 2 % (stp + 1)) == 0)
            {
                MaxDotCount = MaxDotCount - 1;
            }

            // 配置マス数(表示領域)
            int CellCount = MaxDotCount * (stp + 1) + 1;

            // 最大値
            int MaxValue = (CellCount % 2 == 0) ? CellCount : (CellCount + 1);
            MaxValue /= 2;

            // 開始セル(ゼロです)
            int StartCell = (row_cell - MaxValue) / 2;

            //******************************************************
	        // 軸点の位置を求める
            //******************************************************
	        int DotLoc = 0;     // 点をセットする場所(マス目をカウント)
	        int cps = 0;        // 軸の値(上下)
	        char dot = 'A';     // 点文字('@' or 'A')
            WkList.AddRange(s);
            // 座標値軸挿入
            int cnt_dot_raw = 0;
            // Marks go from StartCell every DotInterval cells; with stp 5 they fall at 0, 3, …,
            // 30, all 'A'. For an even step cps toggles, adding one cell after every second mark
            // and alternating 'A' and '@': stp 4 gives 0, 2, 5, 7, 10 and so on. The mark with
            // index YPos sets DotLoc and dot; if none matches, DotLoc stays 0 and dot stays 'A'.
            for (int i = StartCell; i < row_cell; i += DotInterval)
            {
                WkList[i] = ((cps == 0) ? 'A' : '@');
                if (cnt_dot_raw == YPos)
                {
                    DotLoc = i; dot = WkList[i];
                }
                ++cnt_dot_raw;
                if (StoreEveryOtherDot == 1)
                {
                    i += cps;
                    cps = (cps + 1) % 2;
                }
            }

            //******************************************************
	        // 点を消す
            //******************************************************
	        string LineSujiOut;  // スジ出力

            // LineSujiOut is the full axis, LineUndeOut the axis with the chosen mark blanked, and
            // SecondLineUndeOut the axis with that mark replaced by 'B' or '^' depending on its
            // original character.
            LineSujiOut = new String(WkList.ToArray());

            WkList[DotLoc] = ' ';
            string LineUndeOut;  // 下線出力
            LineUndeOut = new String(WkList.ToArray());
            WkList[DotLoc] = (dot == 'A') ? 'B' : '^';
            string SecondLineUndeOut;  // (別の)下線出力
            SecondLineUndeOut = new String(WkList.ToArray());

            WkList.Clear();
            WkList.AddRange(s);
            // SecondLineSujiOut is blank except at DotLoc.
            WkList[DotLoc] = ((dot == 'A') ? '1' : '"');
            string SecondLineSujiOut;  // (別の)スジ出力
            SecondLineSujiOut = new String(WkList.ToArray());
            WkList[DotLoc] = (dot == 'A') ? 'B' : '^';


            //******************************************************
	        // 罫線を作る
            //******************************************************
	        WkList.Clear();
            // The ruling starts at StartCell, runs MaxValue − 1 'C' characters and ends with 'C'
            // if the axis's last mark is '@', else 'A'; it is then padded with spaces and cut to
            // the cell count. Example: 30 'C', one 'A', one space, 32 cells.
            WkList.AddRange(s.Take(StartCell));
            WkList.AddRange(Enumerable.Repeat('C', MaxValue - 1));
            WkList.Add( LineSujiOut.LastOrDefault(c => c != ' ') == '@' ? 'C' : 'A');

            while (WkList.Count() < row_cell)
            {
                WkList.Add(' ');
            }

            string Keisen;
            Keisen = new String(WkList.Take(row_cell).ToArray());


            // スジ指定挿入
            WkList.Clear();
            WkList.AddRange(Keisen);
            // Keisen2 is the ruling with the cell at DotLoc swapped: '@' where the chosen mark was
            // 'A', 'A' otherwise.
            WkList[DotLoc] = (dot == 'A') ? '@' : 'A';
            string Keisen2;
            Keisen2 = new String(WkList.ToArray());

            // 改行幅制御
            int LineFeedPitch_old = stp - 1;
            int LineFeedPitch_new;

            // Lines following the two header lines of each block: stp − 1 plus stp / 4, so stp 5
            // gives 4 + 1 = 5 and each of the main blocks holds 7 lines.
            LineFeedPitch_new = LineFeedPitch_old + (stp / 4);

            //******************************************************
	        // 開始ブロック(点あり)
            //******************************************************
            List<PrintLine> brlpls1 = new List<PrintLine>();
            // brlpls1 to brlpls4 each hold 2 + LineFeedPitch_new lines and differ only in their
            // first two lines; brlpls5 and brlpls6 hold just two lines.
            brlpls1.Add(new PrintLine() { Line = SecondLineSujiOut, ULine = s });
            brlpls1.Add(new PrintLine() { Line = Keisen2, ULine = Keisen2 });
            for (int i = 0; i < LineFeedPitch_new; i++)
            {
                brlpls1.Add(new PrintLine() { Line = LineSujiOut, ULine = LineUndeOut });
            }

            //******************************************************
	        // 開始ブロック(罫線のみ)
            //******************************************************
            List<PrintLine> brlpls2 = new List<PrintLine>();
            brlpls2.Add(new PrintLine() { Line = s, ULine = s });
            brlpls2.Add(new PrintLine() { Line = Keisen, ULine = s });
            for (int i = 0; i < LineFeedPitch_new; i++)
            {
                brlpls2.Add(new PrintLine() { Line = LineSujiOut, ULine = LineUndeOut});
            }

            //***********************************
            // 繰り返しブロック(点の位置)
            //***********************************
            List<PrintLine> brlpls3 = new List<PrintLine>();
            brlpls3.Add(new PrintLine() { Line = LineSujiOut, ULine = LineUndeOut });
            brlpls3.Add(new PrintLine() { Line = Keisen, ULine = s });
            for (int i = 0; i < LineFeedPitch_new; i++)
            {
                brlpls3.Add(new PrintLine() { Line = LineSujiOut, ULine = LineUndeOut});
            }

            //***********************************
            // 繰り返しブロック
            //***********************************
            List<PrintLine> brlpls4 = new List<PrintLine>();
            brlpls4.Add(new PrintLine() { Line = SecondLineUndeOut, ULine = LineUndeOut });
            brlpls4.Add(new PrintLine() { Line = Keisen2, ULine = Keisen2 });
            for (int i = 0; i < LineFeedPitch_new; i++)
            {
                brlpls4.Add(new PrintLine() {Line = LineSujiOut, ULine = LineUndeOut});
            }

            //***********************************
            // 終了ブロック(奇数時)
            //***********************************
            List<PrintLine> brlpls5 = new List<PrintLine>();
            brlpls5.Add(new PrintLine() { Line = SecondLineUndeOut, ULine = LineUndeOut });
            brlpls5.Add(new PrintLine() { Line = Keisen2, ULine = Keisen2 });

            //***********************************
            // 終了ブロック(偶数時)
            //***********************************
            List<PrintLine> brlpls6 = new List<PrintLine>();
            brlpls6.Add(new PrintLine() { Line = LineSujiOut, ULine = LineUndeOut });
            brlpls6.Add(new PrintLine() { Line = Keisen, ULine = s });

            //***********************************
            // 出力用データ作成
            //***********************************
            List<PrintLine> brlpls = new List<PrintLine>();
            // With PgStr set, row 0 of the page and two blank lines take the first 3 lines.
            if (PgStr != false)
            {   // 法定事項部
                brlpls.Add(new PrintLine() { Line = GetBrlLineFromPage(cpg, 0), ULine = s });   // 行１
                brlpls.Add(new PrintLine() { Line = s, ULine = s });  // 行２
                brlpls.Add(new PrintLine() { Line = s, ULine = s });  // 空白行
            }

            // Number of blocks that fit: the height left after 5 reserved lines (PgStr) or 2,
            // minus 3 more if PgLspc, divided by the block height. Example: (105 − 5) / 7 = 14.
            int DitherCount = ((row_box - (PgStr ? 5:2) - (PgLspc ? 3 : 0)) / brlpls4.Count());
            // 10／11で交替する点位置の算出
            int alt_pos = DitherCount + 1 - XPos;

            // alt_pos decides which block uses brlpls3: with 14 blocks and XPos 1 it is block 14;
            // with XPos 0 it is 15, beyond the loop, so brlpls3 is not used. Once XPos exceeds
            // DitherCount, alt_pos falls below 1 and the first block is brlpls2 rather than
            // brlpls1.
            if (alt_pos < 1)
            {   // 最初の点は常に奇数に置く
                brlpls.AddRange(brlpls2);
            }
            else 
            {   // 最初は偶数
                brlpls.AddRange(brlpls1);
            }

            // count runs from 2 to DitherCount, adding DitherCount − 1 blocks after the first, so
            // 14 blocks in all in the example.
            for (int count = 1; (++count <= DitherCount);)
            {
                if (count == alt_pos)
                {   // 点の位置が奇数に入れる場合
                    brlpls.AddRange(brlpls3);
                }
                else
                {
                    brlpls.AddRange(brlpls4);
                }
            }

            // The closing two lines depend only on whether XPos is zero.
            if (XPos == 0)
            { // 偶数の時
                brlpls.AddRange(brlpls6);
            }
            else
            { // 奇数時
                brlpls.AddRange(brlpls5);
            }

            // Example total: 3 + 14 × 7 + 2 = 103 lines, padded with two blank lines to 105.
            while (brlpls.Count() < row_box)
            {   // 行数が足りていなければ空白を印字
                brlpls.Add(new PrintLine() { Line = s, ULine = s });
            }

            return brlpls;
        }
    }
}
