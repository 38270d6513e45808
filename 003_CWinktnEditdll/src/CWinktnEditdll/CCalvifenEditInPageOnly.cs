/*
 * Each class wraps one edit or check on a CPage at the cursor held in a CCalvifenPram: IsMyName
 * answers true for one CCalvifenEditAction value, and ActionInPage does the work and returns the
 * page it was given. Column edits read a slice of a line with GetLineList as a List<char>, insert
 * or remove cells, pad with spaces so the slice keeps its count, and write it back with
 * SetLineList. Multi-line actions are built from the single-line ones: IsSpaceCell tests one
 * column over a run of lines and reports through Result, and the delete and insert actions run
 * only after that test passes. The vertical variants pass the number of lines from the cursor to
 * MaxLine as cxn to their single-line counterparts. Result, IResult and CurCl on the passed
 * CCalvifenPram are outputs that callers and wrappers read back. ClearPage and the four
 * ClearPageFrom/To classes push cpg.Clone() onto Stack_Page before they change the page.
 */
using RalveTor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CWinktnEditdll
{
    /// <summary>
    /// 文字セルの挿入
    /// </summary>
    /// <remarks>
    /// 行の右端の文字セルは、空白であることを確認している。
    /// </remarks>
    internal class CEditInPageOnly_InsertCharInLine : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            // IsMyName answers true only for InsertCellInLine; each class in this file tests a
            // different named action value in the same way.
            if (act != CCalvifenEditAction.InsertCellInLine)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">拡張値(未使用)</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 0)
        {
            // Only a cursor column from LM up to RM-1 passes, so the insert index CurCl-LM always
            // lies inside a slice of RM-LM cells; CurLn is not checked here.
            if ((cpr.CurCl < cpr.LM) || (cpr.CurCl >= cpr.RM))
            {
                return cpg;
            }

            // 行の文字列を得る
            List<char> _clList = cpg.GetLineList(cpr.CurLn, cpr.LM, (cpr.RM - cpr.LM));

            // 行がNULLなら何もしない
            if (_clList.Count() < 1)
            {
                // GetLineList gave back no cells, so there is nothing to shift and the page is
                // returned unchanged.
                return cpg;
            }
            // 行がスペースなら何もしない
            if (_clList.All(c => c == ' '))
            {
                // Inserting a space into a slice made only of spaces would still leave only
                // spaces, so the write-back is skipped.
                return cpg;
            }
            // 右端の文字がスペースでなければ何もしない
            if ((cxn == 0) && (_clList.Last() != ' '))
            {
                // With cxn 0 the insert needs the slice's last cell (column RM-1) to be a space,
                // so the cell pushed past the right end carries no text; any other cxn skips this
                // test. Example: slice "ab c " with CurCl at LM+1 becomes "a b c " before it is
                // written back with width RM-LM.
                return cpg;
            }

            // 文字挿入
            _clList.Insert((cpr.CurCl - cpr.LM), ' ');

            // 行文字列を設定
            cpg.SetLineList(cpr.CurLn, _clList, cpr.LM, (cpr.RM - cpr.LM));

            // 処理した頁
            return cpg;
        }
    }

    /// <summary>
    /// 文字セルの削除（同じ行の右空白補充付き）
    /// </summary>
    internal class CEditInPageOnly_DeleteCharInLine : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeleteCellInLine)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 1)
        {
            // 右余白にカーソルがいたら何もしない
            if ((cpr.CurCl < cpr.LM) || (cpr.CurCl >= cpr.RM))
            {
                // The column check keeps the RemoveAt index CurCl-LM inside the slice, just as in
                // the insert above.
                return cpg;
            }

            // 最終頁行位置
            int _maxLn = cpg.MaxLine();

            // 頁の最後をチェック
            if ((cpr.CurLn < 0) || (cpr.CurLn >= _maxLn))
            {
                return cpg;
            }

            // 指定行数を確認
            if (cxn <= 0)
            {
                // A zero or negative count is treated as one line, so the default and the 0 passed
                // by DeletePrevCharInLine both delete in the cursor line only.
                cxn = 1;
            }
            // 指定行数が頁の最後をチェック
            if ((cpr.CurLn + cxn) >= _maxLn)
            {
                cxn = _maxLn - cpr.CurLn;
            }

            // 指定行数分削除する
            while (--cxn >= 0)
            {
                // 行の文字列を得る
                List<char> _clList = cpg.GetLineList((cpr.CurLn + cxn), cpr.LM, (cpr.RM - cpr.LM));
                // 行がNULLなら削除をしない
                if (_clList.Count() < 1)
                {
                    // Lines are processed from the last one, CurLn+cxn-1, upward to CurLn; an
                    // empty slice is skipped and the loop goes on with the line above.
                    continue;
                }
                // 行がスペースなら削除をしない
                if (_clList.All(c => c == ' '))
                {
                    // A line whose slice is all spaces is left as it is. For the rest, removing
                    // the cell at CurCl-LM and appending one space keeps the slice at its original
                    // count, so "abcd" with the cursor on 'b' becomes "acd ".
                    continue;
                }

                // 文字削除
                _clList.RemoveAt(cpr.CurCl - cpr.LM);
                // 右にスペース挿入
                _clList.Add(' ');
                // 行文字列を設定
                cpg.SetLineList((cpr.CurLn + cxn), _clList, cpr.LM, (cpr.RM - cpr.LM));
            }

            // 処理した頁
            return cpg;
        }
    }



    /// <summary>
    /// 文字セルの削除（カーソル行から頁最下行まで）
    /// </summary>
    internal class CEditInPageOnly_DeleteCharVarticallyInPage : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeleteCellVarticallyInPage)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">未使用</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 1)
        {
            // Passes the number of lines from CurLn to MaxLine as cxn, so the cursor column is
            // deleted in every line from the cursor to the bottom; the incoming cxn is not used.
            return new CEditInPageOnly_DeleteCharInLine().ActionInPage(cpg, cpr, (cpg.MaxLine() - cpr.CurLn));
        }
    }



    /// <summary>
    /// １行目の文字列を削除して、カーソル位置に指定文字挿入
    /// </summary>
    internal class CEditInPageOnly_DeleteTopCellAndInsertCellOnCursor : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeleteTopCell_InsertCellOnCursor)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 1)
        {
            // 右余白にカーソルがいたら何もしない
            if ((cpr.CurCl < cpr.LM) || (cpr.CurCl >= cpr.RM))
            {
                // Same column rule as DeleteCharInLine: CurCl must lie from LM up to RM-1.
                return cpg;
            }

            // 最終頁行位置
            int _maxLn = cpg.MaxLine();

            // 頁の最後をチェック
            if ((cpr.CurLn < 0) || (cpr.CurLn >= _maxLn))
            {
                // Lines from 0 to MaxLine()-1 are accepted; anything else returns the page
                // unchanged.
                return cpg;
            }

            // 指定行数を確認
            if (cxn <= 0)
            {
                // Same count normalisation as DeleteCharInLine; the resulting cxn drives the
                // check, the delete and the insert loop alike.
                cxn = 1;
            }
            // 指定行数が頁の最後をチェック
            if ((cpr.CurLn + cxn) >= _maxLn)
            {
                // After this clamp the range never runs past MaxLine()-1, so every later step
                // works on the same lines.
                cxn = _maxLn - cpr.CurLn;
            }

            // 頁の検査と削除用カーソルを作る
            CCalvifenPram _ckpr = cpr.Clone();
            // The check and the delete work on column LM of a copy, so the caller's CurCl stays
            // intact for the insert step below.
            _ckpr.CurCl = _ckpr.LM;

            // 頁の一行目がスペースか調べる
            CEditInPageOnly_IsSpaceCell _isSpaceCell = new CEditInPageOnly_IsSpaceCell();
            // IsSpaceCell tests only column LM in each of the cxn lines and writes the outcome
            // into _ckpr.Result; it also gives false when CurLn is below AutoPage.
            _isSpaceCell.ActionInPage(cpg, _ckpr, cxn);
            // 一行目が空白でなければ何もしない
            if (_ckpr.Result == false)
            {
                // A non-space at column LM in any line of the range stops the whole action before
                // any line is changed.
                return cpg;
            }


            // 頁の一行目を削除する
            cpg = new CEditInPageOnly_DeleteCharInLine().ActionInPage(cpg, _ckpr, cxn);

            // カーソル位置に指定行数で文字挿入する
            CEditInPageOnly_InsertCharInLine _ic = new CEditInPageOnly_InsertCharInLine();
            // A second copy keeps the caller's CurCl for the inserts; only its CurLn is stepped.
            CCalvifenPram _icpr = cpr.Clone();
            // Inserts walk from the last line of the range upward to the cursor line, one call per
            // line.
            while (--cxn >= 0)
            {
                _icpr.CurLn = cpr.CurLn + cxn;
                // Each call passes cxn 0, so InsertCharInLine still requires the line's last cell
                // to be a space and skips all-space lines. Trace with LM 0, RM 5, CurCl 2 and
                // slice " abcd": the delete gives "abcd ", then the insert at index 2 gives "ab cd
                // " before write-back, so the text left of the cursor moves one cell left and a
                // gap opens at the cursor.
                cpg = _ic.ActionInPage(cpg, _icpr, 0);
            }


            // 処理した頁
            return cpg;
        }
    }

    /// <summary>
    /// １行目の文字列を削除して、カーソル行から頁の最下行までにカーソル位置に文字挿入
    /// </summary>
    internal class CEditInPageOnly_DeleteTopCellAndInsertCellVarticallyOnCursor : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeleteTopCell_InsertCellVarticallyOnCursor)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">未使用</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 1)
        {
            // Passes the line count from the cursor to MaxLine, so every line from CurLn to the
            // bottom gets the delete-at-LM and insert-at-cursor treatment; the incoming cxn is not
            // used.
            return new CEditInPageOnly_DeleteTopCellAndInsertCellOnCursor().ActionInPage(cpg, cpr, (cpg.MaxLine() - cpr.CurLn));
        }
    }



    /// <summary>
    /// カーソルの前の文字列を削除して、右空白補充付き
    /// </summary>
    internal class CEditInPageOnly_DeletePreviousCellOnCursor : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeletePreviousCellOnCursor)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 1)
        {
            // Result starts false so that every early return below reports that nothing was
            // deleted; DeletePreviousCellVarticallyOnCursor reads it.
            cpr.Result = false;
            // 右余白にカーソルがいたら何もしない
            if ((cpr.CurCl <= cpr.LM) || (cpr.CurCl >= cpr.RM))
            {
                // CurCl must be strictly right of LM because the cell to delete is CurCl-1; CurCl
                // equal to LM returns here.
                return cpg;
            }

            // 最終頁行位置
            int _maxLn = cpg.MaxLine();

            // 頁の最後をチェック
            if ((cpr.CurLn < cpr.AutoPage) || (cpr.CurLn >= _maxLn))
            {
                // Lines above AutoPage are refused here, while DeleteCharInLine only refuses
                // negative lines.
                return cpg;
            }

            // 指定行数を確認
            if (cxn <= 0)
            {
                // Zero or negative counts become one line.
                cxn = 1;
            }
            // 指定行数が頁の最後をチェック
            if ((cpr.CurLn + cxn) >= _maxLn)
            {
                // Same clamp as DeleteCharInLine, so the range ends at MaxLine()-1.
                cxn = _maxLn - cpr.CurLn;
            }

            // Result becomes true once the range is valid; the space check below overwrites it.
            cpr.Result = true;

            // 行チェック用のカーソルを作る
            CCalvifenPram _ckpr = cpr.Clone();
            // The copy points at the cell left of the cursor; cpr.CurCl itself is not moved here.
            _ckpr.CurCl--;

            // カーソルの前の文字列がスペースなら削除しない
            CEditInPageOnly_IsSpaceCell _isSpaceCell = new CEditInPageOnly_IsSpaceCell();
            // That column is tested in every line of the range; one non-space cell in any line
            // blocks the delete for all of them.
            _isSpaceCell.ActionInPage(cpg, _ckpr, cxn);
            // The Result handed back is the outcome of the space check, so true means the delete
            // below was carried out.
            cpr.Result = _ckpr.Result;
            if (_ckpr.Result == false)
            {
                // No line is changed when the check fails.
                return cpg;
            }

            // カーソル前の文字列削除
            cpg = new CEditInPageOnly_DeleteCharInLine().ActionInPage(cpg, _ckpr, cxn);


            // 処理した頁
            return cpg;
        }
    }



    /// <summary>
    /// カーソル行から頁最下行の文字列を削除して、右空白補充付き
    /// </summary>
    internal class CEditInPageOnly_DeletePreviousCellVarticallyOnCursor : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeletePreviousCellVarticallyOnCursor)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 1)
        {
            // The inner call writes cpr.Result in place; its returned page is not kept, but
            // DeletePreviousCellOnCursor returns the same cpg it was given, so no edit is lost.
            new CEditInPageOnly_DeletePreviousCellOnCursor().ActionInPage(cpg, cpr, (cpg.MaxLine() - cpr.CurLn));
            // 削除できたらカーソルは左にずらす
            if (cpr.Result == true)
            {
                // The cursor moves one cell left only after a successful delete; on failure CurCl
                // stays where it was.
                cpr.CurCl--;
            }
            return cpg;
        }
    }



    /// <summary>
    /// カーソル行から行頭まで文字列を削除する、右空白補充付き
    /// </summary>
    internal class CEditInPageOnly_DeleteCellsToTopVarticallyOnCursor : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeleteCellsToTopVarticallyOnCursor)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 1)
        {
            // Result starts false so every early return reports failure.
            cpr.Result = false;
            // 右余白にカーソルがいたら何もしない
            if ((cpr.CurCl <= cpr.LM) || (cpr.CurCl >= cpr.RM))
            {
                // At least one column must lie between LM and the cursor, since the cells removed
                // are LM to CurCl-1.
                return cpg;
            }

            // 行位置確認
            int _maxLn = cpg.MaxLine();

            // カーソル行から最下行までの行数
            int _maxCl = _maxLn - cpr.CurLn;

            // 頁の最後をチェック
            if ((cpr.CurLn < cpr.AutoPage) || (cpr.CurLn >= _maxLn))
            {
                // _maxCl, computed above, holds the number of lines from CurLn to MaxLine, not a
                // column; both loops below pass it as cxn. Lines above AutoPage are refused.
                return cpg;
            }

            // Result is true once the cursor position is valid; the column checks below may clear
            // it.
            cpr.Result = true;

            // This copy serves as the moving column for the checks and later the deletes.
            CCalvifenPram _ckpr = cpr.Clone();

            // カーソルの左の列から左余白まで空白か調べる
            CEditInPageOnly_IsSpaceCell _isSpaceCell = new CEditInPageOnly_IsSpaceCell();
            // Walks columns from CurCl-1 down to LM, testing each across all lines from CurLn to
            // the bottom; for LM 2 and CurCl 5 it tests columns 4, 3 and 2.
            while (--_ckpr.CurCl >= _ckpr.LM)
            {
                _ckpr.Result = true;
                // IsSpaceCell rewrites Result on every call, so after the loop Result is the
                // outcome of the last column tested.
                _isSpaceCell.ActionInPage(cpg, _ckpr, _maxCl);
                // 行内の文字が空白ではない場合に終了する
                if (_ckpr.Result == false)
                {
                    // Leaving at the first non-space column keeps Result false for the test below.
                    break;
                }
            }

            // If the loop ran to the end, Result is true from the test on column LM.
            cpr.Result = _ckpr.Result;

            // 行内の文字が空白ではない場合はエラーで終了する
            if (_ckpr.Result == false)
            {
                // A single non-space cell anywhere in the block between LM and the cursor column,
                // from CurLn down, aborts with no change.
                return cpg;
            }

            // One delete instance is reused for every column.
            CEditInPageOnly_DeleteCharInLine _cDelCh = new CEditInPageOnly_DeleteCharInLine();
            // The check loop left _ckpr.CurCl at LM-1 or at the failing column, so it is reset to
            // the caller's cursor before deleting.
            _ckpr.CurCl = cpr.CurCl;
            // Deletes at CurCl-1, then CurCl-2, down to LM; going right to left means each removal
            // hits an original cell, so with CurCl 5 and LM 2 the cells 4, 3 and 2 go and three
            // spaces are appended per line. The returned page is ignored because DeleteCharInLine
            // returns the page it was given.
            while (--_ckpr.CurCl >= _ckpr.LM)
            {
                // 行内で削除する
                _cDelCh.ActionInPage(cpg, _ckpr, _maxCl);
            }


            // カーソル座標を左端に設定
            cpr.CurCl = cpr.LM;

            // After a completed delete the caller sees Result true and CurCl at LM.
            cpr.Result = true;

            // 処理した頁
            return cpg;
        }
    }



    /// <summary>
    /// カーソル行から行頭か頁の最初の行まで文字列を１セル分挿入する、右端の文字列がスペースでなければ挿入しない
    /// </summary>
    internal class CEditInPageOnly_InsertCellsToEndVarticallyOnCursor : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.InsertCellsToEndVarticallyOnCursor)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 1)
        {
            // Result starts false so the early returns report failure.
            cpr.Result = false;
            // 右余白にカーソルがいたら何もしない
            if ((cpr.CurCl < cpr.LM) || (cpr.CurCl >= cpr.RM))
            {
                // The cursor column must lie from LM up to RM-1.
                return cpg;
            }

            // 行位置確認
            int _maxLn = cpg.MaxLine();

            // 頁の最後をチェック
            if ((cpr.CurLn < cpr.AutoPage) || (cpr.CurLn >= _maxLn))
            {
                // Lines above AutoPage or at or past MaxLine are refused.
                return cpg;
            }

            // Result is set true once the cursor is valid; it is not updated by the loop below.
            cpr.Result = true;

            // 挿入する予定の列
            CCalvifenPram _ckpr = cpr.Clone();

            // _ckpr carries the caller's cursor; InsertCellVarticallyInPage writes its outcome
            // into _ckpr.Result, which the loop condition reads.
            _ckpr = cpr.Clone();
            CEditInPageOnly_InsertCellVarticallyInPage _insCh = new CEditInPageOnly_InsertCellVarticallyInPage();
            // At most RM-CurCl inserts, one per column from the cursor to RM-1; for RM 10 and
            // CurCl 7 that is 3.
            int _n = cpr.RM - cpr.CurCl;
            // The loop stops early once an insert call reports false, which happens when column
            // RM-1 holds a non-space in some line from the cursor down.
            while ((_ckpr.Result == true) && (_n-- > 0))
            {
                // Each call inserts one space at CurCl in every line from CurLn to the bottom; the
                // cursor itself is not moved.
                _insCh.ActionInPage(cpg, _ckpr);
            }

            // 処理した頁
            return cpg;
        }
    }



    /// <summary>
    /// カーソル列に文字列を挿入する
    /// </summary>
    internal class CEditInPageOnly_InsertCellVarticallyInPage : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.InsertCellVarticallyInpage)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 0)
        {
            // Result starts false so the early return reports failure.
            cpr.Result = false;
            // 右余白にカーソルがいたら何もしない
            if ((cpr.CurCl < cpr.LM) || (cpr.CurCl >= cpr.RM))
            {
                return cpg;
            }
            // Result is set true for a valid column, then replaced by the space check below.
            cpr.Result = true;

            CCalvifenPram _ckpr = cpr.Clone();
            // The check looks at the rightmost column, RM-1, the cell that an insert pushes out of
            // the slice.
            _ckpr.CurCl = _ckpr.RM - 1;

            // 最終頁行位置
            int _maxLn = cpg.MaxLine();

            // 呼び出しにより以降の処理があるが、この段階での行内空白判定
            CEditInPageOnly_IsSpaceCell _isSpaceCell = new CEditInPageOnly_IsSpaceCell();
            // Lines are counted from CurLn to MaxLine; IsSpaceCell also gives false when CurLn is
            // below AutoPage, so nothing is inserted then.
            _isSpaceCell.ActionInPage(cpg, _ckpr, (_maxLn - _ckpr.CurLn));

            // The caller gets the check outcome, so false means no line was changed.
            cpr.Result = _ckpr.Result;
            // 行内の右端の文字がスペースではない場合は終了
            if (_ckpr.Result == false)
            {
                return cpg;
            }

            // カーソル列に行文字列を挿入する
            _ckpr = cpr.Clone();
            // A fresh copy of the caller's cursor is stepped down the lines by the loop below.
            CEditInPageOnly_InsertCharInLine _insCh = new CEditInPageOnly_InsertCharInLine();
            // Inserts one space at CurCl in every line from CurLn to MaxLine()-1; with cxn 0
            // InsertCharInLine repeats the last-cell test per line and skips all-space lines.
            for (; _ckpr.CurLn < _maxLn; _ckpr.CurLn++)
            {
                // The returned page is ignored because InsertCharInLine returns the page it was
                // given.
                _insCh.ActionInPage(cpg, _ckpr, 0);
            }

            // 処理した頁
            return cpg;
        }
    }



    /// <summary>
    /// 行文字列のカーソル位置から右余白の行末まで削除する
    /// </summary>
    internal class CEditInPageOnly_ClearLineFromCursorToEnd : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ClearLineFromCursorToEnd)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 0)
        {
            // 右余白にカーソルがいたら何もしない
            if ((cpr.CurCl < cpr.LM) || (cpr.CurCl >= cpr.RM))
            {
                // The cursor column must lie from LM up to RM-1.
                return cpg;
            }

            // 指定行を取得
            List<char> _list = cpg.GetLineList(cpr.CurLn, cpr.CurCl, (cpr.RM - cpr.CurCl));
            // 行が空なら終了
            int _len = 0;
            // The slice starts at the cursor, not at LM, and covers CurCl to RM-1; _len keeps its
            // count so the replacement has the same width.
            if ((_len = _list.Count()) < 1)
            {
                return cpg;
            }
            // 行がスペースなら終了
            if (_list.All(c => c == ' '))
            {
                // A slice already made of spaces needs no write-back.
                return cpg;
            }
            // スペースに置き換える
            _list.Clear();
            // Example: CurCl 3, RM 8 and slice "ab  c" become five spaces; cells left of the
            // cursor are outside the slice and stay. CurLn is not range-checked here.
            _list.AddRange(Enumerable.Repeat(' ', _len));
            // 行文字列を設定
            cpg.SetLineList(cpr.CurLn, _list, cpr.CurCl, (cpr.RM - cpr.CurCl));

            // 処理した頁
            return cpg;
        }
    }



    /// <summary>
    /// カーソル位置より右行末までが空白かどうか
    /// </summary>
    internal class CEditInPageOnly_IsSpaceCell : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.IsSpaceCell)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 1)
        {
            // Result starts false so every early return reports "not a space".
            cpr.Result = false;
            // 右余白にカーソルがいたら何もしない
            if ((cpr.CurCl < cpr.LM) || (cpr.CurCl >= cpr.RM))
            {
                return cpg;
            }

            // 最終頁行位置
            int _maxLn = cpg.MaxLine();

            // 頁の最後をチェック
            if ((cpr.CurLn < cpr.AutoPage) || (cpr.CurLn >= _maxLn))
            {
                // Lines above AutoPage are refused, so callers passing such a line always get
                // false.
                return cpg;
            }

            // 指定行数を確認
            if (cxn <= 0)
            {
                // Zero or negative counts become one line.
                cxn = 1;
            }
            // 指定行数が頁の最後をチェック
            if ((cpr.CurLn + cxn) >= _maxLn)
            {
                // The count is clamped so the last line tested is MaxLine()-1.
                cxn = _maxLn - cpr.CurLn;
            }

            // Result is true before the scan; only a non-space cell clears it.
            cpr.Result = true;

            // 指定行数分空白かどうか確認する
            while (--cxn >= 0)
            {
                // 行内の空白確認
                if (cpg.GetLineString((cpr.CurLn + cxn)).Skip(cpr.CurCl).FirstOrDefault() != ' ')
                {
                    // Reads the whole line string and takes the cell at index CurCl, counted from
                    // the start of that string with no LM offset; only this one column is tested
                    // per line. A string shorter than CurCl+1 makes FirstOrDefault return the
                    // default char, which is not a space, so that line counts as non-space.
                    cpr.Result = false;
                    // Lines are scanned from the last one upward, and the first non-space ends the
                    // scan.
                    break;
                }
            }

            // 処理した頁
            return cpg;
        }
    }





    /// <summary>
    /// 行内（左右余白間）の指定行が空白かどうか
    /// </summary>
    internal class CEditInPageOnly_IsSpaceLine : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.IsSpaceLine)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">行範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 1)
        {
            // Result starts false so every early return reports "not blank".
            cpr.Result = false;
            // 右余白にカーソルがいたら何もしない
            if ((cpr.CurCl < cpr.LM) || (cpr.CurCl >= cpr.RM))
            {
                return cpg;
            }

            // 最終頁行位置
            int _maxLn = cpg.MaxLine();

            // 頁の最後をチェック
            if ((cpr.CurLn < 0) || (cpr.CurLn >= _maxLn))
            {
                // This check refuses only negative lines, not lines above AutoPage as IsSpaceCell
                // does.
                return cpg;
            }

            // 指定行数を確認
            if (cxn <= 0)
            {
                // Zero or negative counts become one line.
                cxn = 1;
            }
            // 指定行数が頁の最後をチェック
            if ((cpr.CurLn + cxn) >= _maxLn)
            {
                // Clamped so the range ends at MaxLine()-1; since CurLn is below MaxLine, the loop
                // always runs at least once.
                cxn = _maxLn - cpr.CurLn;
            }

            // 指定行数分空白かどうか確認する
            while (--cxn >= 0)
            {
                // 行内の空白確認
                if (cpg.GetLineString((cpr.CurLn + cxn), cpr.LM, (cpr.RM - cpr.LM)).All(c => c == ' '))
                {
                    // スペースの場合は、真
                    cpr.Result = true;
                }
                else
                {
                    // 空白以外が出たら、偽で終了
                    cpr.Result = false;
                    // Result ends true only if every line in the range is all spaces between LM
                    // and RM-1; lines are tested from the last one up and the first non-blank one
                    // ends the loop with false.
                    break;
                }
            }

            // 処理した頁
            return cpg;
        }
    }


    /// <summary>
    /// 頁を空白にする、Undoのために前の頁を控えておく
    /// </summary>
    internal class CEditInPageOnly_ClearPage : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ClearPage)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ページから自動序数行までクリアー
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理した頁</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 0)
        {
            // Undoのためにクリアー前のページを控えておく
            Stack_Page.Push(cpg.Clone());

            // 自動序数から最下行までクリア
            cpg.ClearPage(cpr.AutoPage, cpg.MaxLine() - cpr.AutoPage);

            // カーソル座標を初期値にする
            cpr.CurLn = cpr.AutoPage;
            // Lines AutoPage to MaxLine()-1 were cleared (AutoPage 2 and MaxLine 30 give 28
            // lines), and the cursor now sits at column LM of line AutoPage.
            cpr.CurCl = cpr.LM;
            // IResult is CurPg times 100 plus MaxLine()-1; CurPg 3 and MaxLine 30 give 329.
            cpr.IResult = cpr.CurPg * 100 + cpg.MaxLine() - 1;

            // 処理した頁
            return cpg;
        }
    }


    /// <summary>
    /// カーソルの行から頁の上から下まで、左右余白に関わらず指定行までクリアー
    /// </summary>
    internal class CEditInPageOnly_ClearPageFromCursorToBottom : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ClearPageFromCursorToBottom)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ページをカーソル行から頁の最下行まで初期値で入れる
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理した頁</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 0)
        {
            // Undoのためにクリアー前のページを控えておく
            Stack_Page.Push(cpg.Clone());
            // カーソルから行末まで初期値で入れる
            cpg.ClearPage(cpr.CurLn, cpg.BottomLine(cpr.CurLn) - cpr.CurLn);
            // カーソルを行頭に
            cpr.CurCl = cpr.LM;
            // The clear above runs from CurLn for BottomLine(CurLn)-CurLn lines with no cursor
            // check; CurLn stays, only CurCl moves to LM, and IResult is CurPg times 100 plus
            // BottomLine(CurLn)-1.
            cpr.IResult = cpr.CurPg * 100 + cpg.BottomLine(cpr.CurLn) - 1;
            // 処理した頁
            return cpg;
        }
    }

    /// <summary>
    /// カーソルの行から頁の上から下まで右余白まで引いたページで指定行までクリアー
    /// </summary>
    internal class CEditInPageOnly_ClearPageFromCursorToEnd : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ClearPageFromCursorToEnd)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ページをカーソル行から頁の最下行まで初期値で入れる
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理した頁</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 0)
        {
            // Undoのためにクリアー前のページを控えておく
            Stack_Page.Push(cpg.Clone());
            // カーソルから行末まで初期値で入れる
            cpg.ClearPage(cpr.CurLn, cpg.MaxLine() - cpr.CurLn);
            // カーソルを行頭に
            cpr.CurCl = cpr.LM;
            // The clear above covers lines CurLn to MaxLine()-1 with no cursor check; IResult is
            // built from BottomLine(CurLn), as in ClearPageFromCursorToBottom.
            cpr.IResult = cpr.CurPg * 100 + cpg.BottomLine(cpr.CurLn) - 1;
            // 処理した頁
            return cpg;
        }
    }


    /// <summary>
    /// カーソルから次行以下、左余白から行末までクリアー
    /// </summary>
    internal class CEditInPageOnly_ClearPageFromCursorRight : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ClearPageFromCursorRightToEnd)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ページで指定範囲クリアー
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 0)
        {
            // 右余白にカーソルがいたら何もしない
            if ((cpr.CurCl < cpr.LM) || (cpr.CurCl >= cpr.RM))
            {
                // The column check comes before the push, so a refused call leaves Stack_Page
                // unchanged.
                return cpg;
            }

            // Undoのためにクリアー前のページを控えておく
            Stack_Page.Push(cpg.Clone());
            // ページのクリアー
            cpg.ClearPage(cpr.CurLn, cpg.MaxLine() - cpr.CurLn, cpr.CurCl, (cpr.RM - cpr.CurCl));

            // 処理した頁
            cpr.IResult = cpr.CurPg * 100 + cpg.MaxLine() - 1;

            // Clears columns CurCl to RM-1 in lines CurLn to MaxLine()-1; the cursor does not
            // move, and IResult follows the same formula as ClearPage.
            return cpg;
        }
    }

    /// <summary>
    /// カーソルから左余白切りの入力位置から次行の頁最下行までをクリアー
    /// </summary>
    internal class CEditInPageOnly_ClearPageToCursorLeft : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ClearPageFromCursorLeftToEnd)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ページで指定範囲クリアー
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 0)
        {
            // 右余白にカーソルがいたら何もしない
            if ((cpr.CurCl <= cpr.LM) || (cpr.CurCl > cpr.RM))
            {
                // The accepted range differs from the other classes: CurCl from LM+1 up to and
                // including RM, so the cleared width CurCl-LM is at least one and at most RM-LM.
                return cpg;
            }

            // Undoのためにクリアー前のページを控えておく
            Stack_Page.Push(cpg.Clone());
            // ページのクリアー
            cpg.ClearPage(cpr.CurLn, cpg.MaxLine() - cpr.CurLn, cpr.LM, (cpr.CurCl - cpr.LM));

            // 処理した頁
            cpr.IResult = cpr.CurPg * 100 + cpg.MaxLine() - 1;

            // Clears columns LM to CurCl-1 in every line from CurLn down; LM 2 and CurCl 6 clear
            // columns 2 to 5. The cursor does not move.
            return cpg;
        }
    }



    /// <summary>
    /// カーソル位置の文字列を右移動し、１つ左は空白にする
    /// </summary>
    internal class CEditInPageOnly_ShiftOneCellOnCursor : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ShiftOneCellToRightOnCursor)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// セルを一つ後ろに移動
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 0)
        {
            // 右余白にカーソルがいたら何もしない
            if ((cpr.CurCl <= cpr.LM) || (cpr.CurCl >= cpr.RM))
            {
                // CurCl must be strictly right of LM, so the slice below holds at least two cells.
                return cpg;
            }

            // 行の文字列を得る、右端はカーソルの文字列が先頭になるように取り出す
            List<char> _clList = cpg.GetLineList(cpr.CurLn, cpr.LM, (cpr.CurCl - cpr.LM + 1));

            // 行がNULLなら何もしない
            int _len = 0;
            // The slice runs from LM for CurCl-LM+1 cells, so the cursor cell is its last entry.
            // Example: LM 0, CurCl 3, slice "abcd": removing the last entry and inserting a space
            // at the front gives " abc", so cells LM to CurCl-1 move one right, the cursor cell's
            // character is dropped and column LM becomes a space.
            if ((_len = _clList.Count()) < 1)
            {
                return cpg;
            }
            // 行がスペースなら何もしない
            if (_clList.All(c => c == ' '))
            {
                // A blank slice is left as it is; otherwise the slice is written back with its
                // original count.
                return cpg;
            }

            // 文字削除
            _clList.RemoveAt(_len - 1);
            // 左にスペース挿入
            _clList.Insert(0, ' ');

            // 行文字列を設定
            cpg.SetLineList(cpr.CurLn, _clList, cpr.LM, _clList.Count());

            // 処理した頁
            return cpg;
        }
    }

    /// <summary>
    /// 頁の最初からカーソル位置の範囲の行文字列を削除する、カーソルは変わらない
    /// </summary>
    internal class CEditInPageOnly_ClearLineFromTopToCursor : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ClearLineFromTopToCursor)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 行の左余白からカーソル位置までクリアーする
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 0)
        {
            // 右余白にカーソルがいたら何もしない
            if ((cpr.CurCl <= cpr.LM) || (cpr.CurCl >= cpr.RM))
            {
                // CurCl must be strictly right of LM so at least one cell is cleared.
                return cpg;
            }

            // 行の文字列を得る
            List<char> _clList = cpg.GetLineList(cpr.CurLn, cpr.LM, (cpr.CurCl - cpr.LM));
            // 行がNULLなら何もしない
            int _len = 0;
            // The slice covers LM to CurCl-1 and leaves out the cursor cell.
            if ((_len = _clList.Count()) < 1)
            {
                return cpg;
            }
            // 行がスペースなら何もしない
            if (_clList.All(c => c == ' '))
            {
                // Nothing to clear when those cells are already spaces.
                return cpg;
            }

            // 左端からカーソルまで文字列を削除し、スペースにする

            // 文字スペースに変える
            _clList.Clear();
            // The cells are replaced by the same number of spaces; text from the cursor rightward
            // and the cursor itself stay.
            _clList.AddRange(Enumerable.Repeat(' ', _len));
            // 行文字列を設定
            cpg.SetLineList(cpr.CurLn, _clList, cpr.LM, (cpr.CurCl - cpr.LM));

            // 処理した頁
            return cpg;
        }
    }

    /// <summary>
    /// カーソルの行から行頭までを削除する、カーソルは行頭に移動する
    /// </summary>
    internal class CEditInPageOnly_DeleteCellFromTopToCursor : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeleteCellFromTopToCursor)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 行の左余白からカーソル位置までクリアーする
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 0)
        {
            // 右余白にカーソルがいたら何もしない
            if ((cpr.CurCl <= cpr.LM) || (cpr.CurCl >= cpr.RM))
            {
                // CurCl must be strictly right of LM so there is at least one cell to remove.
                return cpg;
            }

            // 行の文字列を得る
            List<char> _clList = cpg.GetLineList(cpr.CurLn, cpr.LM, (cpr.RM - cpr.LM));
            // 挿入しなくてはならない文字列数
            int _len = 0;
            // _len is the width of the whole slice from LM to RM-1, the count the new content must
            // fill.
            if ((_len = _clList.Count()) < 1)
            {
                return cpg;
            }
            if (_clList.All(c => c == ' '))
            {
                // On a blank slice only the cursor moves to LM; the page is not written.
                cpr.CurCl = cpr.LM;
                return cpg;
            }
            // 削除する
            _clList.Clear();
            // The new content starts with the cells from CurCl to RM-1, read again from the page.
            _clList.AddRange(cpg.GetLineString(cpr.CurLn, cpr.CurCl, (cpr.RM - cpr.CurCl)));
            // _len becomes the shortfall between the full width and the tail just read.
            _len -= _clList.Count();
            // Padding fills the shortfall; LM 0, RM 8, CurCl 3 and "abcdefgh" give "defgh" plus
            // three spaces.
            _clList.AddRange(Enumerable.Repeat(' ', _len));
            // 行文字列を設定
            cpg.SetLineList(cpr.CurLn, _clList, cpr.LM, (cpr.RM - cpr.LM));

            // The cursor goes to LM, where the former cursor cell now sits.
            cpr.CurCl = cpr.LM;

            // 処理した頁
            return cpg;
        }
    }



    /// <summary>
    /// 一つ前の文字列を削除して、右空白補充付き、まとめ機能用
    /// </summary>
    internal class CEditInPageOnly_DeletePrevCharInLine : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.DeletePrevCellInLine)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 0)
        {
            // 右余白にカーソルがいたら何もしない
            if ((cpr.CurCl <= cpr.LM) || (cpr.CurCl >= cpr.RM))
            {
                // CurCl must be strictly right of LM because the cell deleted is CurCl-1.
                return cpg;
            }

            // The caller's CurCl is decremented before the delete and stays decremented even when
            // DeleteCharInLine changes nothing, such as on a blank or empty slice; cxn is passed
            // on, and the default 0 becomes a single line.
            cpr.CurCl--;

            // １行に限定する。行末に空白を詰めるだけ。他行へ移動しない
            return new CEditInPageOnly_DeleteCharInLine().ActionInPage(cpg, cpr, cxn);
        }
    }


    /// <summary>
    /// 拡張ドットの登録
    /// </summary>
    internal class CEditInPageOnly_SetExtendedDot : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.SetExtendedDot)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 0)
        {
            // 右余白にカーソルがいたら何もしない
            if ((cpr.CurCl < cpr.LM) || (cpr.CurCl >= cpr.RM))
            {
                // The cursor column must lie from LM up to RM-1.
                return cpg;
            }

            // 行文字列を取り出す
            string _str = cpg.GetExtendedDotsLine(cpr.CurLn);

            // リストに代入
            List<char> _delimiter = new List<char>();
            // A null or empty line from GetExtendedDotsLine is replaced by cpg.Cell spaces;
            // otherwise the returned string's characters are used as they are.
            if (string.IsNullOrEmpty(_str))
            {
                _delimiter.AddRange(Enumerable.Repeat(' ', cpg.Cell));
            }
            else
            {
                _delimiter.AddRange(_str);
            }

            // 文字列を代入する候補文字
            char _ch = ' ';
            // cxn 1, 2 and 3 choose 'B', '^' and 'G'.
            switch (cxn)
            {
                // 1:横線
                case 1:
                    _ch = 'B';
                    break;
                // 2:縦線
                case 2:
                    _ch = '^';
                    break;
                // 3:格子
                case 3:
                    _ch = 'G';
                    break;
                default:
                    // Any other cxn, including the default 0, keeps the space. The chosen
                    // character is stored at index CurCl itself, not CurCl-LM, and the whole line
                    // goes back through SetInterLine.
                    break;
            }
            // 文字列を代入
            _delimiter[cpr.CurCl] = _ch;

            // 拡張ドット文字列を設定
            cpg.SetInterLine(cpr.CurLn, new string(_delimiter.ToArray()));

            // 処理した頁
            return cpg;
        }
    }
    /// <summary>
    /// ページの拡張ドットを全て初期化する
    /// </summary>
    internal class CEditInPageOnly_ClearExtendedDotsInPage : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ClearAllExtendedDotsInPage)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 0)
        {
            // CurLn is passed with no cursor or line check.
            cpg.ClearExtendedDotsInPage(cpr.CurLn);

            // 処理した頁
            return cpg;
        }
    }
    /// <summary>
    /// 拡張ドットを初期値にする
    /// </summary>
    internal class CEditInPageOnly_ClearExtendedDotInCell : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ClearExtendedDot)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 0)
        {
            // 右余白にカーソルがいたら何もしない
            if ((cpr.CurCl < cpr.LM) || (cpr.CurCl >= cpr.RM))
            {
                // The cursor column must lie from LM up to RM-1 before the cell at CurLn and CurCl
                // is cleared.
                return cpg;
            }

            // 拡張ドットクリア
            cpg.ClearExtendedDotInCell(cpr.CurLn, cpr.CurCl);

            // 処理した頁
            return cpg;
        }
    }
    /// <summary>
    /// 指定行の拡張ドットを初期値にする
    /// </summary>
    internal class CEditInPageOnly_ClearExtendedDotsInLine : CEditInPageOnly_Base
    {
        /// <summary>
        /// 呼び出しメソッドの識別子
        /// </summary>
        /// <param name="act">呼び出しメソッドの識別子</param>
        /// <returns>実行したら真</returns>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ClearExtendedDotsInLine)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 処理
        /// </summary>
        /// <param name="cpg">処理する頁</param>
        /// <param name="cpr">処理条件</param>
        /// <param name="cxn">列範囲</param>
        /// <returns>編集後の頁</returns>
        internal override CPage ActionInPage(
            CPage cpg,
            CCalvifenPram cpr,
            int cxn = 0)
        {
            // CurLn is passed with no cursor or line check.
            cpg.ClearExtendedDotsInLine(cpr.CurLn);

            // 処理した頁
            return cpg;
        }
    }
}
