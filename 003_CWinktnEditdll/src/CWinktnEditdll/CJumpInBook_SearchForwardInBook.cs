/*
 * Finds the next occurrence of a word in the book. It starts one cell after the cursor, wrapping
 * to LM of the next line, and then to the AutoPage line of the next page. It counts matches first,
 * then moves the cursor to the match and returns that page.
 */
using RalveTor ;

namespace CWinktnEditdll
{
	internal class CJumpInBook_SearchForwardInBook : CJumpInBook_Base
	{
		internal override bool IsMyName( CCalvifenEditAction act )
		{
			if ( act != CCalvifenEditAction.SearchWordForwardInBook )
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
			if ( ++cpw.CurCl >= cpw.RM )
			{
				if ( ++cpw.CurLn >= cpg.MaxLine() )
				{
					// Returns unchanged past the last page, so the search never wraps to the start
					// of the book.
					if ( ++cpw.CurPg > cbk.MaxPage() )
						return cpg ;
					
					cpw.CurLn = cpw.AutoPage ;
				}
				cpw.CurCl = cpw.LM ;
			}
			if ( ( cpr.IResult = CalvifenSearchWord.SearchWord( CCalvifenEditAction.SearchWordForwardInBookHowMany , cbk , cpw , swd ) ) <= 0 )
				return cpg ;

			// Stores the match count times 100, plus 1; for example, 2 matches give 201.
			cpr.IResult = cpr.IResult * 100 + 1 ;
			var rs = CalvifenSearchWord.SearchWord( CCalvifenEditAction.SearchWordForwardInBook , cbk , cpw , swd ) ;
			if ( rs > 0 )
			{
				cpr.CurPg = rs / ( 100 * 100 ) ;
				cpr.CurLn = rs % ( 100 * 100 ) / 100 ;
				cpr.CurCl = rs % ( 100 ) ;
			}
			cpg = cbk.ClonePage( cpr.CurPg ) ;
			return cpr.SetFromPage( cpg , 0 ) ;
		}
	}
}
