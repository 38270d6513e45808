/*
 * Moves the text from the left margin through the cursor column off the current line and appends
 * it to the end of the line above, then closes the gap it leaves. Nothing changes when the cursor
 * line is above AutoPage+1, the cursor is outside the margins or in the leading indentation, or
 * the line above lacks trailing room. CCheckStopping decides whether the joined text gets one or
 * two separating spaces.
 */
using RalveTor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CWinktnEditdll
{
    internal class CEditInPageOnly_WordsUp : CEditInPageOnly_Base
    {
        private CCheckStopping Stops = new CCheckStopping();
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return (act == CCalvifenEditAction.WordsUpInPreviousLine);
        }
        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            if (cpr.CurLn < cpr.AutoPage + 1) { return cpg; }
            if (cpr.CurCl < cpr.LM || cpr.CurCl > cpr.RM) { return cpg; }
            if (cpr.CurCl == cpr.RM)
            {
                cpr.CurCl--;
            }
            var l = cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            if (string.IsNullOrWhiteSpace(l)) { return cpg; }
            int p = (cpr.CurCl - cpr.LM);
            if (l.TakeWhile(d => (d == ' ')).Count() > p) { return cpg; }
            List<char> cl = new List<char>();
            var u = (new string(l.Take(p + 1).ToArray())).Trim(new char[] { ' ' });
            var b = cpg.GetLineString(cpr.CurLn - 1, cpr.LM, cpr.RM - cpr.LM);
            if (b.All(c => (c == ' ')))
            {
                cl.AddRange(u);
            }
            else
            {
                int c = b.Reverse().TakeWhile(d => (d == ' ')).Count();
                u = ((Stops.PeriodForConnect(b.Trim(new char[] { ' ' }), cpr) == 1) ? " " : "  ") + u;
                // The trailing blanks of the line above must hold the separator plus the moved
                // text.
                if (c < u.Length) { return cpg; }
                cl.AddRange(b.Take(b.Length - c));
                cl.AddRange(u);
            }
            while (cl.Count() < cpr.RM - cpr.LM) { cl.Add(' '); }
            cpg.SetLineList(cpr.CurLn - 1, cl, cpr.LM, cpr.RM - cpr.LM);
            cl.Clear();
            cl.AddRange(l.TakeWhile(d => (d == ' ')));
            // E.g. LM 0, line "  ab cd", cursor 3: "ab" moves up, this line becomes "  cd", cursor
            // goes to 2.
            cl.AddRange(l.Skip(p + 1).SkipWhile(c => (c == ' ')));
            while (cl.Count() < cpr.RM-cpr.LM) {cl.Add(' '); }
            cpg.SetLineList(cpr.CurLn, cl, cpr.LM, cpr.RM - cpr.LM);
            cpr.CurCl = cpr.LM + l.TakeWhile(d => (d == ' ')).Count();
            return cpg;
        }
    }
}
