using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;


using RalveTor;

namespace CWinktnEditdll
{
    abstract class CInsertPage_Base
    {
        protected CCheckStopping Stops = new CCheckStopping();
        protected Regex ContinuousPageRgx = new Regex("(=#[A-J]{1,3}(;L){0,1}=" +
                                                    "|7#[A-J]{1,3}(;L){0,1}7)");

        protected string LastPageLine;

        internal abstract bool IsMyName(CCalvifenEditAction act);

        #region 一枚挿入
        internal virtual bool InsertPage(CBook cbk,CCalvifenPram cprm)
        {
            cbk.AddPage();
            int ctgt = cbk.MaxPage();
            LastPageLine = cbk.GetLineString(ctgt, 0);

            // For example, CurPg 2 with 4 pages: AddPage makes 5 pages, then page 4 goes to 5, 3
            // to 4 and 2 to 3. The loop ends with ctgt equal to CurPg, which is then cleared.
            for (; ctgt > cprm.CurPg; ctgt--)
            {
                CPage pg = cbk.ClonePage(ctgt - 1);
                cbk.CopyPage(ctgt, pg);
            }

            cbk.NthPage(ctgt).ClearPage();

            return true;
        }

        protected bool DeleteL(CBook cbk, int pg)
        {
            int lnn;
            if ((lnn = ContinuousPageLength(cbk, pg)) == 0)
                return false;
            string line = cbk.GetLineString(pg, 0, 0, lnn);
            if (string.IsNullOrWhiteSpace(line)) return false;

            int ix;
            if ((ix = line.LastIndexOf(";L")) < 0)
                return false;
            // Removing ";L" and then inserting two spaces after the delimiter keeps the length the
            // same: "=#A;L=" becomes "=#A=  ".
            line = line.Remove(ix, 2);
            line = line.Insert(ix + 1, "  ");
            cbk.SetLineString(pg, 0, line, 0, lnn);
            return true;
        }

        protected bool InsertL(CBook cbk, int pg)
        {
            int lnn;
            if ((lnn = ContinuousPageLength(cbk, pg)) == 0)
                return false;
            // One extra character is read so that the delimiter followed by a space can be found.
            // The write-back covers two more characters to allow for the added ";L".
            string line = cbk.GetLineString(pg, 0, 0, lnn+1);
            if (string.IsNullOrWhiteSpace(line)) return false;

            int ix;
            if ((ix = line.LastIndexOf(";L")) >= 0)
                return false;
            // For example, with a block "=#A=" of length 4, the read gives "=#A= ". The pattern "=
            // " is found at index 3, giving "=#A;L= ".
            if ((ix = line.LastIndexOf("= ")) < 0)
                if ((ix = line.LastIndexOf("7 ")) < 0)
                    return false;
            line = line.Insert(ix, ";L");
            cbk.SetLineString(pg, 0, line, 0, lnn+2);
            return true;
        }

        protected bool IsPageL(CBook cbk, int pg)
        {
            string line = cbk.GetLineString(pg, 0);
            if (string.IsNullOrWhiteSpace(line)) return false;

            // A page counts as marked only when the marker is directly followed by a delimiter and
            // a space.
            if (line.Contains(";L= "))
                return true;
            if (line.Contains(";L7 "))
                return true;

            return false;
        }

        protected int ContinuousPageLength(CBook cbk, int pg)
        {
            string line;
            if (string.IsNullOrWhiteSpace(line = cbk.GetLineString(pg, 0)))
                return 0;

            Match m;
            if (!(m = ContinuousPageRgx.Match(line)).Success)
                return 0;
            // Returns the end position of the match, which is the prefix length the helpers work
            // within. It returns 0 when there is no block.
            return m.Index + m.Value.Length;
        }

        List<int> LeftPage = new List<int>();
        protected bool KeepLeftPage(CBook cfml, int pg)
        {
            LeftPage.Clear();

            int pt = pg - 1;
            // pt starts at pg and runs through MaxPage inclusive.
            while((++pt <= cfml.MaxPage()))
            {
                if (IsPageL(cfml, pt))
                {
                    LeftPage.Add(pt);
                    DeleteL(cfml, pt);
                }
            }

            return LeftPage.Count() > 0;
        }

        protected bool SetLeftPage(CBook cfml)
        {
            foreach(int ppg in LeftPage)
            {
                // Adds one because the insert has pushed each recorded page one slot later.
                InsertL(cfml, ppg + 1);
            }
            return LeftPage.Count() > 0;
        }
        #endregion
    }
}
