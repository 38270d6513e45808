/*
 * Handles keys in the insert-within-line edit mode, split over three classes so that for
 * Edit_InsertWriteInLine exactly one of them claims each character: backspace, carriage return, or
 * anything else. An ordinary character is inserted at the cursor and the rest of the line shifts
 * right. Backspace pulls the rest of the line left. Enter cuts the text to the right of the cursor
 * and inserts it again at the left margin of the following line. All three change the page and the
 * cursor fields of cpr in place, through the helpers of CEditBrlLine_Base.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalveTor;


namespace CWinktnEditdll
{
    // ベース 行編集（挿入）　行上書きと重複注意
    class CEditBrlLineInsertWriteInLine : CEditBrlLine_Base
    {
        /// <summary>
        /// 仕様通りの名前・修飾文字が対象となる
        /// </summary>
        /// <param name="act"></param>
        /// <returns></returns>
        internal override bool IsMyName(EditMode act, char cx)
        {
            // Any other mode returns false so that a handler for that mode can claim the key.
            if (act != EditMode.Edit_InsertWriteInLine) return false;
            if (cx == '\b') return false;   // 逆鉤
            if (cx == '\r') return false;       // 改行

            return true;
        }


        // 1文字書き込む     ？記号は空白で返る
        internal override CPage EditChar(CBook cbk, CPage edpg, CCalvifenPram cpr, char cx, int sw = 0)
        {
            InsertWriteInLine(edpg, cpr, cx);

            // InsertWriteInLine advances CurCl and can leave it equal to RM, so it is pulled back
            // onto the last writable column: with RM 32 and CurCl 31, the insert gives 32, which
            // becomes 31.
            if (cpr.CurCl == cpr.RM) cpr.CurCl = cpr.RM - 1;

            return edpg;
        }

    }

    // ベース 行編集（挿入）  BackSpace
    class CEditBrlLineInsertWriteInLine_Back : CEditBrlLine_Base
    {
        /// <summary>
        /// 仕様通りの名前・修飾文字が対象となる
        /// </summary>
        /// <param name="act"></param>
        /// <returns></returns>
        internal override bool IsMyName(EditMode act, char cx)
        {
            if (act != EditMode.Edit_InsertWriteInLine) return false;

            return cx == '\b';   // 逆鉤;
        }


        // 1文字書き込む  左に移動
        internal override CPage EditChar(CBook cbk, CPage edpg, CCalvifenPram cpr, char cx, int sw = 0)
        {
            BackSpaceInsertWriteInLine(edpg, cpr);

            return edpg;
        }
    }

    // ベース 行編集（挿入）  Enter
    class CEditBrlLineInsertWriteInLine_Enter : CEditBrlLine_Base
    {
        /// <summary>
        /// 仕様通りの名前・修飾文字が対象となる
        /// </summary>
        /// <param name="act"></param>
        /// <returns></returns>
        internal override bool IsMyName(EditMode act, char cx)
        {
            if (act != EditMode.Edit_InsertWriteInLine) return false;

            return cx == '\r';    // 改行
        }


        // 1文字書き込む  左に移動
        internal override CPage EditChar(CBook cbk, CPage cpg, CCalvifenPram cpr, char cx, int sw = 0)
        {
            /* 挿入　行
             * 改行
             * だいたい
             * 空白まで見て
             * 行削除して
             * 文字追加
             * 改行
             */
            
            // 罫線ソフトorぷれんと
            cpg.SetLineCR(cpr.CurLn, (sw == 1 ? true : false));

            // 自動あとはいつもと違うことしない
            if (cpr.CurLn < cpr.AutoPage)
            {
                // Lines above AutoPage only get a plain line advance, with no cut and carry,
                // whatever the book kind.
                return NLine.GetNLine(CKindOfEditBook.Plain).SimpleNextLine(cbk, cpg, cpr);
            }

            // 行終わりならほかすことない
            if (cpr.CurCl >= cpr.RM - 1)   // (12月3日　常用漢が入った関係で-1伴っている)
            {
                // With the cursor at or past RM-1 there is nothing to carry, so the code only
                // advances: kinds below Exam use the Plain advance and the others use Exam.
                return  NLine.GetNLine(cpr.KindOfEditBook < CKindOfEditBook.Exam ? CKindOfEditBook.Plain : CKindOfEditBook.Exam )
                    .SimpleNextLine(cbk, cpg, cpr);
            }

            // On the line just above BottomLine with scrolling off there is no line below to take
            // the cut text, so the page is returned unchanged, with its CR flag already set.
            if (cpr.CurLn == cpg.BottomLine(cpr.CurLn) - 1 && cpr.Scroll == false) return cpg;

            // カレントから行末までの文字列を切りぬく
            List<char> ols = cpg.GetLineList(cpr.CurLn, cpr.CurCl, cpr.RM - cpr.CurCl);


            // The span from the cursor to RM is overwritten with the same number of spaces. ils
            // then takes whatever SetLineList returns, and that list, not ols, is what the loop
            // below inserts.
            List<char> ils = new List<char>();
            ils.AddRange(Enumerable.Repeat(' ', cpr.RM - cpr.CurCl));   // 切り取った部分に空白を詰める
            ils=cpg.SetLineList(cpr.CurLn, ils, cpr.CurCl, cpr.RM - cpr.CurCl);


            // 改行した後でなければ文字列を入れられない
            cpg = NLine.GetNLine(cpr.KindOfEditBook < CKindOfEditBook.Exam ? CKindOfEditBook.Plain : CKindOfEditBook.Exam)
                .NextLine(cbk, cpg, cpr);


            // 空白なら入れる必要なし
            if (!ols.Any(c => c != ' '))
            {
                // The cut text was blank, so after the line advance there is nothing to put on the
                // new line.
                return cpg;
            }


            // 次の行が空白じゃなかったら行コメントに送る
            if (!string.IsNullOrWhiteSpace(cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM)))
            {
                // If the line now at CurLn already holds text, InsertLineToNoteInBook is run
                // first. It gets a clone of cpr, so that call cannot move this handler's cursor.
                cpg = new CEditInBook().ActionInBook(CCalvifenEditAction.InsertLineToNoteInBook, cbk, cpg, cpr.Clone(), true);
            }
            // The cursor is placed at the left margin so that the carried characters go in at the
            // start of the line, each one pushing existing text right.
            cpr.CurCl = cpr.LM;   // 行頭へ

            // 次の行に入れる
            foreach (char i in ils)
                InsertWriteInLine(cpg, cpr, i);

            // After the inserts, the cursor goes back to the margin instead of staying after the
            // carried text.
            cpr.CurCl = cpr.LM;

            return cpg;

        }
    }
}
