/*
 * Holds the editing settings for a page-based editor. These cover the screen position, cursor,
 * margins, page and edit modes, auto-page settings, and two tables that map a line position to the
 * next line's position: one for exam books and one for the rest. KindOfEditBook decides which
 * table the position methods read and write, and it also sets Period. The setters of Cell,
 * KindOfEditBook and EditPageMode change other state (RM, Period and the scroll flag), so the
 * order of assignments in Copy and SetFromPage matters. Copy, CopyWriteMode and SubCopy each carry
 * over a different subset of another instance's settings, and Compare checks layout and mode
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveTor;
using UCalvifenTranslate;

namespace CWinktnEditdll
{
  public class ScreenParam
  {
    public int TopPg { get; set; }
    public int TopLn { get; set; }
    public int ScreenPg { get; set; }
    public int ScreenLn { get; set; }
    
    public ScreenParam( int tpg, int tln, int scpg, int scln )
    {
      TopPg = tpg; TopLn = tln; ScreenPg = scpg; ScreenLn = scln;
    }

    public ScreenParam Clone()
    {
      return new ScreenParam( TopPg, TopLn, ScreenPg, ScreenLn );
    }

    /// <summary>
    /// Writes the values into this instance, so each holder keeps its own ScreenParam object.
    /// </summary>
    public void Copy( ScreenParam scp )
    {
      TopPg = scp.TopPg; TopLn = scp.TopLn; ScreenPg = scp.ScreenPg; ScreenLn = scp.ScreenLn;
    }
  }
  
  public class CCalvifenPram
  {
    public ScreenParam ScreenPram = new ScreenParam( 1, 0, 1, 0 );
    public int MaximumPage { get; set; } = 10000;
    int cell = 32;
    public int Line { get; set; } = 22;
    public int CurLn { get; set; } = 1;
    public int CurPg { get; set; } = 1;
    public int CurCl { get; set; }
    public int LM { get; set; }
    public int RM { get; set; } = 32;
    public bool ISEdit { get; private set; } = true;
    public int UEBLebel { get; set; } = 7;
    PageMode Edit_Pgmode = PageMode.Page_Normal;
    bool scroll = true;
    EditMode Edit_Md = EditMode.Edit_InsertWordWrapWrite;
    CKindOfEditBook kind = CKindOfEditBook.Plain;

    public CCalvifenPram( int cl, int ln )
    {
      Cell = cl; Line = ln;
      Paper_Window = new CPaperWindow( 0, Cell, 0, Line );

      // Cell must be set before Reset, because Reset derives AutoPagePosition from it: a Cell of
      // 32 gives 28.
      Reset();

      // Both tables get keys 0 to 80. Keys 0 to 3 map to 0, keys 4 to Cell-10 are shifted by -2
      // here and by +2 in the exam table, and all other keys map to themselves. With Cell 32, key
      // 10 gives 8 here and 12 for exams, while key 30 gives 30 in both.
      NextLineTopSpace = new Dictionary<int, int>();
      for( int j = 0; j <= 80; j++ )
        NextLineTopSpace[j] = j;
      for( int j = 0; j < 4; j++ )
        NextLineTopSpace[j] = 0;
      for( var j = 4; j <= Cell-10; j++ )
        NextLineTopSpace[j] = j-2;

      NextLineTopSpaceForExam = new Dictionary<int, int>();
      for( int j = 0; j <= 80; j++ )
        NextLineTopSpaceForExam[j] = j;
      for( int j = 0; j < 4; j++ )
        NextLineTopSpaceForExam[j] = 0;
      for( var j = 4; j <= Cell-10; j++ )
        NextLineTopSpaceForExam[j] = j+2;
    }

    public int GetNextLinePosition( int n )
    {
      // Kinds ordered before Exam in the enum use the normal table; Exam and the kinds after it
      // use the exam table. A key missing from the table gives 0.
      if( KindOfEditBook < CKindOfEditBook.Exam )
      {
        if( !NextLineTopSpace.Keys.Contains( n ) ) return 0;
        return NextLineTopSpace[n];
      }
      else if( !NextLineTopSpaceForExam.Keys.Contains( n ) ) return 0;
      return NextLineTopSpaceForExam[n];
    }
    public int SetNextLinePosition( int n, int p )
    {
      if( KindOfEditBook < CKindOfEditBook.Exam ) NextLineTopSpace[n] = p;
      else NextLineTopSpaceForExam[n] = p;
      // Returns the value read back through the active table.
      return GetNextLinePosition( n );
    }
    
    public IEnumerable<int> GetNextLinePositionEnumerable()
    {
      // Yields Cell values, for keys 0 to Cell-1.
      foreach( int j in Enumerable.Range( 0, Cell ) )
      {
        yield return GetNextLinePosition( j );
      }
    }

    public void SetNextLinePositionTopTo( int n, int p )
    {
      // Sets keys 0 through n inclusive, in the active table only.
      for( int j = 0; j <= n; j++ )
      {
        if( KindOfEditBook < CKindOfEditBook.Exam ) NextLineTopSpace[j] = p;
        else NextLineTopSpaceForExam[j] = p;
      }
    }
    public int ClearNextLinePosition( int p = 0 )
    {
      // Covers keys 0 through Cell inclusive (Cell+1 entries) in the active table only, and adds
      // keys above 80 when Cell exceeds 80.
      foreach( int j in Enumerable.Range( 0, Cell+1 ) )
      {
        SetNextLinePosition( j, p );
      }
      return p;
    }

    public void Copy( CCalvifenPram cp )
    {
      // The copy loops below read keys 0 to 80 of cp's tables, which cp's constructor creates.
      ScreenPram.Copy( cp.ScreenPram );
      KindOfEdit = cp.KindOfEdit;
      MaximumPage = cp.MaximumPage;

      PaperWindow = cp.PaperWindow;
      // Setting Cell resets RM to the width; RM is copied further down, so it ends up equal to
      // cp.RM.
      Cell = cp.Cell;
      Line = cp.Line;
      AutoPage = cp.AutoPage;
      AutoPagePosition = cp.AutoPagePosition;
      ExceptCellRange = cp.ExceptCellRange;
      // Setting the kind also sets Period, which has no public setter.
      KindOfEditBook = cp.KindOfEditBook;
      Indent = cp.Indent;
      IndentTwoAfterSpaces = cp.IndentTwoAfterSpaces;
      IndentTwoAfterZero = cp.IndentTwoAfterZero;
      EditMode = cp.EditMode;
      EditPageMode = cp.EditPageMode;
      Autopage_EditMode = cp.Autopage_EditMode;
      for( int j = 0; j <= 80; j++ )
        NextLineTopSpace[j] = cp.NextLineTopSpace[j];
      for( int j = 0; j <= 80; j++ )
        NextLineTopSpaceForExam[j] = cp.NextLineTopSpaceForExam[j];
      // Scroll is assigned after EditPageMode, whose setter resets the flag. cp.Scroll reads false
      // when cp's page mode isn't Page_Normal or cp.Edel is set.
      Scroll = cp.Scroll;
      UEBLebel = cp.UEBLebel;

      Edel = cp.Edel;
      CurCl = cp.CurCl;
      CurLn = cp.CurLn;
      CurPg = cp.CurPg;
      LM = cp.LM;
      RM = cp.RM;
      Result = cp.Result;
      IResult = cp.IResult;
      IChar = cp.IChar;
      // ISEdit has a private setter, so the value goes through SetEditOnOff.
      SetEditOnOff( cp.ISEdit );
    }

    public CCalvifenPram Clone()
    {
      // Built at 32 by 22, then overwritten by Copy, including Cell, Line and keys 0 to 80 of both
      // tables.
      CCalvifenPram cp = new CCalvifenPram( 32, 22 );
      cp.Copy( this );
      return cp;
    }

    public bool SetEditOnOff( bool edw = true )
    {
      return ISEdit = edw;
    }

    /// <summary>
    /// Copies the auto-page settings, edit modes and both tables, but not the kind, so the active
    /// table stays as it was.
    /// </summary>
    public void CopyWriteMode( CCalvifenPram cp )
    {
      AutoPage = cp.AutoPage;
      AutoPagePosition = cp.AutoPagePosition;
      ExceptCellRange = cp.ExceptCellRange;
      EditMode = cp.EditMode;
      Autopage_EditMode = cp.Autopage_EditMode;
      for( int j = 0; j <= 80; j++ )
        NextLineTopSpace[j] = cp.NextLineTopSpace[j];
      for( int j = 0; j <= 80; j++ )
        NextLineTopSpaceForExam[j] = cp.NextLineTopSpaceForExam[j];

    }
    /// <summary>
    /// Copies the kind (and with it Period), the indent flag and the page mode, but neither table
    /// and no cursor position.
    /// </summary>
    public void SubCopy( CCalvifenPram cp )
    {
      AutoPage = cp.AutoPage;
      AutoPagePosition = cp.AutoPagePosition;
      ExceptCellRange = cp.ExceptCellRange;
      KindOfEditBook = cp.KindOfEditBook;
      Indent = cp.Indent;
      EditMode = cp.EditMode;
      EditPageMode = cp.EditPageMode;
      Autopage_EditMode = cp.Autopage_EditMode;
      UEBLebel = cp.UEBLebel;
    }

    /// <summary>
    /// True only when width, height, auto-page settings, kind, Period and the three edit modes all
    /// match. Cursor, margins, indent flags and tables are not compared.
    /// </summary>
    public bool Compare( CCalvifenPram cp )
    {
      if( Cell != cp.Cell ) return false;
      if( Line != cp.Line ) return false;

      if( AutoPage != cp.AutoPage ) return false;
      if( AutoPagePosition != cp.AutoPagePosition ) return false;
      if( ExceptCellRange != cp.ExceptCellRange ) return false;

      if( KindOfEditBook != cp.KindOfEditBook ) return false;

      if( Period != cp.Period ) return false;
      if( EditMode != cp.EditMode ) return false;
      if( EditPageMode != cp.EditPageMode ) return false;
      if( Autopage_EditMode != cp.Autopage_EditMode ) return false;

      return true;
    }

    public void Reset()
    {
      // Sets Exam as the kind, so Period becomes 2 and the exam table becomes active.
      AutoPage = 1;
      AutoPagePosition = Cell-4;
      ExceptCellRange = 0;
      
      KindOfEditBook = CKindOfEditBook.Exam;
      Period = 2;
      EditMode = EditMode.Edit_InsertWordWrapWrite;
      Autopage_EditMode = EditMode.Edit_OverWriteInLine;
    }

    public CKTNKindOfEdit KindOfEdit { get; set; }
    
    public int IResult { get; set; } 
    public char IChar { get; set; } 
    public int NResult { get; set; }

    CPaperWindow Paper_Window;
    public CPaperWindow PaperWindow
    {
      get { return Paper_Window; }
      // Stores a new CPaperWindow built from the given value, not the given object itself.
      set { Paper_Window = new CPaperWindow (value);}
    }
    public int Cell
    {
      get { return cell; }
      // Setting the width also moves the right margin to it.
      set { cell = value; RM = value; }
    }

    public CKindOfEditBook KindOfEditBook
    {
      get { return kind; }
      set
      {
        kind = value;
        // English kinds and Eiken give Period 1; every other kind gives 2.
        switch( kind )
        {
        case CKindOfEditBook.Plain_English:
        case CKindOfEditBook.Exam_English:
        case CKindOfEditBook.Eiken:
          Period = 1;
          break;

        default: Period = 2; break;
        }
      }
    }

    public int ExceptCellRange { get; set; }
    public bool IndentTwoAfterSpaces { get; set; } = true;
    public bool Scroll
    {
      get {
        // Reads false whenever the page mode isn't Page_Normal or Edel is set, whatever the stored
        // flag says.
        if( Edit_Pgmode != PageMode.Page_Normal ) return false;
        if( Edel ) return false;
        return scroll; }
      set { scroll = value; }
    }
    public bool Edel { get; set; }

    public bool Result { get; set; } = true;
    
    public PageMode EditPageMode
    {
      get { return Edit_Pgmode; }
      set {
        Edit_Pgmode = value;
        // Only Page_Normal turns scrolling on; any other page mode turns it off.
        scroll = Edit_Pgmode == PageMode.Page_Normal ? true : false;
      }
    }
    public int AutoPage { get; set; } = 1;
    public int AutoPagePosition { get; set; } = 28;
    public int Period { get; private set; } = 2;
    public bool Indent { get; set; } = true;
    public bool IndentTwoAfterZero { get; set; }
    public EditMode EditMode { get; set; } = EditMode.Edit_InsertWordWrapWrite;
    public EditMode Autopage_EditMode { get; set; } = EditMode.Edit_OverWriteInLine;

    internal Dictionary<int, int> NextLineTopSpace;
    internal Dictionary<int, int> NextLineTopSpaceForExam;
    
    public CPage SetFromPage( CPage cpt, int sw = 0 )
    {
      // Setting Cell here also resets RM to the page width.
      Cell = cpt.Cell;
      Line = cpt.Line;
      Edel = cpt.Edel( null );
      EditPageMode = cpt.PgMode;
      // A column past the width wraps: with Cell 32, a CurCl of 35 becomes 3. It is then raised to
      // LM if it falls below it.
      if( CurCl >= Cell ) CurCl %= Cell;
      if( CurCl < LM ) CurCl = LM;
      // An sw of 1 moves the cursor line to the AutoPage line; the same page object is returned.
      if( sw == 1 ) CurLn = AutoPage;
      return cpt;
    }


    
  }
}
