/*
 * Rewrites page and line references and underline content in exam books held in a CBook. Each
 * concrete tool claims a CCalvifenEditAction through IsMyName and does its work in ActionInExam;
 * JumpInBook forwards to ActionInExam. The SetPageLine tools find a symbol on or near the cursor
 * line and copy the edited page into the book. They ask GetPLStringOfItem for a ";P…;L…" reference
 * built from earlier pages, then type it at a computed column with CEditLine.EditChar. The
 * guideline tools loop over positions found by GetPositionOfPageLine or
 * GetPositionOfPageLineFromBottom, take each one with PopPLC, and rewrite that line in the book's
 * page. Every ActionInExam reports success through cpr.Result, and SetPageLineFromTop reads it to
 * decide which delegated tool's page to keep.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RalveTor;
using UCalvifenTranslate;

namespace CWinktnEditdll {
    /// <summary>
    /// Shared base for the exam tools: holds the regexes used to recognise symbols in a line, plus
    /// helpers that build reference strings and read underline content from the book.
    /// </summary>
    internal abstract class CToolsOfExam_Base : CJumpInBook_Base {
        protected CContractUEB ContractUeb = new CContractUEB();

        /// <summary>
        /// Implementations return the page to display and report in cpr.Result whether an edit was
        /// made; bsw is passed through to GetPLStringOfItem as its position flag.
        /// </summary>
        internal abstract CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true);
        private Regex ProblemPageNumberRgx = new Regex(@"#[A-J]{1,3}\s*$");
        protected Regex JpnToiRgx = new Regex(@"\s{2,}TB\-#[A-J]{1,3}\s\s\S");
        /// <summary>
        /// Matches ";P" plus 2 to 12 non-space characters at the end of the line; PLPlusSymbol
        /// drops the first two characters to get the symbol to search for.
        /// </summary>
        protected Regex PLItemRgx = new Regex(@";P\S{2,12}\s*$");
        /// <summary>
        /// Requires at least two leading spaces, then a short symbol, then at least two spaces. The
        /// symbol is one of: optional '7', then '#' with 1–3 letters A–J or ';' with up to two
        /// commas and 1–5 capitals, then optional '4' and '7'; or '7', one non-space, optional '4',
        /// '7'; or one non-space followed by '4'.
        /// </summary>
        protected Regex SymbolsFromTopRgx = new Regex(
            @"^\s{2,}(7{0,1}(#[A-J]{1,3}|;,{0,2}[A-Z]{1,5})4{0,1}7{0,1}|7\S4{0,1}7|\S4)\s{2,}");
        /// <summary>
        /// Optional leading whitespace, then ';', "99" or a double quote followed by '9', then an
        /// optional '#' with 1–3 letters A–J, an optional '2', and a whitespace character.
        /// </summary>
        protected Regex NoteSignsRgx = new Regex(@"^\s*(;|99|""9)(#[A-J]{1,3}){0,1}2{0,1}\s");

        //protected - private 領域

        protected string GetPLStringOfItem(CBook cbk, CCalvifenPram cpr, string sf, bool position) {
            // Scans pages from ProblemFirstPage up to, but not including, cpr.CurPg for lines that
            // contain sf. It returns hits grouped per page as ";P<page> ;L<line>", with later hits
            // on the same page joined by a double quote and a space, and pages joined by "; ". It
            // returns null on blank sf, no first page, or no hits.
            if (string.IsNullOrWhiteSpace(sf)) return null;
            var pg1 = ProblemFirstPage(cbk, cpr);
            if (pg1 < 1) return null;
            var sbl = new List<char>();
            var ktp = cpr.Clone();
            // Starting one before pg1 lets the pre-increment in the loop condition visit pg1
            // first; if pg1 is at or after cpr.CurPg the loop body never runs and the result is
            // null.
            ktp.CurPg = pg1 - 1;
            var pg2 = ProblemLastPage(cbk, cpr);
            while (++ktp.CurPg < cpr.CurPg) {
                var lnL = new List<char>();
                // The pre-increment in the inner loop makes the first line read AutoPage; reading
                // stops at the first line that comes back null or empty.
                ktp.CurLn = ktp.AutoPage - 1;
                ktp.CurCl = ktp.LM;
                string line = null;
                lnL.Clear();
                var cpg = cbk.ClonePage(ktp.CurPg);
                while (!string.IsNullOrEmpty(line = cpg.GetLineString(++ktp.CurLn, ktp.LM, ktp.RM - ktp.LM))) {
                    if (!line.Contains(sf)) continue;
                    if (lnL.Count() < 1) {
                        var m = ProblemPageNumberRgx.Match(cpg.GetLineString(0, ktp.LM, ktp.RM - ktp.LM));
                        if (m.Success) lnL.AddRange(";P" + m.Value.TrimEnd(' ') + " ");    //気持ち悪いけどこうしないと解答番号と誤認する可能性がある
                        else lnL.AddRange(";P" + cbk.NumberToNabccNumber(ktp.CurPg - pg1 + 1) + " ");
                    } else lnL.AddRange("\" ");
                    var ln = ktp.CurLn;
                    if (!position) {
                        int ltl = LastLineInPage(cpg, ktp);
                        if (ln > (ltl + 1) / 2) {
                            ln = ltl - ln + 1;
                            lnL.AddRange("\\O ");
                        }
                    }
                    lnL.AddRange(";L" + cbk.NumberToNabccNumber(ln));
                }

                // lnL is empty when the page had no hit, so only pages with hits are appended.
                if (lnL.Count() > 1) {
                    if (sbl.Count() > 0) sbl.AddRange("; ");
                    sbl.AddRange(lnL);
                }
                // Scanning ends early when the first line of the next page, still within
                // ProblemLastPage, triggers Stops.StopAction for the Exam kind.
                if (ktp.CurPg < pg2 && Stops.StopAction(cbk.GetLineString(ktp.CurPg + 1, 1, ktp.LM, ktp.RM - ktp.LM), CKindOfEditBook.Exam)) break;
            }
            return sbl.Count() < 1 ? null : new string(sbl.ToArray());
        }

        protected bool ExistsNoteSign(CPage cpg, CCalvifenPram cpr) {
            // Looks from the cursor line upward to AutoPage and returns true as soon as one line
            // matches NoteSignsRgx.
            if (cpr.CurLn < cpr.AutoPage) return false;
            var rst = false;
            for (int i = cpr.CurLn + 1; --i >= cpr.AutoPage;) {
                if (rst = NoteSignsRgx.Match(cpg.GetLineString(i, cpr.LM, cpr.RM - cpr.LM)).Success) break;
            }
            return rst;
        }

        /// <summary>
        /// アンダーラインの参考資料から点字の補正を行う
        /// </summary>
        protected string GetContentOnUnderline(CBook cbk, CCalvifenPram cpr, string sf) {
            if(string.IsNullOrWhiteSpace(sf)) return null;
            var ktp = cpr.Clone();
            // SetPLCFromSymbol locates sf and PopPLC moves ktp onto that position; failure of
            // either yields null.
            if (!SetPLCFromSymbol(cbk, ktp, sf, 1)) return null;
            if (!PopPLC(ktp)) return null;
            var cpg = cbk.ClonePage(ktp.CurPg);
            int ad = 0;
            string spg = ";--", epg = "--2", lin = cpg.GetLineString(ktp.CurLn, ktp.LM, ktp.RM - ktp.LM);
            // Two marker pairs are accepted: ";--" … "--2", or ";-'" … ",-2"; ad records which
            // pair was found and selects the post-processing branch below.
            int ind = lin.IndexOf(spg, ktp.CurCl);
            if (ind < 0) {
                spg = ";-'";
                if ((ind = lin.IndexOf(spg, ktp.CurCl)) < 0) return null;
                epg = ",-2";
                ad = 1;
            }
            int sw = 0;
            // Drops the three-character start marker so only the content is kept.
            lin = new string(lin.Skip(ind + 3).ToArray());
            var ksb = new List<char>();
            // Collects at most 10 lines. A line without the end marker is added trimmed, followed
            // by two spaces when Stops.PeriodForConnect returns 2 and one space otherwise.
            while (sw++ < 10) {
                if ((ind = lin.IndexOf(epg)) >= 0) {
                    ksb.AddRange(new string(lin.Take(ind).ToArray()).Trim(' '));
                    break;
                }
                ksb.AddRange(lin.Trim(' '));
                ksb.AddRange(Stops.PeriodForConnect(lin, ktp) == 2 ? "  ":" ");

                // Reaching BottomLine(0) moves to the next page of the book and continues at its
                // AutoPage line.
                if (++ktp.CurLn == cpg.BottomLine(0)) {
                    cpg = cbk.ClonePage(++ktp.CurPg);
                    ktp.CurLn = ktp.AutoPage;
                }

                lin = cpg.GetLineString(ktp.CurLn, ktp.LM, ktp.RM - ktp.LM);
            }
            var sgl = true;
            ind = 0;
            // For the ";--" marker outside Exam_English, the '-' characters are wrapped in turns:
            // ';' goes before the odd ones and '2' after the even ones. The whole result is then
            // enclosed as " -…-". For example, "a-b-c" becomes " -a;-b-2c-".
            if (ad == 0 && cpr.KindOfEditBook != CKindOfEditBook.Exam_English) {
                while ((ind = ksb.IndexOf('-', ind)) >= 0) {
                    ksb.Insert(sgl ? ind : ind + 1, sgl ? ';' : '2');
                    ind += sgl ? 2 : 1;
                    sgl = !sgl;
                }
                ksb.InsertRange(0, " -");
                ksb.Add('-');
            } else {
                // Otherwise '8' and '0' are searched in turns. With the ";-'" marker, ',' goes
                // before each '8' and '\'' after each '0'; for English with ";--", ',' goes before
                // each. The result is then enclosed in '8' … '0'. For example, with ad = 1, "x8y0"
                // becomes "8x,8y0'0".
                while ((ind = ksb.IndexOf(sgl ? '8' : '0', ind)) >= 0) {
                    if (ad == 1) {
                        ksb.Insert(sgl ? ind : ind + 1, sgl ? ',' : '\'');
                        ind += sgl ? 2 : 1;
                    } else {
                        ksb.Insert(ind, ',');
                        ind += 2;
                    }
                    sgl = !sgl;
                }
                ksb.Insert(0, '8');
                ksb.Add('0');
            }
            return new string(ksb.ToArray());
        }

    }

    /// <summary>
    /// Replaces the ";P#…" item on each found line of the cursor's page with ";L" plus that line's
    /// number, working forward from the cursor.
    /// </summary>
    internal class CToolsOfExam_SetLineNumberWithLOnGuideline : CToolsOfExam_Base {
        /*             

        Name = "SetLineNumberWithLOnGuideLine"
        ;P#X2 という綴項目記号から頁番号#Xを抽出し、行番号#Lを付加した;P#X;L2行というように編集する

        綴項目記号から#記号を抽出し、
                         012
                         1??
                         2???   ExtractX(cpg, line, >#<);

                         01234
                         ;P#p2   開始位置は;からと#までに限定する。
                              ;L5行から頁番号#aが付加される
        --------------------------------
        １．編集頁から、;Pという文字列を全行にわたって検索する。

        ２．有れば、後ろに;L行番号を付加して、元頁に登録する

        ３．全頁に同じ操作を行う

        --------------------------------

        編集頁は画面の左頁
        */

        internal override bool IsMyName(CCalvifenEditAction act) {
            if (act != CCalvifenEditAction.SetLineNumberWithLInPageOnGuideLine) return false;
            return true;
        }

        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true) {
            cpr.Result = false;
            // Lines above AutoPage are not edited; the page is returned as given with Result
            // false.
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            var tpg = cpr.CurPg;
            // NumberWithLOnGuideline reads the page back from the book, so the caller's edited
            // page has to be stored first.
            cbk.CopyPage(cpr.CurPg, cpg);
            var ktp = cpr.Clone();
            // Each pass searches from ktp's position and both clones take a position with PopPLC.
            // tkp's line is the one edited, and ktp's column is moved one past tkp's column so the
            // next search starts after this hit.
            while (GetPositionOfPageLine(cbk, ktp.Clone())) {
                var tkp = ktp.Clone();
                PopPLC(tkp);
                PopPLC(ktp);
                // Stops once the found position is on a different page from where the action
                // started.
                if (tpg != ktp.CurPg) break;
                ktp.CurCl = tkp.CurCl + 1;
                if (!(ktp.Result = NumberWithLOnGuideline(cbk, tkp))) break;
                cpr.CurLn = ktp.CurLn;
                cpr.CurCl = tkp.CurCl;
            }
            cpr.Result = ktp.Result;
            // Returns a fresh copy from the book because the edits were written there, not to cpg.
            return cbk.ClonePage(cpr.CurPg);
        }

        private bool NumberWithLOnGuideline(CBook cbk, CCalvifenPram pr) {
            var cpg = cbk.ClonePage(pr.CurPg);
            var tit = cpg.GetLineString(0);
            if (string.IsNullOrWhiteSpace(tit)) return false;
            var cst = tit.IndexOf(";P#");
            if (cst < 0 || cst > 10) return false;
            var lcl = cpg.GetLineList(pr.CurLn);
            // Replaces the five characters starting at that column with ";L" and the line number
            // formatted by NumberToNabccNumber with argument 2.
            lcl.RemoveRange(cst, 5);
            lcl.InsertRange(cst, ";L" + cbk.NumberToNabccNumber(pr.CurLn, 2));
            cpg.SetLineList(pr.CurLn, lcl);
            // On the line above, the character one past the column keeps only its low 8 bits, for
            // example (char)0x0141 % 256 gives 0x41.
            if (pr.CurLn > pr.AutoPage) {
                lcl = cpg.GetLineList(pr.CurLn - 1);
                lcl[cst + 1] = (char)(lcl[cst + 1] % 256);
                cpg.SetLineList(pr.CurLn - 1, lcl);
            }
            cbk.CopyPage(pr.CurPg, cpg);
            return true;
        }

        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, int jn = 0) {
            return ActionInExam(cbk, cpg, cpr, true);
        }
    }

    /// <summary>
    /// Works like SetLineNumberWithLOnGuideline, but keeps the leading character of the item and
    /// puts only the line number in place of the next three.
    /// </summary>
    internal class CToolsOfExam_SetLineNumberOnGuideline : CToolsOfExam_Base {
        /*             

        Name = "SetLineNumberOnGuideLine"
        ;P#X という綴項目記号から#記号を抽出し、頁番号#Xに編集する
        綴項目記号から#記号を抽出し、頁番号#の後に編集する
        一頁に同じ編集項目の綴項目記号は一つ

                         012
                         1??
                         2???   ExtractX(cpg, line, >#<);

                         01234
                         ;P#p2   開始位置は;からと#までに限定する。
                         ;P#a2    開始位置は;からと#までに限定する。
        --------------------------------
        １．編集頁から、;Pという文字列を全行にわたって検索する。
        ２．３．４は#orアルファベットで４に分かれる。
        ２．有れば、その後の#aをプレーン変数tpvにストアーする
        ３．次の#別綴項目記号について、頁数をストアーしておいたtpvで割り算して、余りを算出する
        ４．余りを頁数として、元頁に登録する（付録Aの編集に役に立つ）

        ５．全頁に同じ操作を行う

        --------------------------------

        編集頁は画面の左頁

        解決してきていること     　
            頁番号として、番号のほかに#AJ、#SGなど有り。
            ruleにより#A相当部分とする。
        暫定
            付録の付録の付録へのJumpは不可

        */

        internal override bool IsMyName(CCalvifenEditAction act) {
            if (act != CCalvifenEditAction.SetLineNumberInPageOnGuideLine) return false;
            return true;
        }

        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true) {
            cpr.Result = false;
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            var tpg = cpr.CurPg;
            cbk.CopyPage(cpr.CurPg, cpg);
            var ktp = cpr.Clone();
            while (GetPositionOfPageLine(cbk, ktp.Clone())) {
                var tkp = ktp.Clone();
                PopPLC(tkp);
                PopPLC(ktp);
                if (tpg != ktp.CurPg) break;
                ktp.CurCl = tkp.CurCl + 1;
                if (!(ktp.Result = NumberOnGuideline(cbk, tkp))) break;
                cpr.CurLn = ktp.CurLn;
                cpr.CurCl = tkp.CurCl;
            }
            cpr.Result = ktp.Result;
            return cbk.ClonePage(cpr.CurPg);
        }

        private bool NumberOnGuideline(CBook cbk, CCalvifenPram pr) {
            var cpg = cbk.ClonePage(pr.CurPg);
            var tit = cpg.GetLineString(0);
            if (string.IsNullOrWhiteSpace(tit)) return false;
            var cst = tit.IndexOf(";P#");
            if (cst < 0 || cst > 10) return false;
            var lcl = cpg.GetLineList(pr.CurLn);
            // Unlike the ";L" variant, the character at cst stays and only columns cst+1 to cst+3
            // are replaced.
            lcl.RemoveRange(cst + 1, 3);
            lcl.InsertRange(cst + 1, cbk.NumberToNabccNumber(pr.CurLn, 2));
            cpg.SetLineList(pr.CurLn, lcl);
            if (pr.CurLn > pr.AutoPage) {
                lcl = cpg.GetLineList(pr.CurLn - 1);
                lcl[cst + 1] = (char)(lcl[cst + 1] % 256);
                cpg.SetLineList(pr.CurLn - 1, lcl);
            }
            cbk.CopyPage(pr.CurPg, cpg);
            return true;
        }

        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, int jn = 0) {
            return ActionInExam(cbk, cpg, cpr, true);
        }
    }

    /// <summary>
    /// Looks for items from the bottom and rewrites each one as ";L" plus the line number of the
    /// position popped into tkp.
    /// </summary>
    internal class CToolsOfExam_ChangeLineFromBottomToTop : CToolsOfExam_Base {
        /*             

        Name = "ChangeLineFromBottomToTop"
        ;P#X という綴項目記号をみて、下部位置の行番号を上部位置の行番号に変更する

        --------------------------------
        １．編集頁から、;P#という文字列を全行にわたって検索する。
        ２．有れば、下部位置の;Lを抜き出して
            上部位置に編集を行う
        ３．全頁に同じ操作を行う
        --------------------------------

        編集頁は画面の右頁

        本ルーチンでは;P#Xは、可能性の低い「記号と数字１」を使ってもよい（;P2#X）
        */

        internal override bool IsMyName(CCalvifenEditAction act) {
            if (act != CCalvifenEditAction.ChangeLineFromBottomToTop) return false;
            return true;
        }

        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true) {
            cpr.Result = false;
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            cbk.CopyPage(cpr.CurPg, cpg);
            // cpr is advanced on every pass, so each search starts from the last edited position;
            // the loop runs until no further position is found.
            while (GetPositionOfPageLineFromBottom(cbk, cpr.Clone())) {
                var tkp = cpr.Clone();
                PopPLC(tkp);
                PopPLC(cpr);
                // The edit column comes from tkp, while the line and page come from cpr after its
                // own PopPLC.
                cpr.CurCl = tkp.CurCl;
                cpg = cbk.ClonePage(cpr.CurPg);
                ChangeLineToTop(cbk, cpg, cpr, tkp.CurLn);
                cbk.CopyPage(cpr.CurPg, cpg);
                cpr.Result = true;
            }
            // Returns the last edited page, or the given page unchanged when nothing was found.
            return cpg;
        }

        private void ChangeLineToTop(CBook cbk, CPage cpg, CCalvifenPram cpr, int ln) {
            var cll = cpg.GetLineList(cpr.CurLn);
            // Removes a six-character item at the column and then any letters A–J right after it;
            // FirstOrDefault yields '\0' at the end of the list, which ends the loop.
            cll.RemoveRange(cpr.CurCl, 6);
            var fst = cll.Skip(cpr.CurCl).FirstOrDefault();
            while ((fst >= 'A' && fst <= 'J')) {
                cll.RemoveAt(cpr.CurCl);
                fst = cll.Skip(cpr.CurCl).FirstOrDefault();
            }
            cll.InsertRange(cpr.CurCl, ";L" + cbk.NumberToNabccNumber(ln));
            while (cll.Count() < cpr.Cell) cll.Add(' ');
            cpg.SetLineList(cpr.CurLn, cll);
        }

        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, int jn = 0) {
            return ActionInExam(cbk, cpg, cpr, true);
        }
    }

    /// <summary>
    /// Types the content of an underline, found by the word left of the cursor, into the page at
    /// the cursor.
    /// </summary>
    internal class CToolsOfExam_GetContentFromUnderline : CToolsOfExam_Base {
        /*             

        Name = "GetContentFromUnderline"
        アンダーラインの数式・文を右辺にコピー貼り付けを行う
        アンダーラインの前の文字;-に続く全角表記 

        */

        internal override bool IsMyName(CCalvifenEditAction act) {
            if (act != CCalvifenEditAction.SetContentFromUnderline) return false;
            return true;
        }

        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true) {
            cpr.Result = false;
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            string line = cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            // The cursor line must contain text, because the symbol is taken from the text left of
            // the cursor.
            if (string.IsNullOrWhiteSpace(line)) return cpg;   //行末にアンダーラインが無い
            var sym = GetSymbolofUnderline(cpg, cpr);
            if (string.IsNullOrWhiteSpace(sym)) return cpg;
            cbk.CopyPage(cpr.CurPg, cpg);
            // The book gets the edited page first because GetContentOnUnderline reads lines
            // through cbk.ClonePage.
            if (string.IsNullOrWhiteSpace(line = GetContentOnUnderline(cbk, cpr.Clone(), sym))) return cpg;
            var eol = new CEditLine();
            // Each character goes through CEditLine.EditChar with cpr, so insertion follows its
            // cursor handling.
            foreach (var c in line) cpg = eol.EditChar(cbk, cpg, cpr, c);
            cpr.Result = true;
            return cpg;
        }

        private string GetSymbolofUnderline(CPage cpg, CCalvifenPram cpr) {
            //cpr.CurClはアンダーラインの位置
            if (cpr.CurCl <= cpr.LM) return null;
            var line = cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            if (string.IsNullOrWhiteSpace(line)) return null;
            line = new string(line.Take(cpr.CurCl - cpr.LM).ToArray()).TrimEnd(' ');
            int ind = line.LastIndexOf(' ');
            return ind < 0 ? null : new string(line.Skip(ind + 1).ToArray()) + ";-";
        }

        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, int jn = 0) {
            return ActionInExam(cbk, cpg, cpr, true);
        }
    }

    /// <summary>
    /// Tries four tools in a fixed order and returns the page from the first one that sets
    /// cpr.Result. Each later attempt receives the original cpg, not a failed attempt's page.
    /// </summary>
    internal class CToolsOfExam_SetPageLineFromTop : CToolsOfExam_Base {
        /*             

        Name = "SetPageLineFromTop"
        下部位置にある綴項目記号を見て、上部頭に記入する。
        いくつかの方法を試みる

        */

        internal override bool IsMyName(CCalvifenEditAction act) {
            if (act != CCalvifenEditAction.SetPageLineOfItemFromTop) return false;
            return true;
        }

        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true) {
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            var wkg = (CPage)null;
            var line = cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);         //Topが;,2112 c2506はだめ
            // A blank cursor line can only be handled by the underline tool, which searches the
            // lines above for the symbol.
            if (string.IsNullOrWhiteSpace(line)) {
                wkg = new CToolsOfExam_SetPageLine_FromUnderline().ActionInExam(cbk, cpg, cpr, bsw);
                if (cpr.Result) return wkg;
            }
            if (PLItemRgx.Match(line).Success) {
                wkg = new CToolsOfExam_SetPageLine_PLPlusSymbol().ActionInExam(cbk, cpg, cpr, bsw);
                if (cpr.Result) return wkg;
            }
            if (SymbolsFromTopRgx.Match(line).Success) {
                wkg = new CToolsOfExam_SetPageLine_WordAfterSymbol().ActionInExam(cbk, cpg, cpr, bsw);
                if (cpr.Result) return wkg;
            }
            // The note-sign check scans upward from the cursor line, so it applies even when the
            // cursor line itself has no note sign.
            if (ExistsNoteSign(cpg, cpr)) {
                wkg = new CToolsOfExam_SetPageLineOfNote().ActionInExam(cbk, cpg, cpr, bsw);
                if (cpr.Result) return wkg;
            }
            // When no strategy succeeds the original page is returned and cpr.Result is left as
            // the last tried tool set it.
            return cpg;
        }

        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, int jn = 0) {
            return ActionInExam(cbk, cpg, cpr, true);
        }
    }

    /// <summary>
    /// Same as SetPageLineFromTop but passes bsw = false, so GetPLStringOfItem counts lines in the
    /// lower half of a page from the bottom with the "\O " mark.
    /// </summary>
    internal class CToolsOfExam_SetPageLineFromTopOrBottom : CToolsOfExam_Base {
        /*             

        Name = "SetPageLineFromTopOrBotttom"
        普段はここを実行（2015/12/04）

        */

        internal override bool IsMyName(CCalvifenEditAction act) {
            if (act != CCalvifenEditAction.SetPageLineOfItemFromTopOrBottom) return false;
            return true;
        }

        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true) {
            return new CToolsOfExam_SetPageLineFromTop().ActionInExam(cbk, cpg, cpr, false);
        }

        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, int jn = 0) {
            return ActionInExam(cbk, cpg, cpr, false);
        }
    }

    /// <summary>
    /// Replaces a ";P&lt;symbol&gt;" item at the end of the cursor line with the references to that
    /// symbol found on earlier pages of the problem.
    /// </summary>
    internal class CToolsOfExam_SetPageLine_PLPlusSymbol : CToolsOfExam_Base {
        /*             

        Name = "SetPageLine_PLPlusSymbol"
        ;P#X2a　;Xa　#Xのように頁数の簡略な綴項目記号から#記号を抽出し、頁番号#Xに編集する
        綴項目記号から#記号を抽出し、頁番号#の後に編集する
        一頁に同じ編集項目の綴項目記号は一つでなくてはならない

                         012
                         1??
                         2???   ExtractX(cpg, line, >#<);

                         01234
                         ;P#p2   開始位置は;からと#までに限定する。
                         ;P#a2    開始位置は;からと#までに限定する。
        --------------------------------
        １．編集頁から、;という文字列を全行にわたって検索する。
        ２．ａは#orアルファベットにより判断する
        ２．有れば、そのあとの綴項目記号の文字列をプレーン変数tpvにストアーする
        ３．全頁の、次の#別綴項目記号について、頁数をストアーしておいたtpvで割り算して、
            余り。行数をtstとする
        ４．余りを頁数（ただし余りが０では商を頁数とする）として、元頁に登録する
        ５．あと４行であることの表示をする。編集数式で動く
        ６．全頁に同じ操作を行う

        --------------------------------

        編集頁は画面の左頁

        解決してきていること     　
            頁番号として、番号のほかに#AJ、#SGなど有り。
            ruleにより#A相当部分とする。

        付録には、番号と記号による;Pを入れること。
        頁の2/3は番号記号を使わない（計算処理が楽）

        暫定
            付録の付録の付録へのJumpは不可

        */

        internal override bool IsMyName(CCalvifenEditAction act) {
            // The same action is also accepted by SetPageLineFromTop and the other SetPageLine
            // tools, so IsMyName alone does not tell them apart.
            if (act != CCalvifenEditAction.SetPageLineOfItemFromTop) return false;
            return true;
        }

        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true) {
            cpr.Result = false;
            // Clearing from the cursor first means the ";P" item must lie before the cursor. The
            // returned page keeps this clear even when a later check fails.
            cpg = new CEditInPageOnly().ActionInPage(CCalvifenEditAction.ClearLineFromCursorToEnd, cpg, cpr.Clone());
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            var line = cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            if (string.IsNullOrWhiteSpace(line)) return cpg;   //は無い
            var m = PLItemRgx.Match(line);
            if (!m.Success) return cpg;
            // The symbol is the matched item without its leading ";P" and trailing spaces.
            var sym = m.Value.Substring(2).TrimEnd(' ');
            if (string.IsNullOrWhiteSpace(sym)) return cpg;
            cbk.CopyPage(cpr.CurPg, cpg);
            if (string.IsNullOrWhiteSpace(line = GetPLStringOfItem(cbk, cpr.Clone(), sym, bsw))) return cpg;
            // Moves the cursor to where the ";P" item starts, so the second clear removes the item
            // and the new string is typed in its place.
            cpr.CurCl = m.Index + cpr.LM;
            cpg = new CEditInPageOnly().ActionInPage(CCalvifenEditAction.ClearLineFromCursorToEnd, cpg, cpr.Clone());
            var eol = new CEditLine();
            foreach (var c in line) cpg = eol.EditChar(cbk, cpg, cpr, c);
            cpr.Result = true;
            return cpg;
        }

        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, int jn = 0) {
            return ActionInExam(cbk, cpg, cpr, true);
        }
    }

    /// <summary>
    /// For a blank cursor line, builds the references to the underline symbol found in the block of
    /// text above and types them starting two columns after LM.
    /// </summary>
    internal class CToolsOfExam_SetPageLine_FromUnderline : CToolsOfExam_Base {
        /*             

        Name = "SetPageLine_FromUnderLine"
        ;-はアンダーラインの直前にあり、-まで連続する（以前はタイトルは直後にあった ）
           012345554321
           ;-記号−98　，③-ア　---;’-2’-2??-4---8-1  追加済
       012345554321
           ;--308  4  2a           追加済

       ;@?? ＋　３桁の数字
       中央表示　！！　中央表示

    --------------------------------

    編集頁は画面の右頁

    --------------------------------
    */

        internal override bool IsMyName(CCalvifenEditAction act) {
            if (act != CCalvifenEditAction.SetPageLineOfItemFromTop) return false;
            return true;
        }

        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true) {
            cpr.Result = false;
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            string line = cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            // This tool only writes into an empty line; a line with text is left to the other
            // strategies.
            if (!string.IsNullOrWhiteSpace(line)) return cpg;         //は有る
            var sym = GetSymbolofUnderline(cpg, cpr);
            if (string.IsNullOrWhiteSpace(sym)) return cpg;
            cbk.CopyPage(cpr.CurPg, cpg);
            if (string.IsNullOrWhiteSpace(line = GetPLStringOfItem(cbk, cpr.Clone(), sym, bsw))) return cpg;
            // The reference is typed starting two cells in from the left margin.
            cpr.CurCl = cpr.LM + 2;
            var nol = new CEditLine();
            foreach (var c in line) cpg = nol.EditChar(cbk, cpg, cpr, c);
            cpr.Result = true;
            return cpg;
        }

        private string GetSymbolofUnderline(CPage cpg, CCalvifenPram cpr) {
            // Joins the non-blank lines above the cursor, nearest last, up to the first blank line
            // or AutoPage. It returns the text after the first space of the SymbolsOfUnderlineRgx
            // match plus ";-".
            if (cpr.CurLn < cpr.AutoPage + 1) return null;
            var ln = string.Empty;
            for (int i = cpr.CurLn; --i >= cpr.AutoPage;) {
                var l = cpg.GetLineString(i, cpr.LM, cpr.RM - cpr.LM);
                if (string.IsNullOrWhiteSpace(l)) break;
                ln = l + ln;
            }
            if (string.IsNullOrWhiteSpace(ln)) return null;
            var m = SymbolsOfUnderlineRgx.Match(ln);
            if (!m.Success) return null;
            return m.Value.Substring(m.Value.IndexOf(' ') + 1) + ";-";
        }

        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, int jn = 0) {
            return ActionInExam(cbk, cpg, cpr, true);
        }
    }

    /// <summary>
    /// Uses the short symbol at the start of the cursor line, matched by SymbolsFromTopRgx, as the
    /// search key and appends the references after the line's text.
    /// </summary>
    internal class CToolsOfExam_SetPageLine_WordAfterSymbol : CToolsOfExam_Base {
        /*             

        Name = "SetPageLine_WordAfterSymbol"

        *#AE2   **#SG？？   ；#F？？ \O  --181-1  〃参照　　７#P2???-b  ｜/アルファベットに限らない
        上り下りに対応
        外接長方形に対応
        論理のダブル定義を許可（半径７を#P2有　中心半径と展開幅↓は１‐１‐２‐３と妥協の関係にあるため）

        x記号や長い文章（--181-1 ）は暫定
        今回、変更の数字表現は*#アルファベット

        */

        internal override bool IsMyName(CCalvifenEditAction act) {
            if (act != CCalvifenEditAction.SetPageLineOfItemFromTop) return false;
            return true;
        }

        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true) {
            cpr.Result = false;
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            string line = cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
            if (string.IsNullOrWhiteSpace(line)) return cpg;
            // The symbol must be surrounded by at least two spaces on each side, so a plain
            // indented word does not match.
            var m = SymbolsFromTopRgx.Match(line);
            if (!m.Success) return cpg;
            var sym = m.Value.Trim(' ');
            if (string.IsNullOrWhiteSpace(sym)) return cpg;
            cbk.CopyPage(cpr.CurPg, cpg);
            if (string.IsNullOrWhiteSpace(line = GetPLStringOfItem(cbk, cpr.Clone(), sym, bsw))) return cpg;
            // The reference starts two cells after the last non-space character of the line,
            // clamped to RM. For example, LM = 1 and 20 characters of text give column 23.
            cpr.CurCl = cpr.LM + cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM).TrimEnd(' ').Length + 2;
            if (cpr.CurCl > cpr.RM) cpr.CurCl = cpr.RM;
            var meb = new CEditLine();
            foreach (var c in line) cpg = meb.EditChar(cbk, cpg, cpr, c);
            cpr.Result = true;
            return cpg;
        }

        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, int jn = 0) {
            return ActionInExam(cbk, cpg, cpr, true);
        }
    }

    /// <summary>
    /// Takes the nearest note sign at or above the cursor as the search key and appends the
    /// references after the text of the cursor line.
    /// </summary>
    internal class CToolsOfExam_SetPageLineOfNote : CToolsOfExam_Base {
        /*             

        Name = "SetPageLineOfNote"
        　　注； ***-#A-1
　　　　　;※　＃　2
　　　　　;3-3
　　　　　;※　３
　　　　　总　；
　　　　　95;
　　　　　\O ；

        頁数による綴項目記号とsym　の読み込みと、lineの編集

        --------------------------------

        編集頁は画面の右頁

        Topが　　000  ｜ で始まる場合があったためContainsに変更

        */

        internal override bool IsMyName(CCalvifenEditAction act) {
            if (act != CCalvifenEditAction.SetPageLineOfItemFromTop) return false;
            return true;
        }

        internal override CPage ActionInExam(CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true) {
            cpr.Result = false;
            if (cpr.CurLn < cpr.AutoPage) return cpg;
            var sym = GetSymbolofNote(cpg, cpr);
            if (string.IsNullOrWhiteSpace(sym)) return cpg;
            cbk.CopyPage(cpr.CurPg, cpg);
            var line = string.Empty;
            if (string.IsNullOrWhiteSpace(line = GetPLStringOfItem(cbk, cpr.Clone(), sym, bsw))) return cpg;
            cpr.CurCl = cpr.LM + cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM).TrimEnd(' ').Length + 2;
            if (cpr.CurCl > cpr.RM) cpr.CurCl = cpr.RM;
            var meb = new CEditLine();
            foreach (var c in line) cpg = meb.EditChar(cbk, cpg, cpr, c);
            cpr.Result = true;
            return cpg;
        }

        private string GetSymbolofNote(CPage cpg, CCalvifenPram cpr) {
            if (cpr.CurLn < cpr.AutoPage) return null;
            // The cursor line is checked first; otherwise lines above are checked until one
            // matches or a blank line ends the block.
            var ntm = NoteSignsRgx.Match(cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM));
            if (ntm.Success) return ntm.Value.Trim(' ');
            var line = string.Empty;
            for (int i = cpr.CurLn; --i >= cpr.AutoPage;) {
                if (string.IsNullOrWhiteSpace(line = cpg.GetLineString(i, cpr.LM, cpr.RM - cpr.LM))) break;
                if ((ntm = NoteSignsRgx.Match(line)).Success) break;
            }
            // ntm holds the last match tried, so a blank line or reaching AutoPage without a match
            // gives null.
            return !ntm.Success ? null : ntm.Value.Trim(' ');
        }

        internal override CPage JumpInBook(CBook cbk, CPage cpg, CCalvifenPram cpr, int jn = 0) {
            return ActionInExam(cbk, cpg, cpr, true);
        }
    }
}
