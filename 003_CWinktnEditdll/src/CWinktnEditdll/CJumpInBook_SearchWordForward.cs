/*
 * Searches the current page for swd after the cursor. A first SearchWord call with the HowMany
 * action gives a count that goes into cpr.IResult. A second call gives the position the cursor
 * moves to. JumpInBook returns cpg unchanged.
 */
using System;

namespace CWinktnEditdll
{
    /// <summary>
    /// 最後に検索した文字列による　次への検索を行う
    /// </summary>
    class CJumpInBook_SearchForwardInPage : CJumpInBook_Base
    {
        internal override bool IsMyName( CCalvifenEditAction act )
        {
            if ( act != CCalvifenEditAction.SearchWordForwardInPage )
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
            if ( String.IsNullOrWhiteSpace( swd ) )
            {
                return cpg;
            }
            cbk.CopyPage( cpr.CurPg, cpg );
            CCalvifenPram wpr = cpr.Clone();
            // The search starts one column right of the cursor. At RM it wraps to column LM of the
            // next line, and past the page's last line nothing is searched.
            if ( ++wpr.CurCl >= wpr.RM )
            {
                if ( ++wpr.CurLn >= cpg.MaxLine() )
                {
                    return cpg;
                }
                wpr.CurCl = wpr.LM;
            }
            cpr.IResult = CalvifenSearchWord.SearchWord( CCalvifenEditAction.SearchWordForwardInPageHowMany, cbk, wpr, swd );
            // With no hit, IResult keeps the zero or negative value and the cursor stays where it
            // was.
            if ( cpr.IResult <= 0 )
            {
                return cpg;
            }
            // The count becomes count * 100 + 1, so 4 gives 401.
            cpr.IResult = cpr.IResult * 100 + 1;
            int wres = CalvifenSearchWord.SearchWord( CCalvifenEditAction.SearchWordForwardInPage, cbk, wpr, swd );
            if ( wres > 0 )
            {
                cpr.CurPg = wres / 10000;
                cpr.CurLn = wres % 10000 / 100;
                cpr.CurCl = wres % 100;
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
