/*
 * Rewrites continued-number lines in a book when the edit action is
 * GTECReformat_ChangeContinuedNumbers. MyAction resets IResult and checks that the book has pages.
 * It then runs two section passes in a fixed order: B then C when IsReading reports the book, or
 * listening C then D when IsListening does. Each pass walks every page from 1, reads one line per
 * page, and switches on after a start-marker line. Until the next marker, it replaces each line
 * that RgxGTECContinuedNO matches with a rebuilt string and copies the edited page back into the
 * book. The passes share only the book; each keeps its page and line counters on its own
 * cpr.Clone().
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace CWinktnEditdll
{
    internal class ArrangeGTEC_ChangeContinuedNumbers : ArrangeEiken_Base
    {
        /// <summary>
        /// Returns true only for GTECReformat_ChangeContinuedNumbers, so this arranger handles just
        /// that action.
        /// </summary>
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.GTECReformat_ChangeContinuedNumbers)
            {
                return false;
            }
            return true;
        }

        internal override bool MyAction(RalveTor.CBook cbk, CCalvifenPram cpr)
        {
            // IResult is set to 0 before the page check, so it is 0 even when the book is empty
            // and false is returned.
            cpr.IResult = 0;
            // An empty book returns false; any other book returns true, even when neither
            // IsReading nor IsListening holds and nothing is edited.
            if (cbk.MaxPage() < 1)
            {
                return false;
            }
            if (this.IsReading(cbk))
            {
                // The B pass runs before the C pass, but each scans from page 1 on its own, so
                // their order does not change which lines match.
                this.ChangePartB(cbk, cpr);
                this.ChangePartC(cbk, cpr);
            }
            else if (this.IsListening(cbk))
            {
                this.ChangeListeningPartC(cbk, cpr);
                this.ChangeListeningPartD(cbk, cpr);
            }
            return true;
        }

        private bool ChangePartB(RalveTor.CBook cbk, CCalvifenPram cpr)
        {
            // The page and line counters for this pass are kept on the clone, not on the caller's
            // cpr.
            CCalvifenPram cCalvifenPram = cpr.Clone();
            cCalvifenPram.EditMode = RalveTor.EditMode.Edit_InsertWordWrapWrite;
            cCalvifenPram.KindOfEditBook = CKindOfEditBook.Eiken;
            cCalvifenPram.Scroll = true;
            cCalvifenPram.ClearNextLinePosition(0);
            cCalvifenPram.CurCl = 0;
            cCalvifenPram.LM = 0;
            cCalvifenPram.RM = cCalvifenPram.Cell;
            cCalvifenPram.CurPg = 0;
            bool flag = false;
            // CurPg starts at 0 and is pre-incremented, so pages 1 through MaxPage() are read, and
            // none are read when MaxPage() is 0.
            while (++cCalvifenPram.CurPg <= cbk.MaxPage())
            {
                // The page is edited as a clone and written back with CopyPage only when its line
                // is replaced.
                RalveTor.CPage cPage = cbk.ClonePage(cCalvifenPram.CurPg);
                string text = string.Empty;
                // Only the line at index AutoPage is read on each page, so at most one line per
                // page can be rewritten.
                cCalvifenPram.CurLn = cCalvifenPram.AutoPage;
                text = cPage.GetLineString(cCalvifenPram.CurLn);
                // The marker line only turns the flag on; it is never rewritten, because rewriting
                // happens in the else branch on later pages.
                if (!flag)
                {
                    if (text.Contains("      ,U3T ;,B  "))
                    {
                        flag = true;
                    }
                }
                else
                {
                    // The C marker ends the B pass with break; without it the pass runs to the
                    // last page.
                    if (text.Contains("      ,U3T ;,C  "))
                    {
                        flag = false;
                        break;
                    }
                    Match match = this.RgxGTECContinuedNO.Match(text);
                    if (match.Success)
                    {
                        // Example: for a match value of "#AB-CD", the characters after the first
                        // '#' while in 'A'..'j' give "AB", and everything after the first '-'
                        // gives "CD". The new line is then the prefix followed by "#AB4 @& CD".
                        string str = "    ,\"QS #" + new string(match.Value.SkipWhile((char c) => c != '#').Skip(1).TakeWhile((char d) => d >= 'A' && d <= 'j').ToArray()) +
                                                                "4 @& " + new string((from c in match.Value.SkipWhile((char c) => c != '-').Skip(1) select c).ToArray());
                        cPage.SetLineString(cCalvifenPram.CurLn, str);
                        cbk.CopyPage(cCalvifenPram.CurPg, cPage);
                    }
                }
            }
            return true;
        }

        private bool ChangePartC(RalveTor.CBook cbk, CCalvifenPram cpr)
        {
            CCalvifenPram cCalvifenPram = cpr.Clone();
            cCalvifenPram.EditMode = RalveTor.EditMode.Edit_InsertWordWrapWrite;
            cCalvifenPram.KindOfEditBook = CKindOfEditBook.Eiken;
            cCalvifenPram.Scroll = true;
            cCalvifenPram.ClearNextLinePosition(0);
            cCalvifenPram.CurCl = 0;
            cCalvifenPram.LM = 0;
            cCalvifenPram.RM = cCalvifenPram.Cell;
            cCalvifenPram.CurPg = 0;
            bool flag = false;
            while (++cCalvifenPram.CurPg <= cbk.MaxPage())
            {
                RalveTor.CPage cPage = cbk.ClonePage(cCalvifenPram.CurPg);
                string text = string.Empty;
                cCalvifenPram.CurLn = cCalvifenPram.AutoPage;
                text = cPage.GetLineString(cCalvifenPram.CurLn);
                if (!flag)
                {
                    if (text.Contains("      ,U3T ;,C  "))
                    {
                        flag = true;
                    }
                }
                else
                {
                    // The D marker ends the C section; the marker line itself is left unchanged.
                    if (text.Contains("      ,U3T ;,D  "))
                    {
                        flag = false;
                        break;
                    }
                    Match match = this.RgxGTECContinuedNO.Match(text);
                    if (match.Success)
                    {
                        // Unlike Part B, the '-' is kept here. For "#AB-CD" the line becomes "
                        // 7#AB4--CD7", with the "4-" literal followed by "-CD".
                        string str = "  7#" + new string(match.Value.SkipWhile((char c) => c != '#').Skip(1).TakeWhile((char d) => d >= 'A' && d <= 'j').ToArray()) +
                                                              "4-" + new string((from c in match.Value.SkipWhile((char c) => c != '-') select c).ToArray()) + "7";
                        cPage.SetLineString(cCalvifenPram.CurLn, str);
                        cbk.CopyPage(cCalvifenPram.CurPg, cPage);
                    }
                }
            }
            return true;
        }

        private bool ChangeListeningPartC(RalveTor.CBook cbk, CCalvifenPram cpr)
        {
            CCalvifenPram cCalvifenPram = cpr.Clone();
            cCalvifenPram.EditMode = RalveTor.EditMode.Edit_InsertWordWrapWrite;
            cCalvifenPram.KindOfEditBook = CKindOfEditBook.Eiken;
            cCalvifenPram.Scroll = true;
            cCalvifenPram.ClearNextLinePosition(0);
            cCalvifenPram.CurCl = 0;
            cCalvifenPram.LM = 0;
            cCalvifenPram.RM = cCalvifenPram.Cell;
            cCalvifenPram.CurPg = 0;
            bool flag = false;
            while (++cCalvifenPram.CurPg <= cbk.MaxPage())
            {
                RalveTor.CPage cPage = cbk.ClonePage(cCalvifenPram.CurPg);
                string text = string.Empty;
                cCalvifenPram.CurLn = cCalvifenPram.AutoPage;
                text = cPage.GetLineString(cCalvifenPram.CurLn);
                if (!flag)
                {
                    if (text.Contains("      ,U3T ;,C  "))
                    {
                        flag = true;
                    }
                }
                else
                {
                    if (text.Contains("      ,U3T ;,D  "))
                    {
                        flag = false;
                        break;
                    }
                    Match match = this.RgxGTECContinuedNO.Match(text);
                    if (match.Success)
                    {
                        string text2 = string.Empty;
                        // A value containing "JJ" is written as a single number ending in "40"
                        // instead of being expanded as a range.
                        if (match.Value.Contains("JJ"))
                        {
                            text2 = "    8,\"Q #" + new string(match.Value.SkipWhile((char c) => c != '#').Skip(1).TakeWhile((char d) => d >= 'A' && d <= 'j').ToArray()) + "40";
                        }
                        else
                        {
                            // The start number comes from the 'A'..'J' run after '#', and the end
                            // number from the run starting two characters after '-'. For example,
                            // "#A-#C" passes "#A" and "#C" to NabccNumberToNumber.
                            int num = cbk.NabccNumberToNumber("#" + new string((from c in match.Value.SkipWhile((char d) => d != '#').Skip(1).TakeWhile((char d) => d >= 'A' && d <= 'J') select c).ToArray()));
                            int num2 = cbk.NabccNumberToNumber("#" + new string((from c in match.Value.SkipWhile((char d) => d != '-').Skip(2).TakeWhile((char d) => d >= 'A' && d <= 'J') select c).ToArray()));
                            text2 = "    8,\"QS";
                            // If the two values convert to 1 and 3, the loop appends " " + N(1) +
                            // "4", then " " + N(2) + "4", then " @& " + N(3) + "40". If the start
                            // is greater than the end, only the "    8,\"QS" prefix is written.
                            while (num <= num2)
                            {
                                if (num < num2)
                                {
                                    text2 = text2 + " " + cbk.NumberToNabccNumber(num++, 0) + "4";
                                }
                                else
                                {
                                    text2 = text2 + " @& " + cbk.NumberToNabccNumber(num++, 0) + "40";
                                }
                            }
                        }
                        cPage.SetLineString(cCalvifenPram.CurLn, text2);
                        cbk.CopyPage(cCalvifenPram.CurPg, cPage);
                    }
                }
            }
            return true;
        }

        private bool ChangeListeningPartD(RalveTor.CBook cbk, CCalvifenPram cpr)
        {
            CCalvifenPram cCalvifenPram = cpr.Clone();
            cCalvifenPram.EditMode = RalveTor.EditMode.Edit_InsertWordWrapWrite;
            cCalvifenPram.KindOfEditBook = CKindOfEditBook.Eiken;
            cCalvifenPram.Scroll = true;
            cCalvifenPram.ClearNextLinePosition(0);
            cCalvifenPram.CurCl = 0;
            cCalvifenPram.LM = 0;
            cCalvifenPram.RM = cCalvifenPram.Cell;
            cCalvifenPram.CurPg = 0;
            bool flag = false;
            while (++cCalvifenPram.CurPg <= cbk.MaxPage())
            {
                RalveTor.CPage cPage = cbk.ClonePage(cCalvifenPram.CurPg);
                string text = string.Empty;
                cCalvifenPram.CurLn = cCalvifenPram.AutoPage;
                text = cPage.GetLineString(cCalvifenPram.CurLn);
                if (!flag)
                {
                    // Part D has no end marker, so once it is on, the pass runs to the last page.
                    if (text.Contains("      ,U3T ;,D  "))
                    {
                        flag = true;
                    }
                }
                else
                {
                    Match match = this.RgxGTECContinuedNO.Match(text);
                    if (match.Success)
                    {
                        string text2 = string.Empty;
                        if (match.Value.Contains("JJ"))
                        {
                            text2 = "    ,\"Q #" + new string(match.Value.SkipWhile((char c) => c != '#').Skip(1).TakeWhile((char d) => d >= 'A' && d <= 'j').ToArray()) + "4";
                        }
                        else
                        {
                            int num = cbk.NabccNumberToNumber("#" + new string((from c in match.Value.SkipWhile((char d) => d != '#').Skip(1).TakeWhile((char d) => d >= 'A' && d <= 'J') select c).ToArray()));
                            int num2 = cbk.NabccNumberToNumber("#" + new string((from c in match.Value.SkipWhile((char d) => d != '-').Skip(2).TakeWhile((char d) => d >= 'A' && d <= 'J') select c).ToArray()));
                            text2 = "    ,\"QS";
                            while (num <= num2)
                            {
                                if (num < num2)
                                {
                                    text2 = text2 + " " + cbk.NumberToNabccNumber(num++, 0) + "4";
                                }
                                else
                                {
                                    // Here the last item of a range ends in "4", where Part C ends
                                    // it in "40".
                                    text2 = text2 + " @& " + cbk.NumberToNabccNumber(num++, 0) + "4";
                                }
                            }
                        }
                        cPage.SetLineString(cCalvifenPram.CurLn, text2);
                        cbk.CopyPage(cCalvifenPram.CurPg, cPage);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Matches a whole marker line: six spaces, ",U3T", a space, ";," and one letter A–J, then
        /// optional trailing whitespace.
        /// </summary>
        private Regex RgxParts = new Regex("^\\s{6},U3T\\s;,[A-J]\\s*$");
    }
}
