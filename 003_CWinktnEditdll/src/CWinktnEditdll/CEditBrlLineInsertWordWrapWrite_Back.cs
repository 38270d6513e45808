/*
 * Handles backspace in word-wrap insert mode. At the left margin it moves to the previous line and
 * clears that line's carriage-return flag. Elsewhere it deletes the character and then repeatedly
 * pulls leading words from following lines up into the room freed at the line end, using a cloned
 * CCalvifenPram so the caller's cursor does not move. A following line left empty by the pull-up
 * is deleted. cpr.IResult ends as the largest page*100+line value touched, and edpg is replaced
 * whenever the edited page is the cursor's page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
    // CWinktnEditdll.CEditBrlLineInsertWordWrapWrite_Back
    /// <summary>
    /// 点字行追加文字を示すモジュールの文字タイプ、BackSpase入力
    /// </summary>
    internal class CEditBrlLineInsertWordWrapWrite_Back : CEditBrlLine_Base
    {
        /// <summary>
        /// 点字行追加文字を示すモジュールの文字タイプ、BackSpase入力なら該当
        /// </summary>
        /// <param name="act"></param>
        /// <param name="cx"></param>
        /// <returns></returns>
        internal override bool IsMyName(EditMode act, char cx)
        {
            // This handler only claims backspace (8) in word-wrap insert mode; the other
            // characters go to the sibling handlers.
            if (act != EditMode.Edit_InsertWordWrapWrite)
                return false;
            if (cx != 8)
                return false;
            return true;
        }
        /// <summary>
        /// BackSpase入力動作
        /// </summary>
        /// <param name="cbk">該当Cbookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <param name="cx">入力の文字</param>
        /// <param name="sw">クラスサブ識別:0=入力,1=可変長01</param>
        /// <returns></returns>
        internal override CPage EditChar(CBook cbk, CPage edpg, CCalvifenPram cpr, char cx, int sw = 0)
        {
            if (cpr.CurCl == cpr.LM)
            {
                if (!NLine.GetNLine(cpr.KindOfEditBook).CheckMoveToPreviousLine(cbk, edpg, cpr))
                    return edpg;
                edpg = NLine.GetNLine(cpr.KindOfEditBook).PreviousLine(cbk, edpg, cpr);
                // When the cursor is at LM, the line above loses its carriage-return mark so the
                // two lines can run together; nothing is deleted.
                edpg.SetLineCR(cpr.CurLn, false);
                return edpg;
            }

            //入力行の分割、入力行で、語が前からなくなった場合を検出
            BackSpaceInsertWriteInLine(edpg, cpr);
            // Pull-up only starts when ForwardLine returns non-empty text for the cursor position.
            if (!string.IsNullOrEmpty(NLine.GetNLine(cpr.KindOfEditBook).ForwardLine(cbk, edpg, cpr)))
            {
                // The loop walks down the lines with its own clone wKTPr and page wHdEdpg, and
                // keeps in cpr.IResult the largest position any pull-up reported.
                CCalvifenPram wKTPr = cpr.Clone();
                CPage wHdEdpg = edpg;
                while (UpWordFromNextLine(cbk, wHdEdpg, wKTPr))
                {
                    if (cpr.IResult < wKTPr.IResult)
                        cpr.IResult = wKTPr.IResult;

                    // If ForwardLine is blank after a pull-up, the next line gave away all its
                    // text and is removed by the delete-line action.
                    if (string.IsNullOrWhiteSpace(NLine.GetNLine(wKTPr.KindOfEditBook).ForwardLine(cbk, wHdEdpg, wKTPr)))
                    {
                        wHdEdpg = NLine.GetNLine(wKTPr.KindOfEditBook).NextLineForDelHenshu(cbk, wHdEdpg, wKTPr);
                        // A null from NextLineForDelHenshu means there is no further line to edit,
                        // so the loop stops.
                        if (wHdEdpg == null)  //ヘッダーﾊﾞﾄﾑなら
                            break;

                        //行消し
                        wHdEdpg = new CEditInBook().ActionInBook(CCalvifenEditAction.DeleteLineToNoteInBookStopToBottomSpaceline,
                            cbk, wHdEdpg, wKTPr, true);
                        // After deleting the line, the walk steps back so the following line can
                        // be pulled up into the same line.
                        wHdEdpg = NLine.GetNLine(wKTPr.KindOfEditBook).PreviousLine(cbk, wHdEdpg, wKTPr);
                        // If the walk is still on the cursor's page, the caller gets the updated
                        // page object.
                        if (cpr.CurPg == wKTPr.CurPg)
                            edpg = wHdEdpg;
                        wKTPr.CurCl = wKTPr.LM;
                        //UPU
                        if (cpr.IResult < wKTPr.IResult)
                            cpr.IResult = wKTPr.IResult;
                        if (string.IsNullOrWhiteSpace(NLine.GetNLine(wKTPr.KindOfEditBook).ForwardLine(cbk, wHdEdpg, wKTPr)))
                            break;
                        continue; //UPUしたことで内容行がないなら除外（一つ上は前内容行）
                    }
                    wKTPr.CurCl = wKTPr.LM;
                    if (string.IsNullOrWhiteSpace(NLine.GetNLine(wKTPr.KindOfEditBook).ForwardLine(cbk, wHdEdpg, wKTPr)))
                        break; //UPUしない空白行
                    // Otherwise the walk moves on one line and keeps going only while that line
                    // still has text.
                    CPage w2Hegdpg = NLine.GetNLine(wKTPr.KindOfEditBook).NextLineForDelHenshu(cbk, wHdEdpg, wKTPr); //UPU元翻訳が続いているか？
                    wHdEdpg = w2Hegdpg;
                    if (w2Hegdpg == null || string.IsNullOrWhiteSpace(NLine.GetNLine(wKTPr.KindOfEditBook).ForwardLine(cbk, wHdEdpg, wKTPr)))
                        break; //UPUしていない内容行を探す
                }
            }
            return edpg;
        }
        /// <summary>
        /// 次行の点字単語を左から合わせてUPWWW処理
        /// </summary>
        /// <param name="cbk"></param>
        /// <param name="edpg"></param>
        /// <param name="cpr"></param>
        /// <returns></returns>
        private bool UpWordFromNextLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            // IResult is reset so a false or early-true return reports position 0.
            cpr.IResult = 0;

            if (!NLine.GetNLine(cpr.KindOfEditBook).CheckUpWordFromNextLine(cbk, edpg, cpr))
                return false;
            //-- 次行からUPしてきたスペースを検索 --
            List<char> wLs = edpg.GetLineList(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            if (wLs.All(c => c == ' '))
                return false;

            #region UPU1 行末のスペースを取得
            // wMS is the room at the line end, and a line with no room still returns true.
            // Returning false ends the caller's loop.
            int wMS = LastSpacesInList(wLs, cpr);
            if (wMS == 0)           //スペースがない
                return true;
            //--- 次行にUPUする単語があるか確認 --
            if (!NLine.GetNLine(cpr.KindOfEditBook).CheckMoveToNextLineForDelHenshu(cbk, edpg, cpr))
                return false;
            #endregion

            #region　次行のCPrを作る コシ点有りなら、CPrで、コシ点なしならnull
            CCalvifenPram wNPr = cpr.Clone();
            // wNPr and wNEdpg describe the next line, which may lie on another page.
            CPage wNEdpg = NLine.GetNLine(cpr.KindOfEditBook).NextLineForDelHenshu(cbk, edpg, wNPr);
            if (wNEdpg == null) //なぜかこちらで値を検出する
                return false;
            #endregion

            //--- 次の行の内容を調べる -- ここから --
            List<char> wNLs = wNEdpg.GetLineList(wNPr.CurLn, wNPr.LM, wNPr.RM - wNPr.LM);
            if (wNLs.All(c => c == ' '))
                return false;
            //--- 次の行の内容を調べる -- ここまで --

            #region UPU2 次行から単語を取得
            //    次行から挿入する語句の桁数を取得する
            //    UPUしてきた語の次の先頭を検索
            int wNK = TopCharsForUpWordAfterSpacesInList(wNLs, wMS);
            if (wNK <= 0)
                return true;
            #endregion

            #region UPU3 桁数からUPする単語を抜き出す
            //　-- 次の行の語をUPU最初にスペースがあれば調整するための準備 -- ここから --
            int wCutSpC = wNLs.TakeWhile(c => c == ' ').Count();  //先頭のスペース数（消す用）
            //    -- 次の行からUPするための語を作る -- ここから --
            List<char> wUpLs = GetTopCharsAfterSpacesInList(wNLs, wNK);
            //    -- 次の行からUPするための語を作る -- ここまで --
            #endregion

            #region UPU4 両行の文字処理
            //    -- 元頭に追加する -- ここから --
            wLs.InsertRange(cpr.RM - cpr.LM - wMS, wUpLs);   //　UPして持ってきた語を挿入する
            wNLs.RemoveRange(wCutSpC, wNK);                  //  UPして持ってきた語を元語から削除する
            // Spaces left at the former word position are removed one at a time and added at the
            // end, so the remaining text shifts up to the original indent while the line still has
            // text.
            while (wNLs.Any(c => c != ' ') && wNLs.Skip(wCutSpC).FirstOrDefault() == ' ')
            {
                wNLs.RemoveAt(wCutSpC);     //下行にスペース開始があれば削除する
                wNLs.Add(' ');              //次行の削除語の代わりにスペースを追加する
            }
            edpg.SetLineList(cpr.CurLn, wLs, cpr.LM, cpr.RM - cpr.LM);    //カーソル行
            wNEdpg.SetLineList(wNPr.CurLn, wNLs, wNPr.LM, wNPr.RM - wNPr.LM);//次行
            #endregion

            // A next line on another page is written back into the book with CopyPage, because the
            // caller holds only the cursor's page.
            if (cpr.CurPg != wNPr.CurPg)
                cbk.CopyPage(wNPr.CurPg, wNEdpg);
            cpr.IResult = wNPr.CurPg * 100 + wNPr.CurLn;
            return true;
        }

        /// <summary>
        /// 行の下部から、UPすべきスペース配列を数える
        /// </summary>
        /// <param name="ls">解析するリスト</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <returns></returns>
        private int LastSpacesInList(List<char> ls, CCalvifenPram cpr)
        {
            // Trailing spaces are counted, and the count from Stops.PeriodForConnect is
            // subtracted. The result is capped at RM - CurCl - 1. For example, 6 trailing spaces
            // with RM = 32 and CurCl = 28 give 3.
            int w = ls.Select(c => c).Reverse().TakeWhile(d => d == ' ').Count();

            // 繋ぎ符号があるならそれを引く
            w = w - Stops.PeriodForConnect(new string(ls.ToArray()), cpr);
            int wMax = cpr.RM - cpr.CurCl - 1;

            if (w > 0)
            {
                if (wMax >= w)
                    return w;
                return wMax;
            }
            return 0;
        }
        /// <summary>
        /// UPUする語のK数-1を探す。UPUで単語が大きくて、UPUしない場合は0点でretern
        /// </summary>
        /// <param name="ls">リスト</param>
        /// <param name="n">挿入位置数-1</param>
        /// <returns></returns>
        private int TopCharsForUpWordAfterSpacesInList(List<char> ls, int n)
        {
            int wK;
            // n is the free width. The returned length is measured from the first non-space
            // character of the next line.
            if (n <= 0) return 0;                                               //次行語NG

            if (ls.All(d => d == ' ')) return 0;    //半角なしはUPUしない

            #region 移動K検索
            // wK steps down from n to the last position at or below n holding a real character;
            // FirstOrDefault gives '\0' past the end.
            for (wK = n; wK >= 0; wK--)             //元語と重ならない語の長さを調整する：UPWWW--20
            {
                char wC = ls.SkipWhile(d => d == ' ').Skip(wK).FirstOrDefault();
                if (wC != 0 && wC != ' ') break;
            }
            // If position n is a space or past the end, the text up to wK fits whole. For "ab"
            // with n = 3, wK stops at 1 and 2 is returned.
            if (wK < n)
            {
                if (wK < 0) return 0;           //UPしない。単語が大きすぎてUPできない
                return wK + 1;                  //            .ls.Skip(3).First()
                                                //[スペース][文字][文字][スペース][単]
                                                // 0        1  2   3       4  (8) 
            }
            // If position n falls inside a word, wK first moves back to the start of that word and
            // then back over the spaces before it. For "ab cd" with n = 3 the result is 2 ("ab"),
            // and for "abc" with n = 1 it is 0.
            while (wK > 0)  //短いときは文集単位に調整する
            {
                if (ls.SkipWhile(d => d == ' ').Skip(wK - 1).FirstOrDefault() == ' ') break;
                wK--;
            }
            while (wK > 0)  //先頭から文節が合っていれば、調整する
            {
                if (ls.SkipWhile(d => d == ' ').Skip(wK - 1).FirstOrDefault() != ' ') break;
                wK--;
            }
            #endregion
            return wK;
        }
        /// <summary>
        /// CP行から単語を取得する
        /// </summary>
        /// <param name="ls">リスト</param>
        /// <param name="n">挿入位置数-1</param>
        /// <returns></returns>
        private List<char> GetTopCharsAfterSpacesInList(List<char> ls, int n)
        {
            List<char> wLs = new List<char>();
            //[スペース][文字][文字][スペース][単]
            // 0        1  2   3       4  (8) 
            wLs.AddRange(ls.SkipWhile(c => c == ' ').Take(n));
            return wLs;
        }
    }
}
