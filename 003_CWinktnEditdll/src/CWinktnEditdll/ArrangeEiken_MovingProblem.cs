/*
 * Inserts ';' markers into an Eiken book and calls InslinesToNextPg.InsertLine at selected lines.
 * MyAction runs four passes in order. The first rewrites lines that start with eight spaces and
 * ",A4" or ",I4" into the "        ;,X4" form that RgxABC_AfterEightSpaces matches.
 * MoveSmallProblem, MoveOnlySentences and MoveListening then scan from a start page, and the later
 * passes rerun MoveSmallProblem on the pages they touch. Each pass works on a cloned CCalvifenPram
 * and cloned pages. A null or empty line string ends a page scan, while whitespace-only lines are
 * skipped.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using RalveTor;

namespace CWinktnEditdll
{
    internal class ArrangeEiken_MovingProblem : ArrangeEiken_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {

            if (act != CCalvifenEditAction.EikenReformat_MovingProblem)
            {
                return false;
            }
            return true;

        }

        internal override bool MyAction(CBook cbk, CCalvifenPram cpr)
        {
            cpr.IResult = 0;
            if (cbk.MaxPage() < 1) return false;
            PlusLetterSignBeforeA_AfterEightSpaces(cbk, cpr);
            // The order matters: the ';' markers must exist before MoveSmallProblem and
            // MoveListeningABC test lines against RgxABC_AfterEightSpaces.
            MoveSmallProblem(cbk, cpr, 1);
            MoveOnlySentences(cbk, cpr);
            MoveListening(cbk, cpr);
            return true;
        }

        //英作文Aの解答欄（8空白の後の［A４］）に[;]挿入
        bool PlusLetterSignBeforeA_AfterEightSpaces(CBook cbk, CCalvifenPram cpr, int pg = 1)
        {
            if (pg < 1 || pg > cbk.MaxPage()) return false;

            CCalvifenPram pw = cpr.Clone();
            pw.EditMode = EditMode.Edit_InsertWordWrapWrite;
            pw.KindOfEditBook = CKindOfEditBook.Eiken;
            pw.Scroll = true;
            pw.ClearNextLinePosition(0);
            pw.CurCl = 0;
            pw.LM = 0;
            pw.RM = pw.Cell;

            pw.CurPg = pg - 1;
            while (++pw.CurPg <= cbk.MaxPage())
            {
                var cpg = cbk.ClonePage(pw.CurPg);

                //8空白の後の［A４］に[;]挿入
                string strLine = string.Empty;
                pw.CurLn = pw.AutoPage - 1;
                while (!string.IsNullOrEmpty(strLine = cpg.GetLineString(++pw.CurLn)))
                {
                    if (!String.IsNullOrWhiteSpace(strLine))
                    {
                        // The test uses the line as read before the edit. The ';' goes in at
                        // column 8, between the spaces and the comma, so "        ,A4" becomes "
                        // ;,A4". The page is copied back after each insertion.
                        if (strLine.IndexOf("        ,A4") == 0)
                        {
                            pw.CurCl = 8;
                            cpg = InsWrite.EditChar(cbk, cpg, pw, ';');
                            cbk.CopyPage(pw.CurPg, cpg);
                        }
                        if (strLine.IndexOf("        ,I4") == 0)
                        {
                            pw.CurCl = 8;
                            cpg = InsWrite.EditChar(cbk, cpg, pw, ';');
                            cbk.CopyPage(pw.CurPg, cpg);
                        }
                    }
                }
            }
            return true;
        }


        //直前行が8空白の筆記行で改ページされてる可能性のある改ページ前ページの枝番違いの番号（もしくはピリオドのない番号）
        protected bool MoveSmallProblem(CBook cbk, CCalvifenPram cpr, int pg)
        {
            // From page pg on, finds on each page the first non-blank line that matches
            // RgxSmallProblemNumberOrNoPeriod and for which TailLineOfChoiceInPage is false. It
            // calls InsertLine there and moves on to the next page. A match on the first content
            // line is left in place, and so is a match on the second line when the first is a
            // ";,X4" marker.
            if (pg < 1 || pg > cbk.MaxPage()) return false;

            CCalvifenPram pw = cpr.Clone();
            pw.EditMode = EditMode.Edit_InsertWordWrapWrite;
            pw.KindOfEditBook = CKindOfEditBook.Eiken;
            pw.Scroll = true;
            pw.ClearNextLinePosition(0);
            pw.CurCl = 0;
            pw.LM = 0;
            pw.RM = pw.Cell;

            pw.CurPg = pg - 1;
            while (++pw.CurPg <= cbk.MaxPage())
            {
                var cpg = cbk.ClonePage(pw.CurPg);

                string str = string.Empty;
                pw.CurLn = pw.AutoPage - 1;
                bool isA = false;
                while (!string.IsNullOrEmpty(str = cpg.GetLineString(++pw.CurLn)))
                {
                    if (pw.CurLn == pw.AutoPage)
                    {
                        isA = RgxABC_AfterEightSpaces.Match(str).Success;
                    }
                    if (!String.IsNullOrWhiteSpace(str)
                        && RgxSmallProblemNumberOrNoPeriod.Match(str).Success    //改ページされてる可能性のある問題
                        && !TailLineOfChoiceInPage(cbk,pw))
                    {
                        if (pw.CurLn == pw.AutoPage+(isA? 1 : 0)) break;
                        //改ページ前ページに行挿入して移動
                        InslinesToNextPg.InsertLine(cbk, pw, null);
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Scans past the current line and returns false when no line starting with four spaces and
        /// "#D4" follows on this page. Otherwise it checks the lines after that "#D4" line: a blank
        /// line, or one not indented by exactly seven spaces, gives true. If every remaining line
        /// has seven spaces, it returns false only when the next page's first content line is also
        /// indented by seven.
        /// </summary>
        private bool TailLineOfChoiceInPage(CBook cbk, CCalvifenPram cpr)
        {
            CCalvifenPram pw = cpr.Clone();
            string pwstr = string.Empty;
            int curc = -1;

            //改ページ前ページ
            CPage cpg = cbk.ClonePage(pw.CurPg);
            while (!string.IsNullOrEmpty(pwstr = cpg.GetLineString(++pw.CurLn)))
            {
                if (!String.IsNullOrWhiteSpace(pwstr))
                {
                    if ((curc = pwstr.IndexOf("    #D4")) == 0) break;
                }
            }

            int intSpaces = 7;
            // curc is 0 only when the loop broke on a "#D4" line; running into an empty line
            // leaves it non-zero.
            if (curc != 0) return false;    //改ページ？

            while (!string.IsNullOrEmpty(pwstr = cpg.GetLineString(++pw.CurLn)))
            {
                if (String.IsNullOrWhiteSpace(pwstr))
                {
                    intSpaces = 0;
                    break;
                }
                intSpaces = pwstr.TakeWhile(d => d == ' ').Count();
                if (intSpaces != 7)
                {
                    intSpaces = 0;
                    break;
                }
            }
            if (intSpaces != 7)
            {
                return true;
            }

            //挿入行の直前行が8空白直後に問題がある行か
            pwstr = cbk.GetLineString(pw.CurPg + 1, pw.AutoPage);

            if (!string.IsNullOrWhiteSpace(pwstr) && pwstr.TakeWhile(d => d == ' ').Count() == 7)
            {
                return false;
            }
            return true;
        }

        //Zの後に次の小問がないパターン
        protected bool MoveOnlySentences(CBook cbk, CCalvifenPram cpr, int pg = 1)
        {
            // Handles each "    #D4" line that is not the page's last line. When
            // CheckSentenceInPage returns a line, InsertLine is called there and MoveSmallProblem
            // reruns from the next page. The scan then goes on to the next page.
            if (pg < 1 || pg > cbk.MaxPage()) return false;

            CCalvifenPram pw = cpr.Clone();
            pw.EditMode = EditMode.Edit_InsertWordWrapWrite;
            pw.KindOfEditBook = CKindOfEditBook.Eiken;
            pw.Scroll = true;
            pw.ClearNextLinePosition(0);
            pw.CurCl = 0;
            pw.LM = 0;
            pw.RM = pw.Cell;

            int twolines = -1;
            pw.CurPg = pg - 1;
            while (++pw.CurPg <= cbk.MaxPage())
            {
                var cpg = cbk.ClonePage(pw.CurPg);

                string strLine = string.Empty;
                pw.CurLn = pw.AutoPage - 1;
                while (!string.IsNullOrEmpty(strLine = cpg.GetLineString(++pw.CurLn)))
                {
                    if (!String.IsNullOrWhiteSpace(strLine)
                        && strLine.IndexOf("    #D4") == 0       //日本語インデックス
                        && pw.CurLn != cpg.MaxLine() - 1)       //最終行でない
                    {
                        if ((twolines = CheckSentenceInPage(cbk, pw)) > 0)  //改ページ直前の小問の選択肢はパターン3行
                        {
                            //直前行を移動
                            pw.CurLn = twolines;
                            InslinesToNextPg.InsertLine(cbk, pw, null);
                            MoveSmallProblem(cbk, pw, pw.CurPg + 1);
                            break;  //次ページ
                        }
                    }
                }
            }
            return true;
        }

        private int CheckSentenceInPage(CBook cbk, CCalvifenPram cpr)
        {
            CCalvifenPram pw = cpr.Clone();
            string pwstr = string.Empty;

            int intSpaces = -1;
            CPage cpg = cbk.ClonePage(pw.CurPg);
            while (!string.IsNullOrEmpty(pwstr = cpg.GetLineString(++pw.CurLn)))
            {
                if (!String.IsNullOrWhiteSpace(pwstr))
                {
                    if ((intSpaces = pwstr.TakeWhile(d => d == ' ').Count()) != 7) break;
                }
            }

            // Reaching MaxLine means the page ran out. If an empty line ended the loop earlier,
            // intSpaces is still 7 or -1, so -1 is returned below.
            if (pw.CurLn >= cpg.MaxLine()) return -1;   //改ページされてるか

            if (pwstr.IndexOf("\"Z") == 0) intSpaces = 2;   //入力支援ボタンの対応（Mac1.0の症状）
                                  //7空白が4つ続いた時の直近行がZの行か
            if (intSpaces != 2) return -1;

            return pw.CurLn;
        }

        /// <summary>
        /// On each page, the first line starting with "  ,LI/5+ ,TE/" gets InsertLine unless it is
        /// the first content line, and MoveSmallProblem reruns from that page. pagMoveListeningABC
        /// ends as the last page holding such a line, or 1 if there is none, and MoveListeningABC
        /// starts there.
        /// </summary>
        protected bool MoveListening(CBook cbk, CCalvifenPram cpr, int pg = 1)
        {
            if (pg < 1 || pg > cbk.MaxPage()) return false;

            CCalvifenPram pw = cpr.Clone();
            pw.EditMode = EditMode.Edit_InsertWordWrapWrite;
            pw.KindOfEditBook = CKindOfEditBook.Eiken;
            pw.Scroll = true;
            pw.ClearNextLinePosition(0);
            pw.CurCl = 0;
            pw.LM = 0;
            pw.RM = pw.Cell;

            int pagMoveListeningABC = 1;

            pw.CurPg = pg - 1;
            while (++pw.CurPg <= cbk.MaxPage())
            {
                var cpg = cbk.ClonePage(pw.CurPg);

                string strLine = string.Empty;
                pw.CurLn = pw.AutoPage - 1;
                while (!string.IsNullOrEmpty(strLine = cpg.GetLineString(++pw.CurLn)))
                {
                    if (!String.IsNullOrWhiteSpace(strLine) && strLine.IndexOf("  ,LI/5+ ,TE/") == 0)
                    {
                        pagMoveListeningABC = pw.CurPg;

                        if (pw.CurLn != pw.AutoPage) InslinesToNextPg.InsertLine(cbk, pw, null);
                        MoveSmallProblem(cbk, pw, pw.CurPg);
                        break;
                    }
                }
            }
            MoveListeningABC(cbk, pw, pagMoveListeningABC);
            return true;
        }

        /// <summary>
        /// Does nothing unless a ";,X4" marker exists from pg on. A marker below the first content
        /// line gets InsertLine, and the scan jumps to the next page. A marker already at the top
        /// only triggers MoveSmallProblem, and the scan of that page continues.
        /// </summary>
        protected bool MoveListeningABC(CBook cbk, CCalvifenPram cpr, int pg = 1)
        {
            if (pg < 1 || pg > cbk.MaxPage()) return false;

            if (!CheckingListeningABC(cbk, cpr, pg)) return false;

            CCalvifenPram pw = cpr.Clone();
            pw.EditMode = EditMode.Edit_InsertWordWrapWrite;
            pw.KindOfEditBook = CKindOfEditBook.Eiken;
            pw.Scroll = true;
            pw.ClearNextLinePosition(0);
            pw.CurCl = 0;
            pw.LM = 0;
            pw.RM = pw.Cell;

            pw.CurPg = pg - 1;
            while (++pw.CurPg <= cbk.MaxPage())
            {
                var cpg = cbk.ClonePage(pw.CurPg);

                string strLine = string.Empty;
                pw.CurLn = pw.AutoPage - 1;
                while (!string.IsNullOrEmpty(strLine = cpg.GetLineString(++pw.CurLn)))
                {
                    if (!String.IsNullOrWhiteSpace(strLine) && RgxABC_AfterEightSpaces.Match(strLine).Success)
                    {
                        bool moved = pw.CurLn != pw.AutoPage;
                        if (moved) InslinesToNextPg.InsertLine(cbk, pw, null);
                        MoveSmallProblem(cbk, pw, pw.CurPg);
                        if (moved) break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true when any non-blank line from page pg to the end matches
        /// RgxABC_AfterEightSpaces.
        /// </summary>
        protected bool CheckingListeningABC(CBook cbk, CCalvifenPram cpr, int pg = 1)
        {
            if (pg < 1 || pg > cbk.MaxPage()) return false;

            CCalvifenPram pw = cpr.Clone();
            pw.CurCl = 0;
            pw.LM = 0;
            pw.RM = pw.Cell;

            bool isMatch = false;
            pw.CurPg = pg - 1;
            while (++pw.CurPg <= cbk.MaxPage())
            {
                var cpg = cbk.ClonePage(pw.CurPg);

                string strLine = string.Empty;
                pw.CurLn = pw.AutoPage - 1;
                while (!string.IsNullOrEmpty(strLine = cpg.GetLineString(++pw.CurLn)))
                {
                    if (!String.IsNullOrWhiteSpace(strLine))
                    {
                        if (isMatch = RgxABC_AfterEightSpaces.Match(strLine).Success) break;
                    }
                }
                if (isMatch) break;
            }
            return isMatch;

        }

        /// <summary>
        /// Matches eight whitespace characters, then ';', ',', one capital letter and '4', with
        /// only whitespace after. An example is "        ;,A4" as written by
        /// PlusLetterSignBeforeA_AfterEightSpaces.
        /// </summary>
        Regex RgxABC_AfterEightSpaces = new Regex(@"^\s{8};,[A-Z]4\s*$");
    }
}
