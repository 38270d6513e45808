/*
 * Removes blank lines upward from just above the page's bottom area, BottomLine(CurLn) - 1, back
 * to the cursor, running a CDeleteLineToNoteInBook delete on each one. The loop stops at the first
 * line with text, at the cursor line or when a delete fails. cprm gets the largest IResult seen,
 * while its page and line stay unchanged. The call returns true even when nothing was removed.
 */
using RalveTor;

namespace CWinktnEditdll
{
    internal class CDeleteLineToNoteInBook_LastspaceLinesInPage : CDeleteLine_Base
    {
        #region Methods

        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeleteLastSpaceLinesToNoteInPage)
            {
                return false;
            }

            return true;
        }

        internal override bool DeleteLine(CBook cbk, CCalvifenPram cprm, CExtendedLine es = null)
        {
            cprm.IResult = 0;

            if (cprm.CurPg < 1 || cprm.CurPg > cbk.MaxPage())
            {
                return false;
            }

            if (cprm.CurLn < cprm.AutoPage)
            {
                return false;
            }

            var prm = cprm.Clone();

            var act = new CDeleteLineToNoteInBook();

            prm.CurLn = cbk.NthPage(prm.CurPg).BottomLine(prm.CurLn) - 1;

            while (prm.CurLn >= cprm.CurLn)
            {
                var s = cbk.GetLineString(prm.CurPg, prm.CurLn, prm.LM, prm.RM - prm.LM);

                if (!string.IsNullOrWhiteSpace(s))
                {
                    break;
                }

                // A fresh clone for each delete keeps whatever the delete does to its parameters
                // away from the loop's own page and line.
                var cp = prm.Clone();
                
                if (!act.DeleteLine(cbk, cp))
                {
                    break;
                }

                if (prm.IResult < cp.IResult)
                {
                    prm.IResult = cp.IResult;
                }

                prm.CurLn--;
            }

            cprm.IResult = prm.IResult;

            return true;
        }

        #endregion Methods
    }
}
