/*
 * Indicator flags: upper case, italic and letter each have Letter, Word, Start and End forms,
 * followed by sign flags and character kinds, with None at 19.
 */
namespace UCalvifenTranslate
{
    /////////////////////////////////////
    // 表示符に使用されるフラグ(ヘッダファイル)
    /////////////////////////////////////
    internal enum IndicateSign
    {
        LetterUpper,
        WordUpper,
        StartUpper,
        EndUpper,
        LetterItalic,
        WordItalic,
        StartItalic,
        EndItalic,
        LetterLetter,
        WordLetter,
        StartLetter,
        EndLetter,
        UpperSign,
        LetterSign,
        ItalicSign,
        NumericSign,
        Alphabet,
        Another,
        Space,
        None,
    };
}
