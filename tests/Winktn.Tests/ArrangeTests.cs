/*
 * Checks the book-reformatting edit actions end to end. Each test builds a book with Book, may
 * place the cursor with MoveTo, runs one action through SetPosition, and reads lines back from
 * BookForSave or through Line. Book, MoveTo and Line come from EditReachTests. All inputs and
 * expected lines are ASCII braille strings.
 */
using CWinktnEditdll;
using RalveTor;
using Xunit;
using static Winktn.Tests.EditReachTests;

namespace Winktn.Tests
{
    // One reformat of each publisher family and the exam tools, through CEditBook as a host drives it.
    public class ArrangeTests
    {
        // Page 1's lines from line 1, joined by '|' (outside braille ASCII).
        private static string Page1(CBook bk, int n) =>
            string.Join("|", Enumerable.Range(1, n).Select(l => bk.GetLineString(1, l).TrimEnd()));

        /// <summary>
        /// Each row gives an action, then page 1's lines before and after the action, joined by
        /// '|'.
        /// </summary>
        [Theory]
        [InlineData(CCalvifenEditAction.EikenReformat_ChangeBlank, "ABC XXXX DEF", "ABC _XXL DEF")]
        [InlineData(CCalvifenEditAction.RinshouReformat_ChangeBlank, "ABC XXXL DEF", "ABC _XXL DEF")]
        [InlineData(CCalvifenEditAction.GyouseiReformat_ChangeBlank, "ABC ;XXX DEF", "ABC _XXL DEF")]
        [InlineData(CCalvifenEditAction.GTECReformat_ChangeFrame, "  #FFFFFFFFFF|ABC", "63333333333333333333333333333334|ABC")]
        [InlineData(CCalvifenEditAction.TEAPReformat_MovingLinesInTopPage, "ABC|HHHHHHHHHHHHHHHH", "ABC|H333333333333333333333333333333J")]
        [InlineData(CCalvifenEditAction.IPa_ReformatChoices, "  A4  ABC|DEF|GHI", "  A4  ABC|    DEF|    GHI")]
        [InlineData(CCalvifenEditAction.Reformat_RemoveMondai, "    )0\"OB #A  ABC|DEF", "    #A  ABC|DEF")]
        public void ReformatRewritesTheBook(CCalvifenEditAction act, string before, string after)
        {
            // The expected text is read over the same number of lines as the input, so lines the
            // action adds below them are not compared.
            var lines = before.Split('|');
            var eb = new CEditBook(Book(lines));
            eb.SetPosition(act, 0);
            Assert.Equal(after, Page1(eb.BookForSave, lines.Length));
        }

        [Fact]
        public void QualeliaMovesAProblemToTheNextPage()
        {
            var eb = new CEditBook(Book(new[] { "ABC", "", "        #B DEF", "GHI" }));
            eb.SetPosition(CCalvifenEditAction.QUALELIAReformat_MovingProblem, 0);
            var bk = eb.BookForSave;
            Assert.Equal("", bk.GetLineString(1, 3).TrimEnd());
            Assert.Equal("        #B DEF", bk.GetLineString(2, 1).TrimEnd());
            Assert.Equal("GHI", bk.GetLineString(2, 2).TrimEnd());
        }

        [Fact]
        public void EbaeToUebToEndOfBookChangesEveryPage()
        {
            // Both pages use "'''", and the action started from page 1 must turn it into "444" on
            // page 2 as well.
            var eb = new CEditBook(Book(new[] { "  SO''' DO" }, new[] { "  GO''' NO" }));
            MoveTo(eb, 1, 0);
            eb.SetPosition(CCalvifenEditAction.ToUebToEndOfBook, 0);
            var bk = eb.BookForSave;
            Assert.Equal("  SO444 DO", bk.GetLineString(1, 1).TrimEnd());
            Assert.Equal("  GO444 NO", bk.GetLineString(2, 1).TrimEnd());
        }

        [Fact]
        public void ContractUebInOneLineContractsTheWords()
        {
            // THE, CHILD, AND and MOTHER become "!", "*", "&" and "\"M", each kept apart by its
            // single space.
            var eb = new CEditBook(Book(new[] { "  THE CHILD AND THE MOTHER" }));
            MoveTo(eb, 1, 0);
            eb.SetPosition(CCalvifenEditAction.ContractUEBInOneLine, 0);
            Assert.Equal("  ! * & ! \"M", Line(eb, 1, 1));
        }

        [Fact]
        public void PageLineOfItemPointsAtTheLineThatHoldsIt()
        {
            var bk = Book(new[] { "ABC", "", "DEF #A4 GHI" }, new[] { "  #A4  QUESTION" });
            bk.SetLineString(1, 0, "                        #A-#A");
            bk.SetLineString(2, 0, "                        #A-#B");
            var eb = new CEditBook(bk);
            eb.SetPosition(CCalvifenEditAction.NextPage, 1);
            MoveTo(eb, 1, 0);
            eb.SetPosition(CCalvifenEditAction.SetPageLineOfItemFromTop, 0);
            // The appended ";P#A ;L#C" names page #A, line #C, which is the page 1 line "DEF #A4
            // GHI" holding the same item.
            Assert.Equal("  #A4  QUESTION  ;P#A ;L#C", Line(eb, 2, 1));
        }

        [Fact]
        public void MakeNotesListListsTheNotesWithTheirPageLines()
        {
            // Both notes are on page 1; the list is built on the empty page 2, with a heading line
            // above the listed notes.
            var eb = new CEditBook(Book(new[] { "  ABC ;#A2 DEF", "  GHI ;#B2 JKL" }, new[] { "" }));
            eb.SetPosition(CCalvifenEditAction.NextPage, 1);
            MoveTo(eb, 1, 0);
            eb.SetPosition(CCalvifenEditAction.MakeNotesList, 0);
            Assert.Equal("    7@N37", Line(eb, 2, 1));
            Assert.Equal(";#A2DEF 33  ;P#A ;L#A", Line(eb, 2, 2));
            Assert.Equal(";#B2JKL 33  ;P#A \\O ;L#A", Line(eb, 2, 3));
        }

        [Fact]
        public void MoveNotesToBelowPageCarriesTheListedNoteUnderItsPage()
        {
            var eb = new CEditBook(Book(new[] { "  ABC ;#A2 DEF" }, new[] { "    7@N37", ";#A2 XYZ" }));
            eb.SetPosition(CCalvifenEditAction.NextPage, 1);
            MoveTo(eb, 2, 0);
            eb.SetPosition(CCalvifenEditAction.MoveNotesToBelowPage, 0);
            var bk = eb.BookForSave;
            // The note number is dropped from the reference on page 1, and the note text follows a
            // separator line that contains " @N3 ".
            Assert.Equal("  ABC ;2 DEF", bk.GetLineString(1, 1).TrimEnd());
            Assert.Contains(" @N3 ", bk.GetLineString(1, 2));
            Assert.Equal(";2 XYZ", bk.GetLineString(1, 3).TrimEnd());
        }

        [Fact]
        public void UebOneLineTurnsEveryDecimalPoint()
        {
            // Both the decimal point in "#C.E" and the word AND are rewritten in one pass.
            var eb = new CEditBook(Book(new[] { "  #B AND #C.E" }));
            MoveTo(eb, 1, 0);
            eb.SetPosition(CCalvifenEditAction.ToUebOneLine, 0);
            Assert.Equal("  #B & #C4E", Line(eb, 1, 1));
        }
        // A label already at the top of a page does not end the scan of that page.
        [Fact]
        public void QualeliaPutsEachListeningLabelAtTheTopOfItsOwnPage()
        {
            var eb = new CEditBook(Book(new[] { "ABC", "        ;,A4", "  X", "        ;,B4", "  Y", "        ;,C4", "  Z" }));
            eb.SetPosition(CCalvifenEditAction.QUALELIAReformat_MovingProblem, 0);
            var bk = eb.BookForSave;
            Assert.Equal(new[] { "        ;,A4", "        ;,B4", "        ;,C4" }, Enumerable.Range(2, 3).Select(p => bk.GetLineString(p, 1).TrimEnd()));
            Assert.Equal("  Z", bk.GetLineString(4, 2).TrimEnd());
        }
    }
}
