/*
 * Two actions that reset the Edel position on paper to zero, one for X and one for Y. Each does
 * nothing when cpg.Edel(null) returns false. Neither reads cpr or cxn.
 */
using RalveTor;

namespace CWinktnEditdll
{
    internal class CEditInPageOnly_EdelMoveToLeft : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return (act == CCalvifenEditAction.EdelMoveToLeft);
        }
        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            if (!cpg.Edel(null)) { return cpg; }
            cpg.EdelSetXPositionOnPaper(0);
            return cpg;
        }
    }
    /// <summary>
    /// Same as the class above, but resets the Y position.
    /// </summary>
    internal class CEditInPageOnly_EdelMoveToTop : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return (act == CCalvifenEditAction.EdelMoveToTop);
        }
        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            if (!cpg.Edel(null)) { return cpg; }
            cpg.EdelSetYPositionOnPaper(0);
            return cpg;
        }
    }
}
