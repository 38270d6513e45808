/*
 * Page and line jumps inside a book, one CJumpInBook_Base subclass per edit action. IsMyName
 * returns true only for the class's own CCalvifenEditAction value, and JumpInBook performs the
 * move. Most jumps run in the same order. ToSinglePage is applied to the working page, then
 * cbk.CopyPage gets it under the old CurPg. PushPLC records the old position when the page really
 * changes. Then cpr gets the new CurPg, CurLn and CurCl, cbk.ClonePage fetches the new page, and
 * cpr.SetFromPage is called on it. The problem-page searches run on a clone of cpr, so cpr only
 * changes once a target is found.
 */
using System;
using System.Text.RegularExpressions;

namespace CWinktnEditdll
{
    /// <summary>
    /// Ctrl+HOME 最初のページに戻る
    /// </summary>
    class CJumpInBook_TopPage : CJumpInBook_Base
    {
        internal override bool IsMyName( CCalvifenEditAction act )
        {
            if ( act != CCalvifenEditAction.TopPageInBook )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 操作：
        /// Ctrl+HOME
        /// </summary>
        /// <param name="cbk"></param>
        /// <param name="cpg"></param>
        /// <param name="cpr"></param>
        /// <param name="jn"></param>
        /// <returns></returns>
        internal override RalveTor.CPage JumpInBook( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0 )
        {
            // ToSinglePage runs before CopyPage, so the page handed to the book under the old
            // CurPg is the one ToSinglePage returned.
            cpg = ToSinglePage( cbk, cpg, cpr );
            cbk.CopyPage( cpr.CurPg, cpg );
            // If already on page 1, nothing is pushed and the page is not reloaded. The cursor
            // still moves to line AutoPage, column LM below.
            if ( cpr.CurPg > 1 )
            {
                PushPLC( cpr );
                cpr.CurPg = 1;
                cpg = cbk.ClonePage( cpr.CurPg );
            }
            cpr.CurLn = cpr.AutoPage;
            cpr.CurCl = cpr.LM;
            // The caller gets whatever SetFromPage returns for the page now current, not cpg
            // itself.
            return cpr.SetFromPage( cpg );
        }
        #region バージョン情報
        /***************************************
Version="1.0.1000" 2019/06/18
***************************************/
        #endregion
    }

    /// <summary>
    /// Ctrl+End ブック最後のページに該当行にジャンプ
    /// </summary>
    class CJumpInBook_LastPage : CJumpInBook_Base
    {
        internal override bool IsMyName( CCalvifenEditAction act )
        {
            if ( act != CCalvifenEditAction.LastPageInBook )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 操作：
        /// Ctrl+End
        /// </summary>
        /// <param name="cbk"></param>
        /// <param name="cpg"></param>
        /// <param name="cpr"></param>
        /// <param name="jn"></param>
        /// <returns></returns>
        internal override RalveTor.CPage JumpInBook( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0 )
        {
            cpg = ToSinglePage( cbk, cpg, cpr );
            cbk.CopyPage( cpr.CurPg, cpg );
            // PushPLC runs only when the jump really leaves the current page. Jumping from the
            // last page records nothing.
            if ( cpr.CurPg < cbk.MaxPage() )
            {
                PushPLC( cpr );
            }
            cpr.CurPg = cbk.MaxPage();
            // The last page may pass IsSpacesPage(AutoPage, false), have Edel() false and not be
            // page 1. Then cbk.MinusPage is called once and CurPg is re-read from MaxPage. The
            // test is not repeated, so at most one such trailing page is handled per jump.
            if ( cbk.NthPage( cpr.CurPg ).IsSpacesPage( cpr.AutoPage, false )
                && !cbk.NthPage( cpr.CurPg ).Edel() && cpr.CurPg > 1 )
            {
                cbk.MinusPage();
                cpr.CurPg = cbk.MaxPage();

            }
            // The page is cloned after the possible MinusPage, so it matches the final CurPg.
            cpg = cbk.ClonePage( cpr.CurPg );
            cpr.CurLn = cpr.AutoPage;
            cpr.CurCl = cpr.LM;
            return cpr.SetFromPage( cpg );
        }
        #region バージョン情報
        /***************************************
Version="1.0.1000" 2019/06/18
***************************************/
        #endregion
    }

    /// <summary>
    /// Ctrl+HOME/END 最初のページ/最後のページに戻る
    /// </summary>
    class CJumpInBook_TopOrLastPage : CJumpInBook_Base
    {
        internal override bool IsMyName( CCalvifenEditAction act )
        {
            if ( act != CCalvifenEditAction.TopOrLastPageInBook )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 操作：
        /// Ctrl+HOME/END
        /// プレスリーダーにおける「AltからのWindows」
        /// </summary>
        /// <param name="cbk"></param>
        /// <param name="cpg"></param>
        /// <param name="cpr"></param>
        /// <param name="jn"></param>
        /// <returns></returns>
        internal override RalveTor.CPage JumpInBook( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0 )
        {
            cpg = ToSinglePage( cbk, cpg, cpr );
            cbk.CopyPage( cpr.CurPg, cpg );
            // Nothing is pushed from page 1 or from the last page, only from pages strictly
            // between them.
            if ( cpr.CurPg > 1 && cpr.CurPg < cbk.MaxPage() )
            {
                PushPLC( cpr );
            }
            // Toggle: any page other than the last goes to the last, and the last goes to page 1.
            // With 10 pages, 4 goes to 10, 10 goes to 1, and 1 goes to 10. A one-page book stays
            // on page 1.
            cpr.CurPg = cpr.CurPg != cbk.MaxPage() ? cbk.MaxPage() : 1;
            // The CurPg == MaxPage guard limits the trailing-page check to jumps that land on the
            // last page. CurPg > 1 keeps a one-page book out of it.
            if ( cpr.CurPg == cbk.MaxPage()
                && cbk.NthPage( cpr.CurPg ).IsSpacesPage( cpr.AutoPage, false )
                && !cbk.NthPage( cpr.CurPg ).Edel() && cpr.CurPg > 1 )
            {
                cbk.MinusPage();
                cpr.CurPg = cbk.MaxPage();

            }

            cpg = cbk.ClonePage( cpr.CurPg );
            cpr.CurLn = cpr.AutoPage;
            cpr.CurCl = cpr.LM;
            return cpr.SetFromPage( cpg );
        }
        #region バージョン情報
        /***************************************
Version="1.0.1000" 2019/06/18
***************************************/
        #endregion
    }

    /// <summary>
    /// ページ内の最初の行/最後の行に戻る
    /// </summary>
    class CJumpInBook_TopOrLastLineInPage : CJumpInBook_Base
    {
        internal override bool IsMyName( CCalvifenEditAction act )
        {
            if ( act != CCalvifenEditAction.TopOrLastLineInPage )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 操作：
        /// F1/F2
        /// </summary>
        /// <param name="cbk"></param>
        /// <param name="cpg"></param>
        /// <param name="cpr"></param>
        /// <param name="jn"></param>
        /// <returns></returns>
        internal override RalveTor.CPage JumpInBook( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0 )
        {
            // Only the cursor moves here. There is no CopyPage, PushPLC or page reload, and cpg is
            // returned without SetFromPage.
            cpg = ToSinglePage( cbk, cpg, cpr );

            // A cursor exactly on the last cell of the last line goes to line AutoPage, column LM.
            // Any other position, including the first cell, goes to the end.
            if ( cpr.CurLn == LastLineInPage( cpg, cpr )
                && cpr.CurCl == LastCellInLine( cpg, cpr ) )
            {
                cpr.CurLn = cpr.AutoPage;
                cpr.CurCl = cpr.LM;
            }
            else
            {
                cpr.CurLn = LastLineInPage( cpg, cpr );
                // This runs after CurLn has been set, so LastCellInLine sees the new CurLn in cpr.
                cpr.CurCl = LastCellInLine( cpg, cpr );
            }
            return cpg;
        }

        #region バージョン情報
        /***************************************
Version="1.0.1000" 2019/06/18
***************************************/
        #endregion

    }

    /// <summary>
    /// スタックに積まれている　ページ/行に移動する
    /// </summary>
    class CJumpInBook_JumpInStack : CJumpInBook_Base
    {
        internal override bool IsMyName( CCalvifenEditAction act )
        {
            if ( act != CCalvifenEditAction.JumpToPageLineInStack )
            {
                return false;
            }
            return true;
        }

        internal override RalveTor.CPage JumpInBook( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0 )
        {
            cpg = ToSinglePage( cbk, cpg, cpr );
            cbk.CopyPage( cpr.CurPg, cpg );
            // The page is reloaded only when PopPLC returns true. Otherwise the current page goes
            // through SetFromPage as it is.
            if ( PopPLC( cpr ) )
            {
                cpg = cbk.ClonePage( cpr.CurPg );
            }
            return cpr.SetFromPage( cpg );
        }
        #region バージョン情報
        /***************************************
Version="1.0.1000" 2019/06/18
***************************************/
        #endregion
    }

    /// <summary>
    /// CurPg, CurLnの変更
    /// </summary>
    class CJumpInBook_ToPageLineOfChangeContent : CJumpInBook_Base
    {
        internal override bool IsMyName( CCalvifenEditAction act )
        {
            if ( act != CCalvifenEditAction.JumpToPageLineOfChangeContent )
            {
                return false;
            }
            return true;
        }

        internal override RalveTor.CPage JumpInBook( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0 )
        {
            // IResult packs page and line as page * 100 + line, so the line part must stay below
            // 100. Zero or negative leaves everything unchanged.
            if ( cpr.IResult <= 0 )
            {
                return cpg;
            }
            // Example: IResult 1203 gives pgno 12 and lnno 3.
            int pgno = cpr.IResult / 100;
            int lnno = cpr.IResult % 100;

            if ( pgno < 1 || pgno > cbk.MaxPage() )
            {
                return cpg;
            }
            // The line must lie in AutoPage <= lnno < MaxLine() of the target page. An
            // out-of-range page or line returns cpg with nothing changed.
            if ( lnno < cpr.AutoPage || lnno >= cbk.NthPage( pgno ).MaxLine() )
            {
                return cpg;
            }
            // Same page, different line: the position is pushed and only CurLn and CurCl change,
            // with no CopyPage, reload or SetFromPage. Same page and same line falls through to
            // the full page switch below.
            if ( cpr.CurPg == pgno && cpr.CurLn != lnno )
            {
                PushPLC( cpr );
                cpr.CurLn = lnno;
                cpr.CurCl = cpr.LM;
                return cpg;
            }

            cbk.CopyPage( cpr.CurPg, cpg );
            cpg = ToSinglePage( cbk, cpg, cpr );
            PushPLC( cpr );
            cpr.CurPg = pgno;
            cpr.CurLn = lnno;
            cpr.CurCl = cpr.LM;
            cpg = cbk.ClonePage( cpr.CurPg );
            return cpr.SetFromPage( cpg );
        }
        #region バージョン情報
        /***************************************
Version="1.0.1000" 2019/06/18
***************************************/
        #endregion
    }

    /// <summary>
    /// Ctrl+u ↓↓↓と表示されているページから　↑↑↑が並んでいるページに移動する
    /// </summary>
    class CJumpInBook_JumpFromPageLine : CJumpInBook_Base
    {
        internal override bool IsMyName( CCalvifenEditAction act )
        {
            if ( act != CCalvifenEditAction.JumpToProblemPageLine )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 操作：
        /// Ctrl+u ： ↑↑↑と表示されているページ／行を　単ページに直す
        /// </summary>
        /// <param name="cbk"></param>
        /// <param name="cpg"></param>
        /// <param name="cpr"></param>
        /// <param name="jn"></param>
        /// <returns></returns>
        internal override RalveTor.CPage JumpInBook( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0 )
        {
            cpg = ToSinglePage( cbk, cpg, cpr );
            cbk.CopyPage( cpr.CurPg, cpg );

            // First choice is SetPLCFromPageLine. When it returns true the method ends here; a
            // successful PopPLC also reloads the page and sets the column to LM.
            if ( SetPLCFromPageLine( cbk, cpg, cpr ) )
            {
                if ( PopPLC( cpr ) )
                {
                    cpg = cbk.ClonePage( cpr.CurPg );
                    cpr.CurCl = cpr.LM;
                }
                return cpr.SetFromPage( cpg );
            }
            // Fallback uses a symbol read from the current line, with 1 as the last argument. A
            // null from GetSymbolofUnderline is passed on as it is.
            if ( SetPLCFromSymbol( cbk, cpr, GetSymbolofUnderline( cpg, cpr ), 1 ) )
            {
                if ( PopPLC( cpr ) )
                {
                    cpg = cbk.ClonePage( cpr.CurPg );
                }
            }
            return cpr.SetFromPage( cpg );
        }
        /// <summary>
        /// Reads the current line from column LM over RM - LM cells. Returns null when CurLn is
        /// before AutoPage, the text is blank, or SymbolsOfUnderlineRgx finds no match.
        /// </summary>
        private string GetSymbolofUnderline( RalveTor.CPage cpg, CCalvifenPram cpr )
        {
            if ( cpr.CurLn < cpr.AutoPage )
            {
                return null;
            }
            string str = cpg.GetLineString( cpr.CurLn, cpr.LM, cpr.RM - cpr.LM );
            if ( string.IsNullOrWhiteSpace( str ) )
            {
                return null;
            }
            Match m = SymbolsOfUnderlineRgx.Match( str );
            if ( !m.Success )
            {
                return null;
            }
            // Keeps the match text after its first space and appends ";-", so a match "ab 12"
            // yields "12;-". A match with no space gives IndexOf -1, so the whole match is kept.
            return m.Value.Substring( m.Value.IndexOf( ' ' ) + 1 ) + ";-";
        }
        #region バージョン情報
        /***************************************
Version="1.0.1000" 2019/06/18
***************************************/
        #endregion
    }

    /// <summary>
    /// Shift+F6　次の問題ページに進む
    /// </summary>
    class CJumpInBook_NextProblemPage : CJumpInBook_Base
    {
        internal override bool IsMyName( CCalvifenEditAction act )
        {
            if ( act != CCalvifenEditAction.NextProblemPage )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 操作：
        /// Ctrl+Shift+F6
        /// </summary>
        /// <param name="cbk"></param>
        /// <param name="cpg"></param>
        /// <param name="cpr"></param>
        /// <param name="jn"></param>
        /// <returns></returns>
        internal override RalveTor.CPage JumpInBook( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0 )
        {
            cpg = ToSinglePage( cbk, cpg, cpr );
            cbk.CopyPage( cpr.CurPg, cpg );
            // The search works on a clone, so cpr is untouched when no problem page is found. Only
            // after a hit is the old position pushed and CurPg taken from the clone.
            CCalvifenPram wpr = cpr.Clone();
            if ( !NextProblemPage( cbk, wpr ) )
            {
                return cpg;
            }
            PushPLC( cpr );
            cpr.CurPg = wpr.CurPg;
            cpr.CurLn = cpr.AutoPage;
            cpr.CurCl = cpr.LM;
            cpg = cbk.ClonePage( cpr.CurPg );
            return cpr.SetFromPage( cpg );
        }
        private bool NextProblemPage( RalveTor.CBook cbk, CCalvifenPram cpr )
        {
            int pgF = cbk.MaxPage();

            if ( cpr.CurPg == pgF )
            {
                return false;
            }

            int pgno = cpr.CurPg;
            bool isn = true;
            // Example: on page 3 of 8, if (3,4) passes and (4,5) fails, CurPg becomes 5. If every
            // pair passes, isn stays true and false is returned.
            for ( ; pgno < pgF; pgno++ )
            {
                isn = Stops.CheckPageLine( cbk.GetLineString( pgno, 0 ), cbk.GetLineString( pgno + 1, 0 ) );
                if ( !isn )
                {
                    break;
                }
            }
            if ( isn )
            {
                return false;
            }
            cpr.CurPg = pgno + 1;
            return true;
        }

        #region バージョン情報
        /***************************************
Version="1.0.1000" 2019/06/18
***************************************/
        #endregion
    }

    /// <summary>
    /// Shift+F5　以前の問題ページに戻る
    /// </summary>
    class CJumpInBook_PrevProblemPage : CJumpInBook_Base
    {
        internal override bool IsMyName( CCalvifenEditAction act )
        {
            if ( act != CCalvifenEditAction.PrevProblemPage )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 操作：
        /// Ctrl+Shift+F4
        /// </summary>
        /// <param name="cbk"></param>
        /// <param name="cpg"></param>
        /// <param name="cpr"></param>
        /// <param name="jn"></param>
        /// <returns></returns>
        internal override RalveTor.CPage JumpInBook( RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0 )
        {
            cpg = ToSinglePage( cbk, cpg, cpr );
            cbk.CopyPage( cpr.CurPg, cpg );
            CCalvifenPram wpr = cpr.Clone();
            if ( !PreviousProblemPage( cbk, wpr ) )
            {
                return cpg;
            }
            PushPLC( cpr );
            cpr.CurPg = wpr.CurPg;
            cpr.CurLn = cpr.AutoPage;
            cpr.CurCl = cpr.LM;
            cpg = cbk.ClonePage( cpr.CurPg );
            return cpr.SetFromPage( cpg );
        }
        private bool PreviousProblemPage( RalveTor.CBook cbk, CCalvifenPram cpr )
        {
            if ( cpr.CurPg == 1 )
            {
                return false;
            }

            int pgno = cpr.CurPg - 1;
            bool isn = true;
            // Example: on page 7, if (6,5) passes and (5,4) fails, CurPg becomes 5. Page 1 is
            // never a target. From page 2 the loop does not run, isn stays true and false is
            // returned.
            for ( ; pgno > 1; pgno-- )
            {
                isn = Stops.CheckPageLine( cbk.GetLineString( pgno, 0 ), cbk.GetLineString( pgno - 1, 0 ) );
                if ( !isn )
                {
                    break;
                }
            }
            if ( isn )
            {
                return false;
            }
            cpr.CurPg = pgno;
            return true;
        }
        #region バージョン情報
        /***************************************
Version="1.0.1000" 2019/06/18
***************************************/
        #endregion
    }
}
