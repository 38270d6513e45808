/*
 * Keeps a working copy of a braille book and one editable page of it, and sends cursor moves,
 * character input and page or book edits to helper editors according to the current edit kind. The
 * page being edited lives in EditPg as a clone of a book page. Edits change EditPg, and it is
 * copied back into the book by Set_EditPg, BookToPageForSave and the two methods that scan across
 * pages, so reads of the current page go to EditPg while other pages are read from the book.
 * Cursor, margins, page mode and edit kind sit in the shared CCalvifenPram object that every
 * helper receives. Most edits first push a snapshot of page, parameters and book onto
 * ReviveScreen, and undo actions pop one and replace all three references. Screen and braille
 * readers share a counter, and while it is positive their flag reads return -1.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using RalveTor;


namespace CWinktnEditdll
{
    /// <summary>
    /// CEditBook class. name.  Hyojihou "JABCDEFGHI", Kanahyo"0123456789"
    /// </summary>
    public class CEditBook
    {
        /// <summary>
        /// The book passed to a constructor, kept apart from the working copy in book. It is
        /// assigned only in constructors, so it still holds the object as it was given.
        /// </summary>
        private CBook Original_Book;
        /// <summary>
        /// Shared editing state (cursor page, line and cell, margins, page mode, edit kind and edit
        /// mode) passed to every helper editor. Undo, and leaving search or tab mode, replace this
        /// reference with a snapshot's object.
        /// </summary>
        private CCalvifenPram cpram;
        /// <summary>
        /// Working copy of the book. Pages other than the current one are read from here, but the
        /// current page here lags behind until EditPg is written back. Undo replaces the whole
        /// reference.
        /// </summary>
        private CBook book;
        /// <summary>
        /// Counter changed only through Interlocked calls in BSFlag and read by BSflag. While it is
        /// above zero, the screen and braille flag readers return -1.
        /// </summary>
        private long ScreenBrail_Flag;
        /// <summary>
        /// Set through the AlreadyEdit property by every editing path; in this code it is cleared
        /// only by init.
        /// </summary>
        private bool Already_Edit;

        /// <summary>
        /// Gets or sets maximumpage value.
        /// </summary>
        public int MaximumEditPage
        {
            // Reads and writes the value held in cpram, so after cpram is replaced by undo this
            // reports the snapshot's value.
            get { return cpram.MaximumPage; }
            set { cpram.MaximumPage = value; }
        }

        /// <summary>
        /// Gets or sets editpage value.
        /// </summary>
        public CPage EditPg { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether isbackup.
        /// </summary>
        public bool IsBackup { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether already edit.
        /// </summary>
        public bool AlreadyEdit
        {
            get { return Already_Edit; }
            set
            {
                Already_Edit = value;
                // Marking the book as edited also flags it for backup. Setting AlreadyEdit to
                // false clears both flags.
                IsBackup = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether param.
        /// </summary>
        public CCalvifenPram Param
        {
            // Returns the current cpram reference. It can be swapped for a snapshot's object after
            // undo or after leaving search or tab mode, so callers should read it again instead of
            // keeping it.
            get { return cpram; }
        }

        /// <summary>
        /// ReviveScreen value.
        /// </summary>
        private CRevive ReviveScreen = new CRevive();
        /// <summary>
        /// ExtendedLine value.
        /// </summary>
        private Stack<CExtendedLine> Stack_ExtendedLine = new Stack<CExtendedLine>();
        /// <summary>
        /// CPage value.
        /// </summary>
        private Stack<CPage> Stack_Cpage = new Stack<CPage>();
        /// <summary>
        /// int value.
        /// </summary>
        private Stack<int> Stack_Int = new Stack<int>();
        /// <summary>
        /// ReviveExtendedLine value.
        /// </summary>
        private Stack<CExtendedLine> Stack_ReviveExtendedLine = new Stack<CExtendedLine>();
        /// <summary>
        /// ReviveCpage value.
        /// </summary>
        private Stack<CPage> Stack_ReviveCpage = new Stack<CPage>();
        /// <summary>
        /// ChangeBrl_Line value.
        /// </summary>
        private CChangeBrailleLine Change_BrlLine = new CChangeBrailleLine();
        /// <summary>
        /// LineToString value.
        /// </summary>
        private List<string> LineStringForClipboard = new List<string>();

        private CEditInBook CalvifenEditInBook = new CEditInBook();
        private CEditInPageOnly CalvifenEditInPageOnly = new CEditInPageOnly();
        private CEditLine CalvifenEditLine = new CEditLine();
        private CEditSearchWord CalvifenEditSearchWord = new CEditSearchWord();
        private CSearchWord CalvifenSearchWord = new CSearchWord();
        /// <summary>
        /// Gets wordforsearch.
        /// </summary>
        public string WordForSearch { get; private set; } = string.Empty;
        /// <summary>
        /// Gets wordforreplace.
        /// </summary>
        public string WordForReplace { get; private set; } = string.Empty;

        /// <summary>
        /// Digit-to-letter table: index d gives the letter written for digit d, so 3 becomes 'C'
        /// and 0 becomes 'J'. Used for line and cell numbers and by the number conversion helpers.
        /// </summary>
        private string s_number = "JABCDEFGHI";
        /// <summary>
        /// Plain digit table, used for page numbers in Brl_PageLine.
        /// </summary>
        private string u_number = "0123456789";

        private Regex RgxIndent = new Regex(@"^\s{2,}(7#[A-J]+[4]?7|#[A-J]+[4]?|7;[,]?[A-Z]+[4]?7|;[,]?[A-Z]+[4]+|7\S[4]?7|\S4)\s{2}.");

        /// <summary>
        /// Initializes a new instance of the CEditBook class.
        /// </summary>
        /// <param name="cl">列数。</param>
        /// <param name="ln">行数。</param>
        public CEditBook(int cl, int ln)
        {
            // Builds a fresh book with the given cell and line counts; init then loads its first
            // page as the edit page.
            cpram = new CCalvifenPram(cl, ln);
            book = new CBook(cl, ln, 1);
            init();
        }

        /// <summary>
        /// Initializes a new instance of the CEditBook class.
        /// </summary>
        /// <param name="cbk">RalveTor.CBook型のパラメータ。</param>
        public CEditBook(CBook cbk)
        {
            // The working book comes from Clone on the passed book, and the passed object itself
            // is kept in Original_Book. A null book falls back to 32 cells by 22 lines.
            if (cbk != null)
            {
                cpram = new CCalvifenPram(cbk.Cell, cbk.Line);
                cpram.PaperWindow = cbk.PaperWindow;
                Original_Book = cbk;
                book = cbk.Clone();
            }
            else
            {
                book = new CBook(32, 22, 1);
                cpram = new CCalvifenPram(32, 22);
            }
            init();
        }

        /// <summary>
        /// Initializes a new instance of the CEditBook class.
        /// </summary>
        /// <param name="cbk">RalveTor.CBook型のパラメータ。</param>
        /// <param name="cpr">CalvifenPram型のパラメータ。</param>
        public CEditBook(CBook cbk, CCalvifenPram cpr)
        {
            // A passed parameter object becomes the shared state object itself. When none is
            // given, a new one takes the book's size, or 32 by 22 without a book.
            cpram = cpr;
            if (cpram == null)
            {
                cpram = new CCalvifenPram(cbk?.Cell ?? 32, cbk?.Line ?? 22);
            }

            // The book's cell and line counts override the values already in the parameters, so
            // both agree before init reads the first page.
            cpram.Cell = cbk?.Cell ?? cpram.Cell;
            cpram.Line = cbk?.Line ?? cpram.Line;
            // In register-character mode the maximum edit page count is fixed at 3.
            if (cpram.KindOfEdit == CKTNKindOfEdit.CalvifenRegisterChar)
            {
                MaximumEditPage = 3;
            }
            if (cbk != null)
            {
                Original_Book = cbk;
                book = cbk.Clone();
                cpram.PaperWindow = cbk.PaperWindow;
            }
            else
            {
                // With no book, an empty one is built from the parameters' size and auto-page
                // settings. One page is added so init has a page 1 to load.
                book = new CBook(cpram.Cell, cpram.Line, false);
                cpram.PaperWindow = book.PaperWindow;
                book.AutoPage = cpram.AutoPage;
                book.AutoPagePosition = cpram.AutoPagePosition;
                book.AddPage();
            }
            init();
        }

        /// <summary>
        /// Initializes a new instance of the CEditBook class.
        /// </summary>
        /// <param name="cpr">パラメータ。</param>
        public CEditBook(CCalvifenPram cpr)
        {
            // A null parameter object is replaced by a 32 by 22 default. The new book gets one
            // added page so that init can load page 1.
            cpram = cpr;
            if (cpram == null)
            {
                cpram = new CCalvifenPram(32, 22);
            }
            book = new CBook(cpram.Cell, cpram.Line, false);
            book.AutoPage = cpram.AutoPage;
            book.AutoPagePosition = cpram.AutoPagePosition;
            book.AddPage();
            init();
        }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        private void init()
        {
            // Shared by all constructors: it clears the edit flags and loads page 1 into EditPg.
            IsBackup = false;
            Already_Edit = false;
            cpram.CurPg = 1;
            EditPg = book.ClonePage(1);
            // The cursor starts on the line given by AutoPage. The cell position is not set here.
            cpram.CurLn = cpram.AutoPage;
            // Size, page mode and Edel state are refreshed from the loaded page, so cpram
            // describes the page actually being edited.
            cpram.Cell = EditPg.Cell;
            cpram.Line = EditPg.Line;
            cpram.EditPageMode = EditPg.PgMode;
            // The cast to string selects the Edel overload that takes a string. The same cast is
            // used everywhere Edel is read for a whole page.
            cpram.Edel = EditPg.Edel((string)null);
        }

        /// <summary>
        /// Gets the value of originalbook.
        /// </summary>
        public CBook OriginalBook
        {
            get { return Original_Book; }
        }
        /// <summary>
        /// Gets the value of book.
        /// </summary>
        public CBook Book
        {
            get { return book; }
        }
        /// <summary>
        /// Gets the value of bookforsave.
        /// </summary>
        public CBook BookForSave
        {
            get
            {
                // The edit page is written into the working book first, so the returned clone
                // includes unsaved edits. This also changes book itself.
                BookToPageForSave();
                return book.Clone();
            }
        }

        /// <summary>
        /// Gets a value indicating whether linecr in editpage.
        /// </summary>
        /// <param name="ln">変更する行を指定する。</param>
        /// <returns></returns>
        public bool GetLineCrInEditPage(int ln)
        {
            return EditPg.GetLineCR(ln);
        }

        /// <summary>
        /// Gets the value of brl_pageline.
        /// </summary>
        /// <param name="pg">ページ番号。</param>
        /// <param name="ln">行番号。</param>
        /// <param name="cl">列番号。</param>
        /// <returns></returns>
        public List<char> Brl_PageLine(int pg, int ln, int cl = -1)
        {
            List<char> line = new List<char>();
            // In search-word mode a fixed character string is returned in place of the page and
            // line code.
            if (cpram.KindOfEdit == CKTNKindOfEdit.CalvifenSearchWord)
            {
                line.AddRange("$0:%\"[");
                return line;
            }
            // Characters are always inserted at the front, so the result reads in reverse order of
            // insertion. An Edel page inserts '=' first, and that '=' ends up last.
            if (book.Edel(pg, (string)null))
            {
                line.Insert(0, '=');
            }
            // C# has no octal literals, so 010 is ten. One digit of pg is inserted before the
            // loop, and the do loop then runs at least once, so pages below ten get a leading
            // zero: pg 5 gives "05" and pg 12 gives "12".
            int n = 010;
            line.Insert(0, u_number[pg % n]);
            pg /= n;
            do
            {
                line.Insert(0, u_number[pg % n]);
                pg /= n;
            } while (pg > 0);
            // Line and cell each become two letters from s_number, ones digit inserted first and
            // tens digit in front of it, so ln 5 gives "JE". Both values must stay below 100 to
            // index the ten-letter table.
            line.Insert(0, s_number[ln % n]);
            line.Insert(0, s_number[ln / n]);
            if (cl >= 0)
            {
                line.Insert(0, s_number[cl % n]);
                line.Insert(0, s_number[cl / n]);
            }
            // The leading mark comes from the edit page's CR state for line ln, whatever page pg
            // names. Example: pg 12, ln 5, no cl, CR off and no Edel give "#JE12".
            if (EditPg.GetLineCR(ln))
            {
                line.Insert(0, '=');
            }
            else
            {
                line.Insert(0, '#');
            }
            return line;
        }

        /// <summary>
        /// Gets the object of pagemode.
        /// </summary>
        /// <returns></returns>
        public PageMode EditPageMode()
        {
            return cpram.EditPageMode;
        }

        /// <summary>
        /// Gets the value of position.
        /// </summary>
        /// <param name="act">位置を表すパラメータ。</param>
        /// <returns></returns>
        public int Position(CCalvifenEditAction act)
        {
            // Reports one value of the editing state chosen by act. EndOfCurrentLine and any
            // unlisted action return -1, and EditPageReverse is reported as 1 or 0.
            int ret = -1;
            switch (act)
            {
                case CCalvifenEditAction.CurrentBookCell:
                    ret = book.Cell;
                    break;
                case CCalvifenEditAction.CurrentBookLine:
                    ret = book.Line;
                    break;
                case CCalvifenEditAction.CellInLine:
                    ret = cpram.Cell;
                    break;
                case CCalvifenEditAction.LineInPage:
                    ret = cpram.Line;
                    break;
                case CCalvifenEditAction.CurrentCell:
                    ret = cpram.CurCl;
                    break;
                case CCalvifenEditAction.CurrentLine:
                    ret = cpram.CurLn;
                    break;
                case CCalvifenEditAction.CurrentPage:
                    ret = cpram.CurPg;
                    break;
                case CCalvifenEditAction.AutoPage:
                    ret = cpram.AutoPage;
                    break;
                case CCalvifenEditAction.EditPageReverse:
                    ret = (EditPg.PageReverse == true) ? 1 : 0;
                    break;
                case CCalvifenEditAction.EndOfCurrentLine:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Sets the value of position.
        /// </summary>
        /// <param name="act">アクションを表すパラメータ。</param>
        /// <param name="ktnno">番号。</param>
        /// <returns></returns>
        public int SetPosition(CCalvifenEditAction act, int ktnno)
        {
            // Only tab-position cell moves set ret. Every other path returns -1, and its effect is
            // seen through EditPg, cpram and book instead.
            int ret = -1;
            // Dispatch depends first on the edit kind. Search-word, tab-position and
            // register-character modes each accept their own actions, and book and read-only modes
            // share one table whose editing actions are gated further.
            switch (cpram.KindOfEdit)
            {
                case CKTNKindOfEdit.CalvifenSearchWord:
                    // Leaving search mode passes ktnno as the switch to ChangeKindOfCalvifenEdit,
                    // so only ktnno 1 stores the typed search and replace words. Other actions go
                    // to the search-word editor.
                    if (act == CCalvifenEditAction.BackFromEditSearchWord)
                    {
                        ChangeKindOfCalvifenEdit(CKTNKindOfEdit.CalvifenBook, ktnno);
                    }
                    else
                    {
                        EditPg = CalvifenEditSearchWord.CalvifenAction(act, book, EditPg, cpram);
                    }
                    break;

                case CKTNKindOfEdit.CalvifenTabPosition:
                    switch (act)
                    {
                        case CCalvifenEditAction.BackFromEditTabPosition:
                            // Leaving tab mode passes 0, so WordForSearch and WordForReplace stay
                            // as they were.
                            ChangeKindOfCalvifenEdit(CKTNKindOfEdit.CalvifenBook, 0);
                            break;
                        case CCalvifenEditAction.NextCell:
                            ret = Set_Position_Cell(cpram.CurCl + 1);
                            if (cpram.CurLn != 1)
                            {
                                cpram.CurLn = 1;
                            }
                            break;
                        case CCalvifenEditAction.PrevCell:
                            ret = Set_Position_Cell(cpram.CurCl - 1);
                            if (cpram.CurLn != 1)
                            {
                                cpram.CurLn = 1;
                            }
                            break;
                        case CCalvifenEditAction.CurrentCell:
                            ret = Set_Position_Cell(ktnno);
                            break;
                    }
                    break;

                case CKTNKindOfEdit.CalvifenRegisterChar:
                    switch (act)
                    {
                        case CCalvifenEditAction.ReviveEditSetPage:
                        case CCalvifenEditAction.ReviveEditSetBook:
                            // These actions only record a snapshot for later undo; nothing else
                            // changes.
                            ReviveScreen.Push(EditPg, Param, book);
                            break;
                        case CCalvifenEditAction.SearchWordForwardInPage:
                        case CCalvifenEditAction.SearchWordBackwardInPage:
                        case CCalvifenEditAction.SearchWordForwardInBook:
                        case CCalvifenEditAction.SearchWordBackwardInBook:
                        case CCalvifenEditAction.SearchWordForwardInBookHowMany:
                        case CCalvifenEditAction.SearchWordBackwardInBookHowMany:
                            CJumpInBook CCHJumpInBook = new CJumpInBook();
                            // Searches are given the stored WordForSearch instead of ktnno.
                            EditPg = CCHJumpInBook.ActionInJump(act, book, EditPg, cpram, WordForSearch);
                            break;
                        case CCalvifenEditAction.CurrentCell:
                        case CCalvifenEditAction.CurrentLine:
                        case CCalvifenEditAction.EndOfCurrentLine:
                        case CCalvifenEditAction.CurrentPage:
                        case CCalvifenEditAction.NextPage:
                        case CCalvifenEditAction.PrevPage:
                        case CCalvifenEditAction.NextLine:
                        case CCalvifenEditAction.PrevLine:
                        case CCalvifenEditAction.NextCell:           // かな１マス先のセルに移動
                        case CCalvifenEditAction.PrevCell:           // かな１マス手前のセルに移動
                        case CCalvifenEditAction.NextProblemPage:    // 次のページに出題ブロック有り
                        case CCalvifenEditAction.PrevProblemPage:    // その前のページに出題ブロック有り
                        case CCalvifenEditAction.SetLeftMargin:
                        case CCalvifenEditAction.SetRightMargin:
                        case CCalvifenEditAction.ClearLeftMargin:
                        case CCalvifenEditAction.ClearRightMargin:
                        case CCalvifenEditAction.ToDoublePage:
                        case CCalvifenEditAction.ToSinglePage:
                        case CCalvifenEditAction.MoveToNextWord:
                        case CCalvifenEditAction.MoveToPreviousWord:
                        case CCalvifenEditAction.TopPageInBook:
                        case CCalvifenEditAction.LastPageInBook:
                        case CCalvifenEditAction.TopOrLastPageInBook:
                        case CCalvifenEditAction.TopOrLastLineInPage:
                        case CCalvifenEditAction.EditPageToBook:
                        case CCalvifenEditAction.CurrentPageToEditPage:
                        case CCalvifenEditAction.JumpToProblemPageLine:
                        case CCalvifenEditAction.JumpToPageLineInStack:
                        case CCalvifenEditAction.JumpToPageLineOfChangeContent:
                            CJumpInBook ActionInBook = new CJumpInBook();
                            // Moves and page navigation go to a new CJumpInBook, with ktnno as its
                            // number argument.
                            EditPg = ActionInBook.ActionInJump(act, book, EditPg, cpram, ktnno);
                            break;
                        case CCalvifenEditAction.InsertCellInLine:
                        case CCalvifenEditAction.DeleteCellInLine:
                        case CCalvifenEditAction.ClearLineFromCursorToEnd:
                        case CCalvifenEditAction.ClearLineFromTopToCursor:
                        case CCalvifenEditAction.DeleteCellFromTopToCursor:
                        case CCalvifenEditAction.SetExtendedDot:             // 拡張方向点を設定
                        case CCalvifenEditAction.ClearExtendedDot:             // カーソル位置の拡張方向点を除去
                        case CCalvifenEditAction.ClearExtendedDotsInLine:             // カーソル位置以降の拡張方向点を除去
                        case CCalvifenEditAction.ClearAllExtendedDotsInPage:             // ページ内最終行以下の拡張方向点を除去
                        case CCalvifenEditAction.EdelClearInPage:             // ページ内の出題点をクリア
                        case CCalvifenEditAction.EdelMoveToLeft:
                        case CCalvifenEditAction.EdelMoveToTop:
                        case CCalvifenEditAction.EdelMoveToRight:
                        case CCalvifenEditAction.EdelMoveToBottom:
                        case CCalvifenEditAction.EdelMoveLeft:
                        case CCalvifenEditAction.EdelMoveUp:
                        case CCalvifenEditAction.EdelMoveRight:
                        case CCalvifenEditAction.EdelMoveDown:
                        case CCalvifenEditAction.PopLine:
                            // In this mode, edits are not gated by ISEdit. Each one marks the book
                            // edited and pushes a snapshot before the page-only editor runs, so a
                            // single undo step reverses just this action.
                            AlreadyEdit = true;
                            ReviveScreen.Push(EditPg, Param, book);
                            EditPg = CalvifenEditInPageOnly.ActionInPage(act, EditPg, cpram, ktnno);
                            break;

                        case CCalvifenEditAction.ReviveEditClear:
                            // Drops the undo history without changing the page.
                            ReviveScreen.ClearHistory();
                            break;
                        case CCalvifenEditAction.ReviveEditContent:      // 最後の編集を消去
                        case CCalvifenEditAction.ReviveEditHistory:          // 戻す
                            AlreadyEdit = true;
                            CRevivePop p;
                            // Pop is given the current state as well. When it returns null nothing
                            // is restored, and only the edited flag has been set.
                            p = ReviveScreen.Pop(EditPg, Param, book);
                            if (p != null)
                            {
                                EditPg = p.Page;
                                // Page, parameters and book are replaced together, so the cursor
                                // and mode match the restored page.
                                cpram = p.Pram;
                                book = p.Book;
                            }
                            break;
                        case CCalvifenEditAction.ReviveHistoryOfHistory:     // 前の最後の編集を消去
                        case CCalvifenEditAction.ReviveEditContentBack:
                            AlreadyEdit = true;
                            CRevivePop q;
                            // HistoryOfHistory is the second undo direction, and its result is
                            // applied the same way as Pop's.
                            q = ReviveScreen.HistoryOfHistory(EditPg, Param, book);
                            if (q != null)
                            {
                                EditPg = q.Page;
                                cpram = q.Pram;
                                book = q.Book;
                            }
                            break;
                    }
                    break;
                case CKTNKindOfEdit.CalvifenBook:
                case CKTNKindOfEdit.CalvifenReadOnly:
                    switch (act)
                    {
                        case CCalvifenEditAction.Edit_ReadOnly:
                            // Switches editing off or on through cpram. The default branch below
                            // edits only while ISEdit is true.
                            cpram.SetEditOnOff(false);
                            break;
                        case CCalvifenEditAction.Edit_ReadWrite:
                            cpram.SetEditOnOff(true);
                            break;
                        case CCalvifenEditAction.ReviveEditSetPage:      // Enter
                        case CCalvifenEditAction.ReviveEditSetBook:
                            ReviveScreen.Push(EditPg, Param, book);
                            break;
                        case CCalvifenEditAction.ToEditTabPosition:
                            // Entering tab or search mode uses the default sw and pushes a
                            // snapshot, which is restored on leaving.
                            ChangeKindOfCalvifenEdit(CKTNKindOfEdit.CalvifenTabPosition);
                            break;
                        case CCalvifenEditAction.ToEditSearchWord:
                            ChangeKindOfCalvifenEdit(CKTNKindOfEdit.CalvifenSearchWord);
                            break;
                        case CCalvifenEditAction.SearchWordForwardInPage:
                        case CCalvifenEditAction.SearchWordBackwardInPage:
                        case CCalvifenEditAction.SearchWordForwardInBook:
                        case CCalvifenEditAction.SearchWordBackwardInBook:
                        case CCalvifenEditAction.SearchWordForwardInBookHowMany:
                        case CCalvifenEditAction.SearchWordBackwardInBookHowMany:
                            CJumpInBook ActionInBook = new CJumpInBook();
                            EditPg = ActionInBook.ActionInJump(act, book, EditPg, cpram, WordForSearch);
                            break;
                        case CCalvifenEditAction.CurrentCell:
                        case CCalvifenEditAction.CurrentLine:
                        case CCalvifenEditAction.EndOfCurrentLine:
                        case CCalvifenEditAction.CurrentPage:
                        case CCalvifenEditAction.NextPage:
                        case CCalvifenEditAction.PrevPage:
                        case CCalvifenEditAction.NextLine:
                        case CCalvifenEditAction.PrevLine:
                        case CCalvifenEditAction.NextCell:           // かな１マス先のセルに移動
                        case CCalvifenEditAction.PrevCell:           // かな１マス手前のセルに移動
                        case CCalvifenEditAction.NextProblemPage:    // 次のページに出題ブロック有り
                        case CCalvifenEditAction.PrevProblemPage:    // その前のページに出題ブロック有り
                        case CCalvifenEditAction.SetLeftMargin:
                        case CCalvifenEditAction.SetRightMargin:
                        case CCalvifenEditAction.ClearLeftMargin:
                        case CCalvifenEditAction.ClearRightMargin:
                        case CCalvifenEditAction.ToDoublePage:
                        case CCalvifenEditAction.ToSinglePage:
                        case CCalvifenEditAction.MoveToNextWord:
                        case CCalvifenEditAction.MoveToPreviousWord:
                        case CCalvifenEditAction.TopPageInBook:
                        case CCalvifenEditAction.LastPageInBook:
                        case CCalvifenEditAction.TopOrLastPageInBook:
                        case CCalvifenEditAction.TopOrLastLineInPage:
                        case CCalvifenEditAction.EditPageToBook:
                        case CCalvifenEditAction.CurrentPageToEditPage:
                        case CCalvifenEditAction.JumpToProblemPageLine:
                        case CCalvifenEditAction.JumpToPageLineInStack:
                        case CCalvifenEditAction.JumpToPageLineOfChangeContent:
                            CJumpInBook ActionInBook2 = new CJumpInBook();
                            EditPg = ActionInBook2.ActionInJump(act, book, EditPg, cpram, ktnno);
                            break;
                        case CCalvifenEditAction.SearchNextPageLinePosition:
                            // Skipped for Page_Table and any mode ordered after it in PageMode.
                            // Otherwise the position before the jump is pushed so that it can be
                            // undone.
                            if (cpram.EditPageMode >= PageMode.Page_Table)
                            {
                                break;
                            }
                            ReviveScreen.Push(EditPg, Param, book);
                            SearchNextPageLinePosition();
                            break;
                        default:
                            // All remaining actions change content, so they need book mode (not
                            // read-only) with ISEdit true; otherwise the action is ignored without
                            // notice.
                            if (cpram.KindOfEdit != CKTNKindOfEdit.CalvifenReadOnly && cpram.ISEdit == true)
                            {
                                switch (act)
                                {
                                    //編集、カーソル減少系
                                    case CCalvifenEditAction.InsertCellInLine:
                                    case CCalvifenEditAction.InsertCellVarticallyInpage:
                                    case CCalvifenEditAction.InsertCellsToEndVarticallyOnCursor:
                                    case CCalvifenEditAction.DeleteCellVarticallyInPage:   // カーソルより先のマスを反対側に詰めて、ページの最終マスは消す
                                    case CCalvifenEditAction.DeleteCellInLine:
                                    case CCalvifenEditAction.DeleteTopCell_InsertCellOnCursor:
                                    case CCalvifenEditAction.DeletePreviousCellOnCursor:   // カーソルより手前の罫マスを消して、カーソル位置に空白マスを追加する
                                    case CCalvifenEditAction.DeleteCellsToTopVarticallyOnCursor:   // カーソル位置より先を１マス反対側へ縦方向移動する
                                    case CCalvifenEditAction.DeletePreviousCellVarticallyOnCursor: // 一つ前のマスを消して１マス反対側へ縦方向移動する
                                    case CCalvifenEditAction.DeleteAllEdelInPage:        // ページ内出題点を除去する
                                    case CCalvifenEditAction.DeleteCurrentEdelInPage:        // カーソル位置の出題点を除去する
                                    case CCalvifenEditAction.ClearLineFromCursorToEnd:
                                    case CCalvifenEditAction.ClearLineFromTopToCursor:
                                    case CCalvifenEditAction.ClearPage:
                                    case CCalvifenEditAction.ClearPageFromCursorToEnd:
                                    case CCalvifenEditAction.ClearPageFromCursorToBottom:
                                    case CCalvifenEditAction.ClearPageFromCursorLeftToEnd:
                                    case CCalvifenEditAction.ClearPageFromCursorRightToEnd:
                                    case CCalvifenEditAction.ShiftOneCellToRightOnCursor:
                                    case CCalvifenEditAction.ShiftRightFromCursorInPage:
                                    case CCalvifenEditAction.ShiftLeftFromCursorInPage:
                                    case CCalvifenEditAction.ShiftRightFromCursorToEndInPage:
                                    case CCalvifenEditAction.ShiftLeftFromCursorToEndInPage:
                                    case CCalvifenEditAction.DeleteCellFromTopToCursor:   
                                    case CCalvifenEditAction.SetExtendedDot:             // 拡張方向点を設定
                                    case CCalvifenEditAction.ClearExtendedDot:             // カーソル位置の拡張方向点を除去
                                    case CCalvifenEditAction.ClearExtendedDotsInLine:             // カーソル位置以降の拡張方向点を除去
                                    case CCalvifenEditAction.ClearAllExtendedDotsInPage:             // ページ内最終行以下の拡張方向点を除去
                                    case CCalvifenEditAction.EdelMoveToLeft:
                                    case CCalvifenEditAction.EdelMoveToTop:
                                    case CCalvifenEditAction.EdelMoveToRight:
                                    case CCalvifenEditAction.EdelMoveToBottom:
                                    case CCalvifenEditAction.EdelMoveLeft:
                                    case CCalvifenEditAction.EdelMoveUp:
                                    case CCalvifenEditAction.EdelMoveRight:
                                    case CCalvifenEditAction.EdelMoveDown:
                                    case CCalvifenEditAction.CallSystemLine:
                                    case CCalvifenEditAction.PopLine:
                                    case CCalvifenEditAction.PushPage:
                                    case CCalvifenEditAction.PopPage:
                                    case CCalvifenEditAction.EditPageReverse:
                                    case CCalvifenEditAction.SetVerticalLineLeft:
                                    case CCalvifenEditAction.SetVerticalLineRight:
                                    case CCalvifenEditAction.SetVerticalLineDouble:
                                    case CCalvifenEditAction.BackFace_OneChar:
                                    case CCalvifenEditAction.BackFace_CursorRight:
                                    case CCalvifenEditAction.BackFace_CursorLeft:
                                    case CCalvifenEditAction.SET_BackFace_VerticalLineFromCursor:
                                        // Page-only edits: set the flag, push a snapshot, then
                                        // CEditInPageOnly works on EditPg alone with ktnno as its
                                        // argument.
                                        AlreadyEdit = true;
                                        ReviveScreen.Push(EditPg, Param, book);
                                        EditPg = CalvifenEditInPageOnly.ActionInPage(act, EditPg, cpram, ktnno);
                                        break;

                                    // 文字列置換 2022/01/24
                                    case CCalvifenEditAction.SearchWordReplaceWord:
                                    case CCalvifenEditAction.SearchWordReplaceWordForwardInPage:
                                    case CCalvifenEditAction.SearchWordReplaceWordForward:
                                    case CCalvifenEditAction.SearchWordReplaceWordBackward:
                                    case CCalvifenEditAction.SearchWordReplaceWordBackwardInpage:
                                        AlreadyEdit = true;
                                        ReviveScreen.Push(EditPg, Param, book);
                                        CJumpInBook ReplaceInBook = new CJumpInBook();
                                        // Replace actions get the search and replace words joined
                                        // into one string with "a" between them; for example, "AB"
                                        // and "CD" become "ABaCD".
                                        EditPg = ReplaceInBook.ActionInJump(act, book, EditPg, cpram, WordForSearch +"a"+WordForReplace);
                                        break;

                                    //以下，段落系以上
                                    case CCalvifenEditAction.InsertLineInPageWithoutLastLine:
                                    case CCalvifenEditAction.InsertLineToNoteInPage:
                                    case CCalvifenEditAction.InsertLineToNoteInPageWithoutLastLine:     // 2ページ用
                                    case CCalvifenEditAction.InsertLineToNoteInBook:
                                    case CCalvifenEditAction.InsertLinesFromCursorToNextPage:
                                    case CCalvifenEditAction.InsertPage:
                                    case CCalvifenEditAction.InsertPageOnAutoMode:
                                    case CCalvifenEditAction.DeleteLineInPageWithoutLastLine:
                                    case CCalvifenEditAction.DeleteLineToNoteInPageWithoutLastLine:     // 2ページ用
                                    case CCalvifenEditAction.DeleteLineToNoteInPage:
                                    case CCalvifenEditAction.DeleteLineToNoteInBook:
                                    case CCalvifenEditAction.DeleteLineToNoteInBookStopToBottomSpaceline:
                                    case CCalvifenEditAction.DeletePage:
                                    case CCalvifenEditAction.DeletePageOnAutoMode:
                                    case CCalvifenEditAction.SetGuideLineBackFaceOfCenterInPage:
                                    case CCalvifenEditAction.SetGuideLineBackFaceOfCenterInProblem:
                                    case CCalvifenEditAction.SetGuideLineOfFixedNumberInPage:
                                    case CCalvifenEditAction.SetGuideLineOfFixedNumberInProblem:
                                    case CCalvifenEditAction.SetGuideLineOnlyWithP:
                                    case CCalvifenEditAction.SetGuideLineOfLineNumberInProblem:
                                    case CCalvifenEditAction.SetGuideLineOfLineNumberInPage:
                                    case CCalvifenEditAction.SetGuideLineOfItemsInProblem:
                                    case CCalvifenEditAction.SetGuideLineOfItemsInPage:
                                    case CCalvifenEditAction.SetGuideLineOfItemsOnFrameInPage:
                                    case CCalvifenEditAction.SetGuideLineOfItemsAndNotesInProblem:
                                    case CCalvifenEditAction.SetGuideLineOfItemsAndNotesInPage:
                                    case CCalvifenEditAction.SetGuideLineOfItemsAndNumberInProblem:
                                    case CCalvifenEditAction.SetGuideLineOfItemsAndNumberInPage:
                                    case CCalvifenEditAction.SetGuideLineOfItemsAndNumberAndNotesInProblem:
                                    case CCalvifenEditAction.SetGuideLineOfItemsAndNumberAndNotesInPage:
                                    case CCalvifenEditAction.SetGuideLineOfEikenInPage:
                                    case CCalvifenEditAction.ClearAllExtendedDotsInBook:
                                    case CCalvifenEditAction.ReformatToNewIndent:
                                    case CCalvifenEditAction.ExtraFormat_ChooseSelects:
                                    case CCalvifenEditAction.ExtraFormat_ChooseToi:
                                    case CCalvifenEditAction.ExtraFormat_FormatSelects:
                                    case CCalvifenEditAction.ExtraFormat_PlusEndLine:
                                    case CCalvifenEditAction.ExtraFormat_SimpleProblems:
                                    case CCalvifenEditAction.ExtraFormat_Zenvilia:
                                    case CCalvifenEditAction.ZenviliaReformat_Choices:
                                    case CCalvifenEditAction.PushLine:
                                    case CCalvifenEditAction.PopLineAfterInsertLine:
                                    case CCalvifenEditAction.WordsUpInPreviousLine:   // words up in previous line from next line
                                    case CCalvifenEditAction.WordsDownInNextLine: // words down in next line from current line
                                    case CCalvifenEditAction.WordsUpFromNextLine: // words up from next line
                                    case CCalvifenEditAction.EikenReformat_ChangeBlank:
                                    case CCalvifenEditAction.EikenReformat_Choices:
                                    case CCalvifenEditAction.EikenReformat_Speaker:
                                    case CCalvifenEditAction.EikenReformat_MovingProblem:
                                    case CCalvifenEditAction.EikenReformat_MakingSpacesForGuide:
                                    case CCalvifenEditAction.RinshouReformat_ChangeBlank:
                                    case CCalvifenEditAction.RinshouReformat_ChangeABC:
                                    case CCalvifenEditAction.RinshouReformat_Choices:
                                    case CCalvifenEditAction.QUALELIAReformat_Speaker:
                                    case CCalvifenEditAction.QUALELIAReformat_MovingProblem:
                                    case CCalvifenEditAction.GTECReformat_ChangeFrame:
                                    case CCalvifenEditAction.GTECReformat_Choices:
                                    case CCalvifenEditAction.GTECReformat_MovingProblem:
                                    case CCalvifenEditAction.GTECReformat_ChangeContinuedNumbers:
                                    case CCalvifenEditAction.TEAPReformat_MovingLinesInTopPage:
                                    case CCalvifenEditAction.TEAPReformat_DeletingLines:
                                    case CCalvifenEditAction.TEAPReformat_ToOnePage:
                                    case CCalvifenEditAction.IPa_ReformatChoices:
                                    case CCalvifenEditAction.IPa_ReformatMoveLines:
                                    case CCalvifenEditAction.GyouseiReformat_ChangeBlank:
                                    case CCalvifenEditAction.Reformat_RemoveMondai:
                                        // Line deletions first run Calvifen_StackLinePush on the
                                        // edit page, and only then is the snapshot taken.
                                        if (act==CCalvifenEditAction.DeleteLineInPageWithoutLastLine
                                            || act == CCalvifenEditAction.DeleteLineToNoteInPage
                                            || act == CCalvifenEditAction.DeleteLineToNoteInPageWithoutLastLine  // 2ページ用
                                            || act == CCalvifenEditAction.DeleteLineToNoteInBook
                                            || act == CCalvifenEditAction.DeleteLineToNoteInBookStopToBottomSpaceline)
                                        {
                                            EditPg = CalvifenEditInPageOnly.ActionInPage(CCalvifenEditAction.Calvifen_StackLinePush, EditPg, cpram, ktnno);
                                        }
                                        AlreadyEdit = true;
                                        ReviveScreen.Push(EditPg, Param, book);
                                        // Book-wide edits receive both the book and the edit page,
                                        // and the final argument is true for every action in this
                                        // group.
                                        EditPg = CalvifenEditInBook.ActionInBook(act, book, EditPg, cpram, true);
                                        break;

                                    // ページ行系
                                    case CCalvifenEditAction.ResetPageNumber:
                                    case CCalvifenEditAction.ResetContinuousPage:
                                    case CCalvifenEditAction.ClearFromCursorToEndInPageLines:
 	                                case CCalvifenEditAction.CopyFromCursorToEndInPageLines:
	                                case CCalvifenEditAction.CopyFromTopToCursorInPageLines:
	                                case CCalvifenEditAction.ClearFromTopToCursorInPagelines:
                                        // This break leaves only the inner switch, so in table
                                        // modes these page-line actions do nothing and do not even
                                        // set the edited flag.
                                        if (cpram.EditPageMode >= PageMode.Page_Table)
                                        {
                                            break;
                                        }
                                        AlreadyEdit = true;
                                        ReviveScreen.Push(EditPg, Param, book);
                                        CEditPageLineInBook CHPageLine = new CEditPageLineInBook();
                                        EditPg = CHPageLine.ActionInPageLines(act, book, EditPg, cpram, 0);
                                        break;

                                    // 試験
                                    case CCalvifenEditAction.ShiftForGuidelineInBook:
                                    case CCalvifenEditAction.ChangePageLineFromBottomToTop:
                                    case CCalvifenEditAction.SetLineNumberWithLInPageOnGuideLine:
                                    case CCalvifenEditAction.SetLineNumberInPageOnGuideLine:
                                    case CCalvifenEditAction.MakeNotesList:
                                    case CCalvifenEditAction.MakeNotesListOld:
                                    case CCalvifenEditAction.MakeNotesListAfterWord:
                                    case CCalvifenEditAction.MoveNotesToBelowPage:
                                    case CCalvifenEditAction.ReformatNotesList:
                                    case CCalvifenEditAction.ToUebOneLine:               // アンダーラインを点訳符（UEB）へ変更する
                                    case CCalvifenEditAction.ToUebToEndOfPage:               // アンダーラインを点訳符（UEB）へ変更する
                                    case CCalvifenEditAction.ToUebToEndOfBook:               // アンダーラインを点訳符（UEB）へ変更する
                                    case CCalvifenEditAction.ToUebToSpaceLine:               // アンダーラインを点訳符（UEB）へ変更する
                                    case CCalvifenEditAction.ToUebToProblem:               // アンダーラインを点訳符（UEB）へ変更する
                                    case CCalvifenEditAction.ContractUEBInOneLine:   // UEB縮約をOn行
                                    case CCalvifenEditAction.ContractUEBToSpaceLine: // UEB縮約を一つ以上空白行
                                    case CCalvifenEditAction.ContractUEBToEndOfPage: // UEB縮約をページ末
                                    case CCalvifenEditAction.ContractUEBToEndOfBook: // UEB縮約を本末
                                    case CCalvifenEditAction.ContractUEBToProblem:   // UEB縮約を出題
                                    case CCalvifenEditAction.SetPageLineOfItemFromTop:    // 項目行をOn行位置からページ上にセットする
                                    case CCalvifenEditAction.SetPageLineOfItemFromTopOrBottom:    // 項目行をOn行位置からページ上にセットする。P有はページの下にセットする
                                    case CCalvifenEditAction.SetPageLineOfNoteFromTopOrBottom:    // 文末参照行をアンダーラインから割付
                                    case CCalvifenEditAction.SetContentFromUnderline: // アンダーラインから見出し文字をセット
                                    case CCalvifenEditAction.ChangeLineFromBottomToTop:
                                        if (cpram.EditPageMode >= PageMode.Page_Table)
                                        {
                                            break;
                                        }
                                        AlreadyEdit = true;
                                        ReviveScreen.Push(EditPg, Param, book);
                                        CToolsOfExam SpecialContents = new CToolsOfExam();
                                        // A ktnno of 0 is passed as true, and any other value as
                                        // false.
                                        EditPg = SpecialContents.ActionInExam(act, book, EditPg, cpram, (ktnno == 0) ? true : false);
                                        break;

                                    case CCalvifenEditAction.ReviveEditClear:
                                        ReviveScreen.ClearHistory();
                                        break;
                                    case CCalvifenEditAction.ReviveEditContent:      // 最後の編集を消去
                                    case CCalvifenEditAction.ReviveEditHistory:
                                        AlreadyEdit =  true;
                                        CRevivePop oldpop = ReviveScreen.Pop(EditPg, Param, book);
                                        if (oldpop != null)
                                        {
                                            EditPg = oldpop.Page;
                                            cpram = oldpop.Pram;
                                            book = oldpop.Book;
                                        }
                                        break;
                                    case CCalvifenEditAction.ReviveHistoryOfHistory:     // 前の編集を消去　同じキー（y）で一つ前に戻る
                                    case CCalvifenEditAction.ReviveEditContentBack:
                                        AlreadyEdit = true;
                                        CRevivePop newpop = ReviveScreen.HistoryOfHistory(EditPg, Param, book);
                                        if (newpop != null)
                                        {
                                            EditPg = newpop.Page;
                                            cpram = newpop.Pram;
                                            book = newpop.Book;
                                        }
                                        break;
                                }
                            }
                            break;
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Changes the value of positionofcontentsandproblems.
        /// </summary>
        /// <param name="cpos">項目線のポジションの差。</param>
        /// <param name="ppos">出題線のポジションの差。</param>
        /// <returns></returns>
        public bool ChangePositionOfContentsAndProblems(int cpos, int ppos)
        {
            int curpg = 0;
            string line;
            if (cpram.AutoPage < 1)
            {
                return false;
            }
            if (cpos < 0 || ppos <0 )       // 正数で縮めるので負数だと拡げてしまう。調整を行うまでは行えない
            {
                return false;
            }
            curpg = cpram.CurPg;
            // The edit page is written back first, so the scan sees its current content.
            book.CopyPage(curpg, EditPg);
            int pos = cpos;
            for (int pg = 1; pg <= book.MaxPage(); pg++)
            {
                CPage pg2 = book.ClonePage(pg);
                if (Regex.Match(pg2.GetLineString(0), @"#[A-J]+\-#[A-J]+").Success)
                {
                    if (Regex.Match(pg2.GetLineString(0), @"#[A-J]+\-#A\s").Success)
                    {
                        pos = cpos;
                    }
                    if (Regex.IsMatch(pg2.GetLineString(1), @"\s{2}(\s{2}#[A-J]+[\s]?S\s\]N\)0\s|\s{2}\]N\)0\s|TB-#[A-J]+\s{2})"))
                    {
                        pos = ppos;
                    }
                    if (pos >= 1)
                    {
                        int ln = 0;
                        while ((line = pg2.GetLineString(++ln)) != null)
                        {
                            List<char> temp = new List<char>();
                            temp.AddRange(line.Skip(pos));
                            pg2.SetLineList(ln, temp);
                        }
                        book.CopyPage(pg, pg2);
                    }
                }
            }
            // The current page is reset to 1 and reloaded from the book, while the line and cell
            // in cpram keep their old values.
            EditPg = book.ClonePage(cpram.CurPg = 1);
            return true;
        }

        /// <summary>
        /// Gets the value of linefor_kana.
        /// </summary>
        /// <param name="pg">ページ番号。</param>
        /// <param name="ln">行番号。</param>
        /// <returns></returns>
        public string GetLineForKana(int pg, int ln)
        {
            // Returns the text between the margins, starting at LM with length RM minus LM. The
            // current page is read from EditPg so that unsaved edits show; other pages come from
            // the book.
            if (pg == cpram.CurPg)
            {
                return EditPg.GetLineString(ln, cpram.LM, cpram.RM - cpram.LM);
            }

            return book.GetLineString(pg, ln, cpram.LM, cpram.RM - cpram.LM);
        }

        /// <summary>
        /// Gets the value of currentline.
        /// </summary>
        /// <returns></returns>
        public string GetCurrentLine()
        {
            return EditPg.GetLineString(cpram.CurLn);
        }
        /// <summary>
        /// Sets the value of currentline.
        /// </summary>
        /// <param name="s">パラメータ。</param>
        public void SetCurrentLine(string s)
        {
            EditPg.SetLineString(cpram.CurLn, s);
        }
        /// <summary>
        /// Gets the value of currentextendedline.
        /// </summary>
        /// <returns></returns>
        public CExtendedLine GetCurrentExtendedLine()
        {
            return EditPg.GetLineExtended(cpram.CurLn);
        }
        /// <summary>
        /// Sets the value of currentextendedline.
        /// </summary>
        /// <param name="exl">ExtendedLine型のパラメータ。</param>
        public void SetCurrentExtendedLine(CExtendedLine exl)
        {
            // A null line is ignored.
            if (exl == null)
            {
                return;
            }
            EditPg.SetLineExtended(cpram.CurLn, exl);
        }

        /// <summary>
        /// Gets the current page.
        /// </summary>
        /// <returns></returns>
        public CPage GetCurrentPage()
        {
            return EditPg.Clone();
        }
        /// <summary>
        /// Sets the current page.
        /// </summary>
        /// <param name="cpg">RalveTor.CPage型のパラメータ。</param>
        public void SetCurrentPage(CPage cpg)
        {
            if (cpg == null)
            {
                return;
            }
            // A null page is ignored. Otherwise the page is copied onto the existing EditPg
            // through CopyOnPaperWindow instead of replacing the reference.
            EditPg.CopyOnPaperWindow(cpg);
        }

        /// <summary>
        /// Gets the value of readbrlflagforbrl.
        /// </summary>
        /// <returns></returns>
        public int ReadBrlFlagForBrl()
        {
            // Returns -1 when there is no edit page or the shared counter is above zero. Otherwise
            // it returns the braille flag of the cursor line.
            if (EditPg == null)
            {
                return -1;
            }
            if (BSflag() > 0)
            {
                return -1;
            }
            return EditPg.ReadBrlFlag(cpram.CurLn);
        }

        /// <summary>
        /// Gets the value of currentlinestringforbrl.
        /// </summary>
        /// <returns></returns>
        public string GetCurrentLineStringForBrl()
        {
            string ret = EditPg.GetLineString(cpram.CurLn);
            // The line's braille flag is set to 0 right after its text is read, so reading and
            // clearing happen together.
            EditPg.ReadBrlFlag(cpram.CurLn, 0);
            return ret;
        }

        /// <summary>
        /// Gets the value of currentlinelistforbrl.
        /// </summary>
        /// <returns></returns>
        public List<char> GetCurrentLineListForBrl()
        {
            List<char> list = EditPg.GetBrlLineList(cpram.CurLn);
            EditPg.ReadBrlFlag(cpram.CurLn, 0);
            return list;
        }

        /// <summary>
        /// Reads the value of flagforscreen.
        /// </summary>
        /// <param name="pl">ページ行を表すパラメータ。</param>
        /// <returns></returns>
        public int ReadFlagForScreen(int pl)
        {
            if (EditPg == null)
            {
                return -1;
            }
            if (BSflag() > 0)
            {
                return -1;
            }
            if ((pl / 100) == cpram.CurPg)
            {
                return EditPg.ReadFlag(pl % 100);
            }
            return book.ReadFlag(pl / 100, pl % 100);
        }

        /// <summary>
        /// Gets the value of linestringforscreen.
        /// </summary>
        /// <param name="pl">ページ行を表すパラメータ。</param>
        /// <returns></returns>
        public string GetLineStringForScreen(int pl)
        {
            string ret;
            int pg = pl / 100;
            int ln = pl % 100;
            if (pg == cpram.CurPg)
            {
                ret = EditPg.GetLineString(ln);
                // Reading a line clears its screen flag: on EditPg for the current page, or in the
                // book for any other page.
                EditPg.ReadFlag(ln, 0);
            }
            else
            {
                ret = book.GetLineString(pg, ln);
                book.ReadFlag(pg, ln, 0);
            }
            return ret;
        }

        /// <summary>
        /// Gets a value indicating whether linecrforscreen.
        /// </summary>
        /// <param name="pl">ページ行を表すパラメータ。</param>
        /// <returns></returns>
        public bool GetLineCrForScreen(int pl)
        {
            bool ret;
            int pg = pl / 100;
            int ln = pl % 100;
            if (pg == cpram.CurPg)
            {
                ret = EditPg.GetLineCR(ln);
                EditPg.ReadFlag(ln, 0);
            }
            else
            {
                ret = book.LineCR(pg, ln);
                book.ReadFlag(pg, ln, 0);
            }
            return ret;
        }
        /// <summary>
        /// Gets the value of linemodeforscreen.
        /// </summary>
        /// <param name="pl">ページ行を表すパラメータ。</param>
        /// <returns></returns>
        public CLineMode GetLineModeForScreen(int pl)
        {
            // For pages other than the current one, this returns the zero mode and clears no flag.
            CLineMode ret = 0;
            int pg = pl / 100;
            int ln = pl % 100;
            if (pg == cpram.CurPg)
            {
                ret = EditPg.GetLineMode(ln);
                EditPg.ReadFlag(ln, 0);
            }
            return ret;//bookはgetLineModeがない
        }

        /// <summary>
        /// Gets a value indicating whether edelinpage.
        /// </summary>
        /// <returns></returns>
        public bool EdelInEditPage()
        {
            return EditPg.Edel((string)null);
        }
        /// <summary>
        /// Gets the value of maxpageline.
        /// </summary>
        /// <param name="pg">ページ番号。</param>
        /// <returns></returns>
        public int MaxPageLine(int pg)
        {
            // Pages outside 1..MaxPage report 0 lines. The current page is counted on EditPg,
            // since it can differ from the book's copy.
            if (pg < 1)
            {
                return 0;
            }
            if (pg > book.MaxPage())
            {
                return 0;
            }
            if (pg == cpram.CurPg)
            {
                return EditPg.MaxLine();
            }
            return book.NthPage(pg).MaxLine();
        }
        /// <summary>
        /// Gets a value indicating whether currentpage_reverse.
        /// </summary>
        /// <returns></returns>
        public bool CurrentPage_Reverse()
        {
            return EditPg.PageReverse;
        }
        /// <summary>
        /// Sets a value indicating whether currentpage_reverse.
        /// </summary>
        /// <param name="br">表示を変更する際に使う文書表示用の変数。</param>
        /// <returns></returns>
        public bool CurrentPage_Reverse(bool br)
        {
            // Returns the value read back after setting it.
            EditPg.PageReverse = br;
            return EditPg.PageReverse;
        }

        /// <summary>
        /// Writes the edit page into the book. It works on clones of EditPg and cpram, so the live
        /// cursor and mode stay unchanged. A double page is split, with its left half written to
        /// CurPg and its right half to CurPg+1, each marked with the matching single mode.
        /// </summary>
        private bool BookToPageForSave()
        {
            CPage pg = EditPg.Clone();
            CCalvifenPram pram = cpram.Clone();
            if (pram.EditPageMode == PageMode.Page_Normal_Double || pram.EditPageMode == PageMode.Page_Table_Double)
            {
                // Example with 64 cells: the window is set with 0 and 32 and the page is written
                // to CurPg; then its left edge moves to 32 and the same page is written to
                // CurPg+1.
                pg.ChangeWidthOfPaperWindow(0, pram.Cell / 2);
                if (pram.EditPageMode == PageMode.Page_Normal_Double)
                {
                    pram.EditPageMode = pg.PgMode = PageMode.Page_Normal;
                }
                if (pram.EditPageMode == PageMode.Page_Table_Double)
                {
                    pram.EditPageMode = pg.PgMode = PageMode.Page_Table;
                }
                // Halved here so that the left edge used for the second half equals the
                // single-page width.
                pram.Cell /= 2;
                pram.CurCl = pram.LM;
                pram.CurLn = pram.AutoPage;
                book.CopyPageOnPaperWindow(pram.CurPg, pg);
                pg.ChangeLeftOfPaperWindow(pram.Cell);
                book.CopyPageOnPaperWindow(pram.CurPg + 1, pg);
            }
            else
            {
                // A single page is copied back whole.
                book.CopyPage(pram.CurPg, pg);
            }
            return true;
        }

        /// <summary>
        /// Clamps pg to 1..MaxPage and loads that page from the book into EditPg, resetting the
        /// cursor to line AutoPage and cell LM. It does not write EditPg back first, so edits on
        /// the old page are lost unless the caller stored them.
        /// </summary>
        private int Get_EditPg(int pg)
        {
            if (pg < 1)
            {
                pg = 1;
            }
            if (pg > book.MaxPage())
            {
                pg = book.MaxPage();
            }
            EditPg = book.ClonePage(cpram.CurPg = pg);
            cpram.CurLn = cpram.AutoPage;
            cpram.CurCl = cpram.LM;
            cpram.Cell = EditPg.Cell;
            cpram.Line = EditPg.Line;
            cpram.EditPageMode = EditPg.PgMode;
            cpram.Edel = EditPg.Edel((string)null);
            return cpram.CurPg;
        }

        /// <summary>
        /// Same load as Get_EditPg, but the cursor line and cell are kept.
        /// </summary>
        private int Get_EditPg_Keep_CellLine(int pg)
        {
            if (pg < 1)
            {
                pg = 1;
            }
            if (pg > book.MaxPage())
            {
                pg = book.MaxPage();
            }
            EditPg = book.ClonePage(cpram.CurPg = pg);
            cpram.Cell = EditPg.Cell;
            cpram.Line = EditPg.Line;
            cpram.EditPageMode = EditPg.PgMode;
            cpram.Edel = EditPg.Edel((string)null);
            return cpram.CurPg;
        }

        /// <summary>
        /// Stores EditPg into the book at the old page before switching, then loads the clamped
        /// page. Staying on the same page keeps both the cursor and EditPg as they are.
        /// </summary>
        private int Set_EditPg(int pg)
        {
            if (pg < 1)
            {
                pg = 1;
            }
            if (pg > book.MaxPage())
            {
                pg = book.MaxPage();
            }
            book.CopyPage(cpram.CurPg, EditPg);
            if (cpram.CurPg == pg)
            {
                return cpram.CurPg;
            }
            EditPg = book.ClonePage(cpram.CurPg = pg);
            cpram.CurLn = cpram.AutoPage;
            cpram.CurCl = cpram.LM;
            cpram.Cell = EditPg.Cell;
            cpram.Line = EditPg.Line;
            cpram.EditPageMode = EditPg.PgMode;
            cpram.Edel = EditPg.Edel((string)null);
            return cpram.CurPg;
        }

        /// <summary>
        /// Unlike the other loaders, a page past the end appends one new page: with 3 pages, pg 7
        /// adds page 4 and moves there. Only one page is added, however large pg is.
        /// </summary>
        private int Set_Position_Page(int pg)
        {
            if (pg < 1)
            {
                pg = 1;
            }
            if (pg > book.MaxPage())
            {
                book.AddPage();
                pg = book.MaxPage();
            }
            Set_EditPg(pg);
            return cpram.CurPg;
        }
        /// <summary>
        /// setpositionline
        /// </summary>
        /// <param name="ln">int</param>
        /// <returns>setpositionline</returns>
        private int Set_Position_Line(int ln)
        {
            // Clamps to 0..MaxLine-1; with 22 lines, 30 becomes 21.
            if (ln < 0)
            {
                ln = 0;
            }
            if (ln >= EditPg.MaxLine())
            {
                ln = EditPg.MaxLine() - 1;
            }
            cpram.CurLn = ln;
            return cpram.CurLn;
        }
        /// <summary>
        /// setpositioncell
        /// </summary>
        /// <param name="cl">int</param>
        /// <returns>setpositioncell</returns>
        private int Set_Position_Cell(int cl)
        {
            // Clamps to 0..Cell-1; with 32 cells, 40 becomes 31 and -2 becomes 0.
            if (cl < 0)
            {
                cl = 0;
            }
            if (cl >= EditPg.Cell)
            {
                cl = EditPg.Cell - 1;
            }
            cpram.CurCl = cl;
            return cpram.CurCl;
        }

        /// <summary>
        /// Saves the edit page and moves to the clamped page. With sw 1 on the last page, a page
        /// for which IsSpacesPage(AutoPage, false) holds is deleted through the book editor with a
        /// cloned parameter set, which leaves the live cursor alone. Get_EditPg then reloads from
        /// the book and clamps again, so after a deletion the new last page is loaded.
        /// </summary>
        private int Any_Page(int pg, int sw = 0)
        {
            if (pg < 1)
            {
                pg = 1;
            }
            if (pg > book.MaxPage())
            {
                pg = book.MaxPage();
            }
            Set_EditPg(pg);
            if (sw == 1 && pg == book.MaxPage())
            {
                if (EditPg.IsSpacesPage(cpram.AutoPage, false))
                {
                    EditPg = CalvifenEditInBook.ActionInBook(CCalvifenEditAction.DeletePageOnAutoMode, book, EditPg, cpram.Clone(), true);
                    if (pg < book.MaxPage())
                    {
                        pg = book.MaxPage();
                    }
                }
            }
            Get_EditPg(pg);
            return cpram.CurPg;
        }

        /// <summary>
        /// Gets the value of bsflag.
        /// </summary>
        /// <param name="sw">変更用のパラメータ。</param>
        /// <returns></returns>
        public long BSFlag(int sw = 0)
        {
            // sw 0 reads the counter; a positive sw increments it and a negative sw decrements it
            // atomically, and the value after the change is returned. Calls must come in pairs,
            // because readers return -1 while the count stays above zero.
            if (sw == 0)
            {
                return BSflag();
            }
            if (sw > 0)
            {
                System.Threading.Interlocked.Increment(ref ScreenBrail_Flag);
            }
            else
            {
                System.Threading.Interlocked.Decrement(ref ScreenBrail_Flag);
            }
            return BSflag();
        }

        /// <summary>
        /// Gets the value of bsflag.
        /// </summary>
        /// <returns></returns>
        public long BSflag()
        {
            // Interlocked.Read gives an atomic 64-bit read, even on platforms where plain long
            // reads are not atomic.
            return System.Threading.Interlocked.Read(ref ScreenBrail_Flag);
        }

        //文字列入力
        /// <summary>
        /// Editlines the specified string.
        /// </summary>
        /// <param name="s">文字列。</param>
        public void EditLine(string s)
        {
            // Null or empty input does nothing. Characters below space, such as CR or tab, are
            // dropped, and every other character goes through EditLine(int) with sw and Hand set
            // to 0.
            if (string.IsNullOrEmpty(s) == true)
            {
                return;
            }
            foreach (char c in s)
            {
                if (c >= ' ')
                {
                    EditLine(c);
                }
            }
        }

        /// <summary>
        /// Editlinedeletes this instance.
        /// </summary>
        public void EditLineDelete()
        {
            // Acts only when the cursor is in LM..RM-1. It steps one cell right and then sends
            // code 8, the backspace code, so the backspace is applied from the cell after the
            // original position.
            if (Param.CurCl < Param.LM || Param.CurCl >= Param.RM)
            {
                return;
            }
            Param.CurCl++;
            EditLine(8);
        }

        //文字入力

        /// <summary>
        /// Editlines the specified cx.
        /// </summary>
        /// <param name="cx">文字。</param>
        /// <param name="sw">変更用のパラメータ。</param>
        /// <param name="Hand">文字の元の位置。</param>
        /// <returns></returns>
        public int EditLine(int cx, int sw = 0, int Hand = 0)
        {
            // Returns Hand, the state the caller passes back with the next keystroke; it changes
            // only in book mode.
            CKTNKindOfEdit ActCalvifen = cpram.KindOfEdit;

            switch (ActCalvifen)
            {
                case CKTNKindOfEdit.CalvifenSearchWord:
                    if (cx == 13)
                    {
                        if (cpram.CurLn == 0)
                        {
                            cpram.CurLn = 1;
                            cpram.CurCl = cpram.LM;
                        }
                        else
                        {
                            ChangeKindOfCalvifenEdit(CKTNKindOfEdit.CalvifenBook, 1);
                        }
                    }
                    else
                    {
                        EditPg = CalvifenEditSearchWord.EditChar(book, EditPg, cpram, (char)cx);
                    }
                    break;

                case CKTNKindOfEdit.CalvifenRegisterChar:

                    // Every keystroke in this mode is snapshotted first, so each character is a
                    // separate undo step.
                    AlreadyEdit = true;
                    ReviveScreen.Push(EditPg, Param, book);

                    // Word-wrap modes are turned into their in-line forms, and they stay that way
                    // after the call.
                    if (cpram.EditMode == EditMode.Edit_InsertWordWrapWrite)
                    {
                        cpram.EditMode = EditMode.Edit_InsertWriteInLine;
                    }
                    if (cpram.EditMode == EditMode.Edit_OverWordWrapWrite)
                    {
                        cpram.EditMode = EditMode.Edit_OverWriteInLine;
                    }

                    // At the left margin, overwrite is forced for this one character, and editword
                    // restores the mode afterwards.
                    EditMode editword = cpram.EditMode;
                    if (cpram.CurCl == cpram.LM)
                    {
                        cpram.EditMode = EditMode.Edit_OverWriteInLine;
                    }

                    EditPg = CalvifenEditLine.EditChar(book, EditPg, cpram, (char)cx, sw);
                    cpram.EditMode = editword;
                    break;

                case CKTNKindOfEdit.CalvifenBook:
                    // Book mode ignores input unless ISEdit is true; read-only and tab modes reach
                    // the end of the switch without any edit.
                    if (cpram.ISEdit == true)
                    {
                        AlreadyEdit = true;
                        ReviveScreen.Push(EditPg, Param, book);
                        // Code 8 with sw 10: if the cursor is at or after LM, step right unless at
                        // RM, then apply code 8 in insert word-wrap mode and restore the mode.
                        // Before LM nothing changes, although a snapshot has already been pushed.
                        if (cx == 8 && sw == 10)
                        {
                            if (cpram.CurCl >= cpram.LM)
                            {
                                if (cpram.CurCl < cpram.RM)
                                {
                                    cpram.CurCl++;
                                }
                                EditMode BrlInsertMode = cpram.EditMode;
                                cpram.EditMode = EditMode.Edit_InsertWordWrapWrite;
                                EditPg = CalvifenEditLine.EditChar(book, EditPg, cpram, (char)cx, sw);
                                cpram.EditMode = BrlInsertMode;
                                break;
                            }
                            break;
                        }
                        // Hand 0 writes the character directly. Hands 1 and 2 build one cell from
                        // two keystrokes with the CChangeBrailleLine helpers, and any character
                        // that IsLeftRightChar accepts resets Hand to 0 and is written directly.
                        switch (Hand)
                        {
                            case 0:
                                EditPg = CalvifenEditLine.EditChar(book, EditPg, cpram, (char)cx, sw);
                                break;
                            case 1:
                                if (Change_BrlLine.IsLeftRightChar((char)cx) == true)
                                {
                                    Hand = 0;

                                    EditPg = CalvifenEditLine.EditChar(book, EditPg, cpram, (char)cx, sw);
                                    break;
                                }
                                if (Change_BrlLine.IsLeftChar((char)cx) == false)
                                {
                                    // A character that IsLeftChar rejects is converted with
                                    // GetChar123From456 before it is written.
                                    cx = Change_BrlLine.GetChar123From456((char)cx);
                                }
                                EditPg = CalvifenEditLine.EditChar(book, EditPg, cpram, (char)cx, sw);
                                // Hand becomes 2, and the cursor steps back one cell unless it is
                                // at or before LM, so the second keystroke lands on the same cell.
                                Hand = (Hand == 1) ? 2 : 1;
                                if (cpram.CurCl <= cpram.LM)
                                {
                                    break;
                                }
                                cpram.CurCl--;
                                break;
                            case 2:
                                if (Change_BrlLine.IsLeftRightChar((char)cx) == true)
                                {
                                    Hand = 0;
                                    EditPg = CalvifenEditLine.EditChar(book, EditPg, cpram, (char)cx, sw);
                                    break;
                                }
                                // With the cursor outside the margins, only the state toggles back
                                // to 1 and nothing is written.
                                if (cpram.CurCl < cpram.LM || cpram.CurCl >= cpram.RM)
                                {
                                    Hand = (Hand == 1) ? 2 : 1;
                                    break;
                                }
                                // The cell at the cursor is read (the default character if the
                                // line is shorter), deleted, merged with the converted key by
                                // GetCharFrom123_123 and written back, and Hand returns to 1.
                                char Anotherline = EditPg.GetBrlLine(cpram.CurLn).Skip(cpram.CurCl).FirstOrDefault();
                                EditPg = CalvifenEditInPageOnly.ActionInPage(CCalvifenEditAction.DeleteCellInLine, EditPg, cpram, 0);
                                if (Change_BrlLine.IsLeftChar((char)cx) == false)
                                {
                                    cx = Change_BrlLine.GetChar123From456((char)cx);
                                }
                                Anotherline = Change_BrlLine.GetCharFrom123_123(Anotherline, (char)cx);
                                EditPg = CalvifenEditLine.EditChar(book, EditPg, cpram, Anotherline, sw);
                                Hand = (Hand == 1) ? 2 : 1;
                                break;
                        }
                    }
                    break;
            }
            return Hand;
        }

        /// <summary>
        /// Gets the value of brlnumberstring.
        /// </summary>
        /// <param name="n">パラメータの数。</param>
        /// <param name="blen">パラメータの長さ。</param>
        /// <returns></returns>
        private string GetBrlNumberString(int n, bool blen = true)
        {
            List<char> line = new List<char>();
            // Formats n with two digits when blen is true, maps '0' to 'J' and every other digit
            // up by 0x10 ('1' to 'A'), then prefixes '#'. So 7 gives "#JG" with blen and "#G"
            // without.
            foreach (char c in (blen ? string.Format("{0:00}", n) : string.Format("{0}", n)).Select(d => (d == '0') ? 'J' : (char)(d + 0x10)))
            {
                line.Add(c);
            }
            line.Insert(0, '#');
            return new string(line.ToArray());
        }

        /// <summary>
        /// Nabccs the toes the number of br let.
        /// </summary>
        /// <param name="sn">文字列。</param>
        /// <returns></returns>
        private int Nabcc_ToNumber(string sn)
        {
            // A string that does not start with '#' gives -1, and First throws on an empty string.
            // Letters are read up to the first character not in s_number: "#BE" gives 25, "#AJ3"
            // gives 10, and "#" alone gives 0.
            if (sn.First() != '#')
            {
                return -1;
            }
            int n = 0;
            foreach (char c in sn.Skip(1))
            {
                int d = s_number.IndexOf(c);
                if (d < 0)
                {
                    break;
                }
                n = (n * 010) + d;
            }
            return n;
        }

        /// <summary>
        /// Numbers the toes the nabccfr om br let.
        /// </summary>
        /// <param name="n">パラメータの数。</param>
        /// <returns></returns>
        private List<char> Number_ToNabcc(int n)
        {
            // Inverse of Nabcc_ToNumber: 0 gives "#J" and 25 gives "#BE". A negative n skips the
            // loop and yields an empty list without '#'.
            List<char> ret = new List<char>();
            if (n == 0)
            {
                ret.AddRange("#J");
                return ret;
            }
            while (n > 0)
            {
                ret.Insert(0, s_number[n % 010]);
                n /= 010;
            }
            if (ret.Count() > 0)
            {
                ret.Insert(0, '#');
            }
            return ret;
        }

        /// <summary>
        /// Moves the cursor to the next match of the page-line pattern after the cursor. The cursor
        /// must be on or after line AutoPage and within LM..RM, or false is returned at once. The
        /// current page is searched from the cell after the cursor, then later pages from line
        /// AutoPage, and the page where a match is found is loaded.
        /// </summary>
        private bool SearchNextPageLinePosition()
        {
            bool isError = true;
            if (cpram.CurLn < cpram.AutoPage)
            {
                return false;
            }
            if (cpram.CurCl < cpram.LM || cpram.CurCl > cpram.RM)
            {
                return false;
            }

            int foundCell = cpram.CurCl + 1;
            int foundLine = cpram.CurLn;
            int foundPage = cpram.CurPg;

            // The current page is stored in the book before Get_EditPg, which does not save it,
            // may load another page.
            book.CopyPage(cpram.CurPg, EditPg);
            // Matches ";P#" letters, whitespace and ";L#" letters, optionally with a "\O" token
            // between them, or ";L#" letters (optionally after "\O") that come right after a quote
            // and whitespace.
            Regex re = new Regex(@"(;P#[A-J]+\s;L#[A-J]+|;P#[A-J]+\s\\O\s;L#[A-J]+|(?<=""\s);L#[A-J]+|(?<=""\s)\\O\s;L#[A-J]+)");

            string line = string.Empty;
            // Starts as a failed match, so the success checks below fail if no line is read.
            Match foundMatch = re.Match(line);
            while ((line = EditPg.GetLineString(foundLine, cpram.LM, cpram.RM - cpram.LM)) != null)
            {
                if ((foundMatch = re.Match(line)).Success)
                {
                    while (foundMatch.Success)
                    {
                        // Match indexes are relative to LM because lines are read from LM. On the
                        // cursor line, matches starting no later than one cell after the cursor
                        // are skipped: with LM 2 and cursor 10, starts at cells 10 and 11 are
                        // skipped and 12 is taken. After that line foundCell is -1, so the first
                        // match on each later line is taken.
                        if (foundCell >= foundMatch.Index + cpram.LM)
                        {
                            foundMatch = foundMatch.NextMatch();
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    if (foundMatch.Success)
                    {
                        break;
                    }
                    foundLine++;
                    foundCell = -1;
                }
                else
                {
                    foundCell = -1;
                    ++foundLine;
                }
            }
            if (foundMatch.Success == true)
            {
                cpram.CurLn = foundLine;
                cpram.CurCl = foundMatch.Index + cpram.LM;
                return true;
            }
            CPage checkPage;
            // Later pages are cloned one by one until ClonePage returns null. On each, the search
            // starts at line AutoPage and takes the first match of a line.
            while ((checkPage = Book.ClonePage(foundPage = foundPage + 1)) != null)
            {
                foundLine = cpram.AutoPage;
                while ((line = checkPage.GetLineString(foundLine, cpram.LM, cpram.RM - cpram.LM)) != null)
                {
                    if ((foundMatch = re.Match(line)).Success)
                    {
                        break;
                    }
                    ++foundLine;
                }
                if (foundMatch.Success)
                {
                    break;
                }
            }
            if (foundMatch.Success)
            {
                // Get_EditPg loads the page and resets the cursor, which is then placed on the
                // match.
                Get_EditPg(foundPage);
                cpram.CurLn = foundLine;
                cpram.CurCl = foundMatch.Index + cpram.LM;
                return true;
            }

            // Only the guard checks at the top return false.
            return isError;
        }

        /// <summary>
        /// Switches the edit kind and returns the resulting kind. A request that the current kind
        /// does not allow leaves the kind unchanged.
        /// </summary>
        private CKTNKindOfEdit ChangeKindOfCalvifenEdit(CKTNKindOfEdit CalvifenEdit, int sw = 1)
        {
            switch (CalvifenEdit)
            {
                case CKTNKindOfEdit.CalvifenReadOnly:
                    if (cpram.KindOfEdit == CKTNKindOfEdit.CalvifenBook)
                    {
                        cpram.KindOfEdit = CKTNKindOfEdit.CalvifenReadOnly;
                    }
                    break;
                case CKTNKindOfEdit.CalvifenSearchWord:
                    if (cpram.KindOfEdit == CKTNKindOfEdit.CalvifenBook || cpram.KindOfEdit == CKTNKindOfEdit.CalvifenReadOnly)
                    {
                            ReviveScreen.Push(EditPg, Param, book);
                            cpram.KindOfEdit = CKTNKindOfEdit.CalvifenSearchWord;
                            cpram.CurLn = 0;
                            cpram.CurCl = 0;
                            cpram.LM = 0;
                            cpram.RM = cpram.Cell;
                            EditPg.ClearLine(0);
                            EditPg.ClearLine(1);
                    }
                    break;
                case CKTNKindOfEdit.CalvifenTabPosition:
                    if (cpram.KindOfEdit == CKTNKindOfEdit.CalvifenBook || cpram.KindOfEdit == CKTNKindOfEdit.CalvifenReadOnly)
                    {
                            ReviveScreen.Push(EditPg, Param, book);
                            cpram.KindOfEdit = CKTNKindOfEdit.CalvifenTabPosition;
                            cpram.CurLn = 1;
                            cpram.CurCl = 0;
                            cpram.LM = 0;
                            cpram.RM = cpram.Cell;
                            EditPg.ClearLine(0);
                            EditPg.ClearLine(1);
                            EditPg.SetLineString(0, "123456789A123456789B123456789C123456789D123456789E123456789F123456789G123456789H12");
                    }
                    break;
                case CKTNKindOfEdit.CalvifenBook:
                    switch (cpram.KindOfEdit)
                    {
                        case CKTNKindOfEdit.CalvifenReadOnly:
                            cpram.KindOfEdit = CKTNKindOfEdit.CalvifenBook;
                            break;
                        case CKTNKindOfEdit.CalvifenSearchWord:
                        case CKTNKindOfEdit.CalvifenTabPosition:
                            // With sw 1, the two input lines, with trailing spaces trimmed, become
                            // the search and replace words; tab mode passes 0 and keeps the old
                            // words.
                            if (sw == 1)
                            {
                                WordForSearch = EditPg.GetLineString(0).TrimEnd(' ');
                                WordForReplace = EditPg.GetLineString(1).TrimEnd(' ');
                            }
                            // The snapshot pushed on entering the mode is popped and replaces
                            // page, parameters and book, which also brings back KindOfEdit, the
                            // margins and the cursor from before entry.
                            CRevivePop oldpop = ReviveScreen.Pop(EditPg, Param, book);
                            EditPg = oldpop.Page;
                            cpram = oldpop.Pram;
                            book = oldpop.Book;
                            break;
                        default:
                            break;
                    }
                    break;
            }
            return cpram.KindOfEdit;
        }
    }
}
