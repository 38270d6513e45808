/*
 * Accepts any one-sided request, reports no page code, and runs the base builder's rows through
 * NormalReverse for reversed pages.
 */
using System.Collections.Generic;
using RalveTor;

namespace CBrlPrinter {
	public class CMakePrintListEsa300x2_Normal : CMakePrintList_Base {
		public override bool IsMyName( Style_Print stp , CPage cpg ) {
			if ( stp == Style_Print.Style_OneSide ) {
				return true;
			} else {
				return false;
			}
		}

		public override BrlPrinterCode PageCode( CPage cpg ) {
			return BrlPrinterCode.None;
		}

		public override List<PrintLine> GetBrlLinesListForPrint( CPage cpg1 , CPage cpg2 , int cr_step = 21 ) {
			// The cr_step argument is replaced: pages with Line below 20 use 42 and others use 33,
			// so an 18-line page gets 42.
			var res = base.GetBrlLinesListForPrint( cpg1 , cpg2 , cpg1.Line < 20 ? 42 : 33 );
			if ( !cpg1.PageReverse ) {
				return res;
			}
			return NormalReverse( res );
		}
	}
}
