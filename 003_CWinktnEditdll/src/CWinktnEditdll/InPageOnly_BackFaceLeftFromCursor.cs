/*
 * Rewrites the back-face line of the cursor row in two parts. Columns up to and including the
 * cursor take the visible line's characters when cxn is above zero, or blanks otherwise. Columns
 * after the cursor keep the existing back-face text, or are blanks up to RM when there is none.
 */
using RalveTor;
using System.Collections.Generic;
using System.Linq;

namespace CWinktnEditdll
{
    internal class CEditInPageOnly_BackFaceLeftFromCursor : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return (act == CCalvifenEditAction.BackFace_CursorLeft);
        }
        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            if (cpr.CurCl < cpr.LM || cpr.CurCl >= cpr.RM) { return cpg; }
            var b = cpg.GetBackFaceLine(cpr.CurLn);
            // With cxn zero and no back-face line there is nothing to clear, so the page is
            // returned untouched.
            if (cxn == 0 && string.IsNullOrEmpty(b)) { return cpg; }
            var h = cpg.GetLineString(cpr.CurLn);
            List<char> bl = new List<char>();
            if (cxn > 0)
            {
                bl.AddRange(h.Take(cpr.CurCl + 1));
            }
            else
            {
                bl.AddRange(Enumerable.Repeat(' ', cpr.CurCl + 1));
            }
            if (string.IsNullOrEmpty(b))
            {
                // This makes the line exactly RM long: CurCl 5 and RM 32 give 6 leading characters
                // plus 26 blanks, 32 in all.
                bl.AddRange(Enumerable.Repeat(' ', cpr.RM - cpr.CurCl - 1));
            }
            else
            {
                bl.AddRange(b.Skip(cpr.CurCl + 1));
            }
            cpg.SetBackFaceLine(cpr.CurLn, new string(bl.ToArray()));
            return cpg;
        }
    }
}
