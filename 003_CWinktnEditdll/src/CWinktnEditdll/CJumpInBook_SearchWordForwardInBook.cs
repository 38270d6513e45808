/*
 * Runs the SearchWordForwardInBookHowMany search on a clone of cpr, so the cursor never moves. A
 * positive result is packed into cpr.NResult as result * 1000 + the clone's NResult; 7 and 12 give
 * 7012. Otherwise NResult is left as it was. cpg is returned unchanged on every path.
 */
using System;

namespace CWinktnEditdll
{
    /// <summary>
    /// 最後に検索した文字列による　次への検索を行う
    /// </summary>
    class CJumpInBook_SearchForwardInBookHowMany : CJumpInBook_Base
    {
        internal override bool IsMyName( CCalvifenEditAction act )
        {
            if ( act != CCalvifenEditAction.SearchWordForwardInBookHowMany )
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
            int wres = CalvifenSearchWord.SearchWord( CCalvifenEditAction.SearchWordForwardInBookHowMany, cbk, wpr, swd );
            if ( wres > 0 )
            {
                cpr.NResult = wres * 1000 + wpr.NResult;
            }
            return cpg;
        }

        #region バージョン情報
        /***************************************
Version="1.0.1400" 2019/10/02
***************************************/
        #endregion
    }
}
