using System.Text.RegularExpressions;


using RalveTor;

namespace CWinktnEditdll
{
    class CInsertPageFullPage : CInsertPage_Base
    {
        #region 一枚挿入_FullPage
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.InsertPage) return false;
            return true;
        }
        internal override bool InsertPage(CBook cfml, CCalvifenPram cprm)
        {
            string line = cfml.GetLineString(cprm.CurPg, 0);
            Match m;
            if ((m = ContinuousPageRgx.Match(line)).Success)
                 KeepLeftPage(cfml, cprm.CurPg);

            base.InsertPage(cfml, cprm);

            // m is assigned even when there is no match, so Success is still valid after the base
            // insert.
            if (m.Success)
            {
                // 続けるのフラグを先メモリの頭に付ける
                for (int pt = cprm.CurPg; pt < cfml.MaxPage(); pt++)
                {
                    int lngh = ContinuousPageLength(cfml, pt);
                    string str = cfml.GetLineString(pt, 0, 0, lngh);
                    int lnghn1 = ContinuousPageLength(cfml, pt + 1);
                    str = cfml.GetLineString(pt + 1, 0, 0, lnghn1);
                    cfml.SetLineString(pt, 0, str, 0, lnghn1);

                }

                int pg = cfml.MaxPage();
                int length = ContinuousPageLength(cfml, pg);
                line = cfml.SetLineString(pg, 0, new string(' ', cfml.Cell));
                cfml.SetAutoPage(pg);
                cfml.SetLineString(pg, 0, line, length);

                SetLeftPage(cfml);
            }
            return true;
        }
        #endregion
    }
}
