/*
 * Claims only DeleteLineInPage and passes straight to the base delete, which drops the cursor line
 * and appends a blank line at the page end.
 */
using RalveTor;

namespace CWinktnEditdll
{
    internal class CDeleteLineInPage : CDeleteLine_Base
    {
        #region Methods

        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeleteLineInPage)
            {
                return false;
            }

            return true;
        }

        internal override bool DeleteLine(CBook cbk, CCalvifenPram cprm, CExtendedLine es = null)
        {
            return base.DeleteLine(cbk, cprm, es);
        }

        #endregion Methods
    }
}
