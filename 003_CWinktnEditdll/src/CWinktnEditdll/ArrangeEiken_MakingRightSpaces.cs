/*
 * Prefixes five spaces to the question text of an Eiken book and then reruns the inherited
 * problem-moving passes on the pages it edited. MyAction walks the pages and picks each page whose
 * first content line starts with exactly two spaces. CheckingBlanksInSentences must then find a
 * RgxBlanks line before any line indented by more than two spaces. MakeSpacesInRight edits from
 * that page on and returns how far it advanced, so MyAction skips those pages.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using RalveTor;

namespace CWinktnEditdll
{
    internal class ArrangeEiken_MakingRightSpaces : ArrangeEiken_MovingProblem
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {

            if (act != CCalvifenEditAction.EikenReformat_MakingSpacesForGuide)
            {
                return false;
            }
            return true;

        }

        internal override bool MyAction(CBook cbk, CCalvifenPram cpr)
        {
            cpr.IResult = 0;
            if ( cbk.MaxPage() < 1) return false;

            CCalvifenPram pw = cpr.Clone();
            pw.EditMode = EditMode.Edit_InsertWordWrapWrite;
            pw.KindOfEditBook = CKindOfEditBook.Eiken;
            pw.Scroll = true;
            pw.ClearNextLinePosition(0);
            pw.CurCl = 0;
            pw.LM = 0;
            pw.RM = pw.Cell;

            pw.CurPg = 0;

            while (++pw.CurPg <= cbk.MaxPage())
            {
                var cpg = cbk.ClonePage(pw.CurPg);
                // Only the first content line (AutoPage) is tested. Example: "  The" qualifies,
                // while "   The", "  ;x" and an empty line do not.
                pw.CurLn = pw.AutoPage;
                var s1 = cpg.GetLineString(pw.CurLn);

                if (s1.TakeWhile(d => d == ' ').Count() == 2 &&
                    s1.SkipWhile(d => d == ' ').FirstOrDefault() != ';')
                {
                    if (CheckingBlanksInSentences(cbk, pw,pw.CurPg))
                    {
                        var addPage = MakeSpacesInRight(cbk, pw, pw.CurPg);
                        MoveSmallProblem(cbk, pw, pw.CurPg);
                        MoveOnlySentences(cbk, pw, pw.CurPg);
                        MoveListening(cbk, pw, pw.CurPg);
                        // The loop's ++ then resumes on the page after the stopping page. Example:
                        // a block that starts on page 3 and stops on page 5 gives addPage 2, so
                        // page 6 is checked next.
                        pw.CurPg += addPage;
                    }

                }
                
            }
                
            return true;
        }

        /// <summary>
        /// From page pg on, prefixes five spaces to each non-blank line with at most two leading
        /// spaces, until the first line with three or more. A null or empty line string ends a
        /// page, while whitespace-only lines are skipped. Returns pw.CurPg minus cpr.CurPg, which
        /// is the number of pages advanced when the caller's CurPg is pg. With no stopping line,
        /// pw.CurPg ends at MaxPage()+1.
        /// </summary>
        private int MakeSpacesInRight(CBook cbk, CCalvifenPram cpr, int pg)
        {
            if (pg < 1 || pg > cbk.MaxPage()) return 0;

            CCalvifenPram pw = cpr.Clone();
            pw.EditMode = EditMode.Edit_InsertWordWrapWrite;
            pw.KindOfEditBook = CKindOfEditBook.Eiken;
            pw.Scroll = true;
            pw.ClearNextLinePosition(0);
            pw.CurCl = 0;
            pw.LM = 0;
            pw.RM = pw.Cell;

            bool isBreak = false;

            pw.CurPg = pg - 1;
            while (++pw.CurPg <= cbk.MaxPage())
            {
                var cpg = cbk.ClonePage(pw.CurPg);
                bool isWrote = false;
                string pwstr = string.Empty;

                pw.CurLn = pw.AutoPage - 1;
                while (!string.IsNullOrEmpty(pwstr = cpg.GetLineString(++pw.CurLn)))
                {
                    if (!String.IsNullOrWhiteSpace(pwstr))
                    {
                        int intSpaces = pwstr.TakeWhile(d => d == ' ').Count();
                        if (intSpaces > 2)
                        {
                            isBreak = true;
                            break;
                        }
                        else
                        {
                            isWrote = true;
                            foreach (char InsertChar in Enumerable.Repeat(' ', 5))
                            {
                                // The column is reset before every insert, so each of the five
                                // spaces goes to the start of the line.
                                pw.CurCl = 0;
                                cpg = InsWrite.EditChar(cbk, cpg, pw, InsertChar);
                            }
                        }
                    }
                }
                // The page holding the stopping line still keeps the edits made above that line.
                if (isWrote) cbk.CopyPage(pw.CurPg, cpg);
                if (isBreak) break;
            }
            return pw.CurPg - cpr.CurPg;
        }

        /// <summary>
        /// Returns true when, scanning from pg, a RgxBlanks match comes before any non-blank line
        /// indented by more than two spaces. Returns false if the indented line comes first or if
        /// neither is found.
        /// </summary>
        private bool CheckingBlanksInSentences(CBook cbk, CCalvifenPram cpr, int pg)
        {
            if (pg < 1 || pg > cbk.MaxPage()) return false;

            bool isMatch = false;
            bool isBreak = false;

            CCalvifenPram pw = cpr.Clone();
            pw.CurCl = 0;
            pw.LM = 0;
            pw.RM = pw.Cell;

            pw.CurPg = pg - 1;
            while (++pw.CurPg <= cbk.MaxPage())
            {
                var cpg = cbk.ClonePage(pw.CurPg);
                string pwstr = string.Empty;

                pw.CurLn = pw.AutoPage - 1;
                while (!string.IsNullOrEmpty(pwstr = cpg.GetLineString(++pw.CurLn)))
                {
                    if (!String.IsNullOrWhiteSpace(pwstr))
                    {
                        int intSpaces = pwstr.TakeWhile(d => d == ' ').Count();
                        if (intSpaces > 2)
                        {
                            isBreak = true;
                            isMatch = false;
                            break;
                        }
                        else if(isMatch = RgxBlanks.Match(pwstr).Success)
                        {
                            isBreak = true;
                            isMatch = true;
                            break;
                        }
                    }
                }
                if (isBreak) break;
            }
            return isMatch;
        }

        Regex RgxBlanks = new Regex(@"7#[A-J]{1,2}7_XXL");

    }
}
