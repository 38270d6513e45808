/*
 * Repaginates a GTEC-kind book so that part headers, small-problem numbers and choice blocks start
 * at the top of a page rather than partway down it. MyAction runs either the listening passes
 * (part A, then parts C/D) or the reading passes (parts A, B, C). Each pass clones the caller's
 * parameters and walks every page from its AutoPage line. When a marker line is found below the
 * page head, the pass either calls InslinesToNextPg to split the problem onto the next page or
 * calls Insline and rescans the same page. Every edit is followed by a break because the loop
 * reads a cloned page taken before the edit. TailLineOfChoiceInPage and
 * TailLineOfSmallProblemInPage look ahead to decide whether the current block ends on this page.
 */
using System.Linq;
using System.Text.RegularExpressions;
using RalveTor;

namespace CWinktnEditdll {
  internal class ArrangeGTEC_MovingProblem : ArrangeEiken_Base {
    /// <summary>
    /// Claims only the GTECReformat_MovingProblem action; every other action value returns false.
    /// </summary>
    internal override bool IsMyName(CCalvifenEditAction act) {
      switch ( act) {
        case CCalvifenEditAction.GTECReformat_MovingProblem:
          return true;
        default:
          return false;
      }
    }
    /// <summary>
    /// IResult is set to RVOK before any check, so a book with no pages reports OK yet returns
    /// false. A book that is neither listening nor reading is left unchanged and still returns
    /// true. The passes run in order, each over the whole book, so later parts are scanned after
    /// earlier passes have already moved lines.
    /// </summary>
    internal override bool MyAction(CBook cbk, CCalvifenPram cpr) {
      cpr.IResult = RV.RVOK;
      if ( cbk.MaxPage() < 1) return false;
      if ( IsListening( cbk)) {
        MoveListeningPartA( cbk, cpr);
        MoveListeningPartCD( cbk, cpr);
      } else if ( IsReading( cbk)) {
        MovePartA( cbk, cpr); // A 文単語並べ替え
        MovePartB( cbk, cpr); // B 長文読解
        MovePartC( cbk, cpr); // C
      }
      return true;
    }
    /// <summary>
    /// Matches a whole part-header line: six leading whitespace characters, ',U3T', one whitespace
    /// character, ';,', one letter A to J, then optional trailing whitespace.
    /// </summary>
    readonly Regex RgxParts = new Regex( @"^\s{6},U3T\s;,[A-J]\s*$");
    /// <summary>
    /// Starting at page pg, pushes a page's first part-header line to the next page when it is not
    /// already the page's first line. The inner loop breaks after the first match, so at most one
    /// header per page is handled. Returns false when pg is outside 1..MaxPage.
    /// </summary>
    bool MovePart( CBook cbk, CCalvifenPram cpr, int pg) {
      if ( pg < 1 || pg > cbk.MaxPage()) return false;
      var cp = cpr.Clone();
      cp.EditMode = EditMode.Edit_InsertWordWrapWrite;
      cp.KindOfEditBook = CKindOfEditBook.Eiken;
      cp.Scroll = true;
      cp.ClearNextLinePosition( ALY_BOOK.ORG);
      cp.CurCl = 0;
      cp.LM = 0; cp.RM = cp.Cell; // 文字ポジション
      // CurPg is set one below pg because the outer loop pre-increments it.
      cp.CurPg = pg - 1;
      while ( ++cp.CurPg <= cbk.MaxPage()) {
        var cpg = cbk.ClonePage( cp.CurPg);
        string lin = string.Empty;
        // The pre-increment makes AutoPage the first line read. A null or empty line ends the
        // page, while whitespace-only lines are still scanned.
        cp.CurLn = cp.AutoPage - 1;
        while ( !string.IsNullOrEmpty( lin = cpg.GetLineString( ++cp.CurLn))) { // 行先へ
          if ( !string.IsNullOrWhiteSpace( lin)
                && RgxParts.Match( lin).Success) {
            if ( cp.CurLn != cp.AutoPage) InslinesToNextPg.InsertLine( cbk, cp);
            break;
          }
        }
      }
      return true;
    }
    /// <summary>
    /// Small-problem number line: two whitespace characters, '#', one or two letters A to J, '4',
    /// then two whitespace characters, e.g. '  #B4  ' or '  #AB4  '; '  ;A4  ' does not match
    /// because it uses ';'.
    /// </summary>
    readonly Regex RgxGTECSmallProblemNumber = new Regex( @"^\s{2}#[A-J]{1,2}4\s{2}");
    /// <summary>
    /// Reading part A pass, active from the ',U3T ;,A' header up to the ',U3T ;,B' header. Inside
    /// the part, a small-problem number or '  ;A4  ' line below the page head gets a line inserted
    /// when the line above is not blank. Otherwise it is pushed to the next page when its choices
    /// do not end on this page.
    /// </summary>
    bool MovePartA( CBook cbk, CCalvifenPram cpr) {
      // The clone keeps the caller's cpr unchanged, so each pass starts from the same settings.
      var cp = cpr.Clone();
      cp.EditMode = EditMode.Edit_InsertWordWrapWrite;
      cp.KindOfEditBook = CKindOfEditBook.Eiken;
      cp.Scroll = true;
      cp.ClearNextLinePosition( ALY_BOOK.ORG);
      cp.CurCl = 0;
      cp.LM = 0; cp.RM = cp.Cell; // 文字ポジション
      cp.CurPg = 0;
      // spc is not reset per page or after a break; it only holds the blank state of the last line
      // read.
      bool spc = false;
      bool fParStart = false; // 先頭Part位置 ,U3T ;,A
      bool fParEnd = false;
      while ( ++cp.CurPg <= cbk.MaxPage()) {
        var cpg = cbk.ClonePage( cp.CurPg);
        string lin = string.Empty;
        cp.CurLn = cp.AutoPage - 1;
        while ( !string.IsNullOrEmpty( lin = cpg.GetLineString( ++cp.CurLn))) { // 行先へ
          // fParEnd takes the previous line's blank state before spc is updated, so on a page's
          // first line it reflects the last line read in the earlier scan.
          fParEnd = spc;  //前の行が理想空行の判定
          if ( !( spc = string.IsNullOrWhiteSpace( lin))) {
            if ( !fParStart) {
              if ( lin.Contains( "      ,U3T ;,A  ")) {
                fParStart = true;
                // A header already at AutoPage stays where it is. Otherwise the part is split onto
                // the next page, and the scan breaks because cpg no longer matches the book.
                if ( cp.CurLn != cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp); // 問題が次頁へ分離
                  break;
                }
              }
            } else {
              if ( lin.Contains( "      ,U3T ;,B  ")) {
                fParStart = false;
                if ( cp.CurLn != cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp);
                  break;
                }
              } else if ( RgxGTECSmallProblemNumber.Match( lin).Success) {
                if ( cp.CurLn != cp.AutoPage) {
                  if ( !fParEnd) {
                    // Decrementing CurPg makes the outer loop's pre-increment rescan this same
                    // page after the insertion.
                    Insline.InsertLine( cbk, cp); --cp.CurPg; // paeg を減じる
                    break;
                  } else if ( !TailLineOfChoiceInPage( cbk, cp)) {
                    InslinesToNextPg.InsertLine( cbk, cp);
                    break;
                  }
                }
              } else if ( lin.Contains( "  ;A4  ")) {
                // Unlike the number branch, the look-ahead here has no AutoPage guard, so a '  ;A4
                // ' line at the page head is still checked by TailLineOfChoiceInPage.
                if ( !fParEnd && cp.CurLn > cp.AutoPage) {
                  Insline.InsertLine( cbk, cp); --cp.CurPg; // paeg を減じる
                  break;
                } else if ( !TailLineOfChoiceInPage( cbk, cp)) {
                  InslinesToNextPg.InsertLine( cbk, cp); // 問題が次頁へ分離
                  break;
                }
              }
            }
          }
        }
      }
      return true;
    }
    /// <summary>
    /// Reading part B pass, from the ',U3T ;,B' header up to any line containing ',U3T ;,C'. A
    /// small-problem number below the page head moves to the next page unless a RgxGTECContinuedNO
    /// line sat at this page's head. Failing that move, it gets a line inserted when no blank line
    /// precedes it. '  ;A4  ' lines follow the same insertion rule, and '  #FFFFFF' lines below the
    /// head are pushed to the next page.
    /// </summary>
    bool MovePartB( CBook cbk, CCalvifenPram cpr) {
      var cp = cpr.Clone();
      cp.EditMode = EditMode.Edit_InsertWordWrapWrite;
      cp.KindOfEditBook = CKindOfEditBook.Eiken;
      cp.Scroll = true;
      cp.ClearNextLinePosition( ALY_BOOK.ORG);
      cp.CurCl = 0;
      cp.LM = 0; cp.RM = cp.Cell; // 文字ポジション
      cp.CurPg = 0;
      bool fSDiv = false; // B内小問分割が可能か
      bool fEmpty = false;
      bool fParStart = false; // 開始Part位置
      bool fParEnd = false;   // 開いたPartNである場合。手前に次行かが入ってるか
      while ( ++cp.CurPg <= cbk.MaxPage()) {
        var cpg = cbk.ClonePage( cp.CurPg);
        string lin = string.Empty;
        cp.CurLn = cp.AutoPage - 1;
        // fSDiv is cleared for every page, so only a RgxGTECContinuedNO line met at this page's
        // AutoPage lets later small problems stay on the page.
        fSDiv = false;
        while ( !string.IsNullOrEmpty( lin = cpg.GetLineString( ++cp.CurLn))) { // 行先へ
          fParEnd = fEmpty;  //前の行が理想空行の判定
          if ( !( fEmpty = string.IsNullOrWhiteSpace( lin))) {
            if ( !fParStart) {
              if ( lin.Contains( "      ,U3T ;,B  ")) {
                fParStart = true;
                if ( cp.CurLn != cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp.Clone()); // 問題が次頁へ分離
                  break;
                }
              }
            } else {
              // No trailing spaces in this pattern, so any line holding ',U3T ;,C' ends the part.
              if ( lin.Contains( "      ,U3T ;,C")) { // ,C も包含
                fParStart = false;
                if ( cp.CurLn != cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp);
                  break;
                }
              } else if ( RgxGTECContinuedNO.Match( lin).Success) {
                if ( cp.CurLn > cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp);
                  fSDiv = true;   //小問分離最初と見なす。B最後が小問1行重度結果になるので
                  break;
                } else
                  fSDiv = true;
              } else if ( RgxGTECSmallProblemNumber.Match( lin).Success) {
                if ( !fSDiv && cp.CurLn > cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp);
                  break;
                }
                // Reached only at the page head or when fSDiv holds.
                if ( cp.CurLn != cp.AutoPage && !fParEnd) { // # の直前に空行がない
                  Insline.InsertLine( cbk, cp); --cp.CurPg; // paeg を減じる
                  break;
                }
              } else if ( lin.Contains( "  ;A4  ")) {
                if ( !fParEnd && cp.CurLn > cp.AutoPage) {
                  Insline.InsertLine( cbk, cp); --cp.CurPg; // paeg を減じる
                  break;
                }
              } else if ( lin.Contains( "  #FFFFFF") && cp.CurLn > cp.AutoPage) {
                InslinesToNextPg.InsertLine( cbk, cp);
                break;
              }
            }
          }
        }
      }
      return true;
    }
    /// <summary>
    /// Reading part C pass, from the ',U3T ;,C' header to the end of the book, since fParStart is
    /// never cleared here. Its number and '  ;A4  ' rules match part A. RgxGTECContinuedNO and '
    /// #FFFFFF' lines below the head are pushed to the next page.
    /// </summary>
    bool MovePartC( CBook cbk, CCalvifenPram cpr) {
      var cp = cpr.Clone();
      cp.EditMode = EditMode.Edit_InsertWordWrapWrite;
      cp.KindOfEditBook = CKindOfEditBook.Eiken;
      cp.Scroll = true;
      cp.ClearNextLinePosition( ALY_BOOK.ORG);
      cp.CurCl = 0;
      cp.LM = 0; cp.RM = cp.Cell; // 文字ポジション
      cp.CurPg = 0;
      bool spc = false;
      bool fParStart = false; // 開始Part位置
      bool fParEnd = false;   // 開いたPartNである場合。手前に次行かが入ってるか
      while ( ++cp.CurPg <= cbk.MaxPage()) {
        var cpg = cbk.ClonePage( cp.CurPg);
        string lin = string.Empty;
        cp.CurLn = cp.AutoPage - 1;
        while ( !string.IsNullOrEmpty( lin = cpg.GetLineString( ++cp.CurLn))) { // 行先へ
          fParEnd = spc;  //前の行が理想空行の判定
          if ( !( spc = string.IsNullOrWhiteSpace( lin))) {
            if ( !fParStart) {
              if ( lin.Contains( "      ,U3T ;,C  ")) {
                fParStart = true;
                if ( cp.CurLn != cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp.Clone());
                  break;
                }
              }
            } else {
              if ( RgxGTECContinuedNO.Match( lin).Success) {
                if ( cp.CurLn > cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp);
                  break;
                }
              } else if ( RgxGTECSmallProblemNumber.Match( lin).Success) {
                if ( cp.CurLn != cp.AutoPage) {
                  if ( !fParEnd) { // 前の行に文字列がある
                    Insline.InsertLine( cbk, cp); --cp.CurPg; // paeg を減じる
                    break;
                  } else if ( !TailLineOfChoiceInPage( cbk, cp)) {
                    InslinesToNextPg.InsertLine( cbk, cp);
                    break;
                  }
                }
              } else if ( lin.Contains( "  ;A4  ")) {
                if ( !fParEnd && cp.CurLn > cp.AutoPage) {
                  Insline.InsertLine( cbk, cp); --cp.CurPg; // paeg を減じる
                  break;
                } else if ( !TailLineOfChoiceInPage( cbk, cp)) {
                  InslinesToNextPg.InsertLine( cbk, cp); // 問題が次頁へ分離
                  break;
                }
              } else if ( lin.Contains( "  #FFFFFF")) {
                if ( cp.CurLn > cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp);
                  break;
                }
              } else if ( lin.Contains( "  #HHHHHH")     // very long
                          && cp.CurLn > cp.AutoPage
                          && cp.CurLn < cpg.MaxLine() - 1) {
                // CurLn is advanced so that InslinesToNextPg is called at the line following the
                // marker.
                ++cp.CurLn;
                InslinesToNextPg.InsertLine( cbk, cp); // Hの行を次頁行頭へ分離
                break;
              }
            }
          }
        }
      }
      return true;
    }
    /// <summary>
    /// Listening part A pass, from the ',U3T ;,A' header to the end of the book. A ',U3T ;,B' line
    /// only triggers a push and does not end the part. '  #A4  ' would also match
    /// RgxGTECSmallProblemNumber, so this earlier branch always pushes a first problem found below
    /// the head, leaving the regex branch for later numbers.
    /// </summary>
    bool MoveListeningPartA( CBook cbk, CCalvifenPram cpr) {
      var cp = cpr.Clone();
      cp.EditMode = EditMode.Edit_InsertWordWrapWrite;
      cp.KindOfEditBook = CKindOfEditBook.Eiken;
      cp.Scroll = true;
      cp.ClearNextLinePosition( ALY_BOOK.ORG);
      cp.CurCl = 0;
      cp.LM = 0; cp.RM = cp.Cell; // 文字ポジション
      cp.CurPg = 0;
      bool fEmpty = false;
      bool fParStart = false; // 先頭Part位置 ,U3T ;,A
      bool fParEnd = false;   // 2022 付加 空行差し込み
      while ( ++cp.CurPg <= cbk.MaxPage()) {
        var cpg = cbk.ClonePage( cp.CurPg);
        string lin = string.Empty;
        cp.CurLn = cp.AutoPage - 1;
        while ( !string.IsNullOrEmpty( lin = cpg.GetLineString( ++cp.CurLn))) { // 行先へ
          fParEnd = fEmpty;  //前の行が理想空行の判定
          if ( !( fEmpty = string.IsNullOrWhiteSpace( lin))) {
            if ( !fParStart) {
              if ( lin.Contains( "      ,U3T ;,A  ")) {
                fParStart = true;
                if ( cp.CurLn != cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp); // 問題が次頁へ分離
                  break;
                }
              }
            } else {
              if ( lin.Contains( "      ,U3T ;,B")) {
                if ( cp.CurLn != cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp);
                  break;
                }
              } else if ( lin.Contains( "  #A4  ")) {
                if ( cp.CurLn > cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp);
                  break;
                }
              } else if ( RgxGTECSmallProblemNumber.Match( lin).Success) {
                // The problem moves when no further number line follows on this page and the next
                // page's head has no leading space, as judged by TailLineOfSmallProblemInPage.
                if ( !TailLineOfSmallProblemInPage( cbk, cp) && cp.CurLn > cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp);
                  break;
                }
                if ( cp.CurLn != cp.AutoPage && !fParEnd) { // 前の行に文字列がある
                  Insline.InsertLine( cbk, cp); --cp.CurPg; // paeg を減じる
                  break;
                }
              }
            }
          }
        }
      }
      return true;
    }
    /// <summary>
    /// Listening parts C and D. Before the ',U3T ;,C' header, a ',U3T ;,B  ' header below the page
    /// head is pushed to the next page without starting the part. Once started, the part never
    /// ends: ',U3T ;,D' and RgxGTECContinuedNO lines are pushed, number lines move when their
    /// choices run past the page, and lines with no blank above get an insertion.
    /// </summary>
    bool MoveListeningPartCD( CBook cbk, CCalvifenPram cpr) {
      var cp = cpr.Clone();
      cp.EditMode = EditMode.Edit_InsertWordWrapWrite;
      cp.KindOfEditBook = CKindOfEditBook.Eiken;
      cp.Scroll = true;
      cp.ClearNextLinePosition( ALY_BOOK.ORG);
      cp.CurCl = 0;
      cp.LM = 0; cp.RM = cp.Cell; // 文字ポジション
      cp.CurPg = 0;
      bool fEmpty = false;
      bool fParStart = false; // 先頭Part位置
      bool fParEnd = false;   // 開いたPartNである場合。手前に次行かが入ってるか
      while ( ++cp.CurPg <= cbk.MaxPage()) {
        var cpg = cbk.ClonePage( cp.CurPg);
        string lin = string.Empty;
        cp.CurLn = cp.AutoPage - 1;
        while ( !string.IsNullOrEmpty( lin = cpg.GetLineString( ++cp.CurLn))) { // 行先へ
          fParEnd = fEmpty;  //前の行が理想空行の判定
          if ( !( fEmpty = string.IsNullOrWhiteSpace( lin))) {
            if ( !fParStart) {
              if ( lin.Contains( "      ,U3T ;,B  ")) {
                if ( cp.CurLn != cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp);
                  break;
                }
              } else if ( lin.Contains( "      ,U3T ;,C  ")) {
                fParStart = true;
                if ( cp.CurLn != cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp); // 問題が次頁へ分離
                  break;
                }
              }
            } else {
              if ( lin.Contains( "      ,U3T ;,D")) {
                if ( cp.CurLn != cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp);
                  break;
                }
              } else if ( RgxGTECContinuedNO.Match( lin).Success) {
                if ( cp.CurLn > cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp);
                  break;
                }
              } else if ( RgxGTECSmallProblemNumber.Match( lin).Success) {
                // The look-ahead runs before the AutoPage test, so it is evaluated even for a line
                // at the page head.
                if ( !TailLineOfChoiceInPage( cbk, cp) && cp.CurLn > cp.AutoPage) {
                  InslinesToNextPg.InsertLine( cbk, cp);
                  break;
                }
                if ( cp.CurLn != cp.AutoPage && !fParEnd) { // 前の行に文字列がある
                  Insline.InsertLine( cbk, cp); --cp.CurPg; // paeg を減じる
                  break;
                }
              } else if ( lin.Contains( "  ;A4  ")) {
                if ( !fParEnd && cp.CurLn > cp.AutoPage) {
                  Insline.InsertLine( cbk, cp); --cp.CurPg; // paeg を減じる
                  break;
                }
              }
            }
          }
        }
      }
      return true;
    }
    /// <summary>
    /// 選択肢で次頁分割一括可能判定
    /// </summary>
    /// <param name="cbk"></param>
    /// <param name="cpr"></param>
    /// <returns></returns>
    bool TailLineOfChoiceInPage( CBook cbk, CCalvifenPram cpr) {
      // Searches from the line after CurLn for a non-blank line starting with '  ;D4' and returns
      // false if none is on this page. Lines after it with exactly five leading spaces count as
      // continuation of that choice. A blank line or a different indent ends the choice on this
      // page, giving true. If the page runs out while still at five spaces, the next page's
      // AutoPage line decides the result.
      var cp = cpr.Clone();
      string lin = string.Empty;
      int iIndexOfD = -1; // choice Tail
      var cpg = cbk.ClonePage( cp.CurPg);
      while ( !string.IsNullOrEmpty( lin = cpg.GetLineString( ++cp.CurLn))) {    // 行先へ
        if ( !string.IsNullOrWhiteSpace( lin)
              && ( iIndexOfD = lin.IndexOf( "  ;D4")) == 0) break;
      }
      // Example: lines '  ;D4 cat' and '     dog' are followed by the page end, and the next
      // page's head has five leading spaces. iSC stays 5 and the head also has 5, so the result is
      // false and the caller moves the problem.
      if ( iIndexOfD != 0) return false;
      int iSC = 5;                   // 空白の数
      while ( iSC == 5 && !string.IsNullOrEmpty( lin = cpg.GetLineString( ++cp.CurLn))) {
        if ( string.IsNullOrWhiteSpace( lin)) // 空白行か
          return true;
        iSC = lin.TakeWhile( d => d == ' ').Count();
      }
      if ( iSC == 5) {  // 存在しない次行。見つかった行が5個空白行なら、次行はあるということ
        // A whitespace-only, empty or null next-page head means the choice ended with this page.
        if ( string.IsNullOrWhiteSpace( lin = cbk.GetLineString( cp.CurPg + 1, cp.AutoPage))) return true;
        if ( lin.TakeWhile( d => d == ' ').Count() == 5) return false;  // 5と見なせる次頁先頭
      }
      return true;
    }
    /// <summary>
    /// 小問の場合、次頁分割一括可能判定
    /// </summary>
    /// <param name="cbk"></param>
    /// <param name="cpr"></param>
    /// <returns></returns>
    bool TailLineOfSmallProblemInPage( CBook cbk, CCalvifenPram cpr) {
      // Returns true when another small-problem number line follows on this page, or when the next
      // page's AutoPage line is blank or indented. Returns false only when that head line starts
      // in column 0.
      var cp = cpr.Clone();
      string lin = string.Empty;
      bool flg = false; // Small Problem Tail
      var cpg = cbk.ClonePage( cp.CurPg);
      while ( !string.IsNullOrEmpty( lin = cpg.GetLineString( ++cp.CurLn))) {    // 行先へ
        if ( !string.IsNullOrWhiteSpace( lin)
              && ( flg = RgxGTECSmallProblemNumber.Match( lin).Success)) break;   // 3. A4 B4
      }
      if ( flg) return true;
      if ( string.IsNullOrWhiteSpace( lin = cbk.GetLineString( cp.CurPg + 1, cp.AutoPage))) return true;
      if ( lin.TakeWhile( d => d == ' ').Count() == 0) return false;  // 0行頭空白 行頭様式で次頁先頭
      return true;
    }
  }
}
