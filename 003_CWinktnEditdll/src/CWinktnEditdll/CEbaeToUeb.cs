/*
 * Rewrites a string from position p onward through a fixed chain of 25 private substitution steps,
 * each taking the previous step's output, then puts the untouched prefix back in front. Most steps
 * loop a Regex or an IndexOf search, change one occurrence, then search the whole string again, so
 * every replacement has to remove what was matched or the loop would not end. Some steps must
 * leave certain matches alone. Those steps move the finished part into a char list, search only
 * the remaining text, and join the two at the end. Other steps walk pairs of parallel arrays that
 * are matched by index. No state is shared between calls, because the fields are only patterns and
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CWinktnEditdll
{
    internal class CEbaeToUeb
    {
        private Regex rgxcpt = new Regex("\\s?(63{3,}4?|8-{3,}0?|FC{3,}D?|H3{3,}J?|7{5,}|G{5,})\\s?");
        /// <summary>
        /// Matches a run of two or more of = ( ) ! &amp; A. The run must be at the start or follow
        /// whitespace, a comma, 8, 7 or a period, and must be followed by whitespace, 1, 2, 3, 4,
        /// 8, 0, a comma or the end.
        /// </summary>
        private Regex RSpace = new Regex("(?:^|[\\s,87\\.])[=()!&A]{2,}(?:[\\s123480,]{1}|$)");
        /// <summary>
        /// 自動点訳置換
        /// </summary>
        /// <param name="s">文字列</param>
        /// <param name="p">置換開始位置</param>
        /// <returns></returns>
        public string ToUEB(string s, int p)
        {
            if (string.IsNullOrEmpty(s)) { return string.Empty; }
            // Only the text from index p is converted: for s = "AB6C" and p = 2 the steps see
            // "6C", and "AB" is prepended unchanged at the end.
            var sx = new string((s.Skip(p)).ToArray());
            sx = InsertSpaces(sx);
            // Order matters: ChangeToBy's pattern also matches "6HIS" and would replace only the
            // digit ("TO HIS"), so ChangePreToBy runs first and yields "TO 8"; ChangePreInTo
            // precedes ChangeInTo for the same reason.
            sx = ChangePreToBy(sx);
            sx = ChangeToBy(sx);
            sx = ChangePreInTo(sx);
            sx = ChangeInTo(sx);
            sx = ChangeCom(sx);
            sx = ChangeTionAlly(sx);
            sx = ChangeStar(sx);
            sx = ChangeDD(sx);
            sx = ChangeBle(sx);
            sx = ChangeThreeDots(sx);
            sx = ChangeNumber(sx);
            sx = ChangeTime(sx);
            sx = ChangeSpecialWord(sx);
            sx = ChangeTelNumber(sx);
            sx = ChangeUnderLine(sx);
            sx = ChangeWord56(sx);
            sx = ChangeEA(sx);
            sx = ChangeDollarSign(sx);
            sx = ChangePondSign(sx);
            sx = ChangeOrderNumber(sx);
            sx = ChangeItalicSign(sx);
            sx = ChangeCloseBracket(sx);
            sx = ChangeOpenBracket(sx);
            sx = ChangePercentSign(sx);
            return new string((s.Take(p)).ToArray()) + sx;
        }
        /// <summary>
        /// Same characters as the run in RSpace; InsertSpaces uses it to tell a match that begins
        /// with the run (at the string start) from one that begins with a separator.
        /// </summary>
        private string ForThe = "=!&()A";
        /// <summary>
        /// 文字列の置換
        /// </summary>
        /// <param name="s">文字列</param>
        /// <returns></returns>
        private string ChangeOpenBracket(string s)
        {
            // sl holds the text already handled; the regex is rerun only on the rest, so a
            // converted 7 is never examined twice.
            var sl = new List<char>();
            var m = OpenBracketRgx.Match(s);
            while (m.Success)
            {
                int idx = m.Index;
                var mc = m.Value.FirstOrDefault();
                // An empty match means the 7 begins the remaining text; like a preceding space,
                // this triggers the change, while any other preceding character leaves the 7
                // alone.
                if (mc == ' ' || mc == '\0')
                {
                    if (mc != '\0') { idx++; }
                    // " 7A" becomes " \"<A", and idx moves past the two inserted characters.
                    s = s.Remove(idx, 1); s = s.Insert(idx, "\"<"); idx += 2;
                }
                else { idx += 2; }
                sl.AddRange(s.Take(idx));
                s = new string(s.Skip(idx).ToArray());
                if (string.IsNullOrEmpty(s)) { break; }
                m = OpenBracketRgx.Match(s);
            }
            // When nothing was moved into sl, s already holds the complete result.
            if (sl.Count() > 0) { sl.AddRange(s); s = new string(sl.ToArray()); }
            return s;
        }
        private string ChangeCloseBracket(string s)
        {
            var sl = new List<char>();
            var m = CloseBracketRgx.Match(s);
            while (m.Success)
            {
                int idx = m.Index;
                var mc = m.Value.FirstOrDefault();
                // Converts only when the 7 is followed by a space or ends the text, and the 7 is
                // not at index 0.
                if (mc == ' ' || mc == '\0')
                {
                    if (idx > 1)
                    {
                        idx--;

                        // "AB7 " becomes "AB\"> "; idx first steps back onto the 7, then past the
                        // two inserted characters.
                        s = s.Remove(idx, 1); s = s.Insert(idx, "\">"); idx += 2;
                    }
                }
                // Unchanged cases flush up to and including the 7, and matching resumes at the
                // character after it.
                sl.AddRange(s.Take(idx));
                s = new string(s.Skip(idx).ToArray());
                if (string.IsNullOrEmpty(s)) { break; }
                m = CloseBracketRgx.Match(s);
            }
            if (sl.Count() > 0) { sl.AddRange(s); s = new string(sl.ToArray()); }
            return s;
        }

        Regex RgxDashCheck = new Regex(@"7{0,1}(?:#[A-J]+|;[A-Z]|;,{0,2}[IVX]{1,4}|\S)[47]{1,2}");
        private string InsertSpaces(string s)
        {
            // Each pass puts one space after the first character of a run, then rematches, so "
            // =!& " becomes " = !& " and then " = ! & "; the loop ends when no run of two remains.
            var m = RSpace.Match(s);
            while (m.Success)
            {
                int idx = m.Index + 1;
                // A match at the string start begins with a run character, so idx already sits
                // after it; otherwise one more step skips the separator.
                if (!ForThe.Contains(m.Value.FirstOrDefault())) { idx++; }
                s = s.Insert(idx, " ");
                m = RSpace.Match(s);
            }
            return s;
        }
        /// <summary>
        /// Parallel to E_PreToBy: the first entry of this array found in the match picks the tail
        /// at the same index, e.g. "BE" gives " 2".
        /// </summary>
        private string[] B_PreToBy = new string[] { "HIS", "BE", "IN", "W]E", "WAS" };
        private string[] E_PreToBy = new string[] { " 8", " 2", " 9", " 7", " 8" };
        /// <summary>
        /// 前が大文字070（THEN）で、後ろが大文字のとき、070をTOまたはBYに変換
        /// </summary>
        /// <param name="s">文字列</param>
        /// <returns></returns>
        private string ChangePreToBy(string s)
        {
            var m = PreToBy.Match(s);
            while (m.Success)
            {
                int idx = m.Index;
                int mlen = m.Value.Length;
                var ch = m.Value.FirstOrDefault();
                // A leading separator stays in place, so the edit starts one character later and
                // is one shorter.
                if (ch != '6' && ch != '0') { idx++; mlen--; ch = m.Value.Skip(1).FirstOrDefault(); }
                foreach (var x in B_PreToBy.Select((t, i) => { return new { t = t, i = i }; }))
                {
                    if (m.Value.IndexOf(x.t) >= 0)
                    {
                        // "6HIS" becomes "TO 8" and "0BE" becomes "BY 2"; the digit and the word
                        // are both replaced.
                        s = s.Remove(idx, mlen);
                        if (ch == '6') { s = s.Insert(idx, "TO" + E_PreToBy.Skip(x.i).FirstOrDefault()); }
                        if (ch == '0') { s = s.Insert(idx, "BY" + E_PreToBy.Skip(x.i).FirstOrDefault()); }
                        break;
                    }
                }
                m = PreToBy.Match(s);
            }
            return s;
        }
        /// <summary>
        /// A match preceded by one of these characters is left unchanged by ChangeTionAlly and
        /// ChangeBle; ChangeBle also uses the set to choose its replacement.
        /// </summary>
        private string ComNotLast = "-80'1234567_,^#@";
        /// <summary>
        /// Only a '-' followed by one of these characters becomes COM in ChangeCom; ';' and '"'
        /// also need a matching next character there.
        /// </summary>
        private string ComLast_Only = "ABDE]F=I+;MOP\"RSU";
        /// <summary>
        /// Parallel to E_Words; each entry is replaced wherever it occurs, with no word-boundary
        /// check.
        /// </summary>
        private string[] B_Words = new string[] { "O'C", "CAF@E" };
        private string[] E_Words = new string[] { "O'CLOCK", "CAF^/E" };
        /// <summary>
        /// Parallel to E_WordsPlus, applied after B_Words in array order.
        /// </summary>
        private string[] B_WordsPlus = new string[] { "ED", "EN", "ER", "OF", "ST", "AND", "?E", "?]", "TH", "P>T", "H]E", "EV]", "WORD" };
        private string[] E_WordsPlus = new string[] { "$", "5", "]", "(", "/", "&", "!", "!R", "?", "\"P", "\"H", "\"E", "^W" };
        /// <summary>
        /// 070(6)の点訳
        /// 10.6-1.pdf - 27項 を参照
        /// 
        /// 次の場合TOの用法ではない
        /// 次の記号の後
        /// ABDE]F=I+;MOP”RSUZ
        /// 0‘123456789_,^#@
        /// </summary>
        private Regex PreToBy = new Regex("(^|,|\\s|8|,|\\.)[60]{1}(HIS|BE|W\\]E|WAS|IN)(?=(\\s|$))");
        /// <summary>
        /// Accepts any single non-space character after the 6 or 0, so it must run after
        /// ChangePreToBy has handled the whole-word cases.
        /// </summary>
        private Regex ToBy = new Regex("(^|,|\\s|8|,|\\.)[60]{1}[^\\s]{1}");
        private Regex PreInTo = new Regex("(^|,|\\s|8|-|\\.)(96){1}(HIS|BE|IN|W\\]E|WAS){1}(?=(\\s|$))");
        private Regex InTo = new Regex("(^|,|\\s|8|-|\\.)(96){1}[\\S]{1}");
        /// <summary>
        /// A '-' after the start, a comma, whitespace, 8 or a period, followed by one character
        /// outside the excluded set.
        /// </summary>
        private Regex Com = new Regex("(^|,|\\s|8|\\.)-{1}[^CGHJKLNQTVWXYZ\\*:\\\\\\?\\[\\]<>\\$!/\\s]{1}");
        private Regex Tion = new Regex("[\\S]{1},[NY]{1}");
        private Regex Ble = new Regex("\\S#");
        private Regex UnderLn = new Regex("(?:;-'|,-2)");
        /// <summary>
        /// Every alternative ends in # plus one letter A to J; ChangeBle uses that ending to
        /// recognise a # belonging to such a sequence.
        /// </summary>
        private Regex SkipPage = new Regex("(?:\"9|;P{1,2}|;L|\\-|3|\"OB|\"\\]0\\s{0,1}|(?:^|\\s|8)[L4])#[A-J]{1}");
        private Regex RTms = new Regex("#[A-J]{1,2}3[A-J]{1,2}");
        private Regex NumberPnt = new Regex("#[A-J]{1,}\\.[A-J]{1,}");
        private Regex TelNumber = new Regex("#[A-J]+-[A-J]+");
        /// <summary>
        /// Always exactly three characters (letter, 4, one listed character), which ChangeDD relies
        /// on when it looks at m.Index + 3.
        /// </summary>
        private Regex Rdd = new Regex("[A-Z]4[\\$59\\]\\\\&A-Z]{1}");
        private Regex DollarSign = new Regex("(?:^|[\\s,8\\.])4#[A-J]{1,}");
        private Regex OrderNumber = new Regex("#[A-J]{1,}(?:/|\\?)");
        /// <summary>
        /// The match is the character before a 7, or empty, while the 7 stays in the lookahead, so
        /// Index points at that preceding character.
        /// </summary>
        private Regex OpenBracketRgx = new Regex(".?(?=7[^0-79;\\s])");
        /// <summary>
        /// The lookbehind needs a 7 preceded by the start or a non-space; the match is the one
        /// character after the 7, or empty at the end.
        /// </summary>
        private Regex CloseBracketRgx = new Regex("(?<=(^|\\S)7).?");
        /// <summary>
        /// 前の文字が大文字070（THEN）で、後ろが小文字のとき、070をTの形式で表すときは
        /// TOの述語形を使います
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private string ChangeToBy(string s)
        {
            var sl = new List<char>();
            var m = ToBy.Match(s);
            while (m.Success)
            {
                int idx = m.Index;
                var me = m.Value.LastOrDefault();
                // When the character after the 6 or 0 is -, 3 or 7 and the same character follows
                // the match, the match is passed over unchanged.
                if (me == '-' || me == '3' || me == '7')
                {
                    if (s.Skip(idx + m.Value.Length).FirstOrDefault() == me)
                    {
                        int pos = m.Index + m.Value.Length;
                        sl.AddRange(s.Take(pos));
                        s = new string(s.Skip(pos).ToArray());
                        if (string.IsNullOrEmpty(s)) { break; }
                        m = ToBy.Match(s);
                        continue;
                    }
                }
                me = m.Value.FirstOrDefault();

                if (me != '6' && me != '0') { idx++; me = m.Value.Skip(1).FirstOrDefault(); }
                // " 6A" becomes " TO A"; removing the digit guarantees the same spot is not
                // matched again.
                s = s.Remove(idx, 1);
                if (me == '6') { s = s.Insert(idx, "TO "); }
                if (me == '0') { s = s.Insert(idx, "BY "); }
                m = ToBy.Match(s);
            }
            if (sl.Count() > 0) { sl.AddRange(s); s = new string(sl.ToArray()); }
            return s;
        }

        /// <summary>
        /// '070' IN→9TO
        /// 前が大文字070（THEN）で、後ろが大文字のとき、09述語形を使ったTOを使います
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private string ChangePreInTo(string s)
        {
            var m = PreInTo.Match(s);
            while (m.Success)
            {
                int idx = m.Index;
                int mlen = m.Value.Length;
                var ch = m.Value.FirstOrDefault();
                if (ch != '9') { idx++; mlen--; ch = m.Value.Skip(1).FirstOrDefault(); }
                foreach (var x in B_PreToBy.Select((t, i) => { return new { t = t, i = i }; }))
                {
                    if (m.Value.IndexOf(x.t) >= 0)
                    {
                        s = s.Remove(idx, mlen);
                        // "96BE" becomes "9TO 2", using the same tail table as ChangePreToBy.
                        s = s.Insert(idx, "9TO" + E_PreToBy.Skip(x.i).FirstOrDefault()); break;
                    }
                }
                m = PreInTo.Match(s);
            }
            return s;
        }
        /// <summary>
        /// 前が大文字070（THEN）で、後ろが小文字のとき、9Tの形式で表すときは
        /// TOの述語形を使います
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private string ChangeInTo(string s)
        {
            var m = InTo.Match(s);
            while (m.Success)
            {
                int idx = m.Index;
                if (m.Value.FirstOrDefault() != '9') { idx++; }
                // Both characters of "96" are replaced: "96A" becomes "9TO A".
                s = s.Remove(idx, 2);
                s = s.Insert(idx, "9TO ");
                m = InTo.Match(s);
            }
            return s;
        }
        /// <summary>
        /// 23.2-11.pdf - 37項 を参照
        /// ここだと思うが記述は1つ
        /// ‘一般
        /// com - ; で４つ点   com;
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private string ChangeCom(string s)
        {
            var sl = new List<char>();
            var m = Com.Match(s);
            while (m.Success)
            {
                int idx = m.Index;
                if (m.Value.FirstOrDefault() != '-') { idx++; }
                var ch = m.Value.LastOrDefault();
                // "-=" followed by '-' skips one extra character, and followed by '=' skips two,
                // leaving them unchanged.
                if (ch == '=')
                {
                    var cx = s.Skip(m.Index + m.Value.Length).FirstOrDefault();
                    if (cx == '=' || cx == '-')
                    {
                        int pos = m.Index + m.Value.Length + (cx == '-' ? 1 : 2);
                        sl.AddRange(s.Take(pos));
                        s = new string(s.Skip(pos).ToArray());
                        if (string.IsNullOrEmpty(s)) { break; }
                        m = Com.Match(s);
                        continue;
                    }
                }
                // A last character outside ComLast_Only means no conversion; the match is flushed
                // and searching continues after it.
                if (ComLast_Only.IndexOf(ch) < 0)
                {
                    int pos = m.Index + m.Value.Length;
                    sl.AddRange(s.Take(pos));
                    s = new string(s.Skip(pos).ToArray());
                    if (string.IsNullOrEmpty(s)) { break; }
                    m = Com.Match(s);
                }
                else
                {
                    if (ch == ';' || ch == '"')
                    {
                        var p = m.Index + m.Value.Length;
                        var cf = s.Skip(p).FirstOrDefault();
                        // ';' must be followed by T, N, S or Y, and '"' by P, for the change to
                        // happen.
                        if ((ch == ';' && cf != 'T' && cf != 'N' && cf != 'S' && cf != 'Y') ||
                            (ch == '"' && cf != 'P'))
                        {
                            sl.AddRange(s.Take(p));
                            s = new string(s.Skip(p).ToArray());
                            if (string.IsNullOrEmpty(s)) { break; }
                            m = Com.Match(s);
                            continue;
                        }
                    }
                    // Only the '-' is replaced, e.g. " -A" becomes " COMA".
                    s = s.Remove(idx, 1);
                    s = s.Insert(idx, "COM");
                    m = Com.Match(s);
                }
            }
            if (sl.Count() > 0) { sl.AddRange(s); s = new string(sl.ToArray()); }
            return s;
        }
        private string ChangeDash(string s)
        {
            int pos = 0;
            while ((pos = s.IndexOf("--", pos)) >= 0)
            {
                char ch = '\0';
                if (pos > 0) { ch = s.Skip(pos - 1).FirstOrDefault(); }
                if (ch == '"' || ch == ';')
                {
                    pos++;
                }
                else
                {
                    var cx = s.Skip(pos + 2).FirstOrDefault();
                    if (cx == '1' || cx == '2')
                    {
                        pos++;
                    }
                    else
                    {
                        s = s.Remove(pos, 1); s = s.Insert(pos, ","); pos++;
                    }
                }
            }
            return s;
        }
        private string ChangeTionAlly(string s)
        {
            var sl = new List<char>();
            var m = Tion.Match(s);
            while (m.Success)
            {
                // idx points at the comma, the only character replaced.
                int idx = m.Index + 1;
                string st;
                if (ComNotLast.IndexOf(m.Value.FirstOrDefault()) >= 0)
                {
                    int pos = m.Index + m.Value.Length;
                    sl.AddRange(s.Take(pos));
                    s = new string(s.Skip(pos).ToArray());
                    if (string.IsNullOrEmpty(s)) { break; }
                    m = Tion.Match(s);
                    continue;
                }

                //上位６点　710 HISTION
                var ch = m.Value.LastOrDefault();
                st = string.Empty;
                // "T,N" becomes "TA;N" and "T,Y" becomes "TALLY"; the N or Y stays.
                if (ch == 'N') { st = "A;"; }
                else if (ch == 'Y') { st = "ALL"; }
                s = s.Remove(idx, 1);
                s = s.Insert(idx, st);

                // After an E that is not at a word start, the E and the first inserted character
                // merge into "1": "XE,N" becomes "XEA;N" and then "X1;N".
                if (m.Value.FirstOrDefault() == 'E')
                {
                    ch = s.Skip(m.Index - 1).FirstOrDefault();
                    if (ch != ' ' && ch != '\0')
                    {
                        s = s.Remove(idx - 1, 2);
                        s = s.Insert(idx - 1, "1");
                    }
                }
                m = Tion.Match(s);
            }
            if (sl.Count() > 0) { sl.AddRange(s); s = new string(sl.ToArray()); }
            return s;
        }
        private string ChangeStar(string s)
        {
            int pos = 0;
            while ((pos = s.IndexOf("99", pos)) >= 0)
            {
                char cx = pos > 0 ? s.Skip(pos - 1).FirstOrDefault() : '\0';
                // The pair is converted only when preceded by the start, a space or 8 and followed
                // by #, a space or the end: " 99 " becomes " \"9 ".
                if (cx != ' ' && cx != '\0' && cx != '8')
                {
                    pos++;
                }
                else
                {
                    cx = s.Skip(pos + 2).FirstOrDefault();
                    if (cx != '#' && cx != ' ' && cx != '\0')
                    {
                        pos++;
                    }
                    else
                    {
                        s = s.Remove(pos, 1); s = s.Insert(pos, "\""); pos++;
                    }
                }
            }
            return s;
        }
        private string ChangeDD(string s)
        {
            var sl = new List<char>();
            var m = Rdd.Match(s);
            while (m.Success)
            {
                int idx;
                // m.Index + 3 is the character just after the three-character match.
                var cx = s.Skip(m.Index + 3).FirstOrDefault();
                // A match ending in a letter and followed by another 4, as in "A4B4", is left
                // unchanged.
                if (cx == '4')
                {
                    var ch = m.Value.LastOrDefault();
                    if (ch >= 'A' && ch <= 'Z')
                    {
                        int pos = m.Index + m.Value.Length;
                        sl.AddRange(s.Take(pos));
                        s = new string(s.Skip(pos).ToArray());
                        if (string.IsNullOrEmpty(s)) { break; }
                        m = Rdd.Match(s);
                        continue;
                    }
                }
                idx = m.Index + 1;
                s = s.Remove(idx, 1);
                // The 4 becomes DD: "A4B" becomes "ADDB".
                s = s.Insert(idx, "DD");
                m = Rdd.Match(s);
            }
            if (sl.Count() > 0) { sl.AddRange(s); s = new string(sl.ToArray()); }
            return s;
        }
        private string ChangeBle(string s)
        {
            var sl = new List<char>();
            var m = Ble.Match(s);
            var ms = SkipPage.Match(s);
            while (m.Success)
            {
                //改ページが続いていれば除外
                if (ms.Success && m.Index + 1 == ms.Index + ms.Value.Length - 2)
                {
                    int pos = m.Index + m.Value.Length;
                    sl.AddRange(s.Take(pos));
                    s = new string(s.Skip(pos).ToArray());
                    if (string.IsNullOrEmpty(s)) { break; }
                    m = Ble.Match(s);
                    ms = SkipPage.Match(s);
                    continue;
                }

                int idx = m.Index + 1;
                int cnt = 1;
                var ch = m.Value.FirstOrDefault();
                if (ComNotLast.IndexOf(ch) >= 0)
                {
                    int pos = m.Index + m.Value.Length;
                    sl.AddRange(s.Take(pos));
                    s = new string(s.Skip(pos).ToArray());
                    if (string.IsNullOrEmpty(s)) { break; }
                    m = Ble.Match(s);
                    ms = SkipPage.Match(s);
                    continue;
                }
                // cx is the character just after the #, which can extend the replacement below.
                var cx = s.Skip(m.Index + 2).FirstOrDefault();
                //cntは短縮記号の文字数
                string st = string.Empty;
                if (ch == 'B')
                {
                    if (ComNotLast.IndexOf(s.Skip(m.Index - 1).FirstOrDefault()) >= 0) { st = "BL"; }
                    else
                    {
                        // A B not preceded by a ComNotLast character is replaced together with the
                        // #, giving "2L".
                        idx = m.Index; cnt = 2; st = "2L";
                    }
                }
                else { st = "BL"; }

                if (cx == 'D') { st += "$"; cnt++; }
                else if (cx == 'R') { st += "]"; cnt++; }
                else if (cx == 'N') { st += "5"; cnt++; }
                else if (cx == 'A')
                {
                    // An A followed by a ComNotLast character is kept and "E" appended; otherwise
                    // it is consumed and "1" appended.
                    if (ComNotLast.IndexOf(s.Skip(m.Index + 3).FirstOrDefault()) >= 0) { st += "E"; }
                    else { st += "1"; cnt++; }
                }
                else { st += "E"; }
                // cnt counts the characters removed: "TA#D" becomes "TABL$" and "XB#D" becomes
                // "X2L$".
                s = s.Remove(idx, cnt);
                s = s.Insert(idx, st);
                m = Ble.Match(s);
                ms = SkipPage.Match(s);
            }
            if (sl.Count() > 0) { sl.AddRange(s); s = new string(sl.ToArray()); }
            return s;
        }
        private string ChangeThreeDots(string s)
        {
            int pos = 0;
            while ((pos = s.IndexOf("'''", pos)) >= 0)
            {
                // Advancing pos by one is enough, since "444" cannot contain the pattern.
                s = s.Remove(pos, 3); s = s.Insert(pos, "444"); pos++;
            }
            return s;
        }
        private string ChangeTime(string s)
        {
            var m = RTms.Match(s);
            while (m.Success)
            {
                int idx = m.Value.IndexOf("3");
                if (idx < 0) { break; }
                // Inserts # right after the 3: "#AB3CD" becomes "#AB3#CD", after which the 3 no
                // longer meets A–J directly, so the loop ends.
                idx += m.Index + 1;
                s = s.Insert(idx, "#");
                m = RTms.Match(s);
            }
            return s;
        }
        private string ChangeNumber(string s)
        {

            var m = NumberPnt.Match(s);
            while (m.Success)
            {
                int idx = m.Value.IndexOf(".");
                if (idx == -1) { break; }
                idx += m.Index;
                // "#A.B" becomes "#A4B"; this runs before ChangeTime and ChangeTelNumber.
                s = s.Remove(idx, 1);
                s = s.Insert(idx, "4");
                m = NumberPnt.Match(s);
            }
            return s;
        }
        private string ChangeTelNumber(string s)
        {
            var m = TelNumber.Match(s);
            while (m.Success)
            {
                int idx = m.Value.IndexOf("-");
                if (idx == -1) { break; }
                // "#AB-CD" becomes "#AB-#CD".
                idx += m.Index + 1;
                s = s.Insert(idx, "#");
                m = TelNumber.Match(s);
            }
            return s;
        }
        private string ChangeOrderNumber(string s)
        {
            var m = OrderNumber.Match(s);
            while (m.Success)
            {
                // The closing character is replaced: "#A/" becomes "#AST" and "#A?" becomes
                // "#ATH".
                string st = m.Value.LastOrDefault() == '?' ? "TH" : "ST";
                int idx = m.Index + m.Value.Length - 1;
                s = s.Remove(idx, 1); s = s.Insert(idx, st);
                m = OrderNumber.Match(s);
            }
            return s;
        }
        private string ChangeDollarSign(string s)
        {
            var m = DollarSign.Match(s);
            while (m.Success)
            {
                int idx = m.Value.IndexOf("4#");
                if (idx == -1) { break; }
                idx += m.Index;
                // Only the 4 is replaced: " 4#A" becomes " @S#A".
                s = s.Remove(idx, 1); s = s.Insert(idx, "@S");
                m = DollarSign.Match(s);
            }
            return s;
        }
        private string ChangePondSign(string s)
        {

            int pos = 0;
            while ((pos = s.IndexOf("L#", pos)) >= 0)
            {
                if (pos > 0 && s.Skip(pos - 1).FirstOrDefault() == '@')
                {
                    pos++;
                }
                else
                {
                    // "L#" becomes "@L#"; pos + 2 lands on the #, so the same pair is not found
                    // again.
                    s = s.Insert(pos, "@"); pos += 2;
                }
            }
            return s;
        }
        private string ChangePercentSign(string s)
        {
            int pos = 0;
            while ((pos = s.IndexOf("@3P", pos)) >= 0)
            {
                // "@3P" becomes ".0".
                s = s.Remove(pos, 3); s = s.Insert(pos, ".0"); pos += 2;
            }
            return s;
        }
        private string ChangeSpecialWord(string s)
        {
            string st = s;
            // Entries apply in array order over the whole text, so one entry's output can feed a
            // later one: "?ER" becomes "?]" and then "!R".
            foreach (var x in B_Words.Select((u, i) => { return new { u = u, i = i }; }))
            {
                int pos = 0;
                while ((pos = st.IndexOf(x.u, pos)) >= 0)
                {
                    st = st.Remove(pos, x.u.Length);
                    st = st.Insert(pos, E_Words.Skip(x.i).FirstOrDefault());
                    // Advancing pos is required because "O'CLOCK" still contains "O'C"; searching
                    // from the same position would loop forever.
                    pos++;
                }
            }
            foreach (var x in B_WordsPlus.Select((u, i) => { return new { u = u, i = i }; }))
            {
                int pos = 0;
                while ((pos = st.IndexOf(x.u, pos)) >= 0)
                {
                    st = st.Remove(pos, x.u.Length);
                    st = st.Insert(pos, E_WordsPlus.Skip(x.i).FirstOrDefault());
                    pos++;
                }
            }
            return st;
        }
        /// <summary>
        /// Parallel to E_Words_56; ChangeWord56 applies each pair in order.
        /// </summary>
        private string[] B_Words_56 = new string[] { "M5T", "5CE", "FUL", "LESS", "9G" };
        private string[] E_Words_56 = new string[] { ";T", ";E", ";L", ".S", "+" };
        /// <summary>
        /// ChangeWord56 and ChangeEA skip a match whose preceding character is in this set.
        /// </summary>
        private string PreChars = " 1236780.,;-'";
        /// <summary>
        /// ChangeEA also skips an EA followed by one of these characters.
        /// </summary>
        private string AfterChars = " 1236780.,;-'4";
        private string ChangeWord56(string s)
        {
            string st = s;
            foreach (var x in B_Words_56.Select((u, i) => { return new { u = u, i = i }; }))
            {
                // Searching from 1 means a match at index 0 is never replaced. A match is kept
                // when the character before it is in PreChars: "AM5T" becomes "A;T", while " M5T"
                // stays.
                int pos = 1;
                while ((pos = st.IndexOf(x.u, pos)) > 0)
                {
                    var ch = st.Skip(pos - 1).FirstOrDefault();
                    if (ch == '\0' || PreChars.Contains(ch)) { pos++; }
                    else
                    {
                        st = st.Remove(pos, x.u.Length);
                        st = st.Insert(pos, E_Words_56.Skip(x.i).FirstOrDefault());
                        pos++;
                    }
                }
            }
            return st;
        }
        private string ChangeEA(string s)
        {
            var o = new string(s.ToArray());
            int pos = 1;
            while ((pos = o.IndexOf("EA", pos)) > 0)
            {
                // Walks back over A–J and 4; if a # comes first, the EA is part of a number and is
                // kept, as in "#CEA".
                var ch = o.Take(pos).ToArray().Reverse().SkipWhile(c => (c >= 'A' && c <= 'J' || c == '4')).FirstOrDefault();
                if (ch == '#') { pos++; }
                else
                {
                    ch = o.Skip(pos - 1).FirstOrDefault();
                    if (ch == '\0' || PreChars.Contains(ch)) { pos++; }
                    else
                    {
                        ch = o.Skip(pos + 2).FirstOrDefault();
                        if (ch == '\0' || AfterChars.Contains(ch)) { pos++; }
                        else
                        {
                            // An EA inside a word becomes "1": "REAL" becomes "R1L".
                            o = o.Remove(pos, 2); o = o.Insert(pos, "1"); pos++;
                        }
                    }
                }
            }
            return o;
        }
        /// <summary>
        /// _9 → ]9
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private string ChangeUnderLine(string s)
        {
            var m = UnderLn.Match(s);
            while (m.Success)
            {
                // ",-2" becomes "--2" by replacing the comma; ";-'" becomes ";--" by replacing the
                // apostrophe.
                int idx = m.Value.FirstOrDefault() == ',' ? m.Index : m.Index + 2;
                s = s.Remove(idx, 1); s = s.Insert(idx, "-");
                m = UnderLn.Match(s);
            }
            return s;
        }
        /// <summary>
        /// One or two periods after the start, whitespace, 8, 7 or '-'.
        /// </summary>
        private Regex RgxItalic = new Regex("(?:^|\\s|8|7|\\-)\\.{1,2}");
        /// <summary>
        /// 斜体の記号で囲まれた文字列は斜体の記号に変換
        /// 斜体の記号が単数・複数（句読点を含む）か単語かで記号が異なる
        /// 単数・複数は71・ニ重は 761
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private string ChangeItalicSign(string s)
        {
            var sl = new List<char>();
            var m = RgxItalic.Match(s);
            var bf = false;
            while (m.Success)
            {
                int idx = m.Index + m.Value.Length;
                // The second-to-last character is a period only when the match ends in "..".
                if (m.Value.Reverse().Skip(1).FirstOrDefault() == '.')
                {
                    // " ..AB" becomes " .7AB", and " .7A" is flushed; bf remembers that a closing
                    // mark is due.
                    s = s.Remove(idx - 1, 1); s = s.Insert(idx - 1, "7"); bf = true;
                    idx++;
                    sl.AddRange(s.Take(idx));
                    s = new string(s.Skip(idx).ToArray());
                    if (string.IsNullOrEmpty(s)) { break; }
                    m = RgxItalic.Match(s);
                    continue;
                }
                // When bf is set, the next single-period match drops its period and inserts ".'"
                // before the next space or the end: " .X Y" becomes " X.' Y".
                if (bf)
                {
                    s = s.Remove(idx - 1, 1);
                    for (; idx < s.Length; idx++)
                    {
                        if (s.Skip(idx).FirstOrDefault() == ' ') { break; }
                    }
                    s = s.Insert(idx, ".'"); bf = false;
                }
                else { s = s.Insert(idx, "1"); }
                idx += 2;
                sl.AddRange(s.Take(idx));
                s = new string(s.Skip(idx).ToArray());
                if (string.IsNullOrEmpty(s)) { break; }
                m = RgxItalic.Match(s);
            }
            if (sl.Count() > 0) { sl.AddRange(s); s = new string(sl.ToArray()); }
            return s;
        }
    }
}
