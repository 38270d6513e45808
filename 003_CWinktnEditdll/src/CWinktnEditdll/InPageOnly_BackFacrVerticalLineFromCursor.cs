/*
 * Draws a mark down the cursor column, from the cursor row to the last row GetLineString returns.
 * It does so only if that column is blank on every one of those rows. Each row gets the cxn-chosen
 * character and, except on the page's last line, the extended-dot action. The one-char back-face
 * action then copies the new cell. cpr.IResult ends as the highest page*100+line code reached.
 */
using RalveTor;
using System.Collections.Generic;
using System.Linq;

namespace CWinktnEditdll
{
    internal class CEditInPageOnly_BackFace_VerticalLineFromCursor : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return (act == CCalvifenEditAction.SET_BackFace_VerticalLineFromCursor);
        }
        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            if (cpr.CurCl < cpr.LM || cpr.CurCl >= cpr.RM) { return cpg; }
            // The clone starts one row above the cursor so that the pre-increment in each loop
            // begins at the cursor row; a null line ends the scan.
            var ccpr = cpr.Clone(); ccpr.CurLn--;
            bool auto = true;
            List<char> cl = null;
            string ln = string.Empty;
            // The slice covers columns 0..CurCl, so Last() is the character in the cursor column.
            while ((ln = cpg.GetLineString(++ccpr.CurLn, 0, ccpr.CurCl + 1)) != null)
            {
                if (ln.Last() != ' ')
                {
                    auto = false; break;
                }
            }
            if (!auto) { return cpg; }
            cpr.IResult = (cpr.CurPg * 100 + cpr.CurLn);
            ccpr.CurLn = (cpr.CurLn - 1);
            while ((cl = cpg.GetLineList(++ccpr.CurLn, 0, ccpr.CurCl + 1)) != null)
            {
                char c = ' ';
                // cxn 1, 2 and 3 select 'L', '_' and '='; any other value writes a blank.
                switch (cxn)
                {
                    case 1: c = 'L'; break;
                    case 2: c = '_'; break;
                    case 3: c = '='; break;
                }
                cl[ccpr.CurCl] = c;
                cpg.SetLineList(ccpr.CurLn, cl, 0, ccpr.CurCl + 1);
                if (ccpr.CurLn < (cpg.MaxLine() - 1))
                {
                    cpg = new CEditInPageOnly_SetExtendedDot().ActionInPage(cpg, ccpr, cxn);
                }
                cpg = new CEditInPageOnly_BackFaceOneChar().ActionInPage(cpg, ccpr, 1);
                ccpr.IResult = ccpr.CurPg * 100 + ccpr.CurLn;
                if (cpr.IResult < ccpr.IResult)
                {
                    cpr.IResult = ccpr.IResult;
                }
            }
            return cpg;
        }
    }
}
