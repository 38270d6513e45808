/*
 * Keeps a rectangular clipboard selection in a book as a top corner and a last corner, each a
 * page, line and cell, and runs copy, cut, paste and range edits on it. SetPosition builds the
 * range in two calls: the first anchors both corners at the cursor, the second moves the last
 * corner and Arrange puts the corners in order. StartAction is 1 only while a range exists, and
 * every public action checks it first. Copy reads cell slices into ClipStrings and joins them,
 * paste splits text back into lines, and edits walk lines bottom to top. Work that spans pages
 * first saves the edited page into the book with CopyPage.
 */
using System ;
using System.Collections.Generic ;
using System.Linq ;
using RalveTor ;

namespace CWinktnEditdll
{
	public class CClipboardCalvifen
	{
		/// <summary>
		/// When true, the range uses the cursor's cells; when false, it spans the whole width from
		/// cpr.LM to cpr.RM - 1.
		/// </summary>
		public	// Switch On/Off
		bool		ClipAction		{	get ; set ; } = true ;
		/// <summary>
		/// Set from cpr.Line when the range is anchored. IsIn uses it as the exclusive upper line
		/// bound on every page except the last one.
		/// </summary>
		private	// Line number
		int			PgLine = 22 ;
		// Range of topleft for VPw.
		int 		TopLine_Page = -1 ;
		/// <summary>
		/// -1 in the page fields means no range; StartAction treats any top page below 1 the same
		/// way.
		/// </summary>
		int 		TopLine_Line = -1 ;
		int 		TopLine_Cell = -1 ;
		// Range of last for VPw.
		int 		LastLine_Page= -1 ;
		int 		LastLine_Line= -1 ;
		int 		LastLine_Cell= -1 ;
		// for backup
		Stack<int>	BackRange = new Stack<int>() ;
		/// <summary>
		/// Holds one string per selected line, filled by the SetStringForClipboard methods and
		/// joined by StringForClipboard.
		/// </summary>
		List<string>ClipStrings = new List<string>() ;

		/// <summary>
		/// The argument overrides the property initializer, so ClipAction defaults to false here.
		/// Clear does nothing at this point because the top page is still -1.
		/// </summary>
		public CClipboardCalvifen( bool act = false )
		{
			ClipAction = act ;
			Clear() ;
		}
		public int StartAction
		{
			// Returns 1 only when a range is anchored on page 1 or higher, otherwise 0.
			get { return TopLine_Page < 1 ? 0 : 1 ; }
		}
		public bool Clear()
		{
			// Returns false when no range exists, so the backup stack is left as it was.
			if ( TopLine_Page == -1 )
				return false ;

			BackRange.Clear() ;
			BackRange.Push( TopLine_Page ) ;
			BackRange.Push( TopLine_Line ) ;
			BackRange.Push( TopLine_Cell ) ;
			BackRange.Push( LastLine_Page ) ;
			BackRange.Push( LastLine_Line ) ;
			BackRange.Push( LastLine_Cell ) ;

			// Resetting only the page fields is enough, because StartAction and IsIn test the
			// pages first.
			TopLine_Page = LastLine_Page = -1 ;
			return true ;
		}
		/// <summary>
		/// Tests whether a position lies in the range. The column test is the same on every page
		/// (TopLine_Cell to LastLine_Cell); only the allowed lines change with the page.
		/// </summary>
		public bool IsIn( int pg , int ln , int cl )
		{
			if ( StartAction == 0 )
				return false ;

			if ( pg < TopLine_Page || pg > LastLine_Page )
				return false ;

			if ( TopLine_Page == LastLine_Page )	// One page
			{
				if ( ln < TopLine_Line || ln > LastLine_Line )
					return false ;
				if ( TopLine_Cell > cl || cl > LastLine_Cell )
					return false ;
			}
			else
			{										// Two pages
				// On a multi-page range the last page allows lines from 0 to LastLine_Line, the
				// top page allows TopLine_Line to PgLine - 1, and pages between allow every line.
				if ( pg == LastLine_Page )
				{
					if ( ln < 0 || ln > LastLine_Line )
						return false ;
					if ( TopLine_Cell > cl || cl > LastLine_Cell )
						return false ;
				}
				else if ( pg == TopLine_Page )
				{
					if ( ln < TopLine_Line || ln >= PgLine )
						return false ;
					if ( TopLine_Cell > cl || cl > LastLine_Cell )
						return false ;
				}
				else
				{
					if ( ln < 0 || ln >= PgLine )
						return false ;
					if ( TopLine_Cell > cl || cl > LastLine_Cell )
						return false ;
				}
			}
			return true ;
		}

		/// <summary>
		/// A call with no range anchors both corners at the cursor. A later call with sw == 0 at
		/// the anchor cancels the range. Any other call moves the last corner to the cursor and
		/// reorders the corners.
		/// </summary>
		public void SetPosition( CCalvifenPram cpr , int sw )
		{
			if ( TopLine_Page <= 0 )
			{
				PgLine			= cpr.Line ;
				TopLine_Page	= LastLine_Page	= cpr.CurPg ;
				TopLine_Line	= LastLine_Line	= cpr.CurLn ;
				TopLine_Cell					= ( ( ClipAction == true ) ? cpr.CurCl : cpr.LM ) ;
				LastLine_Cell					= ( ( ClipAction == true ) ? cpr.CurCl : cpr.RM - 1 ) ;
				return ;
			}
			else if ( sw == 0 && TopLine_Page == cpr.CurPg && TopLine_Line == cpr.CurLn &&
					( TopLine_Cell == ( ( ClipAction == true ) ? cpr.CurCl : cpr.LM ) ) )
			{
				TopLine_Page	= -1 ;
				LastLine_Page	= -1 ;
				return ;
			}
			LastLine_Page		= cpr.CurPg ;
			LastLine_Line		= cpr.CurLn ;
			LastLine_Cell		= ( ClipAction == true ) ? cpr.CurCl : cpr.RM - 1 ;

			this.Arrange() ;
		}
		void Arrange()
		{
			int 		w ;
			// Arrange horizontal.
			if ( TopLine_Cell > LastLine_Cell )
			{
				w				= TopLine_Cell ;
				TopLine_Cell	= LastLine_Cell ;
				LastLine_Cell	= w ;
			}
			// Arrange vertical.
			if ( TopLine_Page > LastLine_Page )
			{
				w				= TopLine_Page ;
				TopLine_Page	= LastLine_Page ;
				LastLine_Page	= w ;
				w				= TopLine_Line ;
				TopLine_Line	= LastLine_Line ;
				LastLine_Line	= w ;
			}
			else if ( TopLine_Page == LastLine_Page && TopLine_Line > LastLine_Line )
			{
				w				= TopLine_Line ;
				TopLine_Line	= LastLine_Line ;
				LastLine_Line	= w ;
			}
		}

		bool SetStringForClipboardFromBook( CBook cbk , CCalvifenPram cpr )
		{
			if ( StartAction == 0 )
				return false ;

			ClipStrings.Clear() ;
			for ( int p = TopLine_Page ; p <= LastLine_Page ; p++ )
			{
			string  s = null ;
			// Starts one line before the first line to read because the while loop pre-increments.
			// The top page starts at TopLine_Line; other pages start at cpr.AutoPage.
			int i0 = ( ( p == TopLine_Page ) ? TopLine_Line : cpr.AutoPage ) - 1 ;
			int i1 = ( ( p == LastLine_Page ) ? LastLine_Line : cbk.PageLine( p ) - 1 ) ;
				while ( ++i0 <= i1 )
				{
					// The width is inclusive: cells 3..10 give 8 characters. The first empty line
					// ends that page only, and reading goes on with the next page.
					if ( string.IsNullOrEmpty( s = cbk.GetLineString( p , i0 ,TopLine_Cell , LastLine_Cell - TopLine_Cell + 1 ) ) )
						break ;

					ClipStrings.Add( s ) ;
				}
			}
			if ( ClipStrings.Count() <= 0 )
				return false ;

			return true ;
		}
		bool SetStringForClipboardFromPage( CPage cpg , CCalvifenPram cpr ) 
		{
			if ( StartAction == 0 )
				return false ;

			ClipStrings.Clear() ;
			string s = null ;
			int i = TopLine_Line - 1 ;
			while ( ++i <= LastLine_Line )
			{
				if ( string.IsNullOrEmpty( s = cpg.GetLineString( i , TopLine_Cell , LastLine_Cell - TopLine_Cell + 1 ) ) )
					break ;

				ClipStrings.Add( s ) ;
			}
			if ( ClipStrings.Count() <= 0 )
				return false ;

			return true ;
		}
		bool CutStringForClipboardFromBook( CBook cbk , CCalvifenPram cpr , bool delbw = true )
		{	
			if ( StartAction == 0 )
				return false ;

			// Works on a clone whose LM and RM are narrowed to the selected cells, so the edits
			// touch only the range columns.
			CCalvifenPram cpw	= cpr.Clone() ;
			cpw.LM			= TopLine_Cell ;
			cpw.RM			= LastLine_Cell + 1 ;

			if ( delbw == true )
			{
				cpw.CurPg		= LastLine_Page ;
				var dln			= new CDeleteLine() ;
				// Deletes from the last page and the bottom line upward, so lines not yet visited
				// keep their indexes.
				while ( cpw.CurPg >= TopLine_Page )
				{
					cpw.CurLn		= ( cpw.CurPg == LastLine_Page ) ? LastLine_Line + 1 : cbk.PageBottomLine( cpw.CurPg ) ;
				int z = ( cpw.CurPg == TopLine_Page ) ? TopLine_Line : cpr.AutoPage ;
					while ( --cpw.CurLn >= z )
					{
						dln.DeleteLine( CCalvifenEditAction.DeleteLineToNoteInBook , cbk , cpw.Clone() ) ;
					}
					--cpw.CurPg ;
				}
			}
			else
			{
				cpw.CurPg		= TopLine_Page ;
				while ( cpw.CurPg <= LastLine_Page )
				{
					cpw.CurLn		= ( cpw.CurPg == TopLine_Page ) ? TopLine_Line : cpw.AutoPage ;
					cpw.CurLn--;

				int z = ( cpw.CurPg == LastLine_Page ) ? LastLine_Line : cbk.PageLine( cpw.CurPg ) - 1 ;
				// With delbw false the cells are overwritten with spaces of the range width, and
				// no lines move.
				string s = new string( ' ' , LastLine_Cell - TopLine_Cell + 1 ) ;
					while ( ++cpw.CurLn <= z )
					{
						cbk.SetLineString( cpw.CurPg , cpw.CurLn , s , cpw.LM, cpw.RM - cpw.LM ) ;
					}
					++cpw.CurPg ;
				}
			}
			return true ;
		}
		CPage CutStringForClipboardFromPage( CPage cpg , CCalvifenPram cpr , bool delbw = true )
		{
			if ( StartAction == 0 )
				return cpg ;

			CCalvifenPram cpw	= cpr.Clone() ;
			string s = null ;
			if ( delbw == true )
			{
				cpw.CurLn		= LastLine_Line + 1 ;
				cpw.LM			= TopLine_Cell ;
				cpw.RM			= LastLine_Cell + 1 ;
				var eip	= new CEditInPageOnly() ;
				// Deletes bottom to top, from LastLine_Line down to TopLine_Line, for the same
				// reason as the book version.
				while ( --cpw.CurLn >= TopLine_Line )
					cpg = eip.ActionInPage( CCalvifenEditAction.DeleteLineInPage , cpg , cpw , 0 ) ;
			}
			else
			{
				cpw.CurLn		= TopLine_Line - 1 ;
				cpw.LM			= TopLine_Cell ;
				cpw.RM			= LastLine_Cell + 1 ;
				s				= new string( ' ' , LastLine_Cell - TopLine_Cell + 1 ) ;
				while ( ++cpw.CurLn <= LastLine_Line )
					cpg.SetLineString( cpw.CurLn , s , cpw.LM , cpw.RM - cpw.LM ) ;
			}
			return cpg ;
		}
		public string GetStringForCopyToClipboard( CBook cbk , CPage cpg , CCalvifenPram cpr )
		{
			if ( StartAction == 0 )
				return null ;

			// A range on the current page only is read straight from cpg. Otherwise cpg is first
			// stored into the book, so the book read sees unsaved edits.
			if ( TopLine_Page == cpr.CurPg && LastLine_Page == cpr.CurPg )
				{ if ( SetStringForClipboardFromPage( cpg , cpr ) != true ) return null ; }
			else
			{
				cbk.CopyPage( cpr.CurPg , cpg ) ;
				if ( SetStringForClipboardFromBook( cbk , cpr ) != true ) return null ;
			}
			return StringForClipboard() ;
		}
		string StringForClipboard()
		{
			if ( ClipStrings.Count() < 1 )
				return null ;

			List<char> cs = new List<char>() ;
			foreach ( var t in ClipStrings )
			{
				cs.AddRange( t ) ;
				// Every line ends with "\n", the last one too: ["ab","cd"] gives "ab\ncd\n". Paste
				// removes one trailing "\n" so the text splits back into two lines.
				cs.AddRange( "\n" ) ;
			}
			return new string( cs.ToArray() ) ;
		}
		public CPage Cut( CBook cbk , CPage cpg , CCalvifenPram cpr , bool delbw = true )
		{
			if ( StartAction == 0 )
				return cpg ;

			// From a page.
			if ( TopLine_Page == cpr.CurPg && LastLine_Page == cpr.CurPg && 
				LastLine_Line < cpg.MaxLine()-1 &&
				string.IsNullOrWhiteSpace( cpg.GetLineString( cpg.MaxLine()-1 , cpr.LM , cpr.RM - cpr.LM ) ) )
			{
				cpg = CutStringForClipboardFromPage( cpg , cpr , delbw ) ;
				// Afterwards the cursor moves to the range's top line; blanking also resets the
				// page and the cell.
				cpr.CurLn = TopLine_Line ;
				if ( delbw == false )
				{
					cpr.CurPg		= TopLine_Page ;
					cpr.CurCl		= TopLine_Cell ;
				}
				return cpg ;
			}
			else
			{
				// From pages
				cbk.CopyPage( cpr.CurPg , cpg ) ;
				CutStringForClipboardFromBook( cbk , cpr , delbw ) ;
				cpr.CurPg			= TopLine_Page ;
				cpr.CurLn			= TopLine_Line ;
				// Returns a fresh copy of the top page, because the book pages were changed in
				// place.
				return cbk.ClonePage( cpr.CurPg ) ;
			}
		}
		public CPage Paste( CBook cbk , CPage cpg , CCalvifenPram cpr , string csp , bool insbw = true )
		{
			if ( string.IsNullOrEmpty( csp ) )
				return cpg ;

			if ( csp.LastOrDefault() == '\n' )
				csp = csp.Remove( csp.Length - 1 ) ;

			var cspline = csp.Split( '\n') ;
			if ( cspline.Length < 1 )
				return cpg ;

			return PasteInBook( cbk , cpg , cpr , cspline , insbw ) ;
		}
		CPage PasteInBook( CBook cbk , CPage cpg , CCalvifenPram cpr , string[] cs , bool insbw )
		{
			CCalvifenPram				cpw	= cpr.Clone() ;
			var						eib	= new CEditInBook() ;
			var						nln	= new CNextLine() ;
			int 					z	= 0 ;
			// Before each line except the first, SimpleNextLine advances the cursor. With insbw a
			// new line is inserted first, then the text is written at cpr.CurCl (ClipAction) or at
			// LM.
			foreach ( var s in cs )
			{
				if ( z++ > 0 )
					cpg = nln.GetNLine( CKindOfEditBook.Plain ).SimpleNextLine( cbk , cpg , cpw ) ;

				cpw.CurCl = ( ClipAction == true ) ? cpr.CurCl : cpw.LM ;
				if ( insbw == true )
					cpg = eib.ActionInBook( CCalvifenEditAction.InsertLineToNoteInBook , cbk , cpg , cpw , true ) ;

				cpg.SetLineString( cpw.CurLn , s , cpw.CurCl , s.Length ) ;
			}
			// Only the page and line go back to the caller; the caller's cell stays where it was.
			cpr.CurPg = cpw.CurPg ;
			cpr.CurLn = cpw.CurLn ;
			return cpg ;
		}
		public string ClipString	{ get ; set ; }

		///////////////////////////////////////////////////////////////////////////////////////////
		bool IsSpaceCellInPageOnClip( CPage cpg , CCalvifenPram cpr )
		{
			CEditInPageOnly_IsSpaceCell 
								eipo= new CEditInPageOnly_IsSpaceCell() ;
			CCalvifenPram			cpw	= cpr.Clone() ;
			cpw.Result				= false ;
			// Walks up from cpw.CurLn while the line is in the range (column TopLine_Cell) and not
			// above AutoPage. It stops at the first line the space check rejects. If no line is
			// checked, it returns false.
			while ( IsIn( cpw.CurPg , cpw.CurLn , TopLine_Cell ) && cpw.CurLn >= cpw.AutoPage )
			{
				eipo.ActionInPage( cpg , cpw , 1 ) ;
				if ( cpw.Result == false )
					break ;

				--cpw.CurLn ;
			}
			return cpw.Result ;
		}
		bool IsSpaceCellInBookOnClip( CBook cbk , CCalvifenPram cpr )
		{
			bool				yn	= false ;
			CCalvifenPram			cpw	= cpr.Clone() ;
			cpw.CurPg				= TopLine_Page ;
			// Checks each page from the top page on, starting at its last selected line, and stops
			// at the first page that fails.
			while ( cpw.CurPg <= LastLine_Page )
			{
				CPage cpg			= cbk.ClonePage( cpw.CurPg ) ;
				cpw.CurLn			= ( cpw.CurPg == LastLine_Page ) ? LastLine_Line : cpg.MaxLine() - 1 ;
				if ( ( yn = IsSpaceCellInPageOnClip( cpg , cpw ) ) != true )
					break ;

				++cpw.CurPg ;
			}
			return yn ;
		}
		///////////////////////////////////////////////////////////////////////////////////////////
		CPage CalvifenActionInPageOnClip( CCalvifenEditAction act , CPage cpg , CCalvifenPram cpr )
		{
			if ( StartAction == 0 )
				return cpg ;
			
			CEditInPageOnly	eipo = new CEditInPageOnly() ;
			// Applies the action to each line from cpr.CurLn upward while the cursor column is in
			// the range. The passed parameter is changed, so callers pass a clone.
			while ( IsIn( cpr.CurPg , cpr.CurLn , cpr.CurCl ) && cpr.CurLn >= cpr.AutoPage )
			{
				cpg = eipo.ActionInPage( act , cpg , cpr , 0 ) ;
				--cpr.CurLn ;
			}
			return cpg ;
		}
		bool CalvifenActionInBookOnClip( CCalvifenEditAction act , CBook cbk , CCalvifenPram cpr )
		{
			if ( StartAction == 0 )
				return false ;

			cpr.CurPg				= LastLine_Page ;
			// Pages go from last to first; each is cloned, edited and written back, and the
			// post-decrement moves on to the previous page.
			while ( cpr.CurPg >= TopLine_Page )
			{
				CPage cpw			= cbk.ClonePage( cpr.CurPg ) ;
				cpr.CurLn			= ( cpr.CurPg == LastLine_Page ) ? LastLine_Line : cpw.MaxLine() - 1 ;
				cpw					= CalvifenActionInPageOnClip( act , cpw , cpr.Clone() ) ;
				cbk.CopyPage( cpr.CurPg-- , cpw ) ;
			}
			return true ;
		}
		CPage CalvifenActionToolsOfExamInBookOnClip( CCalvifenEditAction act , CBook cbk , CPage cpg , CCalvifenPram cpr )
		{
			if ( StartAction == 0 )
				return cpg ;

			cbk.CopyPage( cpr.CurPg , cpg ) ;
			var toe = new CToolsOfExam() ;
			for ( int z1 = LastLine_Page ; z1 >= TopLine_Page ; z1-- )
			{
				int i1 = ( ( z1 == LastLine_Page ) ? LastLine_Line : cpg.MaxLine()-1 ) ;
				// Line indexes below cpr.AutoPage are clamped, so those lines are never passed to
				// ActionInExam.
				int i0 = ( ( z1 == TopLine_Page ) ? TopLine_Line : cpr.AutoPage ) ;
				if ( i0 < cpr.AutoPage )
					i0 = cpr.AutoPage ;

				cpg = cbk.ClonePage( z1 ) ;
				var cpw = cpr.Clone() ;
				for ( int z = i1 ; z >= i0 ; z-- )
				{
					cpw.CurPg	= z1 ;
					cpw.CurLn	= z ;
					cpg = toe.ActionInExam( act , cbk , cpg , cpw , true ) ;
				}
				cbk.CopyPage( z1 , cpg ) ;
			}
			return cbk.ClonePage( cpr.CurPg ) ;
		}
		///////////////////////////////////////////////////////////////////////////////////////////
		public CPage CalvifenClipAction( CCalvifenEditAction act , CBook cbk , CPage cpg , CCalvifenPram cpr )
		{
			if ( StartAction == 0 )
				return cpg ;

			CCalvifenPram			cpw = null ;
			bool				sw	= true ;
			switch ( act )
			{									// Need empty check
			case CCalvifenEditAction.InsertCellInLine :
			case CCalvifenEditAction.DeleteTopCell_InsertCellOnCursor :
				cpw				= cpr.Clone() ;
				if ( TopLine_Page == LastLine_Page )
				{
					cpw.CurLn	= LastLine_Line ;
					cpw.CurCl	= ( act == CCalvifenEditAction.DeleteTopCell_InsertCellOnCursor ? cpw.LM : cpw.RM - 1 )	;
					sw			= IsSpaceCellInPageOnClip( cpg , cpw ) ;
				}
				else
				{
					cbk.CopyPage( cpr.CurPg , cpg ) ;
					cpw.CurPg	= TopLine_Page ;
					cpw.CurCl	= ( act == CCalvifenEditAction.DeleteTopCell_InsertCellOnCursor ? cpw.LM : cpw.RM - 1 )	;
					sw			= IsSpaceCellInBookOnClip( cbk , cpw ) ;
				}
				break ;
			case CCalvifenEditAction.ToUebOneLine :
			case CCalvifenEditAction.ContractUEBInOneLine :
				cpg = CalvifenActionToolsOfExamInBookOnClip( act , cbk , cpg , cpr ) ;
				sw	= false ;
				break ;
			}
			if ( sw == false )
				return cpg ;
			
			cpw				= cpr.Clone() ;
			// Single-page ranges edit cpg directly from LastLine_Line upward. Multi-page ranges
			// save cpg, edit the book and reload the current page.
			if ( TopLine_Page == LastLine_Page )
			{
				cpw.CurLn	= LastLine_Line ;
				cpg = CalvifenActionInPageOnClip( act , cpg , cpw ) ;
			}
			else
			{
				cbk.CopyPage( cpr.CurPg , cpg ) ;
				CalvifenActionInBookOnClip( act , cbk , cpw ) ;
				cpg			= cbk.ClonePage( cpr.CurPg ) ;
			}
			return cpg ;
			}
			///////////////////////////////////////////////////////////////////////////////////////////
			public CPage MoveClipRange( CCalvifenEditAction act , CBook cbk , CPage cpg , CCalvifenPram cpr )
			{
			if ( StartAction == 0 )
				return cpg ;

			// Only single-page ranges can be moved.
			if ( TopLine_Page != LastLine_Page )
				return cpg ;

			// Packs both corners in decimal: (top line * 100 + top cell) * 10000 + last line * 100
			// + last cell. Top (3, 5) and last (7, 20) give 3050720. Each part gets two digits, so
			// values must stay below 100.
			int i = ( ( ( ( ( TopLine_Line * 100 ) + TopLine_Cell ) ) * 10000 ) + ( ( LastLine_Line * 100 ) + LastLine_Cell ) ) ;
			var cpw				= cpr.Clone() ; 
			cpg					= new CEditInPageOnly().ActionInPage( act , cpg , cpw , i ) ;
			cpr.Result			= cpw.Result ;
			if ( cpw.Result != true )
				return cpg ;

			// Only after a successful move are the cursor and both corners shifted one step,
			// keeping the range on the moved text.
			switch ( act )
			{
			case CCalvifenEditAction.RangeMoveToDown :
				cpr.CurLn++ ;
				LastLine_Line++ ;
				TopLine_Line++ ;
				break ;
			case CCalvifenEditAction.RangeMoveToLeft :
				cpr.CurCl-- ;
				TopLine_Cell-- ;
				LastLine_Cell-- ;
				break ;
			case CCalvifenEditAction.RangeMoveToRight :
				cpr.CurCl++ ;
				TopLine_Cell++ ;
				LastLine_Cell++ ;
				break ;
			case CCalvifenEditAction.RangeMoveToUp :
				cpr.CurLn-- ;
				LastLine_Line-- ;
				TopLine_Line-- ;
				break ;
			}

			return cpg ;
			}
	}
}
