/*
 * Moves question headings in a QUALELIA book to the top of a page by pushing lines onto the next
 * page. MyAction runs three passes in order: large-problem headings, small-problem numbers, then
 * the listening marker followed by its lettered items. Each pass clones the parameters and walks
 * pages from a start page, re-reading MaxPage every time. It scans each page from line AutoPage to
 * the first empty line. At a match that is not already the first body line, it calls
 * InslinesToNextPg.InsertLine and goes on to the next page. The listening passes call
 * MoveSmallProblem again from the page they touched.
 */
using RalveTor;
using System.Linq;
using System.Text.RegularExpressions;

namespace CWinktnEditdll
{
    class ArrangeQUALELIA_MovingProblem : ArrangeEiken_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            // Only QUALELIAReformat_MovingProblem is handled.
            return (act == CCalvifenEditAction.QUALELIAReformat_MovingProblem);
        }

        /// <summary>
        /// Matches eight whitespace characters, an optional ,"P with one whitespace, then '#' and
        /// one or two letters from A to J.
        /// </summary>
        Regex RgxDaimonAndPart = new Regex(@"^\s{8}(,""P\s){0,1}#[A-J]{1,2}");
        internal override bool MyAction(CBook cbk, CCalvifenPram cpr)
        {
            cpr.IResult = 0;
            if (cbk.MaxPage() < 1) { return false; }

            // Each later pass reads the pages as the earlier passes left them.
            MoveDaimon(cbk, cpr);
            MoveSmallProblem(cbk, cpr, 1);

            MoveListening(cbk, cpr);
            return true;
        }

        protected bool MoveDaimon(CBook cbk, CCalvifenPram cpr, int pg = 1)
        {
            // pg is 1-based; a start outside 1..MaxPage returns false with no changes.
            if (pg < 1 || pg > cbk.MaxPage()) { return false; }

            CCalvifenPram cp = cpr.Clone();
            cp.EditMode = EditMode.Edit_InsertWordWrapWrite;
            cp.KindOfEditBook = CKindOfEditBook.Eiken;
            cp.Scroll = true;
            cp.ClearNextLinePosition(0);
            cp.CurCl = 0;
            cp.LM = 0;
            cp.RM = cp.Cell;
            // One before pg because the loop pre-increments.
            cp.CurPg = pg - 1;

            string s = string.Empty;
            while (++cp.CurPg <= cbk.MaxPage())
            {
                CPage pg1 = cbk.ClonePage(cp.CurPg);
                s = string.Empty;
                cp.CurLn = cp.AutoPage - 1;
                while (!string.IsNullOrEmpty(s = pg1.GetLineString(++cp.CurLn)))
                {
                    if (!string.IsNullOrWhiteSpace(s)
                        && RgxDaimonAndPart.Match(s).Success)
                    {
                        // A heading already on the first body line stays where it is; scanning
                        // goes on so a later heading on the same page can still be moved.
                        if (cp.CurLn == cp.AutoPage) { continue; }
                        InslinesToNextPg.InsertLine(cbk, cp);
                        // Leaves the page after an insertion because its content has changed; the
                        // loop condition re-reads MaxPage.
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Inserts ';' at column 8 of each line that starts with eight spaces followed by ",A4" or
        /// ",I4", copying each edited page back at once.
        /// </summary>
        private bool PlusLetterSignBeforeA_AfterEightSpaces(CBook cbk, CCalvifenPram cpr, int pg = 1)
        {
            if (pg < 1 || pg > cbk.MaxPage()) { return false; }
            CCalvifenPram cp = cpr.Clone();
            cp.EditMode = EditMode.Edit_InsertWordWrapWrite;
            cp.KindOfEditBook = CKindOfEditBook.Eiken;
            cp.Scroll = true;
            cp.ClearNextLinePosition(0);
            cp.CurCl = 0;
            cp.LM = 0;
            cp.RM = cp.Cell;

            cp.CurPg = pg - 1;
            while (++cp.CurPg <= cbk.MaxPage())
            {
                CPage pg1 = cbk.ClonePage(cp.CurPg);
                string s = string.Empty;
                cp.CurLn = cp.AutoPage - 1;
                while (!string.IsNullOrEmpty(s = pg1.GetLineString(++cp.CurLn)))
                {
                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        // IndexOf == 0 means the line starts with the pattern; the two patterns
                        // exclude each other, so a line is edited at most once.
                        if (s.IndexOf("        ,A4") == 0)
                        {
                            cp.CurCl = 8;
                            pg1 = InsWrite.EditChar(cbk, pg1, cp, ';');
                            cbk.CopyPage(cp.CurPg, pg1);
                        }
                        if (s.IndexOf("        ,I4") == 0)
                        {
                            cp.CurCl = 8;
                            pg1 = InsWrite.EditChar(cbk, pg1, cp, ';');
                            cbk.CopyPage(cp.CurPg, pg1);
                        }
                    }
                }
            }
            return true;
        }

        protected bool MoveSmallProblem(CBook cbk, CCalvifenPram cpr, int pg)
        {
            if (pg < 1 || pg > cbk.MaxPage()) { return false; }
            CCalvifenPram cp = cpr.Clone();
            cp.EditMode = EditMode.Edit_InsertWordWrapWrite;
            cp.KindOfEditBook = CKindOfEditBook.Eiken;
            cp.Scroll = true;
            cp.ClearNextLinePosition(0);
            cp.CurCl = 0;
            cp.LM = 0;
            cp.RM = cp.Cell;

            cp.CurPg = pg - 1;
            while (++cp.CurPg <= cbk.MaxPage())
            {
                CPage pg1 = cbk.ClonePage(cp.CurPg);
                string s = string.Empty;
                cp.CurLn = cp.AutoPage - 1;
                bool bNext = false;
                while (!string.IsNullOrEmpty(s = pg1.GetLineString(++cp.CurLn)))
                {
                    // bNext records whether the first body line is a lettered item; if so, a
                    // problem number on the next line also counts as already at the top.
                    if (cp.CurLn == cp.AutoPage) { bNext = RgxABC_AfterEightSpaces.Match(s).Success; }

                    if (!string.IsNullOrWhiteSpace(s)
                        && RgxSmallProblemNumberOrNoPeriod.Match(s).Success)
                    {
                        // The match stays in place when a "    #D4" line follows and the
                        // seven-space lines after it do not carry on at the top of the next page.
                        if (TailLineOfChoiceInPage(cbk, cp)) { continue; }
                        // Example: with bNext true, a match at AutoPage + 1 is treated as being at
                        // the top, and the page is left unchanged.
                        if (cp.CurLn == cp.AutoPage + (bNext ? 1 : 0)) { break; }
                        InslinesToNextPg.InsertLine(cbk, cp);
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Works on a clone, so advancing CurLn does not move the caller's cursor. It returns false
        /// when no non-blank line below starts with "    #D4". Otherwise, a blank line or any
        /// indent other than seven spaces before the first empty line gives true. If every
        /// remaining line is indented by seven, the result is false only when the next page's first
        /// body line is indented by seven as well.
        /// </summary>
        private bool TailLineOfChoiceInPage(CBook cbk, CCalvifenPram cpr)
        {
            CCalvifenPram cp = cpr.Clone();
            string s = string.Empty;
            int pos = -1;
            CPage pg1 = cbk.ClonePage(cp.CurPg);
            while (!string.IsNullOrEmpty(s = pg1.GetLineString(++cp.CurLn)))
            {
                if (!string.IsNullOrWhiteSpace(s))
                {
                    if ((pos = s.IndexOf("    #D4")) == 0) { break; }
                }
            }
            if (pos != 0) { return false; }

            int change = 7;
            while (!string.IsNullOrEmpty(s = pg1.GetLineString(++cp.CurLn)))
            {
                if (string.IsNullOrWhiteSpace(s)) { change = 0; break; }
                if (System.Linq.Enumerable.TakeWhile(s, (d) => d == ' ').Count() != 7) { change = 0; break; }
            }
            if (change != 7) { return true; }

            // A blank or missing first body line on the next page means the block ends on this
            // page.
            if (string.IsNullOrWhiteSpace(s = cbk.GetLineString(cp.CurPg + 1, cp.AutoPage))) { return true; }
            if (System.Linq.Enumerable.TakeWhile(s, (d) => d == ' ').Count() == 7) { return false; }
            return true;
        }

        /// <summary>
        /// Looks for lines starting "    #D4"; when CheckSentenceInPage reports a sentence line
        /// after the block, that line is passed to InsertLine, and small problems are re-aligned
        /// from the following page.
        /// </summary>
        protected bool MoveOnlySentences(CBook cbk, CCalvifenPram cpr, int pg = 1)
        {
            if (pg < 1 || pg > cbk.MaxPage()) { return false; }

            CCalvifenPram cp = cpr.Clone();
            cp.EditMode = EditMode.Edit_InsertWordWrapWrite;
            cp.KindOfEditBook = CKindOfEditBook.Eiken;
            cp.Scroll = true;
            cp.ClearNextLinePosition(0);
            cp.CurCl = 0;
            cp.LM = 0;
            cp.RM = cp.Cell;

            int ini = -1;
            cp.CurPg = pg - 1;
            while (++cp.CurPg <= cbk.MaxPage())
            {
                CPage pg1 = cbk.ClonePage(cp.CurPg);
                string s = string.Empty;
                cp.CurLn = cp.AutoPage - 1;
                while (!string.IsNullOrEmpty(s = pg1.GetLineString(++cp.CurLn)))
                {
                    if (!string.IsNullOrWhiteSpace(s)
                        && s.IndexOf("    #D4") == 0)
                    {
                        if (cp.CurLn == pg1.MaxLine() - 1) { continue; }
                        if ((ini = CheckSentenceInPage(cbk, cp)) > 0)
                        {
                            cp.CurLn = ini;
                            InslinesToNextPg.InsertLine(cbk, cp);
                            MoveSmallProblem(cbk, cp, cp.CurPg + 1);
                            break;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the index of the first non-blank line after a seven-space block, but only if
        /// that line starts with "Z or is indented by exactly two spaces; otherwise it returns -1.
        /// Reaching MaxLine() also gives -1. Example: lines indented 7, 7, then 2 give the index of
        /// the third line.
        /// </summary>
        private int CheckSentenceInPage(CBook cbk, CCalvifenPram cpr)
        {
            CCalvifenPram cp = cpr.Clone();
            string s = string.Empty;
            int tabs=-1;
            CPage pg1 = cbk.ClonePage(cp.CurPg);
            while (!string.IsNullOrEmpty(s = pg1.GetLineString(++cp.CurLn)))
            {
                if (!string.IsNullOrWhiteSpace(s))
                {
                    if ((tabs = (System.Linq.Enumerable.TakeWhile(s, d => d == ' ').Count())) != 7) { break; }
                }
            }

            if (cp.CurLn >= pg1.MaxLine()) { return -1; }

            // A line starting with "Z has no indent, so it is accepted as if indented by two.
            if (s.IndexOf("\"Z") == 0) { tabs = 2; }
            if (tabs != 2) { return -1; }
            return cp.CurLn;
        }

        protected bool MoveListening(CBook cbk, CCalvifenPram cpr, int pg = 1)
        {
            if (pg < 1 || pg > cbk.MaxPage()) { return false; }
            CCalvifenPram cp = cpr.Clone();
            cp.EditMode = EditMode.Edit_InsertWordWrapWrite;
            cp.KindOfEditBook = CKindOfEditBook.Eiken;
            cp.Scroll = true;
            cp.ClearNextLinePosition(0);
            cp.CurCl = 0;
            cp.LM = 0;
            cp.RM = cp.Cell;
            
            // Stays 1 when no listening marker is found, so MoveListeningABC then scans from the
            // first page.
            int pgBefore=1;
            cp.CurPg = pg - 1;
            while (++cp.CurPg <= cbk.MaxPage())
            {
                CPage pg1 = cbk.ClonePage(cp.CurPg);

                string s = string.Empty;
                cp.CurLn = cp.AutoPage - 1;
                while (!string.IsNullOrEmpty(s = pg1.GetLineString(++cp.CurLn)))
                {
                    if (!string.IsNullOrWhiteSpace(s)
                        && s.IndexOf("  ,LI/5+ ,TE/") == 0)
                    {
                        pgBefore = cp.CurPg;
                        // The marker is moved only when it is not the first body line, but small
                        // problems are re-aligned from this page either way.
                        if (cp.CurLn != cp.AutoPage) { InslinesToNextPg.InsertLine(cbk, cp); }
                        MoveSmallProblem(cbk, cp, cp.CurPg);
                        break;
                    }
                }
            }
            // Starts from the last page on which the marker was found.
            MoveListeningABC(cbk, cp, pgBefore);
            return true;
        }

        /// <summary>
        /// Matches eight whitespace characters, then ";,", a capital letter and '4', with nothing
        /// after them but whitespace.
        /// </summary>
        Regex RgxABC_AfterEightSpaces = new Regex(@"^\s{8};,[A-Z]4\s*$");
        protected bool MoveListeningABC(CBook cbk, CCalvifenPram cpr, int pg = 1)
        {
            if (pg < 1 || pg > cbk.MaxPage()) { return false; }

            // Does nothing unless at least one lettered item exists from pg onward.
            if (!CheckingListeningABC(cbk, cpr, pg)) { return false; }

            CCalvifenPram cp = cpr.Clone();
            cp.EditMode = EditMode.Edit_InsertWordWrapWrite;
            cp.KindOfEditBook = CKindOfEditBook.Eiken;
            cp.Scroll = true;
            cp.ClearNextLinePosition(0);
            cp.CurCl = 0;
            cp.LM = 0;
            cp.RM = cp.Cell;

            cp.CurPg = pg - 1;
            while (++cp.CurPg <= cbk.MaxPage())
            {
                CPage pg1 = cbk.ClonePage(cp.CurPg);

                string s = string.Empty;
                cp.CurLn = cp.AutoPage - 1;
                while (!string.IsNullOrEmpty(s = pg1.GetLineString(++cp.CurLn)))
                {
                    if (!string.IsNullOrWhiteSpace(s) && RgxABC_AfterEightSpaces.Match(s).Success)
                    {
                        // An item already at the top is left in place and the page scan continues;
                        // a moved item ends the page, because its content has changed.
                        bool moved = cp.CurLn != cp.AutoPage;
                        if (moved) { InslinesToNextPg.InsertLine(cbk, cp); }
                        MoveSmallProblem(cbk, cp, cp.CurPg);
                        if (moved) { break; }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Read-only check: returns true at the first non-blank line from pg to the last page that
        /// matches RgxABC_AfterEightSpaces. It returns false for an out-of-range pg or when no line
        /// matches.
        /// </summary>
        protected bool CheckingListeningABC(CBook cbk, CCalvifenPram cpr, int pg = 1)
        {
            if (pg < 1 || pg > cbk.MaxPage()) { return false; }

            CCalvifenPram cp = cpr.Clone();
            cp.CurCl = 0;
            cp.LM = 0;
            cp.RM = cp.Cell;

            bool ret = false;
            cp.CurPg = pg - 1;
            while (++cp.CurPg <= cbk.MaxPage())
            {
                CPage pg1 = cbk.ClonePage(cp.CurPg);

                string s = string.Empty;
                cp.CurLn = cp.AutoPage - 1;
                while (!string.IsNullOrEmpty(s = pg1.GetLineString(++cp.CurLn)))
                {
                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        if ((ret = RgxABC_AfterEightSpaces.Match(s).Success)) { break; }
                    }
                }
                if (ret) { break; }
            }
            return ret;
        }
    }
}
