/*
 * Accepts any page in one-sided style. Pages of at most 20 lines go through
 * GetBrlLines_ForDoubleSided with no second page, and longer ones through the base builder.
 * Reversed pages are then passed to NormalReverse.
 */
using System.Collections.Generic;

namespace CBrlPrinter
{
    public class CMakePrintListEsa919_SingleSided : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, RalveTor.CPage cpg)
        {
            if (stp != Style_Print.Style_OneSide)
            { return false; }

            return true;
        }
        public override List<PrintLine> GetBrlLinesListForPrint(RalveTor.CPage cpg1, RalveTor.CPage cpg2, int cr_step = 21)
        {
            var plst = cpg1.MaxLine() <= 20 ? GetBrlLines_ForDoubleSided(cpg1, null) : base.GetBrlLinesListForPrint(cpg1, cpg2);
            return cpg1.PageReverse ? NormalReverse(plst) : plst;
            
        }
    }
}
