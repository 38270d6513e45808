/*
 * Turns a one-sided page whose print type is normal or uses extended dots into the row list sent
 * to the printer. The dot rows are fetched, trimmed at the bottom, and mirrored when the page is
 * reversed. They are then packed five source rows into two combined lines and spread with blank
 * rows to a fixed page length. Pages with fewer than 20 lines are handed whole to the two-double
 * builder instead. The number 32 is the shared break point: a Cell count above 32 picks the larger
 * page code, and rows longer than 32 characters raise the caps from 43 to 47 lines and from 108 to
 * 118 rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveTor;

namespace CBrlPrinter {
	public class CMakePrintListEsa300x2A_TestNormalWithExtendedDots : CMakePrintList_Base {
		/// <summary>
		/// Accepts only the one-sided style, and then only when Item1 of the print type found for
		/// index 0 of the page is Normal or WithExtendedDots; any other type or style returns
		/// false.
		/// </summary>
		public override bool IsMyName( Style_Print stp , CPage cpg ) {
			if ( stp != Style_Print.Style_OneSide ) {
				return false;
			}
			var bRet = false;
			var pz = GetTypeOfPrint( cpg , 0 );
			switch ( pz.Item1 ) {
				case Type_Print.Normal: { bRet = true; break; }
				case Type_Print.WithExtendedDots: { bRet = true; break; }
			}
			return bRet;
		}

		/// <summary>
		/// Chooses the code by cell count alone: a page of 32 cells gives SingleSided105, one of 33
		/// cells gives SingleSided117.
		/// </summary>
		public override BrlPrinterCode PageCode( CPage cpg ) {
			if ( cpg.Cell > 32 ) {
				return BrlPrinterCode.SingleSided117;
			} else {
				return BrlPrinterCode.SingleSided105;
			}
		}


		/// <summary>
		/// Builds the final row list for one page; cpg2 goes only to the dot-line fetch, and
		/// cr_step is used only on the short-page path.
		/// </summary>
		public override List<PrintLine> GetBrlLinesListForPrint( CPage cpg1 , CPage cpg2 , int cr_step = 21 ) {
			if ( cpg1 == null ) {
				return new List<PrintLine>();
			}

			// Pages whose MaxLine is below 20 skip every step below and are built by the
			// two-double class, with the second page dropped and the same step passed on.
			if ( cpg1.MaxLine() < 20 ) {
				return new CMakePrintListEsa300x2A_TwoDouble().GetBrlLinesListForPrint( cpg1 , null , cr_step );
			}
			var resLines = GetDotsLines_ExistExtendedDots( cpg1 , cpg2 );
			var lc1 = resLines.Count();
			if ( lc1 < 1 ) {
				return resLines;
			}
			// The last two fetched rows are dropped before the bottom checks below.
			resLines.RemoveRange( lc1 - 2 , 2 );
			lc1 = resLines.Count();
			// Checks the bottom rows for dots. If the new last row has any non-space character,
			// DeleteSpaceLine runs twice; if that row is blank but the one before it is not, it
			// runs once; if both are blank, it does not run. Each call reassigns resLines, so the
			// second call works on the first call's result.
			if ( !string.IsNullOrWhiteSpace( resLines.LastOrDefault().Line ) ) {
				resLines = DeleteSpaceLine( resLines , true , false );
				resLines = DeleteSpaceLine( resLines , true , false );
			} else if ( !string.IsNullOrWhiteSpace( resLines.Skip( lc1 - 2 ).FirstOrDefault().Line ) ) {
				resLines = DeleteSpaceLine( resLines , true , false );
			}
			var tpLines = new List<PrintLine>();
			// Normal pages are copied row by row into new PrintLine objects holding the same Line
			// and ULine strings.
			if ( !cpg1.PageReverse ) {
				tpLines.AddRange( resLines.Select( l => new PrintLine() { Line = l.Line , ULine = l.ULine } ) );
			} else {
				// Reversed pages are mirrored. Each Line swaps 'A' and '@' and is then read
				// backwards. ULine is rebuilt with 'C' where the old character was a space and a
				// space elsewhere, also read backwards. Example: Line "A@B" becomes "@AB", then
				// "BA@"; ULine "x " becomes " C", then "C ".
				tpLines.AddRange( resLines.Select( l => new PrintLine() { Line = new string( l.Line.Select( d => d == 'A' ? '@' : d == '@' ? 'A' : d ).Reverse().ToArray() ) , ULine = new string( l.ULine.Select( d => d == ' ' ? 'C' : ' ' ).Reverse().ToArray() ) } ) );
			}

			// Packing must come before paper layout, since SetPrintPaper spaces out lines that are
			// already combined and keeps at most 43 or 47 of them.
			tpLines = SetPreFiveLines( tpLines );
			var ret = SetPrintPaper( tpLines );
			return ret;
		}

		private List<PrintLine> SetThreeLines( List<PrintLine> plst ) {
			var prLines = new List<PrintLine>();
			var sBlank = new string( ' ' , plst.FirstOrDefault().Line.Length );
			for ( int i = 0 ; i < plst.Count() ; i += 3 ) {
				var l11 = plst.Skip( i ).FirstOrDefault()?.Line;
				var l12 = plst.Skip( i + 1 ).FirstOrDefault()?.Line;
				var l13 = plst.Skip( i + 2 ).FirstOrDefault()?.Line;

				var l21 = plst.Skip( i ).FirstOrDefault()?.ULine;
				var l22 = plst.Skip( i + 1 ).FirstOrDefault()?.ULine;
				var l23 = plst.Skip( i + 2 ).FirstOrDefault()?.ULine;

				if ( string.IsNullOrEmpty( l11 ) ) {
					l11 = sBlank;
				}
				if ( string.IsNullOrEmpty( l12 ) ) {
					l12 = sBlank;
				}
				if ( string.IsNullOrEmpty( l13 ) ) {
					l13 = sBlank;
				}
				if ( string.IsNullOrEmpty( l21 ) ) {
					l21 = sBlank;
				}
				if ( string.IsNullOrEmpty( l22 ) ) {
					l22 = sBlank;
				}
				if ( string.IsNullOrEmpty( l23 ) ) {
					l23 = sBlank;
				}
				prLines.Add( new PrintLine() { Line = new string( chnbrl.GetFrom14_14_14( l11.ToList() , l12.ToList() , l13.ToList() ).ToArray() ) , ULine = new string( chnbrl.GetFrom14_14_14( l21.ToList() , l22.ToList() , l23.ToList() ).ToArray() ) , Width = 21 } );
				prLines.Add( new PrintLine() { Line = sBlank , ULine = sBlank , Width = 21 } );
				prLines.Add( new PrintLine() { Line = sBlank , ULine = sBlank , Width = 21 } );
			}
			var icnt = prLines.Count();
			prLines.RemoveRange( icnt - 2 , 2 );
			return prLines;
		}

		private List<PrintLine> SetFiveLines( List<PrintLine> plst , bool PgReverse ) {
			var prLines = new List<PrintLine>();
			var sBlank = new string( ' ' , plst.FirstOrDefault().Line.Length );
			var n = 0;
			for ( int i = 0 ; i < plst.Count() ; ) {
				var l11 = plst.Skip( i ).FirstOrDefault()?.Line;
				var l12 = plst.Skip( i + 1 ).FirstOrDefault()?.Line;
				var l13 = plst.Skip( i + 2 ).FirstOrDefault()?.Line;

				var l21 = plst.Skip( i ).FirstOrDefault()?.ULine;
				var l22 = plst.Skip( i + 1 ).FirstOrDefault()?.ULine;
				var l23 = plst.Skip( i + 2 ).FirstOrDefault()?.ULine;

				if ( string.IsNullOrEmpty( l11 ) ) {
					l11 = sBlank;
				}
				if ( string.IsNullOrEmpty( l12 ) ) {
					l12 = sBlank;
				}
				if ( string.IsNullOrEmpty( l13 ) ) {
					l13 = sBlank;
				}
				if ( string.IsNullOrEmpty( l21 ) ) {
					l21 = sBlank;
				}
				if ( string.IsNullOrEmpty( l22 ) ) {
					l22 = sBlank;
				}
				if ( string.IsNullOrEmpty( l23 ) ) {
					l23 = sBlank;
				}
				prLines.Add( new PrintLine() { Line = new string( chnbrl.GetFrom14_14_14( l11.ToList() , l12.ToList() , l13.ToList() ).ToArray() ) , ULine = new string( chnbrl.GetFrom14_14_14( l21.ToList() , l22.ToList() , l23.ToList() ).ToArray() ) , Width = 21 } );
				prLines.Add( new PrintLine() { Line = sBlank , ULine = sBlank , Width = 21 } );
				prLines.Add( new PrintLine() { Line = sBlank , ULine = sBlank , Width = 21 } );
				i += 3;
				n++;

				l11 = plst.Skip( i ).FirstOrDefault()?.Line;
				l12 = plst.Skip( i + 1 ).FirstOrDefault()?.Line;
				l21 = plst.Skip( i ).FirstOrDefault()?.ULine;
				l22 = plst.Skip( i + 1 ).FirstOrDefault()?.ULine;

				if ( string.IsNullOrEmpty( l11 ) ) {
					l11 = sBlank;
				}
				if ( string.IsNullOrEmpty( l12 ) ) {
					l12 = sBlank;
				}
				if ( string.IsNullOrEmpty( l21 ) ) {
					l21 = sBlank;
				}
				if ( string.IsNullOrEmpty( l22 ) ) {
					l22 = sBlank;
				}
				i += 2;
				if ( n % 4 == 0 && !PgReverse ) {
					if ( l11.Skip( 6 ).All( d => d == ' ' ) ) {
						prLines.Add( new PrintLine() { Line = new string( l11.Take( 6 ).ToArray() ) + new string( 'E' , ( l11.Length - 6 ) / 2 ) + new string( 'I' , ( l11.Length - 6 ) / 2 ) , ULine = new string( l21.Take( 6 ).ToArray() ) + new string( 'E' , ( l21.Length - 6 ) / 2 ) + new string( 'I' , ( l21.Length - 6 ) / 2 ) , Width = 21 } );
					} else {
						prLines.Add( new PrintLine() { Line = l11 , ULine = l21 , Width = 21 } );
					}
				} else {
					prLines.Add( new PrintLine() { Line = l11 , ULine = l21 , Width = 21 } );
				}
				prLines.Add( new PrintLine() { Line = l12 , ULine = l22 , Width = 21 } );
			}
			var icnt = prLines.Count();
			prLines.RemoveRange( icnt - 2 , 2 );
			return prLines;
		}

		private List<PrintLine> InsertUraLines( List<PrintLine> plst , int StartCl ) {
			var prLines = new List<PrintLine>();
			var sBlank = new string( ' ' , plst.FirstOrDefault().Line.Length );
			var rMaxLine = sBlank.Length <= 32 ? 22 : 24;
			var rMaxCline = sBlank.Length - StartCl;
			var csinsertStr = "IEIEIEIEIEIEIEIEIEIEIEIEIEIEIEIEIEIEIEIEIEIEIE";
			var n = FirstInsertLine( plst , StartCl );
			var j = -1;
			var ik = 0;
			while ( ( j = j + 1 ) < rMaxLine ) {
				//Top One Line Of Inner
				prLines.Add( plst.Skip( j * 2 ).FirstOrDefault() );
				if ( j == n ) {//ura Line
					var cICur1 = new string( plst.Skip( j * 2 ).FirstOrDefault().Line.Skip( StartCl ).ToArray() ).TrimEnd( ' ' );
					var cICur2 = new string( plst.Skip( j * 2 + 2 ).FirstOrDefault().Line.Skip( StartCl ).ToArray() ).TrimEnd( ' ' );
					var n_prefixSpaceCnt1 = cICur1.TakeWhile( c => c == ' ' ).Count() >= cICur2.TakeWhile( c => c == ' ' ).Count() ? cICur1.TakeWhile( c => c == ' ' ).Count() : cICur2.TakeWhile( c => c == ' ' ).Count();
					var n_LineCnt1 = ( cICur1.Length <= cICur2.Length ? cICur1.Length : cICur2.Length ) - n_prefixSpaceCnt1;
					var sPushStr = new string( ' ' , n_prefixSpaceCnt1 ) + new string( csinsertStr.Skip( ik++ % 2 ).Take( n_LineCnt1 ).ToArray() ) + new string( ' ' , rMaxCline - n_LineCnt1 - n_prefixSpaceCnt1 );
					prLines.Add( new PrintLine() { Line = new string( plst.Skip( j * 2 + 1 ).FirstOrDefault().Line.Take( StartCl ).ToArray() ) + sPushStr , ULine = new string( plst.Skip( j * 2 + 1 ).FirstOrDefault().ULine.Take( StartCl ).ToArray() ) + sPushStr , Width = 21 } );
					n = NextInsertLine( plst , StartCl , j + 1 );
				} else {
					prLines.Add( plst.Skip( j * 2 + 1 ).FirstOrDefault() );
				}
			}
			return prLines;
		}

		private bool CheckBothBrlLine( List<PrintLine> plst , int StartCl , int StartLn ) {
			var p1116 = plst.Skip( StartLn * 2 ).FirstOrDefault();
			if ( p1116 == null ) {
				return false;
			}
			if ( p1116.Line.Skip( StartCl ).All( c => c == ' ' ) ) {
				return false;
			}
			var p1216 = plst.Skip( StartLn * 2 + 2 ).FirstOrDefault();
			if ( p1216 == null ) {
				return false;
			}
			if ( p1216.Line.Skip( StartCl ).All( c => c == ' ' ) ) {
				return false;
			}
			var p1316 = plst.Skip( StartLn * 2 + 1 ).FirstOrDefault();
			if ( p1316 == null ) {
				return false;
			}
			if ( p1316.Line.Skip( StartCl ).All( c => c == ' ' ) ) {
				return true;
			}
			return false;
		}

		private int NextInsertLine( List<PrintLine> plst , int StartCl , int ln ) {
			var lastLn = LastInsertLine( plst , StartCl );
			if ( lastLn == -1 ) {
				return -1;
			}
			if ( ln > lastLn ) {
				return -1;
			}
			if ( ln == lastLn ) {
				return ln;
			}
			if ( ln + 3 >= lastLn ) {
				return lastLn;
			}
			var spc = 4;
			while ( ( spc = spc - 1 ) > 0 ) {
				if ( CheckBothBrlLine( plst , StartCl , ln + spc ) ) {
					return ln + spc;
				}
			}
			ln += 3;
			while ( ( ln = ln + 1 ) <= lastLn ) {
				if ( CheckBothBrlLine( plst , StartCl , ln ) ) {
					return ln;
				}
			}
			return -1;
		}

		private int LastInsertLine( List<PrintLine> plst , int StartCl ) {
			var rMaxLine = plst.FirstOrDefault().Line.Length <= 32 ? 22 : 24;
			var retn = -1;
			var n = 0;
			while ( ( n = n + 1 ) < rMaxLine ) {
				if ( CheckBothBrlLine( plst , StartCl , n ) ) {
					retn = n;
				}
			}
			return retn;
		}

		private int FirstInsertLine( List<PrintLine> plst , int StartCl ) {
			var rMaxLine = plst.FirstOrDefault().Line.Length <= 32 ? 22 : 24;
			var n = 0;
			while ( ( n = n + 1 ) < rMaxLine ) {
				if ( CheckBothBrlLine( plst , StartCl , n ) ) {
					break;
				}
			}
			return n;
		}

		/// <summary>
		/// Packs every five source rows into two lines with chnbrl.GetFrom14_14_14: rows 1 to 3
		/// make the first line, and rows 4 and 5 plus a blank row make the second. Rows past the
		/// end count as blank. So 12 rows give groups starting at 0, 5 and 10 and six lines in all;
		/// the last group uses rows 10 and 11 plus blanks.
		/// </summary>
		private List<PrintLine> SetPreFiveLines( List<PrintLine> plst ) {
			var prLines = new List<PrintLine>();
			// Every padded row matches the first row's length.
			var sBlank = new string( ' ' , plst.FirstOrDefault().Line.Length );
			for ( int i = 0 ; i < plst.Count() ; ) {
				var l11 = plst.Skip( i ).FirstOrDefault()?.Line;
				var l12 = plst.Skip( i + 1 ).FirstOrDefault()?.Line;
				var l13 = plst.Skip( i + 2 ).FirstOrDefault()?.Line;

				var l21 = plst.Skip( i ).FirstOrDefault()?.ULine;
				var l22 = plst.Skip( i + 1 ).FirstOrDefault()?.ULine;
				var l23 = plst.Skip( i + 2 ).FirstOrDefault()?.ULine;

				if ( string.IsNullOrEmpty( l11 ) ) {
					l11 = sBlank;
				}
				if ( string.IsNullOrEmpty( l12 ) ) {
					l12 = sBlank;
				}
				if ( string.IsNullOrEmpty( l13 ) ) {
					l13 = sBlank;
				}
				if ( string.IsNullOrEmpty( l21 ) ) {
					l21 = sBlank;
				}
				if ( string.IsNullOrEmpty( l22 ) ) {
					l22 = sBlank;
				}
				if ( string.IsNullOrEmpty( l23 ) ) {
					l23 = sBlank;
				}
				// Line and ULine are combined from the same three row positions, which keeps the
				// underline layer aligned with the dots.
				prLines.Add( new PrintLine() { Line = new string( chnbrl.GetFrom14_14_14( l11.ToList() , l12.ToList() , l13.ToList() ).ToArray() ) , ULine = new string( chnbrl.GetFrom14_14_14( l21.ToList() , l22.ToList() , l23.ToList() ).ToArray() ) , Width = 21 } );
				i += 3;
				l11 = plst.Skip( i ).FirstOrDefault()?.Line;
				l12 = plst.Skip( i + 1 ).FirstOrDefault()?.Line;

				l21 = plst.Skip( i ).FirstOrDefault()?.ULine;
				l22 = plst.Skip( i + 1 ).FirstOrDefault()?.ULine;

				if ( string.IsNullOrEmpty( l11 ) ) {
					l11 = sBlank;
				}
				if ( string.IsNullOrEmpty( l12 ) ) {
					l12 = sBlank;
				}
				if ( string.IsNullOrEmpty( l21 ) ) {
					l21 = sBlank;
				}
				if ( string.IsNullOrEmpty( l22 ) ) {
					l22 = sBlank;
				}
				i += 2;
				// The second line of a group takes only two source rows; its third input is the
				// blank row.
				prLines.Add( new PrintLine() { Line = new string( chnbrl.GetFrom14_14_14( l11.ToList() , l12.ToList() , sBlank.ToList() ).ToArray() ) , ULine = new string( chnbrl.GetFrom14_14_14( l21.ToList() , l22.ToList() , sBlank.ToList() ).ToArray() ) , Width = 21 } );
			}
			var ic = prLines.Count();
			// The result is cut to 43 lines when rows are 32 characters or shorter, or to 47 when
			// they are longer; any further groups are discarded.
			var targetm = sBlank.Length <= 32 ? 43 : 47;
			if ( ic > targetm ) {
				prLines.RemoveRange( targetm , ic - targetm );
			}
			return prLines;
		}
		/// <summary>
		/// Lays packed lines onto a fixed-length page. Line n is followed by one blank row, and by
		/// a second blank row when n is even, so each pair of lines takes five rows. Missing lines
		/// are filled with blank rows, and lines beyond index 42 or 46 are ignored.
		/// </summary>
		private List<PrintLine> SetPrintPaper( List<PrintLine> plst ) {
			var prLines = new List<PrintLine>();
			var sBlank = new string( ' ' , plst.FirstOrDefault().Line.Length );
			var n = -1;
			PrintLine p1x = null;
			var targetl1 = sBlank.Length <= 32 ? 43 : 47;
			while ( ( n = n + 1 ) < targetl1 ) {
				if ( ( p1x = plst.Skip( n ).FirstOrDefault() ) != null ) {
					prLines.Add( p1x );
				} else {
					prLines.Add( new PrintLine() { Line = sBlank , ULine = sBlank , Width = 21 } );
				}
				prLines.Add( new PrintLine() { Line = sBlank , ULine = sBlank , Width = 21 } );
				// With 43 lines this gives 43 * 2 + 22 = 108 rows; with 47 lines it gives 47 * 2 +
				// 24 = 118.
				if ( n % 2 == 0 ) {
					prLines.Add( new PrintLine() { Line = sBlank , ULine = sBlank , Width = 21 } );
				}
			}
			var ic = prLines.Count();
			// The loop always yields exactly these counts, so the page length is fixed at 108 or
			// 118 rows.
			var targetm = sBlank.Length <= 32 ? 108 : 118;
			if ( ic > targetm ) {
				prLines.RemoveRange( targetm , ic - targetm );
			}
			return prLines;
		}
	}
}
