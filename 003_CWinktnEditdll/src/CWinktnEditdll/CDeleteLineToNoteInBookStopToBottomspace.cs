/*
 * Deletes the cursor line and carries lines up from the following pages, one page per recursive
 * call. Each step deletes in-page above the note area and fills the freed bottom slot with row
 * AutoPage of the next page. It then moves cprm onto that page and repeats there. A plain base
 * delete ends the chain on the last page, when a stop check fires or when the row above the bottom
 * area is blank. cprm's CurPg and CurLn end where the chain stopped.
 */
using RalveTor;

namespace CWinktnEditdll
{
    internal class CDeleteLineToNoteInBookStopToBottomspace : CDeleteLine_Base
    {
        #region Methods

        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeleteLineToNoteInBookStopToBottomSpaceline)
            {
                return false;
            }

            return true;
        }

        internal override bool DeleteLine(CBook cbk, CCalvifenPram cprm, CExtendedLine es = null)
        {
            cprm.IResult = 0;

            if (cprm.CurPg < 1 || cprm.CurPg > cbk.MaxPage())
            {
                return false;
            }

            if (cprm.CurLn < cprm.AutoPage)
            {
                return false;
            }

            // With AutoPage at 0 none of the stop checks run, so the carry always goes on.
            if (cprm.AutoPage > 0)
            {
                if (cprm.CurPg == cbk.MaxPage())
                {
                    return base.DeleteLine(cbk, cprm, es);
                }

                if (!Stops.CheckPageLine(cbk.GetLineString(cprm.CurPg, 0), cbk.GetLineString(cprm.CurPg + 1, 0)))
                {
                    return base.DeleteLine(cbk, cprm, es);
                }

                if (Stops.StopAction(cbk.GetLineString(cprm.CurPg + 1, 1, cprm.LM, cprm.RM - cprm.LM), cprm.KindOfEditBook))
                {
                    return base.DeleteLine(cbk, cprm, es);
                }

                // BottomLine(CurLn) - 1 is the last row above the bottom area; if it is blank, the
                // chain stops here with a plain delete.
                if (string.IsNullOrWhiteSpace(cbk.GetLineString(cprm.CurPg, cbk.NthPage(cprm.CurPg).BottomLine(cprm.CurLn) - 1, cprm.LM, cprm.RM - cprm.LM)))
                {
                    return base.DeleteLine(cbk, cprm, es);
                }
            }

            bool r = new CDeleteLineToNoteInPage().DeleteLine(cbk, cprm, cbk.GetExtendedLine(cprm.CurPg + 1, cprm.AutoPage, cprm.LM, cprm.RM - cprm.LM));

            // The carried line is still on the next page at row AutoPage, so a lower cursor moves
            // up to that row and the next call deletes it there.
            if (cprm.CurLn > cprm.AutoPage)
            {
                cprm.CurLn = cprm.AutoPage;
            }

            cprm.CurPg++;

            // A failed in-page delete ends the chain but still reports success.
            if (!r)
            {
                return true;
            }

            return new CDeleteLineToNoteInBookStopToBottomspace().DeleteLine(cbk, cprm);
        }

        #endregion Methods
    }
}
