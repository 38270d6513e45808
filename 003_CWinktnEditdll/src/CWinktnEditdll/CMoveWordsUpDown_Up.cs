/*
 * Moves the words from the line start up to and including the cursor onto the end of the previous
 * line. On the first editable line (AutoPage), the previous line is the last line of the previous
 * page, and this case is allowed only when Scroll is set. After the guard and page-break checks,
 * it writes the receiving line and closes up the current line behind its indent. It then stores
 * the page with CopyPage and puts the cursor on the first remaining word.
 */
using RalveTor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CWinktnEditdll
{
    internal class CMoveWordsUpDown_Up : CMoveWordsUpDown_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.WordsUpInPreviousLine) return false;
            return true;
        }

        internal override CPage Move(CBook cbk, CPage cpg, CCalvifenPram cpr, int jn = 0)
        {
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            if (cpr.CurCl < cpr.LM || cpr.CurCl > cpr.RM) return cpg;
            // A cursor at RM is pulled back to the last column inside the margin, and this change
            // to cpr stays even if the move is refused later.
            if (cpr.CurCl == cpr.RM) --cpr.CurCl;

            if (!cpr.Scroll && cpr.CurLn < cpr.AutoPage + 1) return cpg;

            if (cpr.CurLn == cpr.AutoPage)
            {
                if (cpr.CurPg == 1) return cpg;

                // 改ページの行頭が要注意ポイントに抵触している場合は移動しない
                if (!Stops.CheckPageLine(
                                cbk.GetLineString(cpr.CurPg - 1, 0),
                                cbk.GetLineString(cpr.CurPg, 0))) return cpg;

                // 改ページの１文字目が、[Stops.StopList] に含まれる場合は移動しない
                if (Stops.StopAction(
                                cbk.GetLineString(cpr.CurPg, 1, cpr.LM, cpr.RM - cpr.LM),
                                cpr.KindOfEditBook)) return cpg;
            }

            string ln = cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            if (String.IsNullOrWhiteSpace(ln)) return cpg;
            int curcl = cpr.CurCl - cpr.LM;
            // The cursor must not sit inside the line's indent as counted by FirstSpaces.
            if (FirstSpaces(ln) > curcl) return cpg;

            // カーソルより前のスペース＋行末は、一つ上の行に移動
            List<char> lt = new List<char>();
            // Take(curcl + 1) includes the character under the cursor, e.g. LM 0, CurCl 4 and ln "
            // ab cd   " give "  ab " and txt "ab".
            string txt = new String((ln.Take(curcl + 1)).ToArray()).Trim(new char[] { ' ' });
            string ln2 = (cpr.CurLn > cpr.AutoPage) ? cpg.GetLineString(cpr.CurLn - 1, cpr.LM, cpr.RM - cpr.LM) :
                                            cbk.GetLineString(cpr.CurPg - 1, cbk.NthPage(cpr.CurPg - 1).MaxLine() - 1, cpr.LM, cpr.RM - cpr.LM);
            if (ln2.All(c => c == ' '))
            {
                lt.AddRange(txt);
            }
            else
            {
                int ls = LastSpaces(ln2);
                // Here the separator goes in front of the moved text and is chosen from the
                // previous line's trimmed text. The move is refused when LastSpaces of that line
                // is smaller than separator plus text.
                txt = ((Stops.PeriodForConnect(ln2.Trim(new char[] { ' ' }), cpr) == 1) ? " " : "  ") + txt;
                if (ls < txt.Length) return cpg;
                // The last ls characters of ln2 are dropped so the text starts where that line's
                // trailing room begins.
                lt.AddRange(ln2.Take(ln2.Length - ls));
                lt.AddRange(txt);
            }
            while (lt.Count() < (cpr.RM - cpr.LM)) lt.Add(' ');
            if (cpr.CurLn > cpr.AutoPage)
                cpg.SetLineList(cpr.CurLn - 1, lt, cpr.LM, cpr.RM - cpr.LM);
            else
                cbk.SetLineString(cpr.CurPg - 1, cbk.NthPage(cpr.CurPg - 1).MaxLine() - 1, new String(lt.ToArray()), cpr.LM, cpr.RM - cpr.LM);

            // カーソルまでの文字を消して、行頭の空白の後ろに残りの文字を詰める
            lt.Clear();
            lt.AddRange(ln.TakeWhile(c => c == ' '));
            // The words after the cursor are pulled left behind the original indent, e.g. "  ab cd
            // " with curcl 4 becomes "  cd" padded to width.
            lt.AddRange(((new List<char>(ln)).Skip(curcl + 1)).SkipWhile(c => c == ' '));
            while (lt.Count() < (cpr.RM - cpr.LM)) lt.Add(' ');
            cpg.SetLineList(cpr.CurLn, lt, cpr.LM, cpr.RM - cpr.LM);

            cbk.CopyPage(cpr.CurPg, cpg);
            // The cursor lands on the first column after the original indent.
            cpr.CurCl = cpr.LM + ln.TakeWhile(d => d == ' ').Count();

            return cpg;
        }

    }
}
