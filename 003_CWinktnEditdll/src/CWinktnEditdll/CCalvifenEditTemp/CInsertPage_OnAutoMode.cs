using System.Text.RegularExpressions;


using RalveTor;

namespace CWinktnEditdll
{
    class CInsertPageOnAutoMode : CInsertPage_Base
    {
        #region 一枚挿入_OnAutoMode
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.InsertPageOnAutoMode) return false;
            return true;
        }
        internal override bool InsertPage(CBook cfml, CCalvifenPram cprm)
        {
            if (cprm.CurPg == cfml.MaxPage())
            {
                CInsertPageFromAutoPage aut = new CInsertPageFromAutoPage();
                // This uses a fresh instance, so this instance's LeftPage is not involved on this
                // path.
                return aut.InsertPage(cfml, cprm);
            }

            Match m = ContinuousPageRgx.Match(cfml.GetLineString(cprm.CurPg, 0));
            if (m.Success) KeepLeftPage(cfml, cprm.CurPg);

            int pt;
            // 次ページの右欄が変わるところを捜す
            for (pt = cprm.CurPg; pt < cfml.MaxPage(); pt++)
            {
                if (!Stops.CheckPageLine(cfml.GetLineString(pt, 0), cfml.GetLineString(pt + 1, 0)))
                    break;
            }

            // 右欄が変わるところが見つからなかった
            if (pt == cfml.MaxPage())
            {
                CInsertPageFromAutoPage aut = new CInsertPageFromAutoPage();
                return aut.InsertPage(cfml, cprm);
            }

            // 現行ページを保存しておく。
            int curpg = cprm.CurPg;

            // 右欄が切りかわるページを先にスクロールする
            cprm.CurPg = pt + 1;
            // CurPg is temporarily pt + 1 so that the blank page lands right after the run; it is
            // restored at the end.
            base.InsertPage(cfml, cprm);

            // オートページを先本ページに変更する
            cfml.SetAutoPage(pt + 1);

            // もとのページと続ける
            if (m.Success)
            {
                // 続けるのフラグを先メモリの頭に付ける
                for (int pt1 = pt + 1; pt1 < cfml.MaxPage(); pt1++)
                {
                    int lngh = ContinuousPageLength(cfml, pt1);
                    string str = cfml.GetLineString(pt1, 0, 0, lngh);
                    int lnghn1 = ContinuousPageLength(cfml, pt1 + 1);
                    str = cfml.GetLineString(pt1 + 1, 0, 0, lnghn1);
                    cfml.SetLineString(pt1, 0, str, 0, lnghn1);
                }

                int pg = cfml.MaxPage();
                int length = ContinuousPageLength(cfml, pg);
                cfml.SetLineString(pg, 0, LastPageLine, 0, length);
            }


            // 右欄が切りかわるページから現行ページまでをスクロールする
            for (; pt >= curpg; pt--)
            {
                string pgN0 = cfml.GetLineString(pt + 1, 0);

                // 現行ページをコピー
                cfml.CopyPage(pt + 1, cfml.ClonePage(pt));

                cfml.SetLineString(pt + 1, 0, pgN0);
            }

            // もとのページと続ける
            if (m.Success) SetLeftPage(cfml);

            // 行選択を解除する
            cfml.NthPage(curpg).ClearPage(1);

            // CurPg is put back to the page the user was on, undoing the temporary change made for
            // the base insert.
            cprm.CurPg = curpg;
            return true;
        }
        #endregion
    }
}
