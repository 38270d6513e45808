/*
 * On the cursor row and every row below, rotates the LM..RM span so the text from the cursor
 * onward moves to LM. The columns between LM and the cursor go to the right end. The cursor is
 * then set to LM. It runs only when columns LM..CurCl - 1 are blank on every such row, so the
 * rotated block is all blanks.
 */
using RalveTor;
using System.Collections.Generic;
using System.Linq;

namespace CWinktnEditdll
{
    internal class CEditInPageOnly_ShiftLeftFromCursorToEndInPage : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return (act == CCalvifenEditAction.ShiftLeftFromCursorToEndInPage);
        }
        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            if (cpr.CurCl <= cpr.LM || cpr.CurCl >= cpr.RM) { return cpg; }
            if (cpr.CurLn < cpr.AutoPage) { return cpg; }
            var ccpr = cpr.Clone(); ccpr.CurLn--;
            bool auto = true;
            List<char> cl = null;
            // The slice holds the CurCl - LM columns left of the cursor within the margin.
            while ((cl = cpg.GetLineList(++ccpr.CurLn,ccpr.LM,ccpr.CurCl-ccpr.LM)) != null)
            {
                if (cl.Any(c => (c != ' ')))
                {
                    auto = false; break;
                }
            }
            if (!auto) { return cpg; }
            List<char> cls = new List<char>();
            ccpr.CurLn = (cpr.CurLn - 1);
            while ((cl = cpg.GetLineList(++ccpr.CurLn, ccpr.LM, ccpr.RM - ccpr.LM)) != null)
            {
                cls.Clear();
                // LM 2, CurCl 6: the span's first 4 blank columns are moved after the remaining
                // text, leaving the line length unchanged.
                cls.AddRange(cl.Skip(ccpr.CurCl -ccpr.LM));
                cls.AddRange(cl.Take(ccpr.CurCl - ccpr.LM));
                cpg.SetLineList(ccpr.CurLn, cls, ccpr.LM, ccpr.RM - ccpr.LM);
            }
            // After the shift, the text that was at the cursor starts at LM, so the cursor follows
            // it.
            cpr.CurCl = ccpr.LM;
            return cpg;
        }
    }
}
