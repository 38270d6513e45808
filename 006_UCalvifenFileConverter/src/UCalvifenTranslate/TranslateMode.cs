/*
 * Lists every translation mode a conversion can select. It runs from automatic and Japanese-only
 * modes through mathematics, chemistry, German, music, English grades and computer notation to
 * examination subjects.
 */
namespace UCalvifenTranslate
{
    public enum TranslateMode
    {
        None,
        Auto_Mode,
        Japanese, English, Computer,
        Japanese_ToUnder7,
        JapaneseMathematics, JapaneseChemistry, JapaneseEnglish, JapaneseComputer,
        OnlyJapanese, OnlyEnglish, OnlyMathematics, OnlyComputer, OnlyChemistry, OnlyGerman,
        Examination, Mathematics, NonMathematics,
        Mathematics_ToUnder7, Mathematics_FractionOnly,
        German, German8,
        Music,
        Chemistry, Chemistry_UnitOnly,
        EnglishGradeII, EnglishGradeI, // UEBとEBOは下側
        EnglishGradeII_UEB, EnglishGradeI_UEB,
        ComputerJisLower, ComputerJisUpper, Computer_Blank,
        Exam_English, Exam_EnglishGradeI, Exam_EnglishUEB, Exam_Japanese,
        Exam_Math, Exam_JpnHistory, Exam_WorldHistory, Exam_Physics, Exam_Chemistry,
        /// <summary>
        /// Values follow declaration order, so None is 0, Exam_Chemistry is 41 and End is 42, the
        /// count of modes before it.
        /// </summary>
        End
    };

    // TranslateModeはそっくりそのまま続けること
    // 拡張の場合は，Endの前に記入
}
