/*
 * Turns marker lines in a non-listening book into full-width border lines. Any line containing
 * OpenTxt becomes TopLine, and any line containing CloseTxt becomes BttmLine; both are built to
 * exactly cpr.Cell characters. Each page is cloned, edited with SetLineString, and copied back
 * only when at least one of its lines changed.
 */
using RalveTor;

namespace CWinktnEditdll
{
    class ArrangeGTEC_ChangeFrame : ArrangeEiken_Base
    {
        /// <summary>
        /// Both markers are found with Contains, so they may appear anywhere in a line.
        /// </summary>
        private string OpenTxt = "  #FFFFFFFFFF";
        private string CloseTxt = "  #HHHHHHHHHH";

        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.GTECReformat_ChangeFrame) { return false; }
            return true;
        }

        internal override bool MyAction(CBook cbk, CCalvifenPram cpr)
        {
            cpr.IResult = 0;
            if (cbk.MaxPage() < 1) { return false; }
            if (IsListening(cbk)) { return false; }

            // Each border is Cell characters long; for example, Cell 32 gives 1 + 30 + 1. A Cell
            // below 2 makes the string constructor throw.
            string TopLine = "6" + new string('3', cpr.Cell - 2) + "4";
            string BttmLine = "H" + new string('3', cpr.Cell - 2) + "J";

            CCalvifenPram cp = cpr.Clone();
            cp.CurCl = 0;
            cp.LM = 0;
            cp.RM = cp.Cell;

            int MaxPg = cbk.MaxPage();
            cp.CurPg = 0;
            bool bSave = false;
            while (++cp.CurPg <= MaxPg)
            {
                // Reset for each page so only pages with a replaced line are written back.
                bSave = false;
                CPage pg1 = cbk.ClonePage(cp.CurPg);
                string s = string.Empty;
                cp.CurLn = cp.AutoPage - 1;
                while (!string.IsNullOrEmpty(s = pg1.GetLineString(++cp.CurLn)))
                {
                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        // OpenTxt is tested first, so a line holding both markers becomes TopLine.
                        if (s.Contains(OpenTxt))
                        {
                            bSave = true;
                            pg1.SetLineString(cp.CurLn, TopLine);
                        }
                        else if (s.Contains(CloseTxt))
                        {
                            bSave = true;
                            pg1.SetLineString(cp.CurLn, BttmLine);
                        }
                    }
                }
                if (bSave) { cbk.CopyPage(cp.CurPg, pg1); }
            }
            return true;
        }
    }
}
