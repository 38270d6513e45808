/*
 * Handles the Enter key in word-wrap insert mode. On lines before AutoPage, at or past RM, or
 * where no next line may be entered, it only marks the line end, moves the cursor, or both. At LM
 * it inserts a new line. Mid-line it blanks the text from the cursor to RM and moves to the next
 * line. It then re-enters the trimmed text through CEditBrlLineInsertWordWrapWrite one character
 * at a time, so following words wrap as if typed, and leaves the cursor at the start of the moved
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
    // CWinktnEditdll.CEditBrlLineInsertWordWrapWrite_Enter
    /// <summary>
    /// 点字行追加文字を示すモジュールの改行タイプ
    /// </summary>
    internal class CEditBrlLineInsertWordWrapWrite_Enter : CEditBrlLine_Base
    {
        /// <summary>
        /// 点字行追加文字を示すモジュールの改行タイプ
        /// </summary>
        /// <param name="act">編集モード</param>
        /// <param name="cx">該当字</param>
        /// <returns></returns>
        internal override bool IsMyName(EditMode act, char cx)
        {
            if (act != EditMode.Edit_InsertWordWrapWrite)
                return false;
            if (cx != '\r')
                return false;
            return true;
        }
        /// <summary>
        /// 点字行追加文字を示すモジュールの改行動作
        /// </summary>
        /// <param name="cbk">該当Cbookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <param name="cx">入力文字</param>
        /// <param name="sw">クラスサブ識別:0=入力,1=可変長01</param>
        /// <returns></returns>
        internal override CPage EditChar(CBook cbk, CPage edpg, CCalvifenPram cpr, char cx, int sw = 0)
        {
            //Auto行なら改行
            if (cpr.CurLn < cpr.AutoPage)
            {
                // The line's carriage-return flag is set true only when sw is 1; with sw 0 it is
                // set false.
                edpg.SetLineCR(cpr.CurLn, sw == 1);

                return NLine.GetNLine(cpr.KindOfEditBook).SimpleNextLine(cbk, edpg, cpr);
            }
            //フッター以下なら移動なし
            if (!NLine.GetNLine(cpr.KindOfEditBook).CheckMoveToNextLine(cbk, edpg, cpr))
            {
                if (sw == 1)
                    edpg.SetLineCR(cpr.CurLn, true);

                // When no next line may be entered, the cursor only returns to the left margin of
                // the same line.
                cpr.CurCl = cpr.LM;
                return edpg;
            }
            //本文なら改行に加えて、分割処理を行う
            if (cpr.CurCl >= cpr.RM)
            {
                edpg.SetLineCR(cpr.CurLn, sw == 1);

                return NLine.GetNLine(cpr.KindOfEditBook).SimpleNextLine(cbk, edpg, cpr);
            }
            //行の先頭位置かどうか
            if (cpr.CurCl == cpr.LM)
            {
                // At the left margin, a line is inserted through the book action on a clone of
                // cpr, and only then does the cursor move down.
                edpg = new CEditInBook().ActionInBook(CCalvifenEditAction.InsertLineToNoteInBook, cbk, edpg, cpr.Clone(), true);
                edpg = NLine.GetNLine(cpr.KindOfEditBook).NextLine(cbk, edpg, cpr);
                return edpg;
            }
            /*--- 分割 --- ここから --- */
            /*--- 文字列のリストを取得する --- ここから --- */
            List<char> ls_1 = edpg.GetLineList(cpr.CurLn, cpr.CurCl, cpr.RM - cpr.CurCl);

            /*--- 改行位置から行末までを空白にする --- ここから --- */
            List<char> lsN = new List<char>();
            // The cut text in ls_1 is replaced by the same number of spaces, so the line keeps its
            // width.
            lsN.AddRange(Enumerable.Repeat(' ', cpr.RM - cpr.CurCl));
            lsN = edpg.SetLineList(cpr.CurLn, lsN, cpr.CurCl, cpr.RM - cpr.CurCl);

            /*--- 改行位置の後に文字がなければ改行を設定する --- ここから --- */
            if (!ls_1.Any(c => c != ' '))
                edpg.SetLineCR(cpr.CurLn, sw == 1);

            // 次行に移動する
            edpg = NLine.GetNLine(cpr.KindOfEditBook).NextLine(cbk, edpg, cpr);

            // 空白ならここまで
            if (!ls_1.Any(c => c != ' '))
                return edpg;

            /*--- SetEndOfWordForWordwrapの前に上のﾌﾟﾚｰﾄが保存されている(getlinestring)を前後のスペースをTrimする --- ---*/
            string wStr = new string(ls_1.ToArray()).Trim(' ');
            ls_1.Clear();
            ls_1.AddRange(wStr);
            /*--- 挿入する左のﾌﾟﾚｰﾄ位置を取得する再取得する --- ---*/
            int leftposition = NLine.GetNLine(cpr.KindOfEditBook).LeftPosition(cbk, edpg, cpr);
            cpr.CurCl = leftposition;
            /*--- リスト中にある部分を右から折り返し位置で挿入する --- ここから --- */
            CEditBrlLineInsertWordWrapWrite win = new CEditBrlLineInsertWordWrapWrite();
            // Each character goes through the word-wrap insert handler, which pushes words on to
            // later lines as needed. The cursor then returns to the left position where the moved
            // text begins.
            foreach (char c in SetEndOfWordForWordwrap(ls_1, cpr))
            {
                edpg = win.EditChar(cbk, edpg, cpr, c, 0);
            }
            cpr.CurCl = leftposition;
            /*--- リスト中にある部分を右から折り返し位置で挿入する --- ここまで --- */
            /*--- 分割 --- ここまで --- */
            return edpg;
        }
    }
}
