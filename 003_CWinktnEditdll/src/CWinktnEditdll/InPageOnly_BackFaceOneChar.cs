/*
 * Sets one back-face cell, at the cursor column, to the visible character in that column when cxn
 * is above zero, or to a blank otherwise. The rest of the back-face line is kept. The
 * vertical-line action calls this once per row with cxn 1.
 */
using RalveTor;
using System.Collections.Generic;
using System.Linq;

namespace CWinktnEditdll
{
    internal class CEditInPageOnly_BackFaceOneChar : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return (act == CCalvifenEditAction.BackFace_OneChar);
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
                // A missing back-face line starts as cpg.Cell blanks, so the cursor index can be
                // written only while CurCl is below Cell.
                bl.AddRange(Enumerable.Repeat(' ', cpg.Cell));
            }
            else
            {
                bl.AddRange(b);
            }
            // If the visible line is shorter than CurCl + 1, FirstOrDefault yields '\0' rather
            // than throwing.
            bl[cpr.CurCl] = (cxn > 0) ? h.Skip(cpr.CurCl).FirstOrDefault() : ' ';
            cpg.SetBackFaceLine(cpr.CurLn, new string(bl.ToArray()));
            return cpg;
        }
    }
}
