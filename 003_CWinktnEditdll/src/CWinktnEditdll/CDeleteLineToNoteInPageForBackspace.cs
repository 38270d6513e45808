/*
 * Chooses a delegate by where the cursor sits relative to b, the last row above the page's bottom
 * area. If the cursor is on b, or row b holds text, the book-wide CDeleteLineToNoteInBook runs. If
 * the cursor is below b, or row b is blank, the in-page note delete runs. Both delegates get the
 * same page, line and es.
 */
using RalveTor;

namespace CWinktnEditdll
{
    internal class CDeleteLineToNoteInPageForBackspace : CDeleteLine_Base
    {
        #region Methods

        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeleteLineInPageWithoutLastLine)
            {
                return false;
            }

            return true;
        }

        internal override bool DeleteLine(CBook cbk, CCalvifenPram cprm, CExtendedLine es = null)
        {
            if (cprm.CurPg < 1 || cprm.CurPg > cbk.MaxPage())
            {
                return false;
            }

            if (cprm.CurLn < cprm.AutoPage)
            {
                return false;
            }

            var b = cbk.NthPage(cprm.CurPg).BottomLine() - 1;

            if (cprm.CurLn == b)
            {
                return new CDeleteLineToNoteInBook().DeleteLine(cbk, cprm, es);
            }

            if (cprm.CurLn >= b)
            {
                return new CDeleteLineToNoteInPage().DeleteLine(cbk, cprm, es);
            }

            if (string.IsNullOrWhiteSpace(cbk.GetLineString(cprm.CurPg, b, cprm.LM, cprm.RM - cprm.LM)))
            {
                return new CDeleteLineToNoteInPage().DeleteLine(cbk, cprm, es);
            }

            return new CDeleteLineToNoteInBook().DeleteLine(cbk, cprm, es);
        }

        #endregion Methods
    }
}
