/*
 * Handles TEAPReformat_MovingLinesInTopPage in four whole-book passes from page 1. The first
 * deletes every line containing Line5 or Line9. The next inserts one line per page around the
 * first Line3, Line7, Line0 or Line6 line, and the third deletes every line containing Line3,
 * Line7 or Line0. Last, lines containing Line1, Line2 or Line4 are blanked, and lines with Line6
 * or Line8 are rewritten as runs of '3' between two end characters. Each pass clones a page, scans
 * it from line AutoPage and either edits the book through a helper or copies the clone back.
 */
namespace CWinktnEditdll
{
    class ArrangeTeap_MovingLines : ArrangeEiken_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return act == CCalvifenEditAction.TEAPReformat_MovingLinesInTopPage;
        }

        internal override bool MyAction(RalveTor.CBook cbk, CCalvifenPram cpr)
        {
            cpr.IResult = 0;
            if (cbk.MaxPage() < 1) { return false; }
            // Order matters: MoveLine3670 must run before DeleteLine370, because both act at the
            // same Line3/Line7/Line0 line and the deletion would remove what the insertion looks
            // for.
            DeleteLine59(cbk, cpr, 1);
            MoveLine3670(cbk, cpr, 1);
            DeleteLine370(cbk, cpr, 1);
            ReplaceLine12684(cbk, cpr, 1);
            return true;
        }

        /// <summary>
        /// Per page, makes at most one insertion, whichever match comes first. It either adds a
        /// line below a Line3, Line7 or Line0 line that sits before MaxLine()-1, or adds a line at
        /// a Line6 line that isn't the first scanned line, pushing it down.
        /// </summary>
        protected bool MoveLine3670(RalveTor.CBook cbk, CCalvifenPram cpr, int pg)
        {
            if (pg < 1 || pg > cbk.MaxPage()) { return false; }

            CCalvifenPram pr = cpr.Clone();
            pr.EditMode = RalveTor.EditMode.Edit_InsertWordWrapWrite;
            pr.KindOfEditBook = CKindOfEditBook.Eiken;
            pr.Scroll = true;
            pr.ClearNextLinePosition(0);
            pr.CurCl = 0;
            pr.LM = 0;
            pr.RM = pr.Cell;
            pr.CurPg = pg - 1;
            while (++pr.CurPg <= cbk.MaxPage())
            {
                RalveTor.CPage cpg = cbk.ClonePage(pr.CurPg);
                string line = string.Empty;
                pr.CurLn = pr.AutoPage - 1;
                bool flag = false;
                while (!string.IsNullOrEmpty(line = cpg.GetLineString(++pr.CurLn)))
                {
                    if (string.IsNullOrWhiteSpace(line)) { continue; }
                    // flag ends up holding the result of the test that matched, so once inside
                    // this branch it is true and only the line position decides.
                    if (      (flag = line.Contains(Line3))
                        || (  (flag = line.Contains(Line7)) 
                           || (flag = line.Contains(Line0)  ))  )
                    {
                        // ''3' ,  'G' or 'J'.
                        if (flag && pr.CurLn < cpg.MaxLine() - 1)
                        {
                            // 下位の行があるときだけ3か3のみの行の下に行を挿入する
                            pr.CurLn++;
                            InslinesToNextPg.InsertLine(cbk, pr);
                            break;
                        }
                    }
                    // This also runs for a Line3/Line7/Line0 line that sat too low for the
                    // insertion above.
                    if ((flag = line.Contains(Line6)) && pr.CurLn > pr.AutoPage)
                    {
                        // 'F'
                        InslinesToNextPg.InsertLine(cbk, pr);
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes every line containing Line5 or Line9. After each deletion the page counter steps
        /// back, so the same page is cloned and scanned again from AutoPage. The pass moves on only
        /// when a scan finds no match.
        /// </summary>
        protected bool DeleteLine59(RalveTor.CBook cbk, CCalvifenPram cpr, int pg)
        {
            if (pg < 1 || pg > cbk.MaxPage()) { return false; }

            CCalvifenPram pr = cpr.Clone();
            pr.EditMode = RalveTor.EditMode.Edit_InsertWordWrapWrite;
            pr.KindOfEditBook = CKindOfEditBook.Eiken;
            pr.Scroll = true;
            pr.ClearNextLinePosition(0);
            pr.CurCl = 0;
            pr.LM = 0;
            pr.RM = pr.Cell;
            pr.CurPg = pg - 1;
            while (++pr.CurPg <= cbk.MaxPage())
            {
                RalveTor.CPage cpg = cbk.ClonePage(pr.CurPg);
                string line = string.Empty;
                pr.CurLn = pr.AutoPage - 1;
                bool flag = false;
                while (!string.IsNullOrEmpty(line = cpg.GetLineString(++pr.CurLn)))
                {
                    if (string.IsNullOrWhiteSpace(line)) { continue; }
                    if ((flag = line.Contains(Line5)) || (flag = line.Contains(Line9)))
                    {
                        // "'5'or'I'"
                        DelLineInPage.DeleteLine(cbk, pr);
                        pr.CurPg--;
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The same repeat-until-none deletion as DeleteLine59, for lines containing Line3, Line7
        /// or Line0.
        /// </summary>
        protected bool DeleteLine370(RalveTor.CBook cbk, CCalvifenPram cpr, int pg)
        {
            if (pg < 1 || pg > cbk.MaxPage()) { return false; }

            CCalvifenPram pr = cpr.Clone();
            pr.EditMode = RalveTor.EditMode.Edit_InsertWordWrapWrite;
            pr.KindOfEditBook = CKindOfEditBook.Eiken;
            pr.Scroll = true;
            pr.ClearNextLinePosition(0);
            pr.CurCl = 0;
            pr.LM = 0;
            pr.RM = pr.Cell;
            pr.CurPg = pg - 1;
            while (++pr.CurPg <= cbk.MaxPage())
            {
                RalveTor.CPage cpg = cbk.ClonePage(pr.CurPg);
                string line = string.Empty;
                pr.CurLn = pr.AutoPage - 1;
                bool flag = false;
                while (!string.IsNullOrEmpty(line = cpg.GetLineString(++pr.CurLn)))
                {
                    if (string.IsNullOrWhiteSpace(line)) { continue; }
                    if ((flag = line.Contains(Line3))
                     || (flag = line.Contains(Line7))
                     || (flag = line.Contains(Line0)))
                    {
                        // '3'or'G'or'J'
                        DelLineInPage.DeleteLine(cbk, pr);
                        pr.CurPg--;
                        break;
                    }
                }
            }
            return true;
        }

        protected bool ReplaceLine12684(RalveTor.CBook cbk, CCalvifenPram cpr, int pg)
        {
            if (pg < 1 || pg > cbk.MaxPage()) { return false; }

            // With Cell 32, L1 is 32 spaces, L4 is '6' + 30 '3's + '4', and L8 is 'H' + 30 '3's +
            // 'J', all 32 long. A Cell below 2 makes the constructor throw.
            string L1 = new string(' ', cpr.Cell);
            string L4 = @"6" + new string('3', cpr.Cell - 2) + @"4";
            string L8 = @"H" + new string('3', cpr.Cell - 2) + @"J";

            CCalvifenPram pr = cpr.Clone();
            pr.EditMode = RalveTor.EditMode.Edit_InsertWordWrapWrite;
            pr.KindOfEditBook = CKindOfEditBook.Eiken;
            pr.Scroll = true;
            pr.ClearNextLinePosition(0);
            pr.CurCl = 0;
            pr.LM = 0;
            pr.RM = pr.Cell;
            pr.CurPg = pg - 1;
            while (++pr.CurPg <= cbk.MaxPage())
            {
                RalveTor.CPage cpg = cbk.ClonePage(pr.CurPg);
                string line = string.Empty;
                pr.CurLn = pr.AutoPage - 1;
                while (!string.IsNullOrEmpty(line = cpg.GetLineString(++pr.CurLn)))
                {
                    if (string.IsNullOrWhiteSpace(line)) { continue; }
                    // The first matching group wins. Line3, Line7, Line0, Line5 and Line9 lines
                    // were already deleted by the earlier passes.
                    if (line.Contains(Line1) || line.Contains(Line2) || line.Contains(Line4))
                    {
                        cpg.SetLineString(pr.CurLn, L1);
                        continue;
                    }
                    if (line.Contains(Line6))
                    {
                        cpg.SetLineString(pr.CurLn, L4);
                        continue;
                    }
                    if (line.Contains(Line8))
                    {
                        cpg.SetLineString(pr.CurLn, L8);
                        continue;
                    }
                }
                cbk.CopyPage(pr.CurPg, cpg);
            }
            return true;
        }
    }
}
