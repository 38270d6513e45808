/*
 * Builds the list of PrintLine rows for one-sided braille pages in several Esa300 layouts. Each
 * class pairs IsMyName, which decides from the print style and page whether the class handles that
 * page, with GetBrlLinesListForPrint, which turns the page's dot lines into rows that each carry a
 * Width value. Most layouts merge three dot lines into one row with chnbrl.GetFrom14_14_14 and
 * fill missing lines with spaces. Reversed pages are mirrored: 'A' and '@' are swapped, the
 * characters of each line are reversed and the line order is reversed, or, in one class,
 * chnbrl.RotatePie is used. Two of the IsMyName methods call AnalyzePrintCommand, and the later
 * PrintCommandContained checks read that analysis.
 */
using RalveTor;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CBrlPrinter
{
    /// <summary>
    /// Handles one-sided pages whose print type is WithExtendedDots, merging their dot lines three
    /// at a time into rows of Width 21.
    /// </summary>
    public class CMakePrintListEsa300_NormalWithExtendedDots : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, CPage cpg)
        {
            if (stp != Style_Print.Style_OneSide) return false;

            bool bb = false;
            // Only the first element of the tuple from GetTypeOfPrint decides the match.
            var tp = GetTypeOfPrint(cpg).Item1;
            if (tp == Type_Print.WithExtendedDots) bb = true;
            return bb;
        }

        public override BrlPrinterCode PageCode(CPage cpg)
        {
            return BrlPrinterCode.None;
        }

        public override List<PrintLine> GetBrlLinesListForPrint(CPage cpg1, CPage cpg2, int cr_step = 21)
        {
            List<PrintLine> brlList = GetDotsLines_ExistExtendedDots(cpg1, cpg2);
            int c = brlList.Count();
            // An empty dot list is returned unchanged.
            if (c < 1) return brlList;

            //最後の2行削除
            brlList.RemoveRange(c - 2, 2);
            // The count is refreshed after the removal so that the c - 2 index below points at the
            // second-to-last remaining line.
            c = brlList.Count();
            // If the new last line has content, DeleteSpaceLine runs twice. If only the line
            // before it has content, it runs once. If both are blank, it does not run.
            if (!string.IsNullOrWhiteSpace(brlList.LastOrDefault().Line))
            {
                brlList = DeleteSpaceLine(brlList);
                brlList = DeleteSpaceLine(brlList);
            }
            else if (!string.IsNullOrWhiteSpace(brlList.Skip(c - 2).FirstOrDefault().Line))
            {
                brlList = DeleteSpaceLine(brlList);
            }
            // Trailing blank lines are trimmed only while more than 105 lines remain, and trimming
            // stops at the first line with content. Example: 110 lines whose last 7 are blank lose
            // 5 and end at 105.
            while ((c = brlList.Count()) > 105)
            {
                if (!string.IsNullOrWhiteSpace(brlList.LastOrDefault().Line)) break;
                brlList.RemoveAt(c - 1);
            }

            List<PrintLine> tmp = new List<PrintLine>();
            // Normal pages keep Line and ULine but not Width, which SetThreeLines sets. Reversed
            // pages swap 'A' and '@', reverse the characters of Line and ULine, and reverse the
            // line order.
            if (!cpg1.PageReverse) tmp.AddRange(brlList.Select((l) => new PrintLine { Line = l.Line, ULine = l.ULine }));
            else tmp.AddRange(brlList.Select((l) => new PrintLine
            {
                Line = new string(l.Line.Select((d) => d.Equals('A') ? '@' : (d.Equals('@') ? 'A' : d)).Reverse().ToArray()),
                ULine = new string(l.ULine.Reverse().ToArray())
            }).Reverse());

            brlList = SetThreeLines(tmp);

            return brlList;
        }

        private List<PrintLine> SetThreeLines(List<PrintLine> plst)
        {
            List<PrintLine> lst = new List<PrintLine>();
            // The filler length comes from the first line's Line and is also used to fill missing
            // ULine strings.
            string sp = new string(' ', plst.FirstOrDefault().Line.Length);
            for (int i = 0; i < plst.Count(); i += 3)
            {
                string l1 = plst.Skip(i).FirstOrDefault()?.Line;
                string l2 = plst.Skip(i + 1).FirstOrDefault()?.Line;
                string l3 = plst.Skip(i + 2).FirstOrDefault()?.Line;
                string u1 = plst.Skip(i).FirstOrDefault()?.ULine;
                string u2 = plst.Skip(i + 1).FirstOrDefault()?.ULine;
                string u3 = plst.Skip(i + 2).FirstOrDefault()?.ULine;

                if (string.IsNullOrEmpty(l1)) l1 = sp;
                if (string.IsNullOrEmpty(l2)) l2 = sp;
                if (string.IsNullOrEmpty(l3)) l3 = sp;
                if (string.IsNullOrEmpty(u1)) u1 = sp;
                if (string.IsNullOrEmpty(u2)) u2 = sp;
                if (string.IsNullOrEmpty(u3)) u3 = sp;

                lst.Add(new PrintLine()
                {
                    Line = new string(chnbrl.GetFrom14_14_14(l1.ToList(), l2.ToList(), l3.ToList()).ToArray()),
                    ULine = new string(chnbrl.GetFrom14_14_14(u1.ToList(), u2.ToList(), u3.ToList()).ToArray()),
                    Width = 21
                });
            }
            return lst;
        }
    }

    /// <summary>
    /// Accepts any one-sided page, whatever its content.
    /// </summary>
    public class CMakePrintListEsa300c_Normal : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, CPage cpg)
        {
            if (stp != Style_Print.Style_OneSide) return false;
            return true;
        }

        public override List<PrintLine> GetBrlLinesListForPrint(CPage cpg1, CPage cpg2, int cr_step = 21)
        {
            var list = base.GetBrlLinesListForPrint(cpg1, cpg2, cpg1.Line < 20 ? 42 : 33);
            return RemoveLastSpaceLine((cpg1.PageReverse ? NormalReverse(list) : list));
        }
    }


    /// <summary>
    /// Handles one-sided pages that contain a PlusGuideLine command or extended dots.
    /// </summary>
    public class CMakePrintListEsa300c_NormalWithExtendedDots : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, CPage cpg)
        {
            if (stp != Style_Print.Style_OneSide) return false;
            // GetBrlLinesListForPrint does not analyze the page again, so its
            // PrintCommandContained check reads the result of this analysis.
            AnalyzePrintCommand(cpg);
            if (PrintCommandContained(Type_Print.PlusGuideLine)) return true;
            return cpg.ExistExtendedDots();
        }

        public override List<PrintLine> GetBrlLinesListForPrint(CPage cpg1, CPage cpg2, int cr_step = 21)
        {
            if (PrintCommandContained(Type_Print.PlusGuideLine)) SetGuideLineInPage();
            // Non-reversed pages use the GetBrlLinesForEsa721 layout; only reversed pages are
            // built below.
            if (!cpg1.PageReverse) return RemoveLastSpaceLine(GetBrlLinesForEsa721(cpg1, cpg2));

            List<PrintLine> brlList = GetDotsLines_ExistExtendedDots(cpg1, cpg2);
            if (brlList.Count() < 1) return brlList;
            int brlListCount = brlList.Count();
            // The last two dot lines are dropped before mirroring.
            brlList.RemoveRange(brlListCount - 2, 2);

            List<PrintLine> pst = new List<PrintLine>();
            // The filler is as long as the page's Cell count.
            string sp = new string(' ', cpg1.Cell);
            List<PrintLine> lst = new List<PrintLine>();
            // The Width 21 set here is not carried into pst, because every pst row sets its own
            // Width.
            lst.AddRange(brlList.Select((l) => new PrintLine
            {
                Line = new string(l.Line.Select((d) => d.Equals('A') ? '@' : (d.Equals('@') ? 'A' : d)).Reverse().ToArray()),
                Width = 21
            }).Reverse());

            brlListCount = lst.Count();
            for (int i = 0; i < brlListCount;)
            {
                string l1 = lst.Skip(i++).FirstOrDefault()?.Line;
                string l2 = lst.Skip(i++).FirstOrDefault()?.Line;
                string l3 = lst.Skip(i++).FirstOrDefault()?.Line;
                if (string.IsNullOrEmpty(l1)) l1 = sp;
                if (string.IsNullOrEmpty(l2)) l2 = sp;
                if (string.IsNullOrEmpty(l3)) l3 = sp;
                string l4 = lst.Skip(i++).FirstOrDefault()?.Line;
                string l5 = lst.Skip(i++).FirstOrDefault()?.Line;
                if (string.IsNullOrEmpty(l4)) l4 = sp;
                if (string.IsNullOrEmpty(l5)) l5 = sp;

                pst.Add(new PrintLine()
                {
                    Line = new string(chnbrl.GetFrom14_14_14(l1.ToList(), l2.ToList(), l3.ToList()).ToArray()),
                    Width = string.IsNullOrWhiteSpace(l4) ? 33 : 21
                });
                if (!string.IsNullOrWhiteSpace(l4))
                    pst.Add(new PrintLine()
                    {
                        Line = new string(chnbrl.GetFrom14_14_14(l4.ToList(), l5.ToList(), sp.ToList()).ToArray()),
                        Width = 12
                    });
            }
            // Only the final blank row is removed.
            return RemoveLastSpaceLine(pst);
        }
    }

    /// <summary>
    /// Handles one-sided pages of print type Ten24, giving one unmerged row of Width 30 per page
    /// line.
    /// </summary>
    public class CMakePrintListEsa300c_Single25 : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, CPage cpg)
        {
            if (stp != Style_Print.Style_OneSide) return false;
            if (GetTypeOfPrint(cpg).Item1 != Type_Print.Ten24) return false;
            return true;
        }

        public override List<PrintLine> GetBrlLinesListForPrint(CPage cpg1, CPage cpg2, int cr_step = 21)
        {
            List<PrintLine> brlList = new List<PrintLine>();
            if (cpg1 == null) return brlList;
            // MaxLine sets how many rows are read, and GetBrlLineFromPage supplies each row.
            int maxline = cpg1.MaxLine();
            for (int i = 0; i < maxline; i++)
            {
                brlList.Add(new PrintLine()
                {
                    Line = GetBrlLineFromPage(cpg1, i),
                    Width = 30
                });
            }
            if (!cpg1.PageReverse) return brlList;
            // Reversed pages go through the local Reverse below, not the A/@ swap used by the
            // other classes.
            return Reverse(brlList);
        }

        /// <summary>
        /// Builds the reversed list by inserting each row at the front, which reverses the line
        /// order. Blank rows are kept as they are. Other rows go through chnbrl.RotatePie, then
        /// have their characters reversed, and keep their Width.
        /// </summary>
        private List<PrintLine> Reverse(List<PrintLine> pls)
        {
            List<PrintLine> lst = new List<PrintLine>();
            foreach (var item in pls)
            {
                if (string.IsNullOrWhiteSpace(item.Line)) lst.Insert(0, item);
                else
                {
                    var om = chnbrl.RotatePie(item.Line.ToList());
                    lst.Insert(0, new PrintLine()
                    {
                        Line = new string(om.ToArray().Reverse().ToArray()),
                        Width = item.Width,
                    });
                }
            }
            return lst;
        }
    }

    /// <summary>
    /// Handles one-sided pages that contain a PlusEndLine command and appends that command's line
    /// as a last row.
    /// </summary>
    public class CMakePrintListEsa300c_PlusEndOfLine : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, CPage cpg)
        {
            if (stp != Style_Print.Style_OneSide) return false;
            AnalyzePrintCommand(cpg);
            return PrintCommandContained(Type_Print.PlusEndLine);
        }

        public override List<PrintLine> GetBrlLinesListForPrint(CPage cpg1, CPage cpg2, int cr_step = 21)
        {
            List<PrintLine> brlList = new List<PrintLine>();
            // A null first page yields an empty list.
            if (cpg1 == null) return brlList;
            if (PrintCommandContained(Type_Print.PlusGuideLine)) SetGuideLineInPage();
            if (cpg1.PageReverse) return Reverse(cpg1, cpg2);

            List<PrintLine> bl1 = GetDotsLines_ExistExtendedDots(cpg1, cpg2);
            if (bl1.Count() < 1) return brlList;

            string sp = new string(' ', cpg1.Cell);
            for (int i = 0; i < bl1.Count(); i += 5)
            {
                string l1 = bl1.Skip(i).FirstOrDefault()?.Line;
                string l2 = bl1.Skip(i + 1).FirstOrDefault()?.Line;
                string l3 = bl1.Skip(i + 2).FirstOrDefault()?.Line;
                string l4 = bl1.Skip(i + 3).FirstOrDefault()?.Line;
                string l5 = bl1.Skip(i + 4).FirstOrDefault()?.Line;

                if (string.IsNullOrEmpty(l1)) l1 = sp;
                if (string.IsNullOrEmpty(l2)) l2 = sp;
                if (string.IsNullOrEmpty(l3)) l3 = sp;
                if (string.IsNullOrEmpty(l4)) l4 = sp;
                if (string.IsNullOrEmpty(l5)) l5 = sp;
                string zen = new string(chnbrl.GetFrom14_14_14(l1.ToList(), l2.ToList(), l3.ToList()).ToArray());
                if (string.IsNullOrWhiteSpace(zen))
                {
                    brlList.Add(new PrintLine() { Line = sp, Width = 21 });
                }
                else
                {
                    brlList.Add(new PrintLine() { Line = zen, Width = 3 });
                    brlList.Add(new PrintLine() { Line = sp, Width = 6 });
                }

                if (string.IsNullOrWhiteSpace(l4))
                {

                    brlList.Add(new PrintLine() { Line = sp, Width = 12 });
                }
                else
                {
                    brlList.Add(new PrintLine()
                    {
                        Line = new string(chnbrl.GetFrom14_14_14(l4.ToList(), l5.ToList(), sp.ToList()).ToArray()),
                        Width = 9
                    });
                }
            }
            // Only one trailing blank row is removed before the end-of-line row is added.
            if (string.IsNullOrWhiteSpace(brlList.Last().Line))
                brlList.RemoveAt(brlList.Count() - 1);

            // The end-of-line row comes from the PlusEndLine command's LineStr. When chnbrl.Get36
            // of it is all spaces, it is first converted with chnbrl.Get2356From1425. It is then
            // appended last with Width 3.
            string l1x = PrintCommand(Type_Print.PlusEndLine).LineStr;
            if (chnbrl.Get36(l1x.ToList()).All((c) => c == ' ')) l1x = new string(chnbrl.Get2356From1425(l1x.ToList()).ToArray());
            brlList.Add(new PrintLine()
            {
                Line = l1x,
                Width = 3
            });
            return brlList;
        }


        /// <summary>
        /// Mirrors the page, so the end-of-line row comes first instead of last. Unlike the other
        /// reversed paths, this one does not drop the last two dot lines.
        /// </summary>
        private List<PrintLine> Reverse(CPage cpg1, CPage cpg2)
        {
            List<PrintLine> bl1 = GetDotsLines_ExistExtendedDots(cpg1, cpg2);
            if (bl1.Count() < 1) return bl1;

            int maxline = bl1.Count();

            List<PrintLine> brlList = new List<PrintLine>();
            string sp = new string(' ', cpg1.Cell);
            List<PrintLine> lst = new List<PrintLine>();
            lst.AddRange(bl1.Select((l) => new PrintLine
            {
                Line = new string(l.Line.Select((d) => d.Equals('A') ? '@' : (d.Equals('@') ? 'A' : d)).Reverse().ToArray()),
                Width = 21
            }).Reverse());
            maxline = lst.Count();

            // The end-of-line string is rotated with chnbrl.RotatePie. When chnbrl.Get14 of the
            // result is all spaces, it is converted with chnbrl.Get1425From2536.
            string l1x = new string(chnbrl.RotatePie(PrintCommand(Type_Print.PlusEndLine).LineStr.ToList()).ToArray());
            if (chnbrl.Get14(l1x.ToList()).All((c) => c == ' '))  l1x = new string(chnbrl.Get1425From2536(l1x.ToList()).ToArray());
            brlList.Add(new PrintLine()
            {
                Line = l1x,
                Width = 3
            });

            // The first two mirrored lines form their own group. When the first line has content,
            // they are merged with a blank into a Width 9 row; otherwise a blank row of Width 6 is
            // added. Only the first line is tested.
            if (!string.IsNullOrWhiteSpace(lst.First().Line))
            {
                string l1 = lst.FirstOrDefault().Line;
                string l2 = lst.Skip(1).FirstOrDefault().Line;
                if (string.IsNullOrEmpty(l1)) l1 = sp;
                if (string.IsNullOrEmpty(l2)) l2 = sp;
                brlList.Add(new PrintLine()
                {
                    Line = new string(chnbrl.GetFrom14_14_14(l1.ToList(), l2.ToList(), sp.ToList()).ToArray()),
                    Width = 9
                });

            }
            else
            {
                brlList.Add(new PrintLine()
                {
                    Line = sp,
                    Width = 6
                });
            }
            // The remaining lines are grouped by five from index 2, with the same widths as the
            // forward layout. Example: 12 mirrored lines give the leading pair (0 to 1), a full
            // group (2 to 6) and a group (7 to 11).
            for (int i = 2; i < maxline;)
            {
                string l1 = lst.Skip(i++).FirstOrDefault()?.Line;
                string l2 = lst.Skip(i++).FirstOrDefault()?.Line;
                string l3 = lst.Skip(i++).FirstOrDefault()?.Line;
                if (string.IsNullOrEmpty(l1)) l1 = sp;
                if (string.IsNullOrEmpty(l2)) l2 = sp;
                if (string.IsNullOrEmpty(l3)) l3 = sp;

                string l4 = lst.Skip(i++).FirstOrDefault()?.Line;
                string l5 = lst.Skip(i++).FirstOrDefault()?.Line;
                if (string.IsNullOrEmpty(l4)) l4 = sp;
                if (string.IsNullOrEmpty(l5)) l5 = sp;

                string zen = new string(chnbrl.GetFrom14_14_14(l1.ToList(), l2.ToList(), l3.ToList()).ToArray());
                if (string.IsNullOrWhiteSpace(zen))
                {
                    brlList.Add(new PrintLine() { Line = sp, Width = 21 });
                }
                else
                {
                    brlList.Add(new PrintLine() { Line = zen, Width = 3 });
                    brlList.Add(new PrintLine() { Line = sp, Width = 6 });
                }
                if (string.IsNullOrWhiteSpace(l4))
                {

                    brlList.Add(new PrintLine() { Line = sp, Width = 12 });
                }
                else
                {
                    brlList.Add(new PrintLine()
                    {
                        Line = new string(chnbrl.GetFrom14_14_14(l4.ToList(), l5.ToList(), sp.ToList()).ToArray()),
                        Width = 9
                    });
                }
            }
            // As in the forward layout, only one trailing blank row is removed.
            if (string.IsNullOrWhiteSpace(brlList.Last().Line))
                brlList.RemoveAt(brlList.Count() - 1);
            return brlList;
        }
    }

}
