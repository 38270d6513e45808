/*
 * Keeps undo and redo history as parallel lists of page, settings and book snapshots, aligned by
 * index. Push stores clones of the current state. Pop hands back the newest stored snapshot and
 * saves clones of the caller's current state for HistoryOfHistory, which does the reverse. Each
 * side holds at most 50 entries and drops the oldest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveTor;


namespace CWinktnEditdll
{
  class CRevivePop
  {
    public CPage Page;
    public CCalvifenPram Pram;
    public CBook Book;
  }

  class CRevive
  {
    CPage bkcpg;
    CCalvifenPram bkprm;
    CBook bkbook;
    const int BkSize = 50;
    List<CPage> BkCpg = new List<CPage>();
    List<CCalvifenPram> BkPram = new List<CCalvifenPram>();
    List<CBook> BkBook = new List<CBook>();

    List<CPage> HiCpg = new List<CPage>();
    List<CCalvifenPram> HiPram = new List<CCalvifenPram>();
    List<CBook> HiBook = new List<CBook>();

    public CRevive()
    {
    }


    public void Push( CPage cpg, CCalvifenPram ktp, CBook bk )
    {
      BkCpg.Add( cpg.Clone() );
      BkPram.Add( ktp.Clone() );
      BkBook.Add( bk.Clone() );
      // All three lists are trimmed together, so index i always refers to one snapshot.
      if( BkCpg.Count() > BkSize ) { BkCpg.RemoveAt( 0 ); BkPram.RemoveAt( 0 ); BkBook.RemoveAt( 0 ); }
      bkcpg = null; bkprm = null; bkbook = null;
    }
    

    public CRevivePop Pop( CPage cpg, CCalvifenPram cprm, CBook cbk )
    {
      // Returns null when there is nothing to go back to.
      if( BkCpg.Count() < 1 ) return null;

      CRevivePop popbox = new CRevivePop();
      // Returns the stored objects themselves, which were cloned when they were added.
      popbox.Page = BkCpg.Last();
      popbox.Pram = BkPram.Last();
      popbox.Book = BkBook.Last();
      var lastnum = BkCpg.Count()-1;
      BkCpg.RemoveAt( lastnum ); BkPram.RemoveAt( lastnum ); BkBook.RemoveAt( lastnum );

      // The state being left is saved so HistoryOfHistory can return to it.
      HiCpg.Add( cpg.Clone() );
      HiPram.Add( cprm.Clone() );
      HiBook.Add( cbk.Clone() );
      if( HiCpg.Count > BkSize ) { HiCpg.RemoveAt( 0 ); HiPram.RemoveAt( 0 ); HiBook.RemoveAt( 0 ); }
      return popbox;
    }

    public CRevivePop HistoryOfHistory( CPage cpg, CCalvifenPram cprm, CBook cbk )
    {
      if( HiCpg.Count < 1 ) return null;

      CRevivePop popbox = new CRevivePop();
      popbox.Page = HiCpg.Last();
      popbox.Pram = HiPram.Last();
      popbox.Book = HiBook.Last();
      var lastnum = HiCpg.Count() - 1;
      HiCpg.RemoveAt( lastnum ); HiPram.RemoveAt( lastnum ); HiBook.RemoveAt( lastnum );

      // The state being left goes back onto the undo side, so Pop can reach it again.
      BkCpg.Add( cpg.Clone() );
      BkPram.Add( cprm.Clone() );
      BkBook.Add( cbk.Clone() );
      if( BkCpg.Count() > BkSize ) { BkCpg.RemoveAt( 0 ); BkPram.RemoveAt( 0 ); BkBook.RemoveAt( 0 ); }
      return popbox;
    }



    /// <summary>
    /// Empties both the undo and the redo side.
    /// </summary>
    public void ClearHistory()
    {
      BkCpg.Clear();
      BkPram.Clear();
      BkBook.Clear();

      HiCpg.Clear();
      HiPram.Clear();
      HiBook.Clear();
    }
  }
}
