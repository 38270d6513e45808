/*
 * Handles SearchWordReplaceWord through SearchWord only. The part of the search word before its
 * first 'a' goes to CalvifenSearchWord.SearchWord at the cursor position. The page is reloaded
 * only when the returned position equals the cursor's. JumpInBook returns cpg unchanged.
 */
using System;
using System.Linq;

namespace CWinktnEditdll
{
    /// <summary>
    /// Crl+R: 指定した文字列を削除する
    /// </summary>
    class CJumpInBook_SearchDeleteWord : CJumpInBook_Base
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
            // Only the text before the first 'a' is used, so "xyzaqr" becomes "xyz". Without an
            // 'a' the whole word is used.
            if ( swd.Contains( 'a' ) )
            {
                rswd = new String( swd.TakeWhile( d => d != 'a' ).ToArray() );
            }

            cbk.CopyPage( cpr.CurPg, cpg );
            CCalvifenPram wpr = cpr.Clone();
            // Clamps the clone's column into LM .. RM - 1. With LM 2 and RM 40, column 0 becomes 2
            // and 45 becomes 39.
            if ( wpr.CurCl < wpr.LM )
            {
                wpr.CurCl = wpr.LM;
            }
            if ( wpr.CurCl >= wpr.RM )
            {
                wpr.CurCl = wpr.RM - 1;
            }
            // The result packs a position as page * 10000 + line * 100 + column. The right-hand
            // side is evaluated after the call, so it uses wpr as SearchWord left it. Any other
            // result returns cpg without reloading.
            if ( CalvifenSearchWord.SearchWord( CCalvifenEditAction.SearchWordReplaceWord, cbk, wpr, rswd ) != wpr.CurPg * 10000 + wpr.CurLn * 100 + wpr.CurCl )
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
}
