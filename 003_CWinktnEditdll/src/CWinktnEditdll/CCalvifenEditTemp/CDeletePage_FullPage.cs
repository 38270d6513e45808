using System;
using System.Linq;
using System.Text.RegularExpressions;


using RalveTor;

namespace CWinktnEditdll
{
    class CDeletePageFullPage : CDeletePage_Base
    {
        #region 一枚挿入_FullPage
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeletePage) return false;
            return true;
        }
        internal override bool DeletePage(CBook cbk, CCalvifenPram cprm)
        {
            string line = cbk.GetLineString(cprm.CurPg, 0);
            int ix = 0;
            Match m;

            // The line and prefix length are captured before deletion, because the shift
            // overwrites the current page.
            if ((m = ContinuousPageRgx.Match(line)).Success)
                ix = m.Index + 10;

            base.DeletePage(cbk, cprm);

            if (ix > 0)
            {
                for (int pt = cprm.CurPg; pt <= cbk.MaxPage(); pt++)
                {
                    // The string returned by SetLineString becomes the line that decides whether
                    // this page gets ";L" added or removed.
                    line = cbk.SetLineString(pt, 0, line, 0, ix);
                    if (line.Contains(";L"))
                        InsertL(cbk, pt, ix);
                    else
                        DeleteL(cbk, pt, ix);
                }
            }
            return true;
        }
        #endregion
    }
}
