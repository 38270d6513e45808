/*
 * On the cursor row and every row below, rotates the LM..RM span so the blank columns after the
 * cursor move to the LM side. The text up to and including the cursor ends against RM. The cursor
 * is then set to RM - 1. It runs only when columns CurCl + 1 through RM - 1 are blank on every
 * such row.
 */
using RalveTor;
using System.Collections.Generic;
using System.Linq;

namespace CWinktnEditdll
{
    internal class CEditInPageOnly_ShiftRightFromCursorToEndInPage : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return (act == CCalvifenEditAction.ShiftRightFromCursorToEndInPage);
        }
        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            if (cpr.CurCl < cpr.LM || cpr.CurCl >= cpr.RM - 1) { return cpg; }
            if (cpr.CurLn < cpr.AutoPage) { return cpg; }
            var ccpr = cpr.Clone(); ccpr.CurLn--;
            bool auto = true;
            List<char> cl = null;
            // The slice covers the RM - CurCl - 1 columns after the cursor.
            while ((cl = cpg.GetLineList(++ccpr.CurLn, ccpr.CurCl + 1, ccpr.RM - ccpr.CurCl - 1)) != null)
            {
                if (cl.Any(c => (c != ' ')))
                {
                    auto = false; break;
                }
            }
            if (!auto) { return cpg; }
            List<char> cls = new List<char>();
            ccpr.CurLn = (cpr.CurLn - 1);
            while ((cl = cpg.GetLineList(++ccpr.CurLn,ccpr.LM,ccpr.RM-ccpr.LM)) != null)
            {
                cls.Clear();
                // LM 2, CurCl 10, RM 32: the span holds 30 columns. Skipping 9 leaves the 21
                // blanks, and the 9 columns LM..CurCl follow them.
                cls.AddRange(cl.Skip(ccpr.CurCl-ccpr.LM+1));
                cls.AddRange(cl.Take(ccpr.CurCl - ccpr.LM + 1));
                cpg.SetLineList(ccpr.CurLn, cls, ccpr.LM, ccpr.RM - ccpr.LM);
            }
            // The cursor-column character now sits in the last column before RM.
            cpr.CurCl = (ccpr.RM-1);
            return cpg;
        }
    }
}
