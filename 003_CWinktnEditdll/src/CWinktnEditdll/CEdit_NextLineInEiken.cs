/*
 * Moves the editing cursor to the next line for Eiken and IPA books: within the page while above
 * the bottom line, otherwise to the next page when Scroll is on. NextLine and SimpleNextLine add a
 * page at the end of the book when needed. NextLine also runs an InsertLineToNoteInBook action
 * when the new line is indented, a single-line item or starts with several spaces.
 * GetNextLineLeftPositionForNotEmptyLine stores an encoded indent in the inherited Left_Position.
 * LeftPosition reads whatever that method or NextLine last left there.
 */
using RalveTor;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CWinktnEditdll
{
    // （デジタル教科書）一行スクロールで一行ストップする処理（英検）

    internal class CNextLineInEiken : CNextLineInExam
    {
        //続きの空行があれば、ペ－ジ内で一行スクロールする。なければ、次ペ－ジへ移動する。
        internal override bool IsMyName(CKindOfEditBook kn)
        {
            if ((kn != CKindOfEditBook.Eiken) && (kn != CKindOfEditBook.IPA))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null whenever no move is made, leaving cpr unchanged: no page, cursor above
        /// AutoPage, bottom reached with Scroll off, last page, or PageFF on the current page.
        /// Otherwise it steps down one line, or goes to the next page's AutoPage line at column LM.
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
            int curln;
            // BottomLine(CurLn) - 1 is the last line the cursor can reach within the page.
            if (cpr.CurLn < edpg.BottomLine(cpr.CurLn) - 1)
            {
                curln = cpr.CurLn;
                cpr.CurLn = curln + 1;
                return edpg;
            }
            if (!cpr.Scroll)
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
            // The edited page is written back before the next one is cloned, so its edits are kept
            // when edpg is replaced.
            cbk.CopyPage(cpr.CurPg, edpg);
            curln = cpr.CurPg;
            cpr.CurPg = curln + 1;
            edpg = cbk.ClonePage(curln + 1);
            cpr.CurLn = cpr.AutoPage;
            cpr.CurCl = cpr.LM;
            return cpr.SetFromPage(edpg);
        }

        /// <summary>
        /// With Scroll off the move is allowed only while the cursor is above BottomLine - 1; with
        /// Scroll on it is always allowed.
        /// </summary>
        internal override bool CheckMoveToNextLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            if (cpr.Scroll == false)
            {
                if (cpr.CurLn >= edpg.BottomLine(cpr.CurLn) - 1)
                {
                    return false;
                }
                return true;
            }
            return true;
        }

        // Subprogram // 一行スクロールで一行ストップ

        internal override CPage SimpleNextLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            int n;
            // With Scroll on, reaching the bottom moves to the next page's AutoPage line, adding a
            // page first on the last page. With Scroll off, stepping continues past the bottom
            // line up to MaxLine - 1. The column returns to LM in every case.
            if (cpr.CurLn < edpg.BottomLine(cpr.CurLn) - 1)
            {
                n = cpr.CurLn;
                cpr.CurLn = n + 1;
            }
            else if (cpr.Scroll)
            {
                cbk.CopyPage(cpr.CurPg, edpg);
                if (cpr.CurPg == cbk.MaxPage())
                {
                    cbk.AddPage();
                }
                n = cpr.CurPg;
                cpr.CurPg = n + 1;
                edpg = cbk.ClonePage(n + 1);
                cpr.CurLn = cpr.AutoPage;
            }
            else if (cpr.CurLn < edpg.MaxLine() - 1)
            {
                n = cpr.CurLn;
                cpr.CurLn = n + 1;
            }
            cpr.CurCl = cpr.LM;
            return cpr.SetFromPage(edpg);
        }

        // Subprogram  //一行スクロールで一行ストップ

        internal override CPage NextLine(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            // Lines above AutoPage take the simple path with no note handling.
            if (cpr.CurLn < cpr.AutoPage)
            {
                return SimpleNextLine(cbk, edpg, cpr);
            }
            edpg.GetLineCR(cpr.CurLn);
            CurrentLine(edpg, cpr);
            if (cpr.CurLn < edpg.BottomLine(cpr.CurLn) - 1)
            {
                cpr.CurLn++;
            }
            else if (cpr.Scroll)
            {
                cbk.CopyPage(cpr.CurPg, edpg);
                if (cpr.CurPg == cbk.MaxPage())
                {
                    cbk.AddPage();
                }
                cpr.CurPg++;
                // When the page just left has PageFF set, the next page comes from the
                // InsertPageFromPreviousPageInfo action instead of a clone of the stored page.
                if (cbk.PageFF(cpr.CurPg - 1))
                {
                    CEditInBook cepg = new CEditInBook();
                    edpg = cepg.ActionInBook(CCalvifenEditAction.InsertPageFromPreviousPageInfo, cbk, edpg, cpr.Clone(), true);
                }
                else
                {
                    edpg = cbk.ClonePage(cpr.CurPg);
                }
                cpr.CurLn = cpr.AutoPage;
            }
            cpr.CurCl = cpr.LM;
            string ls = CurrentLine(edpg, cpr);
            // Clears the encoded indent so a value from an earlier line is not reused.
            Left_Position = 0;
            if (string.IsNullOrWhiteSpace(ls))
                return edpg;

            // The indent pattern, a single-line item, or more than one leading space (e.g. "
            // abc") each run InsertLineToNoteInBook on a clone of cpr and return its page; a blank
            // line skips all three.
            if (Stops.RgxIndent.Match(ls).Success)
            {
                CEditInBook cepg = new CEditInBook();
                edpg = cepg.ActionInBook(CCalvifenEditAction.InsertLineToNoteInBook, cbk, edpg, cpr.Clone(), true);
                return cpr.SetFromPage(edpg);
            }


            if (Stops.IsOnlyOneLine(ls))
            {
                CEditInBook cepg = new CEditInBook();
                edpg = cepg.ActionInBook(CCalvifenEditAction.InsertLineToNoteInBook, cbk, edpg, cpr.Clone(), true);
                return cpr.SetFromPage(edpg);
            }


            if (ls.TakeWhile(c => (c == ' ')).Count() > 1)
            {
                CEditInBook cepg = new CEditInBook();
                edpg = cepg.ActionInBook(CCalvifenEditAction.InsertLineToNoteInBook, cbk, edpg, cpr.Clone(), true);
                return cpr.SetFromPage(edpg);
            }
            return cpr.SetFromPage(edpg);
        }

        //　左位置を取得する処理
        private Regex ColonRGX = new Regex("\\S\"1\\s");
        /// <summary>
        /// Builds one code per line from AutoPage to the cursor line and keeps the last. A plain
        /// column below 100 comes from GetNextLinePosition; 100 plus the column follows an indent
        /// or note mark; 200 plus the column marks a line aligned with such a mark; 500 marks a
        /// colon line and 500 plus the column the lines after it. Code % 100 is returned and holds
        /// the column while columns stay below 100.
        /// </summary>
        protected override int GetNextLineLeftPositionForNotEmptyLine(CBook cbk, CPage edpg, CCalvifenPram cpr, int bpgsw = 0)
        {
            Left_Position = 0;
            if (cpr.CurLn < cpr.AutoPage) return 0;

            string gl = edpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);

            // An empty slice skips the scan and stores GetNextLinePosition(0) without a code
            // offset.
            if (string.IsNullOrEmpty(gl))
                return Left_Position = cpr.GetNextLinePosition(0);

            List<int> index = new List<int>();
            int i;
            // Only the top-level call looks back, and only when CheckPageLine accepts the previous
            // page's line index 0 and the current line has over two leading spaces. The previous
            // page's code for its line BottomLine() - 1 is then computed with bpgsw 1, which
            // blocks deeper recursion, and seeds the list.
            if (bpgsw==0)
            {
                if (cpr.CurPg > 1)
                {
                    if (Stops.CheckPageLine(cbk.GetLineString(cpr.CurPg - 1, 0), edpg.GetLineString(0)))
                    {
                        if (gl.TakeWhile(c => c == ' ').Count()>2)
                        {
                            CCalvifenPram cprx = cpr.Clone();
                            cprx.CurPg = cpr.CurPg - 1;
                            CPage cpgx = cbk.ClonePage(cprx.CurPg);
                            cprx.CurLn = cpgx.BottomLine() - 1;
                            GetNextLineLeftPositionForNotEmptyLine(cbk, cpgx, cprx, 1);
                            index.Add(Left_Position);
                            Left_Position = 0;
                        }
                    }
                }
            }
           
            // Runs i from AutoPage to CurLn inclusive; as CurLn is at least AutoPage here, index
            // is never empty when Last() is read.
            for (i = cpr.AutoPage - 1; (i = i + 1) <= cpr.CurLn;)
            {
                gl = edpg.GetLineString(i, cpr.LM, cpr.RM - cpr.LM);
                if (string.IsNullOrWhiteSpace(gl))
                {
                    index.Add(0);
                    continue;
                }
                if (Stops.IsOnlyOneLine(gl))
                {
                    index.Add(gl.TakeWhile(c => (c == ' ')).Count());
                    continue;
                }

                Match match = Stops.RgxIndent.Match(gl);
                if (match.Success)
                {
                    // ch is the third character from the match end; the column is the match end
                    // less 3 if ch is a space, else less 2. E.g. a match at 4 of length 6 with a
                    // non-space ch gives 100 + 8 = 108.
                    char ch = match.Value.Skip(match.Value.Length - 3).FirstOrDefault();
                    index.Add(100 + (match.Index + match.Value.Length - ((ch == ' ') ? 3 : 2)));
                    continue;
                }

                if ((match = Stops.RgxNotes.Match(gl)).Success)
                {
                    if (edpg.BelowNoteLineOrNote(i))
                    {
                        // A note counts only when BelowNoteLineOrNote(i) holds; the column is the
                        // match end, less one if it ends in a space, e.g. index 0 length 5 ending
                        // in ' ' gives 104.
                        index.Add(100 + ((match.Value.LastOrDefault() == ' ') ? (match.Index + match.Value.Length - 1) : (match.Index + match.Value.Length)));
                        continue;
                    }
                }

                if ((match = ColonRGX.Match(gl)).Success)
                {
                    index.Add(500);
                    continue;
                }
                int temp = gl.TakeWhile(c => (c == ' ')).Count();
                // A plain line continues a tagged chain only if its leading spaces equal the
                // previous code's column: after 108, 8 spaces give 208; after 503, 3 spaces give
                // 503. Otherwise GetNextLinePosition decides, except that a line right after a
                // bare 500 always becomes 500 plus its spaces.
                if (index.Count() > 0)
                {
                    int last = index.Last();
                    if (last >= 500)
                    {
                        if (last == 500)
                            index.Add(500 + temp);
                        else
                            index.Add(temp == last % 100 ? 500 + temp : cpr.GetNextLinePosition(temp));
                        continue;
                    }
                    else if (last >= 100)
                    {
                        index.Add(temp == last % 100 ? 200 + temp : cpr.GetNextLinePosition(temp));
                        continue;
                    }
                }
                index.Add(cpr.GetNextLinePosition(temp));
                continue;
            }
            Left_Position = index.Last();
            return index.Last() % 100;
        }
        /// <summary>
        /// Adds the column part of the stored code to LM, e.g. LM 2 and Left_Position 208 give 10.
        /// </summary>
        internal override int LeftPosition(CBook cbk, CPage edpg, CCalvifenPram cpr)
        {
            return cpr.LM + (Left_Position % 100);
        }
    }
}
