/*
 * Deletes the cursor line inside the page above its note area through CDeleteLineToNoteInPage. On
 * the last row above the bottom area, BottomLine() - 1, it switches to the book-wide
 * CDeleteLineToNoteInBook instead. Both delegates receive the same parameters and es.
 */
using RalveTor;

namespace CWinktnEditdll
{
    internal class CDeleteLineToNoteWithoutLastInPage : CDeleteLine_Base
    {
        #region Methods

        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeleteLineToNoteInPageWithoutLastLine)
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

            var cpg = cbk.NthPage(cprm.CurPg);
            
            if (cprm.CurLn == cpg.BottomLine() - 1)
            {
                return new CDeleteLineToNoteInBook().DeleteLine(cbk, cprm, es);
            }

            return new CDeleteLineToNoteInPage().DeleteLine(cbk, cprm, es);
        }

        #endregion Methods
    }
}
