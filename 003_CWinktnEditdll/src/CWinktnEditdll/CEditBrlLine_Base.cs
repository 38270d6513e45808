/*
 * Shared base for the per-mode key handlers. A dispatcher is expected to ask IsMyName with the
 * mode and the key and then call EditChar on the handler that answers true. The helpers all work
 * on the span of the current line from LM to RM. Each reads that span into a List<char>, edits the
 * list with indexes measured from LM, writes it back with SetLineList and moves cpr.CurCl. A
 * per-instance stack lets a handler save a cursor position and return to it, switching pages
 * through the book when needed. The two Check methods recognise fixed patterns typed at the right
 * end of a line, but only for Exam kinds and later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalveTor;


namespace CWinktnEditdll
{
    /// <summary>
    /// キーボード入力を、行編集として処理する
    /// </summary>
    abstract class CEditBrlLine_Base
    {
        /// <summary>
        /// Used by SetEndOfWordForWordwrap to decide whether a trailing '4' still needs the extra
        /// space.
        /// </summary>
        protected CCheckStopping Stops = new CCheckStopping();
        /// <summary>
        /// Gives subclasses the line-advance strategy for a book kind through GetNLine.
        /// </summary>
        protected CNextLine NLine = new CNextLine();

        /// <summary>
        /// 現在位置を保存する位置情報  ひとつの機能文字を画面反映したらクリアする
        /// </summary>
        private Stack<CCalvifenPram> PramP = new Stack<CCalvifenPram>();

        /// <summary>
        /// 仕様通りの名前・修飾文字が対象となる
        /// </summary>
        /// <param name="act"></param>
        /// <returns></returns>
        internal abstract bool IsMyName(EditMode act, char cx);

        // 1文字書き込む   sw  p フラグ 0:無し 1:３～８回で^p
        internal abstract CPage EditChar(CBook cbk, CPage cpg, CCalvifenPram cpr, char cx, int sw=0);

        /// <summary>
        /// BackSpace後処理　行編集主処理
        /// </summary>
        /// <param name="cpr"></param>
        internal virtual CPage BackSpace(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            // The default does nothing and returns the same page.
            return edpg;
        }


        /// <summary>
        /// Enter後処理　行編集主処理
        /// </summary>
        /// <param name="cpr"></param>
        internal virtual CPage Enter(CBook cbk, CPage edpg, CCalvifenPram cpr, int sw=0)
        {
            // 罫線ソフトorぷれんと
            if (sw == 1)
            {
                // Unlike the subclass Enter handlers, this default only sets the flag when sw is 1
                // and never clears it.
                edpg.SetLineCR(cpr.CurLn, true);
            }
            return edpg;
        }



        /// <summary>
        /// 語末に空白を付け加える
        /// </summary>
        /// <param name="ls"></param>
        /// <returns></returns>
        protected virtual List<char> SetEndOfWordForWordwrap(List<char> ls, CCalvifenPram cpr)
        {
            // One separating space is always added. When there is no non-space character, lastCx
            // is '\0' and the list returns with just that space.
            ls.Add(' ');

            char lastCx = ls.LastOrDefault(c => c != ' ');

            if (lastCx != '4' && lastCx != '5' && lastCx != '6') return ls;
            // A final '4' for which PeriodForNextLine returns true keeps the single space.
            if (lastCx == '4' && Stops.PeriodForNextLine(new string(ls.ToArray()))) return ls;

            // Otherwise a final '4', '5' or '6' gets a second space when cpr.Period is greater
            // than 1. For example, "AB5" with Period 2 becomes "AB5" followed by two spaces.
            if (cpr.Period > 1) ls.Add(' ');
            return ls;

        }

        /// <summary>
        /// キャレットを１増やす
        /// </summary>
        /// <param name="edpg"></param>
        /// <param name="cpr"></param>
        /// <param name="cx"></param>
        protected void OverWriteInLine(CPage edpg, CCalvifenPram cpr, char cx)
        {
            // A cursor outside LM to RM-1 changes neither the page nor CurCl.
            if (cpr.CurCl >= cpr.RM) return;
            if (cpr.CurCl < cpr.LM) return;

            List<char> ls = edpg.GetLineList(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);

            // The index is relative to LM: with LM 2 and CurCl 5, cell 3 of the list is replaced.
            ls[cpr.CurCl - cpr.LM] = cx;
            edpg.SetLineList(cpr.CurLn, ls, cpr.LM, cpr.RM - cpr.LM);

            // The guard above makes this test always pass, so CurCl can end at RM, and callers
            // clamp it.
            if (cpr.CurCl < cpr.RM) cpr.CurCl++;
        }


        /// <summary>
        /// Backspace 上書きモードの後処理
        /// </summary>
        /// <param name="edpg"></param>
        /// <param name="cpr"></param>
        /// <returns></returns>
        protected int BackSpaceOverWriteInLine(CPage edpg, CCalvifenPram cpr)
        {
            // リミット外
            if (cpr.CurCl <= cpr.LM) return -1;
            if (cpr.CurCl > cpr.RM) return -1;

            // Unlike the insert version, this reads the whole line and indexes it by the absolute
            // column.
            List<char> ls = edpg.GetLineList(cpr.CurLn);

            // The pre-decrement moves the cursor left first, then blanks the cell it now sits on.
            ls[--cpr.CurCl] = ' ';

            edpg.SetLineList(cpr.CurLn, ls);


            return cpr.CurCl;
        }

        /// <summary>
        /// Backspace 挿入モードの後処理
        /// </summary>
        /// <param name="edpg"></param>
        /// <param name="cpr"></param>
        /// <returns></returns>
        protected int BackSpaceInsertWriteInLine(CPage edpg, CCalvifenPram cpr)
        {
            if (cpr.CurCl <= cpr.LM) return -1;
            if (cpr.CurCl > cpr.RM) return -1;
            
            List<char> ls = edpg.GetLineList(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);

            // The character left of the cursor is removed, so everything to its right shifts one
            // cell left. With LM 0, the text "ABCDE" and CurCl 3, 'C' goes, the line becomes "ABDE
            // " and CurCl becomes 2.
            ls.RemoveAt(--cpr.CurCl - cpr.LM);

            // The trailing space keeps the list at RM-LM cells, so the span written back keeps its
            // width.
            ls.Add(' ');

            edpg.SetLineList(cpr.CurLn, ls, cpr.LM, cpr.RM - cpr.LM);


            return cpr.CurCl;
        }



        /// <summary>
        /// 挿入モードでInsert
        /// </summary>
        /// <param name="edpg"></param>
        /// <param name="cpr"></param>
        /// <param name="cx"></param>
        protected char InsertWriteInLine(CPage edpg, CCalvifenPram cpr, char cx)
        {
            // At or past RM nothing is inserted and the key itself comes back. Left of LM, '\0'
            // comes back.
            if (cpr.CurCl >= cpr.RM) return cx;
            if (cpr.CurCl < cpr.LM) return '\0';

            List<char> ls = edpg.GetLineList(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);

            ls.Insert(cpr.CurCl - cpr.LM, cx);
            edpg.SetLineList(cpr.CurLn, ls, cpr.LM, cpr.RM - cpr.LM);

            if (cpr.CurCl < cpr.RM) cpr.CurCl++;

            // The list now has one more cell than the RM-LM span written back, so its last element
            // is the character pushed past RM. For example, "ABCDE" with X inserted at relative
            // index 1 gives "AXBCDE", and 'E' is returned.
            return ls.LastOrDefault();  // 切れた１文字を返す
        }


        /// <summary>
        /// 挿入モードでInsert
        /// 行からあふれた文字列を返す
        /// </summary>
        /// <param name="edpg"></param>
        /// <param name="cpr"></param>
        /// <param name="cx"></param>
        protected List<char> InsertListInLine(CPage edpg, CCalvifenPram cpr, List<char> ils)
        {
            List<char> ols = new List<char>();

            // リミット外
            if (cpr.CurCl >= cpr.RM) return ols;
            if (cpr.CurCl < cpr.LM) return ols;
            // A cursor out of range or an empty ils returns an empty list and leaves the line
            // unchanged.
            if (ils.Count()==0) return ols;


            int rmcount = cpr.RM - cpr.LM;

            // 行文字列を入れたリストを取る
            List<char> ls = edpg.GetLineList(cpr.CurLn, cpr.LM, rmcount);

            // ここに全部文字を入れて
            ls.InsertRange(cpr.CurCl - cpr.LM, ils);

            // Beyond the end of the list, FirstOrDefault yields '\0', not a space. When the last
            // column or the first overflow cell is a space, everything from rmcount on becomes the
            // overflow. For example, with rmcount 5, inserting "XY" into "AB CD" at 1 gives "AXYB
            // CD"; cell 4 is a space, so "CD" overflows.
            if (ls.Skip(rmcount - 1).FirstOrDefault() == ' ' || ls.Skip(rmcount).FirstOrDefault() == ' ')   // 行末、次の行末が空白
            {
                ols.AddRange(ls.Skip(rmcount));
            }
            else
            {
                // Otherwise the break is the last space at or before the last column. The cells
                // after it move to the overflow and are blanked up to rmcount-1.
                int c = ls.LastIndexOf(' ', rmcount - 1);  // 最後の空白から折り返し
                // A space found only at cell 0, or none at all, gives no overflow, and the longer
                // list is written back as it is.
                if (c > 0)
                {
                    ols.AddRange(ls.Skip(c + 1));

                    while (++c < rmcount) ls[c] = ' ';
                }
                else
                {
                    // 空白がないので何もなし
                }
            }

            edpg.SetLineList(cpr.CurLn, ls, cpr.LM, rmcount);

            // 折り返しリストが空白のみであったら削除する
            if (ols.All(d => d == ' '))
            {
                ols.Clear();
                return ols;
            }

            while (ols.First() == ' ') ols.RemoveAt(0);
            while (ols.Last() == ' ') ols.RemoveAt(ols.Count() - 1);

        // The overflow is returned with its leading and trailing spaces trimmed.
        return ols;
        }



        /// <summary>
        /// 最後の単語を削って返します
        /// 単語ないならリスト０を返す
        /// </summary>
        /// <param name="edpg"></param>
        /// <param name="cpr"></param>
        /// <returns></returns>
        protected List<char> LastBrlWordInLine(CPage edpg, CCalvifenPram cpr)
        {
            List<char> ols = new List<char>();

            List<char> ls = edpg.GetLineList(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);

            // A null, all-blank or space-free span gives an empty list and no change. A span
            // ending in a space also gives an empty list, because nothing follows its last space.
            if (ls == null) return ols;
            if (ls.All(c => c == ' ')) return ols;   // 全部空白ならもどる

            // 空白がなかったら
            if (!ls.Contains(' ')) return ols;

            // Everything after the last space is the last word. It is copied out, then blanked in
            // place: "AB CD" returns "CD" and the line becomes "AB" followed by three spaces.
            int c = ls.LastIndexOf(' ');

            ols.AddRange(ls.Skip(c + 1));

            while (++c < ls.Count()) ls[c] = ' ';

            edpg.SetLineList(cpr.CurLn, ls, cpr.LM, cpr.RM - cpr.LM);

            return ols;
        }


        /// <summary>
        /// 現在位置を保存する位置情報  ひとつの機能文字を画面反映したらクリアする
        /// </summary>
        /// <param name="cpr"></param>
        protected void PushCLP(CCalvifenPram cpr)
        {
            // 新しく複製したクラスを押し込むこと
            PramP.Push(cpr.Clone());
        }

        /// <summary>
        /// 記録した位置をカレントに戻す
        /// </summary>
        /// <param name="cbk"></param>
        /// <param name="edpg"></param>
        /// <param name="cpr"></param>
        /// <returns></returns>
        protected CPage PopCLP(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            // Popping an empty stack leaves the page and the cursor as they are.
            if (PramP.Count() < 1) return edpg;

            CCalvifenPram cpr1 = PramP.Pop();
            if (cpr1.CurPg != cpr.CurPg)
            {
                // The edited page is passed to CopyPage under the current page number before CurPg
                // changes. The saved page is then cloned and becomes the page being edited.
                cbk.CopyPage(cpr.CurPg, edpg);

                edpg = cbk.ClonePage(cpr.CurPg = cpr1.CurPg);
            }

            // The line and column are restored whether or not the page changed.
            cpr.CurLn = cpr1.CurLn;
            cpr.CurCl = cpr1.CurCl;

            return edpg;
        }


        /// <summary>
        /// 自動的なページ行入力をする
        /// </summary>
        /// <param name="cpg"></param>
        /// <param name="cpr"></param>
        /// <returns></returns>
        protected CPage AutoInsertPageLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            // Runs SetPageLineOfItemFromTopOrBottom through CToolsOfExam on the current page and
            // returns the page that call gives back.
            return new CToolsOfExam().ActionInExam(CCalvifenEditAction.SetPageLineOfItemFromTopOrBottom, cbk, edpg, cpr, true);
        }


        /// <summary>
        /// 自動的な記番号転記
        /// </summary>
        /// <param name="cpg"></param>
        /// <param name="cpr"></param>
        /// <returns></returns>
        protected CPage AutoInsertContentFromUnderline(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            // The same, for SetContentFromUnderline.
            return new CToolsOfExam().ActionInExam(CCalvifenEditAction.SetContentFromUnderline, cbk, edpg, cpr, true);
        }


        /// <summary>
        /// 右端からページと続き行を入力した？
        /// </summary>
        /// <param name="ls"></param>
        /// <param name="cpr"></param>
        /// <returns></returns>
        protected bool CheckAutoInsertPageLine(List<char> ls, CCalvifenPram cpr)
        {
            if (cpr.KindOfEditBook < CKindOfEditBook.Exam) return false;   // 試験問題以外では処理しない

            if (!ls.Contains(';')) return false;
            if (!ls.Contains('P')) return false;
           
            // 最終文字位置から最後の位置まで空白であること
            if (ls.Skip(cpr.CurCl - cpr.LM).TakeWhile(d => d == ' ').Count() != cpr.RM - cpr.CurCl) return false;

            // 最後からページと続き行が確認されること

            string sTemp = new string(ls.Take(cpr.CurCl - cpr.LM).ToArray());

            int i = sTemp.LastIndexOf(" ;P");
            // The last " ;P" must exist and have at least two characters after the 'P'. For
            // example, "X ;P12" has i 1 and length 6, so it passes.
            if (i < 0 || i >= sTemp.Length - 4) return false;   // 空白;P

            // No space may follow the " ;P" start. When none is found, FirstOrDefault gives '\0',
            // which compares equal to 0.
            if (sTemp.Skip(i + 1).SkipWhile(d => d != ' ').FirstOrDefault() != 0) return false;
            char c = sTemp.LastOrDefault();
            // The text must not end with a letter from A to J.
            if (c >= 'A' && c <= 'J') return false;
            

            return true;
        }


        /// <summary>
        /// 右端から記番号転記と認識したか
        /// </summary>
        /// <param name="ls"></param>
        /// <param name="cpr"></param>
        /// <returns></returns>
        protected bool CheckAutoContentFromUnderline(List<char> ls, CCalvifenPram cpr)
        {
            if (cpr.KindOfEditBook < CKindOfEditBook.Exam) return false;   // 試験問題以外では処理しない
            
            // A blank span never matches.
            if (ls.All(d => d == ' ')) return false;

            string sTemp = new string(ls.ToArray()).TrimEnd(' ');

            // The cursor must sit just after the last non-space character of the span.
            if (sTemp.Length != cpr.CurCl - cpr.LM) return false;

            if (!sTemp.Contains("\"!3]0\"X ") && !sTemp.Contains("*]0\"X ")) return false;
            // The text must contain one of the two fixed sequences and must end in " -" or " 8".
            if (sTemp.LastIndexOf(" -") != sTemp.Length - 2 && sTemp.LastIndexOf(" 8") != sTemp.Length - 2) return false;

            return true;
        }
    }
}
