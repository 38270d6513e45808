/*
 * Applies the TEAP reformat to the whole book, then moves the cursor to page IResult, or to the
 * last page if IResult is out of range.
 */
using RalveTor;

namespace CWinktnEditdll
{
    class CEditInBook_ChangeFormatTeap : CEditInBook_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return new CArrengeTeapFormatExtraPlus().IsAvailable(act);
        }

        internal override CPage ActionInBook(CCalvifenEditAction act, CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true)
        {
            // Saves the caller's working page first, so the arranger sees its pending edits.
            cbk.CopyPage(cpr.CurPg, cpg);
            
            CCalvifenPram pr = cpr.Clone();
            new CArrengeTeapFormatExtraPlus().ArrangeTeapFormat(act, cbk, pr);
            cpr.IResult = pr.IResult;
            
            // ArrangeTeap_MovingLines sets IResult to 0, so this normally lands on the last page.
            if(cpr.IResult <= 0 || cpr.IResult > cbk.MaxPage())
            {
                cpr.CurPg = cbk.MaxPage();
            }
            else
            {
                cpr.CurPg = cpr.IResult;
            }
            return cpr.SetFromPage(cbk.ClonePage(cpr.CurPg), 0);
        }
    }
}
