/*
 * Inserts one typed character into a braille line in insert-with-word-wrap mode and keeps words
 * whole when the line overflows. EditChar reads the line between the left margin LM and right
 * margin RM as a char list and handles a typed space through the auto page-line and
 * underline-content steps. It then inserts the character with InsertWriteInLine and, if a
 * non-space character is pushed off the line end, moves the last word of the line to the next line
 * through InsertList. PushCLP and PopCLP save and restore the cursor around that move. InsertList
 * records the last line it reached in cpr.IResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
    // CWinktnEditdll.CEditBrlLineInsertWordWrapWrite
    /// <summary>
    /// 点字行追加文字を示すモジュールの文字タイプ
    /// </summary>
    internal class CEditBrlLineInsertWordWrapWrite : CEditBrlLine_Base
    {
        /// <summary>
        /// １点字行追加文字を示すモジュールの文字タイプ
        /// </summary>
        /// <param name="act">編集モード</param>
        /// <param name="cx">入力文字</param>
        /// <returns>true:当てはまる</returns>
        internal override bool IsMyName(EditMode act, char cx)
        {
            // The handler only applies in word-wrap insert mode, and leaves backspace (8) and
            // carriage return to the _Back and _Enter handlers.
            if (act != EditMode.Edit_InsertWordWrapWrite)
                return false;
            if (cx == 8)
                return false;
            if (cx == '\r')
                return false;
            return true;
        }
        /// <summary>
        /// 点字行追加文字
        /// </summary>
        /// <param name="cbk">該当図書を示すCBookクラス</param>
        /// <param name="edpg">編集中のCPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <param name="cx">入力された文字</param>
        /// <param name="sw">クラスサブ識別:0=入力,1=可変長01</param>
        /// <returns></returns>
        internal override CPage EditChar(CBook cbk, CPage edpg, CCalvifenPram cpr, char cx, int sw = 0)
        {
            // ls covers the RM - LM columns of the current line from the left margin, and wK is
            // the cursor's 0-based offset into that list.
            List<char> ls = edpg.GetLineList(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            int wK = cpr.CurCl - cpr.LM;    //改行チェック用
            if (cx != ' ')  //UPDWWW-24
            {
                // A non-space character is not inserted at all when the line holds no space, so a
                // full word with nowhere to break leaves the page unchanged.
                if (ls.All(c => c != ' '))
                {
                    return edpg;
                }
            }
            else
            {
                if (cpr.CurCl < cpr.RM)
                {
                    // The ls.Last() test guarantees a non-space exists, so the ls.First call below
                    // cannot fail on an all-space line.
                    if(ls.Last() != ' ')
                    {
                        if(wK - 1 == ls.LastIndexOf(' ') )
                        {
                            // A space typed right after the last space and in front of the line's
                            // first non-space character is ignored, so the page is returned
                            // unchanged.
                            if(wK == ls.IndexOf(ls.First(c => c != ' ')))
                            {
                                return edpg;
                            }
                        }
                    }
                }
                if (CheckAutoInsertPageLine(ls, cpr))   //"\r\r"検出？
                    edpg = AutoInsertPageLine(cbk, edpg, cpr);

                //アンダーライン行でキー入力等？
                if (CheckAutoContentFromUnderline(ls, cpr))
                {
                    // The character just left of the cursor becomes a space and is written back
                    // before the cursor moves two columns left and the content line is inserted.
                    ls[cpr.CurCl - cpr.LM - 1] = ' ';
                    edpg.SetLineList(cpr.CurLn, ls, cpr.LM, cpr.RM - cpr.LM);

                    //レイアウトを戻さないと、内容行が空白になる。
                    cpr.CurCl -= 2;

                    edpg = AutoInsertContentFromUnderline(cbk, edpg, cpr);
                }
            }
            //入力行の分割、語が折り返された場合は入力単語の頭出しを検索

            //-- 追加処理 -- ここから --
            int tK = cpr.CurCl;
            // cxx is the character pushed off the end of the line by the insertion; a space there
            // means no word was cut, so no wrap is needed.
            Char cxx = InsertWriteInLine(edpg, cpr, cx);

            //-- 追加処理 -- ここから --
            if (cxx == ' ')
            {
                // A space typed into the last column only moves the cursor to the left position of
                // the next line, and only when moving there is allowed.
                if (cpr.CurCl == cpr.RM && cx == ' ') //UPDWWW-24
                {
                    if (NLine.GetNLine(cpr.KindOfEditBook).CheckMoveToNextLine(cbk, edpg, cpr))
                    {
                        edpg = NLine.GetNLine(cpr.KindOfEditBook).NextLine(cbk, edpg, cpr);
                        cpr.CurCl = NLine.GetNLine(cpr.KindOfEditBook).LeftPosition(cbk, edpg, cpr);
                    }
                }
                return edpg;
            }
            //-- 追加処理 -- ここまで --
            tK = ((tK == cpr.RM) ? cpr.CurCl + 1 : cpr.CurCl) - cpr.LM;

            //入力行の分割、語が折り返された場合は入力単語の頭出しを検索
            ls = edpg.GetLineList(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            // sK is the start of the line's last word minus one. If tK <= sK the cursor is left of
            // that word, so the word wraps but the cursor stays; otherwise the word being typed
            // wraps and the cursor follows it.
            int sK = ls.LastIndexOf(' ');
            List<char> lls;

            if (tK <= sK)
            {
                List<char> sls = LastBrlWordInLine(edpg, cpr);
                // The pushed-out character ends the wrapped word, so the word is rebuilt in full
                // on the next line.
                sls.Add(cxx);           //入力した文字をリストに入れておく(０文字しかない状態は改行発生）
                                        //折り返した単語を記録しておく
                PushCLP(cpr);
                if (!NLine.GetNLine(cpr.KindOfEditBook).CheckMoveToNextLine(cbk, edpg, cpr))
                    return edpg;
                edpg = NLine.GetNLine(cpr.KindOfEditBook).NextLine(cbk, edpg, cpr);
                cpr.CurCl = NLine.GetNLine(cpr.KindOfEditBook).LeftPosition(cbk, edpg, cpr);
                edpg = InsertList(cbk, edpg, cpr, sls); //文字列の置き換え
                return PopCLP(cbk, edpg, cpr);          //カーソルの記録を復帰
            }
            //-- 分割 --

            //折り返された単語を取得する(合わせて不必要な文字は削除する)
            lls = LastBrlWordInLine(edpg, cpr);
            lls.Add(cxx);           //入力した文字をリストに入れておく(０文字しかない状態は改行発生）

            //i次行に移動する
            if (!NLine.GetNLine(cpr.KindOfEditBook).CheckMoveToNextLine(cbk, edpg, cpr))
                return edpg;
            edpg = NLine.GetNLine(cpr.KindOfEditBook).NextLine(cbk, edpg, cpr);
            cpr.CurCl = NLine.GetNLine(cpr.KindOfEditBook).LeftPosition(cbk, edpg, cpr);

            PushCLP(cpr);           //カーソルを記録する
            edpg = InsertList(cbk, edpg, cpr, lls); //文字列の置き換え
            edpg = PopCLP(cbk, edpg, cpr);          //カーソルの記録を復帰

            // The cursor is moved past the part of the word already typed. For example, with sK =
            // 20 and tK = 23, the cursor ends 2 columns right of where PopCLP left it.
            cpr.CurCl += (tK - sK) - 1;
            return edpg;
        }
        /// <summary>
        /// リストから文字を左から挿入する
        /// </summary>
        /// <param name="cbk">対象CBookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <param name="ils">文字リスト</param>
        /// <returns></returns>
        private CPage InsertList(CBook cbk, CPage edpg, CCalvifenPram cpr, List<char> ils)
        {
            //-- 文字列の置き換え --
            while (ils.Count() > 0)
            {
                // Each pass writes what fits on the current line and gets back the leftover
                // characters, which continue on the next line until none remain or no next line is
                // allowed.
                ils = InsertListInLine(edpg, cpr, SetEndOfWordForWordwrap(ils, cpr));
                if (ils.Count() == 0)
                    break;
                if (!NLine.GetNLine(cpr.KindOfEditBook).CheckMoveToNextLine(cbk, edpg, cpr))
                    return edpg;

                edpg = NLine.GetNLine(cpr.KindOfEditBook).NextLine(cbk, edpg, cpr);
                cpr.CurCl = NLine.GetNLine(cpr.KindOfEditBook).LeftPosition(cbk, edpg, cpr);
            }
            //-- 文字列を置き換えた最後の行を記録する
            cpr.IResult = cpr.CurPg * 100 + cpr.CurLn;

            return edpg;
        }
    }
}
