/*
 * Drives editing actions on small books at the edges of a line, a page, a margin and a page
 * boundary, and checks the text that results. Most tests build a CEditBook over
 * EditReachTests.Book, place the cursor with MoveTo, run one action through SetPosition or one key
 * through EditLine, and then read lines through BookForSave or the screen helper Line. A few tests
 * call CEditInPageOnly or CClipboardCalvifen directly on a cloned page with their own
 * CCalvifenPram. Two tests run the action on a worker task and fail if it has not returned within
 * 30 seconds.
 */
using CWinktnEditdll;
using RalveTor;
using Xunit;
using static Winktn.Tests.EditReachTests;
using A = CWinktnEditdll.CCalvifenEditAction;

namespace Winktn.Tests
{
    // Editing actions at the edges of a line, a page and a margin, through CEditBook (and the clipboard and in-page entry points) on plain books.
    public class EditActionTests
    {
        [Fact]
        public void NewBookWithoutABookStartsAnEmptyPage()
        {
            // With neither a book nor a parameter object, the editor still makes a book, and
            // BookForSave reports a single page.
            var eb = new CEditBook(null, null);
            Assert.Equal(1, eb.BookForSave.MaxPage());
            eb = new CEditBook(null, new CCalvifenPram(40, 25));
            eb.EditLine("AB");
            Assert.Equal("AB", Line(eb, 1, 1));
        }

        [Fact]
        public void ExamBackspaceOnTheBottomLineTakesWordsFromTheNextPagesFirstLine()
        {
            var p1 = Enumerable.Range(1, 21).Select(i => i == 21 ? "ABCD EFGH" : "").ToArray();
            var p2 = Enumerable.Range(1, 21).Select(i => i == 1 ? "IJ KL" : i == 21 ? "  TB #A  XYZ" : "").ToArray();
            var eb = new CEditBook(Book(p1, p2));
            eb.Param.KindOfEditBook = CKindOfEditBook.Exam;
            // Cell 9 is one past the H of "ABCD EFGH", so the backspace removes H.
            MoveTo(eb, 21, 9);
            eb.EditLine(8);
            // "ABCD EFG" (8 cells), a space and "IJ KL" make 14 cells, well inside 32, so both
            // words move up and page 2's first line is left empty.
            Assert.Equal("ABCD EFG IJ KL", eb.BookForSave.GetLineString(1, 21).TrimEnd());
            Assert.Equal("", eb.BookForSave.GetLineString(2, 1).TrimEnd());
        }

        [Fact]
        public void EnterOnTheLastLineWithoutScrollKeepsTheText()
        {
            var eb = new CEditBook(Book(Enumerable.Range(1, 21).Select(i => i == 21 ? "ABCD EFGH" : "").ToArray()));
            eb.Param.EditMode = EditMode.Edit_InsertWriteInLine;
            eb.Param.Scroll = false;
            MoveTo(eb, 21, 5);
            // Key 13 is the ASCII carriage return (Enter); it falls between "ABCD " and "EFGH",
            // and with scrolling off the line is expected to stay whole.
            eb.EditLine(13);
            Assert.Equal("ABCD EFGH", eb.BookForSave.GetLineString(1, 21).TrimEnd());
        }

        [Fact]
        public void WordsUpFillsThePreviousLineToTheMargin()
        {
            var pg = Book(new[] { "ABCDEFGHIJKLMNOPQRSTUVWXYZABC", "CD EF" }).ClonePage(1);
            var pr = new CCalvifenPram(32, 22) { CurPg = 1, CurLn = 2, CurCl = 1 };
            pg = new CEditInPageOnly().ActionInPage(A.WordsUpInPreviousLine, pg, pr);
            Assert.Equal("ABCDEFGHIJKLMNOPQRSTUVWXYZABC CD", pg.GetLineString(1).TrimEnd());
            Assert.Equal("EF", pg.GetLineString(2).TrimEnd());
        }

        [Fact]
        public void DeleteTopCellInsertsOneCellInEachLine()
        {
            var eb = new CEditBook(Book(new[] { " ABCD", " EFGH", " IJKL" }));
            MoveTo(eb, 1, 2);
            eb.SetPosition(A.DeleteTopCell_InsertCellOnCursor, 3);
            // Each line loses its leading space and gains a blank at cursor cell 2, so " ABCD"
            // becomes "AB CD".
            Assert.Equal(new[] { "AB CD", "EF GH", "IJ KL" }, Enumerable.Range(1, 3).Select(l => Line(eb, 1, l)));
        }

        [Fact]
        public async Task InsertCellsToEndRightOfAllTextReturns()
        {
            var eb = new CEditBook(Book(new[] { "AB", "CD" }));
            MoveTo(eb, 1, 10);
            // The action runs on a worker task, so a call that never returns fails after 30
            // seconds instead of hanging the run; cell 10 lies past both two-cell lines.
            var run = Task.Run(() => eb.SetPosition(A.InsertCellsToEndVarticallyOnCursor, 0));
            Assert.True(await Task.WhenAny(run, Task.Delay(TimeSpan.FromSeconds(30))) == run, "InsertCellsToEndVarticallyOnCursor does not return");
            Assert.Equal("AB", Line(eb, 1, 1));
        }

        [Fact]
        public void CellRangeClipInsertsACellInEachLine()
        {
            var bk = Book(new[] { "ABCDEFG", "HIJKLMN" });
            var pr = new CCalvifenPram(32, 22) { CurPg = 1, CurLn = 1, CurCl = 2 };
            var clip = new CClipboardCalvifen(true);
            clip.SetPosition(pr, 0);
            pr.CurLn = 2;
            pr.CurCl = 5;
            clip.SetPosition(pr, 0);
            pr.CurCl = 3;
            var pg = clip.CalvifenClipAction(A.InsertCellInLine, bk, bk.ClonePage(1), pr);
            // Both lines in the range get a blank at index 3.
            Assert.Equal("ABC DEFG", pg.GetLineString(1).TrimEnd());
            Assert.Equal("HIJ KLMN", pg.GetLineString(2).TrimEnd());
        }

        [Fact]
        public void NextPageLinePositionCountsTheLeftMargin()
        {
            var eb = new CEditBook(Book(new[] { "    ABC ;P#A ;L#B" }));
            MoveTo(eb, 1, 4);
            eb.SetPosition(A.SetLeftMargin, 0);
            eb.SetPosition(A.SearchNextPageLinePosition, 0);
            // The first ';' sits at index 8 ("    ABC " is eight cells), so the expected cell is
            // counted from column 0, not from the margin at 4.
            Assert.Equal(8, eb.Position(A.CurrentCell));
        }

        [Fact]
        public void PageLineOfItemFallsBackWhenTheTypedSymbolIsNotFound()
        {
            var bk = Book(new[] { "ABC", "", "DEF #A4 GHI" }, new[] { "  #A4  QUESTION ;PQQ" });
            bk.SetLineString(1, 0, "                        #A-#A");
            bk.SetLineString(2, 0, "                        #A-#B");
            var eb = new CEditBook(bk);
            // NextPage with 1 moves to page 2, so MoveTo places the cursor on page 2's item line.
            eb.SetPosition(A.NextPage, 1);
            MoveTo(eb, 1, 20);
            eb.SetPosition(A.SetPageLineOfItemFromTop, 0);
            Assert.Equal("  #A4  QUESTION ;PQQ  ;P#A ;L#C", Line(eb, 2, 1));
        }

        [Fact]
        public void ContractToSpaceLineContractsEveryLineInsideTheLeftMargin()
        {
            var eb = new CEditBook(Book(new[] { "    THE CAT", "    AND THE DOG" }));
            MoveTo(eb, 1, 4);
            eb.SetPosition(A.SetLeftMargin, 0);
            // Contraction works from the margin cell: the four leading spaces stay, while "THE"
            // and "AND" become single cells.
            eb.SetPosition(A.ContractUEBToSpaceLine, 0);
            Assert.Equal("    ! CAT", Line(eb, 1, 1));
            Assert.Equal("    & ! DOG", Line(eb, 1, 2));
        }

        [Fact]
        public void GuideLinesNumberOnlyFromTheCursorLineAndNumberTheNotesOfAProblem()
        {
            var lines = Enumerable.Range(1, 12).Select(i => i < 7 ? "ABCDEFGHIJKLMNOP" : "ABCDEFGHI").ToArray();
            var eb = new CEditBook(Book(lines));
            MoveTo(eb, 7, 12);
            eb.SetPosition(CCalvifenEditAction.SetGuideLineOfFixedNumberInPage, 0);
            Assert.Equal("ABCDEFGHIJKLMNOP", Line(eb, 1, 5));
            Assert.Equal("ABCDEFGHI  #AJ", Line(eb, 1, 10));

            var bk = Book(new[] { "XYZ", "   #A  ABC ;#A2" }, new[] { "GHI", "   #B  DEF" });
            bk.SetLineString(1, 18, "3333333333 @N3 3333333333");
            bk.SetLineString(1, 19, "  ;#A2NOTE");
            eb = new CEditBook(bk);
            MoveTo(eb, 2, 27);
            eb.SetPosition(CCalvifenEditAction.SetGuideLineOfItemsAndNumberAndNotesInProblem, 0);
            // Both the note line and page 2's item line are 10 cells of text, so 16 spaces put
            // their mark at cell 26.
            Assert.Equal("  ;#A2NOTE                ;#A2", Line(eb, 1, 19));
            Assert.Equal("   #B  DEF                #B", Line(eb, 2, 2));
        }
    }
}
