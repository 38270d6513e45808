/*
 * Base class for the line-delete strategies. Each subclass claims one action through IsMyName and
 * may override DeleteLine, and Stops gives subclasses a shared stop checker. The default delete
 * removes the cursor line from the page's whole line list. It then appends a blank line, or es, at
 * the end so the line count stays the same, and stores page * 100 + the last text row in IResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
    internal abstract class CDeleteLine_Base
    {
        #region Fields

        protected CCheckStopping Stops = new CCheckStopping();

        #endregion Fields

        #region Methods

        internal abstract bool IsMyName(CCalvifenEditAction act);

        internal virtual bool DeleteLine(CBook cbk, CCalvifenPram cprm, CExtendedLine es = null)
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

            var el = cpg.LineListInPage(cprm.LM, cprm.RM - cprm.LM);

            // Example: 25 lines with the last 4 blank gives l = 25 - 4 - 1 = 20, and on page 2
            // IResult becomes 220.
            int l = el.Count() - el.Select(ss => ss).Reverse().TakeWhile(ess => string.IsNullOrWhiteSpace(ess.Line)).Count() - 1;

            // With the cursor below the last text there is nothing to shift, so without a
            // replacement the call succeeds with IResult 0.
            if (l < cprm.CurLn && es == null)
            {
                return true;
            }

            var eet = new List<CExtendedLine>();

            eet.AddRange(el.Take(cprm.CurLn));
            eet.AddRange(el.Skip(cprm.CurLn + 1));

            if (es == null)
            {
                es = new CExtendedLine(cprm.RM - cprm.LM);
                es.Step = el.First().Step;
            }

            eet.Add(es);

            cpg.SetLinesFromList(eet, cprm.LM, cprm.RM - cprm.LM);

            cprm.IResult = cprm.CurPg * 100 + l;

            return true;
        }

        #endregion Methods
    }
}
