/*
 * Applies an edit action to one page by running the first handler in a table whose IsMyName
 * accepts it. ActionInPage sets IChar to 'p' and clears IResult. It then hands the page, cpr and
 * an integer cxn to that handler, or returns the page untouched when nothing matches. Handlers
 * change cpg in place and return it, and report through cpr.Result or cpr.IResult. The base class
 * holds static stacks shared by every handler and every CEditInPageOnly instance. It also holds
 * segment helpers that the range moves call row by row.
 */
using RalveTor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CWinktnEditdll
{
    /// <summary>
    /// page内の結果だけを知りたい、至急な時は、
    /// このクラスでインスタンスをcreateしなさい
    /// </summary>
    internal class CEditInPageOnly
    {
        /// <summary>
        /// The first match wins, so the order here decides which handler runs when several accept
        /// the same action.
        /// </summary>
        CEditInPageOnly_Base[] Factory = {
            new CEditInPageOnly_DeleteLine(),
            new CEditInPageOnly_InsertLine(),
            new CEditInPageOnly_InsertLineToNote(),
            new CEditInPageOnly_InsertCharInLine(),
            new CEditInPageOnly_DeleteCharInLine(),
            new CEditInPageOnly_DeletePrevCharInLine(),
            new CEditInPageOnly_ClearLineFromCursorToEnd(),
            new CEditInPageOnly_DeleteCellFromTopToCursor(),
            new CEditInPageOnly_ClearLineFromTopToCursor(),
            new CEditInPageOnly_ShiftOneCellOnCursor(),
            new CEditInPageOnly_BackFaceOneChar(),
            new CEditInPageOnly_BackFaceLeftFromCursor(),
            new CEditInPageOnly_BackFaceRightFromCursor(),
            new CEditInPageOnly_BackFace_VerticalLineFromCursor(),
            new CEditInPageOnly_SetExtendedDot(),
            new CEditInPageOnly_CallSystemLine(),
            new CEditInPageOnly_SetVerticalLineFromCursor(),
            new CEditInPageOnly_ShiftLeftFromCursorInPage(),
            new CEditInPageOnly_ShiftLeftFromCursorToEndInPage(),
            new CEditInPageOnly_ShiftRightFromCursorInPage(),
            new CEditInPageOnly_ShiftRightFromCursorToEndInPage(),
            new CEditInPageOnly_ClearExtendedDotInCell(),
            new CEditInPageOnly_ClearExtendedDotsInLine(),
            new CEditInPageOnly_ClearExtendedDotsInPage(),
            new CEditInPageOnly_ClearPage(),
            new CEditInPageOnly_ClearPageFromCursorToEnd(),
            new CEditInPageOnly_ClearLineFromCursorToEnd(),
            new CEditInPageOnly_ClearPageFromCursorToBottom(),
            new CEditInPageOnly_ClearPageFromCursorRight(),
            new CEditInPageOnly_ClearPageToCursorLeft(),
            new CEditInPageOnly_StackPushLine(),
            new CEditInPageOnly_StackPopLine(),
            new CEditInPageOnly_StackPopPage(),
            new CEditInPageOnly_SetReverse(),
            new CEditInPageOnly_WordsUp(),
            new CEditInPageOnly_WordsDown(),
            new CEditInPageOnly_InsertCellVarticallyInPage(),
            new CEditInPageOnly_DeletePreviousCellOnCursor(),
            new CEditInPageOnly_DeletePreviousCellVarticallyOnCursor(),
            new CEditInPageOnly_DeleteTopCellAndInsertCellOnCursor(),
            new CEditInPageOnly_DeleteTopCellAndInsertCellVarticallyOnCursor(),
            new CEditInPageOnly_DeleteCharVarticallyInPage(),
            new CEditInPageOnly_DeleteCellsToTopVarticallyOnCursor(),
            new CEditInPageOnly_InsertCellsToEndVarticallyOnCursor(),
            new CEditInPageOnly_IsSpaceCell(),
            new CEditInPageOnly_IsSpaceLine(),
            new CEditInPageOnly_RangeMoveToDown(),
            new CEditInPageOnly_RangeMoveToLeft(),
            new CEditInPageOnly_RangeMoveToRight(),
            new CEditInPageOnly_RangeMoveToUp(),
            new CEditInPageOnly_ClearEdel(),
            new CEditInPageOnly_DeleteAllEdelInPage(),
            new CEditInPageOnly_EdelMoveToLeft(),
            new CEditInPageOnly_EdelMoveToTop(),
            new CEditInPageOnly_EdelMoveToRight(),
            new CEditInPageOnly_EdelMoveToBottom(),
            new CEditInPageOnly_EdelMoveDown(),
            new CEditInPageOnly_EdelMoveLeft(),
            new CEditInPageOnly_EdelMoveRight(),
            new CEditInPageOnly_EdelMoveUp()
        };

        /// <summary>
        /// cxn defaults to 0. The range moves read it as packed corners and do nothing on 0.
        /// SetReverse reads it as a flag and treats 0 as off.
        /// </summary>
        internal CPage ActionInPage(CCalvifenEditAction act, CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            cpr.IChar = 'p';
            cpr.IResult = 0;
            var x = Factory.FirstOrDefault(c => c.IsMyName(act));
            return x != null ? x.ActionInPage(cpg, cpr, cxn) : cpg;
        }

        /// <summary>
        /// Uses the same IsMyName tests as ActionInPage, so it is true exactly when ActionInPage
        /// would run a handler instead of returning cpg as given.
        /// </summary>
        internal bool ISActionAvailable(CCalvifenEditAction act)
        {
            return Factory.Any(d => d.IsMyName(act));
        }
    }

    abstract class CEditInPageOnly_Base
    {
        /// <summary>
        /// Static, so there is one last-in-first-out stack for the whole process. A line pushed
        /// through one CEditInPageOnly object can be popped through another.
        /// </summary>
        private static Stack<string> StackLine = new Stack<string>();
        /// <summary>
        /// Static and protected. The pop page handler takes pages from it.
        /// </summary>
        protected static Stack<CPage> Stack_Page = new Stack<CPage> ();
        private static Stack<int> Stack_PageLines = new Stack<int>();

        internal abstract bool IsMyName(CCalvifenEditAction act);
        internal abstract CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0);

        protected void PushLine(string s) { StackLine.Push(s); }
        /// <summary>
        /// Returns null on an empty stack instead of letting Stack.Pop throw
        /// InvalidOperationException. The pop line handler treats null as nothing to paste.
        /// </summary>
        protected string PopLine()
        {
            if(StackLine.Count() < 1)
            {
                return null;
            }

            return StackLine.Pop();
        }

        /// <summary>
        /// Moves the cells from lftp to rgtp on line CurLn one position left. It reads rgtp - lftp
        /// + 1 cells from lftp, appends a space, and writes that one-longer list starting at lftp -
        /// 1. So the cell before the block is overwritten and the last position becomes blank. With
        /// lftp 5 and rgtp 8, it reads 4 cells and writes 5 cells starting at 4.
        /// </summary>
        protected CPage SegmentMoveToLeft(CPage cpg, CCalvifenPram cpr, int lftp , int rgtp)
        {
            // Result starts false, so every early return below reports that nothing moved.
            cpr.Result = false;

            // lftp must be above LM, so the write at lftp - 1 does not start below LM, and below
            // RM - 1. rgtp may reach RM - 1.
            if(lftp <= cpr.LM || lftp >= (cpr.RM -1))
            {
                return cpg;
            }

            if(rgtp <= cpr.LM || rgtp > (cpr.RM -1))
            {
                return cpg;
            }

            List<char> c = cpg.GetLineList(cpr.CurLn, lftp, (rgtp - lftp + 1));
            c.Add(' ');
            cpg.SetLineList(cpr.CurLn, c, (lftp - 1), ( rgtp - lftp + 2));
            cpr.Result = true;
            return cpg;
        }

        /// <summary>
        /// Mirror of the left move: a space is put in front and the list is written from lftp. So
        /// the block lands one position right and lftp becomes blank.
        /// </summary>
        protected CPage SegmentMoveToRight(CPage cpg, CCalvifenPram cpr, int lftp, int rgtp)
        {
            cpr.Result = false;

            if (lftp < cpr.LM || lftp >= (cpr.RM - 1))
            {
                return cpg;
            }

            // rgtp must stay below RM - 1 so the one extra cell written at the right end still
            // fits. lftp may equal LM here.
            if (rgtp <= cpr.LM || rgtp >= (cpr.RM - 1))
            {
                return cpg;
            }

            List<char> c = cpg.GetLineList(cpr.CurLn, lftp, (rgtp - lftp + 1));
            c.Insert(0, ' ');
            cpg.SetLineList(cpr.CurLn, c, lftp, (rgtp - lftp + 2));
            cpr.Result = true;
            return cpg;
        }

        /// <summary>
        /// Copies the block to the line above at the same positions, then fills the block on CurLn
        /// with spaces. The order of the two writes matters, because blanking first would copy
        /// spaces.
        /// </summary>
        protected CPage SegmentMoveToUp(CPage cpg, CCalvifenPram cpr, int lftp, int rgtp)
        {
            cpr.Result = false;

            if (lftp < cpr.LM || lftp >= (cpr.RM - 1))
            {
                return cpg;
            }

            if (rgtp <= cpr.LM || rgtp > (cpr.RM - 1))
            {
                return cpg;
            }

            // No move when CurLn is at or before AutoPage, so nothing is written to a line before
            // AutoPage.
            if (cpr.CurLn <= cpr.AutoPage)
            {
                return cpg;
            }

            List<char> c = cpg.GetLineList(cpr.CurLn, lftp, (rgtp - lftp + 1));
            cpg.SetLineList(cpr.CurLn -1, c, lftp, (rgtp - lftp + 1));

            c.Clear(); // Become Space Cells.
            c.AddRange(Enumerable.Repeat(' ', (rgtp - lftp + 1)));
            cpg.SetLineList(cpr.CurLn, c, lftp, (rgtp - lftp + 1));

            cpr.Result = true;
            return cpg;
        }

        /// <summary>
        /// Same as the up move, but toward CurLn + 1.
        /// </summary>
        protected CPage SegmentMoveToDown(CPage cpg, CCalvifenPram cpr, int lftp, int rgtp)
        {
            cpr.Result = false;

            if (lftp < cpr.LM || lftp >= (cpr.RM - 1))
            {
                return cpg;
            }

            if (rgtp <= cpr.LM || rgtp > (cpr.RM - 1))
            {
                return cpg;
            }

            // Refused on the last line, MaxLine() - 1, which has no line below it.
            if(cpr.CurLn >= (cpg.MaxLine() - 1))
            {
                return cpg;
            }

            List<char> c = cpg.GetLineList(cpr.CurLn, lftp, (rgtp - lftp + 1));
            cpg.SetLineList(cpr.CurLn +1, c, lftp, (rgtp - lftp + 1));

            c.Clear(); // Become Space Cells.
            c.AddRange(Enumerable.Repeat(' ', (rgtp - lftp + 1)));
            cpg.SetLineList(cpr.CurLn, c, lftp, (rgtp - lftp + 1));

            cpr.Result = true;
            return cpg;
        }
    }

    class CEditInPageOnly_ClearEdel : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if(act != CCalvifenEditAction.EdelClearInPage)
            {
                return false;
            }

            return true;
        }

        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            // Lines before AutoPage make this a no-op, and the same test guards the delete handler
            // below.
            if(cpr.CurLn < cpr.AutoPage)
            {
                return cpg;
            }

            cpg.ClearEdel();

            return cpg;
        }
    }

    class CEditInPageOnly_DeleteAllEdelInPage : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if(act != CCalvifenEditAction.DeleteAllEdelInPage)
            {
                return false;
            }

            return true;
        }

        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            if(cpr.CurLn < cpr.AutoPage)
            {
                return cpg;
            }

            cpg.DeleteEdel();

            return cpg;
        }
    }

    class CEditInPageOnly_RangeMoveToUp : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if(act != CCalvifenEditAction.RangeMoveToUp)
            {
                return false;
            }

            return true;
        }

        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            cpr.Result = false;

            if (cxn <= 0)
            {
                return cpg;
            }

            // cxn packs two corners as decimal digits. The part above 10000 is the first corner's
            // row*100 + column, and the remainder is the last corner's. For cxn 3051207, 305 gives
            // row 3 column 5 and 1207 gives row 12 column 7. Each part ranges from 0 to 99.
            int lstrow = (cxn / 10000) / 100;
            int lstcol = (cxn / 10000) % 100;
            int fnlrow = (cxn % 10000) / 100;
            int fnlcol = (cxn % 10000) % 100;

            if (lstrow == fnlrow && lstcol == fnlcol)
            {
                return cpg;
            }

            // Only a rectangle whose first corner is at or above and at or left of the last corner
            // is accepted.
            if (lstrow > fnlrow || lstcol > fnlcol)
            {
                return cpg;
            }
            // A range starting on AutoPage is refused here. Rows at or before AutoPage are also
            // refused one by one inside SegmentMoveToUp.
            if (lstrow == cpr.AutoPage)
            {
                return cpg;
            }

            CCalvifenPram x = cpr.Clone();
            // Rows go top to bottom, so each row moves into the one above after that row has
            // already moved up and been blanked. Bottom to top would overwrite rows before they
            // moved.
            for (x.CurLn = lstrow; x.CurLn <= fnlrow; x.CurLn++)
            {
                cpg = SegmentMoveToUp(cpg, x, lstcol, fnlcol);
            }
            // Only the last row's outcome is reported, so an earlier row refused by the helper
            // does not make Result false.
            cpr.Result = x.Result;
            return cpg;
        }
    }

    class CEditInPageOnly_RangeMoveToDown : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.RangeMoveToDown)
            {
                return false;
            }

            return true;
        }

        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            cpr.Result = false;

            if (cxn <= 0)
            {
                return cpg;
            }

            int lstrow = (cxn / 10000) / 100;
            int lstcol = (cxn / 10000) % 100;
            int fnlrow = (cxn % 10000) / 100;
            int fnlcol = (cxn % 10000) % 100;

            if (lstrow == fnlrow && lstcol == fnlcol)
            {
                return cpg;
            }

            if (lstrow > fnlrow || lstcol > fnlcol)
            {
                return cpg;
            }

            // Refused when the last row is the page's final line, since it has nowhere to go.
            if (fnlrow >= (cpg.MaxLine() - 1))
            {
                return cpg;
            }

            CCalvifenPram x = cpr.Clone();
            // Rows go bottom to top so that the row below has already moved out before this one
            // lands on it.
            for (x.CurLn = fnlrow; x.CurLn >= lstrow; x.CurLn--)
            {
                cpg = SegmentMoveToDown(cpg, x, lstcol, fnlcol);
            }
            cpr.Result = x.Result;
            return cpg;
        }
    }

    class CEditInPageOnly_RangeMoveToRight : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.RangeMoveToRight)
            {
                return false;
            }

            return true;
        }

        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            cpr.Result = false;

            if (cxn <= 0)
            {
                return cpg;
            }

            int lstrow = (cxn / 10000) / 100;
            int lstcol = (cxn / 10000) % 100;
            int fnlrow = (cxn % 10000) / 100;
            int fnlcol = (cxn % 10000) % 100;

            if (lstrow == fnlrow && lstcol == fnlcol)
            {
                return cpg;
            }

            if (lstrow > fnlrow || lstcol > fnlcol)
            {
                return cpg;
            }

            CCalvifenPram x = cpr.Clone();
            // Each row shifts within its own line, so row order makes no difference here. The
            // helper's column checks apply to every row.
            for (x.CurLn = lstrow; x.CurLn <= fnlrow; x.CurLn++)
            {
                cpg = SegmentMoveToRight(cpg, x, lstcol, fnlcol);
            }
            cpr.Result = x.Result;
            return cpg;
        }
    }

    class CEditInPageOnly_RangeMoveToLeft : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.RangeMoveToLeft)
            {
                return false;
            }

            return true;
        }

        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            cpr.Result = false;

            if (cxn <= 0)
            {
                return cpg;
            }

            int lstrow = (cxn / 10000) / 100;
            int lstcol = (cxn / 10000) % 100;
            int fnlrow = (cxn % 10000) / 100;
            int fnlcol = (cxn % 10000) % 100;

            if (lstrow == fnlrow && lstcol == fnlcol)
            {
                return cpg;
            }

            if (lstrow > fnlrow || lstcol > fnlcol)
            {
                return cpg;
            }

            CCalvifenPram x = cpr.Clone();
            // As with the right move, rows are independent of one another. The helper refuses an
            // lftp at or below LM.
            for (x.CurLn = lstrow; x.CurLn <= fnlrow; x.CurLn++)
            {
                cpg = SegmentMoveToLeft(cpg, x, lstcol, fnlcol);
            }
            cpr.Result = x.Result;
            return cpg;
        }
    }

    class CEditInPageOnly_SetReverse : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if(act != CCalvifenEditAction.EditPageReverse)
            {
                return false;
            }

            return true;
        }

        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            // Any nonzero cxn turns the flag on. Called through CEditInBook, cxn is 0, so the flag
            // is turned off.
            cpg.PageReverse = (cxn == 0 ? false : true);

            return cpg;
        }
    }

    class CEditInPageOnly_StackPushLine : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            switch(act)
            {
                case CCalvifenEditAction.PushLine:
                case CCalvifenEditAction.Calvifen_StackLinePush:
                    return true;
            }

            return false;
        }

        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            // Saves the cursor line from LM, RM - LM cells of it, as one string on the shared
            // stack.
            PushLine(cpg.GetLineString(cpr.CurLn, cpr.LM, (cpr.RM - cpr.LM)));
            return cpg;
        }
    }

    class CEditInPageOnly_StackPopLine : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            switch (act)
            {
                case CCalvifenEditAction.PopLine:
                case CCalvifenEditAction.Calvifen_StackLinePop:
                    return true;
            }

            return false;
        }

        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            string s = PopLine();

            // null from an empty stack and an empty string are both skipped, leaving the line as
            // it was.
            if (!string.IsNullOrEmpty(s))
            {
                cpg.SetLineString(cpr.CurLn, s, cpr.LM, (cpr.RM - cpr.LM));
            }

            return cpg;
        }
    }

    class CEditInPageOnly_StackPopPage : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if(act != CCalvifenEditAction.PopPage)
            {
                return false;
            }

            return true;
        }

        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            // Returns the page unchanged when no page has been pushed.
            if(Stack_Page.Count() < 1)
            {
                return cpg;
            }

            CPage cpg2 = Stack_Page.Pop();

            int i = cpr.CurLn;
            string s;
            // Copies lines of the popped page into the same line numbers of cpg, starting at CurLn
            // and moving down. It stops at the first line for which GetLineString returns null or
            // an empty string.
            while (!string.IsNullOrEmpty(s = cpg2.GetLineString(i, cpr.LM, (cpr.RM - cpr.LM))))
            {
                cpg.SetLineString(i++, s, cpr.LM, (cpr.RM - cpr.LM));
            }

            return cpg;
        }
    }

    class CEditInPageOnly_InsertLine : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            bool blRet = false;
            // Accepts every action whose enum value lies from InsertLineInPage to InsertLineInBook
            // inclusive, so it depends on the declaration order of CCalvifenEditAction.
            if(act >= CCalvifenEditAction.InsertLineInPage && act <= CCalvifenEditAction.InsertLineInBook)
            {
                blRet = true;
            }

            return blRet;
        }

        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            if (cpr.CurLn < cpr.AutoPage)
            {
                return cpg;
            }

            List<CExtendedLine> lin = cpg.LineListInPage(cpr.LM, (cpr.RM - cpr.LM));

            // blTail ends true when every line from CurLn on is blank, or when there are none.
            // Inserting a blank among blanks would change nothing. The early return also keeps
            // lin.First() below from running on an empty list.
            bool blTail = true;
            foreach(bool s in lin.Skip(cpr.CurLn).Select(ss => string.IsNullOrWhiteSpace(ss.Line)))
            {
                blTail = s;
                if(!blTail)
                {
                    break;
                }
            }

            if(blTail)
            {
                return cpg;
            }

            var lst = new List<CExtendedLine>();
            lst.AddRange(lin.Take(cpr.CurLn));

            var s_line = new CExtendedLine(cpr.RM - cpr.LM);
            s_line.Step = lin.First().Step;
            lst.Add(s_line);

            lst.AddRange(lin.Skip(cpr.CurLn));
            lst.RemoveAt(lst.Count() - 1);

            cpg.SetLinesFromList(lst, cpr.LM, cpr.RM - cpr.LM);
            return cpg;
        }
    }

    class CEditInPageOnly_InsertLineToNote : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            bool b1 = false;
            // Accepts four consecutive enum values starting at InsertLineToNote.
            if(act >= CCalvifenEditAction.InsertLineToNote && act <= CCalvifenEditAction.InsertLineToNote + 3)
            {
                b1 = true;
            }

            return b1;
        }

        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            if(cpr.CurLn < cpr.AutoPage)
            {
                return cpg;
            }

            // If the page's last line is blank, a plain insert loses nothing and is used instead.
            if(string.IsNullOrWhiteSpace(cpg.GetLineExtended(cpg.MaxLine() - 1, cpr.LM, (cpr.RM - cpr.LM)).Line))
            {
                return new CEditInPageOnly_InsertLine().ActionInPage(cpg, cpr, cxn);
            }

            if (!cpg.ExistNoteLine())
            {
                return cpg;
            }

            // bt is the line just above BottomLine(0). The insert goes on only when CurLn is at or
            // above bt and line bt is blank.
            int bt = cpg.BottomLine(0) - 1;
            if (cpr.CurLn > bt)
            {
                return cpg;
            }

            if(!string.IsNullOrWhiteSpace(cpg.GetLineExtended(bt, cpr.LM, cpr.RM - cpr.LM).Line))
            {
                return cpg;
            }

            // Deleting blank line bt and then inserting at CurLn shifts only lines CurLn to bt - 1
            // down by one. The delete lifts the lines after bt up and appends a blank. The insert
            // pushes those lines back down and drops that blank, so lines after bt end where they
            // began. The delete is not skipped, because the last line was found non-blank above.
            CCalvifenPram dpr = cpr.Clone();
            dpr.CurLn = bt;

            var dltln = new CEditInPageOnly_DeleteLine();
            dltln.ActionInPage(cpg, dpr, cxn);

            return new CEditInPageOnly_InsertLine().ActionInPage(cpg, cpr, cxn);
        }
    }

    class CEditInPageOnly_DeleteLine : CEditInPageOnly_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            bool blRet = false;
            switch(act)
            {
                case CCalvifenEditAction.DeleteLineInPage:
                case CCalvifenEditAction.DeleteLineInPageWithoutLastLine:
                case CCalvifenEditAction.DeleteLineInBook:
                case CCalvifenEditAction.DeleteLineToNote:
                case CCalvifenEditAction.DeleteLineToNoteInBook:
                    blRet = true;
                    break;
            }

            return blRet;
        }

        internal override CPage ActionInPage(CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            // IResult stays 0 on every early return.
            cpr.IResult = 0;
            if(cpr.CurLn < cpr.AutoPage)
            {
                return cpg;
            }

            List<CExtendedLine> lin = cpg.LineListInPage(cpr.LM, (cpr.RM - cpr.LM));

            bool blTail = true;
            // As in the insert, a blank tail from CurLn down leaves nothing to delete. The early
            // return also keeps lin.First() from running on an empty list.
            foreach(bool s in lin.Skip(cpr.CurLn)
                                                .Select(ss => string.IsNullOrWhiteSpace(ss.Line)))
            {
                blTail = s;
                if (!blTail)
                {
                    break;
                }
            }

            if (blTail)
            {
                return cpg;
            }

            // Drops line CurLn and appends a blank line with the first line's Step, keeping the
            // line count. The lines below CurLn move up one.
            var lst = new List<CExtendedLine>();
            lst.AddRange(lin.Take(cpr.CurLn));
            lst.AddRange(lin.Skip(cpr.CurLn + 1));

            var s_line = new CExtendedLine(cpr.RM - cpr.LM);
            s_line.Step = lin.First().Step;
            lst.Add(s_line);

            cpg.SetLinesFromList(lst, cpr.LM, (cpr.RM - cpr.LM));
            // Packs the page and its last line number into one value. CurPg 4 with MaxLine() 25
            // gives 4*100 + 24 = 424.
            cpr.IResult = (cpr.CurPg * 100) + (cpg.MaxLine() -1);
            return cpg;
        }
    }
}
