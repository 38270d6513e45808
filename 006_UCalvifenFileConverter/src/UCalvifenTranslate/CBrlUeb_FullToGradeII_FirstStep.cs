/*
 * Performs level-one contraction: IsMyName accepts only ContractLevel.One. TranslateToGradeII runs
 * Parse and replaces each segment that equals a word in Words_1 with the single character at the
 * same index in Contra_1. It then joins all segments back together, and unmatched segments, spaces
 * included, pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
    /// <summary>
    /// Ueb_点字へ点訳,グレードII相当レベルのフルを点字へ変換する変換手続の基底クラスの派生クラス。
    /// この派生クラスでは単語単位で,一文字への契約を行う。
    /// レベル1では,第一段階短縮表記
    /// </summary>
    internal class CBrlUeb_FullToGradeII_FirstStep : CBrlUeb_FullToGradeII_Base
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
        internal override bool IsMyName(ContractLevel Level)
        {
            if (Level == ContractLevel.One) return true;
            else return false;
        }

        /// <summary>
        /// グレードIIにする
        /// </summary>
        /// <param name="bs">
        /// フル相当の点字
        /// </param>
        /// <returns>
        /// 元の表示記号を含んでいてもおｋなグレードII
        /// </returns>
        public override string TranslateToGradeII(string bs)
        {
            List<char> ls = new List<char>();
            // Parse uppercases the input, so "the and" comes back as "! &".
            foreach (var wd in Contract(Parse(bs)))
            {
                ls.AddRange(wd);
            }
            return new string(ls.ToArray());
        }

        /// <summary>
        /// 点字単語のリストについて契約を行う。
        /// </summary>
        /// <param name="Rlst">
        /// 文字列のリスト
        /// </param>
        /// <returns>
        /// 契約された文字列のリスト
        /// </returns>
        public List<string> Contract(List<string> Rlst)
        {
            List<string> ls = new List<string>();
            foreach (var wd in Rlst)
            {
                // The result flag is dropped; a failed segment still contributes its original
                // text.
                ls.Add(Contract(wd).Item2);
            }
            return ls;
        }

        /// <summary>
        /// 契約の事前準備行わない。
        /// </summary>
        /// <param name="s">文字列。点字らしいがグレードIに変換されたもの</param>
        /// <returns>変換を行なったかの情報とグレードII相当の文字列</returns>
        public override Tuple<UEBResult, string> Contract(string s)
        {
            bool b = true;
            // 第一段階の短縮縛り
            int n = Words_1.Select((c, m) => { return (c == s) ? m : -1; }).Max();
            if (n >= 0)
            {
                // The index picks one character of Contra_1: "PEOPLE" at index 12 becomes "P", and
                // "THE" at index 26 becomes "!".
                s = new string(Contra_1.Skip(n).FirstOrDefault(), 1);
            }
            else
                b = false;
            return Tuple.Create<UEBResult, string>(
                (b) ? UEBResult.Perfect : UEBResult.Failure,
                s);
        }

        // 第一段階変換単語
        private string[] Words_1 = new string[]
        {
            "BUT", "CAN", "DO", "EVERY", "FROM", "GO", "HAVE",    // 7
            "JUST","KNOWLEDGE","LIKE","MORE","NOT","PEOPLE",   //6
            "QUITE","RATHER", "SO","THAT","US","VERY","WILL",  //7
            "IT","YOU","AS","AND","FOR","OF","THE","WITH",  //8
            "CHILD","SHALL","THIS","WHICH","OUT","STILL"    //6
        };
        // 第一段階変換での基礎記号 必ずWordsと数を等しくすること
        private string Contra_1 = "BCDEFGHJKLMNPQRSTUVWXYZ&=(!)*%?:\\/";
        #endregion
    }
}
