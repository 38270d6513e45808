using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using RalveTor;


namespace CBrlPrinter
{
    public abstract class CEsaPaper_Base
    {
        /// <summary>
        /// Page 1 drives the computations. Page 2 is optional: here only IsSpacePage reads it, and
        /// derived classes hand both pages to their line builders.
        /// </summary>
        protected CPage cpg1;
        protected CPage cpg2;

        // 設定器 項目
        public abstract brlprinter Device { get; }
        public abstract string BrlPrinterName { get; }
        public abstract bool IsMyPrinter(brlprinter brlp);
        /// <summary>
        /// Falls back to 40 cells while no page is set; Edel below is false in that case.
        /// </summary>
        public int Cell { get { return cpg1 != null ? cpg1.Cell : 40; } }
        public bool Edel { get { return cpg1!=null && cpg1.Edel(); } }
        public Style_Print PrintStyle { get; set; }

        /// <summary>
        /// 印刷を担当するページをセットする。
        /// </summary>
        /// <param name="p1">NOTEのページ1</param>
        /// <param name="p2">NOTEのページ2／省略可</param>
        /// <returns>セットできたページの数(0～2)／但し0はデータ異常（p1=null)</returns>
        public int SetPrintPages(CPage p1, CPage p2 = null)
        {
            // Both fields are overwritten even when p1 is null, so a null p1 clears any earlier
            // pages.
            cpg1 = p1;
            cpg2 = p2;
            if (cpg1 == null) return 0;
            return cpg2 != null ? 2 : 1;
        }
        // 印刷なしページのチェック
        public bool IsSpacePage()
        {
            if (cpg1 == null) return true;    // ページ1が異常なら印刷なしと判定
            // A page counts as blank when row 0 of page 1 is blank, unless the style is
            // double-sided with a page 2; then row 0 of page 2 must be blank too.
            if (cpg1.IsSpacesPage(0))
            {
                if (cpg2 == null) return true;
                // ２箇所書きはp2で判定される可能性もあり
                if (PrintStyle != Style_Print.Style_DoubleSided) return true;    // 2箇所書きでなければ1行目だけで決着
                return cpg2.IsSpacesPage(0);
            }
            return false;
        }
        // 非印字宣言ドット数カウント
        readonly Regex RgxEdelNotPrint = new Regex(";<E[TBLR][0-9]{1,2}U?L?>");
        protected Tuple<int, int> NotPrintDotsInRows()
        {
            var match = RgxEdelNotPrint.Match(cpg1.GetLineString(0)); 
            if (!match.Success) return Tuple.Create(0, 0);

            // Only the one- or two-digit group of the pattern holds digits, so size ranges from 0
            // to 99.
            var strList = new string(match.Value.Where(d => d >= '0' && d <= '9').ToArray());
            int size = 0;
            if (!int.TryParse(strList, out size)) size = 0;
            return Tuple.Create(0, size);
        }

        /// String情報から印刷用ポイントを作成
        protected List<PrintEdelPoint> OCRForString()
        {
            // Points with Y below this bound are dropped; with ;<ET12> the bound is 12 * 31 = 372.
            int YBound = NotPrintDotsInRows().Item2 * 31;

            // These give the highest accepted X and Y: a 32-cell page allows X up to 479 and Y up
            // to 684, a 40-cell page X up to 599 and Y up to 746.
            int gcl = cpg1.Cell * 15 - 1; // 各インスタンスのカラム数取得
            int gln = cpg1.Cell <= 32 ? 684 : 746; // 改ページで切れる印刷用行数を取得
            List<PrintEdelPoint> forOCR = new List<PrintEdelPoint>();
            
            // 各曲線のポイントを格納
            foreach (var crv in cpg1.GetAllCurvesEnumerable())
                foreach (var p in crv.XPointList.Zip(crv.YPointList, (x, y) => new { x = crv.XMin + x, y = crv.YMin + y })
                    .Where(ee => ee.y >= YBound)
                    .Select(e => new PrintEdelPoint() { Dot = crv.Dot, X = e.x, Y = e.y }))
                {
                    // Curve coordinates are offsets from the curve's XMin/YMin. The Contains check
                    // keeps one copy of each point as judged by PrintEdelPoint equality.
                    if (!forOCR.Contains(p) && p.Y >= 0 && p.Y <= gln && p.X >= 0 && p.X <= gcl)
                        forOCR.Add(p);
                }
            // With no points there is nothing to recognize, and Min/Max below would throw on an
            // empty sequence.
            if (forOCR.Count == 0) return forOCR;
            //======== OCR開始 =======
            // 該当する座標ポイント格納用リストを作成
            List<PrintEdelPoint> forStr = new List<PrintEdelPoint>();
            // ドットが一行に並んでいる座標を一行ずつリストに格納する
            var hMin = forOCR.Min(p => p.Y);
            var hMax = forOCR.Max(p => p.Y);
            // Builds forStr from Dot 1 points only, ordered by row from top to bottom and by X
            // within a row; OCR_Edel receives them in this order.
            for (int i = hMin; i <= hMax; i++)
            {
                if (forOCR.Where(d => d.Dot == 1).Select(p => p.Y).Contains(i))
                    forStr.AddRange(forOCR.Where(d => d.Dot == 1).Where(p => p.Y == i).OrderBy(u => u.X));
            }
            // ============================================================
            var ocrList = new OCR_Edel();
            var strLineList = ocrList.StringFixedLinesInPage(forStr);

            // If nothing was recognized, every collected point, including points whose Dot is not
            // 1, is returned for dot printing.
            if (strLineList.Keys.Count() < 1) return forOCR;

            // テキスト情報があれば差し替える
            foreach (var lineNumber in strLineList.Keys)
            {
                // EdelPageStringは前後スペースをTRIM
                string ss = strLineList[lineNumber].Trim(' ');
                // Recognized text goes into page 1 only where that span is still blank, so
                // existing text wins. For "  ab " the trimmed text is "ab", preBlanks is 2 and the
                // length is 2.
                int preBlanks = strLineList[lineNumber].TakeWhile(d => d == ' ').Count();
                if (cpg1.IsSpacesLine(lineNumber, preBlanks, ss.Length)) cpg1.SetLineString(lineNumber, ss, preBlanks, ss.Length);
            }
            // 使われた座標は除く
            foreach (var p in ocrList.UsedPrintEdelPoints()) forOCR.Remove(p);

            // Points used by recognition were removed above, so the caller gets only the points
            // still to emboss as dots, and page 1 has been changed as a side effect.
            return forOCR;
        }
        // PageLine情報から印刷用ポイントを作成
        protected List<PrintEdelPoint> OCRPageline()
        {
            int YBound = NotPrintDotsInRows().Item2 * 31;
            int gcl = cpg1.Cell * 15 - 1; // 各インスタンスのカラム数取得
            int gln = cpg1.Cell <= 32 ? 684 : 746; // 改ページで切れる印刷用行数を取得
            List<PrintEdelPoint> forOCR = new List<PrintEdelPoint>();

            // 各曲線のポイントを格納
            foreach (var crv in cpg1.GetAllCurvesEnumerable())
                foreach (var p in crv.XPointList.Zip(crv.YPointList, (x, y) => new { x = crv.XMin + x, y = crv.YMin + y })
                    .Where(ee => ee.y >= YBound)
                    .Select(e => new PrintEdelPoint() { Dot = crv.Dot, X = e.x, Y = e.y }))
                {
                    if (!forOCR.Contains(p) && p.Y >= 0 && p.Y <= gln && p.X >= 0 && p.X <= gcl)
                        forOCR.Add(p);
                }
            if (forOCR.Count == 0) return forOCR;
            //======== OCR開始 =======
            // 該当する座標ポイント格納用リストを作成
            List<PrintEdelPoint> forStr = new List<PrintEdelPoint>();
            // ドットが一行に並んでいる座標を一行ずつリストに格納する
            var hMin = forOCR.Min(p => p.Y);
            var hMax = forOCR.Max(p => p.Y);
            for (int i = hMin; i <= hMax; i++)
            {
                if (forOCR.Where(d => d.Dot == 1).Select(p => p.Y).Contains(i))
                    forStr.AddRange(forOCR.Where(d => d.Dot == 1).Where(p => p.Y == i).OrderBy(u => u.X));
            }
            // ============================================================
            var ocrList = new OCR_Edel();
            var strPageLine = ocrList.PageLine(forStr);// PageLinesとして認識する
            // An empty or null result leaves page 1 untouched and returns every collected point.
            if (string.IsNullOrEmpty(strPageLine)) return forOCR;

            var strLine = cpg1.GetLineString(0);
            List<char> cList = new List<char>();
            for (int i = 0; i < strPageLine.Length || i < strLine.Length; i++)
            {
                char o1 = strPageLine.Skip(i).FirstOrDefault();
                char o2 = strLine.Skip(i).FirstOrDefault();
                if (o1 != 0 && o2 != 0)
                {
                    // 二つの情報を合わせる
                    if (o2 != ' ')
                        cList.Add(o2);
                    else
                        cList.Add(o1);
                    continue;
                }
                if (o1 == 0 && o2 == 0) break; // どちらも最後に達した
                if (o1 == 0) 
                    cList.Add(o2);
                else 
                    cList.Add(o1);

            }
            cpg1.SetLineString(0, new string(cList.ToArray()));
            // 先頭行で使われた座標は除く
            foreach (var p in forStr.Where(t => t.Y < 18)) forOCR.Remove(p);

            return forOCR;
        }
        //重ね情報から印刷点情報を生成する
        public virtual List<PrintEdelPoint> GetPrintPoints()
        {
            // The base versions return empty lists and BrlPrinterCode.None; each derived printer
            // overrides only what it supports.
            return new List<PrintEdelPoint>();
        }
        public virtual List<PrintEdelPoint> GetPrintPointsOfVerticalBrlLines()
        {
            return new List<PrintEdelPoint>();
        }
        // edel origin
        public virtual List<PrintEdelPoint> GetPrintOriginalPoints()
        {
            return new List<PrintEdelPoint>();
        }
        public abstract List<PrintLine> GetPrintLines();
        public virtual BrlPrinterCode PageCode()
        {
            return BrlPrinterCode.None;
        }
    }

}
