/*
 * Implements the exam-book edit actions that convert EBAE text to UEB, contract UEB, build or move
 * note lists, and shift pages for a 40-cell layout; each class answers for one CCalvifenEditAction
 * through IsMyName, and JumpInBook just runs ActionInExam. The wider scopes reuse the narrower
 * ones: the space-line and page actions run the one-line action on each line, and the book actions
 * run the page action on every page from the cursor's page to MaxPage. Edits happen on cloned
 * pages that are written back with CopyPage before another page is cloned or the book is handed to
 * CNotesTools. CCalvifenPram carries the cursor (CurPg, CurLn, CurCl), the margins LM and RM, and
 * results back to the caller.
 */
using RalveTor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UCalvifenTranslate;
namespace CWinktnEditdll
{
    /// <summary>
    /// Converts the EBAE text of the cursor line, between LM and RM, into UEB; the other EBAE
    /// actions run it line by line.
    /// </summary>
    class CToolsOfExam_EBAEToUEBOneLine : CToolsOfExam_Base
    {
        internal override Boolean IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ToUebOneLine) return false;
            else return true;
        }
        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, Boolean bsw = true)
        {
            // Result stays false when the cursor is outside the editable area: before AutoPage,
            // past the last line, or outside the margins; each such case returns the page
            // untouched.
            cpr.Result = false;
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            if (cpr.CurLn >= cpg.MaxLine()) return cpg;
            if (cpr.CurCl < cpr.LM || cpr.CurCl > cpr.RM) return cpg;
            // From here Result is true even if the line is then left alone because
            // Stops.IsOnlyOneLine rejects it.
            cpr.Result = true;
            // Reads RM - LM cells starting at LM, so the indent counted below is relative to the
            // left margin.
            String str = cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            if (Stops.IsOnlyOneLine(str)) return cpg;
            Int32 indent = str.TakeWhile(c => c == ' ').Count();
            CEbaeToUeb ueb = new CEbaeToUeb();
            Int32 indent2 = indent;
            // For exam kinds of book an indented line takes its indent from the length of the
            // RgxIndent match, which can differ from the plain run of spaces; with no match the
            // space count is kept.
            if (indent2 > 0 && cpr.KindOfEditBook >= CKindOfEditBook.Exam)
            {
                Match m = Stops.RgxIndent.Match(str);
                indent2 = m.Success ? m.Value.Length : indent;
            }
            String ustr = ueb.ToUEB(str, indent2).TrimEnd(' ');
            // Fits when the converted text is no longer than RM - LM cells; e.g. LM 0, RM 40 and a
            // 38-character result are written in place.
            if (ustr.Length - cpr.RM + cpr.LM <= 0)
            {
                cpg.SetLineString(cpr.CurLn, ustr, cpr.LM);
                return cpg;
            }
            // Too long: the line is cleared and the text retyped through CEditLine in word-wrap
            // insert mode so the overflow flows onto the following lines.
            cpg.ClearLine(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            CEditLine el = new CEditLine();
            CCalvifenPram cpr2 = cpr.Clone();
            // The retyping copy uses the English variant of the book kind, Plain_English below
            // Exam and Exam_English otherwise; cpr itself keeps its settings.
            cpr2.KindOfEditBook = cpr.KindOfEditBook < CKindOfEditBook.Exam ? CKindOfEditBook.Plain_English : CKindOfEditBook.Exam_English;
            cpr2.EditMode = EditMode.Edit_InsertWordWrapWrite;
            // Characters go in last to first, each inserted at LM, so the line ends up in forward
            // order: inserting c, then b, then a at LM gives abc.
            foreach (Char c in ustr.Reverse())
            {
                cpr2.CurCl = cpr2.LM;
                cpg = el.EditChar(cbk, cpg, cpr2, c, 0);
            }
            return cpg;
        }
        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, Int32 jn = 0)
        {
            return ActionInExam(cbk, cpg, cpr);
        }
    }
    /// <summary>
    /// Converts consecutive lines from the cursor down to the first blank line, continuing on the
    /// next page when the page boundary check allows it.
    /// </summary>
    class CToolsOfExam_EBAEToUEBToSpaceLine : CToolsOfExam_Base
    {
        internal override Boolean IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ToUebToSpaceLine) return false;
            else return true;
        }
        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, Boolean bsw = true)
        {
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            // cpr2 keeps the starting position, because cpr is advanced line by line and page by
            // page and ends where the conversion stopped.
            CCalvifenPram cpr2 = cpr.Clone();
            cpr.CurCl = cpr.LM;
            CToolsOfExam_EBAEToUEBOneLine toUebOneLine = new CToolsOfExam_EBAEToUEBOneLine();
            String str = String.Empty;
            while (!String.IsNullOrWhiteSpace(str =
                cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM)))
            {
                // A line matching JpnToiRgx ends the run before it is converted.
                if (JpnToiRgx.Match(str).Success) break;
                // Passing cpr itself lets the one-line action read the current line and set
                // cpr.Result.
                cpg = toUebOneLine.ActionInExam(cbk, cpg, cpr);
                if (cpr.CurLn < cpg.MaxLine() - 1) { cpr.CurLn++; continue; }
                else
                {
                    cbk.CopyPage(cpr.CurPg, cpg);
                    if (!Stops.CheckPageLine(cbk.GetLineString(cpr.CurPg, 0),
                        cbk.GetLineString(cpr.CurPg + 1, 0))) break;
                    cpg = cbk.ClonePage(++cpr.CurPg);
                    // A new page resumes at AutoPage, the first line the actions accept.
                    cpr.CurLn = cpr.AutoPage;
                    continue;
                }
            }
            // When the run ended on another page, the start position is handed to PushPLC.
            if (cpr2.CurPg != cpr.CurPg) PushPLC(cpr2);
            return cpg;
        }
        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, Int32 jn = 0)
        {
            return ActionInExam(cbk, cpg, cpr);
        }
    }
    /// <summary>
    /// Converts every non-blank line from the cursor line to the end of the page.
    /// </summary>
    class CToolsOfExam_EBAEToUEBInPage : CToolsOfExam_Base
    {
        internal override Boolean IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ToUebToEndOfPage) return false;
            else return true;
        }
        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, Boolean bsw = true)
        {
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            CCalvifenPram cpr2 = cpr.Clone();
            cpr.CurCl = cpr.LM;
            // row starts one above the cursor because the loop condition pre-increments it; the
            // loop ends at the first null or empty line string.
            Int32 row = cpr.CurLn - 1;
            CToolsOfExam_EBAEToUEBOneLine toUebOneLine = new CToolsOfExam_EBAEToUEBOneLine();
            String str = String.Empty;
            while (!String.IsNullOrEmpty(str =
                cpg.GetLineString(++row, cpr.LM, cpr.RM - cpr.LM)))
            {
                // Whitespace-only lines are skipped here, whereas the space-line action stops on
                // them.
                if (!String.IsNullOrWhiteSpace(str))
                {
                    // A JpnToiRgx line and every non-blank line under it, up to the next blank
                    // line, stay unconverted; row then sits on that blank line, and the scan ends
                    // once it reaches MaxLine().
                    if (JpnToiRgx.Match(str).Success)
                    {
                        while (!String.IsNullOrWhiteSpace(str =
                            cpg.GetLineString(++row, cpr.LM, cpr.RM - cpr.LM))) ;
                        if (row < cpg.MaxLine()) continue;
                        else break;
                    }
                    // The one-line action works on cpr.CurLn, so the row is handed over through
                    // it.
                    cpr.CurLn = row;
                    cpg = toUebOneLine.ActionInExam(cbk, cpg, cpr);
                }
            }
            // Afterwards the cursor goes to the last line and cell reported by the base helpers.
            cpr.CurLn = LastLineInPage(cpg, cpr);
            cpr.CurCl = LastCellInLine(cpg, cpr);
            if (cpr2.CurPg != cpr.CurPg) PushPLC(cpr2);
            return cpg;
        }
        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, Int32 jn = 0)
        {
            return ActionInExam(cbk, cpg, cpr);
        }
    }
    /// <summary>
    /// Runs the page conversion on the cursor's page and on every later page up to MaxPage.
    /// </summary>
    class CToolsOfExam_EBAEToUEBInBook : CToolsOfExam_Base
    {
        internal override Boolean IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ToUebToEndOfBook) return false;
            else return true;
        }
        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, Boolean bsw = true)
        {
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            CCalvifenPram cpr2 = cpr.Clone();
            cpr.CurCl = cpr.LM;
            // The working page is saved first, since every page, the current one included, is
            // re-read from the book by ClonePage.
            cbk.CopyPage(cpr.CurPg, cpg);
            // page is pre-incremented, so the first pass handles cpr.CurPg from cpr.CurLn and
            // later pages from AutoPage.
            Int32 page = cpr.CurPg - 1;
            CToolsOfExam_EBAEToUEBInPage toUebInPage = new CToolsOfExam_EBAEToUEBInPage();
            while (++page <= cbk.MaxPage())
            {
                cpr.CurPg = page;
                cpg = cbk.ClonePage(page);
                cpg = toUebInPage.ActionInExam(cbk, cpg, cpr);
                // Each converted page is written back before the next is cloned; the last one is
                // also returned as cpg.
                cbk.CopyPage(cpr.CurPg, cpg);
                cpr.CurLn = cpr.AutoPage;
                cpr.CurCl = cpr.LM;
            }
            // The cursor ends on the last page handled, so PushPLC receives the start position
            // whenever that is a different page.
            cpr.CurLn = LastLineInPage(cpg, cpr);
            cpr.CurCl = LastCellInLine(cpg, cpr);
            if (cpr2.CurPg != cpr.CurPg) PushPLC(cpr2);
            return cpg;
        }
        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, Int32 jn = 0)
        {
            return ActionInExam(cbk, cpg, cpr);
        }
    }
    /// <summary>
    /// Inserts a note list through CNotesTools in the "auto" mode; the next two classes differ only
    /// in the mode string.
    /// </summary>
    class CToolsOfExam_MakeNotesList : CToolsOfExam_Base
    {
        internal override Boolean IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.MakeNotesList) return false;
            else return true;
        }
        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, Boolean bsw = true)
        {
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            // Only normal pages are handled; other page modes come back unchanged.
            if (cpg.PgMode != PageMode.Page_Normal) return cpg;
            // CNotesTools works on the book, so the page is saved before the call and re-read
            // after it.
            cbk.CopyPage(cpr.CurPg, cpg);
            new CNotesTools().InsertNoteList("auto", cbk, cpr.Clone(), bsw);
            return cpr.SetFromPage(cbk.ClonePage(cpr.CurPg), 0);
        }
        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, Int32 jn = 0)
        {
            return ActionInExam(cbk, cpg, cpr);
        }
    }
    /// <summary>
    /// Same flow as the note list action, passing "oldauto" to InsertNoteList.
    /// </summary>
    class CToolsOfExam_MakeNotesListOld : CToolsOfExam_Base
    {
        internal override Boolean IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.MakeNotesListOld) return false;
            else return true;
        }
        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, Boolean bsw = true)
        {
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            if (cpg.PgMode != PageMode.Page_Normal) return cpg;
            cbk.CopyPage(cpr.CurPg, cpg);
            new CNotesTools().InsertNoteList("oldauto", cbk, cpr.Clone(), bsw);
            return cpr.SetFromPage(cbk.ClonePage(cpr.CurPg), 0);
        }
        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, Int32 jn = 0)
        {
            return ActionInExam(cbk, cpg, cpr);
        }
    }
    /// <summary>
    /// Same flow, passing "autoafterword" to InsertNoteList.
    /// </summary>
    class CToolsOfExam_MakeNotesListAfterWord : CToolsOfExam_Base
    {
        internal override Boolean IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.MakeNotesListAfterWord) return false;
            else return true;
        }
        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, Boolean bsw = true)
        {
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            if (cpg.PgMode != PageMode.Page_Normal) return cpg;
            cbk.CopyPage(cpr.CurPg, cpg);
            new CNotesTools().InsertNoteList("autoafterword", cbk, cpr.Clone(), bsw);
            return cpr.SetFromPage(cbk.ClonePage(cpr.CurPg), 0);
        }
        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, Int32 jn = 0)
        {
            return ActionInExam(cbk, cpg, cpr);
        }
    }
    /// <summary>
    /// Moves notes below within the current page through CNotesTools in "auto" mode, after saving
    /// the page to the book.
    /// </summary>
    class CToolsOfExam_MoveNotesToBelowInPage : CToolsOfExam_Base
    {
        internal override Boolean IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.MoveNotesToBelowPage) return false;
            else return true;
        }
        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, Boolean bsw = true)
        {
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            if (cpg.PgMode != PageMode.Page_Normal) return cpg;
            cbk.CopyPage(cpr.CurPg, cpg);
            // Both branches reload the page from the book, so the returned page reflects what
            // CNotesTools stored whatever its result.
            if (!new CNotesTools().MoveNotesToBelowInPage("auto", cbk, cpr.Clone()))
                cpg = cbk.ClonePage(cpr.CurPg);
            else
                cpg = cbk.ClonePage(cpr.CurPg);
            return cpr.SetFromPage(cpg, 0);
        }
        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, Int32 jn = 0)
        {
            return ActionInExam(cbk, cpg, cpr);
        }
    }
    /// <summary>
    /// Applies UEB contraction to the cursor line while keeping its leading spaces.
    /// </summary>
    class CToolsOfExam_ContractUEBOneLine : CToolsOfExam_Base
    {
        internal override Boolean IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ContractUEBInOneLine) return false;
            else return true;
        }
        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, Boolean bsw = true)
        {
            // Guards match the EBAE one-line action: Result stays false outside the editable area
            // and is true from here on, even for a blank line.
            cpr.Result = false;
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            if (cpr.CurLn >= cpg.MaxLine()) return cpg;
            if (cpr.CurCl < cpr.LM || cpr.CurCl > cpr.RM) return cpg;
            cpr.Result = true;
            String str = cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            if (String.IsNullOrWhiteSpace(str)) return cpg;
            Int32 indent = str.TakeWhile(c => c == ' ').Count();
            // Only the text after the leading spaces is contracted, at the level cast from
            // cpr.UEBLebel, and the spaces are put back in front before the line is written from
            // LM.
            String istr = ContractUeb.Contract((ContractLevel)cpr.UEBLebel, new string(str.Skip(indent).ToArray()));
            List<Char> list = new List<char>();
            list.AddRange(str.Take(indent));
            list.AddRange(istr);
            cpg.SetLineList(cpr.CurLn, list, cpr.LM);
            // The cursor moves to the first non-space cell; e.g. LM 2 and indent 4 give CurCl 6.
            cpr.CurCl = cpr.LM + indent;
            return cpg;
        }
        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, Int32 jn = 0)
        {
            return ActionInExam(cbk, cpg, cpr);
        }
    }
    /// <summary>
    /// Contracts lines from the cursor down to the first blank line, crossing pages like the EBAE
    /// space-line action, but moves a parameter copy so cpr keeps its line and page.
    /// </summary>
    class CToolsOfExam_ContractUEBToSpaceLine : CToolsOfExam_Base
    {
        internal override Boolean IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ContractUEBToSpaceLine) return false;
            else return true;
        }
        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, Boolean bsw = true)
        {
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            CCalvifenPram cpr2 = cpr.Clone();
            cpr2.CurCl = cpr2.LM;
            CToolsOfExam_ContractUEBOneLine conOneLine = new CToolsOfExam_ContractUEBOneLine();
            String str = String.Empty;
            while (!String.IsNullOrWhiteSpace(str =
                cpg.GetLineString(cpr2.CurLn, cpr2.LM, cpr2.RM - cpr2.LM)))
            {
                // Besides JpnToiRgx, Stops.StopAction can end the run depending on the book kind.
                if (JpnToiRgx.Match(str).Success || Stops.StopAction(str, cpr2.KindOfEditBook)) break;
                cpg = conOneLine.ActionInExam(cbk, cpg, cpr2);
                if (cpr2.CurLn < cpg.MaxLine() - 1) { cpr2.CurLn++; continue; }
                else
                {
                    cbk.CopyPage(cpr2.CurPg, cpg);
                    if (!Stops.CheckPageLine(cbk.GetLineString(cpr2.CurPg, 0),
                        cbk.GetLineString(cpr2.CurPg + 1, 0))) break;
                    cpg = cbk.ClonePage(++cpr2.CurPg);
                    cpr2.CurLn = cpr2.AutoPage;
                    continue;
                }
            }
            // When the run left the starting page, the last edited page is saved and the starting
            // page reloaded, so the caller gets back the page it passed in.
            if (cpr2.CurPg != cpr.CurPg)
            {
                cbk.CopyPage(cpr2.CurPg, cpg);
                cpg = cbk.ClonePage(cpr.CurPg);
            }
            cpr.CurCl = cpr.LM;
            cpr.IResult = cpr2.CurPg != cpr.CurPg || cpr2.CurLn != cpr.CurLn ?
                (cpr2.CurPg * 100 + cpr2.CurLn) : -1;
            return cpg;
        }
        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, Int32 jn = 0)
        {
            return ActionInExam(cbk, cpg, cpr);
        }
    }
    /// <summary>
    /// Contracts every line from the cursor to the end of the page, working on a parameter copy.
    /// </summary>
    class CToolsOfExam_ContractToUEBInPage : CToolsOfExam_Base
    {
        internal override Boolean IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ContractUEBToEndOfPage) return false;
            else return true;
        }
        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, Boolean bsw = true)
        {
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            CCalvifenPram cpr2 = cpr.Clone();
            cpr2.CurCl = cpr.LM;
            Int32 row = cpr2.CurLn - 1;
            CToolsOfExam_ContractUEBOneLine conOneLine = new CToolsOfExam_ContractUEBOneLine();
            String str = String.Empty;
            while (!String.IsNullOrEmpty(str =
                cpg.GetLineString(++row, cpr2.LM, cpr2.RM - cpr2.LM)))
            {
                // Only the JpnToiRgx line itself is skipped; unlike the EBAE page action, the
                // lines under it are still contracted, and blank lines reach the one-line action,
                // which leaves them alone.
                if (JpnToiRgx.Match(str).Success) continue;
                else
                {
                    cpr2.CurLn = row;
                    cpg = conOneLine.ActionInExam(cbk, cpg, cpr2);
                }
            }
            cpr2.CurLn = LastLineInPage(cpg, cpr2);
            cpr2.CurCl = LastCellInLine(cpg, cpr2);
            cpr.CurCl = cpr.LM;
            // IResult encodes the end position as page * 100 + line only when the line differs
            // from the start; the page is not compared, and otherwise it is -1.
            cpr.IResult = cpr2.CurLn != cpr.CurLn ? cpr2.CurPg * 100 + cpr2.CurLn : -1;
            return cpg;
        }
        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, Int32 jn = 0)
        {
            return ActionInExam(cbk, cpg, cpr);
        }
    }
    /// <summary>
    /// Runs the page contraction from the cursor's page to MaxPage, saving each page back to the
    /// book.
    /// </summary>
    class CToolsOfExam_ContractUEBInBook : CToolsOfExam_Base
    {
        internal override Boolean IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ContractUEBToEndOfBook) return false;
            else return true;
        }
        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, Boolean bsw = true)
        {
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            CCalvifenPram cpr2 = cpr.Clone();
            cpr2.CurCl = cpr2.LM;
            // Saves the working page so the first ClonePage sees the edits made so far.
            cbk.CopyPage(cpr2.CurPg, cpg);
            Int32 page = cpr2.CurPg - 1;
            CToolsOfExam_ContractToUEBInPage toUebInPage = new CToolsOfExam_ContractToUEBInPage();
            while (++page <= cbk.MaxPage())
            {
                cpr2.CurPg = page;
                cpg = cbk.ClonePage(page);
                cpg = toUebInPage.ActionInExam(cbk, cpg, cpr2);
                cbk.CopyPage(cpr2.CurPg, cpg);
                cpr2.CurLn = cpr2.AutoPage;
                cpr2.CurCl = cpr2.LM;
            }
            cpr2.CurLn = LastLineInPage(cpg, cpr2);
            cpr2.CurCl = LastCellInLine(cpg, cpr2);
            // The starting page is reloaded for the caller, and IResult encodes the final page and
            // line as in the space-line action.
            if (cpr2.CurPg != cpr.CurPg) cpg = cbk.ClonePage(cpr.CurPg);
            cpr.CurCl = cpr.LM;
            cpr.IResult = cpr2.CurPg != cpr.CurPg || cpr2.CurLn != cpr.CurLn ?
                (cpr2.CurPg * 100 + cpr2.CurLn) : -1;
            return cpr.SetFromPage(cpg, 0);
        }
        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, Int32 jn = 0)
        {
            return ActionInExam(cbk, cpg, cpr);
		}
    }

    class CToolsOfExam_ShiftForGuidelineInBook : CToolsOfExam_Base
    {
        /// <summary>
        /// Matches a line ending in # plus one to three letters A to J, a hyphen, then # plus one
        /// to three letters A to J.
        /// </summary>
        Regex RgxPage = new Regex(@"#[A-J]{1,3}\-#[A-J]{1,3}\s*$");
        /// <summary>
        /// Matches a line ending in 4 to 6 whitespace characters, an optional 7, then ; with one or
        /// two commas and 1 to 5 capitals or # with one to three letters A to J, then optional 4
        /// and 7.
        /// </summary>
        Regex RgxABC = new Regex(@"\s{4,6}7{0,1}(?:;,{1,2}[A-Z]{1,5}|#[A-J]{1,3})4{0,1}7{0,1}\s*$");
        internal override Boolean IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ShiftForGuidelineInBook) return false;
            else return true;
        }
        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, Boolean bsw = true)
        {
            // Runs only for a 40-cell book whose ChangedCellFrom is at least 20, so n is between 0
            // and 20; e.g. from 32 cells n is 8.
            if (cbk.Cell != 40) return cpg;
            if (cbk.ChangedCellFrom < 20) return cpg;
            Int32 n = cbk.Cell - cbk.ChangedCellFrom;
            ShiftPageLine(cbk, n);
            Int32 page = 0;
            if (n <= 4)
            {
                while (++page <= cbk.MaxPage())
                {
                    cpg = cbk.ClonePage(page);
                    Int32 i = cpg.GetLineStringEnumerable().Skip(1).Select(st =>
                        st.TakeWhile(d => d == ' ').Count()).Min();
                    if (i < 4) continue;
                    if (ShiftToRight(cpg, n))
                        cbk.CopyPage(page, cpg);
                }
            }
            else
            {
                Boolean sw = true;
                while (++page <= cbk.MaxPage())
                {
                    if (!RgxPage.Match(cbk.GetLineString(page, 0)).Success) continue;
                    if (page > 1 && !Stops.CheckPageLine(cbk.GetLineString(page - 1, 0),
                        cbk.GetLineString(page, 0))) { sw = true; continue; }
                    cpg = cbk.ClonePage(page);
                    String lin = cpg.GetLineString(1);
                    if (Stops.StopAction(lin, CKindOfEditBook.Exam)) { sw = false; continue; }
                    if (RgxABC.Match(lin).Success) sw = true;
                    // With sw false the unmodified clone is copied back; otherwise the page is
                    // shifted and saved.
                    if (!sw || ShiftToRight(cpg, n))
                        cbk.CopyPage(page, cpg);
                }
            }
            cpr.CurPg = cbk.MaxPage();
            cpg = cbk.ClonePage(cpr.CurPg);
            return cpr.SetFromPage(cpg, 0);
        }

        private Boolean ShiftPageLine(CBook cbk, Int32 n)
        {
            if (n <= 0 || n >= 39) return false;
            String st = new string(' ', n);
            Int32 row = 0;
            String lin = String.Empty;
            while (!String.IsNullOrEmpty(lin = cbk.GetLineString(++row, 0)))
            {
                Int32 ind = lin.TakeWhile(d => d != ' ').Count();
                if (ind == lin.Length) continue;
                lin = lin.Insert(ind, st);
                cbk.SetLineString(row, 0, lin);
            }
            return true;
        }

        private Boolean ShiftToRight(CPage cpg, Int32 n)
        {
            if (n <= 0 || n >= 39) return false;
            String st = new string(' ', n);
            Int32 row = 0;
            while (++row < cpg.MaxLine())
            {
                String lin = cpg.GetLineString(row);
                lin = lin.Insert(0, st);
                cpg.SetLineString(row, lin);
            }
            return true;
        }
        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, Int32 jn = 0)
        {
            return ActionInExam(cbk, cpg, cpr);
        }
    }
}
