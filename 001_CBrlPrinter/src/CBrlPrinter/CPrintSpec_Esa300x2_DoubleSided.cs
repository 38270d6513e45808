/*
 * Accepts every double-sided request whatever the page, reports no page code, and builds rows with
 * the base double-sided builder, passing both pages, a fixed 1 and cr_step.
 */
using System.Collections.Generic;
using RalveTor;

namespace CBrlPrinter {
	public class CMakePrintListEsa300x2_DoubleSided : CMakePrintList_Base {
		public override bool IsMyName( Style_Print stp , CPage cpg ) {
			if ( stp != Style_Print.Style_DoubleSided ) {
				return false;
			}
			return true;
		}

		public override BrlPrinterCode PageCode( CPage cpg ) {
			return BrlPrinterCode.None;
		}

		public override List<PrintLine> GetBrlLinesListForPrint( CPage cpg1 , CPage cpg2 , int cr_step = 21 ) {
			return GetBrlLines_ForDoubleSided( cpg1 , cpg2 , 1 , cr_step );
		}
	}
}
