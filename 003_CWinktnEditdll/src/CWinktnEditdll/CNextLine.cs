/*
 * Picks a line-movement strategy for the kind of book being edited, and supplies shared helpers
 * for moving between lines and pages. GetNLine returns the first strategy in Factory whose
 * IsMyName accepts the kind. The cursor lives in a CCalvifenPram (CurPg, CurLn, CurCl, margins LM
 * and RM), and the page being edited is a CPage copy. Before a neighbouring page is cloned, that
 * copy is handed back with cbk.CopyPage. The string helpers clone the parameter object before
 * moving, so peeking at other lines leaves the caller's cursor alone, while NextLineForDelHenshu
 * moves the caller's cursor itself.
 */
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
    // CWinktnEditdll.CNextLine
    /// <summary>
    /// 次の行に移動するクラス
    /// </summary>
    internal class CNextLine
    {
        /// <summary>最新のダウンキャスト関数をロードする</summary>
        private CNextLine_Base[] Factory = new CNextLine_Base[]
        {
            new CNextLineInPlain(),             //一般での移動
            new CNextLineInExam(),              //試験での移動
            new CNextLineInEiken(),             //  英検での移動
        };
        /// <summary>
        /// 最新のダウンキャスト関数
        /// </summary>
        /// <param name="knd">文書種類</param>
        /// <returns></returns>
        internal CNextLine_Base GetNLine(CKindOfEditBook knd)
        {
            // Factory builds each strategy once per CNextLine, so a strategy's Left_Position
            // carries over between calls made through the same CNextLine. Because FirstOrDefault
            // takes the earliest match, order in Factory decides ties. A kind that no entry claims
            // falls back to the first entry, the plain strategy.
            return Factory.FirstOrDefault(c => c.IsMyName(knd)) ?? Factory.First();
        }
    }
    /// <summary>
    /// 次の行に移動するクラスのデフォルト処理
    /// </summary>
    internal abstract class CNextLine_Base
    {
        /// <summary>LM位置</summary>
        protected int Left_Position = 0;

        /// <summary>基本文章停止クラス</summary>
        protected CCheckStopping Stops = new CCheckStopping();

        /// <summary>
        /// 最新のダウンキャスト関数
        /// </summary>
        /// <param name="kn">文書種類</param>
        /// <returns>true:対象クラス</returns>
        internal abstract bool IsMyName(CKindOfEditBook kn);
        /// <summary>
        /// 次行に移動するかの判定
        /// </summary>
        /// <param name="cbk">対象CBookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <returns>true:移動</returns>
        internal abstract bool CheckMoveToNextLine(CBook cbk, CPage edpg, CCalvifenPram cpr);
        /// <summary>
        /// 次の行に移動する
        /// </summary>
        /// <param name="cbk">対象CBookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <returns>移動した位置CPageクラス</returns>
        internal abstract CPage NextLine(CBook cbk, CPage edpg, CCalvifenPram cpr);
        /// <summary>
        /// 上記でスクロールのみを処理する
        /// 入力系以外点字編集支援で、数行移動する
        /// </summary>
        /// <param name="cbk">Cbookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <returns></returns>
        internal abstract CPage SimpleNextLine(CBook cbk, CPage edpg, CCalvifenPram cpr);
        /// <summary>
        /// 移動後、後続行が実在するか
        /// </summary>
        /// <param name="cbk">Cbookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <returns>対象行のCPageクラス</returns>
        internal abstract CPage ExistNextLine(CBook cbk, CPage edpg, CCalvifenPram cpr);
        /// <summary>
        /// LM_Positionを実値に変換する
        /// </summary>
        /// <param name="cbk">Cbookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <param name="n">-1=下1,0=下,1=上,2=上1,0=発見位置値 それ以外=その他</param>
        /// <returns></returns>
        protected abstract int GetNextLineLeftPositionForNotEmptyLine(CBook cbk, CPage edpg, CCalvifenPram cpr, int n = 0);
        /// <summary>
        /// 次行にあるかの検討位置
        /// </summary>
        /// <param name="cbk">対象CBookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <returns></returns>
        internal abstract int LeftPosition(CBook cbk, CPage edpg, CCalvifenPram cpr);
        /// <summary>
        /// 上行に移動するかの判定
        /// </summary>
        /// <param name="cbk">対象CBookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <returns>true:移動</returns>
        internal abstract bool CheckMoveToPreviousLine(CBook cbk, CPage edpg, CCalvifenPram cpr);
        /// <summary>
        /// 1行上に移動する
        /// </summary>
        /// <param name="cbk">対象CBookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <returns>移動した位置CPageクラス</returns>
        internal abstract CPage PreviousLine(CBook cbk, CPage edpg, CCalvifenPram cpr);
        /// <summary>
        /// 次の行から単語が上げられるか
        /// </summary>
        /// <param name="cbk">非時キしてLCされたCBookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">対象CCalvifenPramクラス</param>
        /// <returns>true：UP_UP</returns>
        internal abstract bool CheckUpWordFromNextLine(CBook cbk, CPage edpg, CCalvifenPram cpr);
        /// <summary>
        /// 現在の行が移動できるなら移動した行、移動できないなら現在行を文字列で返す
        /// </summary>
        /// <param name="cbk">対象CBookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <returns>字列</returns>
        internal string ForwardLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            // ExistNextLine moves only the clone wK, but it may still call cbk.CopyPage for the
            // current page when it crosses to the next page.
            CCalvifenPram wK = cpr.Clone();
            CPage wE = ExistNextLine(cbk, edpg, wK);
            // ExistNextLine returns null when no following line can be reached, and CurrentLine
            // passes that null on. A null result therefore means there is no next line, while an
            // empty string means an empty line.
            return CurrentLine(wE, wK);
        }
        /// <summary>
        /// 現在の行が移動できるなら移動した行、移動できないなら現在行を文字列で返す
        /// </summary>
        /// <param name="cbk">対象CBookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <returns>字列</returns>
        protected string TwoForwardLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            // If the line directly below is missing or empty, the second line down is not read.
            if (string.IsNullOrEmpty(ForwardLine(cbk, edpg, cpr)))
                return null;

            CCalvifenPram wK = cpr.Clone();
            // Unlike ForwardLine, this goes through NextLine twice on the same clone, and the
            // subclass versions of NextLine can run CEditInBook actions on cbk.
            return CurrentLine(NextLine(cbk, NextLine(cbk, edpg, wK), wK), wK);
        }
        /// <summary>
        /// 現在の行を見るだけ
        /// </summary>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <returns>li字列</returns>
        protected string CurrentLine(CPage edpg, CCalvifenPram cpr)
        {
            // The navigation methods return null when they cannot move, so null is passed on here
            // instead of being read.
            if (edpg is null)
                return null;
            // Only the text between the margins is read: it starts at column LM and is RM - LM
            // characters long. For example, LM 2 and RM 32 give 30 characters of line CurLn.
            return edpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
        }
        /// <summary>
        /// 現在の行が移動できるなら移動した行、移動できないなら現在行を文字列で返す
        /// </summary>
        /// <param name="cbk">対象CBookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <returns>字列</returns>
        protected string BackwardLine(CBook cbk, CPage edpg, CCalvifenPram cpr, int bl)
        {
            if (edpg == null)
            {
                return null;
            }
            // bl counts how many lines back to look. Values of 1 or less, including 0 and
            // negatives, are handled as a single step.
            if (bl <= 1)
            {
                return BackwardLine(cbk, edpg, cpr);
            }
            // Each extra step first checks that it can go back. For bl = 3, two moves happen in
            // this method, and the final call with bl = 1 moves once more and reads the third line
            // up.
            if (!CheckMoveToPreviousLine(cbk, edpg, cpr))
            {
                return null;
            }
            // The clone is passed down the recursion, so later steps continue from the moved
            // position while cpr stays put.
            CCalvifenPram wK = cpr.Clone();
            CPage wE = PreviousLine(cbk, edpg, wK);
            return (BackwardLine(cbk, wE, wK, (bl = bl - 1)));
        }
        /// <summary>
        /// 現在の行が移動できるなら移動した行、移動できないなら現在行を文字列で返す
        /// </summary>
        /// <param name="cbk">対象CBookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <returns>字列</returns>
        protected string BackwardLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            // The check uses the caller's cursor before anything moves. On the AutoPage line of
            // page 1, or above AutoPage, the result is null.
            if (!CheckMoveToPreviousLine(cbk, edpg, cpr))
                return null;

            CCalvifenPram wK = cpr.Clone();
            return CurrentLine(PreviousLine(cbk, edpg, wK), wK);
        }
        /// <summary>
        /// 現在の行が移動できるなら移動した行、移動できないなら現在行を文字列で返す
        /// </summary>
        /// <param name="cbk">対象CBookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <returns>字列</returns>
        protected string TwoBackwardLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            // BackwardLine acts as a guard here: if the line above is missing or empty, the line
            // two up is not read.
            if (string.IsNullOrEmpty(BackwardLine(cbk, edpg, cpr)))
                return null;

            CCalvifenPram wK = cpr.Clone();
            // The second PreviousLine is not preceded by a check. If it cannot move, PreviousLine
            // returns the page unchanged, and the line read is the one where the cursor stopped.
            return CurrentLine(PreviousLine(cbk, PreviousLine(cbk, edpg, wK), wK), wK);
        }
        /// <summary>
        /// 編集削除UPUワードラップ処理上げ時限定の次行のCPageクラスを返します。
        /// </summary>
        /// <param name="cbk">対象CBookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <returns>null：次行に移動できない、CPageクラス：次行のCPageクラス</returns>
        internal CPage NextLineForDelHenshu(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            // Lines above AutoPage go to the strategy's SimpleNextLine, which skips the stop and
            // page checks below.
            if (cpr.CurLn < cpr.AutoPage)
                return SimpleNextLine(cbk, edpg, cpr);

            // Index wML - 1 is treated as the last line of the page.
            int wML = edpg.MaxLine();
            //一行進めて、フッターを超えるかの判定
            if (edpg.ExistNoteLine())
            {
                int topL = edpg.BottomLine();
                if (cpr.CurLn == topL - 1 || cpr.CurLn == wML - 1)
                {
                    //次の行が無い場合、新ページの有無に
                    if (false == cpr.Scroll)
                        return null;
                    //最終ページなので、次ページはない
                    if (cpr.CurPg == cbk.MaxPage())
                        return null;
                    // If PageFF is true for the current page, the move stops here.
                    if (cbk.PageFF(cpr.CurPg))
                        return null;
                    // StopAction checks the next page's first body line (row AutoPage, between the
                    // margins) for the book kind, and a true result blocks the move.
                    if (Stops.StopAction(cbk.GetLineString(cpr.CurPg + 1, cpr.AutoPage, cpr.LM, cpr.RM - cpr.LM), cpr.KindOfEditBook))
                        return null;
                    // The edited copy goes back to cbk before edpg is replaced by a clone of the
                    // next page.
                    cbk.CopyPage(cpr.CurPg, edpg);
                    edpg = cbk.ClonePage(++cpr.CurPg);
                    // The cursor lands on the first body line of the new page, and CurCl is left
                    // as it was.
                    cpr.CurLn = cpr.AutoPage;
                    return edpg;
                }
                cpr.CurLn++;
                return edpg;
            }
            // Without note lines, only MaxLine bounds the page. For example, MaxLine 25 lets CurLn
            // step up to 24 on this page.
            if (cpr.CurLn < wML - 1)
            {
                cpr.CurLn++;
                return edpg;
            }
            //次の行が無い場合、新ページの有無に
            if (cpr.CurPg == cbk.MaxPage())
                return null;
            // Here the last-page test comes before the Scroll test. Both return null, so the order
            // does not change the result.
            if (false == cpr.Scroll)
                return null;
            if (cbk.PageFF(cpr.CurPg))
                return null;
            if (Stops.StopAction(cbk.GetLineString(cpr.CurPg + 1, cpr.AutoPage, cpr.LM, cpr.RM - cpr.LM), cpr.KindOfEditBook))
                return null;
            cbk.CopyPage(cpr.CurPg, edpg);
            edpg = cbk.ClonePage(++cpr.CurPg);
            cpr.CurLn = cpr.AutoPage;
            return edpg;
        }
        /// <summary>
        /// 編集削除UPUワードラップ処理上げ時限定の次行改行があるか調べます
        /// </summary>
        /// <param name="cbk">対象CBookクラス</param>
        /// <param name="edpg">対象CPageクラス</param>
        /// <param name="cpr">制御文字クラス</param>
        /// <returns>false：次行に移動できない、true：次行に移動できる</returns>
        internal bool CheckMoveToNextLineForDelHenshu(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            // This mirrors NextLineForDelHenshu without moving anything: each condition that makes
            // that method return null gives false here, and each in-page move gives true. Lines
            // above AutoPage give false, although NextLineForDelHenshu would move them with
            // SimpleNextLine.
            if (cpr.CurLn < cpr.AutoPage)
                return false;

            int wML = edpg.MaxLine();
            //一行進めて、フッターを超えるかの判定
            if (edpg.ExistNoteLine())
            {
                int topL = edpg.BottomLine();
                if (cpr.CurLn == topL - 1 || cpr.CurLn == wML - 1)
                {
                    //次の行が無い場合、新ページの有無に
                    if (false == cpr.Scroll)
                        return false;
                    //最終ページなので、次ページはない
                    if (cpr.CurPg == cbk.MaxPage())
                        return false;
                    if (cbk.PageFF(cpr.CurPg))
                        return false;
                    if (Stops.StopAction(cbk.GetLineString(cpr.CurPg + 1, cpr.AutoPage, cpr.LM, cpr.RM - cpr.LM), cpr.KindOfEditBook))
                        return false;
                    return true;
                }
                // Any other line on a page with note lines can step down within the page.
                return true;
            }
            if (cpr.CurLn < wML - 1)
                return true;
            //次の行が無い場合、新ページの有無に
            if (cpr.CurPg == cbk.MaxPage())
                return false;
            if (false == cpr.Scroll)
                return false;
            if (cbk.PageFF(cpr.CurPg))
                return false;
            if (Stops.StopAction(cbk.GetLineString(cpr.CurPg + 1, cpr.AutoPage, cpr.LM, cpr.RM - cpr.LM), cpr.KindOfEditBook))
                return false;
            return true;
        }
    }
}
