/*
 * Counts the matches of a word before the cursor, searching the whole book backward. The start is
 * one cell back from the cursor, wrapping over lines and pages. The count goes to NResult, and the
 * page is returned unchanged.
 */
using RalveTor ;

namespace CWinktnEditdll
{
	internal class CJumpInBook_SearchBackwardInBookHowMany : CJumpInBook_Base
	{
		internal override bool IsMyName( CCalvifenEditAction act )
		{
			if ( act != CCalvifenEditAction.SearchWordBackwardInBookHowMany )
				return false ;

			return true ;
		}
		internal override CPage JumpInBook( CBook cbk , CPage cpg , CCalvifenPram cpr , int jn = 0 )
		{
			return cpg ;
		}
		internal override CPage SearchWord( CBook cbk , CPage cpg , CCalvifenPram cpr , string swd )
		{
			// Reset first, so an empty word or a start before page 1 leaves 0.
			cpr.NResult = 0 ;
			if ( string.IsNullOrWhiteSpace( swd ) )
				return cpg ;

			cbk.CopyPage( cpr.CurPg , cpg ) ;
			var cpw = cpr.Clone() ;
			if ( --cpw.CurCl < cpw.LM )
			{
				if ( --cpw.CurLn < cpw.AutoPage )
				{
					if ( --cpw.CurPg < 1 )
						return cpg ;

					cpw.CurLn = cbk.PageLine( cpw.CurPg ) - 1 ;
				}
				cpw.CurCl = cpw.RM - 1 ;
			}
			var rs = CalvifenSearchWord.SearchWord( CCalvifenEditAction.SearchWordBackwardInBookHowMany , cbk , cpw , swd ) ;
			if ( rs > 0 )
				cpr.NResult = rs * 1000 + cpw.NResult ;

			return cpg ;
		}
	}
}
