/*
 * Handles the EdelMoveToRight action. When cpg.Edel() returns true, it calls
 * EdelSetRightPositionOnPaper on the same page instead of a fixed step. Otherwise the page comes
 * back unchanged.
 */
using System.Windows;
using RalveTor;


namespace CWinktnEditdll
{
    // Edel
    class CEditInPageOnly_EdelMoveToRight : CEditInPageOnly_Base
    {
        /// <summary>
        /// 仕様通りの名前が対象となる
        /// </summary>
        /// <param name="act"></param>
        /// <returns></returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return act == CCalvifenEditAction.EdelMoveToRight;
        }
        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            if (!cpg.Edel())
            {
                return cpg;
            }

            // No step count is passed here, unlike the EdelUp, EdelDown, EdelLeft and EdelRight
            // handlers.
            cpg.EdelSetRightPositionOnPaper();

            return cpg;
        }
    }
}
