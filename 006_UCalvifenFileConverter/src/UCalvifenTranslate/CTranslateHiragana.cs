/*
 * Translates one line of ASCII-coded braille into Japanese kana and symbol text, mostly by paired
 * lookup tables: a prefix character picks a Brl_ string, and the index of the next character in it
 * picks the entry of the matching Jpn_ array. TranslateToKana walks the line with one index, asks
 * CheckingHiragana to classify the cell or cells at each position as a JpnFlag, then appends the
 * mapped text and moves the index past what was used. CheckingNote, CheckingHaifun and
 * CheckingNumberWithBracked help the classifier decide. When a flag marks math, English, computer
 * or chemistry-unit text, the rest of the line is returned as the first tuple item with
 * htpr.ToMode set for the next translator. The classifier leaves values in JpnHaifun_Pos and
 * JpnChemicalLength, and htpr must be set, so each flag has to be handled right after the
 * CheckingHiragana call that produced it.
 */
namespace UCalvifenTranslate
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// ひらがな用変換クラス
    /// </summary>
    internal class CTranslateHiragana : CTranslateToKana_Base
    {
        /// <summary>
        /// 括弧の開閉位置
        /// </summary>
        private int JpnBracket_Pos;

        /// <summary>
        /// ハイフンの位置
        /// </summary>
        private int JpnHaifun_Pos;

        /// <summary>
        /// 化学式の文字数
        /// </summary>
        private int JpnChemicalLength;

        /// <summary>
        /// 変換パラメータ
        /// </summary>
        private CTranslateToKanaParameters htpr;

        /// <summary>
        /// *点字ひらがな:ABCFI*<%$[:\?]WORNQTKLMPSUVX&!Z(Y=)+>EHDGJ'903126#-
        /// </summary>
        private string Brl_Hira = "ABCFI*<%$[:\\?]WORNQTKLMPSUVX&!Z(Y=)/+>EHDGJ'903126#-";

        /// <summary>
        /// *点字ひらがなの日本語訳
        /// </summary>
        private string[] Jpn_Hira = new string[]
        {
            "あ", "い", "う", "え", "お", "か", "き", "く", "け", "こ", "さ", "し", "す", "せ", "そ", "た", "ち","つ",
            "て", "と", "な", "に", "ぬ", "ね", "の", "は", "ひ", "ふ", "へ", "ほ", "ま", "み", "む", "め", "も",
            "や", "ゆ", "よ", "ら", "り", "る", "れ", "ろ", "わ", "を", "ん", "ー", "っ", "ぃ","ぇ", "数", "‐",
        };

        /// <summary>
        /// "が前に来ると、文字が変化する
        /// 点字ひらがな5 : " *<%$[:\?]WORNQTUVX&!Z(Y=C-71
        /// </summary>
        private string Brl_Hira5 = " *<%$[:\\?]WORNQTUVX&!Z(Y=C-71";

        /// <summary>
        /// "が前に来ると、文字が変化する際の日本語訳
        /// </summary>
        private string[] Jpn_Hira5 = new string[]
        {
            "・　", "が", "ぎ", "ぐ", "げ", "ご", "ざ", "じ", "ず", "ぜ", "ぞ", "だ", "ぢ", "づ", "で", "ど",
            "ば", "び", "ぶ", "べ", "ぼ", "●", "▲", "■", "＊", "ヴ", "‘", "［", "："};

        /// <summary>
        /// @が前に来ると、拗音となる
        /// </summary>
        private string Brl_Hira4 = "F*%$[:\\?]WORNQTKMPSUX&!ZY)EDJ";

        /// <summary>
        /// @が前に来ると、拗音となる際の日本語訳
        /// </summary>
        private string[] Jpn_Hira4 = new string[]
        {
            "いぇ",
            "きゃ", "きゅ", "きぇ", "きょ", "しゃ", "すぃ", "しゅ", "しぇ", "しょ", "ちゃ",
            "てぃ", "ちゅ", "ちぇ", "ちょ", "にゃ", "にゅ", "にぇ", "にょ", "ひゃ", "ひゅ",
            "ひぇ", "ひょ", "みゃ", "みゅ", "みょ", "りゃ", "りゅ", "りょ",
        };

        /// <summary>
        /// ,が前に来ると、半濁音や日本語アルファベットとなる
        /// </summary>
        private string Brl_Hira6 = "UVX&!ABCDEFGHIJKLMNOPQRSTWYZ2'-";

        /// <summary>
        /// ,が前に来ると、半濁音や日本語アルファベットとなる際の日本語訳
        /// </summary>
        private string[] Jpn_Hira6 = new string[]
        {
            "ぱ", "ぴ", "ぷ",  "ぺ", "ぽ", "Ａ", "Ｂ", "Ｃ", "Ｄ", "Ｅ", "Ｆ", "Ｇ", "Ｈ", "Ｉ", "Ｊ", "Ｋ", "Ｌ", "Ｍ",
            "Ｎ", "Ｏ", "Ｐ", "Ｑ", "Ｒ", "Ｓ", "Ｔ", "Ｗ", "Ｙ", "Ｚ", "＞", "＿","："
        };

        /// <summary>
        /// ^が前に来ると、濁音の拗音となる
        /// </summary>
        private string Brl_Hira45 = "*%[:\\?]WORNTUX!";

        /// <summary>
        /// ^が前に来ると、濁音の拗音となる
        /// </summary>
        private string[] Jpn_Hira45 = new string[]
        {
            "ぎゃ", "ぎゅ", "ぎょ", "じゃ", "ずぃ", "じゅ", "じぇ",  "じょ",
            "ぢゃ", "でぃ",  "ぢゅ",  "ぢょ",  "びゃ", "びゅ", "びょ",
        };

        /// <summary>
        /// .が前に来ると、拗音となる
        /// </summary>
        private string Brl_Hira46 = "NUX!+>";

        /// <summary>
        /// .が前に来ると、拗音となる
        /// </summary>
        private string[] Jpn_Hira46 = new string[]
        {
            "てゅ", "ぴゃ",  "ぴゅ",  "ぴょ",  "ふゅ", "ふょ"
        };

        /// <summary>
        /// _が前に来ると、特殊音や記号となる
        /// </summary>
        private string Brl_Hira456 = "N+>/ ";

        /// <summary>
        /// _が前に来ると、特殊音や記号となる
        /// </summary>
        private string[] Jpn_Hira456 = new string[]
        {
            "デュ", "ヴュ", "ヴょ", "／", "｜"
        };

        /// <summary>
        /// 5が前に来ると、特殊音となる
        /// </summary>
        private string Brl_Hira26 = " BFI*<$[ORNQTUV&!";

        /// <summary>
        /// 5が前に来ると、特殊音となる
        /// </summary>
        private string[] Jpn_Hira26 = new string[]
        {
            "‽　",
            "ウィ", "ウェ", "ウォ", "クァ", "クィ", "クェ",
            "クォ", "ツァ", "ツィ", "トゥ", "ツェ",  "ツォ",
            "ファ", "フィ", "フェ", "フォ",
        };

        /// <summary>
        /// 4が前に来ると、濁音の特殊音となる
        /// </summary>
        private string Brl_Hira256 = " *<$[NUV&!";

        /// <summary>
        /// 4が前に来ると、濁音の特殊音となる
        /// </summary>
        private string[] Jpn_Hira256 = new string[]
        {
            "。 ",
            "グァ", "グィ", "グェ", "グォ",
            "ドゥ",
            "ヴァ", "ヴィ", "ヴェ", "ヴォ",
        };

        /// <summary>
        /// -が前に来ると、記号となる
        /// </summary>
        private string Brl_Hira36 = "12-";

        /// <summary>
        /// -が前に来ると、記号となる
        /// </summary>
        private string[] Jpn_Hira36 = new string[]
        {
            "’",
            "』", "～",
        };

        /// <summary>
        /// ;が前に来ると、ローマ字となる
        /// </summary>
        private string Brl_Hira56 = "ABCDEFGHIJKLMNOPQRSTUVWXYZ4";

        /// <summary>
        /// ;が前に来ると、ローマ字となる
        /// </summary>
        private string[] Jpn_Hira56 = new string[]
        {
            "ａ", "ｂ", "ｃ", "ｄ", "ｅ", "ｆ", "ｇ", "ｈ", "ｉ", "ｊ", "ｋ", "ｌ", "ｍ", "ｎ", "ｏ", "ｐ", "ｑ", "ｒ", "ｓ", "ｔ","ｕ",
            "ｖ", "ｗ", "ｘ", "ｙ", "ｚ", "。",
        };

        /// <summary>
        /// ;,が前に来ると、大文字ローマ字となる
        /// </summary>
        private string Brl_Hira566 = "ABCDEFGHIJKLMNOPQRSTUVWXYZ4";

        /// <summary>
        /// ;,が前に来ると、大文字ローマ字となる
        /// </summary>
        private string[] Jpn_Hira566 = new string[]
        {
            "Ａ", "Ｂ", "Ｃ", "Ｄ", "Ｅ", "Ｆ", "Ｇ", "Ｈ", "Ｉ", "Ｊ", "Ｋ", "Ｌ", "Ｍ", "Ｎ", "Ｏ", "Ｐ", "Ｑ", "Ｒ", "Ｓ", "Ｔ","Ｕ",
            "Ｖ", "Ｗ", "Ｘ", "Ｙ", "Ｚ", "。",
        };

        /// <summary>
        /// 記号5-6
        /// </summary>
        private string Brl_OnlyAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// *点字記号:' -72
        /// </summary>
        private string Brl_Kigou56 = " '-72";

        /// <summary>
        /// *日本語記号
        /// </summary>
        private string[] Jpn_Kigou56 = new string[]
        {
            "、", "＜", "『","｛", "注"
        };

        /// <summary>
        /// 点字数字
        /// </summary>
        private string Brl_Number = "ABCDEFGHIJ1'3";

        /// <summary>
        /// 数字
        /// </summary>
        private string[] Jpn_Number = new string[]
        {
            "１", "２", "３",  "４", "５", "６", "７", "８", "９", "０", "．", "，", "："
        };

        /// <summary>
        /// #が前に来ると、数字となる
        /// </summary>
        private string Brl_UnderNumber = "1234567890";

        /// <summary>
        /// #が前に来ると、数字となる
        /// </summary>
        private string[] Jpn_UnderNumber = new string[]
        {
            "1", "2", "3",  "4", "5", "6", "7", "8", "9", "0"
        };

        /// <summary>
        /// ギリシア語
        /// </summary>
        private string Brl_Greek = "ABGDEZ:?IKLMNXOPRSTUF&YW";

        /// <summary>
        /// 小文字ギリシア語
        /// </summary>
        private string[] Jpn_SmallGreek = new string[]
        {
            "α", "β", "γ", "δ", "ε", "ζ", "η", "θ", "ι", "κ", "λ", "µ", "ν", "ξ", "ο", "π", "ρ", "σ", "τ", "υ", "φ", "χ", "ψ","ω"
        };

        /// <summary>
        /// 大文字ギリシア語
        /// </summary>
        private string[] Jpn_LargeGreek = new string[]
        {
            "Α", "Β", "Γ", "Δ", "Ε", "Ζ", "Η", "Θ", "Ι", "Κ", "Λ", "Μ", "Ν", "Ξ", "Ο", "Π", "Ρ", "Σ", "Τ", "Υ", "Φ", "Χ", "Ψ", "Ω"
        };

        /// <summary>
        /// 三つ文字
        /// </summary>
        private string[] Jpn_ThreeChars = new string[]
        {
            "〔", "〕", "《", "》"
        };

        /// <summary>
        /// 記号2356
        /// </summary>
        private string Brl_Kigou2356 = "127";

        /// <summary>
        /// 記号2356
        /// </summary>
        private string[] Jpn_Kigou2356 = new string[]
        {
            "］", "｝", "点注"
        };

        /// <summary>
        /// 文末
        /// </summary>
        private string Brl_Last = "456;\"_";

        /// <summary>
        /// 文末変換
        /// </summary>
        private string[] Jpn_Last = new string[]
        {
            "。", "？", "！", "、", "・","｜"
        };

        /// <summary>
        /// 句読点の後に来る文字
        /// </summary>
        private string Brl_Stop = "-7;\"_#";

        /// <summary>
        /// 空白
        /// </summary>
        private string JpnBlank = "□";

        /// <summary>
        /// 空白１種
        /// </summary>
        private string JpnBlankOne = "■";

        /// <summary>
        /// 中括弧
        /// </summary>
        private string[] JpnBracket = new string[] { "｜", "｜" };

        /// <summary>
        /// ハイフン
        /// </summary>
        private string[] JpnHaifun = new string[]
        {
            "‐",  "‐"
        };

        /// <summary>
        /// 注
        /// </summary>
        private string JpnNote = "注";

        /// <summary>
        /// 二点リーダー
        /// </summary>
        private string Jpn_TwoDots = "‥";

        /// <summary>
        /// 三点リーダー
        /// </summary>
        private string Jpn_ThreeDots = "…";

        /// <summary>
        /// 括弧付き数字の点字
        /// </summary>
        private string BrlNumberWithBracket = "8ABCDEFGHIJ/0";

        /// <summary>
        /// 記号8_ABCDEFGHIJ_/_
        /// </summary>
        private string NumberWithBracket = "(1234567890/)";

        /// <summary>
        /// エラー
        /// </summary>
        private string JpnError = "J.";

        /// <summary>
        /// まる
        /// </summary>
        private string JpnMaruPlus = "。";

        /// <summary>
        /// なか点
        /// </summary>
        private string JpnNakaten = "・";

        /// <summary>
        /// まる
        /// </summary>
        private string JpnPeriod = "。";

        /// <summary>
        /// ビックリのみ
        /// </summary>
        private string JpnExclaimationMark = "！";

        /// <summary>
        /// はてなのみ
        /// </summary>
        private string JpnQuestionMark = "？";

        /// <summary>
        /// 記号＋
        /// </summary>
        private string JpnKigouPlus = "＋";

        /// <summary>
        /// 米印
        /// </summary>
        private string Jpn_Asterisk = "※";

        /// <summary>
        /// ゆえに
        /// </summary>
        private string Jpn_MathHence = "∴";

        /// <summary>
        /// なぜならば
        /// </summary>
        private string Jpn_MathBecause = "∵";

        /// <summary>
        /// 数式と判定させない記号
        /// </summary>
        private System.Text.RegularExpressions.Regex RgxExcludeMath = new System.Text.RegularExpressions.Regex(@"[;#],{0,2}[A-JVX]{1,5}[47\-]");

        /// <summary>
        /// 数式と判定させない英字記号(複合)
        /// </summary>
        private System.Text.RegularExpressions.Regex RgxExcludeWordsToMath = new System.Text.RegularExpressions.Regex(@"#[A-J]{1,}(\$O|\S0|""\*N|\*""\$N|""[\\XT]|[\^@\.]!3|,?[X&!]0|\[|@?\?3|,UO30|\*%|\*\[%|@T%\]0|&B=0|@\?DB|\^\[3|\*B|@\*%|ZB|U\[|""OB|@\[%|[@\^]?W3|["",]?(?:!0|U[B0])|[\-7]|Z""Q)");

        /// <summary>
        /// 正規表現
        /// 括弧付き数字
        /// </summary>
        protected System.Text.RegularExpressions.Regex RgxNumberWithBracket = new System.Text.RegularExpressions.Regex(@"^8#[A-J]{1,3}(?:/#[A-J]{1,3}){0,1}0(?:#{0,1}(?:[\s1]|$)){0,1}");

        /// <summary>
        /// 正規表現
        /// 括弧で囲まれた英字。数式とはみなさない
        /// </summary>
        private System.Text.RegularExpressions.Regex RgxJUnit = new System.Text.RegularExpressions.Regex(@"^7{0,1};[A-Z/',]{1,}7");

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CTranslateHiragana()
        {
        }

        /// <summary>
        /// どの種類の文字か判定し、通訳クラスと相応しいかどうかを判定します。
        /// </summary>
        /// <param name="tm">判定対象</param>
        /// <returns>判定結果</returns>
        internal override bool IsMyName(TranslateMode tm)
        {
            // This class accepts only TranslateMode.Japanese; every other mode, including the math
            // and chemistry modes it hands text to, returns false.
            if (tm != TranslateMode.Japanese)
            {
                return false;
            }

            // Agrees with Myname, which reports the same mode.
            return true;
        }

        /// <summary>
        /// 通訳クラスの名前。
        /// </summary>
        /// <returns></returns>
        internal override TranslateMode Myname()
        {
            // The same value is written into htpr.CurrentMode at the end of TranslateToKana.
            return TranslateMode.Japanese;
        }

        /// <summary>
        /// 「;#数字2」の注記号かどうかの判定
        /// </summary>
        /// <param name="s">行の文字列</param>
        /// <param name="n">;の位置</param>
        /// <returns>判定結果</returns>
        private bool CheckingNote(string s, int n)
        {
            // A null or empty line can hold no note mark.
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }

            // The post-increment checks the ';' at n and then moves n onto the following
            // character.
            if (s.Skip(n++).FirstOrDefault() != ';')
            {
                return false;
            }

            // The character right after the ';' must be '#'.
            if (s.Skip(n).FirstOrDefault() != '#')
            {
                return false;
            }

            // #の後に数字が続く場合
            if (!Brl_OnlyAlphabet.Take(10).Contains(s.Skip(n = n + 1).FirstOrDefault()))
            {
                // Take(10) of Brl_OnlyAlphabet is "ABCDEFGHIJ", the digit cells, and at least one
                // of them must come right after the '#'.
                return false;
            }

            // Each test looks one place ahead and then bumps n, so when the loop stops n points at
            // the first character that is not a digit cell. Trace of ";#AB2" from n = 0: index 3
            // 'B' passes, index 4 '2' fails, and n ends at 4.
            while (Brl_OnlyAlphabet.Take(10).Contains(s.Skip(n++ + 1).FirstOrDefault()))
            {
            }

            // The digit run must be closed by '2'; a line end gives '\0' from FirstOrDefault and
            // fails here.
            if (s.Skip(n).FirstOrDefault() != '2')
            {
                return false;
            }

            // TranslateToKana relies on this shape when it handles JpnFlag_Note: it emits "注", the
            // digits, and lets the closing '2' be skipped.
            return true;
        }

        /// <summary>
        /// 「-」がハイフンとして扱われるかどうかの判定
        /// </summary>
        /// <param name="s">行全体の文字列</param>
        /// <param name="n">対象の文字</param>
        /// <returns>判定結果</returns>
        private JpnFlag CheckingHaifun(string s, int n)
        {
            // Unless a rule below matches, the '-' stays an ordinary cell and later goes through
            // the Brl_Hira table.
            JpnFlag ret = JpnFlag.JpnFlag_OneChar;
            // FirstOrDefault gives '\0' past the end, so a '-' at the end of the line reads as
            // followed by '\0'.
            char c = s.Skip(n + 1).FirstOrDefault();  //次の文字
            // A '-' at index 0 gets '\0' as its previous character, so the line start and a
            // preceding space are handled alike.
            char c_1 = n == 0 ? '\0' : s.Skip(n - 1).FirstOrDefault();  //前の文字

            switch (c_1)
            {
                // At the line start or after a space, the hyphen takes JpnHaifun[0].
                case '\0':  //行の最初にハイフンが来た場合
                case ' ':
                    JpnHaifun_Pos = 0;
                    ret = JpnFlag.JpnFlag_Haifun;
                    break;

                // After '7' it is a hyphen, but JpnHaifun_Pos keeps whatever value an earlier call
                // left there, because this field is never reset per line.
                case '7':
                    ret = JpnFlag.JpnFlag_Haifun;
                    break;
            }

            // Once the hyphen is settled by the previous character, the digit and letter tests
            // below are skipped.
            if (ret == JpnFlag.JpnFlag_Haifun)
            {
                return ret;
            }

            // 数字に挟まれている場合の判定
            if (n >= 2 && (c_1 >= 'A' && c_1 <= 'J') && (c >= 'A' && c <= 'J'))
            {
                // The previous and next characters are both digit cells A–J, so this walks back
                // over Brl_Number characters to check that the run began with the number sign.
                int pos = n - 1;
                while (pos >= 0)
                {
                    if (!Brl_Number.Contains(s.Skip(pos).FirstOrDefault()))
                    {
                        break;
                    }

                    pos--;
                }

                // Example "#AB-CD" at n = 3: the walk passes 'B' and 'A' and stops on '#' at 0, so
                // the '-' stays a one-character cell inside the number.
                if (pos >= 0 && s.Skip(pos).FirstOrDefault() == '#')
                {
                    return ret;
                }
            }

            // Same idea for roman letters: it walks back over letters and ',' capital marks
            // looking for the ';' that opened the letter run.
            if (n >= 3 && Brl_OnlyAlphabet.Contains(c_1))
            {
                int pos = n - 1;
                while (pos >= 0)
                {
                    char cc = s.Skip(pos).FirstOrDefault();

                    if (!Brl_OnlyAlphabet.Contains(cc) && cc != ',')
                    {
                        break;
                    }

                    pos--;
                }

                // If the run is opened by ';', the '-' belongs to the roman-letter text and is not
                // treated as a hyphen.
                if (pos >= 0 && s.Skip(pos).FirstOrDefault() == ';')
                {
                    return ret;
                }
            }

            // When the next character ends the word or starts punctuation or certain symbols, the
            // '-' is a hyphen and takes JpnHaifun[1].
            switch (c)
            {
                case '\0':  //行の最後にハイフンが来た場合
                case ' ':
                case '"':
                case '\'':
                case '4':
                case '9':
                case ';':
                case 'S':
                case 'T':
                    JpnHaifun_Pos = 1;
                    ret = JpnFlag.JpnFlag_Haifun;
                    break;

                default:
                    break;
            }

            // The caller maps JpnFlag_Haifun through JpnHaifun_Pos; both entries of JpnHaifun hold
            // the same character.
            return ret;
        }

        /// <summary>
        /// 8#で始まって0で終わっているかどうかの判定
        /// </summary>
        /// <param name="s">行全体の文字列</param>
        /// <returns>判定結果</returns>
        private bool CheckingNumberWithBracked(string s)
        {
            // The pattern needs '8#', one to six digit, '/' or '#' cells, and a closing '0'. The
            // caller passes the text from the '8' onward.
            System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex(@"8#[ABCDEFGHIJ/#]{1,6}0");

            System.Text.RegularExpressions.Match mtch = rgx.Match(s);
            if (!mtch.Success)
            {
                return false;
            }

            // The match must start at that '8'. Example "8#AB0" passes; "8#ABCDEFG0" has seven
            // inner cells, finds no match, and returns false.
            if (mtch.Index != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 記号7の後、次の7までの間が単位記号だけかどうかの判定
        /// </summary>
        /// <param name="s">行全体の文字列</param>
        /// <param name="n">7の位置</param>
        /// <returns>判定結果</returns>
        private bool CheckingUnit(string s, int n)
        {
            // Lists the cells that may appear in a unit.
            string Brl_Unit = @"2""3>-.[$+!&;4\_?]=";

            bool ret = false;
            // Scanning starts two places after n, so the character right after position n is not
            // examined; it stops at the next '7' or the line end.
            foreach (var c in s.Skip(n + 2).TakeWhile(d => d != '7'))
            {
                // The assignment keeps the result of the last test, so one character outside
                // Brl_Unit makes the answer false.
                if (!(ret = Brl_Unit.Contains(c)))
                {
                    break;
                }
            }

            // If nothing lies between the start point and the next '7', the loop never runs and
            // the result is false.
            return ret;
        }

        /// <summary>
        /// 判定された種類の点訳
        /// </summary>
        /// <param name="s">訳される文字列</param>
        /// <param name="n">訳される文字列と一致する場所</param>
        /// <returns>判定された種類</returns>
        private JpnFlag CheckingHiragana(string s, int n)
        {
            // JpnFlag.None is also what TranslateToKana uses as its stop signal.
            if (string.IsNullOrEmpty(s))
            {
                return JpnFlag.None;
            }

            // Any case below that sets no flag leaves OneChar, so TranslateToKana then looks the
            // character up in Brl_Hira or writes the error text.
            JpnFlag jf = JpnFlag.JpnFlag_OneChar;
            string skStrng = string.Empty;

            // 一文字だけとりあえず訳しておく
            char c = s.Skip(n).FirstOrDefault();

            // The base-class extended-dots test runs first, before every rule below, including the
            // line-end and '\0' cases.
            if (CheckWithExtendedDots(c))
            {
                return JpnFlag.JpnFlag_WithExtendedDots;
            }

            //次の文字
            char c1 = s.Skip(n + 1).FirstOrDefault();

            //行の最後にある記号
            if (c1 == '\0' && Brl_Last.Contains(c))
            {
                // Punctuation cells as the very last character of the line take precedence over
                // the switch. Example: a line ending in '4' gives Brl_Last index 0, which is "。".
                return JpnFlag.jpnFlag_Last;
            }

            switch (c)
            {
                // Past the end of the line FirstOrDefault yields '\0', which ends the translation
                // loop.
                case '\0':  //行の終わり
                    jf = JpnFlag.None;
                    break;

                case ' ':  //空白
                    jf = JpnFlag.JpnFlag_Space;
                    break;

                // '8' either opens a bracketed number such as "8#AB0" or, if not followed by a
                // space, hands the rest of the line after the '8' to the English translator.
                case '8':
                    // skStrng gets the remainder of the line from the '8' onward, so the regex
                    // anchor in CheckingNumberWithBracked lines up with the '8'.
                    if (CheckingNumberWithBracked(skStrng = new string(s.Skip(n).ToArray())))
                    {
                        jf = JpnFlag.JpnFlag_NumberWithBracket;
                    }
                    else if (c1 != ' ')
                    {
                        jf = JpnFlag.JpnFlag_ToEnglish;
                    }

                    break;

                case '/':  // 空白に挟まれた/'はゆえに
                    // The math marks are recognised only when the Japanese mode is not
                    // NonMathematics.
                    if (htpr.JapaneseMode != TranslateMode.NonMathematics)
                    {
                        // At the line start, "/' " must be followed by a space. Anywhere else it
                        // needs a space on both sides, checked as " /' ".
                        if (n == 0)
                        {
                            if (s.Skip(n).Take(3).SequenceEqual("/' "))
                            {
                                jf = JpnFlag.JpnFlag_MathHence;
                            }
                        }
                        else if (s.Skip(n - 1).Take(4).SequenceEqual(" /' "))
                        {
                            jf = JpnFlag.JpnFlag_MathHence;
                        }
                    }

                    break;

                // Works like the '/' case, but for "*A" between spaces, which becomes "∵".
                case '*':  // 空白に挟まれた*Aはなぜならば
                    if (htpr.JapaneseMode != TranslateMode.NonMathematics)
                    {
                        if (n == 0)
                        {
                            if (s.Skip(n).Take(3).SequenceEqual("*A "))
                            {
                                jf = JpnFlag.JpnFlag_MathBecause;
                            }
                        }
                        else if (s.Skip(n - 1).Take(4).SequenceEqual(" *A "))
                        {
                            jf = JpnFlag.JpnFlag_MathBecause;
                        }
                    }

                    break;

                case '"':
                    // "\"--" is a three-cell bracket and becomes Jpn_ThreeChars[0] "〔";
                    // TranslateToKana then skips the two '-'.
                    if (s.Skip(n).Take(3).SequenceEqual("\"--"))
                    {
                        jf = JpnFlag.JpnFlag_5_36_36;
                    }
                    else
                    {
                        // In math or chemistry mode, '"' followed by '7' hands off a chemistry
                        // unit if "71" appears later in the line. Since the search starts at n +
                        // 1, any match has an index greater than 0.
                        if (c1 == '7')
                        {
                            if (htpr.JapaneseMode == TranslateMode.Mathematics || htpr.JapaneseMode == TranslateMode.Chemistry)
                            {
                                if (s.IndexOf("71", n + 1) > 0)
                                {
                                    jf = JpnFlag.JpnFlag_ChemicalUnit;
                                    break;
                                }
                            }
                        }

                        // 点字ひらがな5
                        if (Brl_Hira5.Contains(c1))
                        {
                            // Brl_Hira5 begins with a space, so '"' followed by a space becomes
                            // "・" plus a space and uses two characters.
                            if (c1 == ' ')
                            {
                                // 中点と空白
                                jf = JpnFlag.JpnFlag_NakatenPlus;
                            }
                            else
                            {
                                // Example "\"*": '*' is at index 1 of Brl_Hira5, so Jpn_Hira5[1]
                                // "が" is emitted.
                                jf = JpnFlag.JpnFlag_5;
                            }
                        }
                    }

                    break;

                // The '.', '@' and '^' prefixes set a flag only if the next character is in their
                // own table. Otherwise the prefix falls back to a one-character lookup.
                case '.':
                    if (Brl_Hira46.Contains(c1))
                    {
                        jf = JpnFlag.JpnFlag_46;
                    }
                    break;

                case '@':
                    if (Brl_Hira4.Contains(c1))
                    {
                        jf = JpnFlag.JpnFlag_4;
                    }
                    break;

                case ',':
                    // ",8" switches the rest of the line to the computer translator;
                    // TranslateToKana drops both characters.
                    if (c1 == '8')
                    {
                        jf = JpnFlag.JpnFlag_ToAscii;
                    }
                    else if (Brl_Hira6.Contains(c1))
                    {
                        jf = JpnFlag.JpnFlag_6;
                    }
                    break;

                case '^':
                    if (Brl_Hira45.Contains(c1))
                    {
                        jf = JpnFlag.JpnFlag_45;
                    }
                    break;

                // '6' is "！" only before a space or a Brl_Stop character. Otherwise it is looked
                // up as an ordinary cell.
                case '6':  // 感嘆符
                    if (c1 == ' ' || Brl_Stop.Contains(c1))
                    {
                        jf = JpnFlag.JpnFlag_ExclaimationMark;
                    }
                    break;

                case '5':  // 疑問符
                    // '5' followed by a space is "？" plus a space when a non-space comes before
                    // it. At the line start or after a space it becomes "＋", and the space is left
                    // for the next step.
                    if (c1 == ' ')
                    {
                        // 疑問符のあとに空白
                        if (n > 0 && s.Skip(n - 1).FirstOrDefault() != ' ')
                        {
                            jf = JpnFlag.JpnFlag_QuestionMarkPlus;
                        }
                        else
                        {
                            jf = JpnFlag.JpnFlag_KigouPlus;  //記号+クラス
                        }
                    }
                    else if (Brl_Hira26.Contains(c1))
                    {
                        // Brl_Hira26 also begins with a space, but a following space is caught
                        // above, so this branch only sees its other characters.
                        jf = JpnFlag.JpnFlag_26;
                    }
                    else if (Brl_Stop.Contains(c1))
                    {
                        // '5' before a Brl_Stop character is a bare "？" and uses only one
                        // character.
                        jf = JpnFlag.JpnFlag_QuestionMark;
                    }
                    break;

                case '4':  // まる
                    // '4' follows the same pattern as '5': before a space it is "。" plus a space,
                    // with a Brl_Hira256 character it is a special sound, and before a Brl_Stop
                    // character it is a bare "。".
                    if (c1 == ' ')
                    {
                        jf = JpnFlag.JpnFlag_MaruPlus;
                    }
                    else if (Brl_Hira256.Contains(c1))
                    {
                        jf = JpnFlag.JpnFlag_256;
                    }
                    else if (Brl_Stop.Contains(c1))
                    {
                        jf = JpnFlag.JpnFlag_Period;
                    }
                    break;

                case '_':
                    // "_0" hands off to the computer translator only when FromMode equals
                    // ComputerMode.
                    if (c1 == '0' && htpr.FromMode == htpr.ComputerMode)
                    {
                        jf = JpnFlag.JpnFlag_ToAscii;
                    }
                    else if (s.Skip(n).Take(3).SequenceEqual("_XL"))
                    {
                        // "_XL"
                        jf = JpnFlag.JpnFlag_BlankOnlyOne;
                    }
                    else if (Brl_Hira456.Contains(c1))
                    {
                        // "_XL" is tested before this branch, and 'X' is not in Brl_Hira456, so an
                        // 'X' after '_' always reaches the blank test below.
                        jf = JpnFlag.JpnFlag_456;
                    }
                    else if (c1 == 'X')
                    {
                        // _XX…Lの空白
                        if (s.Skip(n = n + 1).SkipWhile(d => d == 'X').FirstOrDefault() == 'L')
                        {
                            // "_" followed by any number of 'X' and then 'L' is a run of blanks.
                            // Example "_XXXL" gives three "□" when TranslateToKana handles
                            // JpnFlag_Blank.
                            jf = JpnFlag.JpnFlag_Blank;
                        }
                    }
                    break;

                case '7':  //記号7
                    // "71", "72" and "77" map by Brl_Kigou2356 index to "］", "｝" and "点注".
                    if (Brl_Kigou2356.Contains(c1))
                    {
                        jf = JpnFlag.JpnFlag_Kigou2356;
                    }
                    else if (RgxJUnit.Match(new string(s.Skip(n).ToArray())).Success)
                    {
                        // "7;" plus letters, '/', ''' or ',' and a closing '7' is a bracketed
                        // letter run. It is not handed to math, even if the mode would allow it.
                        jf = JpnFlag.JpnFlag_Bracket;
                    }
                    else if (n > 0 && s.Skip(n - 1).FirstOrDefault() != ' ' && htpr.OptionMode == TranslateMode.Mathematics_ToUnder7)
                    {
                        // In Mathematics_ToUnder7 mode, a '7' directly after a non-space ends kana
                        // translation, and the text after the '7' goes to math.
                        jf = JpnFlag.JpnFlag_OneSkipToMath;
                    }
                    else
                    {
                        // Any other '7' is a bracket, and TranslateToKana alternates it through
                        // JpnBracket.
                        jf = JpnFlag.JpnFlag_Bracket;
                    }

                    break;

                case '-':
                    // "--1" and "--2" are three-cell brackets: "〕" and "》".
                    if (s.Skip(n).Take(3).SequenceEqual("--1"))
                    {
                        jf = JpnFlag.JpnFlag_36_36_2;
                    }
                    else if (s.Skip(n).Take(3).SequenceEqual("--2"))
                    {
                        jf = JpnFlag.JpnFlag_36_36_23;
                    }
                    else if (Brl_Hira36.Contains(c1))
                    {
                        // "-1", "-2" and "--" (when not followed by 1 or 2) map through Brl_Hira36
                        // to "’", "』" and "～".
                        jf = JpnFlag.JpnFlag_36;
                    }
                    else
                    {
                        // A lone '-' is settled by CheckingHaifun, which may also set
                        // JpnHaifun_Pos.
                        jf = CheckingHaifun(s, n);
                    }

                    break;

                case ';':  //記号5-6
                    // ";--" is the three-cell bracket "《" and is tested before any math check.
                    if (s.Skip(n).Take(3).SequenceEqual(";--"))
                    {
                        jf = JpnFlag.JpnFlag_56_36_36;
                    }
                    else
                    {
                        // Unless the next character is a space, the rest of the line from the ';'
                        // is checked for math before any roman-letter rule below gets a chance.
                        if (c1 != ' ')
                        {
                            string cs = new string(s.Skip(n).ToArray());
                            // RgxExcludeMath has no anchor, so a match anywhere in the rest of the
                            // line keeps this ';' out of math. RgxJUnit is anchored at the ';'.
                            if (!RgxJUnit.Match(cs).Success && htpr.JapaneseMode != TranslateMode.NonMathematics && !RgxExcludeMath.Match(cs).Success)
                            {
                                // "化学式ならそのまま"
                                if (htpr.JapaneseMode == TranslateMode.Chemistry)
                                {
                                    // 文字数
                                    int count = JpnChemicalLength = new CTranslateChemistry().GetChemicalStringLength(cs, ' ');  // 空白区切り

                                    // In chemistry mode, a positive length from
                                    // CTranslateChemistry makes the formula be translated inline.
                                    // JpnChemicalLength keeps that length for TranslateToKana.
                                    if (count > 0)
                                    {
                                        jf = JpnFlag.JpnFlag_Chemistry;
                                        break;
                                    }
                                }

                                // Otherwise the rest of the line from the ';' is handed to the
                                // math translator.
                                jf = JpnFlag.JpnFlag_ToMath;
                                break;
                            }
                        }

                        // Brl_Kigou56 includes the space, so "; " reaches here and becomes "、"
                        // plus a space.
                        if (Brl_Kigou56.Contains(c1))
                        {
                            jf = JpnFlag.JpnFlag_Kigou56;
                        }
                        else if (c1 == '#')
                        {
                            // ";#" is a note only in the full ";#digits2" form. Otherwise it stays
                            // OneChar.
                            if (CheckingNote(s, n))
                            {
                                jf = JpnFlag.JpnFlag_Note;
                            }
                        }
                        else if (Brl_OnlyAlphabet.Contains(c1))
                        {
                            // ';' followed by a letter opens a run of lowercase full-width roman
                            // letters.
                            jf = JpnFlag.JpnFlag_56;
                        }
                        else if (c1 == ',')
                        {
                            // ";,," with a letter is an all-capitals run. ";," with a letter
                            // capitalises one letter. Anything else after the commas gives the
                            // error text, and the Error_2 and Error_3 flags skip one or two extra
                            // characters.
                            if (s.Skip(n + 2).FirstOrDefault() == ',')
                            {
                                if (Brl_OnlyAlphabet.Contains(s.Skip(n + 3).FirstOrDefault()))
                                {
                                    jf = JpnFlag.JpnFlag_56_6_6;
                                }
                                else
                                {
                                    jf = JpnFlag.JpnFlag_Error_3;
                                }
                            }
                            else if (Brl_OnlyAlphabet.Contains(s.Skip(n + 2).FirstOrDefault()))
                            {
                                jf = JpnFlag.JpnFlag_56_6;
                            }
                            else
                            {
                                jf = JpnFlag.JpnFlag_Error_2;
                            }
                        }
                        else if (c1 == '@' && Brl_Greek.Contains(s.Skip(n + 2).FirstOrDefault()))
                        {
                            // "@" or "." after ';' selects lowercase or uppercase Greek, but only
                            // when the third character is in Brl_Greek.
                            jf = JpnFlag.JpnFlag_SmallGreek;
                        }
                        else if (c1 == '.' && Brl_Greek.Contains(s.Skip(n + 2).FirstOrDefault()))
                        {
                            jf = JpnFlag.JpnFlag_LargeGreek;
                        }
                    }

                    break;

                case '#':
                    // The '#' math test runs unless a space follows or the mode is NonMathematics.
                    // Both exclusion patterns must fail for the rest of the line to go to math or
                    // chemistry.
                    if (c1 != ' ' && htpr.JapaneseMode != TranslateMode.NonMathematics)
                    {
                        string cs = new string(s.Skip(n).ToArray());

                        //数式ならそのまま
                        if (!RgxExcludeMath.Match(cs).Success && !RgxExcludeWordsToMath.Match(cs).Success)
                        {
                            // "化学式ならそのまま"
                            if (htpr.JapaneseMode == TranslateMode.Chemistry)
                            {
                                // 文字数
                                int count = JpnChemicalLength = new CTranslateChemistry().GetChemicalStringLength(cs, ' ');  // 空白区切り

                                if (count > 0)
                                {
                                    jf = JpnFlag.JpnFlag_Chemistry;
                                    break;
                                }
                            }

                            jf = JpnFlag.JpnFlag_ToMath;
                            break;
                        }
                    }

                    // charN is the second character after '#'; a '/' there usually marks a form
                    // that is not a plain number.
                    char charN = s.Skip(n + 2).FirstOrDefault();  // 二つ先の文字

                    // This branch is entered when the first character after '#' is a digit cell,
                    // or when the second character is not '/'.
                    if ((c1 >= 'A' && c1 <= 'J') || charN != '/')
                    {
                        if (Brl_Number.Contains(c1))
                        {
                            // Any Brl_Number character other than '1' starts a number at once.
                            // Example "#AB" gives "１２".
                            if (c1 != '1')
                            {
                                jf = JpnFlag.JpnFlag_Number;
                                break;
                            }

                            // For "#1 " directly after a '0', the break leaves OneChar, so only
                            // the '#' itself is looked up in Brl_Hira.
                            if (charN == ' ' && n > 0 && s.Skip(n - 1).FirstOrDefault() == '0')
                            {
                                break;
                            }

                            // After "#1", the number continues only if a digit cell comes in the
                            // second or third place after '#'.
                            if (charN >= 'A' && charN <= 'J')
                            {
                                jf = JpnFlag.JpnFlag_Number;
                                break;
                            }

                            charN = s.Skip(n + 3).FirstOrDefault();  // 三つ先の文字

                            if (charN >= 'A' && charN <= 'J')
                            {
                                jf = JpnFlag.JpnFlag_Number;
                                break;
                            }
                        }

                        // The ASCII digit characters after '#' take the UnderNumber table and are
                        // emitted as half-width digits.
                        if (Brl_UnderNumber.Contains(c1))
                        {
                            jf = JpnFlag.JpnFlag_UnderNumber;
                        }
                    }

                    break;

                case '1':  // 点の連続
                    // Counts the whole run of '1' from n, but TranslateToKana uses only two or
                    // three of them at a time.
                    int count1 = s.Skip(n).TakeWhile(d => d == '1').Count();
                    switch (count1)
                    {
                        // A single '1' is looked up as an ordinary cell.
                        case 1:  //一つだけなら一文字として扱う
                            break;
                        // Runs of two or four use two characters and give "‥"; four is handled as
                        // two steps of "‥", because the next call sees the remaining "11".
                        case 2:
                            jf = JpnFlag.JpnFlag_2_2;
                            break;
                        case 4:
                            jf = JpnFlag.JpnFlag_2_2;
                            break;
                        // Three characters are used for a run of three or of five or more; a run
                        // of five gives "…" followed by "‥".
                        default:
                            jf = JpnFlag.JpnFlag_2_2_2;
                            break;
                    }

                    break;

                // "99" is "※"; a single '9' falls back to the table lookup.
                case '9':  // ※
                    if (c1 == '9')
                    {
                        jf = JpnFlag.JpnFlag_Asterisk;
                    }
                    break;
            }

            return jf;
        }

        internal override Tuple<string, List<char>, CTranslateToKanaParameters> TranslateToKana(Tuple<string, List<char>, CTranslateToKanaParameters> tupl)
        {
            // keyTrans is a local copy of the line reference and may be rebuilt by Insert below.
            // Those inserts also appear in any remainder returned in retString.
            var keyTrans = tupl.Item1;  //訳すテキスト
            string retString = string.Empty;  //返り値
            // htpr stays in a field so that CheckingHiragana can read the modes; the object
            // assigned here is the one returned at the end.
            htpr = tupl.Item3.Clone();  //htprを介して変換の様式を受け継ぐ
            bool head = true;
            List<char> stringList = new List<char>();  //返り値の文字リスト

            // For an empty line the incoming tuple itself is returned, with its list and
            // parameters untouched.
            if (string.IsNullOrEmpty(keyTrans))  //訳すものがなければ空で返す
            {
                return tupl;
            }

            // head is always true here, so each call starts brackets at JpnBracket[0].
            // JpnHaifun_Pos is not reset and carries over between calls.
            if (head)
            {
                JpnBracket_Pos = 0;
            }

            // Starts at -1 because the loop pre-increments. Each handler leaves i on the last
            // character it used.
            int i = -1;
            JpnFlag cf1 = JpnFlag.None;

            // The loop stops when the classifier returns None, which happens at the line end;
            // hand-off cases force this by setting i to keyTrans.Length.
            while ((cf1 = CheckingHiragana(keyTrans, ++i)) != JpnFlag.None)
            {
                switch (cf1)
                {
                    case JpnFlag.JpnFlag_Space:
                        stringList.AddRange(Space);
                        break;

                    case JpnFlag.JpnFlag_WithExtendedDots:
                        stringList.AddRange(CharWithExtendedDots);
                        break;

                    //"8#ABCDEFGHIJ0"
                    case JpnFlag.JpnFlag_NumberWithBracket:
                        {
                            // "8#AB0" is mapped index by index through BrlNumberWithBracket into
                            // NumberWithBracket. '8' becomes '(' and 'A' and 'B' become '1' and
                            // '2', while '#' is skipped; this gives "(12".
                            char ch = '\0';
                            while ((ch = keyTrans.Skip(i).FirstOrDefault()) != '0')
                            {
                                if (ch != '#')	// 数字かスペースの場合だけ訳す
                                {
                                    stringList.Add(NumberWithBracket.Skip(BrlNumberWithBracket.IndexOf(ch)).FirstOrDefault());
                                }

                                i++;
                            }

                            // The '0' that stopped the loop maps to index 12, ')'. i is left on
                            // that '0', so the output is "(12)".
                            stringList.Add(NumberWithBracket.Skip(BrlNumberWithBracket.IndexOf('0')).FirstOrDefault());
                        }

                        break;

                    case JpnFlag.jpnFlag_Last:
                        // Looks the final character up in Brl_Last, which the classifier has
                        // already checked.
                        stringList.AddRange(Jpn_Last.Skip(Brl_Last.IndexOf((keyTrans.Skip(i).FirstOrDefault()))).FirstOrDefault());
                        break;

                    case JpnFlag.JpnFlag_ExclaimationMark:
                        stringList.AddRange(JpnExclaimationMark);
                        break;

                    case JpnFlag.JpnFlag_Period:
                        stringList.AddRange(JpnPeriod);
                        break;

                    case JpnFlag.JpnFlag_QuestionMark:
                        stringList.AddRange(JpnQuestionMark);
                        break;

                    case JpnFlag.JpnFlag_Asterisk:
                        stringList.AddRange(Jpn_Asterisk);
                        // The extra i++ uses the second '9'.
                        i++;
                        break;

                    case JpnFlag.JpnFlag_NakatenPlus:
                        stringList.AddRange(JpnNakaten);
                        stringList.AddRange(Space);
                        // The i++ uses the space; Space and the other base-class members are
                        // defined outside this class.
                        i++;
                        break;

                    case JpnFlag.JpnFlag_5:
                        // ++i moves onto the character after the prefix; its index in the prefix's
                        // Brl_ string selects the Jpn_ entry. The classifier checked membership,
                        // so IndexOf does not return -1 here.
                        stringList.AddRange(Jpn_Hira5.Skip(Brl_Hira5.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                        break;

                    case JpnFlag.JpnFlag_4:
                        // Example "@K": 'K' is at index 15 of Brl_Hira4, so Jpn_Hira4[15] "にゃ" is
                        // appended.
                        stringList.AddRange(Jpn_Hira4.Skip(Brl_Hira4.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                        break;

                    case JpnFlag.JpnFlag_6:
                        stringList.AddRange(Jpn_Hira6.Skip(Brl_Hira6.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                        break;

                    case JpnFlag.JpnFlag_45:
                        stringList.AddRange(Jpn_Hira45.Skip(Brl_Hira45.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                        break;

                    case JpnFlag.JpnFlag_456:
                        stringList.AddRange(Jpn_Hira456.Skip(Brl_Hira456.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                        break;

                    case JpnFlag.JpnFlag_QuestionMarkPlus:
                        stringList.AddRange(JpnQuestionMark);
                        stringList.AddRange(Space);
                        i++;
                        break;

                    case JpnFlag.JpnFlag_26:
                        stringList.AddRange(Jpn_Hira26.Skip(Brl_Hira26.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                        break;

                    case JpnFlag.JpnFlag_256:
                        stringList.AddRange(Jpn_Hira256.Skip(Brl_Hira256.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                        break;

                    case JpnFlag.JpnFlag_MaruPlus:
                        stringList.AddRange(JpnMaruPlus);
                        stringList.AddRange(Space);
                        i++;
                        break;

                    case JpnFlag.JpnFlag_46:
                        stringList.AddRange(Jpn_Hira46.Skip(Brl_Hira46.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                        break;

                    case JpnFlag.JpnFlag_56:
                        {
                            // Each following letter, or '4', is mapped to a full-width lowercase
                            // letter or "。". Example ";AB" gives "ａｂ".
                            while (Brl_Hira56.Contains(keyTrans.Skip(i + 1).FirstOrDefault()))
                            {
                                stringList.AddRange(Jpn_Hira56.Skip(Brl_Hira56.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                            }
                        }

                        break;

                    case JpnFlag.JpnFlag_56_6:
                        {
                            // The first i++ skips the ',', and ++i reaches the letter that is
                            // capitalised.
                            i++;
                            stringList.AddRange(Jpn_Hira566.Skip(Brl_Hira566.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());

                            while (keyTrans.Skip(i + 1).FirstOrDefault() == '4')
                            {
                                stringList.AddRange(Jpn_Hira566.Skip(Brl_Hira566.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                            }

                            char cc = keyTrans.Skip(i + 1).FirstOrDefault();

                            // Only one letter is capital. Inserting ';' after it makes the next
                            // step see a fresh prefix, so ";,AB" becomes "Ａ" followed by "ｂ".
                            if (cc == ',' || cc == '@' || cc == '.' || Brl_OnlyAlphabet.Contains(cc))
                            {
                                keyTrans = keyTrans.Insert(i + 1, ";");
                            }
                        }

                        break;

                    case JpnFlag.JpnFlag_56_6_6:
                        {
                            // Skips both commas, so every following letter is capitalised.
                            i += 2;
                            while (Brl_OnlyAlphabet.Contains(keyTrans.Skip(i + 1).FirstOrDefault()))
                            {
                                stringList.AddRange(Jpn_Hira566.Skip(Brl_Hira566.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                            }

                            while (keyTrans.Skip(i + 1).FirstOrDefault() == '4')
                            {
                                stringList.AddRange(Jpn_Hira566.Skip(Brl_Hira566.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                            }

                            char cc = keyTrans.Skip(i + 1).FirstOrDefault();

                            // Unlike the single-capital case, a plain letter does not cause an
                            // insert, because the letter loop above has used all the letters.
                            if (cc == ',' || cc == '@' || cc == '.')
                            {
                                keyTrans = keyTrans.Insert(i + 1, ";");
                            }
                        }

                        break;

                    case JpnFlag.JpnFlag_36:
                        stringList.AddRange(Jpn_Hira36.Skip(Brl_Hira36.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                        break;

                    case JpnFlag.JpnFlag_Number:
                        {
                            // Each digit cell is mapped through Jpn_Number and i advances one cell
                            // at a time.
                            while (Brl_Number.Contains(keyTrans.Skip(i + 1).FirstOrDefault()))
                            {
                                // A ''' after a digit is kept as "，" only if the character three
                                // places beyond it is still a number cell. Otherwise the number
                                // ends before the '''.
                                if (keyTrans.Skip(i + 1).FirstOrDefault() == '\'' && keyTrans.Skip(i).FirstOrDefault() != '#')
                                {
                                    // 「'」の先に数字が続かなければ数字を終える
                                    if (!Brl_Number.Contains(keyTrans.Skip(i + 4).FirstOrDefault()))
                                    {
                                        break;
                                    }
                                }

                                stringList.AddRange(Jpn_Number.Skip(Brl_Number.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                            }
                        }

                        break;

                    case JpnFlag.JpnFlag_UnderNumber:
                        {
                            // Copies the ASCII digit characters after '#' as half-width digits.
                            while (Brl_UnderNumber.Contains(keyTrans.Skip(i + 1).FirstOrDefault()))
                            {
                                stringList.AddRange(Jpn_UnderNumber.Skip(Brl_UnderNumber.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                            }
                        }

                        break;

                    case JpnFlag.JpnFlag_Note:  //「;#数字」を「注数字」と変換
                        stringList.AddRange(JpnNote);
                        // Skips the '#'. The loop then stops on the closing '2' that CheckingNote
                        // required, and the next loop step moves past it, so it gives no output.
                        i++;  //#を読み飛ばし
                        while (Brl_Number.Contains(keyTrans.Skip(++i).FirstOrDefault()))  //数字ならば
                        {
                            stringList.AddRange(Jpn_Number.Skip(Brl_Number.IndexOf(keyTrans.Skip(i).FirstOrDefault())).FirstOrDefault());
                        }

                        break;

                    case JpnFlag.JpnFlag_2_2:
                        stringList.AddRange(Jpn_TwoDots);
                        // One extra character is used, so four '1' in a row give two "‥".
                        i++;
                        break;

                    case JpnFlag.JpnFlag_2_2_2:
                        stringList.AddRange(Jpn_ThreeDots);
                        i = i + 2;
                        break;

                    case JpnFlag.JpnFlag_LargeGreek:
                        // Skips the '.' or '@' and then maps the Greek letter by its index in
                        // Brl_Greek. Example ";.A" gives "Α".
                        i++;
                        stringList.AddRange(Jpn_LargeGreek.Skip(Brl_Greek.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());

                        // Trailing '4' cells become "。" through the capital table.
                        while (keyTrans.Skip(i + 1).FirstOrDefault() == '4')
                        {
                            stringList.AddRange(Jpn_Hira566.Skip(Brl_Hira566.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                        }

                        char c = keyTrans.Skip(i + 1).FirstOrDefault();

                        // A following '@' or '.' gets a ';' inserted so it is read as another
                        // Greek letter.
                        if (c == '@' || c == '.')
                        {
                            keyTrans = keyTrans.Insert(i + 1, ";");
                        }

                        break;

                    case JpnFlag.JpnFlag_SmallGreek:
                        i++;
                        stringList.AddRange(Jpn_SmallGreek.Skip(Brl_Greek.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());

                        while (keyTrans.Skip(i + 1).FirstOrDefault() == '4')
                        {
                            stringList.AddRange(Jpn_Hira566.Skip(Brl_Hira566.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                        }

                        c = keyTrans.Skip(i + 1).FirstOrDefault();
                        if (c == '@' || c == '.')
                        {
                            keyTrans = keyTrans.Insert(i + 1, ";");
                        }

                        break;

                    case JpnFlag.JpnFlag_Bracket:
                        // Opening and closing positions alternate 0, 1, 0 over the line. Both
                        // entries hold "｜".
                        stringList.AddRange(JpnBracket[JpnBracket_Pos]);
                        JpnBracket_Pos = (JpnBracket_Pos + 1) % 2;
                        break;

                    case JpnFlag.JpnFlag_Haifun:  //ハイフン
                        // The slot comes from CheckingHaifun, which must have run for this same
                        // '-'.
                        stringList.AddRange(JpnHaifun[JpnHaifun_Pos]);
                        break;

                    case JpnFlag.JpnFlag_Blank:  //空白 _XX…L
                        // Emits one "□" per 'X' and leaves i on the closing 'L', which the next
                        // pre-increment skips.
                        while (keyTrans.Skip(++i).FirstOrDefault() == 'X')
                        {
                            stringList.AddRange(JpnBlank);
                        }

                        break;

                    case JpnFlag.JpnFlag_BlankOnlyOne:  //空白"_XL"=1個だけ
                        // Uses "_XL" whole and emits a single "■".
                        i = i + 2;
                        stringList.AddRange(JpnBlankOne);
                        break;

                    case JpnFlag.JpnFlag_Kigou56:
                        int pos = Brl_Kigou56.IndexOf(keyTrans.Skip(++i).FirstOrDefault());
                        stringList.AddRange(Jpn_Kigou56.Skip(pos).FirstOrDefault());

                        // Index 0 is the space after ';', so "、" is followed by a space and the
                        // space character is used.
                        if (pos == 0)
                        {
                            stringList.AddRange(Space);
                        }

                        break;

                    case JpnFlag.JpnFlag_Kigou2356:
                        stringList.AddRange(Jpn_Kigou2356.Skip(Brl_Kigou2356.IndexOf(keyTrans.Skip(++i).FirstOrDefault())).FirstOrDefault());
                        break;

                    case JpnFlag.JpnFlag_56_36_36:
                        // Each three-cell bracket emits one Jpn_ThreeChars entry and uses its two
                        // further characters.
                        stringList.AddRange(Jpn_ThreeChars.Skip(2).FirstOrDefault());
                        i = i + 2;
                        break;

                    case JpnFlag.JpnFlag_36_36_2:
                        stringList.AddRange(Jpn_ThreeChars.Skip(1).FirstOrDefault());
                        i = i + 2;
                        break;

                    case JpnFlag.JpnFlag_5_36_36:
                        stringList.AddRange(Jpn_ThreeChars.Skip(0).FirstOrDefault());
                        i = i + 2;
                        break;

                    case JpnFlag.JpnFlag_36_36_23:
                        stringList.AddRange(Jpn_ThreeChars.Skip(3).FirstOrDefault());
                        i = i + 2;
                        break;

                    case JpnFlag.JpnFlag_MathBecause:
                        stringList.AddRange(Jpn_MathBecause);
                        // i lands on the space after "*A" (or "/'" below), so that space is used
                        // without output; a preceding space was already emitted by JpnFlag_Space.
                        i = i + 2;
                        break;

                    case JpnFlag.JpnFlag_MathHence:
                        stringList.AddRange(Jpn_MathHence);
                        i = i + 2;
                        break;

                    case JpnFlag.JpnFlag_ChemicalUnit:
                        // The remainder from the '"' onward goes on in chemistry unit-only mode.
                        htpr.ToMode = TranslateMode.Chemistry;
                        htpr.OptionMode = TranslateMode.Chemistry_UnitOnly;
                        retString = new string(keyTrans.Skip(i).ToArray());
                        i = keyTrans.Length;
                        break;

                    case JpnFlag.JpnFlag_ToAscii:
                        // Drops the two-character switch (",8" or "_0"), so the computer
                        // translator gets only the text after it.
                        retString = new string(keyTrans.Skip(i + 2).ToArray());
                        htpr.ToMode = htpr.ComputerMode;  //コンピューターモードで以降に渡される
                        i = keyTrans.Length;  //ここでひらがなに訳すのをやめる
                        break;

                    case JpnFlag.JpnFlag_DirectToAscii:
                        retString = new string(keyTrans.Skip(i).ToArray());
                        htpr.ToMode = htpr.ComputerMode;
                        htpr.OptionMode = TranslateMode.None;
                        i = keyTrans.Length;  //ここでひらがなに訳すのをやめる
                        break;

                    case JpnFlag.JpnFlag_ToEnglish:
                        // Drops the '8' and passes the rest of the line to the English translator.
                        retString = new string(keyTrans.Skip(i + 1).ToArray());
                        htpr.ToMode = htpr.EnglishMode;  //英語モードで以降に渡される
                        i = keyTrans.Length;  //ここでひらがなに訳すのをやめる
                        break;

                    case JpnFlag.JpnFlag_OneSkipToMath:
                        // ++i drops the '7' itself; OptionMode is cleared so the math translator
                        // does not apply the under-7 rule again.
                        retString = new string(keyTrans.Skip(++i).ToArray());
                        htpr.ToMode = TranslateMode.Mathematics;
                        htpr.OptionMode = TranslateMode.None;
                        i = keyTrans.Length;
                        break;

                    case JpnFlag.JpnFlag_ToMath:
                        // The remainder keeps its leading ';' or '#', because the math translator
                        // gets the text from the current position.
                        retString = new string(keyTrans.Skip(i).ToArray());
                        htpr.ToMode = TranslateMode.Mathematics;  //数式モードで以降に渡される
                        i = keyTrans.Length;  //ここでひらがなに訳すのをやめる
                        break;

                    case JpnFlag.JpnFlag_Chemistry:
                        // Translates just JpnChemicalLength characters in chemistry mode, passing
                        // stringList as the tuple's list; the returned tuple is ignored.
                        new CTranslateChemistry().TranslateToKana(Tuple.Create(new string(keyTrans.Skip(i).Take(JpnChemicalLength).ToArray()), stringList, new CTranslateToKanaParameters(TranslateMode.Chemistry.ToString())));
                        // The minus one leaves i on the last formula character, and kana
                        // translation resumes after it.
                        i += JpnChemicalLength - 1;
                        break;

                    case JpnFlag.JpnFlag_KigouPlus:
                        // i is not advanced, so the following space is emitted on the next step as
                        // a normal Space.
                        stringList.AddRange(JpnKigouPlus);
                        break;

                    case JpnFlag.JpnFlag_Error:
                        stringList.AddRange(JpnError);
                        break;

                    case JpnFlag.JpnFlag_Error_2:
                        stringList.AddRange(JpnError);
                        i++;
                        break;

                    case JpnFlag.JpnFlag_Error_3:
                        stringList.AddRange(JpnError);
                        i = i + 2;
                        break;

                    case JpnFlag.JpnFlag_OneChar:
                        // Looks the single character up in Brl_Hira. A character not in that table
                        // gives the error text "J.".
                        if (Brl_Hira.Contains(keyTrans.Skip(i).FirstOrDefault()))
                        {
                            stringList.AddRange(Jpn_Hira.Skip(Brl_Hira.IndexOf(keyTrans.Skip(i).FirstOrDefault())).FirstOrDefault());
                        }
                        else
                        {
                            stringList.AddRange(JpnError);
                        }

                        break;
                }
            }

            // The returned parameters report Japanese as the current mode whether or not a
            // hand-off set a new ToMode.
            htpr.CurrentMode = this.Myname();
            // The kana are appended to the caller's list, so output from earlier translators stays
            // in front of them.
            tupl.Item2.AddRange(stringList);
            // retString is empty when the whole line was translated here; otherwise it holds the
            // unhandled remainder for the translator named by htpr.ToMode.
            return Tuple.Create(retString, tupl.Item2, htpr);
        }
    }
}
