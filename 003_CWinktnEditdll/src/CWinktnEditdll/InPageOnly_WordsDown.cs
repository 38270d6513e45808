/*
 * Moves the text from the cursor to the end of the cursor row down into the next row, then blanks
 * it out of the current row. If the next row is blank, the text goes in after an indent as long as
 * the RgxIndent match on the current row. Otherwise it goes after the next row's leading blanks
 * and before its text, with one or two joining spaces chosen by PeriodForConnect. It does so only
 * if the next row's trailing blanks can absorb it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
    internal class CEditInPageOnly_WordsDown : CEditInPageOnly_Base
    {
        private CCheckStopping Stops = new CCheckStopping();
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return (act == CCalvifenEditAction.WordsDownInNextLine);
        }
        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            if (cpr.CurLn < cpr.AutoPage) { return cpg; }
            if (cpr.CurCl < cpr.LM || cpr.CurCl >= cpr.RM) { return cpg; }
            // The page's last line has no row below to receive text.
            if (cpr.CurLn >= cpg.MaxLine()-1) { return cpg; }
            var l = cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            if (string.IsNullOrWhiteSpace(l)) { return cpg; }
            // p is the cursor offset within the margin span, which splits the row into a kept part
            // and a moved part.
            int p = (cpr.CurCl - cpr.LM);
            // Trailing blanks are dropped, so only the real text counts against the space in the
            // next row.
            string s = (new string(l.Skip(p).ToArray())).TrimEnd(new char[] { ' ' });
            if (string.IsNullOrWhiteSpace(s)) { return cpg; }
            List<char> cl = new List<char>();
            var b = cpg.GetLineString(cpr.CurLn+1, cpr.LM, cpr.RM - cpr.LM);
            if (b.All(c => (c == ' ')))
            {
                var z = Stops.RgxIndent.Match(l);
                if(z.Success)
                {
                    cl.AddRange(Enumerable.Repeat(' ', z.Length));
                }
                cl.AddRange(s);
            }
            else
            {
                // c counts trailing blanks in the next row. With width 30, next row "  abc" plus
                // 25 blanks, and s "xy" plus two spaces (length 4), 4 <= 25, so it proceeds.
                int c = b.Reverse().TakeWhile(d => (d == ' ')).Count();
                s = s + ((Stops.PeriodForConnect(s, cpr) == 1) ? " " : "  ");
                // If the moved text is longer than the free tail, the page is left unchanged, so
                // no words are pushed past RM.
                if (c < s.Length) { return cpg; }
                cl.AddRange(b.TakeWhile(d => (d == ' ')));
                cl.AddRange(s);
                cl.AddRange(b.SkipWhile(d => (d == ' ')));
            }
            // Padding to the full margin width means SetLineList overwrites the whole span,
            // clearing leftovers.
            while (cl.Count() < cpr.RM - cpr.LM)
            {
                cl.Add(' ');
            }
            cpg.SetLineList(cpr.CurLn + 1, cl, cpr.LM, cpr.RM - cpr.LM);
            cl.Clear();
            // Only the characters left of the cursor stay on the current row; the rest becomes
            // blank padding.
            cl.AddRange(l.Take(p));
            while (cl.Count() < cpr.RM - cpr.LM)
            {
                cl.Add(' ');
            }
            cpg.SetLineList(cpr.CurLn, cl, cpr.LM, cpr.RM - cpr.LM);
            return cpg;
        }
    }
}
