/*
 * Accepts any page in double-sided style and builds lines for both pages through
 * GetBrlLines_ForDoubleSided with a last argument of 0, where the Esa919 variant passes 1.
 */
using System.Collections.Generic;

namespace CBrlPrinter
{
    public class CMakePrintListTen100_DoubleSided : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, RalveTor.CPage cpg)
        {
            if (stp != Style_Print.Style_DoubleSided)
            {
                return false;
            }
            return true;
        }
        public override List<PrintLine> GetBrlLinesListForPrint(RalveTor.CPage cpg1, RalveTor.CPage cpg2, int cr_step = 21)
        {
            return GetBrlLines_ForDoubleSided(cpg1, cpg2, 0);
        }
    }
}
