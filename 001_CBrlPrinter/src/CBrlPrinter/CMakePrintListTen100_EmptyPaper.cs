/*
 * Claims any page wider than 32 cells, in either print style, and prints none of its content: the
 * list is four lines of 32 spaces at Width 30, or empty for a null page.
 */
using System;
using System.Collections.Generic;

namespace CBrlPrinter
{
    public class CMakePrintListTen100_EmptyPaper : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, RalveTor.CPage cpg)
        {
            if (cpg == null) { return false; }
            if (cpg.Cell > 32) { return true; }
            return false;
        }
        public override List<PrintLine> GetBrlLinesListForPrint(RalveTor.CPage cpg1, RalveTor.CPage cpg2, int cr_step = 21)
        {
            List<PrintLine> plst = new List<PrintLine>();
            if (cpg1 == null) { return plst; }

            var cnt = 4;
            for (int i = 0; i < cnt; i++)
            { plst.Add(new PrintLine { Line = new String(' ', 32), Width = 30 }); }
            return plst;
        }
    }
}
