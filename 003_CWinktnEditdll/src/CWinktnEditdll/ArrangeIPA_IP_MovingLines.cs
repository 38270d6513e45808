/*
 * Handles IPa_ReformatMoveLines in two passes over the whole book, starting at page 1. MoveLine32
 * inserts one line below the first line on a page containing Line3 or Line2. ReplaceLine132 then
 * overwrites lines containing Line1 or Line2 with spaces, and lines containing Line3 with six
 * spaces plus a run of '3'. The insert pass has to come first, because the replace pass erases the
 * markers it searches for.
 */
namespace CWinktnEditdll
{
    class ArrangeIPA_IP_MovingLines : ArrangeEiken_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return act == CCalvifenEditAction.IPa_ReformatMoveLines;
        }

        internal override bool MyAction(RalveTor.CBook cbk, CCalvifenPram cpr)
        {
            // An IResult of 0 makes CEditInBook_ChangeFormatEiken put the cursor on the last page.
            cpr.IResult = 0;
            if (cbk.MaxPage() < 1) { return false; }
            MoveLine32(cbk, cpr, 1);
            ReplaceLine132(cbk, cpr, 1);
            return true;
        }

        /// <summary>
        /// Makes at most one insertion per page. Line3 is tested before Line2 on each line, and the
        /// first qualifying line ends the page.
        /// </summary>
        protected bool MoveLine32(RalveTor.CBook cbk, CCalvifenPram cpr, int pg)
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
            // MaxPage is re-read on every pass, so pages created when an insertion spills lines
            // forward are scanned too.
            while (++pr.CurPg <= cbk.MaxPage())
            {
                RalveTor.CPage cpg = cbk.ClonePage(pr.CurPg);
                string line = string.Empty;
                pr.CurLn = pr.AutoPage - 1;
                while (!string.IsNullOrEmpty(line = cpg.GetLineString(++pr.CurLn)))
                {
                    if (string.IsNullOrWhiteSpace(line)) { continue; }
                    if (line.Contains(Line3) && pr.CurLn < cpg.MaxLine()-1)
                    {
                        // 下位の行があるときだけ3か3のみの行の下に行を挿入する
                        pr.CurLn++;
                        InslinesToNextPg.InsertLine(cbk, pr);
                        // Leave the page right after inserting, since cpg no longer matches the
                        // book.
                        break;
                    }
                    if (line.Contains(Line2) && pr.CurLn < cpg.MaxLine() - 1)
                    {
                        pr.CurLn++;
                        InslinesToNextPg.InsertLine(cbk, pr);
                        break;
                    }
                }
            }
            return true;
        }

        protected bool ReplaceLine132(RalveTor.CBook cbk, CCalvifenPram cpr, int pg)
        {
            if (pg < 1 || pg > cbk.MaxPage()) { return false; }

            // With Cell 32, L13 is 32 spaces and L12 is 6 spaces plus 20 '3's. A Cell below 12
            // gives a negative count, and the string constructor throws.
            string L13 = new string(' ', cpr.Cell);
            string L12 = new string(' ', 6) + new string('3', cpr.Cell-12);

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
                    // Checks run in the order Line1, Line2, Line3; the first hit rewrites the line
                    // and goes on to the next one.
                    if (line.Contains(Line1))
                    {
                        cpg.SetLineString(pr.CurLn,L13);
                        continue;
                    }
                    if (line.Contains(Line2))
                    {
                        cpg.SetLineString(pr.CurLn, L13);
                        continue;
                    }
                    if (line.Contains(Line3))
                    {
                        cpg.SetLineString(pr.CurLn, L12);
                        continue;
                    }
                }
                // Every scanned page is written back, changed or not.
                cbk.CopyPage(pr.CurPg, cpg);
            }
            return true;
        }
    }
}
