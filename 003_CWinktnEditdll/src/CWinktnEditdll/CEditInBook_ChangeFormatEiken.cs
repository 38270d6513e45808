/*
 * Applies an arranger-based reformat to the whole book, then moves the cursor to page IResult, or
 * to the last page if IResult is out of range.
 */
namespace CWinktnEditdll
{
    class CEditInBook_ChangeFormatEiken : CEditInBook_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return new CArrangeEikenFormatExtraPlus().IsAvailable(act);
        }

        internal override RalveTor.CPage ActionInBook(CCalvifenEditAction act, RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, bool bsw = true)
        {
            // Saves the caller's working page first, so the arranger sees its pending edits.
            cbk.CopyPage(cpr.CurPg, cpg);

            CCalvifenPram pr = cpr.Clone();
            new CArrangeEikenFormatExtraPlus().ArrangeEikenFormat(act, cbk, pr);

            cpr.IResult = pr.IResult;
            // The page choice rests on IResult alone. Example: with 5 pages, IResult 3 selects
            // page 3, while IResult 0 or 9 selects page 5.
            if (cpr.IResult <= 0 || cpr.IResult > cbk.MaxPage())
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
