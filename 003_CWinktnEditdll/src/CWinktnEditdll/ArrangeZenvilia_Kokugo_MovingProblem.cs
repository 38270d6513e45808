using System;
using System.Linq;
using System.Text.RegularExpressions;
using RalveTor;

namespace CWinktnEditdll
{
    class ArrangeZenvilia_Kokugo_MovingProblem : ArrangeEiken_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ExtraFormat_FormatSelects) { return false; }
            return true;
        }

        internal override bool MyAction(CBook cbk, CCalvifenPram cpr)
        {
            cpr.IResult = 0;
            if (cbk.MaxPage() < 1) { return false; }
            MoveDaimon(cbk, cpr);
            SetPageNumber(cbk, cpr);
            MoveHonbunToRight(cbk, cpr);
            return true;
        }

        private bool SetPageNumber(CBook cbk, CCalvifenPram cpr)
        {
            CCalvifenPram pr = cpr.Clone();
            pr.KindOfEditBook = CKindOfEditBook.Exam;
            pr.CurPg = 1;
            pr.CurLn = 0;
            pr.CurCl = 0;
            CPage wpg = cbk.ClonePage(pr.CurPg);
            string num2 = new string(' ', 27) + @"[%""[  #A-#A  ";
            wpg.SetLineString(pr.CurLn, num2);
            CEditPageLineInBook_ResetPageNumber rpn = new CEditPageLineInBook_ResetPageNumber();
            rpn.ActionInPageLines(cbk, wpg, pr);
            return true;
        }

        private bool MoveHonbunToRight(CBook cbk, CCalvifenPram cpr, int pg = 1)
        {
            if (pg < 1 || pg > cbk.MaxPage()) { return false; }

            CCalvifenPram pr = cpr.Clone();
            int n = 6;
            pr.EditMode = EditMode.Edit_InsertWordWrapWrite;
            pr.KindOfEditBook = CKindOfEditBook.IPA;
            pr.Scroll = true;
            pr.ClearNextLinePosition(0);
            pr.CurCl = 0;
            pr.LM = 0;
            pr.RM = pr.Cell;
            pr.CurPg = pg - 1;
            bool flag = false;
            string line = string.Empty;
            while (!string.IsNullOrEmpty(line = cbk.GetLineString(++pr.CurPg, 0)))
            {
                if ((!flag) && (!(flag = line.Contains(@"-#B "))))
                {
                    continue;
                }
                CPage cpg = cbk.ClonePage(pr.CurPg);
                pr.CurLn = 0;
                while (!string.IsNullOrEmpty(line = cpg.GetLineString(++pr.CurLn)))
                {
                    if (string.IsNullOrWhiteSpace(line)) { continue; }
                    // End markers; lines above the marker on this page have already been shifted,
                    // and the page is still copied back.
                    if (line.Contains("@N37  ") || line.Contains("S ]N)0"))
                    {
                        flag = false;
                        break;
                    }
                    foreach (int time in Enumerable.Range(0, n))
                    {
                        pr.CurCl = 0;
                        cpg = InsWrite.EditChar(cbk, cpg, pr, ' ');
                    }
                }
                cbk.CopyPage(pr.CurPg, cpg);
            }
            return true;
        }

        /// <summary>
        /// Per page from pg, reacts to RgxDaimonAndToi lines. On the first scanned line, a
        /// four-space heading is saved in cnt and arms flag, while a "TB-#A" question gets a marker
        /// line above it. A match further down is pushed down by one inserted line. While armed, a
        /// blank line or a two-space line ends the page with an insertion.
        /// </summary>
        protected bool MoveDaimon(CBook cbk, CCalvifenPram cpr, int pg = 1)
        {
            if (pg < 1 || pg > cbk.MaxPage()) { return false; }

            CCalvifenPram pr = cpr.Clone();
            pr.EditMode = EditMode.Edit_InsertWordWrapWrite;
            pr.KindOfEditBook = CKindOfEditBook.IPA;
            pr.Scroll = true;
            pr.ClearNextLinePosition(0);
            pr.CurCl = 0;
            pr.LM = 0;
            pr.RM = pr.Cell;
            pr.CurPg = pg - 1;
            string cnt = string.Empty;
            while (++pr.CurPg <= cbk.MaxPage())
            {
                CPage cpg = cbk.ClonePage(pr.CurPg);
                string line = string.Empty;
                pr.CurLn = pr.AutoPage - 1;
                // flag is reset for each page, but cnt carries across pages.
                bool flag = false;
                while (!string.IsNullOrEmpty(line = cpg.GetLineString(++pr.CurLn)))
                {
                    if (string.IsNullOrWhiteSpace(line))
                    {
                        if (!flag) { continue; }
                        // Insert below the blank line rather than at it.
                        pr.CurLn++;
                        InslinesToNextPg.InsertLine(cbk, pr);
                        flag = false;
                        break;
                    }
                    Match m = RgxDaimonAndToi.Match(line);
                    if (!m.Success)
                    {
                        if (flag && line.TakeWhile(d => d == ' ').Count() == 2)
                        {
                            InslinesToNextPg.InsertLine(cbk, pr);
                            flag = false;
                            break;
                        }
                        continue;
                    }
                    // Example: "    #A" gives 4 (heading form); "  TB-#A  x" gives 2.
                    int kSrartAt = m.Value.TakeWhile(d => d == ' ').Count();
                    if (pr.CurLn == pr.AutoPage)
                    {
                        if (kSrartAt == 4)
                        {
                            cnt = m.Value.TrimEnd(' ');
                            // Together with the loop's increment, this also skips the line right
                            // after the heading.
                            pr.CurLn += 1;
                            flag = true;
                        }
                        else if (m.Value.Contains(@"  TB-#A "))
                        {
                            // Two lines go in at CurLn, pushing the question down two. The first
                            // new line gets cnt plus the marker, which is just the marker if no
                            // heading was saved yet. Adding 2, plus the loop's increment, moves
                            // the scan past the question line.
                            Insline.InsertLine(cbk, pr);
                            Insline.InsertLine(cbk, pr);
                            cpg = cbk.ClonePage(pr.CurPg);
                            cpg.SetLineString(pr.CurLn, cnt + "S ]N)0");
                            cbk.CopyPage(pr.CurPg, cpg);
                            pr.CurLn += 2;
                        }
                        continue;
                    }
                    InslinesToNextPg.InsertLine(cbk, pr);
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Either four whitespace, '#', one or two letters A–J and only whitespace to the end, or
        /// two whitespace, "TB-#", one or two letters, two whitespace and a non-space.
        /// </summary>
        private Regex RgxDaimonAndToi = new Regex(@"^\s{2}(?:\s{2}#[A-J]{1,2}\s*$|TB\-#[A-J]{1,2}\s{2}\S)");
    }
}
