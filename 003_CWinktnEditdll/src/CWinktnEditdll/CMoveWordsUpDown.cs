/*
 * Sends each word move action to the first handler whose IsMyName accepts it. Actions no handler
 * claims fall back to the first entry. The base class gives handlers shared stop checks and counts
 * of leading and trailing spaces.
 */
using System.Linq ;
using RalveTor ;

namespace CWinktnEditdll
{
	internal class CMoveWordsUpDown
	{
		CMoveWordsUpDown_Base[] Factory = new CMoveWordsUpDown_Base[] 
		{
			new CMoveWordsUpDown_Up() , 
			new CMoveWordsUpDown_Down() , 
			new CMoveWordsUpDown_UpFromNextLine()
		} ;
		internal CPage Move( CCalvifenEditAction act , CBook cbk , CPage cpg , CCalvifenPram cpr , int jn = 0 )
		{
			// An action no handler accepts still runs the first handler; callers can test
			// IsAvailable beforehand.
			var fct = Factory.FirstOrDefault( c => c.IsMyName( act ) ) ?? Factory.First() ;
			return fct.Move( cbk , cpg , cpr , jn ) ;
		}
		internal bool IsAvailable( CCalvifenEditAction act )
			=> Factory.Any( c => c.IsMyName( act ) ) ;
	}
	internal abstract class CMoveWordsUpDown_Base
	{
		internal abstract bool IsMyName( CCalvifenEditAction act ) ;
		internal abstract CPage Move( CBook cbk , CPage cpg , CCalvifenPram cpr , int jn = 0 ) ;

		protected CCheckStopping Stops = new CCheckStopping() ;
		/// <summary>
		/// Counts trailing spaces; "  ab " gives 1. FirstSpaces counts leading ones, giving 2 for
		/// the same string.
		/// </summary>
		protected int LastSpaces( string s )
			=> s.Reverse().TakeWhile( c => c == ' ' ).Count() ;

		protected int FirstSpaces( string s )
			=> s.TakeWhile( c => c == ' ' ).Count() ;

	}
}
