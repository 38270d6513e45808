/*
 * Builds the one-sided print list for pages of type PlusFrameClosed: each page line at Width 3
 * followed by a 32-space line at Width 18, then the closing frame line from LineOfFrameClosed
 * sized to the page's Cell count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CBrlPrinter
{
    public class CMakePrintListEsa300c_PlusFrameClosed : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, RalveTor.CPage cpg)
        {
            if (stp != Style_Print.Style_OneSide)
            { return false; }
            if (GetTypeOfPrint(cpg).Item1 != Type_Print.PlusFrameClosed)
            { return false; }

            return true;
        }

        public override List<PrintLine> GetBrlLinesListForPrint(RalveTor.CPage cpg1, RalveTor.CPage cpg2, int cr_step = 21)
        {
            List<PrintLine> plst = new List<PrintLine>();
            if (cpg1 == null) { return plst; }

            String space8 = new String(' ', 32);

            var mxln = cpg1.MaxLine();
            for (int i = 0; i < mxln; i++)
            {
                plst.Add(new PrintLine { Line = GetBrlLineFromPage(cpg1, i), Width = 3 });
                plst.Add(new PrintLine { Line = space8, Width = 18 });
            }

            plst.Add(new PrintLine { Line = LineOfFrameClosed(cpg1.Cell), Width = 3 });
            return (cpg1.PageReverse ? Reverse(plst) : plst);
        }

        /// <summary>
        /// Inserting at the front reverses the order, so each Width-18 spacer now comes before its
        /// page line. Non-blank lines are passed through chnbrl.RotatePie, then have their
        /// characters reversed, keeping their width.
        /// </summary>
        private List<PrintLine> Reverse(List<PrintLine> pls)
        {
            List<PrintLine> ls = new List<PrintLine>();

            foreach (var l in pls)
            {
                if (string.IsNullOrWhiteSpace(l.Line))
                { ls.Insert(0, l); continue; }
                var ln = chnbrl.RotatePie(l.Line.ToList());
                ls.Insert(0, new PrintLine { Line = new string(ln.ToArray().Reverse().ToArray()), Width = l.Width });
            }
            return ls;
        }
    }
}
