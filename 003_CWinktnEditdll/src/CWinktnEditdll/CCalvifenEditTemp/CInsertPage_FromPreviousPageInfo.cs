
/*
 * Inserts a page at CurPg, choosing the mode from the previous page. On page 1, or when
 * CheckPageLine accepts the row-0 strings of pages CurPg - 1 and CurPg, CInsertPageOnAutoMode does
 * the work.
 */
using RalveTor;

namespace CWinktnEditdll
{
    class CInsertPageFromPreviousPageInfo : CInsertPage_Base
    {
        #region 一枚挿入_FromPrevPage
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.InsertPageFromPreviousPageInfo) return false;
            return true;
        }
        internal override bool InsertPage(CBook cfml, CCalvifenPram cprm)
        {
            if (cprm.CurPg == 1)
            {
                var aut = new CInsertPageOnAutoMode();
                return aut.InsertPage(cfml, cprm);
            }
            if (Stops.CheckPageLine(cfml.GetLineString(cprm.CurPg - 1, 0), cfml.GetLineString(cprm.CurPg, 0)))
            {
                var aut = new CInsertPageOnAutoMode();
                return aut.InsertPage(cfml, cprm);
            }


            // Otherwise a full page is inserted, its row 0 is blanked to Cell spaces, and
            // SetAutoPage marks it.
            CInsertPageFullPage full = new CInsertPageFullPage();
            full.InsertPage(cfml, cprm);

            cfml.SetLineString(cprm.CurPg, 0, new string(' ', cfml.Cell));

            // オートページを先本ページに変更する
            cfml.SetAutoPage(cprm.CurPg);

            return true;
        }
        #endregion
    }
}
