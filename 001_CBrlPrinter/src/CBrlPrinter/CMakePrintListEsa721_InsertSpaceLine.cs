/*
 * Builds the print lines for a one-sided page carrying a between-lines command, splicing an edited
 * copy of one page line in at the command's start point. IsMyName runs AnalyzePrintCommand, and
 * GetBrlLinesListForPrint reads that state through PrintCommandContained and PrintCommand without
 * analysing again, so IsMyName must run first for the same page. Reversed pages go through
 * ExtendedReverse before they are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RalveTor;     

namespace CBrlPrinter
{
    public class CMakePrintListEsa721_InsertSpaceLine : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, CPage cpg)
        {
            if (stp != Style_Print.Style_OneSide) return false;

            AnalyzePrintCommand(cpg);     //  必要情報取得

            return PrintCommandContained(Type_Print.PlusBetweenLines);
        }
        public override BrlPrinterCode PageCode(CPage cpg)
        {
            if (cpg.Cell > 32) return BrlPrinterCode.SingleSided24;
            return BrlPrinterCode.SingleSided22;
        }
        public override List<PrintLine> GetBrlLinesListForPrint(CPage cpg1, CPage cpg2, int cr_step = 21)
        {
            if(PrintCommandContained(Type_Print.PlusGuideLine)) SetGuideLineInPage();   //  ガイドラインを要求されたとき

            List<PrintLine> printLines = GetBrlLinesWithAllExtendedLineForEsa721(cpg1, cpg2);

            if (printLines.Count() < 1) return printLines;       //  何もないならそのまま返す

            PrintLine printLine_Stage01 = printLines.Last();

            //  空白の行でなく、用紙第２版２段での掲載ならそのまま返す
            if (!string.IsNullOrWhiteSpace(printLine_Stage01.Line) && printLine_Stage01.Width == 12) return printLines;

            // A blank width-12 last line is dropped so the line before it becomes the tail; the
            // tail object is then removed and re-added, which keeps its place but gives it width
            // 21.
            if (printLine_Stage01.Width == 12)
            {
                printLines.RemoveAt(printLines.Count() - 1);
                printLine_Stage01 = printLines.Last();
            }

            printLines.RemoveAt(printLines.Count() - 1);

            printLine_Stage01.Width = 21;                       //  <--- 用紙第１版英数専用に書き換えて
            printLines.Add(printLine_Stage01);                  //  <--- 引き続き書き込めるようにしておく

            ExtendedBrlPrintCommand epc = PrintCommand(Type_Print.PlusBetweenLines);

            // fIndex starts at -1 and counts lines of width 21 or more, so the loop stops on the
            // StartPnt-th such line: StartPnt 3 stops when the third one gives fIndex 2. Running
            // out of lines returns the list as it stands, reversed for reversed pages.
            int fIndex = -1;
            int i = -1;
            while (true)
            {
                PrintLine last = printLines.Skip(i = i + 1).FirstOrDefault();
                if (last == null) return cpg1.PageReverse ? ExtendedReverse(printLines) : printLines;

                if (last.Width >= 21) fIndex++;
                if (fIndex == epc.StartPnt - 1) break;
            }

            // The line after the stopping point is taken out and replaced by three lines at index
            // i below.
            printLine_Stage01 = printLines.Skip(i = i + 1).FirstOrDefault();
            printLines.RemoveAt(i);

            //  スペースに編集点を合成する前に確保しておく
            string removeDots = epc.LineStr;
            string spaceLine = printLine_Stage01.Line;

            // Padding to the cell count lets the Zip cover the page line; Zip still stops at the
            // shorter of the two strings.
            if (removeDots.Length < cpg1.Cell) removeDots += new string(' ', cpg1.Cell - removeDots.Length);
            // Under a command space, page B, ^ and G become L, _ and =, and any other page
            // character becomes a space; a command character always wins. Page 'B^x' with command
            // ' a ' gives 'La '.
            removeDots = new string(spaceLine.Zip(removeDots, (c, d) =>
            {
                char p = d;

                switch (c)
                {
                    case 'B':
                        p = (d == ' ') ? 'L' : d;
                        break;

                    case '^':
                        p = (d == ' ') ? '_' : d;
                        break;

                    case 'G':
                        p = (d == ' ') ? '=' : d;
                        break;
                }

                return p;
            }).ToArray());

            // Each Insert uses index i, so the final order is page line (width 12), merged line
            // (width 21), page line (width 12).
            printLines.Insert(i, new PrintLine { Line = printLine_Stage01.Line, Width = 12 });
            printLines.Insert(i, new PrintLine { Line = removeDots, Width = 21 });
            printLines.Insert(i, new PrintLine { Line = printLine_Stage01.Line, Width = 12 });

            // This sets the second line of the whole list, not one of the inserted lines, to width
            // 9.
            printLines.Skip(1).First().Width = 9;

            //  左頁の場合には転倒させて返す
            if (cpg1.PageReverse) return ExtendedReverse(printLines);

            //  右頁の転倒なし
            return printLines;
        }
        /// <summary>
        /// Mirrors each dot line with A and @ swapped and inverts the line order, then merges the
        /// first two lines into a head line and the rest in groups of five.
        /// </summary>
        private List<PrintLine> Reverse(CPage cpg1, CPage cpg2)
        {
            // 編集点のある行をすべて取得（転倒のアルファベットは確保したまま）
            List<PrintLine> orig = GetDotsLines_ExistExtendedDots(cpg1, cpg2);

            List<PrintLine> rOriginal = new List<PrintLine>();
            rOriginal.AddRange(orig.Select(l => new PrintLine { Line = new string(l.Line.Reverse().Select(d => (d == 'A') ? '@' : (d == '@') ? 'A' : d).ToArray()) }).Reverse());

            string space = new string(' ', rOriginal.FirstOrDefault().Line.Length);
            List<PrintLine> lines = new List<PrintLine>();
            if (!string.IsNullOrWhiteSpace(rOriginal.First().Line))
            {
                string original = rOriginal.FirstOrDefault()?.Line;
                string nextSpace = rOriginal.Skip(1).FirstOrDefault()?.Line;

                if (string.IsNullOrEmpty(original)) original = space;
                if (string.IsNullOrEmpty(nextSpace)) nextSpace = space;

                lines.Add(new PrintLine() { Line = new string(chnbrl.GetFrom14_14_14(original.ToList(), nextSpace.ToList(), space.ToList()).ToArray()), Width = 12 });
            }
            else
            {
                lines.Add(new PrintLine { Line = EndLineOfSection(cpg1.Cell), Width = 30 });
            }

            // The head line consumed the first two lines; RemoveRange throws when fewer than two
            // exist.
            rOriginal.RemoveRange(0, 2);
            for (int i = 0; i < rOriginal.Count(); i += 5)
            {
                string n0 = rOriginal.Skip(i + 0).FirstOrDefault()?.Line;
                string n1 = rOriginal.Skip(i + 1).FirstOrDefault()?.Line;
                string n2 = rOriginal.Skip(i + 2).FirstOrDefault()?.Line;
                string sJ3 = rOriginal.Skip(i + 3).FirstOrDefault()?.Line;
                string sJ4 = rOriginal.Skip(i + 4).FirstOrDefault()?.Line;

                if (string.IsNullOrEmpty(n0)) n0 = space;
                if (string.IsNullOrEmpty(n1)) n1 = space;
                if (string.IsNullOrEmpty(n2)) n2 = space;
                if (string.IsNullOrEmpty(sJ3)) sJ3 = space;
                if (string.IsNullOrEmpty(sJ4)) sJ4 = space;

                lines.Add(new PrintLine { Line = new string(chnbrl.GetFrom14_14_14(n0.ToList(), n1.ToList(), n2.ToList()).ToArray()), Width = string.IsNullOrWhiteSpace(sJ3) ? 33 : 21 });
                if (!string.IsNullOrWhiteSpace(sJ3)) lines.Add(new PrintLine { Line = new string(chnbrl.GetFrom14_14_14(sJ3.ToList(), sJ4.ToList(), space.ToList()).ToArray()), Width = 12 });
            }

            return lines;
        }
    }
}
