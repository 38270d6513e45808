/*
 * Converts one line of braille text back into readable text by passing it through a chain of
 * converters, each for one mode. The public Translate overload picks a subject checker from
 * BaseMode and lets it settle the parameters from the list of lines. It then converts only the
 * last line. The private overload maps umbrella modes to concrete ones and runs the shared line
 * handling once. It keeps calling TranslateToKana, re-dispatching on ToMode each time, until no
 * input is left. The final mode state is then copied back into the caller's parameter object, so
 * it carries over into the next call.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using RalveTor;

namespace UCalvifenTranslate
{
    /// <summary>
    ///  CTranslateBrailleToKanaは、入力された点字からモードを外し、日本語を返すメソッド Translate を持つクラスです。
    /// </summary>
    public class CTranslateBrailleToKana
    {
        /// <summary>
        /// Checker chosen by the last public Translate call. TranslateAuto reuses it, so after a
        /// JapaneseComputer call, for example, TranslateAuto keeps using that checker instead of
        /// the automatic one.
        /// </summary>
        private CheckSubject GetSubject;

        /// <summary>現在の本を取得もしくは設定する。</summary>
        public CBook Book { get; set; }

        /// <summary>現在の書籍ページ番号</summary>
        public int CurrentPage { get; set; }

        //現在の編集ページ
        /// <summary>現在の本の編集ページを取得もしくは設定する。</summary>
        public CPage CurrentEditPage { get; set; }

        /// <summary>
        /// 各工程の変換文字を格納したクラスオブジェクトを配列に登録しておく。
        /// </summary>
        private CTranslateToKana_Base[] Factory =
            {
                new CTranslateHiragana(),
                new CTranslateMath(),
                new CTranslateGradeIIinUEB(),
                new CTranslateFullEnglishInUEB(),
                new CTranslateFullEnglish(),
                new CTranslateGradeII(),
                new CTranslateAscii(AsciiMode.Lower),
                new CTranslateAscii(AsciiMode.Upper),
                new CTranslateChemistry(),
                new CTranslateGerman(1),
                new CTranslateGerman(0)
            };

        /// <summary>
        /// TranslateToKanaのトリガー。
        ///  逆変換先モードを取り扱う変換クラスの TranslateToKana メソッドを呼び出す。
        /// </summary>
        /// <param name="tupl">Tuple(string,List(char),CTranslateToKanaParameters)型、
        ///                  分かち書き済み逆変換前文字列とgreedy法で逆変換後文字列と逆変換オブジェクトのペア</param>
        /// <returns>Tuple(string,List(char),CTranslateToKanaParameters)型、 state後文字列と返還後文字列と逆変換オブジェクトのペア</returns>
        internal Tuple<string, List<char>, CTranslateToKanaParameters> TranslateToKana(Tuple<string, List<char>, CTranslateToKanaParameters> tupl)
        {
            // The first Factory entry whose IsMyName accepts ToMode wins, so the order of the
            // array matters. When none accepts it, the first entry handles the text. ToMode is
            // read afresh on every call, so a converter that changes it hands the rest of the line
            // to another entry.
            return (Factory.FirstOrDefault(t => t.IsMyName(tupl.Item3.ToMode)) ?? Factory.First()).TranslateToKana(tupl);
        }

        /// <summary>
        /// Translateのトリガー。
        ///  逆変換先モードを取り扱う変換クラスの Translate メソッドを呼び出す。
        /// </summary>
        /// <param name="tupl">Tuple(string,List(char),CTranslateToKanaParameters)型、
        ///                  分かち書き済み逆変換前文字列とgreedy法で逆変換後文字列と逆変換オブジェクトのペア</param>
        /// <returns>Tuple(string,List(char),CTranslateToKanaParameters)型、 state後文字列と返還後文字列と逆変換オブジェクトのペア</returns>
        internal Tuple<string, List<char>, CTranslateToKanaParameters> Translate(Tuple<string, List<char>, CTranslateToKanaParameters> tupl)
        {
            // Same lookup as TranslateToKana. The chosen entry runs the base Translate, which
            // handles leading spaces, ruled lines and indentation before calling its own
            // TranslateToKana.
            return (Factory.FirstOrDefault(t => t.IsMyName(tupl.Item3.ToMode)) ?? Factory.First()).Translate(tupl);
        }
        /// <summary>
        /// 文字列を日本語に変換する文字列変換
        ///  モードは、逆変換オブジェクトの指定によって行われる。
        /// </summary>
        /// <param name="tpr">逆変換オブジェクト</param>
        /// <param name="st">逆変換前文字列</param>
        /// <returns>文字リスト</returns>
        private List<char> Translate(CTranslateToKanaParameters tpr, string st)
        {
            List<char> result = new List<char>();
            // English, Computer and Mathematics are umbrella modes, so they are replaced by the
            // concrete sub-mode stored in the parameters, which lets the Factory lookup find a
            // converter. Mathematics maps to JapaneseMode, so under the "日本語と化学" settings it
            // becomes Chemistry.
            switch (tpr.ToMode)
            {
                case TranslateMode.English:
                    tpr.ToMode = tpr.EnglishMode;
                    break;
                case TranslateMode.Computer:
                    tpr.ToMode = tpr.ComputerMode;
                    break;
                case TranslateMode.Mathematics:
                    tpr.ToMode = tpr.JapaneseMode;
                    break;
            }

            // The tuple holds tpr and result by reference. Converters append to result and may
            // return a changed or cloned parameter object in Item3.
            var tupl = Tuple.Create(st, result, tpr);
            tupl = Translate(tupl);
            // A null or empty line ends here. So do an all-space line, a ruled line and a line
            // fully converted in the first pass. For these the base Translate has already added
            // any trailing spaces, so nothing more is added.
            if (string.IsNullOrEmpty(tupl.Item1))
            {
                tpr.Copy(tupl.Item3);
                return tupl.Item2;
            }
            Tuple<string, List<char>, CTranslateToKanaParameters> ans;
            // Each pass converts part of the remainder and may switch ToMode, for instance back to
            // Japanese after a closing foreign-language sign, so the next pass is dispatched to a
            // different converter.
            do
            {
                ans = TranslateToKana(tupl);
                tupl = ans;
            }
            while (!string.IsNullOrEmpty(ans.Item1));
            // The base Translate adds trailing spaces only when it empties the input itself, so on
            // this path they are added here. They are counted on the original line: for "abc   "
            // that is three space symbols.
            tupl.Item2.AddRange(Factory.First().TopOrLastSpaces(st.Reverse().TakeWhile(c => c == ' ').Count()));

            // LastMode records the mode in force at the end of the line. Copy then writes the
            // whole state back into the caller's object for the next line.
            tupl.Item3.LastMode = tupl.Item3.ToMode;
            tpr.Copy(tupl.Item3);

            return tupl.Item2;
        }

        /// <summary>
        /// 文字列を日本語に変換する文字列変換
        /// </summary>
        /// <param name="tpr">逆変換オブジェクト</param>
        /// <param name="lst">逆変換前文字列リスト</param>
        /// <returns>文字リスト</returns>
        public List<char> Translate(CTranslateToKanaParameters tpr, List<string> lst)

        {
            List<char> dat = new List<char>();

            // Each base mode has its own subject checker. Only the automatic checker gets the page
            // numbers, and only the computer checker also gets the book. Every branch then
            // converts the last string of lst with the parameters the checker returns.
            switch (tpr.BaseMode)
            {
                case TranslateMode.Auto_Mode:
                    GetSubject = GetSubjectAuto;
                    GetSubject.SetPage(CurrentPage, CurrentEditPage);
                    dat.AddRange(Translate(GetSubject.GetTranslateMode(lst, tpr).Item2, lst.LastOrDefault()));
                    break;
                case TranslateMode.JapaneseEnglish:
                    GetSubject = GetSubjectJapaneseEnglish;
                    dat.AddRange(Translate(GetSubject.GetTranslateMode(lst, tpr).Item2, lst.LastOrDefault()));
                    break;
                case TranslateMode.JapaneseComputer:
                    GetSubject = GetSubjectJapaneseComputer;
                    GetSubject.SetBook(Book, CurrentPage, CurrentEditPage);
                    dat.AddRange(Translate(GetSubject.GetTranslateMode(lst, tpr).Item2, lst.LastOrDefault()));
                    break;
                case TranslateMode.JapaneseMathematics:
                    GetSubject = GetSubjectJapaneseMathematics;
                    dat.AddRange(Translate(GetSubject.GetTranslateMode(lst, tpr).Item2, lst.LastOrDefault()));
                    break;
                default:
                    GetSubject = GetSubjectNothing;
                    dat.AddRange(Translate(GetSubject.GetTranslateMode(lst, tpr).Item2, lst.LastOrDefault()));
                    break;
            }
            return dat;
        }

        /// <summary>
        /// 自動 状態で文字列を日本語に変換する文字列変換
        /// </summary>
        /// <param name="tpr">逆変換オブジェクト</param>
        /// <param name="lst">逆変換前文字列リスト</param>
        /// <returns>文字リスト</returns>
        public List<char> TranslateAuto(CTranslateToKanaParameters tpr, List<string> lst)
        {
            // Falls back to the automatic checker only when no checker has been chosen yet; an
            // existing checker is reused as it is.
            if (GetSubject == null)
            {
                GetSubject = GetSubjectAuto;
                GetSubject.SetPage(CurrentPage, CurrentEditPage);
            }
            tpr = (GetSubject.GetTranslateMode(lst, tpr)).Item2;

            return Translate(tpr, lst.LastOrDefault());
        }
        /// <summary>
        /// Checkers are created once per converter and reused across calls rather than built per
        /// line.
        /// </summary>
        private CheckSubjectAuto GetSubjectAuto = new CheckSubjectAuto();
        private CheckSubjectJapaneseEnglish GetSubjectJapaneseEnglish = new CheckSubjectJapaneseEnglish();
        private CheckSubjectJapaneseComputer GetSubjectJapaneseComputer = new CheckSubjectJapaneseComputer();
        private CheckSubjectJapaneseMathematics GetSubjectJapaneseMathematics = new CheckSubjectJapaneseMathematics();
        private CheckSubjectNothing GetSubjectNothing = new CheckSubjectNothing();
    }
}
