/*
 * Search-and-replace for swd, split at its first 'a' into a search part and an insert part.
 * CJumpInBook_SearchReplaceWord handles one hit at the cursor: SearchWord with
 * SearchWordReplaceWord must report the cursor position, and then the insert part is typed there
 * through CEditLine. The page-wide classes find hits with backward SearchWordBackwardInPage calls
 * and run CJumpInBook_SearchReplaceWord on each one. The book-wide classes run the page-wide ones
 * page by page, from the last page down to the current one or from the current page down to page
 * 1. Every JumpInBook here returns cpg unchanged.
 */
using System;
using System.Linq;

namespace CWinktnEditdll
{
    /// <summary>
    /// Pdfのユニコードによる置き換えを行う
    /// </summary>
    class CJumpInBook_SearchReplaceWord : CJumpInBook_Base
    {
        internal override bool IsMyName( CCalvifenEditAction act )
        {
            if ( act != CCalvifenEditAction.SearchWordReplaceWord )
            {
                return false;
            }
            return true;
        }

        internal override RalveTor.CPage JumpInBook( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0 )
        {
            return cpg;
        }

        /// <summary>
        /// 操作:
        /// Ctrl+E：一つ前の文字を削除し、同じ位置に対して置き換えを行う
        /// </summary>
        /// <param name="cbk"></param>
        /// <param name="cpg"></param>
        /// <param name="cpr"></param>
        /// <param name="swd"></param>
        /// <returns></returns>
        internal override RalveTor.CPage SearchWord( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, string swd )
        {
            if ( String.IsNullOrWhiteSpace( swd ) )
            {
                return cpg;
            }
            string rswd = swd;
            string iswd = null;
            // Only the first 'a' splits, so "xayaz" gives search part "x" and insert part "yaz".
            // Without an 'a' the insert part stays null and only the search step runs.
            if ( swd.Contains( 'a' ) )
            {
                rswd = new String( swd.TakeWhile( d => d != 'a' ).ToArray() );
                iswd = new String( swd.SkipWhile( d => d != 'a' ).Skip( 1 ).ToArray() );
            }

            cbk.CopyPage( cpr.CurPg, cpg );
            CCalvifenPram wpr = cpr.Clone();
            // Clamps the clone's column into LM .. RM - 1 before searching.
            if ( wpr.CurCl < wpr.LM )
            {
                wpr.CurCl = wpr.LM;
            }
            if ( wpr.CurCl >= wpr.RM )
            {
                wpr.CurCl = wpr.RM - 1;
            }
            // Stops unless the search reports exactly the cursor position, packed as page * 10000
            // + line * 100 + column. The right-hand side is evaluated after the call.
            if ( CalvifenSearchWord.SearchWord( CCalvifenEditAction.SearchWordReplaceWord, cbk, wpr, rswd ) != wpr.CurPg * 10000 + wpr.CurLn * 100 + wpr.CurCl )
            {
                return cpg;
            }
            cpg = cbk.ClonePage( cpr.CurPg );
            if ( !String.IsNullOrWhiteSpace( iswd ) )
            {
                // Insertion moves wpr only, so cpr's cursor does not follow the typed characters.
                wpr.EditMode = RalveTor.EditMode.Edit_InsertWordWrapWrite;
                CEditLine wel = new CEditLine();
                foreach ( char c in iswd )
                {
                    int wl = wpr.CurLn;
                    cpg = wel.EditChar( cbk, cpg, wpr, c );
                    // When typing a space moves wpr to another line, the space is typed a second
                    // time and the column is stepped back by one.
                    if ( wl != wpr.CurLn && c == ' ' )
                    {
                        cpg = wel.EditChar( cbk, cpg, wpr, c );
                        wpr.CurCl--;
                    }
                }
                // The edited page goes to cbk.CopyPage under wpr.CurPg. The page for cpr.CurPg is
                // then cloned from the book for SetFromPage.
                cbk.CopyPage( wpr.CurPg, cpg );
            }
            cpg = cbk.ClonePage( cpr.CurPg );
            return cpr.SetFromPage( cpg );
        }

        #region バージョン情報
        /***************************************
Version="1.0.1400" 2019/10/02
***************************************/
        #endregion
    }
    /// <summary>
    /// Pdfのユニコードによる置き換えを行う
    /// </summary>
    class CJumpInBook_SearchReplaceWordInPage : CJumpInBook_Base
    {
        internal override bool IsMyName( CCalvifenEditAction act )
        {
            if ( act != CCalvifenEditAction.SearchWordReplaceWordForwardInPage )
            {
                return false;
            }
            return true;
        }

        internal override RalveTor.CPage JumpInBook( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0 )
        {
            return cpg;
        }

        internal override RalveTor.CPage SearchWord( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, string swd )
        {
            // Needs the cursor on line AutoPage or later, plus a non-blank search part and a
            // non-blank insert part. A swd without 'a' leaves iswd null and returns here.
            if ( cpr.CurLn < cpr.AutoPage )
            {
                return cpg;
            }
            if ( String.IsNullOrWhiteSpace( swd ) )
            {
                return cpg;
            }
            string rswd = swd;
            string iswd = null;
            if ( swd.Contains( 'a' ) )
            {
                rswd = new String( swd.TakeWhile( d => d != 'a' ).ToArray() );
                iswd = new String( swd.SkipWhile( d => d != 'a' ).Skip( 1 ).ToArray() );
            }
            if ( String.IsNullOrWhiteSpace( rswd ) )
            {
                return cpg;
            }
            if ( String.IsNullOrWhiteSpace( iswd ) )
            {
                return cpg;
            }

            cbk.CopyPage( cpr.CurPg, cpg );
            CCalvifenPram wpr = cpr.Clone();
            if ( wpr.CurCl < wpr.LM )
            {
                wpr.CurCl = wpr.LM;
            }
            if ( wpr.CurCl >= wpr.RM )
            {
                wpr.CurCl = wpr.RM - 1;
            }

            //最後から及びカレントを超えて置換する
            CJumpInBook_SearchReplaceWord wsr = new CJumpInBook_SearchReplaceWord();
            int wf = wpr.CurPg * 10000 + wpr.CurLn * 100 + wpr.CurCl;
            // The backward search starts at column RM - 1 of the page's last line. Hits are
            // handled from the end of the page towards the cursor, so each replacement comes after
            // all later hits are done.
            wpr.CurLn = cbk.PageLine( wpr.CurPg ) - 1;
            wpr.CurCl = wpr.RM - 1;
            int wr = CalvifenSearchWord.SearchWord( CCalvifenEditAction.SearchWordBackwardInPage, cbk, wpr, rswd );
            while ( wr >= 0 )
            {
                // A hit before the cursor, such as 30420 against 30512, ends the loop.
                if ( wr < wf )
                {
                    break;
                }
                wpr.CurCl = wr % 100;
                wpr.CurLn = ( wr % 10000 ) / 100;
                // A clone is passed so the per-hit edit cannot move wpr's search position.
                cpg = wsr.SearchWord( cbk, cpg, wpr.Clone(), swd );
                // Steps one column back before the next search, wrapping to column RM - 1 of the
                // previous line. Going above the cursor's line ends the loop.
                if ( --wpr.CurCl < wpr.LM )
                {
                    wpr.CurCl = wpr.RM - 1;
                    if ( --wpr.CurLn < cpr.CurLn )
                    {
                        break;
                    }
                }
                wr = CalvifenSearchWord.SearchWord( CCalvifenEditAction.SearchWordBackwardInPage, cbk, wpr, rswd );
            }
            // A negative search result returns the page from the last per-hit edit without
            // SetFromPage. The break paths reload the page and call SetFromPage.
            if ( wr < 0 )
            {
                return cpg;
            }
            cpg = cbk.ClonePage( cpr.CurPg );
            return cpr.SetFromPage( cpg );
        }

        #region バージョン情報
        /***************************************
Version="1.0.1400" 2019/10/02
***************************************/
        #endregion
    }
    /// <summary>
    /// Pdfのユニコードによる置き換えを行う
    /// </summary>
    class CJumpInBook_SearchReplaceWordBackwardInPage : CJumpInBook_Base
    {
        internal override bool IsMyName( CCalvifenEditAction act )
        {
            if ( act != CCalvifenEditAction.SearchWordReplaceWordBackwardInpage )
            {
                return false;
            }
            return true;
        }

        internal override RalveTor.CPage JumpInBook( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0 )
        {
            return cpg;
        }

        internal override RalveTor.CPage SearchWord( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, string swd )
        {
            if ( cpr.CurLn < cpr.AutoPage )
            {
                return cpg;
            }
            if ( String.IsNullOrWhiteSpace( swd ) )
            {
                return cpg;
            }
            string rswd = swd;
            string iswd = null;
            if ( swd.Contains( 'a' ) )
            {
                rswd = new String( swd.TakeWhile( d => d != 'a' ).ToArray() );
                iswd = new String( swd.SkipWhile( d => d != 'a' ).Skip( 1 ).ToArray() );
            }
            if ( String.IsNullOrWhiteSpace( rswd ) )
            {
                return cpg;
            }
            if ( String.IsNullOrWhiteSpace( iswd ) )
            {
                return cpg;
            }

            cbk.CopyPage( cpr.CurPg, cpg );
            CCalvifenPram wpr = cpr.Clone();
            // Starts one column left of the cursor, wrapping to RM - 1 of the previous line. From
            // column LM of line AutoPage nothing lies before the cursor, so cpg is returned.
            if ( --wpr.CurCl < wpr.LM )
            {
                wpr.CurCl = wpr.RM - 1;
                if ( --wpr.CurLn < wpr.AutoPage )
                {
                    return cpg;
                }
            }
            if ( wpr.CurCl < wpr.LM )
            {
                wpr.CurCl = wpr.LM;
            }
            if ( wpr.CurCl >= wpr.RM )
            {
                wpr.CurCl = wpr.RM - 1;
            }

            //最後から及びカレントを超えて置換する
            CJumpInBook_SearchReplaceWord wsr = new CJumpInBook_SearchReplaceWord();
            int wr = CalvifenSearchWord.SearchWord( CCalvifenEditAction.SearchWordBackwardInPage, cbk, wpr, rswd );
            // Each hit from there back to line AutoPage is replaced, nearest first. The loop stops
            // on a result of zero or less, or when stepping above AutoPage.
            while ( wr > 0 )
            {
                wpr.CurCl = wr % 100;
                wpr.CurLn = ( wr % 10000 ) / 100;
                cpg = wsr.SearchWord( cbk, cpg, wpr.Clone(), swd );
                if ( --wpr.CurCl < wpr.LM )
                {
                    wpr.CurCl = wpr.RM - 1;
                    if ( --wpr.CurLn < wpr.AutoPage )
                    {
                        break;
                    }
                }
                wr = CalvifenSearchWord.SearchWord( CCalvifenEditAction.SearchWordBackwardInPage, cbk, wpr, rswd );
            }
            // After the loop the page is reloaded and passed to SetFromPage on every path.
            cpg = cbk.ClonePage( cpr.CurPg );
            return cpr.SetFromPage( cpg );
        }

        #region バージョン情報
        /***************************************
Version="1.0.1400" 2019/10/02
***************************************/
        #endregion
    }
    /// <summary>
    /// Pdfのユニコードによる置き換えを行う
    /// </summary>
    class CJumpInBook_SearchReplaceWordInBook : CJumpInBook_Base
    {
        internal override bool IsMyName( CCalvifenEditAction act )
        {
            if ( act != CCalvifenEditAction.SearchWordReplaceWordForward )
            {
                return false;
            }
            return true;
        }

        internal override RalveTor.CPage JumpInBook( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0 )
        {
            return cpg;
        }

        internal override RalveTor.CPage SearchWord( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, string swd )
        {
            if ( cpr.CurLn < cpr.AutoPage )
            {
                return cpg;
            }
            if ( String.IsNullOrWhiteSpace( swd ) )
            {
                return cpg;
            }
            string rswd = swd;
            string iswd = null;
            if ( swd.Contains( 'a' ) )
            {
                rswd = new String( swd.TakeWhile( d => d != 'a' ).ToArray() );
                iswd = new String( swd.SkipWhile( d => d != 'a' ).Skip( 1 ).ToArray() );
            }
            if ( String.IsNullOrWhiteSpace( rswd ) )
            {
                return cpg;
            }
            if ( String.IsNullOrWhiteSpace( iswd ) )
            {
                return cpg;
            }

            cbk.CopyPage( cpr.CurPg, cpg );
            CCalvifenPram wpr = cpr.Clone();
            if ( wpr.CurCl < wpr.LM )
            {
                wpr.CurCl = wpr.LM;
            }
            if ( wpr.CurCl >= wpr.RM )
            {
                wpr.CurCl = wpr.RM - 1;
            }

            //最後から及びカレントを超えて置換する
            CJumpInBook_SearchReplaceWordInPage wsp = new CJumpInBook_SearchReplaceWordInPage();
            // Pages are processed from the last page down to the current one.
            wpr.CurPg = cbk.MaxPage();
            while ( wpr.CurPg >= cpr.CurPg )
            {
                // The current page starts at cpr's own cursor, so only hits at or after it are
                // replaced. Later pages start at line AutoPage, column LM, which covers the whole
                // page from there.
                if ( wpr.CurPg == cpr.CurPg )
                {
                    wpr = cpr.Clone();
                }
                else
                {
                    wpr.CurLn = wpr.AutoPage;
                    wpr.CurCl = wpr.LM;
                }
                // Each page is cloned fresh from the book, and the page-wide call's return value
                // is dropped. The page returned at the end comes from ClonePage below.
                cpg = cbk.ClonePage( wpr.CurPg );
                wsp.SearchWord( cbk, cpg, wpr, swd );
                wpr.CurPg--;
            }
            cpg = cbk.ClonePage( cpr.CurPg );
            return cpr.SetFromPage( cpg );
        }

        #region バージョン情報
        /***************************************
Version="1.0.1400" 2019/10/02
***************************************/
        #endregion
    }

    /// <summary>
    /// Pdfのユニコードによる置き換えを行う
    /// </summary>
    class CJumpInBook_SearchReplaceWordBackwardInBook : CJumpInBook_Base
    {
        internal override bool IsMyName( CCalvifenEditAction act )
        {
            if ( act != CCalvifenEditAction.SearchWordReplaceWordBackward )
            {
                return false;
            }
            return true;
        }

        internal override RalveTor.CPage JumpInBook( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0 )
        {
            return cpg;
        }

        internal override RalveTor.CPage SearchWord( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, string swd )
        {
            if ( cpr.CurLn < cpr.AutoPage )
            {
                return cpg;
            }
            if ( String.IsNullOrWhiteSpace( swd ) )
            {
                return cpg;
            }
            string rswd = swd;
            string iswd = null;
            if ( swd.Contains( 'a' ) )
            {
                rswd = new String( swd.TakeWhile( d => d != 'a' ).ToArray() );
                iswd = new String( swd.SkipWhile( d => d != 'a' ).Skip( 1 ).ToArray() );
            }
            if ( String.IsNullOrWhiteSpace( rswd ) )
            {
                return cpg;
            }
            if ( String.IsNullOrWhiteSpace( iswd ) )
            {
                return cpg;
            }

            cbk.CopyPage( cpr.CurPg, cpg );
            CCalvifenPram wpr = cpr.Clone();
            if ( wpr.CurCl < wpr.LM )
            {
                wpr.CurCl = wpr.LM;
            }
            if ( wpr.CurCl >= wpr.RM )
            {
                wpr.CurCl = wpr.RM;
            }

            //最後から及びカレントを超えて置換する
            CJumpInBook_SearchReplaceWordBackwardInPage wsb = new CJumpInBook_SearchReplaceWordBackwardInPage();
            // Pages run from the current page down to page 1. On the current page the search
            // starts at cpr's cursor.
            while ( wpr.CurPg >= 1 )
            {
                if ( wpr.CurPg == cpr.CurPg )
                {
                    wpr = cpr.Clone();
                }
                else
                {
                    wpr.CurLn = cbk.PageLine( wpr.CurPg ) - 1;
                    // Column RM rather than RM - 1, because the page-wide backward replace steps
                    // one column left before its first search. The scan therefore starts at RM - 1
                    // of the last line.
                    wpr.CurCl = wpr.RM;
                }
                cpg = cbk.ClonePage( wpr.CurPg );
                wsb.SearchWord( cbk, cpg, wpr, swd );
                wpr.CurPg--;
            }
            cpg = cbk.ClonePage( cpr.CurPg );
            return cpr.SetFromPage( cpg );
        }

        #region バージョン情報
        /***************************************
Version="1.0.1400" 2019/10/02
***************************************/
        #endregion
    }
}
