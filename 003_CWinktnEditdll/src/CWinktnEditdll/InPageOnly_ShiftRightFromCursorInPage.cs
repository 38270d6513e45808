/*
 * Shifts columns 0 through CurCl one place right on the cursor row and every row below it. A blank
 * goes into column 0 and column CurCl + 1 is overwritten. The cursor then steps one column right.
 * It runs only when column CurCl + 1 is blank on all those rows, so nothing is lost.
 */
using RalveTor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CWinktnEditdll
{
    internal class CEditInPageOnly_ShiftRightFromCursorInPage : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return (act == CCalvifenEditAction.ShiftRightFromCursorInPage);
        }
        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            // CurCl must be below RM - 1, so that column CurCl + 1 exists inside the margin.
            if (cpr.CurCl < cpr.LM || cpr.CurCl >= cpr.RM - 1) { return cpg; }
            if (cpr.CurLn < cpr.AutoPage) { return cpg; }
            var ccpr = cpr.Clone(); ccpr.CurLn--;
            bool auto = true;
            List<char> cl = null;
            // The slice is columns 0..CurCl + 1, so Last() is the column just right of the cursor.
            while ((cl = cpg.GetLineList(++ccpr.CurLn, 0, ccpr.CurCl + 2)) != null)
            {
                if (cl.Last() != ' ')
                {
                    auto = false; break;
                }
            }
            if (!auto) { return cpg; }
            ccpr.CurLn = (cpr.CurLn - 1);
            while ((cl = cpg.GetLineList(++ccpr.CurLn, 0, ccpr.CurCl + 2)) != null)
            {
                // Inserting at the front and removing the last item keeps the slice length at
                // CurCl + 2 for the write-back.
                cl.Insert(0, ' ');
                cl.RemoveAt(cl.Count() - 1);
                cpg.SetLineList(ccpr.CurLn, cl, 0, ccpr.CurCl + 2);
            }
            cpr.CurCl++;
            return cpg;
        }
    }
}
