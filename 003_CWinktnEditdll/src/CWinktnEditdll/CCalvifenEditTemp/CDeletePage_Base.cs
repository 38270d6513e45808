using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;


using RalveTor;

namespace CWinktnEditdll
{
    abstract class CDeletePage_Base
    {
        /// <summary>
        /// Matches a block delimited by "=" or "7": a "#", one to three letters A–J, and an
        /// optional ";L".
        /// </summary>
        protected Regex ContinuousPageRgx = new Regex("(=#[A-J]{1,3}(;L){0,1}=" +
                                                    "|7#[A-J]{1,3}(;L){0,1}7)");
        protected CCheckStopping Stops = new CCheckStopping();

        internal abstract bool IsMyName(CCalvifenEditAction act);

        #region 一枚挿入
        internal virtual bool DeletePage(CBook cfml, CCalvifenPram cprm)
        {
            // A one-page book has its only page cleared rather than removed, so the page count
            // never drops to zero here.
            if (cfml.MaxPage() == 1)
            {
                cfml.NthPage(1).ClearPage();
                return true;
            }
            // For example, CurPg 2 of 4: page 3 is copied into 2, page 4 into 3, and then
            // MinusPage drops page 4.
            for (int ctgt = cprm.CurPg; ctgt < cfml.MaxPage(); ctgt++)
            {
                CPage pg = cfml.ClonePage(ctgt + 1);
                cfml.CopyPage(ctgt, pg);
            }

            cfml.MinusPage();
            return true;
        }

        protected bool DeleteL(CBook cbk, int pg, int rng)
        {
            string line = cbk.GetLineString(pg, 0, 0, rng);
            if (string.IsNullOrWhiteSpace(line)) return false;

            int ix;
            if ((ix = line.LastIndexOf(";L")) < 0)
                return false;

            // Appending two spaces keeps the prefix the same length after the two marker
            // characters are removed.
            line = line.Remove(ix, 2) + "  ";
                cbk.SetLineString(pg, 0, line, 0, rng);
            return true;
        }

        protected bool InsertL(CBook cbk, int pg, int rng)
        {
            string line = cbk.GetLineString(pg, 0, 0, rng);
            if (string.IsNullOrWhiteSpace(line)) return false;

            int ix;
            if ((ix = line.LastIndexOf(";L")) >= 0)
                return false;
            // Because every later character is a space, the last non-space character is found at
            // its own position. So ";L" goes just before it: "=#AB=  " becomes "=#AB;L=  ".
            line = line.Insert(line.LastIndexOf(line.Last((c) => c != ' ')), ";L");

            cbk.SetLineString(pg, 0, line, 0, rng);
            return true;
        }
        #endregion
    }
}
