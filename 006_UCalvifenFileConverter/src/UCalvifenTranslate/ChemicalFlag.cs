/*
 * Defines the flags that classify pieces of chemistry and science notation during conversion. They
 * cover molecules, ions, electrons, numbers in under and upper positions, units with their spacing
 * rules, percent, plus and minus, reaction arrows and bonds. Further flags hand text to Japanese
 * or mathematics handling, skip bracketed parts, or mark errors and the case with nothing to do.
 */
using System;

namespace UCalvifenTranslate
{
    /////////////////////////////////////
    // 理科記号に使用されるフラグ(ヘッダファイル)
    // このフラグ列は，1文字ごとに作成される．
    // 本来は1系統の文字列(とそのフラグ)が得られればような
    // システムであるべきであるが，潤沢な時間が不足しているため，
    // 個別システムで行く．
    /////////////////////////////////////
    internal enum ChemicalFlag
    {
        /// <summary>
        /// Values follow declaration order, from Molecule at 0 to None at 36, so a member inserted
        /// mid-list renumbers every flag after it.
        /// </summary>
        Molecule,
        Ion,
        Electron,
        Number,
        Number_Under_Upper,
        Number_Upper_Under,
        Number_Under,
        Unit,              // 単位．ただし，℃はそのまま．
        UnitOpen,          // 左にスペースが入る単位
        UnitClose,         // 右にスペースが入る単位
        UnitPerfect,       // ただし単位だけ
        UnitUnperfect,     // ただし単位はなし
        UnitLarge,         // 大文字単位
        UnitGreek,         // ギリシャ文字は通常x
        UnitPercent,       // %もパーセントであるので，同じ単位として保持する
        OneChar,
        Plus,
        Minus,
        RightArrow,
        LeftArrow,
        RightLeftArrow,
        Equal,
        Space,
        Blank,
        BlankOne,
        OneBond,           // 左に単体結合を持つもの
        TwoBond,           // 左に二重結合を有するもの
        ThreeBond,         // 左に三重結合を有するもの
        ContinuedSign,     //  数字継続の符号
        Skip,              // []で囲んだ部分は飛ばして処理する
        ExtendedDots,      // …が入る部分は変換がめんどくさいので，そのまま変換する
        Japanese,          // 日本語をそのまま出力
        ExcludeToJapanese, // 日本語としてそのまま出力．日本語変換とはちょっとことなる．
        Math,              // 数学に変更するところ
        MathFraction,      // 分数を強制数学に変更するため
        Error,             // エラー
        None,              // やることがない
    };
}
