/*
 * Moves the text from the cursor to the end of the current line down to the start of the following
 * line. The following line is the next line of the same page or, from the page's last line, the
 * first editable line (AutoPage) of the next page. Move checks the cursor and the page-break rules
 * first, writes the receiving line, cuts the current line at the cursor, and then stores the page
 * in the book with CopyPage.
 */
using RalveTor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CWinktnEditdll
{
    internal class CMoveWordsUpDown_Down : CMoveWordsUpDown_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.WordsDownInNextLine) return false;
            return true;
        }

        internal override CPage Move(CBook cbk, CPage cpg, CCalvifenPram cpr, int jn = 0)
        {
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            if (cpr.CurCl < cpr.LM || cpr.CurCl >= cpr.RM) return cpg;

            // From the page's last line the text would cross into the next page, so a next page
            // must exist and both page-break checks must pass.
            if (cpr.CurLn == (cpg.MaxLine() - 1))
            {
                if (cpr.CurPg == cbk.MaxPage()) return cpg;

                // 改ページの行頭が要注意ポイントに抵触している場合は移動しない
                if (!Stops.CheckPageLine(
                                cbk.GetLineString(cpr.CurPg + 1, 0),
                                cbk.GetLineString(cpr.CurPg, 0))) return cpg;

                // 改ページの１文字目が、[Stops.StopList](カギ括弧や括弧等)に含まれる場合は移動しない
                if (Stops.StopAction(
                                cbk.GetLineString(cpr.CurPg + 1, 1, cpr.LM, cpr.RM - cpr.LM),
                                cpr.KindOfEditBook)) return cpg;
            }

            string ln = cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            if (String.IsNullOrWhiteSpace(ln)) return cpg;
            // Column relative to the left margin, e.g. CurCl 12 with LM 4 gives index 8 into ln.
            int curcl = cpr.CurCl - cpr.LM;
            string txt = new String((ln.Skip(curcl)).ToArray()).Trim(new char[] { ' ' });
            if (String.IsNullOrWhiteSpace(txt)) return cpg;

            // カーソルより後のスペース以降は、一つ下の行に移動
            List<char> lt = new List<char>();
            string ln2 = (cpr.CurLn < (cpg.MaxLine() - 1)) ? cpg.GetLineString(cpr.CurLn + 1, cpr.LM, cpr.RM - cpr.LM) :
                                            cbk.GetLineString(cpr.CurPg + 1, cpr.AutoPage, cpr.LM, cpr.RM - cpr.LM);
            // An empty next line just receives the text. Otherwise the text goes after the next
            // line's indent and ahead of its words, followed by one space when PeriodForConnect
            // returns 1 and two otherwise; nothing moves if LastSpaces reports less room than text
            // plus separator.
            if (ln2.All(c => c == ' '))
            {
                lt.AddRange(txt);
            }
            else
            {
                int ls = LastSpaces(ln2);
                txt += ((Stops.PeriodForConnect(txt, cpr) == 1) ? " " : "  ");
                if (ls < txt.Length) return cpg;
                lt.AddRange(ln2.TakeWhile(d => d == ' '));
                lt.AddRange(txt);
                lt.AddRange(ln2.SkipWhile(d => d == ' '));
            }
            while (lt.Count() < (cpr.RM - cpr.LM)) lt.Add(' ');
            if (cpr.CurLn < (cpg.MaxLine() - 1))
                cpg.SetLineList(cpr.CurLn + 1, lt, cpr.LM, cpr.RM - cpr.LM);
            else
                cbk.SetLineString(cpr.CurPg + 1, cpr.AutoPage, new String(lt.ToArray()), cpr.LM, cpr.RM - cpr.LM);

            // カーソル以降の文字を消して、空白で埋める
            lt.Clear();
            // The current line keeps only what lies before the cursor, padded with spaces to the
            // margin width.
            lt.AddRange(ln.Take(curcl));
            while (lt.Count() < (cpr.RM - cpr.LM)) lt.Add(' ');
            cpg.SetLineList(cpr.CurLn, lt, cpr.LM, cpr.RM - cpr.LM);

            cbk.CopyPage(cpr.CurPg, cpg);

            return cpg;
        }
    }
}
