/*
 * Lists the flags that classify each piece of Japanese text during braille translation. They cover
 * single characters, cell patterns named by digit suffixes, small and large Greek letters,
 * punctuation such as periods, question and exclamation marks, blanks, numbers, notes, asterisks,
 * hyphens and brackets. After these come the science flags, which switch text to mathematics,
 * chemistry, English or ASCII handling, or report an error.
 */
namespace UCalvifenTranslate
{
    /////////////////////////////////////
    // 日本語に使用されるフラグ(ヘッダファイル)
    // 理科関係の処理が中途半端に存在するので，そこを明確に処理すること
    /////////////////////////////////////
    internal enum JpnFlag
    {
        /// <summary>
        /// Values count up from 0 here: JpnFlag_NumberWithBracket is 45, JpnFlag_MathHence 46 and
        /// None 57, so inserting a member mid-list shifts every later value.
        /// </summary>
        JpnFlag_OneChar,
        JpnFlag_4,
        JpnFlag_5,
        JpnFlag_6,
        JpnFlag_26,
        JpnFlag_256,
        JpnFlag_2356,
        JpnFlag_45,
        JpnFlag_46,
        JpnFlag_456,
        JpnFlag_56,
        JpnFlag_36,
        JpnFlag_Kigou56,
        JpnFlag_Kigou2356,
        JpnFlag_56_6,
        JpnFlag_56_6_6,
        JpnFlag_5_36_36,
        JpnFlag_56_36_36,
        JpnFlag_36_36_2,
        JpnFlag_36_36_23,
        JpnFlag_2_2,
        JpnFlag_2_2_2,
        JpnFlag_SmallGreek,
        JpnFlag_LargeGreek,
        JpnFlag_Space,
        JpnFlag_MaruPlus,
        JpnFlag_NakatenPlus,
        JpnFlag_Period,
        JpnFlag_QuestionMark,
        JpnFlag_QuestionMarkPlus,
        JpnFlag_ExclaimationMark,
        JpnFlag_KigouPlus,
        JpnFlag_Blank,
        JpnFlag_BlankOnlyOne,
        JpnFlag_Number,
        JpnFlag_UnderNumber,
        JpnFlag_Note,
        JpnFlag_Asterisk,       // アスタリスク　追加　2014/02/08
        JpnFlag_Haifun,         // ハイフン記号
        JpnFlag_Bracket,
        /// <summary>
        /// Spelled with a lowercase j, so any reference must match that spelling exactly.
        /// </summary>
        jpnFlag_Last,
        JpnFlag_LastChar,
        JpnFlag_ChemicalUnit,
        JpnFlag_Skip,              // []で囲んだ部分は飛ばして処理する
        JpnFlag_WithExtendedDots,  // …が入る部分は変換がめんどくさいので，そのまま変換する
        JpnFlag_NumberWithBracket, // 括弧付き数字
        // 以下，理科(物理，化学，生物も含める)
        JpnFlag_MathHence,     // ゆえに
        JpnFlag_MathBecause,   // なぜならば
        JpnFlag_ToMath,        // 数学に変換
        JpnFlag_Chemistry,     // からあとは，化学のときのみ使用
        JpnFlag_OneSkipToMath, // %%を介した数学→点字　5.4.3
        JpnFlag_ToEnglish,     // 5.6.1
        JpnFlag_ToAscii,       // 5.5.1
        JpnFlag_DirectToAscii, // 点字だけどそのまま表一を使用
        /// <summary>
        /// Three separate error flags exist, with values 54, 55 and 56.
        /// </summary>
        JpnFlag_Error,
        JpnFlag_Error_2, // エラー用
        JpnFlag_Error_3, // エラー用
        None
    };
}
