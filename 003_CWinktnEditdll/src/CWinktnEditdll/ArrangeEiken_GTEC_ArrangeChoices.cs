/*
 * Walks every page of a listening or reading book and tidies answer-choice blocks. A line matched
 * by RgxGTECChoiceNumber gets a ';' inserted at column 2 unless its first non-space character is
 * already ';'. Unindented lines that follow a choice line are shifted right by five spaces. The
 * flag bef carries state from line to line: a choice line sets it, and a blank line or an
 * unexpected indent clears it, so only continuation lines of a choice are touched.
 */
using RalveTor;
using System.Linq;
using System.Text.RegularExpressions;

namespace CWinktnEditdll
{
    class ArrangeGTEC_ArrangeChoices : ArrangeEiken_Base
    {
        /// <summary>
        /// Only the GTECReformat_Choices action is handled here.
        /// </summary>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.GTECReformat_Choices) { return false; }
            return true;
        }

        internal override bool MyAction(CBook cbk, CCalvifenPram cpr)
        {
            // IResult is reset before any early return; the method gives false for a book with no
            // pages or one that is neither listening nor reading.
            cpr.IResult = 0;
            if (cbk.MaxPage() < 1) { return false; }
            if (!IsListening(cbk) && !IsReading(cbk)) { return false; }

            // Works on a clone so the caller's cursor and margins stay as they were; the margins
            // span the whole line, from 0 to Cell.
            CCalvifenPram cp = cpr.Clone();
            cp.EditMode = EditMode.Edit_InsertWordWrapWrite;
            cp.KindOfEditBook = CKindOfEditBook.Eiken;
            cp.ClearNextLinePosition(0);
            cp.CurCl = 0;
            cp.LM = 0;
            cp.RM = cp.Cell;

            int bef = 0;
            cp.CurPg = 0;
            while (++cp.CurPg <= cbk.MaxPage())
            {
                CPage pg1 = cbk.ClonePage(cp.CurPg);
                string s = string.Empty;
                // Scanning starts at line AutoPage; a null or empty string from GetLineString ends
                // the page, while a whitespace-only line only resets bef.
                cp.CurLn = cp.AutoPage - 1;
                while (!string.IsNullOrEmpty(s = pg1.GetLineString(++cp.CurLn)))
                {
                    if (string.IsNullOrWhiteSpace(s))
                    {
                        bef = 0;
                        continue;
                    }

                    Match m = RgxGTECChoiceNumber.Match(s);
                    int tabs;
                    if (m.Success)
                    {
                        // If the match does not already begin with ';', the character is inserted
                        // at column 2 and the page is saved at once, so later edits start from the
                        // updated book.
                        if (m.Value.FirstOrDefault(d => d != ' ') != ';')
                        {
                            cp.CurCl = 2;
                            pg1 = InsWrite.EditChar(cbk, pg1, cp, ';');
                            cbk.CopyPage(cp.CurPg, pg1);
                        }
                        bef = 1;
                        continue;
                    }

                    tabs = System.Linq.Enumerable.TakeWhile(s, (d) => d == ' ').Count();

                    // Example: after a choice line (bef 1), a line with no indent gets five spaces
                    // and bef stays 1, so the next unindented line is shifted too. A line already
                    // indented by five also keeps bef at 1, while any other indent ends the block.
                    if (tabs == 0 && bef == 1)
                    {
                        // 無字列挿入
                        InsertSpacesOnTop(cbk, cp, 5);
                        // Re-read because InsertSpacesOnTop is given the book, not pg1, so the
                        // local copy would be stale.
                        pg1 = cbk.ClonePage(cp.CurPg);
                    }
                    else if (tabs != 5 || bef != 1)
                    {
                        bef = 0;
                    }
                }
            }
            return true;

        }
    }
}
