using System;
using System.Linq;
using System.Text.RegularExpressions;


using RalveTor;

namespace CWinktnEditdll
{
    class CDeletePageOnAutoMode : CDeletePage_Base
    {
        #region 一枚挿入_OnAutoMode
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeletePageOnAutoMode) return false;
            return true;
        }
        internal override bool DeletePage(CBook cfml, CCalvifenPram cprm)
        {
            Match m;
            int ix = 0;

            // 対象ページがメモリの最終ページならば、普通に一ページ削除する
            if (cprm.CurPg == cfml.MaxPage()) return base.DeletePage(cfml, cprm);

            // 継続があったら長さを調べておく
            if ((m = ContinuousPageRgx.Match(cfml.GetLineString(cprm.CurPg, 0))).Success)
                ix = m.Index + 10;

            int pt;
            // 右欄が変わるところを捜す
            for (pt = cprm.CurPg; pt < cfml.MaxPage(); pt++)
            {
                // The loop stops at the first failing pair, or at MaxPage. Either way, pt is the
                // last page of the run.
                if (!Stops.CheckPageLine(cfml.GetLineString(pt, 0), cfml.GetLineString(pt + 1, 0)))
                    break;
            }

            string str = cfml.GetLineString(cprm.CurPg, 0);
            // 切り替わるところがあったら、この現ページから切り替わったところまでをスクロールする
            int ptx = cprm.CurPg;
            if (pt > cprm.CurPg)
            {
                for (; ptx < pt; ptx++)
                {
                    CPage pgt = cfml.ClonePage(ptx + 1);
                    cfml.CopyPage(ptx, pgt);
                    str = cfml.SetLineString(ptx, 0, str);

                    // 続くがあったら;Lを付け替える
                    if (ix > 0)
                    {
                        if (str.Substring(0, ix).Contains(";L"))
                            InsertL(cfml, ptx, ix);
                        else
                            DeleteL(cfml, ptx, ix);
                    }
                }
            }
            // ;Lを付け替えた今の文字列
            if (ix > 0)
                str = cfml.GetLineString(ptx, 0, 0, ix);

            // CurPg is left at pt after the method returns, so the caller sees the page where the
            // deletion happened.
            cprm.CurPg = pt;
            // 現ページを削除する
            base.DeletePage(cfml, cprm);

            // 削除位置まで切りかわったページより後ろにスクロールさせる
            if (ix > 0)
            {
                // Here ptx equals pt, so the prefix carried in str is applied from the deleted
                // slot through the new last page.
                for (; ptx <= cfml.MaxPage(); ptx++)
                {
                    str = cfml.SetLineString(ptx, 0, str, 0, ix);
                    if (str.Contains(";L"))
                        InsertL(cfml, ptx, ix);
                    else
                        DeleteL(cfml, ptx, ix);
                }
            }

            return true;
        }
        #endregion
    }
}
