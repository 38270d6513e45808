/*
 * Builds the ordered list of print lines for one-sided pages in five variants: plain pages, pages
 * with extended dots or a guide line, pages with an end-of-line command, and pages closed by an
 * end-of-book line or a closed-frame line. Each class claims pages in IsMyName and builds lines in
 * GetBrlLinesListForPrint. Each PageCode returns SingleSided24 for pages wider than 32 cells and
 * SingleSided22 otherwise. When a page has PageReverse set, the lines go through a reversal that
 * flips line order and character order and remaps cells before any closing line is placed. Some
 * classes call PrintCommandContained in GetBrlLinesListForPrint without calling
 * AnalyzePrintCommand first, so they rely on IsMyName having analyzed the same page on the same
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveTor;

namespace CBrlPrinter
{
    /// <summary>
    /// Fallback maker for one-sided printing: its IsMyName accepts every page printed in
    /// Style_OneSide, whatever its content.
    /// </summary>
    public class CMakePrintListEsa721_Normal:CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, CPage cpg)
        {
            if (stp != Style_Print.Style_OneSide) return false;
            return true;
        }
        public override BrlPrinterCode PageCode(CPage cpg)
        {
            // For example, Cell 34 gives SingleSided24, while Cell 32 gives SingleSided22.
            return cpg.Cell > 32 ? BrlPrinterCode.SingleSided24 : BrlPrinterCode.SingleSided22;
        }
        public override List<PrintLine> GetBrlLinesListForPrint(CPage cpg1, CPage cpg2, int cr_step = 21)
        {
            // The cr_step argument is ignored here. The base receives 42 when the page has at most
            // 20 lines and 33 otherwise, so MaxLine 20 gives 42 and MaxLine 21 gives 33.
            var prls = base.GetBrlLinesListForPrint(cpg1, cpg2, cpg1.MaxLine() <= 20 ? 42 : 33);
            // Short pages are reversed by the base NormalReverse and longer pages by the local
            // Reverse; both paths finish with RemoveLastSpaceLine.
            if (cpg1.MaxLine() <= 20) return RemoveLastSpaceLine(cpg1.PageReverse ? NormalReverse(prls) : prls);
            return RemoveLastSpaceLine(cpg1.PageReverse ? Reverse(prls) : prls);
        }
        /// <summary>
        /// Returns a blank lead line of Width 12, then the input lines in reverse order, with the
        /// original first line last at Width 21. For example, [A, B, C] becomes [blank, C', B',
        /// A'(21)], where a primed line is rotated by RotatePie and has its characters reversed.
        /// The input must hold at least one line, because the first line's Line is read.
        /// </summary>
        private List<PrintLine> Reverse(List<PrintLine> pls)
        {
            List<PrintLine> retPrLines = new List<PrintLine>();
            PrintLine prl = pls.FirstOrDefault();
            // The blank lead line takes the first line's length so that every output row keeps the
            // same length.
            retPrLines.Add(new PrintLine() { Line = new string(' ', prl.Line.Length), Width = 12 });
            if (string.IsNullOrWhiteSpace(prl.Line))
            {
                // A blank first line is reused rather than copied, so the caller's PrintLine
                // object also ends up with Width 21.
                prl.Width = 21;
                retPrLines.Insert(1, prl);
            }
            else
            {
                var str = new string(chnbrl.RotatePie(prl.Line.ToList()).ToArray());
                // A missing underline is replaced by spaces of the same length, so it rotates and
                // reverses in step with the dot line.
                var ustr = string.IsNullOrEmpty(prl.ULine) ? new string(' ', str.Length) : prl.ULine;
                ustr = new string(chnbrl.RotatePie(ustr.ToList()).ToArray());
                retPrLines.Insert(1, new PrintLine() { Line = new string(str.Reverse().ToArray()), ULine = new string(ustr.Reverse().ToArray()), Width = 21 });
            }

            foreach (PrintLine pl in pls.Skip(1))
            {
                // Each insert at index 1 pushes earlier inserts down, which reverses the order
                // while the lead blank stays at index 0. Blank lines keep their own Width.
                if (string.IsNullOrWhiteSpace(pl.Line)) retPrLines.Insert(1, pl);
                else
                {
                    var str = new string(chnbrl.RotatePie(pl.Line.ToList()).ToArray());
                    var ustr = string.IsNullOrEmpty(pl.ULine) ? new string(' ', str.Length) : pl.ULine;
                    ustr = new string(chnbrl.RotatePie(ustr.ToList()).ToArray());
                    retPrLines.Insert(1, new PrintLine() { Line = new string(str.Reverse().ToArray()), ULine = new string(ustr.Reverse().ToArray()), Width = pl.Width });
                }
            }
            return retPrLines;
        }
    }

    /// <summary>
    /// Claims one-sided pages that either carry a PlusGuideLine command or contain extended dots.
    /// </summary>
    public class CMakePrintListEsa721_NormalWithExtended : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, CPage cpg)
        {
            if (stp != Style_Print.Style_OneSide) return false;
            // The command analysis must run before PrintCommandContained is queried.
            AnalyzePrintCommand(cpg);
            if (PrintCommandContained(Type_Print.PlusGuideLine)) return true;
            return cpg.ExistExtendedDots();
        }
        public override BrlPrinterCode PageCode(CPage cpg)
        {
            return cpg.Cell > 32 ? BrlPrinterCode.SingleSided24 : BrlPrinterCode.SingleSided22;
        }
        public override List<PrintLine> GetBrlLinesListForPrint(CPage cpg1, CPage cpg2, int cr_step = 21)
        {
            // No AnalyzePrintCommand call is made here, so this check depends on the analysis done
            // in IsMyName for this page.
            if (PrintCommandContained(Type_Print.PlusGuideLine))
                SetGuideLineInPage();
            if (!cpg1.PageReverse) return RemoveLastSpaceLine(GetBrlLinesForEsa721(cpg1, cpg2));
            // Reversed pages start from the raw dot rows, and RemoveLastSpaceLine runs again on
            // the result of reverse.
            return RemoveLastSpaceLine(reverse(GetDotsLines_ExistExtendedDots(cpg1, cpg2)));
        }
        /// <summary>
        /// Turns the dot rows upside down, then packs each group of five rows into two print lines:
        /// rows 1–2 plus a blank row at Width 12, and rows 3–5 at Width 21.
        /// </summary>
        private List<PrintLine> reverse(List<PrintLine> prlist)
        {
            List<PrintLine> reverseprlist = new List<PrintLine>();
            // Each row has its characters reversed with 'A' and '@' swapped, and then the row
            // order is reversed. The new PrintLines carry no ULine and no Width.
            reverseprlist.AddRange(prlist.Select(l => new PrintLine() { Line = new string(l.Line.Reverse().Select(
                            d => d == 'A' ? '@' :
                            d == '@' ? 'A' : d).ToArray()) }).Reverse());
            List<PrintLine> returnprlist = new List<PrintLine>();
            // The padding row takes the length of the first reversed row, so the input must not be
            // empty.
            string spaceline = new string(' ',reverseprlist.FirstOrDefault().Line.Length);
            // For example, 7 rows give (r0, r1, blank) at Width 12 and (r2, r3, r4) at Width 21,
            // then (r5, r6, blank) at Width 12 and (blank, blank, blank) at Width 21.
            for (int i = 0; i < reverseprlist.Count; i += 5)
            {
                var line1 = reverseprlist.Skip(i).FirstOrDefault()?.Line;
                var line2 = reverseprlist.Skip(i + 1).FirstOrDefault()?.Line;
                if (string.IsNullOrEmpty(line1)) line1 = spaceline;
                if (string.IsNullOrEmpty(line2)) line2 = spaceline;
                returnprlist.Add(new PrintLine() { Line = new string(
                    chnbrl.GetFrom14_14_14(line1.ToList(), line2.ToList(), spaceline.ToList()).ToArray()),Width=12 });
                
                var line3 = reverseprlist.Skip(i + 2).FirstOrDefault()?.Line;
                var line4 = reverseprlist.Skip(i + 3).FirstOrDefault()?.Line;
                var line5 = reverseprlist.Skip(i + 4).FirstOrDefault()?.Line;
                if (string.IsNullOrEmpty(line3)) line3 = spaceline;
                if (string.IsNullOrEmpty(line4)) line4 = spaceline;
                if (string.IsNullOrEmpty(line5)) line5 = spaceline;
                returnprlist.Add(new PrintLine()
                {
                    Line = new string(
                    chnbrl.GetFrom14_14_14(line3.ToList(), line4.ToList(), line5.ToList()).ToArray()),
                    Width = 21
                });
            }
            // Only the first packed line is checked; when it is blank it is dropped.
            if (string.IsNullOrWhiteSpace(returnprlist.First().Line)) returnprlist.RemoveAt(0);
            return RemoveLastSpaceLine(returnprlist);
        }
    }
    /// <summary>
    /// Claims one-sided pages whose analyzed commands include PlusEndLine.
    /// </summary>
    public class CMakePrintListEsa721_PlusEndOfLine : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, CPage cpg)
        {
            if (stp != Style_Print.Style_OneSide) return false;
            AnalyzePrintCommand(cpg);
            if (PrintCommandContained(Type_Print.PlusEndLine)) return true;
            return false;
        }
        public override BrlPrinterCode PageCode(CPage cpg)
        {
            return cpg.Cell > 32 ? BrlPrinterCode.SingleSided24 : BrlPrinterCode.SingleSided22;
        }
        public override List<PrintLine> GetBrlLinesListForPrint(CPage cpg1, CPage cpg2, int cr_step = 21)
        {
            // The guide line is set before the direction check, so both forward and reversed
            // output include it.
            if (PrintCommandContained(Type_Print.PlusGuideLine))
                SetGuideLineInPage();
            if (cpg1.PageReverse) return Reverse(cpg1, cpg2);
            var pls = GetBrlLinesWithAllExtendedLineForEsa721(cpg1, cpg2);
            if (pls.Count() < 1) return pls;
            // Removing the last line and adding it back leaves it in the same position, so the net
            // effect is Width 9 on the last line plus the command's LineStr at Width 0. For
            // example, [L1(21), L2(21)] becomes [L1(21), L2(9), End(0)].
            PrintLine prl = pls.Last();
            pls.RemoveAt(pls.Count() - 1);
            prl.Width = 9;
            pls.Add(prl);
            pls.Add(new PrintLine() { Line = PrintCommand(Type_Print.PlusEndLine).LineStr,Width=0 });
            return pls;
        }
        /// <summary>
        /// Rotates each line and reverses its characters, and also passes lines with Width 12 or
        /// less through Get1425From2536. Lines are inserted at the front, which reverses the order
        /// while each keeps its Width. The result is [End(21), originalLast(9), …, originalFirst].
        /// </summary>
        private List<PrintLine> Reverse(CPage cpg1, CPage cpg2)
        {
            var pls = GetBrlLinesWithAllExtendedLineForEsa721(cpg1, cpg2);
            if (pls.Count() < 1) return pls;
            List<PrintLine> retPrLines = new List<PrintLine>();
            foreach (PrintLine pl in pls)
            {
                var rstr = new string(chnbrl.RotatePie(pl.Line.ToList()).ToArray().Reverse().ToArray());
                if (pl.Width <= 12) rstr = new string(chnbrl.Get1425From2536(rstr.ToList()).ToArray());
                retPrLines.Insert(0, new PrintLine() { Line = rstr, Width = pl.Width });
            }

            string plline;
            plline = PrintCommand(Type_Print.PlusEndLine).LineStr;
            plline = new string(chnbrl.RotatePie(plline.ToList()).ToArray());
            // The rotated end line goes through Get1425From2536 only when its Get14 result is
            // blank.
            if (string.IsNullOrWhiteSpace(new string(chnbrl.Get14(plline.ToList()).ToArray()))) plline = new string(chnbrl.Get1425From2536(plline.ToList()).ToArray());
            // This runs before the end line is inserted, so Width 9 lands on the original last
            // line.
            retPrLines.First().Width = 9;
            retPrLines.Insert(0, new PrintLine() { Line = plline, Width = 21 });
            return retPrLines;
        }
    }
    /// <summary>
    /// Claims one-sided pages whose first print type, as reported by GetTypeOfPrint(cpg, 1), is
    /// PlusEndOfBook.
    /// </summary>
    public class CMakePrintListEsa721_PlusEndOfBookLine : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, CPage cpg)
        {
            if (stp != Style_Print.Style_OneSide) return false;
            if (GetTypeOfPrint(cpg, 1).Item1 != Type_Print.PlusEndOfBook) return false;
            return true;
        }
        public override BrlPrinterCode PageCode(CPage cpg)
        {
            return cpg.Cell > 32 ? BrlPrinterCode.SingleSided24 : BrlPrinterCode.SingleSided22;
        }
        public override List<PrintLine> GetBrlLinesListForPrint(CPage cpg1, CPage cpg2, int cr_step = 21)
        {
            var pls = GetBrlLinesForEsa721(cpg1, cpg2);
            if (pls.Count() < 1) return pls;
            // Reversed pages are rebuilt from dot rows in Reverse; the list from
            // GetBrlLinesForEsa721 then serves only for the empty check.
            if (cpg1.PageReverse) return Reverse(cpg1,cpg2);
            PrintLine pl = pls.Last();
            // A last line that is not blank and has Width 12 is returned unchanged, and no
            // end-of-book line is added.
            if (!string.IsNullOrWhiteSpace(pl.Line) && pl.Width == 12) return pls;
            // A trailing blank line at Width 12 is dropped, and the line before it becomes the one
            // that is widened.
            if (pl.Width == 12)
            {
                pls.RemoveAt(pls.Count() - 1);
                pl = pls.Last();
            }
            pls.RemoveAt(pls.Count() - 1);
            // For example, [..., X(21), blank(12)] and [..., X(21)] both end as [..., X(30),
            // EndLineOfBook(3)].
            pl.Width = 30;
            pls.Add(pl);
            pls.Add(new PrintLine() { Line = EndLineOfBook(cpg1.Cell),Width=3 });
            return pls;
        }
        private List<PrintLine> Reverse(CPage cpg1,CPage cpg2)
        {
            var prlist = GetDotsLines_ExistExtendedDots(cpg1, cpg2);
            List<PrintLine> reverseprlist = new List<PrintLine>();
            // Reverses each row's characters with 'A' and '@' swapped, then reverses the row
            // order; new lines carry no Width.
            reverseprlist.AddRange(prlist.Select(l => new PrintLine()
            {
                Line = new string(l.Line.Reverse().Select(
                       d => d == 'A' ? '@' :
                       d == '@' ? 'A' : d).ToArray())
            }).Reverse());
            string spaceline = new string(' ', reverseprlist.FirstOrDefault().Line.Length);
            List<PrintLine> returnprlist = new List<PrintLine>();
            // The first reversed row, which was the page's bottom row, decides the head. If it is
            // not blank, the first two rows are packed at Width 12 and no end-of-book line is
            // added. If it is blank, the rotated EndLineOfBook at Width 30 stands in for those
            // rows.
            if (!string.IsNullOrWhiteSpace(reverseprlist.First().Line))
            {
                var line1 = reverseprlist.FirstOrDefault()?.Line;
                var line2 = reverseprlist.Skip(1).FirstOrDefault()?.Line;
                if (string.IsNullOrEmpty(line1)) line1 = spaceline;
                if (string.IsNullOrEmpty(line2)) line2 = spaceline;
                returnprlist.Add(new PrintLine()
                {
                    Line = new string(
                    chnbrl.GetFrom14_14_14(line1.ToList(), line2.ToList(), spaceline.ToList()).ToArray()),
                    Width = 12
                });
            }
            else
                returnprlist.Add(new PrintLine() { Line = new string(chnbrl.RotatePie(EndLineOfBook(cpg1.Cell).ToList()).ToArray()), Width = 30 });
            // Both heads consume the first two rows, so the input needs at least two rows.
            reverseprlist.RemoveRange(0, 2);
            // In each group of five, rows 1–3 form one line. If row 4 is blank, that line gets
            // Width 33 and nothing else is added. Otherwise it gets Width 21, followed by (row 4,
            // row 5, blank) at Width 12.
            for (int i = 0; i < reverseprlist.Count(); i += 5)
            {
                var line1 = reverseprlist.Skip(i).FirstOrDefault()?.Line;
                var line2 = reverseprlist.Skip(i + 1).FirstOrDefault()?.Line;
                var line3 = reverseprlist.Skip(i + 2).FirstOrDefault()?.Line;
                var line4 = reverseprlist.Skip(i + 3).FirstOrDefault()?.Line;
                var line5 = reverseprlist.Skip(i + 4).FirstOrDefault()?.Line;
                if (string.IsNullOrEmpty(line1)) line1 = spaceline;
                if (string.IsNullOrEmpty(line2)) line2 = spaceline;
                if (string.IsNullOrEmpty(line3)) line3 = spaceline;
                if (string.IsNullOrEmpty(line4)) line4 = spaceline;
                if (string.IsNullOrEmpty(line5)) line5 = spaceline;

                returnprlist.Add(new PrintLine() {
                    Line = new string(
                    chnbrl.GetFrom14_14_14(line1.ToList(), line2.ToList(), line3.ToList()).ToArray()),
                    Width =  string.IsNullOrWhiteSpace(line4)?33:21
                });
                if (!string.IsNullOrWhiteSpace(line4)) returnprlist.Add(new PrintLine()
                {
                    Line = new string(
                    chnbrl.GetFrom14_14_14(line4.ToList(), line5.ToList(), spaceline.ToList()).ToArray()),
                    Width = 12
                });
            }
            return returnprlist;
        }
    }
    /// <summary>
    /// Works like the end-of-book variant but closes the page with LineOfFrameClosed; it claims
    /// pages whose first print type is PlusFrameClosed.
    /// </summary>
    public class CMakePrintListEsa721_PlusFrameClosed : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, CPage cpg)
        {
            if (stp != Style_Print.Style_OneSide) return false;
            if (GetTypeOfPrint(cpg, 1).Item1 != Type_Print.PlusFrameClosed) return false;
            return true;
        }
        public override BrlPrinterCode PageCode(CPage cpg)
        {
            return cpg.Cell > 32 ? BrlPrinterCode.SingleSided24 : BrlPrinterCode.SingleSided22;
        }
        public override List<PrintLine> GetBrlLinesListForPrint(CPage cpg1, CPage cpg2, int cr_step = 21)
        {
            var pls = GetBrlLinesForEsa721(cpg1, cpg2);
            if (pls.Count() < 1) return pls;
            // Reverse rebuilds from dot rows, so the list fetched above is used only for the empty
            // check.
            if (cpg1.PageReverse) return Reverse(cpg1, cpg2);
            PrintLine pl = pls.Last();
            // A last line that is not blank and has Width 12 leaves the list unchanged, with no
            // frame line added.
            if (!string.IsNullOrWhiteSpace(pl.Line) && pl.Width == 12) return pls;
            if (pl.Width == 12)
            {
                pls.RemoveAt(pls.Count() - 1);
                pl = pls.Last();
            }
            pls.RemoveAt(pls.Count() - 1);
            // For example, [..., X(21), blank(12)] becomes [..., X(30), LineOfFrameClosed(3)].
            pl.Width = 30;
            pls.Add(pl);
            pls.Add(new PrintLine() { Line = LineOfFrameClosed(cpg1.Cell), Width = 3 });
            return pls;
        }
        private List<PrintLine> Reverse(CPage cpg1, CPage cpg2)
        {
            var prlist = GetDotsLines_ExistExtendedDots(cpg1, cpg2);
            List<PrintLine> reverseprlist = new List<PrintLine>();
            reverseprlist.AddRange(prlist.Select(l => new PrintLine()
            {
                Line = new string(l.Line.Reverse().Select(
                       d => d == 'A' ? '@' :
                       d == '@' ? 'A' : d).ToArray())
            }).Reverse());
            string spaceline = new string(' ', reverseprlist.FirstOrDefault().Line.Length);
            List<PrintLine> returnprlist = new List<PrintLine>();
            // A non-blank bottom row is packed with the next row at Width 12; a blank one is
            // replaced by the frame line at Width 30.
            if (!string.IsNullOrWhiteSpace(reverseprlist.First().Line))
            {
                var line1 = reverseprlist.FirstOrDefault()?.Line;
                var line2 = reverseprlist.Skip(1).FirstOrDefault()?.Line;
                if (string.IsNullOrEmpty(line1)) line1 = spaceline;
                if (string.IsNullOrEmpty(line2)) line2 = spaceline;
                returnprlist.Add(new PrintLine()
                {
                    Line = new string(
                    chnbrl.GetFrom14_14_14(line1.ToList(), line2.ToList(), spaceline.ToList()).ToArray()),
                    Width = 12
                });
            }
            else
                returnprlist.Add(new PrintLine() { Line = new string(chnbrl.RotatePie(LineOfFrameClosed(cpg1.Cell).ToList()).ToArray().Reverse().ToArray()), Width = 30 });
            // Two rows are consumed by the head in either branch, which requires at least two
            // rows.
            reverseprlist.RemoveRange(0, 2);
            // Groups of five are packed the same way as in the end-of-book reversal: Width 33 when
            // row 4 is blank, otherwise Width 21 followed by a Width 12 line.
            for (int i = 0; i < reverseprlist.Count(); i += 5)
            {
                var line1 = reverseprlist.Skip(i).FirstOrDefault()?.Line;
                var line2 = reverseprlist.Skip(i + 1).FirstOrDefault()?.Line;
                var line3 = reverseprlist.Skip(i + 2).FirstOrDefault()?.Line;
                var line4 = reverseprlist.Skip(i + 3).FirstOrDefault()?.Line;
                var line5 = reverseprlist.Skip(i + 4).FirstOrDefault()?.Line;
                if (string.IsNullOrEmpty(line1)) line1 = spaceline;
                if (string.IsNullOrEmpty(line2)) line2 = spaceline;
                if (string.IsNullOrEmpty(line3)) line3 = spaceline;
                if (string.IsNullOrEmpty(line4)) line4 = spaceline;
                if (string.IsNullOrEmpty(line5)) line5 = spaceline;

                returnprlist.Add(new PrintLine()
                {
                    Line = new string(
                    chnbrl.GetFrom14_14_14(line1.ToList(), line2.ToList(), line3.ToList()).ToArray()),
                    Width = string.IsNullOrWhiteSpace(line4) ? 33 : 21
                });
                if (!string.IsNullOrWhiteSpace(line4)) returnprlist.Add(new PrintLine()
                {
                    Line = new string(
                    chnbrl.GetFrom14_14_14(line4.ToList(), line5.ToList(), spaceline.ToList()).ToArray()),
                    Width = 12
                });
            }
            return returnprlist;
        }
    }
}
