/*
 * Enumerates the flags attached to mathematical text for braille conversion. They cover single
 * characters and two-character forms named by digit suffixes, capitals, Greek letters, numbers,
 * subscripts and superscripts, commas, fraction delimiters, arrows, set marks, spacing and
 * vertical lines. Further flags leave the mathematics state or escape it for one character, hand
 * text to Japanese or chemistry handling, or mark errors and the end.
 */
namespace UCalvifenTranslate
{
    /////////////////////////////////////
    // 数学に使用されるフラグ(ヘッダファイル)
    // 使用している9の右端の数字は2点目のマスのこと
    // それぞれ，縦列のルールに従う
    // 直前がないと使用されない文字列には先頭に>がつく
    // ()くくり括弧のある文字列は，シートにも関数にも含めない．
    /////////////////////////////////////
    internal enum MathFlags
    {
        /// <summary>
        /// OneChar is 0 and None is 54, since values follow the 55 declarations in order; inserting
        /// a member mid-list renumbers everything after it.
        /// </summary>
        OneChar,
        TwoChar4,   // 2048とか　シートに含めない
        TwoChar5,
        TwoChar25,  // -3943とか（マイナス符号の後ろ）シートに含めない
        TwoChar26,
        TwoChar34,
        TwoChar35,
        TwoChar356,
        TwoChar56,
        TwoChar23456,
        TwoChar2356,
        TwoChar345,
        TwoChar456,
        TwoChar256,  // ✶　シートに含めない
        TwoChar235,      // @ シートに含めない
        ThreeChar,      // ☆シートに含めない
        Capital,
        DoubleCapital,
        Small,
        NumberChar,
        SmallGreek,
        LargeGreek,
        Subscript,       // nなど，アルファベット
        Superscript,     // 累乗符号+アルファベット
        SubscriptCont,   // 添え字の続き，1,2,5
        Comma,           // カンマ． スペースに含めるのが嫌だから苦肉の策
        JpnComma,        // 和文カンマ．何をどうしたらいいのやら．
        CupCap,
        RightArrow,
        LongRightArrow,
        LeftArrow,
        LongLeftArrow,
        Blank,
        BlankOne,
        Period,
        EmptySet,
        FractionOpen,
        FractionClose,
        Space,
        SigmaSubCont,
        ExceptionLog,   // Log認識が出来ない文字が来たときに使用するために各処理の中に使用する
        Hence,          // ゆえに
        Because,        // なぜならば
        VerTicalLine,   //|垂直線
        Skip,              // []で囲んだ部分は飛ばして処理する
        ExtendedDots,      // …が入る部分は変換がめんどくさいので，そのまま変換する
        ToFrom,            // 数学状態から脱出するため
        OneSkipToFrom,     // 数学状態から，一文字だけ脱出してもとに戻る．
        Error,
        Japanese,             // 日本語も混在するときに使用する
        ExcludeToJapanese,    // 日本語に行くところ以外の整形．ちょっと違うだけなんだけど．
        ContinuingSign,       // 前文字との継続が認識される
        ChemicalUnit,         // 化学の中で使用される単位(数学なのに．)
        ProgParam,            // よぐわからんが
        None // 何もしないときに使用する・もう何もない
    };
}
