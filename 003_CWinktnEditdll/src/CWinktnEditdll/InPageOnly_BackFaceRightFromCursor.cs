/*
 * Rewrites the back-face line of the cursor row in two parts. Columns before the cursor keep the
 * existing back-face text, or become blanks when there is none. Columns from the cursor onward
 * take the visible line's tail when cxn is above zero, or blanks up to RM otherwise.
 */
using RalveTor;
using System.Collections.Generic;
using System.Linq;

namespace CWinktnEditdll
{
    internal class CEditInPageOnly_BackFaceRightFromCursor : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return (act == CCalvifenEditAction.BackFace_CursorRight);
        }
        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            if (cpr.CurCl < cpr.LM || cpr.CurCl >= cpr.RM) { return cpg; }
            var b = cpg.GetBackFaceLine(cpr.CurLn);
            if (cxn == 0 && string.IsNullOrEmpty(b)) { return cpg; }
            var h = cpg.GetLineString(cpr.CurLn);
            List<char> bl = new List<char>();
            if (string.IsNullOrEmpty(b))
            {
                // The blanks hold the cursor column's position, so the second part starts exactly
                // at CurCl.
                bl.AddRange(Enumerable.Repeat(' ', cpr.CurCl));
            }
            else
            {
                bl.AddRange(b.Take(cpr.CurCl));
            }
            if (cxn > 0)
            {
                bl.AddRange(h.Skip(cpr.CurCl));
            }
            else
            {
                // CurCl 10 and RM 32 give 10 + 22 = 32 characters, ending the line at RM.
                bl.AddRange(Enumerable.Repeat(' ', cpr.RM - cpr.CurCl));
            }
            cpg.SetBackFaceLine(cpr.CurLn, new string(bl.ToArray()));
            return cpg;
        }
    }
}
