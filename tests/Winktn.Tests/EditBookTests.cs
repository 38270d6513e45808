using CWinktnEditdll;
using RalveTor;
using Xunit;
using A = CWinktnEditdll.CCalvifenEditAction;

namespace Winktn.Tests
{
    public class EditBookTests
    {
        const string Note = "3333333333333 @N3 33333333333333";

        // A 32x22 book of `pages` pages; each line given as "page.line=text".
        static CBook Book(int pages, params string[] lines)
        {
            // Pages are added until MaxPage reaches the request; a request at or below the
            // starting count adds none.
            var book = new CBook(32, 22, 1);
            while (book.MaxPage() < pages) book.AddPage();
            foreach (var l in lines)
            {
                int dot = l.IndexOf('.'), eq = l.IndexOf('=');
                book.SetLineString(int.Parse(l.Substring(0, dot)), int.Parse(l.Substring(dot + 1, eq - dot - 1)), l.Substring(eq + 1));
            }
            return book;
        }

        static CEditBook Edit(CBook book, int pg = 1, int ln = 1, int cl = 0)
        {
            var e = new CEditBook(book);
            if (pg != 1) e.SetPosition(A.CurrentPage, pg);
            if (ln != 1) e.SetPosition(A.CurrentLine, ln);
            if (cl != 0) e.SetPosition(A.CurrentCell, cl);
            return e;
        }

        static string Line(CEditBook e, int pg, int ln) => e.GetLineStringForScreen(pg * 100 + ln)?.TrimEnd();

        static (int, int, int) Pos(CEditBook e) =>
            (e.Position(A.CurrentPage), e.Position(A.CurrentLine), e.Position(A.CurrentCell));

        // Each expectation "page.line=text" against the book the host saves.
        static void AssertSaved(CEditBook e, params string[] lines)
        {
            // BookForSave is read once, and every expectation is checked against that book.
            var saved = e.BookForSave;
            foreach (var l in lines)
            {
                int dot = l.IndexOf('.'), eq = l.IndexOf('=');
                // The whole "page.line=text" string is compared, so a failure shows which line
                // differed; a null saved line leaves just the prefix and matches an empty
                // expectation.
                Assert.Equal(l, l.Substring(0, eq + 1) + saved.GetLineString(int.Parse(l.Substring(0, dot)), int.Parse(l.Substring(dot + 1, eq - dot - 1)))?.TrimEnd());
            }
        }

        // A page of text lines L01..L(n), a note line at 19 with two notes, and "P2A" on page 2.
        static CBook NotedBook(int n)
        {
            var lines = new List<string> { "1.19=" + Note, "1.20=N1", "1.21=N2", "2.1=P2A" };
            for (int i = 1; i <= n; i++) lines.Add($"1.{i}=L{i:00}");
            return Book(2, lines.ToArray());
        }

        [Theory]
        [InlineData(EditMode.Edit_InsertWordWrapWrite, 5, "1234 ", "ABCD 1234 EFGH IJKL MNOP QRST", "UVW")]
        [InlineData(EditMode.Edit_InsertWriteInLine, 5, "1234 ", "ABCD 1234 EFGH IJKL MNOP QRST UV", "")]
        [InlineData(EditMode.Edit_OverWordWrapWrite, 29, "XYZW", "ABCD EFGH IJKL MNOP QRST UVW", "XYZW")]
        [InlineData(EditMode.Edit_OverWriteInLine, 29, "XYZW", "ABCD EFGH IJKL MNOP QRST UVW XYW", "")]
        public void TypesInEachEditMode(EditMode mode, int cl, string typed, string line1, string line2)
        {
            var e = Edit(Book(1, "1.1=ABCD EFGH IJKL MNOP QRST UVW"), cl: cl);
            e.Param.EditMode = mode;
            e.EditLine(typed);
            AssertSaved(e, "1.1=" + line1, "1.2=" + line2);
        }

        [Theory]
        [InlineData(EditMode.Edit_InsertWordWrapWrite, 13, "ABCD", "EFGH IJKL", 2, 0)]
        [InlineData(EditMode.Edit_OverWordWrapWrite, 13, "ABCD", "EFGH IJKL", 1, 5)]
        [InlineData(EditMode.Edit_OverWriteInLine, 13, "ABCD EFGH IJKL", "", 2, 0)]
        [InlineData(EditMode.Edit_InsertWordWrapWrite, 8, "ABCDEFGH IJKL", "", 1, 4)]
        public void EnterAndBackspace(EditMode mode, int key, string line1, string line2, int ln, int cl)
        {
            var e = Edit(Book(1, "1.1=ABCD EFGH IJKL"), cl: 5);
            e.Param.EditMode = mode;
            e.EditLine(key);
            AssertSaved(e, "1.1=" + line1, "1.2=" + line2);
            Assert.Equal((1, ln, cl), Pos(e));
        }

        [Theory]
        [InlineData(A.NextCell, 0, 2, 2, 3)]
        [InlineData(A.PrevCell, 0, 2, 2, 1)]
        [InlineData(A.MoveToNextWord, 0, 2, 2, 5)]
        [InlineData(A.EndOfCurrentLine, 0, 2, 2, 9)]
        [InlineData(A.NextLine, 0, 2, 3, 2)]
        [InlineData(A.PrevLine, 0, 2, 1, 2)]
        [InlineData(A.NextPage, 1, 3, 1, 2)]
        [InlineData(A.PrevPage, 0, 1, 1, 2)]
        [InlineData(A.CurrentPage, 3, 3, 1, 2)]
        [InlineData(A.TopPageInBook, 0, 1, 1, 0)]
        public void MovesCursorLineAndPage(A act, int n, int pg, int ln, int cl)
        {
            var e = Edit(Book(3, "2.1=ABCD EFGH IJKL", "2.2=MNOP QRST", "3.1=X"), 2, 2, 2);
            e.SetPosition(act, n);
            Assert.Equal((pg, ln, cl), Pos(e));
        }

        [Theory]
        [InlineData(A.InsertCellInLine, 0, 4, "ABCD  EFGH IJKL", "MNOP QRST")]
        [InlineData(A.DeleteCellInLine, 0, 4, "ABCDEFGH IJKL", "MNOP QRST")]
        [InlineData(A.ClearLineFromCursorToEnd, 0, 4, "ABCD", "MNOP QRST")]
        [InlineData(A.ClearLineFromTopToCursor, 0, 4, "     EFGH IJKL", "MNOP QRST")]
        [InlineData(A.ShiftRightFromCursorInPage, 0, 3, " ABCDEFGH IJKL", " MNOPQRST")]
        [InlineData(A.ClearPage, 0, 4, "", "")]
        [InlineData(A.CallSystemLine, (int)BrlSystemLines.OpenFrame, 4, "63333333333333333333333333333334", "MNOP QRST")]
        public void EditsInPage(A act, int n, int cl, string line1, string line2)
        {
            var e = Edit(Book(1, "1.1=ABCD EFGH IJKL", "1.2=MNOP QRST"), cl: cl);
            e.SetPosition(act, n);
            AssertSaved(e, "1.1=" + line1, "1.2=" + line2);
        }

        [Fact]
        public void SetsAndClearsExtendedDots()
        {
            var e = Edit(Book(1, "1.1=ABCD"));
            // Marks go into the cell under the cursor: 1 at cell 0, then 2 at cell 1 after
            // NextCell.
            e.SetPosition(A.SetExtendedDot, 1);
            e.SetPosition(A.NextCell, 0);
            e.SetPosition(A.SetExtendedDot, 2);
            Assert.StartsWith("B^ ", e.GetCurrentPage().GetExtendedDotsLine(1));
            // Clearing at cell 1 removes only that cell's mark; the second read goes through
            // BookForSave, so the change reaches the saved book.
            e.SetPosition(A.ClearExtendedDot, 0);
            Assert.StartsWith("B  ", e.BookForSave.NthPage(1).GetExtendedDotsLine(1));
        }

        [Theory]
        [InlineData(A.InsertLineToNoteInBook, 18, "1.3=", "1.4=L03", "1.18=L17", "1.19=" + Note, "2.1=L18", "2.2=P2A")]
        [InlineData(A.DeleteLineToNoteInBook, 18, "1.3=L04", "1.17=L18", "1.18=P2A", "1.19=" + Note, "2.1=")]
        [InlineData(A.DeleteLineToNoteInBookStopToBottomSpaceline, 18, "1.3=L04", "1.17=L18", "1.18=P2A", "1.19=" + Note, "2.1=")]
        [InlineData(A.InsertLineToNoteInPage, 5, "1.3=", "1.6=L05", "1.18=", "1.19=" + Note, "1.21=N2", "2.1=P2A")]
        [InlineData(A.InsertLineToNoteInPage, 3, "1.3=", "1.4=L03", "1.18=", "1.19=" + Note, "1.21=N2", "2.1=P2A")]
        [InlineData(A.DeleteLineToNoteInPage, 18, "1.3=L04", "1.17=L18", "1.18=", "1.19=" + Note, "2.1=P2A")]
        [InlineData(A.InsertLineInPageWithoutLastLine, 18, "1.3=", "1.19=L18", "1.20=" + Note, "1.21=N1", "2.1=P2A")]
        [InlineData(A.InsertLinesFromCursorToNextPage, 18, "1.2=L02", "1.3=", "1.19=" + Note, "2.1=L03", "2.16=L18", "2.17=P2A")]
        public void InsertsAndDeletesLinesAroundNotes(A act, int n, params string[] lines)
        {
            var e = Edit(NotedBook(n), ln: 3);
            e.SetPosition(act, 0);
            AssertSaved(e, lines);
        }

        [Fact]
        public void InsertsAndDeletesPage()
        {
            var e = Edit(Book(2, "1.1=AA", "2.1=BB"), 2);
            // The cursor is on page 2, so the blank page goes in at 2 and BB moves to 3; deleting
            // page 2 then restores the book.
            e.SetPosition(A.InsertPage, 0);
            Assert.Equal(3, e.BookForSave.MaxPage());
            AssertSaved(e, "1.1=AA", "2.1=", "3.1=BB");
            e.SetPosition(A.DeletePage, 0);
            Assert.Equal(2, e.BookForSave.MaxPage());
            AssertSaved(e, "1.1=AA", "2.1=BB");
        }

        [Theory]
        [InlineData(PageMode.Page_Table, A.DeleteLineToNoteInBook, 18, "1.3=L04", "1.18=" + Note, "2.1=P2A")]
        [InlineData(PageMode.Page_Table, A.InsertLineToNoteInBook, 5, "1.3=", "1.6=L05", "1.19=" + Note, "2.1=P2A")]
        public void BookWideEditsRunOnlyOnNormalPages(PageMode mode, A act, int n, params string[] lines)
        {
            var book = NotedBook(n);
            book.PageMode(1, mode);
            book.PageMode(2, mode);
            var e = Edit(book, ln: 3);
            e.SetPosition(act, 0);
            AssertSaved(e, lines);
        }

        [Fact]
        public void SetsGuideLine()
        {
            var e = Edit(Book(2, "1.1=AB", "1.2=CD EF", "1.3=GH"), cl: 10);
            e.SetPosition(A.SetGuideLineOnlyWithP, 0);
            var page = e.BookForSave.NthPage(1);
            Assert.Contains(";P#A", page.GetLineString(0));
            for (int ln = 1; ln < 4; ln++)
            {
                Assert.Equal('B', page.GetExtendedDotsLine(ln)[10]);
            }
        }

        [Fact]
        public void RenumbersPagesFromTypedPageNumber()
        {
            var e = Edit(Book(3, "1.1=AB"), ln: 0, cl: 29);
            e.EditLine("E");
            e.SetPosition(A.ResetPageNumber, 0);
            AssertSaved(e, "1.0=                            #E", "2.0=                            #F", "3.0=                            #G");
        }

        static CEditBook SearchBook(string word, string replace, int pg, int ln, int cl)
        {
            var e = Edit(Book(2, "1.1=AB CAT DOG", "1.2=CAT XY", "2.1=ZZ CAT"), pg, ln, cl);
            // The session takes the search word, Enter, the replacement and Enter, in that order;
            // an empty replacement is still confirmed with its own Enter.
            e.SetPosition(A.ToEditSearchWord, 0);
            e.EditLine(word);
            e.EditLine(13);
            e.EditLine(replace);
            e.EditLine(13);
            return e;
        }

        [Fact]
        public void SearchWordSessionKeepsWordsAndRestoresPage()
        {
            var e = SearchBook("CAT", "COW", 1, 2, 3);
            Assert.Equal(("CAT", "COW"), (e.WordForSearch, e.WordForReplace));
            // After the second Enter the session has ended: the edit kind is back to the book, and
            // the cursor and page are as they were before it opened.
            Assert.Equal(CKTNKindOfEdit.CalvifenBook, e.Param.KindOfEdit);
            Assert.Equal((1, 2, 3), Pos(e));
            Assert.Equal("AB CAT DOG", Line(e, 1, 1));
        }

        [Theory]
        [InlineData(A.SearchWordForwardInPage, 1, 1, 0, 1, 1, 3)]
        [InlineData(A.SearchWordBackwardInPage, 1, 2, 5, 1, 2, 0)]
        [InlineData(A.SearchWordForwardInBook, 1, 2, 1, 2, 1, 3)]
        [InlineData(A.SearchWordBackwardInBook, 2, 1, 0, 1, 2, 0)]
        public void SearchesForwardAndBackward(A act, int pg, int ln, int cl, int fpg, int fln, int fcl)
        {
            var e = SearchBook("CAT", "", pg, ln, cl);
            e.SetPosition(act, 0);
            Assert.Equal((fpg, fln, fcl), Pos(e));
        }

        [Theory]
        [InlineData(A.SearchWordReplaceWordForwardInPage, 1, 1, "COW", "CAT")]
        [InlineData(A.SearchWordReplaceWordForward, 1, 1, "COW", "COW")]
        [InlineData(A.SearchWordReplaceWordBackward, 2, 5, "COW", "COW")]
        public void ReplacesForwardAndBackward(A act, int pg, int ln, string page1, string page2)
        {
            var e = SearchBook("CAT", "COW", pg, ln, 0);
            e.SetPosition(act, 0);
            AssertSaved(e, $"1.1=AB {page1} DOG", $"1.2={page1} XY", $"2.1=ZZ {page2}");
        }

        [Theory]
        [InlineData(A.ReviveHistoryOfHistory)]
        [InlineData(A.ReviveEditContentBack)]
        public void UndoesAndRedoes(A redo)
        {
            var e = Edit(Book(1, "1.1=AB"), cl: 2);
            e.EditLine("CD");
            // Two undo steps are needed to remove "CD", so each typed cell is its own history
            // entry; one redo brings back only C and puts the cursor after it at cell 3.
            e.SetPosition(A.ReviveEditHistory, 0);
            e.SetPosition(A.ReviveEditHistory, 0);
            Assert.Equal("AB", Line(e, 1, 1));
            e.SetPosition(redo, 0);
            Assert.Equal("ABC", Line(e, 1, 1));
            Assert.Equal((1, 1, 3), Pos(e));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ReadOnlySessionRefusesEdits(bool bySwitch)
        {
            // Read-only comes either from the parameter object at construction or from the
            // Edit_ReadOnly action afterwards; in both cases typing and deletion leave "AB" as it
            // was.
            var pram = new CCalvifenPram(32, 22);
            if (!bySwitch) pram.KindOfEdit = CKTNKindOfEdit.CalvifenReadOnly;
            var e = new CEditBook(Book(1, "1.1=AB"), pram);
            if (bySwitch) e.SetPosition(A.Edit_ReadOnly, 0);
            e.EditLine("XY");
            e.SetPosition(A.DeleteCellInLine, 0);
            e.SetPosition(A.NextCell, 0);
            AssertSaved(e, "1.1=AB");
            Assert.Equal((1, 1, 1), Pos(e));
        }

        [Fact]
        public void TabPositionSessionShowsRulerAndReturns()
        {
            var e = Edit(Book(1, "1.1=AB"), cl: 1);
            e.SetPosition(A.ToEditTabPosition, 0);
            Assert.StartsWith("123456789A", Line(e, 1, 0));
            e.SetPosition(A.NextCell, 0);
            e.SetPosition(A.NextCell, 0);
            Assert.Equal((1, 1, 2), Pos(e));
            // Leaving the session restores the edit kind, the text and cell 1, the position held
            // before it opened, although the cursor moved to cell 2 inside the session.
            e.SetPosition(A.BackFromEditTabPosition, 0);
            Assert.Equal(CKTNKindOfEdit.CalvifenBook, e.Param.KindOfEdit);
            Assert.Equal("AB", Line(e, 1, 1));
            Assert.Equal((1, 1, 1), Pos(e));
        }

        [Fact]
        public void RegisterCharacterSessionKeepsThreePages()
        {
            var pram = new CCalvifenPram(32, 22) { KindOfEdit = CKTNKindOfEdit.CalvifenRegisterChar };
            var e = new CEditBook(Book(1, "1.1=AB"), pram);
            e.EditLine("X");
            e.EditLine("Y");
            // Five page steps stop at page 3, although the book was given a single page.
            for (int i = 0; i < 5; i++) e.SetPosition(A.NextPage, 1);
            Assert.Equal(3, e.Position(A.CurrentPage));
            AssertSaved(e, "1.1=XYB");
        }
    }
}
