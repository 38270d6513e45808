/*
 * Handles keys in the plain overwrite mode, Edit_OverWriteInLine, with one class each for ordinary
 * keys, backspace and carriage return. A key replaces the cell under the cursor and moves right
 * without any wrapping. Backspace blanks the cell to the left. Enter sets the line's CR flag and
 * advances to the next line without moving any text.
 */
using System.Windows;
using RalveTor;


namespace CWinktnEditdll
{
    // ベース 行編集（上書き） 入力
    class CEditBrlLineOverWriteInLine : CEditBrlLine_Base
    {
        /// <summary>
        /// 仕様通りの名前・修飾文字が対象となる
        /// </summary>
        /// <param name="act"></param>
        /// <returns></returns>
        internal override bool IsMyName(EditMode act, char cx)
        {
            if (act != EditMode.Edit_OverWriteInLine) return false;
            if (cx == '\b') return false;   // 逆鉤
            if (cx == '\r') return false;       // 改行

            // Every character other than backspace and carriage return, including spaces, is
            // written as typed.
            return true;
        }


        // 1文字書き込む     ？記号は空白で返る
        internal override CPage EditChar(CBook cbk, CPage edpg, CCalvifenPram cpr, char cx, int sw = 0)
        {
            OverWriteInLine(edpg, cpr, cx);

            // OverWriteInLine can leave CurCl at RM after writing the last column, so the cursor
            // is held on RM-1. Typing on past the end keeps replacing that last cell instead of
            // wrapping.
            if (cpr.CurCl == cpr.RM) cpr.CurCl = cpr.RM - 1;

            return edpg;
        }
    }


    // ベース 行編集（上書き）  BackSpace
    class CEditBrlLineOverWriteInLine_Back : CEditBrlLine_Base
    {
        /// <summary>
        /// 仕様通りの名前・修飾文字が対象となる
        /// </summary>
        /// <param name="act"></param>
        /// <returns></returns>
        internal override bool IsMyName(EditMode act, char cx)
        {
            if (act != EditMode.Edit_OverWriteInLine) return false;

            return cx == '\b';   // 逆鉤;
        }


        // 1文字書き込む  左に移動
        internal override CPage EditChar(CBook cbk, CPage edpg, CCalvifenPram cpr, char cx, int sw = 0)
        {
            // At or left of LM, or past RM, the helper returns -1 and changes nothing.
            BackSpaceOverWriteInLine(edpg, cpr);

            return edpg;
        }
    }


    // ベース 行編集（上書き）  Enter
    class CEditBrlLineOverWriteInLine_Enter : CEditBrlLine_Base
    {
        /// <summary>
        /// 仕様通りの名前・修飾文字が対象となる
        /// </summary>
        /// <param name="act"></param>
        /// <returns></returns>
        internal override bool IsMyName(EditMode act, char cx)
        {
            if (act != EditMode.Edit_OverWriteInLine) return false;

            return cx == '\r';    // 改行
        }


        // 1文字書き込む  左に移動
        internal override CPage EditChar(CBook cbk, CPage cpg, CCalvifenPram cpr, char cx, int sw = 0)
        {
            // 罫線ソフトorぷれんと
            cpg.SetLineCR(cpr.CurLn, (sw == 1 ? true : false));

            // Unlike the other Enter handlers, nothing is checked against AutoPage or the cursor
            // column here: kinds below Exam always take the Plain simple advance, and the others
            // take Exam.
            return NLine.GetNLine(cpr.KindOfEditBook < CKindOfEditBook.Exam ? CKindOfEditBook.Plain : CKindOfEditBook.Exam)
                        .SimpleNextLine(cbk, cpg, cpr);
        }
    }
}
