/*
 * Unit tests for CBook and its pages on a book of 32 cells by 22 lines. They cover NABCC number
 * conversion, interline and back-face data, double pages, line counts, page comparison, figure
 * page lists, round trips through the Calvifen book form, frame, note and guide line lookup, and
 * Unicode output.
 */
using RalveTor;
using Xunit;

namespace Winktn.Tests
{
    public class BookTests
    {
        /// <summary>
        /// Adds a page only from the second argument on, because a new book already has page 1, so
        /// Book() returns a single empty page.
        /// </summary>
        private static CBook Book(params string[] line1)
        {
            var cbk = new CBook(32, 22, 1);
            for (int pg = 1; pg <= line1.Length; pg++)
            {
                if (pg > 1) cbk.AddPage();
                cbk.SetLineString(pg, 1, line1[pg - 1]);
            }
            return cbk;
        }

        /// <summary>
        /// A NABCC number is '#' followed by letter digits ('J' is 0); len pads with leading J
        /// cells, so 5 with len 3 gives "#JJE", and without the '#' the text reads as 0.
        /// </summary>
        [Theory]
        [InlineData(12, 0, "#AB")]
        [InlineData(5, 3, "#JJE")]
        [InlineData(109, 0, "#AJI")]
        public void NabccNumbers_ConvertBothWays(int n, int len, string nabcc)
        {
            var cbk = Book();
            Assert.Equal(nabcc, cbk.NumberToNabccNumber(n, len));
            Assert.Equal(n, cbk.NabccNumberToNumber(nabcc));
            Assert.Equal(cbk.NumberToNabccNumber(n + 1), cbk.NabccNumberPlusNumber(nabcc, 1));
            Assert.Equal(0, cbk.NabccNumberToNumber(nabcc.Substring(1)));
        }

        [Fact]
        public void NabccUnderNumbers_ConvertBothWays()
        {
            // The under-number form is '#' followed by ASCII digits; a trailing space still
            // parses, and text without '#' reads as 0.
            var cbk = Book();
            Assert.Equal("#12", cbk.NumberToNabccUnderNumber(12));
            Assert.Equal(12, cbk.NabccUnderNumberToNumber("#12 "));
            Assert.Equal("#20", cbk.NabccUnderNumberPlusNumber("#19", 1));
            Assert.Equal(0, cbk.NabccUnderNumberToNumber("19"));
        }

        [Fact]
        public void SetInterLineFromGnb_ReversesAppendedPage()
        {
            var cbk = Book("ONE", "TWO");
            // After loading interline data into page 1, page 1 must stay unreversed and only page
            // 2 must be reversed.
            cbk.SetInterLineFromGnb(new byte[] { 1, 0, 0x6C, 0, 0, 0, 0, 0, 0, 0, 0 }, 1);
            Assert.Equal((false, true), (cbk.PageReverse(1), cbk.PageReverse(2)));
        }

        [Fact]
        public void ClearBackFaceInPage_ClearsLinesWithoutExtendedDots()
        {
            var cpg = Book("ONE").NthPage(1);
            cpg.SetBackFaceLine(1, " AC");
            Assert.True(cpg.ClearBackFaceInPage(0));
            Assert.False(cpg.ExistBackFace());
            Assert.Equal("ONE", cpg.GetLineString(1).Trim());
        }

        [Fact]
        public void DoublePage_CopyPageBack_KeepsBothPages()
        {
            var cbk = Book("LEFT", "RIGHT");
            cbk.PageReverse(2, true);
            // With page 2 reversed, the double page is 64 cells wide and holds page 2 from cell 32
            // onward.
            var dp = cbk.DoublePage(1);
            Assert.Equal((64, "RIGHT"), (dp.Cell, dp.GetLineString(1, 32).Trim()));
            dp.SetLineString(1, "NEW LEFT", 0, 32);
            // Copying back writes both halves to pages 1 and 2 and keeps each page's reverse flag.
            Assert.True(cbk.CopyPage(1, dp));
            Assert.Equal(("NEW LEFT", "RIGHT"), (cbk.GetBrlLine(1, 1).Trim(), cbk.GetBrlLine(2, 1).Trim()));
            Assert.Equal((false, true), (cbk.PageReverse(1), cbk.PageReverse(2)));
        }

        [Fact]
        public void MinusLine_RemoveLinesOverLine_AutoSetLineMode_ShrinkToPageLines()
        {
            var cpg = Book().NthPage(1);
            cpg.PlusLine(3);
            // Removing five lines after adding three stops at the page's 22 lines and does not go
            // below them.
            Assert.Equal(22, cpg.MinusLine(5));
            cpg.PlusLine(2);
            Assert.Equal(22, cpg.RemoveLinesOverLine(false));
            cpg.PgMode = PageMode.Page_Table;
            // In table mode with carriage returns on every line, automatic line mode still shrinks
            // the three extra lines back to 22.
            cpg.SetAllLinesCR(true);
            cpg.PlusLine(3);
            cpg.AutoSetLineModeInPage(true);
            Assert.Equal(22, cpg.MaxLine());
        }

        [Fact]
        public void NotEqualPages_ListsChangedAndMissingPages()
        {
            var cbk = Book("ONE", "TWO", "THREE");
            var old = cbk.Clone();
            Assert.Empty(cbk.NotEqualPages(old));
            old.SetLineString(2, 3, "CHANGED");
            // Page 2 differs by one line and page 3 is missing from the shortened copy, so both
            // are listed.
            old.MinusPage();
            Assert.Equal(new List<int> { 2, 3 }, cbk.NotEqualPages(old));
        }

        [Fact]
        public void ClearExtendedDots_ClearsEveryPage()
        {
            var cbk = Book("ONE", "TWO");
            cbk.NthPage(1).SetInterLine(1, " B^G");
            cbk.NthPage(2).SetInterLine(3, "GG");
            // ExistExtendDots gives 2 here, one for each page holding extended dots, and
            // ClearExtendedDots reports false once nothing is left to clear.
            Assert.Equal(2, cbk.ExistExtendDots());
            Assert.True(cbk.ClearExtendedDots());
            Assert.Equal(0, cbk.ExistExtendDots());
            Assert.Equal("ONE", cbk.GetLineString(1, 1).Trim());
            Assert.False(cbk.ClearExtendedDots());
        }

        [Fact]
        public void EdelPageLists_SplitFigureAndBackPages()
        {
            var cbk = Book("ONE", "TWO", "THREE");
            foreach (var pg in new[] { 2, 3 })
            {
                var edl = new CEdel();
                edl.AddLine("1ADADAJAJ");
                cbk.AddEdel(pg, edl);
            }
            cbk.SetLineString(3, 0, ";<EU>");
            Assert.Equal(new List<int> { 2, 3 }, cbk.AllEdelPageList(1, 3));
            Assert.Equal(new List<int> { 2 }, cbk.EdelPageListWithoutUra(1, 3));
            Assert.Equal(new List<int> { 3 }, cbk.EdelUraPageList(1, 3));
            Assert.Equal(new List<int> { 1 }, cbk.BraillePageListWithoutEdel(1, 3));
            Assert.Equal(new List<int> { 1, 2 }, cbk.BraillePageListWithoutUra(1, 3));
            // A range that runs past the last page yields an empty list, not a partial one.
            Assert.Empty(cbk.AllEdelPageList(1, 4));
        }

        [Fact]
        public void CalvifenBook_RoundTrip()
        {
            var cbk = Book("ONE", "TWO");
            cbk.NthPage(1).SetInterLine(1, " B^G");
            cbk.NthPage(1).SetBackFaceLine(1, "A");
            cbk.PageReverse(2, true);
            cbk.PageFF(2, true);
            var edl = new CEdel();
            edl.AddLine("1ADADAJAJ");
            cbk.AddEdel(2, edl);
            var back = new CBook();
            // The round trip must keep interline dots, back face, the reverse and form-feed flags
            // and the figure, so NotEqualBook finds no page.
            Assert.True(back.SetFromCalvifenBook(cbk.GetCalvifenBook()));
            Assert.Empty(cbk.NotEqualBook(back));
            Assert.Equal((" B^G", "O"), (back.NthPage(1).GetExtendedDotsLine(1).TrimEnd(), back.NthPage(1).GetBackFaceLine(1).TrimEnd()));
            Assert.Equal((true, true), (back.PageReverse(2), back.PageFF(2)));
        }

        [Fact]
        public void NoteAndGuideLines_AreFound()
        {
            var cpg = Book("ONE").NthPage(1);
            Assert.False(cpg.ExistNoteLine() || cpg.ExistGuideLine());
            cpg.SetLineString(5, "3333333333 ,NOTE 3333333333");
            cpg.SetLineString(0, " ;P#AB ,GUIDE");
            Assert.True(cpg.ExistNoteLine() && cpg.ExistGuideLine());
        }

        [Theory]
        [InlineData(0, "open", 3)]
        [InlineData(4, "open", -1)]
        [InlineData(0, "close", 6)]
        [InlineData(0, "side", -1)]
        public void WhereIsFrameLine_FindsFrameFromLine(int ln, string typ, int found)
        {
            var cpg = Book().NthPage(1);
            cpg.SetLineString(3, "  6333333334");
            cpg.SetLineString(6, "  H33333333J");
            Assert.Equal(found, cpg.WhereIsFrameLine(ln, typ));
        }

        [Theory]
        [InlineData(true, "\u2801\u2803")]
        [InlineData(false, "\u2818\u2808")]
        public void GetUnicodeLine_ShowsConvexAndConcave(bool convex, string expected)
        {
            var cbk = Book("AB");
            // Convex output gives the Unicode braille of "AB" as written, while concave gives
            // different patterns; a page that does not exist gives null.
            Assert.Equal(expected, cbk.GetUnicodeLine(1, 1, convex).Trim());
            Assert.Null(cbk.GetUnicodeLine(2, 1));
        }

        [Fact]
        public void PageCopiesKeepTheFigureSheetCompareAndDropTheRightLines()
        {
            var cbk = new CBook(32, 22, 1);
            foreach (var l in new[] { "1ADADAJAJ", "2AJAJBABA" })
            {
                var edl = new CEdel();
                edl.AddLine(l);
                cbk.AddEdel(1, edl);
            }
            // Clone and CloneOnPaperWindow must both keep the selected figure sheet and compare
            // equal to the source until a line is added.
            cbk.NthPage(1).SetCurrentEdelSheet(1);
            var copy = cbk.Clone();
            Assert.Equal((1, 1), (cbk.NthPage(1).CurrentEdelSheet, copy.NthPage(1).CurrentEdelSheet));
            Assert.Empty(copy.NotEqualBook(cbk));
            Assert.Empty(cbk.CloneOnPaperWindow(cbk.PaperWindow).NotEqualBook(cbk));
            cbk.NthPage(1).PlusLine(2);
            Assert.Equal(new List<int> { 1 }, cbk.NotEqualBook(copy));

            var pg = new CBook(32, 22, 1).NthPage(1);
            pg.SetLineString(1, "33333333");
            pg.SetLineString(2, "33333333");
            pg.SetLineString(3, "TEXT");
            pg.PlusLine(2);
            pg.SetLineMode(1, CLineMode.LineMiddleOneDotLine);
            pg.SetLineMode(2, CLineMode.LineMiddleOneDotLine);
            Assert.Equal(22, pg.RemoveLinesOverLine(false));
            Assert.Equal("TEXT", pg.GetLineString(1).Trim());
        }
    }
}
