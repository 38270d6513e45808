/*
 * Deletes the cursor line only within the body above a page's note area. Rows from BottomLine() on
 * stay fixed, the body rows below the cursor shift up one, and a blank line or the es passed in
 * fills the last body row. Pages without a note line, and cursors at or below the bottom, fall
 * back to the base delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
    internal class CDeleteLineToNoteInPage : CDeleteLine_Base
    {
        #region Methods

        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeleteLineToNoteInPage)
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

            var cpg = cbk.NthPage(cprm.CurPg);

            if (!cpg.ExistNoteLine())
            {
                return base.DeleteLine(cbk, cprm, es);
            }

            var b = cpg.BottomLine();

            if (cprm.CurLn >= b)
            {
                return base.DeleteLine(cbk, cprm, es);
            }

            var el = cpg.LineListInPage(cprm.LM, cprm.RM - cprm.LM);

            // l is the last body row holding text: with b 20 and rows 17 to 19 blank, l = 20 - 3 -
            // 1 = 16. An all-blank body gives -1.
            int l = b - el.Take(b).Reverse().TakeWhile(ess => string.IsNullOrWhiteSpace(ess.Line)).Count() - 1;

            if (l < cprm.CurLn && es == null)
            {
                return true;
            }

            var eet = new List<CExtendedLine>();

            eet.AddRange(el.Take(cprm.CurLn));
            eet.AddRange(el.Take(b).Skip(cprm.CurLn + 1));

            if (es == null)
            {
                es = new CExtendedLine(cprm.RM - cprm.LM);
                es.Step = el.First().Step;
            }

            // es lands at row b - 1, so the body keeps b rows and the note rows keep their
            // positions.
            eet.Add(es);

            eet.AddRange(el.Skip(b));

            cpg.SetLinesFromList(eet, cprm.LM, cprm.RM - cprm.LM);

            // Example: page 3 with l 16 gives IResult 316.
            cprm.IResult = cprm.CurPg * 100 + l;

            return true;
        }

        #endregion Methods
    }
}
