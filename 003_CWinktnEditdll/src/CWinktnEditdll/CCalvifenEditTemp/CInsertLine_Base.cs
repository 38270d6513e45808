/*
 * Inserts one line into a page's text between the LM and RM margins, with subclasses chosen by
 * CCalvifenEditAction that set how far the insertion may spread. The base rebuilds the page's line
 * list with the new line at CurLn and drops the final entry, so the line count stays the same. The
 * page and note variants first check that the line to be dropped or removed is blank. The book
 * variants push a displaced note line onto the next page, adding or inserting pages and recursing.
 * A successful insert reports CurPg * 100 + index of the last non-blank line in IResult, and the
 * book variants keep the largest value.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using RalveTor;

namespace CWinktnEditdll
{
    abstract class CInsertLine_Base
    {
        protected CCheckStopping Stops = new CCheckStopping();

        internal abstract bool IsMyName(CCalvifenEditAction act);
        /// <summary>
        /// Preconditions: CurPg in 1..MaxPage and CurLn not above AutoPage, otherwise false with
        /// IResult left 0. An es given by the caller is inserted as is; when null, a blank line of
        /// width RM - LM is built taking Step from the page's first line.
        /// </summary>
        internal virtual bool InsertLine(CBook cfml, CCalvifenPram cprm, CExtendedLine es = null)
        {
            cprm.IResult = 0;
            if (cprm.CurPg < 1 || cprm.CurPg > cfml.MaxPage()) return false;
            if (cprm.CurLn < cprm.AutoPage) return false;


            // an becomes the index of the last non-blank line: 20 lines with 5 trailing blanks
            // give 20 - 5 - 1 = 14, and an all-blank page gives -1. If that index is before CurLn
            // and no es is given, a blank insert would change nothing, so it returns true with
            // IResult 0.
            CPage pg = cfml.NthPage(cprm.CurPg);

            // 行文字列を CExtendedLine のリストに変換する
            List<CExtendedLine> sl = pg.LineListInPage(cprm.LM, cprm.RM - cprm.LM);

            // sl で末尾の空行の数を数えておく。
            int an = sl.Count() - sl.Select((ss) => ss)
                .Reverse()
                .TakeWhile((ess) => string.IsNullOrWhiteSpace(ess.Line))
                .Count() - 1;

            // うしろに spなし 除去可能の空行がない。
            if (an < cprm.CurLn && es == null) return true;

            // Make new sl
            List<CExtendedLine> ll = new List<CExtendedLine>();

            ll.AddRange(sl.Take(cprm.CurLn)); // 前半
            if (es == null)
            {
                es = new CExtendedLine(cprm.RM - cprm.LM);
                es.Step = sl.First().Step;
            }
            ll.Add(es); // 真ん中 CurLn 行の挿入です
            ll.AddRange(sl.Skip(cprm.CurLn)); // 後半
            // Removing the last entry keeps the original line count; the base does not look at
            // that entry, which is why CInsertLineInPage checks it is blank first.
            ll.RemoveAt(ll.Count() - 1);

            // そのページに文字列をセット
            pg.SetLinesFromList(ll, cprm.LM, cprm.RM - cprm.LM);

            an = ll.Count() - ll.Select((ss) => ss)
                .Reverse()
                .TakeWhile((ess) => string.IsNullOrWhiteSpace(ess.Line))
                .Count() - 1;

            // Example: page 3 whose last non-blank line is now index 12 gives IResult 312.
            cprm.IResult = cprm.CurPg * 100 + an;
            return true;
        }
    }

    class CInsertLineInPage : CInsertLine_Base
    {
        #region 一枚挿入
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.InsertLineInPage) return false;
            return true;
        }
        /// <summary>
        /// Returns false when the page's last line holds text, because the base insert would
        /// discard it.
        /// </summary>
        internal override bool InsertLine(CBook cfml, CCalvifenPram cprm, CExtendedLine es = null)
        {
            cprm.IResult = 0;
            if (cprm.CurPg < 1 || cprm.CurPg > cfml.MaxPage()) return false;
            if (cprm.CurLn < cprm.AutoPage) return false;

            // 一番うしろの行が spなし 除去に引っかかったら戻る
            if (!string.IsNullOrWhiteSpace(
                cfml.GetLineString(cprm.CurPg, cfml.NthPage(cprm.CurPg).MaxLine() - 1, cprm.LM, cprm.RM - cprm.LM)))
                return false;

            return base.InsertLine(cfml, cprm, es);
        }
        #endregion
    }

    class CInsertLineToNoteInPage : CInsertLine_Base
    {
        #region InsertLineToNoteInPage
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.InsertLineToNoteInPage) return false;
            return true;
        }
        internal override bool InsertLine(CBook cfml, CCalvifenPram cprm, CExtendedLine es = null)
        {
            cprm.IResult = 0;
            if (cprm.CurPg < 1 || cprm.CurPg > cfml.MaxPage()) return false;
            if (cprm.CurLn < cprm.AutoPage) return false;

            CPage pg = cfml.NthPage(cprm.CurPg);

            // 一番うしろの行が spなし 除去に引っかからなかったら．．．
            if (string.IsNullOrWhiteSpace(
                pg.GetLineString(pg.MaxLine() - 1, cprm.LM, cprm.RM - cprm.LM)))
                return new CInsertLineInPage().InsertLine(cfml, cprm, es);

            // ノートで，上手くいかなかったら戻る
            if (!pg.ExistNoteLine()) return false;

            // ノートの行数
            int nt = pg.BottomLine(0);

            // CurLn must lie inside the note region.
            if (cprm.CurLn >= nt) return false;

            // 一番うしろの行が空でない
            List<CExtendedLine> sl = pg.LineListInPage(cprm.LM, cprm.RM - cprm.LM);
            // The region's last line must be blank because it is the one removed below. an is then
            // the index of the last non-blank note line: nt 10 with 3 trailing blanks gives 10 - 3
            // - 1 = 6.
            if (!string.IsNullOrWhiteSpace(sl.Skip(nt - 1).FirstOrDefault().Line))
                return false;

            // sl で末尾の空行の数を数えておく。
            int an = nt - sl.Take(nt).Reverse()
                .TakeWhile((ess) => string.IsNullOrWhiteSpace(ess.Line))
                .Count() - 1;

            // うしろに spなし 除去可能の空行がない。
            if (an < cprm.CurLn && es == null) return true;

            // 本文1行の取得
            sl.RemoveAt(nt - 1);

            // Make new sl
            List<CExtendedLine> ll = new List<CExtendedLine>();

            // Because line nt - 1 was removed and one line is inserted before it, the region keeps
            // nt lines and lines after it stay where they were.
            ll.AddRange(sl.Take(cprm.CurLn)); // 前半
            if (es == null)
            {
                es = new CExtendedLine(cprm.RM - cprm.LM);
                es.Step = sl.First().Step;
            }
            ll.Add(es); // 真ん中 CurLn 行の挿入です
            ll.AddRange(sl.Skip(cprm.CurLn)); // 後半

            // そのページに文字列をセット
            pg.SetLinesFromList(ll, cprm.LM, cprm.RM - cprm.LM);

            // an is recounted over the first nt lines only.
            an = nt - ll.Take(nt).Reverse()
                .TakeWhile((ess) => string.IsNullOrWhiteSpace(ess.Line))
                .Count() - 1;

            cprm.IResult = cprm.CurPg * 100 + an;
            return true;
        }
        #endregion
    }

    class CInsertLineToNoteWithoutLastLineInPage : CInsertLine_Base
    {
        #region InsertLineToNoteInPage
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.InsertLineToNoteInPageWithoutLastLine) return false;
            return true;
        }
        /// <summary>
        /// On the note region's last line, the book variant is used so the displaced line can move
        /// to the next page; elsewhere the note-in-page insert runs.
        /// </summary>
        internal override bool InsertLine(CBook cfml, CCalvifenPram cprm, CExtendedLine es = null)
        {
            cprm.IResult = 0;
            if (cprm.CurPg < 1 || cprm.CurPg > cfml.MaxPage()) return false;
            if (cprm.CurLn < cprm.AutoPage) return false;

            // ノートの最終行か？
            if (cprm.CurLn == cfml.NthPage(cprm.CurPg).BottomLine(0) - 1)
                return new CInsertLineToNoteInBook().InsertLine(cfml, cprm, es);
            else
                return new CInsertLineToNoteInPage().InsertLine(cfml, cprm, es);
        }
        #endregion
    }

    class CInsertLineToNoteInBook : CInsertLine_Base
    {
        #region InsertLineToNoteInBook
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.InsertLineToNoteInBook) return false;
            return true;
        }
        /// <summary>
        /// Falls back to cheaper variants when the page's last line, or the last line of the block
        /// holding CurLn (BottomLine(CurLn) - 1), is blank. Otherwise that last note line is saved
        /// as ltag, deleted here, and the new line is inserted at CurLn. ltag then goes in at
        /// AutoPage of the next page by a recursive call, so the overflow cascades page by page
        /// until a page can absorb it.
        /// </summary>
        internal override bool InsertLine(CBook cfml, CCalvifenPram cprm, CExtendedLine es = null)
        {
            cprm.IResult = 0;
            if (cprm.CurPg < 1 || cprm.CurPg > cfml.MaxPage()) return false;
            if (cprm.CurLn < cprm.AutoPage) return false;

            // 一番うしろの行が spなし 除去に引っかかったら．．．
            if (string.IsNullOrWhiteSpace(
                cfml.GetLineString(cprm.CurPg, cfml.NthPage(cprm.CurPg).MaxLine() - 1, cprm.LM, cprm.RM - cprm.LM)))
                return new CInsertLineInPage().InsertLine(cfml, cprm, es);

            // ノートの最終行を得る
            int nt = cfml.NthPage(cprm.CurPg).BottomLine(cprm.CurLn) - 1;
            CExtendedLine ltag = cfml.GetExtendedLine(cprm.CurPg, nt, cprm.LM, cprm.RM - cprm.LM);

            // ノートの最終行が spなし 除去に引っかかった．．．
            if (string.IsNullOrWhiteSpace(ltag.Line))
                return new CInsertLineToNoteInPage().InsertLine(cfml, cprm, es);

            // The clone aims the delete at nt while cprm keeps CurLn for the insert and receives
            // its IResult; ltag was read before either edit.
            CCalvifenPram cprmx = cprm.Clone();
            cprmx.CurLn = nt;

            new CDeleteLineInPage().DeleteLine(cfml, cprmx, null);
            new CInsertLineInPage().InsertLine(cfml, cprm, es);

            if(cprm.CurPg == cfml.MaxPage())
            {
                cfml.AddPage();
            }

            cprmx = cprm.Clone();
            cprmx.CurPg = cprm.CurPg + 1;
            cprmx.CurLn = cprm.AutoPage;
            if (!Stops.CheckPageLine(cfml.GetLineString(cprm.CurPg, 0), cfml.GetLineString(cprm.CurPg + 1, 0)))
            {
                new CInsertPageFromPreviousPageInfo().InsertPage(cfml, cprmx);
            }
            else if (Stops.StopAction(cfml.GetLineString(cprm.CurPg + 1, 1, cprm.LM, cprm.RM - cprm.LM), cprm.KindOfEditBook))
            {
                new CInsertPageFromPreviousPageInfo().InsertPage(cfml, cprmx);
            }

            new CInsertLineToNoteInBook().InsertLine(cfml, cprmx, ltag);
            // IResult keeps the larger of this page's result and the recursive call's result.
            if (cprm.IResult < cprmx.IResult) cprm.IResult = cprmx.IResult;

            return true;
        }
        #endregion
    }

    class CInsertLineFromCursorToNoteInBook : CInsertLine_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.InsertLinesFromCursorToNextPage) return false;
            return true;
        }

        /// <summary>
        /// Moves every line from CurLn through the last non-blank line of the block (end) to the
        /// top of the next page's note at AutoPage.
        /// </summary>
        internal override bool InsertLine(CBook cfml, CCalvifenPram cprm, CExtendedLine es = null)
        {
            cprm.IResult = 0;
            if (cprm.CurPg < 1 || cprm.CurPg > cfml.MaxPage()) return false;
            if (cprm.CurLn < cprm.AutoPage) return false;

            // カーソル行以降をスキャンして一番最後の行を得る
            int end = cfml.NthPage(cprm.CurPg).BottomLine(cprm.CurLn) - 1;

            // 一つ一つ後ろから文字列を得る
            // spなし 以外の文字が出たループを抜ける
            for (; end >= cprm.CurLn; end--)
            {
                if (!string.IsNullOrWhiteSpace(
                    cfml.GetLineString(cprm.CurPg, end, cprm.LM, cprm.RM - cprm.LM)))
                    break;
            }

            // 移行する文章がなかったら終了する
            if (end < cprm.CurLn) return true;

            CCalvifenPram cprm1;
            // 本ページがメモリの最終ページならば、新しいページを作成する
            // そうでなければ、続くページの右欄を調べ、変わるならば同段ページを作成する
            if (cprm.CurPg == cfml.MaxPage())
            {
                cfml.AddPage();
            }
            else if (!Stops.CheckPageLine(cfml.GetLineString(cprm.CurPg, 0), cfml.GetLineString(cprm.CurPg + 1, 0)))
            {
                cprm1 = cprm.Clone();
                cprm1.CurPg = cprm.CurPg + 1;
                new CInsertPageFromPreviousPageInfo().InsertPage(cfml, cprm1);
            }

            // This check runs after any AddPage or page insert above, so it tests whatever page
            // now sits at CurPg + 1.
            if (Stops.StopAction(cfml.GetLineString(cprm.CurPg + 1, 1, cprm.LM, cprm.RM - cprm.LM), cprm.KindOfEditBook))
            {
                cprm1 = cprm.Clone();
                cprm1.CurPg = cprm.CurPg + 1;
                new CInsertPageFromPreviousPageInfo().InsertPage(cfml, cprm1);
            }

            for (; end >= cprm.CurLn; end--)
            {
                CExtendedLine tag = cfml.GetExtendedLine(cprm.CurPg, end, cprm.LM, cprm.RM - cprm.LM);
                CCalvifenPram cprm2 = cprm.Clone();
                cprm2.CurPg = cprm.CurPg + 1;
                cprm2.CurLn = cprm.AutoPage;
                new CInsertLineToNoteInBook().InsertLine(cfml, cprm2, tag);
                // IResult holds the largest result among the moved lines, starting from 0.
                if (cprm.IResult < cprm2.IResult) cprm.IResult = cprm2.IResult;
                cfml.NthPage(cprm.CurPg).ClearLine(end, cprm.LM, cprm.RM - cprm.LM);
            }
            return true;
        }

    }
}
