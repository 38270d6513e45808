/*
 * Pulls whole words from the start of the following line up onto the current line at the cursor,
 * deleting the character just left of the cursor first. The following line is the next line of the
 * page or, from the line before BottomLine, the first editable line of the next page, after the
 * same page-break checks as the other moves. It takes as many words as fit in the remaining width.
 * The rest of the following line is closed up behind its indent, the page is stored with CopyPage,
 * and the cursor steps one column left.
 */
using RalveTor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CWinktnEditdll
{
    internal class CMoveWordsUpDown_UpFromNextLine : CMoveWordsUpDown_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.WordsUpFromNextLine) return false;
            return true;
        }

        internal override CPage Move(CBook cbk, CPage cpg, CCalvifenPram cpr, int jn = 0)
        {
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            if (cpr.CurCl < cpr.LM || cpr.CurCl >= cpr.RM) return cpg;

            if (cpr.CurLn == (cpg.BottomLine(cpr.CurLn) - 1))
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
            int curcl = cpr.CurCl - cpr.LM;
            // At the margin's first column there is no character to delete.
            if (curcl == 0) return cpg;

            string ln2 = (cpr.CurLn < (cpg.BottomLine(cpr.CurLn) - 1)) ? cpg.GetLineString(cpr.CurLn + 1, cpr.LM, cpr.RM - cpr.LM) :
                                            cbk.GetLineString(cpr.CurPg + 1, cpr.AutoPage, cpr.LM, cpr.RM - cpr.LM);
            if (String.IsNullOrWhiteSpace(ln2)) return cpg;

            List<char> lt = new List<char>();
            // Removes the character before the cursor and trims trailing spaces, then pads the
            // line to reach past the new cursor index. A separator of one or two spaces, chosen by
            // PeriodForConnect, is added only if the line then ends in a non-space.
            ln = ln.Remove(--curcl, 1).TrimEnd(new char[] { ' ' });
            lt.AddRange(ln);
            while (lt.Count() <= curcl) lt.Add(' ');
            if (lt.LastOrDefault() != ' ') lt.AddRange(((Stops.PeriodForConnect(new String(lt.ToArray()), cpr) == 1) ? " " : "  "));
            int wordscnt = ln2.TakeWhile(d => d == ' ').Count();
            // wordscnt holds the indent width of ln2, and ln2space holds the columns left on the
            // current line.
            int ln2space = (cpr.RM - cpr.LM) - lt.Count();  // 移動できるスペースまで

            string txt = new String(ln2.Skip(wordscnt).Take(ln2space).ToArray());
            // Char 0 means the taken text reached the end of ln2. Any other non-space means a word
            // would be cut, so txt is shortened to its last space, or the move is refused.
            char takeoutside = ln2.Skip(wordscnt + ln2space).FirstOrDefault(); // 一番最後に移動する文字
            if (takeoutside != ' ' && takeoutside != 0)
            {   // 移動範囲にスペースがない時は移動しない
                if (!txt.Contains(' ')) return cpg;
                // 最後のスペースまで移動させる
                txt = new String(new String(txt.Reverse().SkipWhile(d => d != ' ').ToArray()).Reverse().ToArray());
            }
            // E.g. width 10, LM 0, CurCl 5, ln "abcde", ln2 "fg hijkl": 'e' is removed, lt is
            // "abcd " with room 5, and txt "fg hi" is cut to "fg " because 'j' follows. This gives
            // "abcd fg" above, "hijkl" below and CurCl 4.
            lt.AddRange(txt);
            while (lt.Count() < (cpr.RM - cpr.LM)) lt.Add(' ');
            cpg.SetLineList(cpr.CurLn, lt, cpr.LM, cpr.RM - cpr.LM);

            lt.Clear();
            lt.AddRange(ln2.TakeWhile(d => d == ' '));
            // The moved text, including its trailing space, is skipped so the rest of ln2 keeps
            // the original indent.
            lt.AddRange(ln2.Skip(wordscnt + txt.Length));
            while (lt.Count() < (cpr.RM - cpr.LM)) lt.Add(' ');
            if (cpr.CurLn < (cpg.BottomLine(cpr.CurLn) - 1))
                cpg.SetLineList(cpr.CurLn + 1, lt, cpr.LM, cpr.RM - cpr.LM);
            else
                cbk.SetLineString(cpr.CurPg + 1, cpr.AutoPage, new String(lt.ToArray()), cpr.LM, cpr.RM - cpr.LM);

            cbk.CopyPage(cpr.CurPg, cpg);
            --cpr.CurCl;
            return cpg;
        }

    }
}
