/*
 * Provides the common base for the mode-specific braille converters and the line handling they
 * share. Translate first adds the leading spaces and outputs ruled lines as their names. It
 * converts an indent prefix as Japanese and hands the rest of the line to the subclass's
 * TranslateToKana. It adds trailing spaces once nothing is left. Space symbols depend on a static
 * space style shared by all converter instances, set from the parameters at the start of each
 * Translate. Subclasses report their mode through IsMyName and Myname, and Myname also selects the
 * space character they output.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;

namespace UCalvifenTranslate
{
    /// <summary>
    /// CTranslateToKana_Base は、点字から日本語への変換を行うクラスです。
    /// </summary>
    abstract class CTranslateToKana_Base
    {
        /// <summary>記号の書式設定を保持する静的変数</summary>
        static RepresentOfSpace Spacetype;

        /// <summary>
        /// 引数で指定したモードをこのクラスで取り扱うか判定する抽象メソッド
        /// </summary>
        /// <param name="tm">判定する点字モード</param>
        /// <returns>取り扱うならtrue</returns>
        internal abstract bool IsMyName(TranslateMode tm);

        /// <summary>
        /// このクラスで取り扱う点字モードを返す抽象メソッド
        /// </summary>
        /// <returns>TranslateMode</returns>
        internal abstract TranslateMode Myname();

        /// <summary> 入力開始文字が空白以外
        /// 
        /// </summary>
        /// <param name="tupl">Tuple(string,List(char),CTranslateToKanaParameters)型、
        ///                  分かち書き済み逆変換前文字列とgreedy法で逆変換後文字列と逆変換オブジェクトのペア</param>
        /// <returns>Tuple(string,List(char),CTranslateToKanaParameters)型、 state後文字列と返還後文字列と逆変換オブジェクトのペア</returns>
        internal abstract Tuple<string, List<char>, CTranslateToKanaParameters> TranslateToKana(Tuple<string, List<char>, CTranslateToKanaParameters> tupl);


        /// <summary>拡張点字チェック
        /// 
        /// </summary>
        /// <param name="ch">判定する文字</param>
        /// <returns>拡張点字ならtrue</returns>
        protected bool CheckWithExtendedDots(char ch)
        {
            // Any code point of 256 or more counts as extended. 'A' (65) gives 65 / 256 = 0 and
            // false, while 300 gives 1 and true.
            if (((ch / 256)) > 0)
            {
                return true;
            }
            return false;
        }
        

        /// <summary>外国語の閉じ符号のスペース付の正規表現</summary>
        protected Regex ForeignLangClose = new Regex(@"(?<!^|\s|,|\^)0");

        /// <summary>EBAE外国語止め</summary>
        protected Regex ForeignEBAeClose = new Regex(@"\S0[\s\-7]");

        /// <summary>日本語の中の外国語を閉じ符号の位置 at で分け、残りの行を日本語に返す</summary>
        protected string HandBackToJapanese(ref string es, int at, CTranslateToKanaParameters tpr)
        {
            // Returns nothing and leaves es unchanged unless the line began in Japanese and a
            // closing position was found.
            if (tpr.FromMode != TranslateMode.Japanese || at < 0)
            {
                return string.Empty;
            }
            tpr.ToMode = TranslateMode.Japanese;
            // The character at index at is the closing sign and is dropped. For es "abc0de" and at
            // 3, es becomes "abc", "de" is returned, and ToMode is now Japanese.
            var ys = es.Substring(at + 1);
            es = es.Substring(0, at);
            return ys;
        }

        /// <summary>拡張点字・記号</summary>
        protected string CharWithExtendedDots = "∥";

        /// <summary>
        /// 空白記号取得処理
        /// </summary>
        /// <param name="spty">空白記号の書式情報</param>
        /// <returns>空白記号の書式情報</returns>
        protected RepresentOfSpace SetSpaceType(RepresentOfSpace spty)
        {
            // Writes the static field, so the style applies to every converter instance until the
            // next call.
            Spacetype = spty;
            return Spacetype;
        }

        /// <summary>
        /// 設定された空白記号 を返すプロパティ
        /// </summary>
        protected string Space
        {
            get
            {
                // Japanese text uses a full-width space, or ■ when the style is not Normal.
                string c = "　";
                if (Spacetype != RepresentOfSpace.Normal)
                {
                    c = "■";
                }

                // Computer and mathematics modes switch to a plain space only in the Normal style.
                // English modes always use a plain space, even in the other style. Any other mode
                // keeps the Japanese choice.
                switch (Myname())
                {
                    case TranslateMode.Computer:
                    case TranslateMode.Mathematics:
                    case TranslateMode.ComputerJisLower:
                    case TranslateMode.ComputerJisUpper:
                        if (Spacetype == RepresentOfSpace.Normal)
                        {
                            c = " ";
                        }
                        break;
                    case TranslateMode.English:
                    case TranslateMode.EnglishGradeII:
                    case TranslateMode.EnglishGradeI:
                    case TranslateMode.EnglishGradeII_UEB:
                    case TranslateMode.EnglishGradeI_UEB:
                        c = " ";
                        break;
                }
                return c;
            }
        }

        //特殊行を判定 空白+3点または空白+7点+3点が続けて1回以上繰り返され行末が閉じ枠線(記号)、空白+36+4点又は空白+76+4点
        //空白+36+4点又は空白+76+4点)が続けて1回以上繰り返され行末が(閉じ枠線)記号
        /// <summary>開き枠線正規表現</summary>
        private Regex RgxOpenFrame = new Regex(@"^\s*63{8,}4\s*$");

        /// <summary>閉じ枠線正規表現</summary>
        private Regex RgxCloseFrame = new Regex(@"^\s*H3{8,}J\s*$");

        /// <summary>二重開き枠線正規表現</summary>
        private Regex RgxOpenDoubleFrame = new Regex(@"^\s*=G{8,}=\s*$");

        /// <summary>二重閉じ枠線正規表現</summary>
        private Regex RgxCloseDoubleFrame = new Regex(@"^\s*=7{8,}=\s*$");

        /// <summary>終止線正規表現</summary>
        private Regex RgxEndLine = new Regex(@"^\s*3{8,}\s*$");

        /// <summary>二重終止線正規表現</summary>
        private Regex RgxDoubleEndLine = new Regex(@"^\s*7{8,}\s*$");

        /// <summary>欄外注線正規表現</summary>
        private Regex RgxNoteLine = new Regex(@"^\s*3{8,}\s@N3\s3{8,}\s*$");

        //基本項目の行頭の字下げ処理 空白の連続または空白部分に、数学、日本語、英語(数学をまたいで英語)、コンピュータ

        //空白に始まり基本項目を表す点字、行末基本項目を示す符号-空白 または
        //空白で終わる基本項目を示す符号
        /// <summary>
        /// 字下げ正規表現
        /// </summary>
        private Regex RgxIndent = new Regex(@"(?:^|^\s{2,})(7{0,1})(?:#[A-J]{1,4}|;,{0,2}[A-Z]{1,7}|[^\s^7^4]4)4{0,1}\1\s{2}");

        /// <summary>
        /// 特殊行判定
        /// </summary>
        /// <param name="s">逆変換前文字列</param>
        /// <returns>特殊行名</returns>
        private string SpecialLine(string s)
        {
            // Patterns are tried in this order and the first match names the line. Each pattern
            // needs a run of at least eight repeated characters. Null means an ordinary line.
            if (RgxOpenFrame.Match(s).Success)
            {
                return "開き枠線";
            }
            if (RgxCloseFrame.Match(s).Success)
            {
                return "閉じ枠線";
            }
            if (RgxOpenDoubleFrame.Match(s).Success)
            {
                return "二重開き枠線";
            }
            if (RgxCloseDoubleFrame.Match(s).Success)
            {
                return "二重閉じ枠線";
            }
            if (RgxEndLine.Match(s).Success)
            {
                return "中ほど終止線";
            }
            if (RgxDoubleEndLine.Match(s).Success)
            {
                return "二重終止線";
            }
            if (RgxNoteLine.Match(s).Success)
            {
                return "欄外注線";
            }
            return null;
        }

        /// <summary>
        /// 空白の数だけ空白記号を返す。
        /// 空白記号の書式が日本語文字以外で空白が5個以上なら、空白の数を◆で囲んだ表記を返す。
        /// </summary>
        /// <param name="n">空白の数</param>
        /// <returns>空白リスト（空白記号の形態を考慮）</returns>
        internal List<char> TopOrLastSpaces(int n)
        {
            List<char> dat = new List<char>();

            // Runs of five or more in a non-Normal style collapse into a count, so n = 7 gives
            // "◆7◆". Shorter runs, and all runs in the Normal style, are written out one symbol
            // each.
            if (Spacetype != RepresentOfSpace.Normal && n >= 5)
            {
                dat.AddRange(string.Format("◆{0}◆", n));
                return dat;
            }

            // A zero or negative n leaves the list empty.
            while (--n >= 0)
            {
                dat.AddRange(Space);
            }

            return dat;
        }

        /// <summary>逆変換メソッド</summary>
        /// <param name="tupl">Tuple(string,List(char),CTranslateToKanaParameters)型、
        ///                  分かち書き済み逆変換前文字列とgreedy法で逆変換後文字列と逆変換オブジェクトのペア</param>
        /// <returns>Tuple(string,List(char),CTranslateToKanaParameters)型、 state後文字列と返還後文字列と逆変換オブジェクトのペア</returns>
        internal Tuple<string, List<char>, CTranslateToKanaParameters> Translate(Tuple<string, List<char>, CTranslateToKanaParameters> tupl)
        {
            var st = tupl.Item1;

            var result = string.Empty;
            // Snapshot of the parameters taken before any change below. Ruled lines and the body
            // continue with this snapshot.
            var tpr = tupl.Item3.Clone();

            if (string.IsNullOrEmpty(st))
            {
                return tupl;
            }

            // Must come before any space is output, because Space and TopOrLastSpaces read the
            // static style.
            SetSpaceType(tupl.Item3.SpaceType);

            var spaceCountTop = st.TakeWhile(c => c == ' ').Count();
            tupl.Item2.AddRange(TopOrLastSpaces(spaceCountTop));

            var ps = st.TrimStart(' ');

            // An all-space line is finished here. Its spaces were all counted as leading, so none
            // are added at the end.
            if (string.IsNullOrEmpty(ps))
            {
                return Tuple.Create(result, tupl.Item2, tupl.Item3);
            }

            // Counted on the text after the leading spaces, so no space is counted twice.
            var spaceCountEnd = ps.Reverse().TakeWhile(c => c == ' ').Count();

            var sp = string.Empty;
            // The untrimmed line is tested, since the patterns allow surrounding whitespace. A
            // ruled line is output as its name followed by its trailing spaces.
            if (!string.IsNullOrEmpty(sp = SpecialLine(st)))
            {
                tupl.Item2.AddRange(sp);
                tupl.Item2.AddRange(TopOrLastSpaces(spaceCountEnd));
                return Tuple.Create(result, tupl.Item2, tpr);
            }

            var m = RgxIndent.Match(ps);
            // The indent prefix, including its two closing spaces, is converted as plain Japanese
            // by a new CTranslateHiragana instance, whatever mode is in force. The body is then
            // taken from just after the matched text.
            if (m.Success)
            {
                tupl.Item3.ToMode = TranslateMode.Japanese;
                tupl.Item3.JapaneseMode = TranslateMode.NonMathematics;
                tupl = new CTranslateHiragana().TranslateToKana(Tuple.Create(m.Value, tupl.Item2, tupl.Item3));
                ps = new string(ps.Skip(m.Value.Length).ToArray());
            }

            ps = ps.TrimEnd(' ');
            // The body starts from the snapshot, so the Japanese mode forced for the indent does
            // not carry over.
            tupl = TranslateToKana(Tuple.Create(ps, tupl.Item2, tpr));

            // Trailing spaces are added only when the subclass consumed the whole body. Otherwise
            // the caller's loop adds them after the rest is converted.
            if (string.IsNullOrEmpty(tupl.Item1) && spaceCountEnd > 0)
            {
                tupl.Item2.AddRange(TopOrLastSpaces(spaceCountEnd));
            }

            return tupl;
        }
    }
}
