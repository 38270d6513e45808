/*
 * Converts full braille text toward grade II and is the shared base of the level-specific
 * converters: a derived class answers IsMyName for one ContractLevel and supplies
 * TranslateToGradeII and Contract. Parse cuts the input into uppercased segments of letters, of
 * '#' and of other characters, so contractions can be applied one segment at a time.
 * RestrictContraction writes '|' into listed words before contracting, and DeleteRestriction
 * strips every '|' afterwards, so the two are used as a pair around the contraction passes. The
 * backward and forward checks read the text on one side of a spot, strip a capital or typeform
 * indicator found by LastIndicateSignInString or TopIndicateSignInString, and judge what remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
    /// <summary>
    /// フルをグレードII相当に点字変換する変換手続の基底クラス。
    /// 解析や縛りの処理など共通の手続を持つ。
    /// </summary>
    abstract internal class CBrlUeb_FullToGradeII_Base
    {
        #region

        /// <summary>
        /// この反応に関連づいたレベルですか。
        /// </summary>
        /// <param name="Level">
        /// レベル
        /// </param>
        /// <returns>
        /// 関連づけされているならtrue,違うならfalse.
        /// </returns>
        internal abstract bool IsMyName(ContractLevel Level);

        /// <summary>
        /// グレードIIにする
        /// </summary>
        /// <param name="bs">
        /// フル相当の点字
        /// </param>
        /// <returns>
        /// 元の表示記号を含んでいてもおｋなグレードII
        /// </returns>
        public abstract string TranslateToGradeII(string bs);

        /// <summary>
        /// 共通の仮置き契約の処理である。
        /// </summary>
        /// <param name="s">
        /// グレードIに変換する等の契約の元の文字列
        /// </param>
        /// <returns>
        /// 契約の処理の状況と契約した結果であるタプル
        /// </returns>
        public abstract Tuple<UEBResult, string> Contract(string s);

        /// <summary>
        /// 点字などの解析
        /// </summary>
        /// <param name="bs">
        /// 解析される点字などの文字列
        /// </param>
        /// <returns>
        /// 解析結果
        /// </returns>
        internal List<string> Parse(string bs)
        {
            // sgn holds the kind of segment being built: None for letters and at the start,
            // NumericSign for '#' runs, and Another for everything else. Whenever a character's
            // kind differs, the collected characters are flushed as one segment. For example, "#ab
            // cd" gives "#", "AB", " " and "CD".
            IndicateSign sgn = IndicateSign.None;
            List<string> lst = new List<string>();
            List<Char> lstChar = new List<Char>();
            int n = -1;
            foreach (Char c in bs)
            {
                // n is the index of c, so bs.Skip(n + 1).FirstOrDefault() peeks at the next
                // character and yields '\0' past the end; a ',', ';' or '_' in last place
                // therefore never matches its pair.
                ++n;
                Char d = c;
                // Lowercase is folded to uppercase before any test, and the folded character is
                // what goes into the segments.
                if ('a' <= d && d <= 'z') { d = (Char)(d - 'a' + 'A'); }
                if (sgn == IndicateSign.NumericSign)
                {
                    // Inside a numeric segment, a space, a '-', a ',' before '-' or a ';' before
                    // an apostrophe ends the segment. The ending character then opens a new
                    // segment in the letter state, so "#-AB" gives "#" and "-AB".
                    if (d == ' ' || d == '-'
                        || (d == ',' && bs.Skip(n + 1).FirstOrDefault() == '-')
                        || (d == ';' && bs.Skip(n + 1).FirstOrDefault() == '\''))
                    {
                        if (lstChar.Count() > 0)
                        {
                            lst.Add(new string(lstChar.ToArray()));
                            lstChar.Clear();
                            sgn = IndicateSign.None;
                        }
                        lstChar.Add(d);
                        continue;
                    }
                }

                // Repeated '#' stay in one segment; a '#' after any other kind flushes what was
                // collected and starts a numeric segment.
                if (d == '#')
                {
                    if (sgn != IndicateSign.NumericSign)
                    {
                        if (lstChar.Count() > 0)
                        {
                            lst.Add(new string(lstChar.ToArray()));
                            lstChar.Clear();
                        }
                        sgn = IndicateSign.NumericSign;
                    }
                    lstChar.Add(d);
                    continue;
                }

                // Letters, '/' and a '_' directly followed by '/' make up word segments, while a
                // '_' anywhere else counts as another character. Any letter after a numeric
                // segment closes it, so "#AB" splits into "#" and "AB".
                if (('A' <= d && d <= 'Z')
                        || (d == '_' && bs.Skip(n + 1).FirstOrDefault() == '/')
                        || d == '/')
                {
                    if (sgn != IndicateSign.None)
                    {
                        if (lstChar.Count() > 0)
                        {
                            lst.Add(new string(lstChar.ToArray()));
                            lstChar.Clear();
                        }
                        sgn = IndicateSign.None;
                    }
                    lstChar.Add(d);
                    continue;
                }

                // Spaces, digits and all remaining punctuation gather into one Another run until
                // the kind changes.
                if (sgn != IndicateSign.Another)
                {
                    if(lstChar.Count()>0)
                    {
                        lst.Add(new string(lstChar.ToArray()));
                        lstChar.Clear();
                    }
                    sgn = IndicateSign.Another;
                }
                lstChar.Add(d);
            }

            // The last segment is flushed here; an empty input gives an empty list.
            if (lstChar.Count() > 0)
            {
                lst.Add(new string(lstChar.ToArray()));
            }
            return lst;
        }

        /// <summary>
        /// 点字単語かどうかを調査する
        /// </summary>
        /// <param name="wd">
        /// 検査対象の点字文字列
        /// </param>
        /// <returns>
        /// 点字単語ならばtrue,違うならfalse
        /// </returns>
        internal bool IsWord(string wd)
        {
            // Except compares distinct characters, so once "_/" occurs every '_' and '/' is
            // ignored and the rest must be A to Z. "A_/B" is true and "A/B" is false, and an empty
            // string is true because All holds on no elements.
            if (wd.Contains("_/"))
                return wd.Except("_/").All(
                    c => ('A' <= c && c <= 'Z'));
            else
                return wd.All(
                    c => ('A' <= c && c <= 'Z'));
        }
        /// <summary>
        /// 点字文字列は,言葉ですか
        /// </summary>
        /// <param name="wd">
        /// 言葉か検査される文字列
        /// </param>
        /// <returns>
        /// 常にtrue
        /// </returns>
        internal bool IsKutoufu(string wd)
        {
            return true;
        }

        // 阻止される点字文字列
        private string[] KutouFU = new string[]
        {
            "1",
            "2",
            "3",
            "4",
            "6",
            "8",
            "'",
            "444",
            "_/",
            "-",
            ",-",
            "\",-",
            "0",
            ",8",
            ",0",
            "^8",
            "^0",
            "\"<",
            "\">",
            ".<",
            ".>"
        };

        /// <summary>
        /// 阻止される言葉に挟まれていなければtrue
        /// 狭まれていればfalse
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        internal bool BackwardKutouFu(string s)
        {
            // Only the part after the last space is examined. Null or blank input gives false, and
            // so does text ending in a space, because the examined tail is then empty.
            if (string.IsNullOrWhiteSpace(s)) { return false; }
            // b. 最後の空白から文字列の末尾までを抜き出す
            s = new string(s.Reverse().TakeWhile(c => c != ' ').Reverse().ToArray());
            // After the indicator is stripped, an empty rest gives false, and a rest holding "_/"
            // gives true even beside '<' or '>'. Any other '<' or '>' gives false, and anything
            // else gives true. Italic indicators match no case and are judged unstripped. For
            // example, "AB," reads as a capital indicator, loses its comma and returns true for
            // "AB".
            bool b=false;
            // c. 最後の阻止記号で
            switch (LastIndicateSignInString(s))
            {
            // All trailing commas are removed however many there are, so ",,," and "," leave the
            // same rest.
            case IndicateSign.LetterUpper:  // 大文字
            case IndicateSign.WordUpper:    // 全て大文字
            case IndicateSign.StartUpper:   // 文章的に大文字
            case IndicateSign.UpperSign:    // ブライユ点の大文字記号
                // 記号の前の記号を除去
                s = new string(s.Reverse().SkipWhile(c => c==',').Reverse().ToArray());
                break;
            case IndicateSign.LetterLetter: // 斜字
            case IndicateSign.WordLetter:   // 全て斜字
            case IndicateSign.StartLetter:  //  文章的に斜字
            case IndicateSign.LetterSign:   // 斜字記号
                // 記号の前の記号を除去
                s = new string(s.Reverse().SkipWhile(c => c == ';').Reverse().ToArray());
                break;
            case IndicateSign.EndUpper:     // 大文字の終わり
            case IndicateSign.EndLetter:    // 斜字の終わり
                // 記号を除去
                s = new string(s.Take(s.Length-2).ToArray());
                break;
            case IndicateSign.Space:
                // 放置
                b = true;
                break;
            }
            // 調査
            if (b)
                return false;
            else if (string.IsNullOrWhiteSpace(s)) { return false; }
            else if (s.Contains("_/")) { return true; }
            else if (s.Intersect("<>").Count() > 0) { return false; }
            else
                return true;
        }

        /// <summary>
        /// 阻止される言葉に挟まれていなければtrue
        /// 狭まれていればfalse
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        internal bool ForwardKutouFu(string s)
        {
            // Mirrors BackwardKutouFu on the part before the first space; text starting with a
            // space yields false.
            if (string.IsNullOrWhiteSpace(s)) { return false; }
            // b. 先頭の空白から先頭までを抜き出す
            s = new string(s.TakeWhile(c => c != ' ').ToArray());
            // A leading '#' sets b and forces false; otherwise the same rules as the backward
            // check apply to what is left. For example, ",,AB CD" keeps ",,AB", reads WordUpper,
            // strips the commas and returns true for "AB".
            bool b = false;
            // c. 最初の阻止記号で
            switch (TopIndicateSignInString(s))
            {
            case IndicateSign.LetterUpper:  // 大文字
            case IndicateSign.WordUpper:    // 全て大文字
            case IndicateSign.StartUpper:   // 文章的に大文字
            case IndicateSign.UpperSign:    // ブライユ点の大文字記号
                // 記号の前の記号を除去
                s = new string(s.SkipWhile(c => c == ',').ToArray());
                break;
            case IndicateSign.LetterLetter: // 斜字
            case IndicateSign.WordLetter:   // 全て斜字
            case IndicateSign.StartLetter:  //  文章的に斜字開始
                // 記号の前の記号を除去
                s = new string(s.SkipWhile(c => c == ';').ToArray());
                break;
            case IndicateSign.EndUpper:     // 大文字の終わり
            case IndicateSign.EndLetter:    // 斜字の終わり
                // 記号を除去
                s = new string(s.Skip(2).ToArray());
                break;
            case IndicateSign.NumericSign:  // 数符始まり
            case IndicateSign.Space:        // 空白(あり得ない)
                // 放置
                b = true;
                break;
            }
            // 調査
            if (b)
                return false;
            else if (string.IsNullOrWhiteSpace(s)) { return false; }
            else if (s.Contains("_/")) { return true; }
            else if (s.Intersect("<>").Count() > 0) { return false; }
            else
                return true;
        }

        /// <summary>
        /// 標識を伴う点字の文字列から,
        /// 最後の標識について調べる
        /// </summary>
        /// <param name="st">調査される文字列</param>
        /// <returns>最後の標識</returns>
        internal IndicateSign LastIndicateSignInString(string st)
        {
            // Null or empty input gives None.
            if(string.IsNullOrEmpty(st))
            {
                return IndicateSign.None;
            }
            IndicateSign sgn = IndicateSign.None;
            // Only the last character and up to two before it are read. "AB,,," gives StartUpper,
            // "AB,," gives WordUpper and "AB," gives LetterUpper; more commas still read as
            // StartUpper. A final character not handled below gives None.
            var chs = st.Reverse();
            switch (chs.FirstOrDefault())
            {
            case ' ':
                sgn = IndicateSign.Space;
                break;
            case ',':
                if(chs.Skip(1).FirstOrDefault() == ',')
                {
                    if(chs.Skip(2).FirstOrDefault() == ',')
                    {
                        sgn = IndicateSign.StartUpper;
                    }
                    else
                    {
                        sgn = IndicateSign.WordUpper;
                    }
                }
                else
                {
                    sgn = IndicateSign.LetterUpper;
                }
                break;
            case ';':
                if (chs.Skip(1).FirstOrDefault() == ';')
                {
                    if (chs.Skip(2).FirstOrDefault() == ';')
                    {
                        sgn = IndicateSign.StartLetter;
                    }
                    else
                    {
                        sgn = IndicateSign.WordLetter;
                    }
                }
                else
                {
                    sgn = IndicateSign.LetterLetter;
                }
                break;
            // A trailing '1', '2' or '7' counts only with '.' right before it, so "A2" gives None.
            case '1':
                if (chs.Skip(1).FirstOrDefault() == '.')
                {
                    sgn = IndicateSign.WordItalic;
                }
                break;
            case '2':
                if (chs.Skip(1).FirstOrDefault() == '.')
                {
                    sgn = IndicateSign.LetterItalic;
                }
                break;
            case '7':
                if (chs.Skip(1).FirstOrDefault() == '.')
                {
                    sgn = IndicateSign.StartItalic;
                }
                break;
            // An apostrophe closes a typeform: ".'" gives EndItalic, ";'" gives EndLetter and ",'"
            // gives EndUpper.
            case '\'':
                if (chs.Skip(1).FirstOrDefault() == '.')
                {
                    sgn = IndicateSign.EndItalic;
                }
                else if (chs.Skip(1).FirstOrDefault() == ';')
                {
                    sgn = IndicateSign.EndLetter;
                }
                else if (chs.Skip(1).FirstOrDefault() == ',')
                {
                    sgn = IndicateSign.EndUpper;
                }
                break;
            }
            return sgn;
        }

        /// <summary>
        /// 標識を伴う点字の文字列から,
        /// 最初の標識について調べる
        /// </summary>
        /// <param name="s">調査される文字列</param>
        /// <returns>最初の標識</returns>
        internal IndicateSign TopIndicateSignInString(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return IndicateSign.None;
            }
            IndicateSign sgn = IndicateSign.None;
            // Only the first characters decide. A leading '#' gives NumericSign whatever follows,
            // and the same two-character marks as in LastIndicateSignInString are read here in
            // writing order.
            switch (s.FirstOrDefault())
            {
            case ' ':
                sgn = IndicateSign.Space;
                break;
            case '#':
                sgn = IndicateSign.NumericSign;
                break;
            case ',':
                // ",'" is tested before the comma runs, so it reads as EndUpper rather than as a
                // capital indicator.
                if (s.Skip(1).FirstOrDefault() == '\'')
                {
                    sgn = IndicateSign.EndUpper;
                }
                else
                if (s.Skip(1).FirstOrDefault() == ',')
                {
                    if (s.Skip(2).FirstOrDefault() == ',')
                    {
                        sgn = IndicateSign.StartUpper;
                    }
                    else
                    {
                        sgn = IndicateSign.WordUpper;
                    }
                }
                else
                {
                    sgn = IndicateSign.LetterUpper;
                }
                break;
            case ';':
                if (s.Skip(1).FirstOrDefault() == '\'')
                {
                    sgn = IndicateSign.EndLetter;
                }
                else
                if (s.Skip(1).FirstOrDefault() == ';')
                {
                    if (s.Skip(2).FirstOrDefault() == ';')
                    {
                        sgn = IndicateSign.StartLetter;
                    }
                    else
                    {
                        sgn = IndicateSign.WordLetter;
                    }
                }
                else
                {
                    sgn = IndicateSign.LetterLetter;
                }
                break;
            // A '.' followed by anything other than an apostrophe, '1', '2' or '7' gives None.
            case '.':
                if (s.Skip(1).FirstOrDefault() == '\'')
                {
                    sgn = IndicateSign.EndItalic;
                }
                else if (s.Skip(1).FirstOrDefault() == '2')
                {
                    sgn = IndicateSign.LetterItalic;
                }
                else if (s.Skip(1).FirstOrDefault() == '1')
                {
                    sgn = IndicateSign.WordItalic;
                }
                else if (s.Skip(1).FirstOrDefault() == '7')
                {
                    sgn = IndicateSign.StartItalic;
                }
                break;
            }
            return sgn;
        }

        /// <summary>
        /// True only for the seven characters '@', '"', '^', apostrophe, '.', ';' and '_'.
        /// </summary>
        protected bool RightLetter(char ch)
        {
            return ("@\"^\'.;_").Contains(ch);
        }
        /// <summary>
        /// Restricts each word on its own and returns a list of the same length and order.
        /// </summary>
        protected List<string> RestrictContraction(List<string> Wdls, string[] WdList, string[] WdRestrict)
        {
            List<string> ls = new List<string>();
            foreach (var wd in Wdls)
            {
                ls.Add(RestrictContraction(wd, WdList, WdRestrict));
            }
            return ls;
        }
        /// <summary>
        /// Blank or null words come back as they are. Each WdList entry is matched against the word
        /// as already rewritten by the earlier entries. Every occurrence is swapped for the
        /// WdRestrict entry at the same index, so "SEVERE" becomes "SEV|ERE".
        /// </summary>
        protected string RestrictContraction(string word, string[] WdList, string[] WdRestrict)
        {
            if (string.IsNullOrWhiteSpace(word))
            {
                return word;
            }
            List<char> lst = new List<char>();
            var lss = WdList.Select((x, n) => new { x = x, n = n });
            foreach (var ls in lss)
            {
                int n = word.IndexOf(ls.x);
                // The loop ends because the replacement no longer contains the searched text, so
                // IndexOf eventually returns -1.
                while (n >= 0)
                {
                    lst.Clear();
                    lst.AddRange(word.Take(n));
                    lst.AddRange(
                        WdRestrict.Skip(ls.n).FirstOrDefault());
                    lst.AddRange(
                        word.Skip(n + ls.x.Length));
                    word = new string(lst.ToArray());
                    n = word.IndexOf(ls.x);
                }
            }
            return word;
        }
        /// <summary>
        /// Removes every '|' written by RestrictContraction, so "SEV|ERE" turns back into "SEVERE";
        /// blank or null input is returned unchanged.
        /// </summary>
        protected string DeleteRestriction(string word)
        {
            if(string.IsNullOrWhiteSpace(word))
            {
                return word;
            }
            for (int n = word.IndexOf('|'); n >= 0; n = word.IndexOf('|'))
            {
                word = word.Remove(n, 1);
            }
            return word;
        }
        #endregion
    }
}
