/*
 * Expands contracted code text into spelled-out uppercase text, using parallel lookup tables that
 * the constructor builds once. GradeIIToGradeI splits the input on spaces. ParseKigouInEnglish
 * then cuts each word into segments that match RexInEng, which are copied unchanged, and the text
 * between them, which goes to ToGradeI_Word. ToGradeI_Word peels off a leading run with
 * Transact_StartOfWord and a trailing run with Transact_EndOfWord. It then tries whole-word,
 * word-start and per-character table lookups on what remains, and recurses on pieces split at
 * "--", "-" and "'". When the underline flag is set, each expansion from a table or from the
 * INTO/TO/BY checks is wrapped between U_O and U_C.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
    /// <summary>
    /// After the constructor, no field is written again: every method only reads the dictionaries
    /// and underline_flag, so one instance can serve any number of conversion calls.
    /// </summary>
    internal class CTranslateGradeIItoGradeIinEBAE
    {
        #region  F[^ƂăoCg—

        /// <summary>
        /// Whole-word and word-group codes. The constructor pairs bcontr[i] with econtr[i] by
        /// index, so both arrays must keep the same order and econtr needs at least as many entries
        /// as bcontr. A repeated code makes Dictionary.Add throw during construction. Example: "B"
        /// pairs with "but" and becomes "BUT".
        /// </summary>
        private static string[] bcontr = { "B", "C", "D", "E", "F", "G", "H", "J", "K", "L",
            "M", "N", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z", "*", "2", "5", "7",
            "8", "9", "\\", "%", "/", "0", ":", "?", "!", "@&", "AB", "AC", "AF", "AG", "AL", "2C",
            "2F", "2H", "BL", "2N", "2L", "2S", "2T", "2Y", "_C", "*N", "CD", "EI", "F/", "FR", "GD", "_H", "HM", "XS", "LR", "LL", "_M", "M*", "M/", "PD",
            "QK", "SD", "%D", "S*", "TD", "TM", "TN", "WD", "XF", "YR",
            "ACR", "AL?", "ALT", "2SS", "CDN'T", "FRS", "H]F", "YRS", "HMF",
            "LRS", "IMM", "MYF", "NEC", "NEI", "\"OF", "P]H", "%DN'T",
            "WDN'T", "TGR", "YRF", "?YF", "O'C", "ACLY", "\"!AF",
            "3CVG", "DCVG", "DCLG", "FRLY", "\\RVS", "YRVS", "RCVG", "RJCG",
            "!MVS", "X'LL", "IMMLY", "UNNEC", "P]CVG",
            "&A", "&!", "&=", "&(", "&)", "(A", "(!", "=A", "=!", "=&", "=(", "=)", ")A", ")!", ")&", ")=", "&=A", "&=!", "&=(", "&=)", "&(!",
                    "&(A", "&)!", "&)A" };
        /// <summary>
        /// Expansions for bcontr_top, paired by index. They are matched as the start of a word
        /// rather than the whole word, so "CD" at the front of "CDX" gives "COULD" followed by the
        /// rest.
        /// </summary>
        private string[] econtr_top = { "before", "could", "first", "good", "letter",
            "little", "much", "must", "paid", "quick", "said", "should",
            "would", "you'", "above", "aftermath", "afternoon", "afterward",
            "against", "almost", "already", "always", "blindfold" ,"braille",
            "conceive", "declare", "deceive", "receive", "rejoice", "great",
            "perceive", "friendship", "boyfriend", "girlfriend" };
        /// <summary>
        /// Expansions for bcontr, written in lowercase and uppercased when stored. Entries that
        /// contain spaces, such as "and the", expand one code into several words with the spaces
        /// kept.
        /// </summary>
        private static string[] econtr = { "but", "can", "do", "every", "from", "go",
            "have", "just", "knowledge", "like", "more", "not", "people", "quite",
            "rather", "so", "that", "us", "very", "will", "it", "you",
            "as", "child", "be", "enough", "were", "his", "in", "out",
            "shall", "still", "was", "which", "this", "the", "&", "about",
            "according", "after", "again", "also", "because", "before",
            "behind", "blind", "beneath", "below", "beside", "between",
            "beyond", "cannot", "children", "could", "either", "first",
            "friend", "good", "had", "him", "its", "letter", "little", "many",
            "much", "must", "paid", "quick", "said", "should", "such",
            "today", "tomorrow", "tonight", "would", "itself", "your",
            "across", "although", "altogether", "besides", "couldn't", "friends",
            "herself", "yours", "himself", "letters", "immediate", "myself",
            "necessary", "neither", "oneself", "perhaps", "shouldn't", "wouldn't",
            "together", "yourself", "thyself", "o'clock", "accordingly",
            "thereafter" ,"conceiving", "deceiving", "declaring", "friendly"
            ,"ourselves", "yourselves", "receiving" ,"rejoicing"
            , "themselves" , "it'll", "immediately", "unnecessary" , "perceiving"
            , "and a"
            , "and the"
            , "and for"
            , "and of"
            , "and with"
            , "of a"
            , "of the"
            , "for a"
            , "for the"
            , "for and"
            , "for of"
            , "for with"
            , "with a"
            , "with the"
            , "with and"
            , "with for"
            , "and for a"
            , "and for the"
            , "and for of"
            , "and for with"
            , "and of the"
            , "and of a"
            , "and with the"
            , "and with a" };
        /// <summary>
        /// Word-start codes paired by index with econtr_top. ToGradeI_TopOfWord returns the first
        /// of these keys, in dictionary enumeration order, that begins the word, not the longest
        /// one.
        /// </summary>
        private static string[] bcontr_top = { "2F", "CD", "F/", "GD", "LR", "LL", "M*", "M/", "PD", "QK",
            "SD", "%D", "WD", "Y'", "ABV", "AFMA?", "AFN", "AFW", "AG/", "ALM",
            "ALR", "ALW", "BLFOLD", "BRL", "3CV", "DCL", "DCV", "RCV", "RJC", "GRT","P]CV"
            , "FR%IP"  , "BOYFR"  , "GIRLFR"
        };
        /// <summary>
        /// Each entry packs key and value: the first character is the key read after a '"' prefix
        /// and the rest is the expansion, so "DDAY" stores 'D' -&gt; "DAY". First characters must
        /// be distinct within each such packed array.
        /// </summary>
        private static string[] econtr5 = { "DDAY", "EEVER", "FFATHER", "HHERE", "KKNOW",
            "LLORD", "MMOTHER", "NNAME", "OONE", "PPART", "QQUESTION",
            "RRIGHT", "SSOME", "TTIME", "UUNDER", "WWORK", "YYOUNG",
            "*CHARACTER", ":WHERE", "\\OUGHT", "?THROUGH", "!THERE" };
        /// <summary>
        /// Whole-word table: bcontr code -&gt; uppercased econtr word, wrapped in the markers when
        /// underline is on.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> contra_word = new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// Word-start table: bcontr_top code -&gt; uppercased econtr_top word; its keys are also
        /// what ToGradeI_TopOfWord returns.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> contra_top = new System.Collections.Generic.Dictionary<string, string>();

        /// <summary>
        /// Built from econtr5; ToGradeI_Dot5 reads it for the character after '"'.
        /// </summary>
        private System.Collections.Generic.Dictionary<char, string> contra_5 = new System.Collections.Generic.Dictionary<char, string>();
        /// <summary>
        /// Same packed layout as econtr5; the table built from it serves the character after ';',
        /// e.g. "GONG" gives 'G' -&gt; "ONG".
        /// </summary>
        private static string[] econtr56 = { "EENCE", "GONG", "LFUL", "NTION", "SNESS",
            "TMENT", "YITY", };
        private System.Collections.Generic.Dictionary<char, string> contra_56 = new System.Collections.Generic.Dictionary<char, string>();
        /// <summary>
        /// Serves the character after ',', e.g. 'N' -&gt; "ATION".
        /// </summary>
        private static string[] econtr6 = { "NATION", "YALLY" };
        private System.Collections.Generic.Dictionary<char, string> contra_6 = new System.Collections.Generic.Dictionary<char, string>();
        /// <summary>
        /// Serves the character after '.', e.g. 'D' -&gt; "OUND".
        /// </summary>
        private static string[] econtr46 = { "DOUND", "EANCE", "NSION", "SLESS", "TOUNT" };
        private System.Collections.Generic.Dictionary<char, string> contra_46 = new System.Collections.Generic.Dictionary<char, string>();
        /// <summary>
        /// Serves the character after '^', e.g. 'U' -&gt; "UPON".
        /// </summary>
        private static string[] econtr45 = { "UUPON", "WWORD", ":WHOSE", "?THOSE", "!THESE" };
        private System.Collections.Generic.Dictionary<char, string> contra_45 = new System.Collections.Generic.Dictionary<char, string>();
        /// <summary>
        /// Serves the character after '_', e.g. 'H' -&gt; "HAD".
        /// </summary>
        private static string[] econtr456 = { "HHAD", "MMANY", "SSPIRIT", "WWORLD", "!THEIR" };
        private System.Collections.Generic.Dictionary<char, string> contra_456 = new System.Collections.Generic.Dictionary<char, string>();
        /// <summary>
        /// Single-character codes used inside a word, paired by index with econtr_another (26
        /// each). '2' here gives "BB", while bcontr_other maps '2' to "BE" for the first character
        /// of a word, so the result depends on position.
        /// </summary>
        private static char[] bcontr_another = { '1', '>', '*', '$', '5', ']', '<', '9', '\\', '[', '%', '/', '?', ':', '(', '+', '&',
                '=', ')', '!', '#', '2', '3', '4', '6', '7' };
        /// <summary>
        /// Stored as written, without the ToUpper applied to econtr, so these expansions appear
        /// exactly as listed.
        /// </summary>
        private static string[] econtr_another = { "EA", "AR", "CH", "ED", "EN", "ER",
            "GH", "IN", "OU", "OW", "SH", "ST", "TH", "WH" , "OF", "ING", "AND", "FOR", "WITH"
                , "THE", "BLE", "BB", "CC", "DD", "FF", "GG" };
        /// <summary>
        /// Filled from bcontr_other/econtr_other and read only by Transact_MoreThan2Length, for the
        /// first character of a remainder of two or more characters.
        /// </summary>
        private System.Collections.Generic.Dictionary<char, string> contra_others = new System.Collections.Generic.Dictionary<char, string>();
        /// <summary>
        /// '#' and '1' map to themselves, so at the start of a word they only gain markers when
        /// underline is on.
        /// </summary>
        private static char[] bcontr_other = { '2', '3', '4', '-', '#', '1' };
        private static string[] econtr_other = { "BE", "CON", "DIS", "COM", "#", "1" };
        /// <summary>
        /// Filled from bcontr_another/econtr_another; this is the per-character fallback in the
        /// last loop of ToGradeI_Word.
        /// </summary>
        private System.Collections.Generic.Dictionary<char, string> contra_another = new System.Collections.Generic.Dictionary<char, string>();

        #endregion

        /// <summary>
        /// Opening and closing markers, each a backspace character followed by a letter, placed
        /// around expansions when underline is on.
        /// </summary>
        private string U_O = "\b" + "o";
        private string U_C = "\b" + "c";
        /// <summary>
        /// Read only by Transact_into and Transact_to_by; the tables get their markers from the
        /// constructor parameter instead.
        /// </summary>
        private bool underline_flag = true;

        // CIGṔuEinLgtyp9
        // Kd39p!AccEadFa#C
        // ^9
        private System.Text.RegularExpressions.Regex RexInEng = new System.Text.RegularExpressions.Regex(@"((7#[A-J]+4{0,1}7|7[;,]{1,2}[A-Z]{1,3}4{0,1}7|#[A-J]{1,2}4{0,1}|[;,]{1,2}[A-Z]{1,3}4{0,1}|7[ABCFI\*<%\$\[:\\\?\]WORNQTKLMPS]{1}4{0,1}7)(_X+L|;-\')|,-2)");

        // L[waCYpLN^
        // Kas4rCi459#[39p@[hdf^9
        private string e_number = "ABCDEFGHIJ34-.";

        // Kas4rb`Kas4riCi459#[39p@[hdf^9
        private string e_alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ4";

        // IRWpɏoAL[waCYp@[hdfAdOKa#C
        private string end_char = "12346780";

        /// <summary>
        /// ŐV̋5IVɕϊ
        /// </summary>
        /// <param name="unl">true:ɕrkt false:Ȃ</param>
        internal CTranslateGradeIItoGradeIinEBAE(bool unl = true)
        {
            // Table values below embed the markers now, so the underline choice cannot change
            // after construction.
            underline_flag = unl;

            // X^fBOTbg쐬(P)
            // QP
            for (int i = 0; i < bcontr.Length; i++)
            {
                // With markers "B" maps to U_O + "BUT" + U_C; without, to "BUT".
                if (unl)
                {
                    contra_word.Add(bcontr[i], U_O + econtr[i].ToUpper() + U_C);
                }
                else
                {
                    contra_word.Add(bcontr[i], econtr[i].ToUpper());
                }
            }
            // Same pairing for the word-start table, with bcontr_top[i] as the key for
            // econtr_top[i].
            for (int i = 0; i < bcontr_top.Length; i++)
            {
                if (unl)
                {
                    contra_top.Add(bcontr_top[i], U_O + econtr_top[i].ToUpper() + U_C);
                }
                else
                {
                    contra_top.Add(bcontr_top[i], econtr_top[i].ToUpper());
                }
            }
            // Packed arrays are split into key = first character and value = remainder, so
            // "FFATHER" becomes 'F' -> "FATHER", optionally wrapped in markers.
            foreach (string s in econtr5)
            {
                if (unl)
                {
                    contra_5.Add(s[0], U_O + s.Substring(1) + U_C);
                }
                else
                {
                    contra_5.Add(s[0], s.Substring(1));
                }
            }
            foreach (string s in econtr56)
            {
                if (unl)
                {
                    contra_56.Add(s[0], U_O + s.Substring(1) + U_C);
                }
                else
                {
                    contra_56.Add(s[0], s.Substring(1));
                }
            }
            foreach (string s in econtr6)
            {
                if (unl)
                {
                    contra_6.Add(s[0], U_O + s.Substring(1) + U_C);
                }
                else
                {
                    contra_6.Add(s[0], s.Substring(1));
                }
            }
            foreach (string s in econtr46)
            {
                if (unl)
                {
                    contra_46.Add(s[0], U_O + s.Substring(1) + U_C);
                }
                else
                {
                    contra_46.Add(s[0], s.Substring(1));
                }
            }
            foreach (string s in econtr45)
            {
                if (unl)
                {
                    contra_45.Add(s[0], U_O + s.Substring(1) + U_C);
                }
                else
                {
                    contra_45.Add(s[0], s.Substring(1));
                }
            }
            foreach (string s in econtr456)
            {
                if (unl)
                {
                    contra_456.Add(s[0], U_O + s.Substring(1) + U_C);
                }
                else
                {
                    contra_456.Add(s[0], s.Substring(1));
                }
            }
            // Keys come from bcontr_other and values from econtr_other, both by index, with no
            // case change.
            for (int i = 0; i < bcontr_other.Length; i++)
            {
                if (unl)
                {
                    contra_others.Add(bcontr_other[i], U_O + econtr_other[i] + U_C);
                }
                else
                {
                    contra_others.Add(bcontr_other[i], econtr_other[i]);
                }
            }
            // Keys come from bcontr_another and values from econtr_another, by index.
            for (int i = 0; i < bcontr_another.Length; i++)
            {
                if (unl)
                {
                    contra_another.Add(bcontr_another[i], U_O + econtr_another[i] + U_C);
                }
                else
                {
                    contra_another.Add(bcontr_another[i], econtr_another[i]);
                }
            }
        }
        /// <summary>
        /// 2R:ǏIVɕϊ
        /// </summary>
        /// <param name="bs"></param>
        /// <returns></returns>
        public ICollection<char> GradeIIToGradeI(string bs)
        {
            // Output collects characters one by one; null or empty input returns an empty list,
            // never null.
            List<char> brlm = new List<char>();
            if (string.IsNullOrEmpty(bs))
            {
                return brlm;
            }
            // Splitting on single spaces gives an empty item for each extra, leading or trailing
            // space, and each of those is turned back into one space below.
            string[] x = bs.Split(' ');
            var cnt = 0;
            foreach (var item in x)
            {
                if (string.IsNullOrEmpty(item))
                {
                    brlm.Add(' ');
                    continue;
                }
                // cnt only records that the first non-empty item has been seen, so a space goes
                // before every non-empty item but the first. Example: "A  B" gives A's expansion,
                // a space for the empty item, a space before B, then B's, so both spaces survive;
                // " A" gives one space, then A.
                if(cnt > 0)
                {
                    brlm.Add(' ');
                }
                else
                {
                    cnt++;
                }
                // Each segment list starts with a tag character: 'e' segments are expanded by
                // ToGradeI_Word and 'k' segments are copied.
                foreach (var lst in ParseKigouInEnglish(item))
                {
                    if (lst.FirstOrDefault() == 'e')
                    {
                        brlm.AddRange(ToGradeI_Word(new string(lst.Skip(1).ToArray())));
                    }
                    else
                    {
                        // Skip(1) drops the tag, so matched text is emitted unchanged.
                        brlm.AddRange(lst.Skip(1));
                    }
                }
            }
            return brlm;
        }

        /// <summary>
        /// L[ؒf
        /// </summary>
        /// <param name="brl"></param>
        /// <returns></returns>
        private List<List<char>> ParseKigouInEnglish(string brl)
        {
            // Returns segments that together cover the whole input in order, each being a tag
            // character followed by its text.
            List<List<char>> lst = new List<List<char>>();
            string str = brl;
            if (string.IsNullOrEmpty(str))
            {
                return lst;
            }
            // Every alternative of RexInEng needs at least one character, so each pass shortens
            // str and the loop ends.
            while (!string.IsNullOrEmpty(str))
            {
                List<char> li = new List<char>();
                System.Text.RegularExpressions.Match ram = RexInEng.Match(str);
                if (ram.Success)
                {
                    // A match further in means the text before it forms one expansion segment; the
                    // match itself is found again at index 0 on the next pass.
                    if (ram.Index > 0)
                    {
                        li.Add('e');    // Ě i2ڈȍ~̈Bej
                        li.AddRange(str.Take(ram.Index));
                        lst.Add(li);
                        str = new string(str.Skip(ram.Index).ToArray());
                    }
                    else
                    {
                        // Example: text "AB" followed by a match M yields 'e',"AB" on the first
                        // pass and 'k',M on the second.
                        li.Add('k');    // Ě i2ڈȍ~̈Bkj
                        li.AddRange(ram.Value);
                        lst.Add(li);
                        str = new string(str.Skip(ram.Value.Length).ToArray());
                    }
                }
                else
                {
                    // No further match: the whole remainder becomes one expansion segment.
                    li.Add('e');    // Ě i2ڈȍ~̈Bej
                    li.AddRange(str);
                    lst.Add(li);
                    str = string.Empty;
                }
            }
            return lst;
        }

        /// <summary>
        /// zΌ𖡗(P)
        /// D[ufк)
        /// ^͏1P
        /// PʉƉlԂ
        /// </summary>
        /// <param name="bs"></param>
        /// <returns></returns>
        private List<char> Transact_EndOfWord(string bs)
        {
            // Scans bs from the end and collects the trailing run of end characters last-first.
            // The caller strips Count characters from the end and later appends the list reversed,
            // which restores the original order.
            List<char> brlm = new List<char>();

            // P
            if (string.IsNullOrEmpty(bs))
            {
                return brlm;
            }

            // A single character is never treated as trailing, so a one-character word always
            // reaches the table lookups.
            if (bs.Length == 1)
            {
                return brlm;
            }
            // LbVɏo
            int flag = 0;       //  i 56͏2P,   i 56,-,'͏3Pj
            // Pairing each character with its index lets the scan look at the neighbours to its
            // left while walking backwards; flag counts how many more characters are taken
            // unchecked.
            foreach (var t in bs.Select((c, i) => new { c, i }).Reverse())
            {
                char c = t.c;
                if (flag > 0)
                {
                    brlm.Add(c);
                    flag--;
                    continue;
                }
                switch (c)
                {
                    // An apostrophe is always taken, and a '0' directly before it is taken with it
                    // by setting flag to 1.
                    case '\'':// 1P
                        brlm.Add(c);
                        if (t.i > 0)
                        {
                            if (bs[t.i - 1] == '0')
                            {
                                flag = 1;
                            }
                        }
                        continue;
                    case '2':// 1P
                        brlm.Add(c);
                        if (t.i > 1)
                        {
                            // A '2' preceded by ",-" takes those two as well. Example: "AB,-2"
                            // returns '2','-',',' and the caller keeps "AB".
                            if (bs[t.i - 1] == '-' && bs[t.i - 2] == ',')
                            {
                                flag = 2;
                            }
                        }
                        continue;
                    default:
                        // Other characters are taken only while they are in end_char, and the
                        // first one that is not ends the scan. Example: "B2" yields '2' and leaves
                        // "B".
                        if (end_char.IndexOf(c) >= 0)
                        {
                            brlm.Add(c);
                        }
                        else
                        {
                            return brlm;
                        }
                        continue;
                }
            }
            return brlm;
        }

        /// <summary>
        /// zŪOՂ𖡗(P)
        /// ;Ef.)a)` usual_group͏0P
        /// ^͏4P  ;Ef.)3ڂƔں. ## ʂI
        /// PʉƉlԂ
        /// </summary>
        /// <param name="bs"></param>
        /// <returns></returns>
        private List<char> Transact_StartOfWord(string bs)
        {
            // Scans bs forward and collects the leading characters that ToGradeI_Word passes
            // through verbatim; the caller skips hd.Count() characters. flag holds a state tag set
            // by the last marker character, and with no state active, an ordinary character ends
            // the scan.
            List<char> brlm = new List<char>();
            // P
            if (string.IsNullOrEmpty(bs))
            {
                return brlm;
            }
            // flag tags: 0 means no state, 3456 means after '#', and 56/566/5666 mean after ';'
            // followed by zero, one or two ','. They are only compared for equality.
            int flag = 0;       //  i 56͏2P, 56,-,'͏3P
            int flag2 = 0;      //  i 7͏1P
            // flag3 is the last index. A '7' (with flag2 at 0) or an '8' there, outside the '#'
            // state, ends the scan untaken and is left for Transact_EndOfWord.
            int flag3 = bs.Length - 1;      //  i 8A7͎gpsj
            // cnt7 counts characters still to be copied without inspection, set only after ";-'".
            int cnt7 = 0;      //  i opt 7͎gp 0͎gpis봮j

            foreach (var t in bs.Select((c, i) => new { c, i }))
            {
                char c = t.c;
                if (cnt7 > 0)
                {
                    brlm.Add(c);
                    cnt7--;
                    continue;
                }
                switch (c)
                {
                    // ',' is always taken. After ';' it advances 56 -> 566 -> 5666; in any other
                    // state it clears the state.
                    case ',':
                        // 1P ܂`bg
                        brlm.Add(c);
                        if (flag == 56)
                        {
                            flag = 566;
                        }
                        else if (flag == 566)
                        {
                            flag = 5666;
                        }
                        else
                        {
                            flag = 0;
                        }
                        continue;
                    case ';':
                        // 2P 
                        brlm.Add(c);
                        // Example: ";-'A" has t.i 0 and flag3 3, so 0 < 1 holds and "-'" is copied
                        // unchecked. ";-'" alone fails (0 < 0), and ';' just sets state 56.
                        if (t.i < flag3 - 2 && bs[t.i + 1] == '-' && bs[t.i + 2] == '\'') // to ` ALS ''
                        {
                            cnt7 = 2;
                            flag = 0;
                        }
                        else
                        {
                            flag = 56;
                        }
                        continue;
                    // '.' is always taken; it clears the state except in the '#' state, which it
                    // keeps.
                    case '.':
                        // 1P
                        brlm.Add(c);
                        if (flag == 3456) // I`h
                        {
                        }
                        else
                        {
                            flag = 0;
                        }
                        continue;
                    // '8' is taken unless it is the last character outside the '#' state.
                    case '8':
                        if (flag == 3456)   // I`h
                        {
                            brlm.Add(c);
                        }
                        else if (t.i == flag3)  // EL
                        {
                            return brlm;
                        }
                        else
                        {
                            brlm.Add(c);
                            flag = 0;
                        }
                        continue;
                    // '#' is taken and starts the state in which digits and e_number letters are
                    // kept.
                    case '#':
                        // 1P
                        brlm.Add(c);
                        flag = 3456;
                        continue;
                    // In the '#' state these digits are taken. Otherwise they are neither taken
                    // nor end the scan; they only clear the state.
                    case '0':
                    case '1':
                    case '2':
                    case '4':
                        // 1P(i϶ܓafj
                        if (flag == 3456)   // I`h
                        {
                            brlm.Add(c);
                        }
                        else
                        {
                            flag = 0;
                        }
                        continue;
                    // '7' is taken in the '#' state, and elsewhere unless it is the last character
                    // while flag2 is 0.
                    case '7':
                        // 1P
                        if (flag == 3456)   // I`h
                        {
                            brlm.Add(c);
                        }
                        else if (flag2 == 0 && t.i == flag3)  // EL
                        {
                            return brlm;
                        }
                        else
                        {
                            brlm.Add(c);
                            flag2 = (flag2++ % 2);
                            flag = 0;
                        }
                        continue;
                    default:
                        // With no state, any other character ends the scan, so an ordinary word
                        // yields an empty list.
                        if (flag == 0 && flag2 == 0)
                        {
                            return brlm;
                        }
                        else if (flag == 3456)   // I`h@
                        {
                            // In the '#' state only characters in e_number keep it. Example: "#AB"
                            // takes all three characters.
                            if (e_number.IndexOf(c) < 0)  //  homeI`hł͂ȂB
                            {
                                flag = 0;
                            }
                        }
                        else if (flag == 56 || flag == 566 || flag == 5666)
                        {
                            // In the ';' states, letters from e_alphabet and characters from
                            // end_char keep the state going.
                            if (e_alphabet.IndexOf(c) == -1 && end_char.IndexOf(c) == -1)
                            {
                                flag = 0;
                            }
                        }
                        // A character that just reset the state is not taken, but the scan
                        // continues; the next ordinary character then ends it.
                        if (flag != 0)
                        {
                            brlm.Add(c);   // brl ֏͐Άf͏oB
                        }
                        else if (flag2 == 1)
                        {
                            brlm.Add(c);   // brl ֏͐Άf͏oB
                        }
                        continue;
                }
            }
            return brlm;
        }

        /// <summary>
        /// 2ȏ16(P)
        /// 읶Ƀn`܂P
        /// ^4̓_bVɂ锻ʗpP{1
        /// PʉƉlԂ
        /// </summary>
        /// <param name="brls"></param>
        /// <returns></returns>
        public List<char> ToGradeI_Word(string brls)
        {
            // Builds the expansion in stages, each returning once str is used up. Every return
            // appends last reversed, so the trailing run comes out in its original order. The
            // suffix is measured only after the prefix is removed, so the two runs never overlap.
            List<char> brlm = new List<char>();
            // P
            string str = brls;
            if (string.IsNullOrEmpty(str))
            {
                return brlm;
            }

            // {Ef яoIVHL
            // P]wԁAb/)|ieb/)tO|ieh,e.@'wԁAhbeߎ
            // 7-2-6 noen[warN
            // to`ALSԂ3ԂroEgSAIVېLwԂ!II
            // , wŁ,-wł̏opkwԎicooI`ALujNnܙ`Ao[v

            // ŏ‶I
            List<char> hd = Transact_StartOfWord(str);
            if (hd.Count() > 0)
            {
                str = new string(str.Skip(hd.Count()).ToArray());
                brlm.AddRange(hd);
            }

            // ŌI
            List<char> last = Transact_EndOfWord(str);
            if (last.Count() > 0)
            {
                // Example: "B2" leaves str "B" with last holding '2'.
                str = str.Substring(0, str.Length - last.Count());
            }

            // IVҐ؂P(e.@named g񋥁oԂȂB)
            if (string.IsNullOrEmpty(str))
            {
                // Nothing between prefix and suffix: the output is the prefix followed by the
                // suffix.
                brlm.AddRange(last.Select(c => c).Reverse());
                return brlm;
            }

            int no;
            // "--" Lł͋ƂɑI(4.1.8g)
            while ((no = str.IndexOf("--")) > 0)
            {
                // Each "--" after position 0 splits off the part before it, which is expanded
                // recursively with its own prefix and suffix handling, and the "--" is copied. A
                // "--" at position 0 does not enter the loop. Example: "B--C" emits B's expansion
                // and "--", then continues with "C".
                var b1 = str.Substring(0, no);
                var b1lst = ToGradeI_Word(b1);
                brlm.AddRange(b1lst);
                brlm.AddRange("--");
                str = new string(str.Skip(no + 2).ToArray());
                if (string.IsNullOrEmpty(str))
                {
                    break;
                }
            }

            // 
            if (string.IsNullOrEmpty(str))
            {
                // IVő
                brlm.AddRange(last.Select(c => c).Reverse());
                return brlm;
            }

            string lst;
            // 
            if ((lst = Transact_into(str)) != null)
            {
                // "96" matched: two characters are consumed, and any new leading run is then taken
                // verbatim, as at the start.
                str = str.Substring(2);
                brlm.AddRange(lst);
                if (Transact_StartOfWord(str).Count() > 0)
                {
                    hd = Transact_StartOfWord(str);
                    str = new string(str.Skip(hd.Count()).ToArray());
                    brlm.AddRange(hd);
                }
            }
            else if ((lst = Transact_to_by(str)) != null)
            {
                // TO or BY consumes one character. Example: "6X" emits "TO " and continues with
                // "X".
                str = str.Substring(1);
                brlm.AddRange(lst.Select(c => c));
                if (Transact_StartOfWord(str).Count() > 0)
                {
                    hd = Transact_StartOfWord(str);
                    str = new string(str.Skip(hd.Count()).ToArray());
                    brlm.AddRange(hd.Select(c => c));
                }
            }

            // IVőS
            if (string.IsNullOrEmpty(str))
            {
                // IVő
                brlm.AddRange(last.Select(c => c).Reverse());
                return brlm;
            }

            // L[`? jmDA kmDIj 1
            if ((lst = ToGradeI_OneToOne(str)) != null)
            {
                // The whole middle is a code in contra_word, e.g. "B" -> "BUT", so nothing else is
                // tried.
                brlm.AddRange(lst.Select(c => c));
                // IVő
                brlm.AddRange(last.Select(c => c).Reverse());
                return brlm;
            }

            // n܂ 2̓~ENxV1
            string topbrl = null;
            // Word-start codes are tried first. The single-character contra_others check runs only
            // if none matches, and it consumes one character. Example: "4X" gives "DIS" and leaves
            // "X", for "DISX" without markers.
            if ((topbrl = ToGradeI_TopOfWord(str)) != null)
            {
                str = str.Substring(topbrl.Length);
                brlm.AddRange(contra_top[topbrl].Select(c => c));
            }
            else if ((topbrl = Transact_MoreThan2Length(str)) != null)
            {
                str = str.Substring(1);
                brlm.AddRange(topbrl.Select(c => c));
            }

            // Km4.1.3g  ɂ͎Ȃ̂ŏ͏Ȃ(e.@e 4rď@(3-45) ' Ї)
            var i = str.IndexOf("-");
            // A leading hyphen is copied and the rest is expanded recursively.
            if (i == 0)
            {
                str = str.Substring(1);
                brlm.Add('-');
                if ((ToGradeI_Word(str)).Count() > 0)
                {
                    brlm.AddRange(ToGradeI_Word(str).Select(c => c));
                }
                brlm.AddRange(last.Select(c => c).Reverse());
                return brlm;
            }
            else if (i > 0)
            {
                // A hyphen inside splits the remainder: both sides are expanded recursively around
                // the copied '-', and the method returns here, so further hyphens are handled in
                // the recursion on the right.
                if (ToGradeI_Word(new string(str.Take(i).ToArray())).Count() > 0)
                {
                    brlm.AddRange(ToGradeI_Word(new string(str.Take(i).ToArray())).Select(c => c));
                }
                str = new string(str.Skip(i + 1).ToArray());
                brlm.Add('-');
                if ((ToGradeI_Word(str)).Count() > 0)
                {
                    brlm.AddRange(ToGradeI_Word(str).Select(c => c));
                }
                brlm.AddRange(last.Select(c => c).Reverse());
                return brlm;
            }
            else if ((i = str.IndexOf("'")) > 0)
            {
                // An apostrophe is considered only when no hyphen is present. The left side is
                // expanded recursively, but the right side is not; it falls through to the
                // per-character loop below.
                if (ToGradeI_Word(str.Substring(0, i)).Count() > 0)
                {
                    brlm.AddRange(ToGradeI_Word(str.Substring(0, i)).Select(c => c));
                }
                str = new string(str.Skip(i + 1).ToArray());
                brlm.Add('\'');
                if (string.IsNullOrEmpty(str))
                {
                    brlm.AddRange(last.Select(c => c).Reverse());
                    return brlm;
                }
            }

            // bvǉ
            var ct = 0;
            string tmp = str;
            // ct holds the tag of the pending prefix. The prefix characters '"', ',', ';', '.',
            // '^' and '_' are not emitted when read, and a second prefix replaces a pending one.
            // Example: "D,N" gives 'D', then ',' sets 6, then 'N' -> "ATION", giving "DATION".
            foreach (var c in tmp)
            {
                if (c == '"')
                {
                    ct = 5;
                    continue;
                }
                if (c == ',')
                {
                    ct = 6;
                    continue;
                }
                if (c == ';')
                {
                    ct = 56;
                    continue;
                }
                if (c == '.')
                {
                    ct = 46;
                    continue;
                }
                if (c == '^')
                {
                    ct = 45;
                    continue;
                }
                if (c == '_')
                {
                    ct = 456;
                    continue;
                }
                switch (ct)
                {
                    // Each case clears ct before its lookup, so a prefix applies to exactly one
                    // following character. On a miss, both the prefix and the character are
                    // copied.
                    case 5:
                        ct = 0;
                        if ((lst = ToGradeI_Dot5(c)) != null)
                        {
                            brlm.AddRange(lst.Select(d => d));
                        }
                        else
                        {
                            brlm.Add('"');
                            brlm.Add(c);
                        }
                        break;
                    case 56:
                        ct = 0;
                        if ((lst = ToGradeI_Dots56(c)) != null)
                        {
                            brlm.AddRange(lst.Select(d => d));
                        }
                        else
                        {
                            brlm.Add(';');
                            brlm.Add(c);
                        }
                        break;
                    case 6:
                        ct = 0;
                        if ((lst = ToGradeI_Dot6(c)) != null)
                        {
                            brlm.AddRange(lst.Select(d => d));
                        }
                        else
                        {
                            brlm.Add(',');
                            brlm.Add(c);
                        }
                        break;
                    case 46:
                        ct = 0;
                        if ((lst = ToGradeI_Dots46(c)) != null)
                        {
                            brlm.AddRange(lst.Select(d => d));
                        }
                        else
                        {
                            brlm.Add('.');
                            brlm.Add(c);
                        }
                        break;
                    case 45:
                        ct = 0;
                        if ((lst = ToGradeI_Dots45(c)) != null)
                        {
                            brlm.AddRange(lst.Select(d => d));
                        }
                        else
                        {
                            brlm.Add('^');
                            brlm.Add(c);
                        }
                        break;
                    case 456:
                        // After '_', an 'X' is not looked up: "_X" is copied, and state 4561
                        // copies further characters up to and including the first non-'X'.
                        // Example: "_XXL" comes out unchanged.
                        if (c == 'X')
                        {
                            brlm.Add('_');
                            brlm.Add(c);
                            ct = 4561;
                        }
                        else
                        {
                            ct = 0;
                            if ((lst = ToGradeI_Dots456(c)) != null)
                            {
                                brlm.AddRange(lst.Select(d => d));
                            }
                            else
                            {
                                brlm.Add('_');
                                brlm.Add(c);
                            }
                        }
                        break;
                    case 4561:  // _57X[Ŗ𖡖͊Ԕ肱܂ĂB
                        brlm.Add(c);
                        if (c != 'X')
                        {
                            ct = 0;
                        }
                        break;
                    default:
                        // With no prefix pending, each character goes through contra_another, e.g.
                        // '%' -> "SH"; characters not in the table are copied.
                        if ((lst = ToGradeI_Another(c)) != null)
                        {
                            brlm.AddRange(lst.Select(d => d));
                        }
                        else
                        {
                            brlm.Add(c);
                        }
                        break;
                }
            }
            // The held suffix is appended last, restored to its original order.
            brlm.AddRange(last.Select(c => c).Reverse());
            return brlm;
        }

        /// <summary>
        /// to񂩔ʁij
        /// @brlbtꍇA^solnullԂ
        /// ^̓R[hBꍇA4Ԃ
        /// 읶-2-3Ζɂ锻ʗpP
        /// </summary>
        /// <param name="bs"></param>
        /// <returns></returns>
        private string Transact_into(string bs)
        {
            // P
            if (string.IsNullOrEmpty(bs))
            {
                // Returns null unless bs has at least three characters and starts with "96"; the
                // caller then removes exactly two characters.
                return null;
            }

            if (bs.Length < 3)
            {
                return null;
            }

            string ret = null;
            // Example: "96X" yields "INTO " with a trailing space, optionally wrapped in markers.
            if ((bs[0] == '9') && (bs[1] == '6'))
            {
                if (underline_flag)
                {
                    return ret = U_O + "INTO " + U_C;
                }
                return ret = "INTO ";
            }
            return ret;
        }

        /// <summary>
        /// to񂩔ʁit/b)brlbtꍇA^solnullԂ
        // ^̓R[hBꍇAL[̒ԂԂ
        // Ť[-2-3Ζɂ锻ʃ{ED
        /// </summary>
        /// <param name="bs"></param>
        /// <returns></returns>
        private string Transact_to_by(string bs)
        {
            // P
            if (string.IsNullOrEmpty(bs))
            {
                // Needs at least two characters, so a lone '6' or '0' is not taken. '6' gives "TO
                // " and '0' gives "BY ", each with a trailing space, and the caller removes one
                // character.
                return null;
            }
            if (bs.Length < 2)
            {
                return null;
            }

            string ret = null;
            if (bs[0] == '6')
            {
                if (underline_flag)
                {
                    return ret = U_O + "TO " + U_C;
                }
                return ret = "TO ";
            }
            if (bs[0] == '0')
            {
                if (underline_flag)
                {
                    return ret = U_O + "BY " + U_C;
                }
                return ret = "BY ";
            }
            return ret;
        }

        /// <summary>
        /// 2ȏo݂Ȃꍇ鏈
        /// </summary>
        /// <param name="bs"></param>
        /// <returns></returns>
        private string Transact_MoreThan2Length(string bs)
        {
            // P
            if (string.IsNullOrEmpty(bs))
            {
                // Looks only at the first character, and only when bs has two or more, so a
                // one-character remainder is never expanded here. The stored value, markers
                // included, is returned as is.
                return null;
            }

            if (bs.Length < 2)
            {
                return null;
            }
            if (contra_others.ContainsKey(bs.First()))
            {
                return contra_others[bs.First()];
            }
            return null;
        }

        /// <summary>
        /// oXgSG[h1P[v\z͏1
        /// ꂪ͉ɕϊlԂ
        /// ȂΉlĂԂ^͏PS
        /// </summary>
        /// <param name="bs">Œ蕶</param>
        /// <returns>ϊ</returns>
        private string ToGradeI_OneToOne(string bs)
        {
            // Exact, case-sensitive match of the whole string against contra_word keys; null lets
            // ToGradeI_Word fall through to the next stage.
            if (contra_word.ContainsKey(bs))
            {
                return contra_word[bs];
            }
            return null;
        }

        /// <summary>
        /// `ŷ݂̌(Ȃꍇ͉ԂȂ)
        /// ^̓L` + * + A÷܂=> AOT*A/GOOD*M/L
        /// PS
        /// </summary>
        /// <param name="bs"></param>
        /// <returns></returns>
        private string ToGradeI_TopOfWord(string bs)
        {
            // Returns the matching key itself, not its expansion, so the caller can cut key.Length
            // characters and then index contra_top. Example: "CDX" returns "CD".
            string ret = null;
            foreach (var str in contra_top.Keys)
            {
                if (bs.IndexOf(str) == 0)
                {
                    ret = str;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// 5̓uĂtBo֐
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        private string ToGradeI_Dot5(char ch)
        {
            // Character after '"', e.g. 'D' -> "DAY"; null makes the caller copy the prefix and
            // the character.
            if (contra_5.ContainsKey(ch))
            {
                return contra_5[ch];
            }
            return null;
        }

        /// <summary>
        /// 6͈ł́t&bͰ֐
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        private string ToGradeI_Dot6(char ch)
        {
            // Character after ',', e.g. 'N' -> "ATION"; null means copy both.
            if (contra_6.ContainsKey(ch))
            {
                return contra_6[ch];
            }
            return null;
        }

        /// <summary>
        /// 56͈ł́t&bͰ֐
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        private string ToGradeI_Dots56(char ch)
        {
            // Character after ';', e.g. 'E' -> "ENCE"; null means copy both.
            if (contra_56.ContainsKey(ch))
            {
                return contra_56[ch];
            }
            return null;
        }

        /// <summary>
        /// 46͈ł́t&bͰ֐
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        private string ToGradeI_Dots46(char ch)
        {
            // Character after '.', e.g. 'S' -> "LESS"; null means copy both.
            if (contra_46.ContainsKey(ch))
            {
                return contra_46[ch];
            }
            return null;
        }

        /// <summary>
        /// 45͈ł́t&bͰ֐
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        private string ToGradeI_Dots45(char ch)
        {
            // Character after '^', e.g. ':' -> "WHOSE"; null means copy both.
            if (contra_45.ContainsKey(ch))
            {
                return contra_45[ch];
            }
            return null;
        }

        /// <summary>
        /// 456͈ł́t&bͰ֐
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        private string ToGradeI_Dots456(char ch)
        {
            // Character after '_' other than 'X', e.g. 'W' -> "WORLD"; null means copy both.
            if (contra_456.ContainsKey(ch))
            {
                return contra_456[ch];
            }
            return null;
        }

        /// <summary>
        /// ْṽypt[WAkttւB
        /// </summary>
        /// <param name="ch"></param>
        /// <returns></returns>
        private string ToGradeI_Another(char ch)
        {
            // Fallback for a character with no pending prefix, e.g. '&' -> "AND"; null means the
            // character is copied.
            if (contra_another.ContainsKey(ch))
            {
                return contra_another[ch];
            }
            return null;
        }
    }
}
