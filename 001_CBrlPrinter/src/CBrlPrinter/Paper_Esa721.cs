/*
 * Esa721 paper: picks a line builder and page code by print style, like the other printers. It
 * also turns page curves into individually placed dots, first rescaling rows through DotOnPoint,
 * then mirroring them for reversed pages or placing them as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CBrlPrinter
{
    public class CEsaPaper_Esa721 : CEsaPaper_Base
    {
        public override brlprinter Device { get { return brlprinter.esa721; } }
        // このプリンタ用に設定されたPrinterか？
        public override bool IsMyPrinter(brlprinter brlp)
        {
            // Matches any printer whose enum name contains this name, not only an exact match as
            // the other printers do.
            if (!brlp.ToString().Contains(this.BrlPrinterName)) return false;
            return true;
        }
        public override string BrlPrinterName { get { return Device.ToString(); } }

        #region <========= Printable Object  ========>
        private readonly CMakePrintList_Base[] Factory = {
            new CMakePrintListEsa721_PlusEndOfLine(),
            new CMakePrintListEsa721_InsertSpaceLine(),
            new CMakePrintListEsa721_TwoDouble(),
            new CMakePrintListEsa721_PlusOneLineOfNextPage(),
            new CMakePrintListEsa721_PlusEndOfBookLine(),
            new CMakePrintListEsa721_PlusFrameClosed(),
            new CMakePrintListEsa721_NormalWithExtended(),
            new CMakePrintListEsa721_RightSide(),
            new CMakePrintListEsa721_UnderSide(),
            new CMakePrintListEsa721_Single25(),
            new CMakePrintListEsa721_Normal(),
        };

        #endregion
        public override BrlPrinterCode PageCode()
        {
            var printer = (Factory.FirstOrDefault(c => c.IsMyName(PrintStyle, cpg1)) ?? Factory.First());
            return printer.PageCode(cpg1);
        }
        public override List<PrintLine> GetPrintLines()
        {
            // Falls back to PlusEndOfLine; the array is not empty, so printer is never null.
            var printer = (Factory.FirstOrDefault(d => d.IsMyName(PrintStyle, cpg1)) ?? Factory.FirstOrDefault());
            return printer.GetBrlLinesListForPrint(cpg1, cpg2, 21);
        }

        public override List<PrintEdelPoint> GetPrintPoints()
        {
            // 印字不能ドット領域をチェック
            const double YExtension = 1.0614; //倍率補正
            // This bound uses 33 per row, not the 31 of the base helpers, and is compared with the
            // rescaled Y.
            int YBound = NotPrintDotsInRows().Item2 * 33;

            int gcl = cpg1.Cell * 15 - 1; // 各インスタンスのカラム数取得
            // A 32-cell page allows X 0..479 and Y 0..725, a 40-cell page X 0..599 and Y 0..790.
            int gln = cpg1.Cell <= 32 ? 725 : 790; // 改ページで切れる印刷用行数を取得
            List<PrintEdelPoint> forOut = new List<PrintEdelPoint>();
            var ocrStore = cpg1.PageReverse ? OCRPageline() : OCRForString();

            if (cpg1.PageReverse)
            {
                // Reversed pages are mirrored on both axes; with 32 cells, a point at X 10 and
                // scaled Y 100 ends at X 469 and Y 625.
                foreach (var p in ocrStore
                    .Where(ee => DotOnPoint(ee.Y, YExtension) >= YBound)
                    .Select(e => new PrintEdelPoint() { Dot = e.Dot, X = gcl - e.X, Y = gln - DotOnPoint(e.Y, YExtension) }))
                {
                    if (!forOut.Contains(p) && p.Y >= 0 && p.Y <= gln && p.X >= 0 && p.X <= gcl)
                        forOut.Add(p);
                }
            }
            else
            {
                foreach (var p in ocrStore
                    .Where(ee => DotOnPoint(ee.Y, YExtension) >= YBound)
                    .Select(e => new PrintEdelPoint() { Dot = e.Dot, X = e.X, Y = DotOnPoint(e.Y, YExtension) }))
                {
                    if (!forOut.Contains(p) && p.Y >= 0 && p.Y <= gln && p.X >= 0 && p.X <= gcl)
                        forOut.Add(p);
                }
            }

            return forOut;
        }
        /// <summary>
        /// Adds 1 to rows from 185 and 2 to rows from 558, scales by ex and rounds half up. For
        /// example, 100 gives 106, 200 becomes 201 and then 213, and 600 becomes 602 and then 639.
        /// </summary>
        private int DotOnPoint(int d, double ex)
        {
            //*****位置による隙間調整****//
            if (d >= 185 && d < 558)
                d += 1;
            else if (d >= 558)
                d += 2;

            // 調整値倍率
            double p = d * ex;
            // 四捨五入
            int q = (int)p;
            return (p - q) < 0.5 ? q : (q + 1);
        }

    }
}
