
/*
 * Deletes the page at CurPg through the base class, then rewrites row 0 of each page from CurPg to
 * the last page. It starts with the deleted page's saved row 0 and hands each SetLineString return
 * value on to the next page.
 */
using RalveTor;

namespace CWinktnEditdll
{
    class CDeletePageFromAutoPage : CDeletePage_Base
    {
        #region 一枚挿入_FullPage
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeletePageFromAutoPage) return false;
            return true;
        }
        internal override bool DeletePage(CBook cfml, CCalvifenPram cprm)
        {
            string line = cfml.GetLineString(cprm.CurPg, 0);

            base.DeletePage(cfml, cprm);

            for (int pt = cprm.CurPg; pt <= cfml.MaxPage(); pt++)
            {
                line = cfml.SetLineString(pt, 0, line);
            }

            return true;
        }
        #endregion
    }
}
