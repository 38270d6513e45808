using System;

namespace UCalvifenTranslate
{
    /// <summary>
    /// フルをグレードII相当に点字変換する変換手続の基底クラスの派生クラス。
    /// この派生クラスでは特に何もしない
    /// </summary>
    internal class CBrlUeb_FullToGradeII_None : CBrlUeb_FullToGradeII_Base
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
            if (Level == ContractLevel.None) return true;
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
            // The input is returned unchanged, so nothing is contracted at this level; a null
            // input comes back as null.
            return bs;
        }

        /// <summary>
        /// 契約をする
        /// </summary>
        /// <param name="s">文字列。点字らしいがグレードIに変換されたもの</param>
        /// <returns>変換を行なったかの情報とグレードII相当の文字列</returns>
        public override Tuple<UEBResult, string> Contract(string s)
        {
            // Always reports Success, never Perfect, with the text untouched. Callers that stop
            // only on Perfect go on to their next level with the same string.
            return Tuple.Create(UEBResult.Success, s);
        }
        #endregion
    }
}
