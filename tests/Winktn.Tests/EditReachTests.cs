/*
 * Drives CEditBook the way a host does, on actions the other tests leave alone: choice
 * reformatting, backward in-page replace, line deletion across a page boundary, figure moves, UEB
 * conversion to the page end, note moves and the register-character page limit. EditActionTests
 * shares Book, Line and MoveTo through a using static directive. Book builds a 32-cell, 22-line
 * book, Line reads a screen line by a page*100+line key, and MoveTo sets the line and then the
 * cell on the current page. The note-move test runs on a worker task with a 30-second limit, so a
 * call that never returns fails instead of hanging the run.
 */
using CWinktnEditdll;
using RalveTor;
using Xunit;

namespace Winktn.Tests
{
    // Parts of 003 that nothing reached, and slips, shown through CEditBook as a host drives it.
    public class EditReachTests
    {
        // A 32x22 book with page numbers; pages[p][i] goes to page p+1, line i+1.
        internal static CBook Book(params string[][] pages)
        {
            var b = new CBook(32, 22, 1);
            for (int p = 0; p < pages.Length; p++)
            {
                // The first page comes with the book; each later page is added before its lines
                // are set.
                if (p > 0) b.AddPage();
                for (int i = 0; i < pages[p].Length; i++) b.SetLineString(p + 1, i + 1, pages[p][i]);
            }
            return b;
        }

        /// <summary>
        /// Unlike EditBookTests.Line, this calls TrimEnd directly, so a null screen line throws.
        /// </summary>
        internal static string Line(CEditBook eb, int pg, int ln) => eb.GetLineStringForScreen(pg * 100 + ln).TrimEnd();

        internal static void MoveTo(CEditBook eb, int ln, int cl)
        {
            // The line is set before the cell, and both act on the current page, so any page move
            // must come first.
            eb.SetPosition(CCalvifenEditAction.CurrentLine, ln);
            eb.SetPosition(CCalvifenEditAction.CurrentCell, cl);
        }

        [Fact]
        public void ZenviliaChoicesIndentsTheChoiceTextUnderItsNumber()
        {
            var eb = new CEditBook(Book(new[] { "  #A4  ABC", "DEF", "", "GHI" }));
            eb.SetPosition(CCalvifenEditAction.ZenviliaReformat_Choices, 0);
            var bk = eb.BookForSave;
            Assert.Equal("     DEF", bk.GetLineString(1, 2).TrimEnd());
            Assert.Equal("GHI", bk.GetLineString(1, 4).TrimEnd());
        }

        [Fact]
        public void ReplaceBackwardInPageReplacesTheWordsBeforeTheCursor()
        {
            var eb = new CEditBook(Book(new[] { "ABC DEF ABC", "ABC" }));
            eb.SetPosition(CCalvifenEditAction.ToEditSearchWord, 0);
            eb.EditLine("ABC");
            eb.EditLine(13);
            eb.EditLine("XY");
            eb.EditLine(13);
            MoveTo(eb, 1, 11);
            eb.SetPosition(CCalvifenEditAction.SearchWordReplaceWordBackwardInpage, 0);
            Assert.Equal("XY DEF XY", Line(eb, 1, 1));
            Assert.Equal("ABC", Line(eb, 1, 2));
        }

        [Fact]
        public void DeleteLineWithoutLastLinePullsTheNextPageUp()
        {
            var full = Enumerable.Range(1, 21).Select(i => "LINE" + (char)('A' + i)).ToArray();
            var eb = new CEditBook(Book(full, new[] { "NEXT", "MORE" }));
            MoveTo(eb, 5, 0);
            eb.SetPosition(CCalvifenEditAction.DeleteLineInPageWithoutLastLine, 0);
            Assert.Equal("LINEG", Line(eb, 1, 5));
            Assert.Equal("NEXT", Line(eb, 1, 21));
            Assert.Equal("MORE", Line(eb, 2, 1));
        }

        [Fact]
        public void MovingAFigureToTheRightLeavesTheBrailleAlone()
        {
            var bk = Book(new[] { "HELLO" });
            var edel = new CEdel();
            edel.AddLine("1AAAAABAB");
            bk.NthPage(1).AddEdel(edel);
            var eb = new CEditBook(bk);
            eb.SetPosition(CCalvifenEditAction.EdelMoveToRight, 0);
            Assert.Equal("HELLO", Line(eb, 1, 1));
        }

        [Fact]
        public void UebToEndOfPageSkipsAJapaneseProblemBlock()
        {
            var eb = new CEditBook(Book(new[] { "  TB-#A  ABC'''", "GO'''", "", "  SO''' DO" }));
            MoveTo(eb, 1, 0);
            eb.SetPosition(CCalvifenEditAction.ToUebToEndOfPage, 0);
            Assert.Equal("  TB-#A  ABC'''", Line(eb, 1, 1));
            Assert.Equal("GO'''", Line(eb, 1, 2));
            Assert.Equal("  SO444 DO", Line(eb, 1, 4));
        }

        [Fact]
        public async Task MovingNotesBelowStopsWhenThePagesOnlyNoteHasTheSingleSign()
        {
            var eb = new CEditBook(Book(new[] { "  ABC ;2 DEF", "", "3333333333 @N3 3333333333", ";2 NOTE" },
                                        new[] { "    7@N37", ";#A2 XYZ" }));
            eb.SetPosition(CCalvifenEditAction.NextPage, 1);
            MoveTo(eb, 2, 0);
            var run = Task.Run(() => eb.SetPosition(CCalvifenEditAction.MoveNotesToBelowPage, 0));
            Assert.True(await Task.WhenAny(run, Task.Delay(TimeSpan.FromSeconds(30))) == run, "MoveNotesToBelowPage does not return");
            Assert.Equal(";2 NOTE", eb.BookForSave.GetLineString(1, 4).TrimEnd());
        }

        [Fact]
        public void RegisterCharKeepsItsThreePageLimitAfterUndo()
        {
            var pr = new CCalvifenPram(32, 22) { KindOfEdit = CKTNKindOfEdit.CalvifenRegisterChar };
            var eb = new CEditBook(Book(new[] { "A" }), pr);
            eb.EditLine('B');
            // Undoing the one typed cell must not lift the three-page limit set by the
            // register-character kind.
            eb.SetPosition(CCalvifenEditAction.ReviveEditHistory, 0);
            for (int i = 0; i < 5; i++) eb.SetPosition(CCalvifenEditAction.NextPage, 1);
            Assert.Equal(3, eb.Position(CCalvifenEditAction.CurrentPage));
        }
    }
}
