/*
 * Moves columns CurCl through RM - 1 one place left on the cursor row and every row below it. A
 * blank is pulled in at RM - 1, and the cursor steps one column left. It runs only when column
 * CurCl - 1 is blank on all those rows, so the overwritten column holds nothing.
 */
using RalveTor;
using System.Collections.Generic;
using System.Linq;

namespace CWinktnEditdll
{
    internal class CEditInPageOnly_ShiftLeftFromCursorInPage : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return (act == CCalvifenEditAction.ShiftLeftFromCursorInPage);
        }
        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            // CurCl must be above LM, so the column being moved into lies inside the margin.
            if (cpr.CurCl <= cpr.LM || cpr.CurCl >= cpr.RM) { return cpg; }
            if (cpr.CurLn < cpr.AutoPage) { return cpg; }
            var ccpr = cpr.Clone(); ccpr.CurLn--;
            bool auto = true;
            List<char> cl = null;
            // The slice is columns 0..CurCl - 1, so Last() is the column just left of the cursor.
            while ((cl = cpg.GetLineList(++ccpr.CurLn, 0, ccpr.CurCl)) != null)
            {
                if (cl.Last() != ' ')
                {
                    auto = false; break;
                }
            }
            if (!auto) { return cpg; }
            ccpr.CurLn = (cpr.CurLn - 1);
            // The span starts at CurCl - 1; dropping its first character and appending a blank
            // shifts the rest left by one.
            while ((cl = cpg.GetLineList(++ccpr.CurLn, ccpr.CurCl - 1, ccpr.RM - ccpr.CurCl + 1)) != null)
            {
                cl.RemoveAt(0);
                cl.Add(' ');
                cpg.SetLineList(ccpr.CurLn, cl, ccpr.CurCl - 1, ccpr.RM - ccpr.CurCl + 1);
            }
            cpr.CurCl--;
            return cpg;
        }
    }
}
