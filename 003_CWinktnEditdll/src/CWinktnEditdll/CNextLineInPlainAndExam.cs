/*
 * Implements line movement for plain books and for exam books on top of CNextLine_Base. Each class
 * moves the cursor held in CCalvifenPram within a CPage, crosses pages through cbk.CopyPage and
 * cbk.ClonePage, and mostly returns the page through cpr.SetFromPage. NextLine first calls
 * GetNextLineLeftPositionForNotEmptyLine, which scans the body lines up to the cursor and leaves
 * the expected indent of the following line in Left_Position. It then compares the new line's
 * leading spaces with that indent and, depending on the result, has CEditInBook insert a line. The
 * exam class adds CheckPageLine pairing between pages, indent and note regexes, and a
 * Left_Position whose value bands (100 to 499, 500 and up) record which rule produced it, with the
 * column kept as the remainder mod 100.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RalveTor;

namespace CWinktnEditdll
{
    /// <summary>
    /// Handles the three Plain kinds. As the first Factory entry, it also receives any kind that no
    /// strategy claims.
    /// </summary>
    class CNextLineInPlain : CNextLine_Base
    {
        internal override bool IsMyName(CKindOfEditBook kn)
        {
            switch (kn)
            {
                case CKindOfEditBook.Plain:
                case CKindOfEditBook.Plain_Japanese:
                case CKindOfEditBook.Plain_English:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only a non-scrolling cursor is bounded: it cannot advance from BottomLine - 1 or below.
        /// With Scroll on, the answer is always true, and page limits are left to the move itself.
        /// </summary>
        internal override bool CheckMoveToNextLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            if (!cpr.Scroll)
            {
                if (cpr.CurLn >= edpg.BottomLine(cpr.CurLn) - 1)
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Moves the given cpr (ForwardLine passes a clone) to the following line if one exists,
        /// and returns the page it is on, or null.
        /// </summary>
        internal override CPage ExistNextLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            if (edpg == null)
            {
                return null;
            }
            if (cpr.CurLn < cpr.AutoPage)
            {
                return null;
            }
            // Inside the body, before BottomLine - 1, the move is a plain increment.
            if (cpr.CurLn < edpg.BottomLine(cpr.CurLn) - 1)
            {
                ++cpr.CurLn;
                return edpg;
            }
            else if (!cpr.Scroll)
            {
                if (cpr.CurLn >= edpg.MaxLine() - 1)
                {
                    return null;
                }
                ++cpr.CurLn;
                return edpg;
            }

            // With Scroll on, the cursor leaves the page only when a later page exists, PageFF is
            // false for this page, and StopAction does not block the next page's first body line.
            if (cpr.CurPg == cbk.MaxPage())
            {
                return null;
            }
            if (cbk.PageFF(cpr.CurPg))
            {
                return null;
            }
            if (Stops.StopAction(cbk.GetLineString(cpr.CurPg + 1,cpr.AutoPage,cpr.LM,cpr.RM - cpr.LM), cpr.KindOfEditBook))
            {
                return null;
            }

            cbk.CopyPage(cpr.CurPg, edpg);
            edpg = cbk.ClonePage(++cpr.CurPg);
            cpr.CurLn = cpr.AutoPage;
            // The column resets to the left margin on the new page.
            cpr.CurCl = cpr.LM;
            return cpr.SetFromPage(edpg, 0);

        }

        /// <summary>
        /// Advances the caller's cursor by one line, adding a page when it passes the last page
        /// with Scroll on. It then decides whether the new line simply continues or whether a line
        /// is inserted through CEditInBook.
        /// </summary>
        internal override CPage NextLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            bool wbCR;
            string strCL;
            // strCL is read before the cursor moves, so it holds the line being left.
            strCL = edpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            if (cpr.CurLn < cpr.AutoPage)
            {
                return SimpleNextLine(cbk, edpg, cpr);
            }
            int ldpst = 0;
            // This must run before the cursor moves. It scans lines AutoPage to CurLn of the
            // current page and sets Left_Position, which the branches below compare with and
            // overwrite.
            ldpst = GetNextLineLeftPositionForNotEmptyLine(cbk, edpg, cpr, 0);
            // The line-end flag is also taken from the line being left. When it is set, the new
            // line always gets InsertLineToNoteInBook, unless the stop check on a new first line
            // returns first.
            wbCR = edpg.GetLineCR(cpr.CurLn);
            // At BottomLine - 1 with Scroll off, neither branch runs, so the cursor stays on the
            // same line while the checks below still run against it.
            if (cpr.CurLn < edpg.BottomLine(cpr.CurLn) - 1)
            {
                ++cpr.CurLn;
            }
            else if (cpr.Scroll)
            {
                cbk.CopyPage(cpr.CurPg, edpg);
                // When the last page is reached with Scroll on, a page is appended, so this move
                // never fails for lack of pages.
                if (cpr.CurPg == cbk.MaxPage())
                {
                    cbk.AddPage();
                }
                ++cpr.CurPg;
                // PageFF of the page just left decides how the new page is obtained: true builds
                // it with InsertPageFromPreviousPageInfo, and false clones the stored page.
                if (cbk.PageFF(cpr.CurPg - 1))
                {
                    edpg = new CEditInBook().ActionInBook(CCalvifenEditAction.InsertPageFromPreviousPageInfo, cbk, edpg, cpr.Clone(), true);
                }
                else
                {
                    edpg = cbk.ClonePage(cpr.CurPg);
                }
                cpr.CurLn = cpr.AutoPage;
            }
            cpr.CurCl = cpr.LM;
            // On the first body line of a page, a StopAction hit leads to a page being inserted
            // from the previous page's info.
            if (cpr.CurLn == cpr.AutoPage && Stops.StopAction(cbk.GetLineString(cpr.CurPg, cpr.AutoPage, cpr.LM, cpr.RM - cpr.LM), cpr.KindOfEditBook))
            {
                return cpr.SetFromPage(new CEditInBook().ActionInBook(CCalvifenEditAction.InsertPageFromPreviousPageInfo, cbk, edpg, cpr.Clone(), true), 0);
            }
            if (wbCR)
            {
                return cpr.SetFromPage(edpg = new CEditInBook().ActionInBook(CCalvifenEditAction.InsertLineToNoteInBook, cbk, edpg, cpr.Clone(), true), 0);
            }
            string strNL = edpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);

            // A blank new line is returned as is, without SetFromPage, and Left_Position keeps the
            // value from the scan.
            if (string.IsNullOrWhiteSpace(strNL))
            {
                return edpg;
            }
            // A new line that IsOnlyOneLine accepts leads to InsertLineToNoteInBook.
            if (Stops.IsOnlyOneLine(strNL))
            {
                return cpr.SetFromPage(edpg = new CEditInBook().ActionInBook(CCalvifenEditAction.InsertLineToNoteInBook, cbk, edpg, cpr.Clone(), true), 0);
            }
            // ndpst counts the new line's leading spaces; for example, "   abc" gives 3.
            int ndpst = strNL.TakeWhile((char c) => c == ' ').Count();
            // After a blank current line, the new line's indent becomes the reference and nothing
            // is inserted.
            if (string.IsNullOrWhiteSpace(strCL))
            {
                base.Left_Position = ndpst;
                return cpr.SetFromPage(edpg, 0);
            }
            int cdpst = strCL.TakeWhile((char c) => c == ' ').Count();
            // Only current lines indented by 4 or more spaces are compared. The new line must
            // match either the current indent or the scanned ldpst, otherwise a line is inserted.
            // For example, with current indent 4 and ldpst 2, a new indent of 4 continues and a
            // new indent of 6 inserts.
            if (cdpst >= 4)
            {
                if (cdpst == ndpst || ldpst == ndpst)
                {
                    Left_Position = ndpst;
                    return cpr.SetFromPage(edpg, 0);
                }
                else
                {
                    return cpr.SetFromPage(edpg = new CEditInBook().ActionInBook(CCalvifenEditAction.InsertLineToNoteInBook, cbk, edpg, cpr.Clone(), true), 0);
                }
            }
            // A current line indented by fewer than 4 spaces continues without comparison.
            return cpr.SetFromPage(edpg, 0);
        }

        /// <summary>
        /// Moves by MaxLine only, with no stop checks. On the last line with Scroll off, the cursor
        /// stays but the column still resets to LM.
        /// </summary>
        internal override CPage SimpleNextLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            if (cpr.CurLn < edpg.MaxLine() - 1)
            {
                ++cpr.CurLn;
            }
            else
            {
                if (cpr.Scroll)
                {
                    cbk.CopyPage(cpr.CurPg, edpg);
                    // Leaving the last page appends a new page first.
                    if (cpr.CurPg == cbk.MaxPage())
                    {
                        cbk.AddPage();
                    }
                    edpg = cbk.ClonePage(++cpr.CurPg);
                    cpr.CurLn = cpr.AutoPage;
                }
            }
            cpr.CurCl = cpr.LM;
            return cpr.SetFromPage(edpg, 0);

        }

        /// <summary>
        /// Builds a list with one expected indent per body line, from AutoPage to CurLn, and
        /// returns the last entry. Each entry depends on the one before it, so the scan always
        /// starts at AutoPage.
        /// </summary>
        protected override int GetNextLineLeftPositionForNotEmptyLine(CBook cbk, CPage edpg, CCalvifenPram cpr, int bpgsw = 0)
        {
            // The reset comes first so that an early return leaves no stale value. The recursive
            // call below also passes its result back through this field.
            this.Left_Position = 0;

            if (cpr.CurLn < cpr.AutoPage)
            {
                return 0;
            }
            string cL = edpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            // An empty current line, as distinct from one made of spaces, takes
            // GetNextLinePosition(0) without any scanning.
            if (string.IsNullOrEmpty(cL))
            {
                return this.Left_Position = cpr.GetNextLinePosition(0);
            }
            List<int> ldialist = new List<int>();
            // Seeding happens only when bpgsw is 0, on pages after the first, and when the current
            // line starts with more than 2 spaces. In that case the previous page's last body line
            // is scanned with bpgsw 1, which stops further recursion, and its result becomes the
            // first list entry.
            if (bpgsw == 0 && cpr.CurPg > 1)
            {
                if (cL.TakeWhile<char>((char c) => c == ' ').Count() > 2)
                {
                    CCalvifenPram n = cpr.Clone();
                    n.CurPg = cpr.CurPg - 1;
                    CPage m = cbk.ClonePage(n.CurPg);
                    n.CurLn = m.BottomLine() - 1;
                    GetNextLineLeftPositionForNotEmptyLine(cbk, m, n, 1);
                    ldialist.Add(this.Left_Position);
                    // Left_Position is cleared after the recursive result has been read; the final
                    // assignment below sets it again.
                    base.Left_Position = 0;
                }
            }
            for (int i = cpr.AutoPage - 1; ++i <= cpr.CurLn;)
            {
                cL = edpg.GetLineString(i, cpr.LM, cpr.RM - cpr.LM);
                // Blank lines and IsOnlyOneLine lines reset the expectation to 0.
                if (string.IsNullOrWhiteSpace(cL))    //空行
                {
                    ldialist.Add(0);
                }
                else if (Stops.IsOnlyOneLine(cL))
                {
                    ldialist.Add(0);
                }
                else
                {
                    int ldpst = cL.TakeWhile<char>((char c) => c == ' ').Count();
                    if (ldialist.Count() > 0)
                    {
                        int lastldpst = ldialist.Last();
                        // After an entry of 4 or more, an equal indent is kept as is, and any
                        // other indent is mapped by GetNextLinePosition. For example, after 4, an
                        // indent of 4 adds 4 and an indent of 2 adds GetNextLinePosition(2).
                        if (lastldpst >= 4)
                        {
                            ldialist.Add(lastldpst == ldpst ? ldpst : cpr.GetNextLinePosition(ldpst));
                        }
                        else
                        {
                            ldialist.Add(cpr.GetNextLinePosition(ldpst));
                        }
                    }
                    else
                    {
                        ldialist.Add(cpr.GetNextLinePosition(ldpst));
                    }
                }
            }
            // The early return guarantees CurLn >= AutoPage, so the loop adds at least one entry
            // and the list is not empty here.
            this.Left_Position = ldialist.Last();
            return ldialist.Last();

        }

        /// <summary>
        /// Turns the stored relative indent into a column by adding the left margin; for example,
        /// LM 3 and Left_Position 4 give 7.
        /// </summary>
        internal override int LeftPosition(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            return cpr.LM + Left_Position;
        }

        /// <summary>
        /// Moving up is allowed from any line below AutoPage. From the AutoPage line itself, it is
        /// allowed only onto an earlier page, and only with Scroll on.
        /// </summary>
        internal override bool CheckMoveToPreviousLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            if (cpr.CurLn < cpr.AutoPage)
            {
                return false;
            }
            if (cpr.CurLn > cpr.AutoPage)
            {
                return true;
            }
            if (cpr.CurPg == 1)
            {
                return false;
            }
            if (!cpr.Scroll)
            {
                return false;
            }

            return true;
        }

        internal override CPage PreviousLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            if (cpr.CurLn < cpr.AutoPage)
            {
                return edpg;
            }
            if (cpr.CurLn == cpr.AutoPage)
            {
                if (cpr.CurPg == 1)
                {
                    return edpg;
                }
                // The current page is stored before the switch, and the cursor goes to the
                // previous page's last body line, BottomLine() - 1.
                cbk.CopyPage(cpr.CurPg, edpg);
                edpg = cbk.ClonePage(--cpr.CurPg);
                cpr.CurLn = edpg.BottomLine() - 1;
            }
            else
            {
                --cpr.CurLn;
            }

            string cl = edpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            // On a blank line the column goes to LM. Otherwise the column starts at RM and is
            // pulled left over trailing spaces.
            if (string.IsNullOrWhiteSpace(cl))
            {
                cpr.CurCl = cpr.LM;
            }
            else
            {
                cpr.CurCl = cpr.RM;
                // This applies only when the line ends with a space. The last character is
                // skipped, and each further trailing space moves CurCl one step left. For example,
                // RM 30 and a line ending in "x   " give 28.
                if (cl.LastOrDefault<char>() == ' ')
                {
                    foreach (char c in cl.Reverse().Skip(1))
                    {
                        if (c == ' ')
                        {
                            --cpr.CurCl;
                        }
                        else
                        {
                            // If the first non-space character found is '4', Period - 1 is added
                            // back and the clamp below keeps CurCl at RM or less. For example,
                            // CurCl 28 with Period 3 gives 30.
                            if (c == '4')
                            {
                                cpr.CurCl += cpr.Period - 1;
                                break;
                            }
                            else
                            break;
                        }
                    }
                }
                if (cpr.CurCl > cpr.RM)
                {
                    cpr.CurCl = cpr.RM;
                }
            }
            return cpr.SetFromPage(edpg, 0);
        }

        /// <summary>
        /// Decides whether words from the next line may be pulled up into the current one. Each
        /// guard returns false, and a blank current line returns true. Otherwise, the next line's
        /// indent must equal the position the scan expects after this line.
        /// </summary>
        internal override bool CheckUpWordFromNextLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            if (edpg == null)
            {
                return false;
            }
            if (cpr.CurLn < cpr.AutoPage)
            {
                return false;
            }
            if (cpr.CurCl < cpr.LM || cpr.CurCl > cpr.RM)
            {
                return false;
            }
            if (edpg.GetLineCR(cpr.CurLn))
            {
                return false;
            }

            // The base page-crossing check applies here, so the Scroll, PageFF and StopAction
            // rules also govern pulling words across a page break.
            if (!CheckMoveToNextLineForDelHenshu(cbk, edpg, cpr))
            {
                return false;
            }
            // On a page with note lines, the line at BottomLine - 1 never receives words from
            // below.
            if (edpg.ExistNoteLine() && cpr.CurLn == edpg.BottomLine(cpr.CurLn) - 1)
            {
                return false;
            }

            string strCL = CurrentLine(edpg, cpr);
            if (string.IsNullOrWhiteSpace(strCL))
            {
                return true;
            }
            // ForwardLine works on a clone, so cpr still points at the current line when the scan
            // below runs.
            string strFL = ForwardLine(cbk, edpg, cpr);
            if (string.IsNullOrWhiteSpace(strFL))
            {
                return false;
            }
            if (Stops.IsOnlyOneLine(strFL))
            {
                return false;
            }
            int ldialw = strCL.TakeWhile((char c) => c == ' ').Count();
            int ldialf = strFL.TakeWhile((char c) => c == ' ').Count();

            // The current line's indent is passed as bpgsw. A nonzero value skips seeding from the
            // previous page, while 0 allows it. The scan also overwrites Left_Position.
            int cp = GetNextLineLeftPositionForNotEmptyLine(cbk, edpg, cpr, ldialw);
            if (ldialf != cp)
            {
                return false;
            }
            return true;
        } 
    }

    /// <summary>
    /// Handles the four Exam kinds and adds CheckPageLine tests, so that moves across a page break
    /// happen only between pages it accepts.
    /// </summary>
    class CNextLineInExam : CNextLine_Base
    {
        Regex ColonRGX = new Regex("^(.*?\\S\"1\\s|\\s{0,10};{0,1},{1,2}\\S+?3\\s)");

        /// <summary>
        /// These sequences are tested with Contains in CheckUpWordFromNextLine. In the next line
        /// they block the pull; in the current line they allow it when the indents differ.
        /// </summary>
        string[] Komidashi = { "\"1 ", ",- " };
        internal override bool IsMyName(CKindOfEditBook kn)
        {
            switch (kn)
            {
                case CKindOfEditBook.Exam:
                case CKindOfEditBook.Exam_Japanese:
                case CKindOfEditBook.Exam_English:
                case CKindOfEditBook.Exam_Math:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Unlike the plain version, with Scroll off the cursor never goes past BottomLine - 1.
        /// With Scroll on, the next page must also pass CheckPageLine against this page's row 0.
        /// </summary>
        internal override CPage ExistNextLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            if (edpg == null)
            {
                return null;
            }
            if (cpr.CurLn < cpr.AutoPage)
            {
                return null;
            }
            if (cpr.CurLn < edpg.BottomLine(cpr.CurLn) - 1)
            {
                ++cpr.CurLn;
                return edpg;
            }
            else if (!cpr.Scroll)
            {
                return null;
            }

            if (cpr.CurPg == cbk.MaxPage())
            {
                return null;
            }
            if (cbk.PageFF(cpr.CurPg))
            {
                return null;
            }
            if (!Stops.CheckPageLine(edpg.GetLineString(0), cbk.GetLineString(cpr.CurPg + 1, 0)))
            {
                return null;
            }
            if (Stops.StopAction(cbk.GetLineString(cpr.CurPg + 1,cpr.AutoPage,cpr.LM,cpr.RM - cpr.LM), cpr.KindOfEditBook))
            {
                return null;
            }


            cbk.CopyPage(cpr.CurPg, edpg);
            edpg = cbk.ClonePage(++cpr.CurPg);
            cpr.CurLn = cpr.AutoPage;
            cpr.CurCl = cpr.LM;
            return cpr.SetFromPage(edpg, 0);
        }

        internal override bool CheckMoveToNextLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            if (!cpr.Scroll)
            {
                if (cpr.CurLn >= edpg.BottomLine(cpr.CurLn) - 1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Bounded by BottomLine rather than MaxLine. With Scroll off it may still step into lines
        /// up to MaxLine - 1. With Scroll on it crosses pages, appending one after the last,
        /// without CheckPageLine or stop checks.
        /// </summary>
        internal override CPage SimpleNextLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            if (cpr.CurLn < edpg.BottomLine(cpr.CurLn) - 1)
            {
                ++cpr.CurLn;
            }
            else
            {
                if (cpr.Scroll)
                {
                    cbk.CopyPage(cpr.CurPg, edpg);
                    if (cpr.CurPg == cbk.MaxPage())
                    {
                        cbk.AddPage();
                    }
                    edpg = cbk.ClonePage(++cpr.CurPg);
                    cpr.CurLn = cpr.AutoPage;
                }
                else if (cpr.CurLn < edpg.MaxLine() - 1)
                {
                    ++cpr.CurLn;
                }
            }
            cpr.CurCl = cpr.LM;
            return cpr.SetFromPage(edpg, 0);
        }

        /// <summary>
        /// Follows the same flow as the plain version, but uses the exam scan with its banded
        /// Left_Position. After the move, the page-pairing and stop checks, the line-end flag, and
        /// the indent and note patterns decide whether a line is inserted.
        /// </summary>
        internal override CPage NextLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            bool wbCR;
            string strCL;
            if (cpr.CurLn < cpr.AutoPage)
            {
                return SimpleNextLine(cbk, edpg, cpr);
            }
            wbCR = edpg.GetLineCR(cpr.CurLn);
            // Both the flag and strCL come from the line being left, before the scan and the move.
            strCL = CurrentLine(edpg, cpr);

            int ldpst = 0;
            // This call uses bpgsw 0, so on later pages the scan may seed from the previous page.
            // It returns the column (Left_Position % 100), while Left_Position keeps the band.
            ldpst = GetNextLineLeftPositionForNotEmptyLine(cbk, edpg, cpr);

            if (cpr.CurLn < edpg.BottomLine(cpr.CurLn) - 1)
            {
                ++cpr.CurLn;
            }
            else if (cpr.Scroll)
            {
                cbk.CopyPage(cpr.CurPg, edpg);
                if (cpr.CurPg == cbk.MaxPage())
                {
                    cbk.AddPage();
                }
                ++cpr.CurPg;
                if (cbk.PageFF(cpr.CurPg - 1))
                {
                    edpg = new CEditInBook().ActionInBook(CCalvifenEditAction.InsertPageFromPreviousPageInfo, cbk, edpg, cpr.Clone(), true);
                }
                else
                {
                    edpg = cbk.ClonePage(cpr.CurPg);
                }
                cpr.CurLn = cpr.AutoPage;
            }
            cpr.CurCl = cpr.LM;
            string strNL = CurrentLine(edpg, cpr);

            // On the first body line of a page, if CheckPageLine does not pair it with the
            // previous page, a page is inserted from the previous page's info. This path returns
            // the page without SetFromPage.
            if (cpr.CurLn == cpr.AutoPage)
            {
                if (!Stops.CheckPageLine(cbk.GetLineString(cpr.CurPg - 1, 0), edpg.GetLineString(0)))
                {
                    edpg = new CEditInBook().ActionInBook(CCalvifenEditAction.InsertPageFromPreviousPageInfo, cbk, edpg, cpr.Clone(), true);
                    return edpg;
                }
                if (Stops.StopAction(edpg.GetLineString(cpr.AutoPage,cpr.LM,cpr.RM-cpr.LM), cpr.KindOfEditBook))
                {
                    edpg = new CEditInBook().ActionInBook(CCalvifenEditAction.InsertPageFromPreviousPageInfo, cbk, edpg, cpr.Clone(), true);
                    return cpr.SetFromPage(edpg, 0);

                }
            }
            // A set line-end flag on the line being left always leads to an inserted line at this
            // point.
            if (wbCR)
            {
                return cpr.SetFromPage(edpg = new CEditInBook().ActionInBook(CCalvifenEditAction.InsertLineToNoteInBook, cbk, edpg, cpr.Clone(), true), 0);
            }
            if (string.IsNullOrWhiteSpace(strNL))
            {
                return edpg;
            }

            // A new line that matches RgxIndent or is accepted by IsOnlyOneLine also gets an
            // inserted line.
            if (Stops.RgxIndent.Match(strNL).Success)
            {
                return cpr.SetFromPage(edpg = new CEditInBook().ActionInBook(CCalvifenEditAction.InsertLineToNoteInBook, cbk, edpg, cpr.Clone(), true), 0);
            }
            if (Stops.IsOnlyOneLine(strNL))
            {
                return cpr.SetFromPage(edpg = new CEditInBook().ActionInBook(CCalvifenEditAction.InsertLineToNoteInBook, cbk, edpg, cpr.Clone(), true), 0);
            }

            int ndpst = strNL.TakeWhile((char c) => c == ' ').Count();

            if (string.IsNullOrWhiteSpace(strCL))
            {
                base.Left_Position = ndpst;
                    return cpr.SetFromPage(edpg, 0);
            }
            int cdpst = strCL.TakeWhile((char c) => c == ' ').Count();
            // Order matters: a match with the scanned column wins first, then the band of
            // Left_Position decides. For example, after a scan leaves 503, only a new indent of 3
            // continues; any other indent reaches the insert inside the over-500 branch.
            if (ldpst == ndpst)
            {
                return cpr.SetFromPage(edpg, 0);
            }
            // Exactly 500 accepts any indent and stores it as the new reference.
            if (Left_Position == 500)
            {
                Left_Position = ndpst;
                return cpr.SetFromPage(edpg, 0);
            }
            if (Left_Position > 500)
            {
                if (Left_Position % 100 != ndpst)
                {
                    return cpr.SetFromPage(edpg = new CEditInBook().ActionInBook(CCalvifenEditAction.InsertLineToNoteInBook, cbk, edpg, cpr.Clone(), true), 0);
                }
                return cpr.SetFromPage(edpg, 0);
            }
            // In the 100 band, the new line continues only when it is indented 2 less than the
            // current line (for example, current 6 and new 4). Below 100, or from 200 up to 499,
            // the plain rule applies: 4 or more spaces and the same indent.
            if (Left_Position >= 100 && Left_Position < 200)
            {
                if (ndpst == cdpst - 2)
                {
                    Left_Position = ndpst;
                    return cpr.SetFromPage(edpg, 0);
                }
            }
            else
            {
                if (cdpst >= 4)
                {
                    if (cdpst == ndpst)
                    {
                        Left_Position = ndpst;
                        return cpr.SetFromPage(edpg, 0);
                    }
                }
            }
            // Every case not returned above ends with an inserted line.
            edpg = new CEditInBook().ActionInBook(CCalvifenEditAction.InsertLineToNoteInBook, cbk, edpg, cpr.Clone(), true);
            return cpr.SetFromPage(edpg, 0);

        }

        /// <summary>
        /// Runs the same scan as the plain class, but entries can carry bands. RgxIndent matches,
        /// RgxNotes matches (only on lines BelowNoteLineOrNote accepts) and other ColonRGX matches
        /// give 100 plus a column. A ColonRGX match ending in '1' gives 500, and lines that follow
        /// banded entries can give 200 or 500 plus a column. The caller gets the last entry modulo
        /// 100.
        /// </summary>
        protected override int GetNextLineLeftPositionForNotEmptyLine(CBook cbk, CPage edpg, CCalvifenPram cpr, int bpgsw = 0)
        {
            this.Left_Position = 0;
            if (cpr.CurLn < cpr.AutoPage)
            {
                return 0;
            }
            string cL = edpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            if (string.IsNullOrEmpty(cL))
            {
                return this.Left_Position=cpr.GetNextLinePosition(0);
            }
            List<int> ldialist = new List<int>();
            if (bpgsw == 0 && cpr.CurPg > 1)
            {
                // Seeding from the previous page happens only when CheckPageLine accepts that
                // page's row 0 together with this page's row 0.
                if (Stops.CheckPageLine(cbk.GetLineString(cpr.CurPg - 1, 0), edpg.GetLineString(0)))
                {
                    if (cL.TakeWhile<char>((char c) => c == ' ').Count() > 2)
                    {
                        CCalvifenPram n = cpr.Clone();
                        n.CurPg = cpr.CurPg - 1;
                        CPage m = cbk.ClonePage(n.CurPg);
                        n.CurLn = m.BottomLine() - 1;
                        GetNextLineLeftPositionForNotEmptyLine(cbk, m, n, 1);
                        ldialist.Add(this.Left_Position);
                        base.Left_Position = 0;
                    }
                }
            }
            for (int i = cpr.AutoPage - 1; ++i <= cpr.CurLn;)
            {
                cL = edpg.GetLineString(i, cpr.LM, cpr.RM - cpr.LM);
                if (string.IsNullOrWhiteSpace(cL))
                {
                    ldialist.Add(0);
                }
                else if (Stops.IsOnlyOneLine(cL))
                {
                    // Unlike the plain scan, an IsOnlyOneLine line records its own leading-space
                    // count instead of 0.
                    ldialist.Add(cL.TakeWhile((char c) => c == ' ').Count());
                }
                else
                {
                    Match match = Stops.RgxIndent.Match(cL);
                    if (match.Success)
                    {
                        // ch is the third character from the end of the match. When it is a space
                        // the column is the match end minus 3, otherwise minus 2. For example, a
                        // match at index 2 of length 6 with a space there gives 100 + 5 = 105.
                        char ch = Enumerable.Skip<char>(match.Value, match.Value.Length - 3).FirstOrDefault<char>();
                        ldialist.Add(100 + (match.Index + match.Value.Length - (ch == ' ' ? 3 : 2)));
                    }
                    else
                    {
                        match = Stops.RgxNotes.Match(cL);
                        if (match.Success && edpg.BelowNoteLineOrNote(i))
                        {
                            // The column is the end of the match, less one when the match ends
                            // with a space. For example, index 0 and length 4 ending in a space
                            // give 103.
                            ldialist.Add(100 + ((match.Value.LastOrDefault<char>() == ' ') ? (match.Index + match.Value.Length - 1) : (match.Index + match.Value.Length)));
                        }
                        else
                        {
                            match = ColonRGX.Match(cL);
                            if (match.Success)
                            {
                                // LastOrDefault with a predicate finds the last non-space
                                // character of the match.
                                if (match.Value.LastOrDefault<char>((char d) => (d != ' ')) == '1')
                                {
                                    ldialist.Add(500);
                                }
                                else
                                {
                                    // Any other ColonRGX match gives 100 + match.Index + 3; for
                                    // example, a match at index 1 gives 104.
                                    ldialist.Add(100 + match.Index + 3);
                                }
                            }
                            else
                            {
                                int ldpst = cL.TakeWhile<char>((char c) => c == ' ').Count();
                                if (ldialist.Count() > 0)
                                {
                                    int lastldpst = ldialist.Last<int>();
                                    // After exactly 500, any indent n becomes 500 + n. After 500 +
                                    // k, only an indent equal to k keeps 500 + k, and any other
                                    // indent falls back to GetNextLinePosition.
                                    if (lastldpst >= 500)
                                    {
                                        if ((lastldpst == 500))
                                        {
                                            ldialist.Add(500 + ldpst);
                                        }
                                        else
                                        {
                                            ldialist.Add((ldpst == (lastldpst % 100)) ? (500 + ldpst) : cpr.GetNextLinePosition(ldpst));
                                        }
                                    }
                                    else if (lastldpst >= 100)
                                    {
                                        // After an entry from 100 up to 499, an indent over 2 and
                                        // no deeper than that entry's column gives 200 + the
                                        // column. For example, after 106, an indent of 4 gives 206
                                        // and an indent of 2 gives GetNextLinePosition(2).
                                        ldialist.Add((ldpst > 2 && ldpst <= lastldpst % 100) ? (200 + lastldpst % 100) : cpr.GetNextLinePosition(ldpst));
                                    }
                                    else
                                    {
                                        ldialist.Add(cpr.GetNextLinePosition(ldpst));
                                    }
                                }
                                else
                                {
                                    ldialist.Add(cpr.GetNextLinePosition(ldpst));
                                }
                            }
                        }
                    }
                }
            }
            this.Left_Position = ldialist.Last();
            // Left_Position keeps the full banded value for NextLine and CheckUpWordFromNextLine,
            // while the return value is only the column; for example, 206 returns 6.
            return ldialist.Last() % 100;
        }


        internal override int LeftPosition(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            // The band is dropped before the margin is added; for example, LM 2 and Left_Position
            // 506 give 8.
            return cpr.LM + Left_Position % 100;
        }

        internal override bool CheckMoveToPreviousLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            if (cpr.CurLn < cpr.AutoPage)
            {
                return false;
            }
            if (cpr.CurLn > cpr.AutoPage)
            {
                return true;
            }
            if (cpr.CurPg == 1)
            {
                return false;
            }
            if (!cpr.Scroll)
            {
                return false;
            }
            // Across a page break, CheckPageLine must accept this page's row 0 together with the
            // previous page's row 0.
            if (!Stops.CheckPageLine(edpg.GetLineString(0), cbk.GetLineString(cpr.CurPg - 1, 0)))
            {
                return false;
            }

            return true;
        }

        internal override CPage PreviousLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            if (cpr.CurLn < cpr.AutoPage)
            {
                return edpg;
            }
            if (cpr.CurLn == cpr.AutoPage)
            {
                if (cpr.CurPg == 1)
                {
                    return edpg;
                }
                // If CheckPageLine does not pair the previous page with this one, the cursor stays
                // where it was and the page is returned unchanged.
                if (!Stops.CheckPageLine(cbk.GetLineString(cpr.CurPg - 1, 0), cbk.GetLineString(cpr.CurPg, 0)))
                {
                    return edpg;
                }
                cbk.CopyPage(cpr.CurPg, edpg);
                edpg = cbk.ClonePage(--cpr.CurPg);
                cpr.CurLn = edpg.BottomLine() - 1;
            }
            else
            {
                --cpr.CurLn;
            }

            string cl = edpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            if (string.IsNullOrWhiteSpace(cl))
            {
                cpr.CurCl = cpr.LM;
            }
            else
            {
                // The column is placed the same way as in the plain class: RM, pulled left over
                // trailing spaces, with the '4' adjustment and the clamp.
                cpr.CurCl = cpr.RM;
                if (cl.LastOrDefault<char>() == ' ')
                {
                    foreach (char c in cl.Reverse().Skip(1))
                    {
                        if (c == ' ')
                        {
                            --cpr.CurCl;
                        }
                        else
                        {
                            if (c == '4')
                            {
                                cpr.CurCl += cpr.Period - 1;
                                break;
                            }
                            else
                            break;
                        }
                    }
                }
                if (cpr.CurCl > cpr.RM)
                {
                    cpr.CurCl = cpr.RM;
                }
            }
            return cpr.SetFromPage(edpg, 0);
        }

        /// <summary>
        /// The exam version adds more refusals than the plain one: the last line of a page with
        /// note lines, a next page that CheckPageLine does not pair, indent or note patterns,
        /// IsOnlyOneLine on either line, and Komidashi sequences in the next line.
        /// </summary>
        internal override bool CheckUpWordFromNextLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            if (edpg == null)
            {
                return false;
            }
            if (cpr.CurLn < cpr.AutoPage)
            {
                return false;
            }
            if (cpr.CurCl < cpr.LM || cpr.CurCl > cpr.RM)
            {
                return false;
            }
            if (edpg.GetLineCR(cpr.CurLn))
            {
                return false;
            }

            if (edpg.ExistNoteLine() && cpr.CurLn == edpg.MaxLine() - 1)
            {
                return false;
            }

            if (!CheckMoveToNextLineForDelHenshu(cbk, edpg, cpr))
            {
                return false;
            }
            // Pulling from the next page's first body line needs a later page, a CheckPageLine
            // pairing, and no StopAction hit on that line.
            if (cpr.CurLn == edpg.BottomLine(cpr.CurLn) - 1)
            {
                if (cpr.CurPg == cbk.MaxPage())
                {
                    return false;
                }
                if (!Stops.CheckPageLine(cbk.GetLineString(cpr.CurPg , 0), cbk.GetLineString(cpr.CurPg + 1, 0)))
                {
                    return false;
                }
                if (Stops.StopAction(cbk.GetLineString(cpr.CurPg + 1, cpr.AutoPage, cpr.LM, cpr.RM - cpr.LM), cpr.KindOfEditBook))
                {
                    return false;
                }
            }


            string strCL = CurrentLine(edpg, cpr);
            if (string.IsNullOrWhiteSpace(strCL))
            {
                return true;
            }
            if (Stops.IsOnlyOneLine(strCL))
            {
                return false;
            }
            string strFL = ForwardLine(cbk, edpg, cpr);
            if (string.IsNullOrWhiteSpace(strFL))
            {
                return false;
            }
            if (Stops.IsOnlyOneLine(strFL))
            {
                return false;
            }
            if (Stops.RgxIndent.Match(strFL).Success)
            {
                return false;
            }
            // The note test passes the current line number to BelowNoteLineOrNote.
            if (Stops.RgxNotes.Match(strFL).Success && edpg.BelowNoteLineOrNote(cpr.CurLn))
            {
                return false;
            }
            bool match = false;
            // match holds the result of the last Contains call, so it ends true only if some
            // Komidashi entry appears in strFL.
            foreach (string tj in Komidashi)
            {
                if (match = strFL.Contains(tj))
                {
                    break;
                }
            }
            if (match)
            {
                return false;
            }
            bool ldpsw = false;
            int ldialw = strCL.TakeWhile<char>((char c) => c == ' ').Count();
            int ldialf = strFL.TakeWhile<char>((char c) => c == ' ').Count();
            // Equal indents of 3 or more always allow the pull, for example when both lines start
            // with 4 spaces.
            if (ldialw == ldialf && ldialw >= 3)
            {
                return true;
            }
            // The scan runs with bpgsw 0, so it may seed from the previous page. It also sets
            // Left_Position, which the next test reads.
            if (GetNextLineLeftPositionForNotEmptyLine(cbk, edpg, cpr, 0) == ldialf)
            {
                return true;
            }
            // When Left_Position is above 100 (a banded entry), a next line indented 2 less than
            // the current one is accepted.
            if (Left_Position > 100 && ldialf == ldialw - 2)
            {
                return true;
            }
            // With differing indents, a Komidashi sequence in the current line still allows the
            // pull; ldpsw keeps the result of the last Contains call.
            if (ldialw != ldialf)
            {
                match = false;
                foreach (string tj in Komidashi)
                {
                    if ((ldpsw = strCL.Contains(tj)))
                    {
                        break;
                    }
                }
                if (ldpsw)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
