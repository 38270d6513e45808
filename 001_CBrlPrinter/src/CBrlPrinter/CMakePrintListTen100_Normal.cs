/*
 * Builds the one-sided list for pages of type Normal and always reports SingleSided22 as the page
 * code. Pages of at most 20 lines use step 42, go through NormalReverse when reversed, and lose
 * their last space line. Longer pages use step 33 and the local Reverse.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CBrlPrinter
{
    public class CMakePrintListTen100_Normal : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, RalveTor.CPage cpg)
        {
            if(stp != Style_Print.Style_OneSide)
            { return false; }
            if(GetTypeOfPrint(cpg).Item1 != Type_Print.Normal)
            { return false; }
            return true;
        }
        public override BrlPrinterCode PageCode(RalveTor.CPage cpg)
        {
            return BrlPrinterCode.SingleSided22;
        }

        public override List<PrintLine> GetBrlLinesListForPrint(RalveTor.CPage cpg1, RalveTor.CPage cpg2, int cr_step = 21)
        {
            var plst = base.GetBrlLinesListForPrint(cpg1, cpg2, cpg1.MaxLine() <= 20 ? 42 : cpg1.Edel() ? 33 : 33);
            return cpg1.MaxLine() <= 20
                ? RemoveLastSpaceLine(cpg1.PageReverse ? NormalReverse(plst) : plst)
                : (cpg1.PageReverse ? Reverse(plst) : plst);
        }

        /// <summary>
        /// Starts with a Width-12 blank as long as the first line, then inserts every line at index
        /// 1. The others come out in reverse order, and the first line ends up last at Width 21.
        /// </summary>
        private List<PrintLine> Reverse(List<PrintLine> pls)
        {
            List<PrintLine> ls = new List<PrintLine>();
            var f = pls.FirstOrDefault();
            ls.Add(new PrintLine { Line = new String(' ', f.Line.Length), Width = 12 });
            if (string.IsNullOrWhiteSpace(f.Line))
            {
                // A blank first line is reused with its Width set to 21, which also changes that
                // object in the caller's list.
                f.Width = 21;
                ls.Insert(1, f);
            }
            else
            {
                // Here and in the loop, each non-blank line is passed through chnbrl.RotatePie and
                // mirrored character by character, together with its ULine or a blank of equal
                // length. Blank lines are reused unchanged.
                var ln = new String(chnbrl.RotatePie(f.Line.ToList()).ToArray());
                var ul = string.IsNullOrEmpty(f.ULine) ? new String(' ', ln.Length) : f.ULine;
                ul = new String(chnbrl.RotatePie(ul.ToList()).ToArray());
                ls.Insert(1, new PrintLine { Line = new string(ln.Reverse().ToArray()), ULine = new string(ul.Reverse().ToArray()), Width = 21 });
            }
            foreach (var l in pls.Skip(1))
            {
                if (string.IsNullOrWhiteSpace(l.Line))
                { ls.Insert(1, l); continue; }

                var ln = new String(chnbrl.RotatePie(l.Line.ToList()).ToArray());
                var ul = string.IsNullOrEmpty(l.ULine) ? new String(' ', ln.Length) : l.ULine;
                ul = new String(chnbrl.RotatePie(ul.ToList()).ToArray());
                ls.Insert(1, new PrintLine { Line = new string(ln.Reverse().ToArray()), ULine = new string(ul.Reverse().ToArray()), Width = l.Width });
            }
            return ls;
        }
    }
}
