/*
 * Inserts a page at CurPg through CInsertPage_Base while row 0 stays tied to page positions. When
 * row 0 of CurPg matches ContinuousPageRgx, KeepLeftPage runs before the insert and SetLeftPage
 * after it.
 */
using System.Text.RegularExpressions;


using RalveTor;

namespace CWinktnEditdll
{
    class CInsertPageFromAutoPage : CInsertPage_Base
    {
        #region 一枚挿入_FromAutoPage
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.InsertPageFromAutoPage) return false;
            return true;
        }
        internal override bool InsertPage(CBook cfml, CCalvifenPram cprm)
        {
            string line = cfml.GetLineString(cprm.CurPg, 0);
            Match m;
            bool IsMatch;
            if (IsMatch = (m = ContinuousPageRgx.Match(line)).Success)
                KeepLeftPage(cfml, cprm.CurPg);

            base.InsertPage(cfml, cprm);

            // オートページの右欄が変わることが多い
            for (int pt = cprm.CurPg; pt < cfml.MaxPage(); pt++)
            {
                // Each position from CurPg on takes the row 0 now one page later, and the last
                // page is reset to LastPageLine.
                cfml.SetLineString(pt, 0, cfml.GetLineString(pt + 1, 0));
            }

            // 最終頁の右欄を初期化
            cfml.SetLineString(cfml.MaxPage(), 0, LastPageLine);

            if (IsMatch) SetLeftPage(cfml);

            return true;
        }
        #endregion
    }
}
