/*
 * Finds the previous occurrence of a word on the current page only. It steps one cell back and
 * wraps to the end of the previous line, but never into another page. It first counts matches,
 * then moves the cursor to the nearest one.
 */
using RalveTor ;

namespace CWinktnEditdll
{
	internal class CJumpInBook_SearchBackwardInPage : CJumpInBook_Base
	{
		internal override bool IsMyName( CCalvifenEditAction act )
		{
			if ( act != CCalvifenEditAction.SearchWordBackwardInPage )
				return false ;

			return true ;
		}
		internal override CPage JumpInBook( CBook cbk , CPage cpg , CCalvifenPram cpr , int jn = 0 )
		{
			return cpg ;
		}
		internal override CPage SearchWord( CBook cbk , CPage cpg , CCalvifenPram cpr , string swd )
		{
			if ( string.IsNullOrWhiteSpace( swd ) )
				return cpg ;

			cbk.CopyPage( cpr.CurPg , cpg ) ;
			var cpw = cpr.Clone() ;
			if ( --cpw.CurCl < cpw.LM )
			{
				if ( --cpw.CurLn < cpw.AutoPage )
					return cpg ;

				cpw.CurCl = cpw.RM - 1 ;
			}
			if ( ( cpr.IResult = CalvifenSearchWord.SearchWord( CCalvifenEditAction.SearchWordBackwardInPageHowMany , cbk , cpw , swd ) ) <= 0 )
				return cpg ;

			// Stores the match count times 100, plus 1, as in the book-wide searches.
			cpr.IResult = cpr.IResult * 100 + 1 ;
			var rs = CalvifenSearchWord.SearchWord( CCalvifenEditAction.SearchWordBackwardInPage , cbk , cpw , swd ) ;
			if ( rs > 0 )
			{
				// The position is decoded as page * 10000 + line * 100 + cell.
				cpr.CurPg = rs / (100*100) ;
				cpr.CurLn = rs % (100*100) / 100 ;
				cpr.CurCl = rs % 100 ;
			}
			cpg = cbk.ClonePage( cpr.CurPg ) ;
			return cpr.SetFromPage( cpg , 0 ) ;
		}
	}
}
