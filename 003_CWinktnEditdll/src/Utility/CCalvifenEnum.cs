/*
 * Declares three enums with no explicit values, so each member's number is its position counted
 * from zero.
 */
namespace CWinktnEditdll
{
    public enum CKTNKindOfEdit
    {
        CalvifenBook,
        CalvifenReadOnly,
        CalvifenSearchWord,
        CalvifenTabPosition,
        CalvifenRegisterChar
    }
    public enum CKindOfEditBook
    {
        Start,
        Plain_Japanese,
        Plain_English,
        Plain,
        Exam,
        Exam_Japanese,
        Exam_English,
        Exam_Math,
        End,
        /// <summary>
        /// Eiken and IPA are declared after End, so their values 9 and 10 lie beyond End's 8.
        /// </summary>
        Eiken,
        IPA
    }
    public enum BrlSystemLines
    {
        NoteLine,
        OpenFrame,      //開始枠罫線
        CloseFrame,     //終了枠罫線
        CenterLine,     //中央罫線
        DoubleEndLine,  //上下罫線
        EndLine,        //下罫線
        Kota_Line,      //上罫線
        TakoLine,      //たこ足罫線
        Me_Line,       //目指し罫線
    }
}
