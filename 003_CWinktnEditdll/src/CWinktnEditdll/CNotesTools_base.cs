/*
 * Builds a list of the notes found on a run of book pages and can move each listed note to the
 * bottom of the page that cites it, under a note line. StartPage walks back from the current page
 * while Stops links each page to the one before it, and both MakeListOfNotes and
 * MoveNotesToBelowInPage work from that start page. All methods share the mutable SingleNoteSign:
 * SetSingleSign updates it from each sign found, and it then drives note prefixes, numbering and
 * the note line label. The three subclasses differ only in the sign patterns they match, the text
 * put around each note, and whether the noted word is taken from after the sign or before it.
 */
using RalveTor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CWinktnEditdll
{
    /// <summary>
    /// Methods take Clone() copies of the cursor parameters before changing CurPg or CurLn.
    /// </summary>
    abstract class CNotesTools_base
    {
        ///
        ///
        /// 注意ラインのスペース数を数えるとき、行先頭の多行スペースを除外するために
        /// RgxLocalPageString.Match(line).Value.TakeWhile(sp => (sp != ' '));
        /// によってブック注ページの場合を取り出している
        ///
        protected Regex RgxLocalPageString = new Regex(@"#[A-J]{1,3}\s{0,}$");
        Regex RgxPL = new Regex(";P#[A-J]{1,3}\\s(\\\\O\\s){0,1};L#[A-J]{1,2}");
        CCheckStopping Stops = new CCheckStopping();
        /// <summary>
        /// Shared state holding the sign form in use. SetSingleSign replaces it while scanning, and
        /// HeadOfNote, TailOfNote, GetNoteSign, NoteLine, NoteNumber and ResetNoteSignsInPage all
        /// read it, so the order in which a sign is seen matters.
        /// </summary>
        protected string SingleNoteSign = ";2";

        internal abstract string MyName { get; }
        protected abstract Regex RgxNoteSign { get; }
        protected abstract Regex RgxNoteSignForDictionary { get; }
        protected abstract string HeadOfNote { get; }
        protected abstract string TailOfNote { get; }
        protected abstract string TopSpacesInLine { get; }
        protected abstract string GetNoteSign(string ns);

        internal bool IsMyName(string sn)
        {
            // Compares character by character, so the name must match exactly, including case.
            return MyName.SequenceEqual(sn);
        }

        /// <summary>
        /// Leaves the form unchanged when ch equals its first character; otherwise '9' gives "99",
        /// a quote gives the quote-9 form, and any other character gives ";2".
        /// </summary>
        private void SetSingleSign(char ch)
        {
            /// ページの注記期間の最初の記号（SingleNoteSign.FirstOrDefault()）と同じ、
            /// あるいはそれが他の注記記号そのものであるなら、期間中の
            /// 注記記号は変更しない
            System.Char chf = SingleNoteSign.FirstOrDefault();
            if ((ch == chf)) {
                return;
            };
            switch (ch) {
                case '9':
                    SingleNoteSign = @"99";
                    break;
                case '\"':
                    SingleNoteSign = @"""9";
                    break;
                default:
                    // case ';'
                    SingleNoteSign = @";2";
                    break;
            }
        }

        /// <summary>
        /// Tests the three sign starts in order and takes the first that occurs in sg; when none
        /// occurs, the previous form carries over to later matches.
        /// </summary>
        private void SetSingleSign(string sg)
        {
            if (sg.IndexOf(@";#") >= 0) {
                SingleNoteSign = @";2";
            } else if (sg.IndexOf(@"""9#") >= 0) {
                SingleNoteSign = @"""9";
            } else if (sg.IndexOf(@"99#") >= 0) {
                SingleNoteSign = @"99";
            }
        }

        internal bool InsertNoteList(CBook cbk, CCalvifenPram cpr, bool pl = true)
        {
            var ns = MakeListOfNotes(cbk, cpr.Clone(), pl);

            if (ns == null) { return false; }
            if (ns.Count() < 1) { return false; };

            CCalvifenPram crp = cpr.Clone();
            crp.CurLn = 1;
            if (!Stops.InsertListOfNotes(cbk.GetLineString(cpr.CurPg, 1))) {
                new CInsertPage().InsertPage(CCalvifenEditAction.InsertPageOnAutoMode, cbk, crp.Clone());
                cbk.SetLineString(crp.CurPg, crp.CurLn, "    7@N37", crp.LM);
            };

            crp.CurLn++;
            foreach (var l in ns.Select(l => { return l; }).Reverse()) {
                new CInsertLine().InsertLine(CCalvifenEditAction.InsertLineToNoteInBook, cbk, crp.Clone());
                cbk.SetLineString(crp.CurPg, crp.CurLn, l, crp.LM);
            }

            return true;
        }

        /// <summary>
        /// Collects one list entry per note sign on each page from StartPage up to the page before
        /// the current one. With pl set, it adds a locator giving the page string and the line
        /// number, counted from whichever end of the page is nearer.
        /// </summary>
        internal List<string> MakeListOfNotes(CBook cbk, CCalvifenPram cpr, bool pl = true)
        {
            List<string> nl = new List<string>();

            // ローカルページ番号とラインとリストから、注を付加した
            // ローカルページ番号ラインのリストを作る

            int istp = StartPage(cbk, cpr);
            if (istp < 1) {
                return nl;
            }

            List<char> cs = new List<char>();
            List<char> sl = new List<char>();
            int lss = 0;
            // Usable line width; an entry plus its locator must fit within it to share one line.
            int ll = cpr.RM - cpr.LM;
            while (istp < cpr.CurPg) {
                var pl1 = cbk.NthPage(istp++).LineListInPage(cpr.LM, cpr.RM - cpr.LM);
                if (pl) {
                    lss = 0;
                    cs.Clear();
                    var pld = RgxLocalPageString.Match(pl1.First().Line);
                    if (pld.Success == true) {
                        cs.AddRange("  ;P");
                        // The match may include trailing whitespace, so only the characters before
                        // the first space are kept.
                        cs.AddRange(pld.Value.TakeWhile(c => (c != ' ')));
                        // lss ends as the number of lines up to and including the last non-blank
                        // one; for example, 25 lines with the last 3 blank gives 22.
                        lss = pl1.Count();
                        for (; lss > 0; lss--) {
                            if (!string.IsNullOrWhiteSpace(pl1[lss - 1].Line)) break;
                        }
                    }
                }
                foreach (var le in pl1.Select((e, i) => new { Line = e.Line, i = i })) {
                    if (!string.IsNullOrWhiteSpace(le.Line)) {
                        foreach (Match m in RgxNoteSign.Matches(le.Line).OfType<Match>()) {
                            // Must run before GetNoteSign, HeadOfNote and TailOfNote, because they
                            // read the form this sets.
                            SetSingleSign(m.Value);
                            var nts = new List<char>();
                            nts.AddRange(TopSpacesInLine);
                            var nt = GetNoteSign(m.Value);
                            nts.AddRange(nt);
                            nts.AddRange(HeadOfNote);
                            // Without "after" in the name, the noted word is the first
                            // space-delimited run following the sign in the line; otherwise it is
                            // taken from the match itself, up to the sign's first character.
                            if (!MyName.Contains("after")) {
                                nts.AddRange(le.Line.Skip(m.Index + m.Value.Length).SkipWhile(c => { return (c == ' '); }).TakeWhile(d => { return (d != ' '); }));
                            } else {
                                nts.AddRange(m.Value.SkipWhile(c => { return (c == ' '); }).TakeWhile(d => { return (d != SingleNoteSign.FirstOrDefault()); }));
                            }
                            nts.AddRange(TailOfNote);
                            if (pl) {
                                sl.Clear();
                                sl.AddRange(cs);
                                if (le.i <= lss / 2) {
                                    sl.AddRange(" ;L");
                                    sl.AddRange(cbk.NumberToNabccNumber(le.i, 0));
                                } else {
                                    sl.AddRange(" \\O ;L");
                                    sl.AddRange(cbk.NumberToNabccNumber(lss - le.i, 0));
                                }
                                // If the locator would push the entry past the width, it goes on
                                // its own line, indented by the length of the matched sign.
                                if (nts.Count() + sl.Count() <= ll) {
                                    nts.AddRange(sl);
                                    nl.Add(new string(nts.ToArray()));
                                } else {
                                    nl.Add(new string(nts.ToArray()));
                                    sl.InsertRange(0, Enumerable.Repeat(' ', m.Value.Length));
                                    nl.Add(new string(sl.ToArray()));
                                }
                            } else {
                                nl.Add(new string(nts.ToArray()));
                            }
                        }
                    }
                }
            }
            return nl;
        }

        /// <summary>
        /// Steps back one page at a time while Stops says the page continues the one before it;
        /// returns 0 when the walk ends below page 1.
        /// </summary>
        private int StartPage(CBook cbk, CCalvifenPram cpr)
        {
            int pl = cpr.CurPg;
            while (Stops.CheckPageLine(cbk.GetLineString(pl - 1, 0), cbk.GetLineString(pl, 0))) {
                pl--;
            }
            if (pl >= 1) {
                return pl;
            };
            return 0;
        }

        /// 戻り値は 0:挿入不要、1:挿入線、-1:挿入ページ
        private int CheckInsertNoteBelow(CBook cbk, CCalvifenPram cpr, int ilines)
        {
            int crp = cpr.CurPg;
            int crl = cpr.CurLn;
            CPage crpg = cbk.ClonePage(crp);
            // mlp is lowered past trailing blank lines, so remp below counts the free lines at the
            // page foot.
            int mlp = crpg.MaxLine();
            while (string.IsNullOrWhiteSpace(crpg.GetLineString(mlp - 1, cpr.LM, cpr.RM - cpr.LM))) { mlp--; };
            int remp = crpg.MaxLine() - mlp; //NoteSpace
            if (!crpg.ExistNoteLine()) {
                // One extra line is needed for the note line itself when the page has none yet.
                ilines += 1;
                if (ilines <= remp) return 0;
                if (crl >= crpg.MaxLine() - ilines) return -1;    // 挿入ページ
                return 1;     //挿入線
            };
            int lb = crpg.BottomLine();
            int fb = lb;
            while (string.IsNullOrWhiteSpace(crpg.GetLineString(fb - 1, cpr.LM, cpr.RM - cpr.LM))) { fb--; };
            // With a note line present, the blank lines just above it (lb − fb) also count as free
            // space.
            if (ilines <= remp + (lb - fb)) return 0;
            if (crl + ilines >= lb + remp) return -1;    // 挿入ページ
            return 1;     //挿入線
        }

        private bool GetNoteSpacesbelowInpage(CBook cbk, CCalvifenPram cpr, int ilines)
        {
            // ブックページに注記を挿入できる領域を確保する
            // 空き状況に応じてページを挿入、あるいは注挿入線を挿入する
            // １ページ内で処理を完結できない場合、戻り値がfalseになる

            CCalvifenPram crp = cpr.Clone();
            int intlan = 0;
            // When a new page is needed, the lines from the cursor move on, any blank lines left
            // at the cursor are deleted, and false tells the caller to look on the next page.
            if ((intlan = CheckInsertNoteBelow(cbk, crp.Clone(), ilines)) == -1) {
                // ページ挿入
                new CInsertLine().InsertLine(CCalvifenEditAction.InsertLinesFromCursorToNextPage, cbk, crp.Clone());
                if (cbk.NthPage(crp.CurPg).ExistNoteLine()) {
                    crp.CurLn = cpr.CurLn;
                    while (string.IsNullOrWhiteSpace(cbk.GetLineString(crp.CurPg, crp.CurLn, crp.LM, crp.RM - crp.LM))) {
                        new CDeleteLine().DeleteLine(CCalvifenEditAction.DeleteLineInPage, cbk, crp.Clone());
                    };
                };
                return false;  // 呼び出し側は、挿入ページがあるので一段下がる
            };
            // Inserting at the note line pushes the existing note block down until the last line
            // of the page is no longer blank.
            if (cbk.NthPage(crp.CurPg).ExistNoteLine()) {
                crp.CurLn = cbk.NthPage(crp.CurPg).BottomLine();
                int i = cbk.NthPage(crp.CurPg).MaxLine() - 1;
                while (string.IsNullOrWhiteSpace(cbk.GetLineString(crp.CurPg, i, crp.LM, crp.RM - crp.LM))) {
                    new CInsertLine().InsertLine(CCalvifenEditAction.InsertLineInPage, cbk, crp.Clone());
                };
                crp.CurLn = cpr.CurLn;
            } else {
                ilines += 1;
            };
            // The cursor moves up by the needed line count from the bottom line, and that is where
            // lines are split off to the next page when the check returned 1.
            crp.CurLn = cbk.NthPage(crp.CurPg).BottomLine() - ilines;
            if (intlan == 1) {
                new CInsertLine().InsertLine(CCalvifenEditAction.InsertLinesFromCursorToNextPage, cbk, crp.Clone());
            };
            if (cbk.NthPage(crp.CurPg).ExistNoteLine()) {
                // Blank lines at that position are deleted while blank, so that the new notes
                // close up under the text.
                while (string.IsNullOrWhiteSpace(cbk.GetLineString(crp.CurPg, crp.CurLn, crp.LM, crp.RM - crp.LM))) {
                    new CDeleteLine().DeleteLine(CCalvifenEditAction.DeleteLineInPage, cbk, crp.Clone());
                };
            };
            return true;
        }

        private bool InsertNoteBelowInPage(CBook cbk, CCalvifenPram cpr, List<string> sls)
        {
            // 注記を挿入するため、全体のライン数をチェックして
            // これをページ内に挿入するか、場合により当該ページを複数ページにして
            // 空白を確保する

            if (sls == null) { return false; };
            if (sls.Count() < 1) { return false; };

            // 注記挿入可能行確保
            if (!GetNoteSpacesbelowInpage(cbk, cpr, sls.Count())) {
                return false;    // ページの下部が充分空いていないので、ページが下がった
            };

            /// 注記の挿入
            if (!cbk.NthPage(cpr.CurPg).ExistNoteLine()) {
                // The count is of entries whose first character is a space; NoteLine uses it only
                // to choose between its singular and plural label.
                var cs = NoteLine(cpr, sls.Select(l => { return (l.FirstOrDefault() == ' ' ? 1 : 0); }).Sum());
                sls.Insert(0, new string(cs.ToArray()));
            }
            // その位置から、上の段に向かって１行ずつ挿入
            CCalvifenPram crp = cpr.Clone();
            // Writing starts at MaxLine − 1 and moves up, so the reversed list lands in its
            // original order at the page foot.
            crp.CurLn = cbk.NthPage(cpr.CurPg).MaxLine();
            foreach (var l in sls.Select(l => { return l; }).Reverse()) {
                cbk.SetLineString(crp.CurPg, --crp.CurLn, l, crp.LM, crp.RM - crp.LM);
            }
            // 注記線の上にある空白行を削除する

            crp.CurLn = cbk.NthPage(crp.CurPg).BottomLine();
            // Working upward from the note line toward AutoPage, blank lines are deleted until the
            // first non-blank line is reached.
            while (--crp.CurLn >= crp.AutoPage) {
                if (!string.IsNullOrWhiteSpace(cbk.GetLineString(crp.CurPg, crp.CurLn, crp.LM, crp.RM - crp.LM))) {
                    break;
                }
                new CDeleteLine().DeleteLine(CCalvifenEditAction.DeleteLineInPage, cbk, crp.Clone());
            }
            return true;
        }

        /// <summary>
        /// 注リストの内容を、開始ページからカレントページまでの
        /// 注記号のあるページの下部に移動し、注記号と書式を整える
        /// </summary>
        internal bool MoveNotesToBelowInPage(CBook cbk, CCalvifenPram cpr)
        {
            // Reads the notes list on the current page into a dictionary keyed by sign, places
            // each entry under the page that cites it, then renumbers and reindents the notes on
            // every page before the current one.
            Dictionary<string, List<string>> dsl = MakeDictionaryForNotesOfBelowPage(cbk, cpr.Clone());
            if (dsl == null) { return false; }
            if (dsl.Count() < 1) { return false; }
            int istp = StartPage(cbk, cpr);
            if (istp < 1) { return false; }
            CCalvifenPram crp = cpr.Clone();
            crp.CurPg = istp;
            crp.CurLn = crp.AutoPage;
            crp.CurCl = crp.LM;

            /// insert in each page
            int i = 0;
            string key;
            string he = cbk.GetLineString(cpr.CurPg, 1, cpr.LM, cpr.RM - cpr.LM);
            // Tries the 101 numbers from 0 to 100 as keys; only numbers present in the dictionary
            // trigger a search.
            while (i <= 100) {
                key = NoteNumber(cbk, i++);
                if (dsl.ContainsKey(key)) {
                    crp.CurPg = istp - 1;
                    while (he != cbk.GetLineString(++crp.CurPg, 1, cpr.LM, cpr.RM - cpr.LM)) {
                        crp.CurLn = crp.AutoPage;
                        CSearchWord srd = new CSearchWord();
                        var ptr = srd.SearchWord(CCalvifenEditAction.SearchWordToNoteLineInPage, cbk, crp, key);
                        if (ptr > 0) {
                            crp.CurLn = ptr % 10000 / 100;
                            // A false result means the citing page was split, so the walk
                            // continues on the next page to find the sign there.
                            if (InsertNoteBelowInPage(cbk, crp, dsl[key])) { break; };
                        };
                    };
                };
            };
            crp.CurPg = istp;
            while (crp.CurPg < cpr.CurPg) {
                ResetNoteSignsInPage(cbk, crp.Clone());
                ReformatNotesBelowInPage(cbk, crp.Clone());
                crp.CurPg++;
            }
            return true;
        }

        internal Dictionary<string, List<string>> MakeDictionaryForNotesOfBelowPage(CBook cbk, CCalvifenPram cpr)
        {
            CCalvifenPram crp = cpr.Clone();
            if (!Stops.InsertListOfNotes(cbk.GetLineString(cpr.CurPg, 1))) {
                    return null;
            };
            Dictionary<string, List<string>> d = new Dictionary<string, List<string>>();
            List<string> ls = null;
            for (int pg = crp.CurPg, ln = 2; pg <= cbk.MaxPage(); pg++) {
                if (!RgxNoteSignForDictionary.Match(cbk.GetLineString(pg, ln, crp.LM, crp.RM - crp.LM)).Success) { break; };
                CPage curpg = cbk.ClonePage(pg);
                string l = string.Empty;
                // A page ends at an empty or whitespace-only line.
                while (!String.IsNullOrEmpty(l = curpg.GetLineString(ln++, crp.LM, crp.RM - crp.LM))) {
                    if (string.IsNullOrWhiteSpace(l)) break;
                    Match mt = RgxNoteSignForDictionary.Match(l);
                    if (mt.Success) {
                        ls = new List<string>();
                        ls.Add(l);
                        // For a duplicate key, the first entry is kept, and the later sign's
                        // continuation lines go to a list that is not stored.
                        if (!d.ContainsKey(mt.Groups[1].Value.Trim())) {
                            d.Add(mt.Groups[1].Value.Trim(), ls);
                        }
                    } else {
                        if (ls != null) {
                            ls.Add(l);
                        };
                    }
                }
                ln = 1;
            };
            return d;
        }

        /// <summary>
        /// Rewrites the signs on one page so that they match the notes below its note line: a lone
        /// note gets the single form, and several notes are renumbered 1, 2 and so on.
        /// </summary>
        private bool ResetNoteSignsInPage(CBook cbk, CCalvifenPram cpr)
        {
            CCalvifenPram crp = cpr.Clone();
            List<string> nl = HowManyNotesBelowInPage(cbk, crp);
            if (nl == null) { return false; }
            if (nl.Count() < 1) { return false; }
            CSearchWord srd = new CSearchWord();
            int ptr = 0;
            crp.CurLn = crp.AutoPage;
            if (nl.Count() == 1) {
                // Each pass searches again from AutoPage, so all occurrences are replaced,
                // including the one in the note area.
                while (nl.First() != SingleNoteSign && (ptr = srd.SearchWord(CCalvifenEditAction.SearchWordForwardInPage, cbk, crp.Clone(), nl.First())) > 0) {
                    var ln = ptr % 10000 / 100;
                    var cl = ptr % 10000 % 100 - crp.LM;
                    var ls = cbk.GetLineString(crp.CurPg, ln, crp.LM, crp.RM - crp.LM).ToList();
                    var le = nl.First().Length;
                    ls.RemoveRange(cl, le);
                    ls.InsertRange(cl, SingleNoteSign);
                    // Trailing spaces make up the difference between the old sign and the
                    // two-character form, so the line keeps its length.
                    ls.AddRange(Enumerable.Repeat(' ', le - 2));
                    cbk.SetLineString(crp.CurPg, ln, new string(ls.ToArray()), crp.LM, crp.RM - crp.LM);
                }
            } else {
                int j = 0;
                while (j < nl.Count()) {
                    var s = nl[j];
                    // A sign that already carries its sequence number is skipped.
                    if (s == NoteNumber(cbk, j + 1)) {
                        j++;
                        continue;
                    }
                    while ((ptr = srd.SearchWord(CCalvifenEditAction.SearchWordForwardInPage, cbk, crp.Clone(), s)) > 0) {
                        var ln = ptr % 10000 / 100;
                        var cl = ptr % 10000 % 100 - crp.LM;
                        var ls = cbk.GetLineString(crp.CurPg, ln, crp.LM, crp.RM - crp.LM).ToList();
                        var le = s.Length;
                        var p = NoteNumber(cbk, j + 1);
                        ls.RemoveRange(cl, le);
                        ls.InsertRange(cl, p);
                        // The line is padded at the end by the old length minus the new one,
                        // keeping columns after it in place.
                        ls.AddRange(Enumerable.Repeat(' ', le - p.Length));
                        cbk.SetLineString(crp.CurPg, ln, new string(ls.ToArray()), crp.LM, crp.RM - crp.LM);
                    }
                    j++;
                }
            }
            return true;
        }

        /// <summary> 
        /// カレントページの注記線より下を走査して、注記号のリストを返す
        /// </summary>
        private List<string> HowManyNotesBelowInPage(CBook cbk, CCalvifenPram cpr)
        {
            if (cpr.CurPg > cbk.MaxPage()) return null;
            CPage page = cbk.ClonePage(cpr.CurPg);
            if (!page.ExistNoteLine()) { return null; }
            List<string> nl = new List<string>();
            int l = page.BottomLine();
            string s = string.Empty;
            // Reads from the line after the note line until the first blank line.
            while (!string.IsNullOrWhiteSpace((s = page.GetLineString(++l, cpr.LM, cpr.RM - cpr.LM)))) {
                Match m = RgxNoteSignForDictionary.Match(s);
                if (m.Success) {
                    // The sign is the match without its leading spaces, cut at the first space or,
                    // if it has none, minus the final non-space character that the pattern
                    // requires; both ";2 X" and ";2X" give ";2".
                    var snm = new string(m.Value.SkipWhile(c => { return (c == ' '); }).ToArray());
                    if (snm.Contains(' ')) {
                        snm = new string(snm.TakeWhile(c => { return (c != ' '); }).ToArray());
                    } else {
                        snm = new string(snm.Take(snm.Length - 1).ToArray());
                    }
                    nl.Add(snm);
                }
            }
            return nl;
        }

        /// <summary>
        /// Indents continuation lines below the note line so that they align under the text
        /// following their sign. The edit is made on a cloned page and then copied back.
        /// </summary>
        private bool ReformatNotesBelowInPage(CBook cbk, CCalvifenPram cpr)
        {
            if (cpr.CurPg > cbk.MaxPage()) return false;
            CPage page = cbk.ClonePage(cpr.CurPg);
            if (!page.ExistNoteLine()) { return true; }
            int l = page.BottomLine();
            int z = 0;
            string s = string.Empty;
            while (!string.IsNullOrWhiteSpace((s = page.GetLineString(++l, cpr.LM, cpr.RM - cpr.LM)))) {
                Match m = RgxNoteSignForDictionary.Match(s);
                if (m.Success) {
                    // The indent z carries over to the continuation lines that follow a sign line,
                    // and a sign starting with any other character keeps the previous z.
                    char c = m.Value.FirstOrDefault();
                    if (c == ' '){
                        //" " 空白
                        z = 0;
                    } else if (c == ';') {
                        //";11*2" ";2*2"
                        var i = m.Value.IndexOf('2');
                        // For a match of ";#A2 X", '2' is at index 3, giving an indent of 4.
                        z = i <= 0 ? 0 : i + 1;
                    } else if (c == '"' || c == '9') {
                        //"""9#3" "9""9#3"
                        z = m.Value.IndexOf(' ') > 0 ? 3 : 0;
                    }
                } else {
                    List<char> csa = new List<char>();
                    csa.AddRange(s.SkipWhile(c => { return (c == ' '); }));
                    int t = z;
                    while (--t >= 0) {
                        csa.Insert(0, ' ');
                    }
                    // The line is padded to the full width RM − LM.
                    while (csa.Count() < cpr.RM - cpr.LM) {
                        csa.Add(' ');
                    }
                    page.SetLineString(l, new string(csa.ToArray()), cpr.LM, cpr.RM - cpr.LM);
                }
            }
            cbk.CopyPage(cpr.CurPg, page);
            return true;
        }

        /// <summary>
        /// Builds a full-width note line with the label centred between runs of '3'. For example, a
        /// width of 40 with the 5-character label gives 17 on the left and 18 on the right.
        /// </summary>
        protected List<char> NoteLine(CCalvifenPram cpr, int n = 1)
        {
            string nsb = " @N3 ";
            if ((SingleNoteSign.FirstOrDefault() == '9' || (SingleNoteSign.FirstOrDefault() == '\"'))) {
                nsb = (n == 1 ? " ,NOTE " : " ,NOTES ");
            }
            List<char> l = new List<char>();
            int lft = (cpr.RM - cpr.LM - nsb.Length) / 2;
            l.AddRange(Enumerable.Repeat('3', lft));
            l.AddRange(nsb);
            l.AddRange(Enumerable.Repeat('3', cpr.RM - cpr.LM - lft - nsb.Length));
            return l;
        }

        /// <summary>
        /// The ';' form puts the number between ';' and '2'; the other forms append the number to
        /// SingleNoteSign.
        /// </summary>
        protected string NoteNumber(CBook cbk, int n)
        {
            return SingleNoteSign.FirstOrDefault() == ';' ? ";" + cbk.NumberToNabccNumber(n, 0) + "2" : SingleNoteSign + cbk.NumberToNabccNumber(n, 0);
        }

    }

    /// <summary>
    /// Matches bare signs, keeps them whole, and adds no leading spaces.
    /// </summary>
    class CNotesToolsAuto : CNotesTools_base
    {
        internal override string MyName { get { return "auto"; } }
        override protected Regex RgxNoteSign { get { return new Regex(@"(?:;#[A-J]{1,3}2|[9\""]9#[A-J]{1,3})"); } }
        override protected Regex RgxNoteSignForDictionary { get { return new Regex(@"^\s{0,2}(;#[A-J]{1,3}2\s{0,1}|;2\s{0,1}|[""9]9#[A-J]{1,3}\s)\S"); } }
        /// <summary>
        /// The ';' form needs no separator, while the other forms get " 8".
        /// </summary>
        override protected string HeadOfNote { get { return SingleNoteSign.FirstOrDefault() == (';') ? "" : " 8"; } }
        override protected string TailOfNote { get { return (SingleNoteSign.FirstOrDefault() == ';') ? " 33" : "0 33"; } }
        override protected string TopSpacesInLine { get { return @""; } }
        override protected string GetNoteSign(string ns)
        {
            return ns;
        }
    }

    /// <summary>
    /// Matches a sign together with the word just before it, and lists that word.
    /// </summary>
    class CNotesToolsAutoAfterWord : CNotesTools_base
    {
        internal override string MyName { get { return "autoafterword"; } }
        /// <summary>
        /// The word part excludes whitespace, '^' and ';', and the lazy quantifier keeps it to the
        /// shortest run before the sign.
        /// </summary>
        override protected Regex RgxNoteSign { get { return new Regex(@"(^|\s)[^\s^;]{1,}?(?:;#[A-J]{1,3}2|[9\""]9#[A-J]{1,3})"); } }
        override protected Regex RgxNoteSignForDictionary { get { return new Regex(@"^\s{0,2}(?:;#[A-J]{1,3}2|;2|[""9]9#[A-J]{1,3})\s\S"); } }
        override protected string TopSpacesInLine { get { return "  "; } }
        override protected string HeadOfNote { get { return SingleNoteSign.FirstOrDefault() == (';') ? " " : " 8"; } }
        override protected string TailOfNote { get { return (SingleNoteSign.FirstOrDefault() == ';') ? " 33" : "0 33"; } }
        override protected string GetNoteSign(string ns)
        {
            char c = this.SingleNoteSign.FirstOrDefault();
            int i;
            // Drops everything before the first occurrence of the sign's first character; if that
            // character is absent, the match is returned unchanged.
            if ((i = ns.IndexOf(c)) < 0) { return ns; };
            return new string(ns.Skip(i).ToArray());
        }
    }

    /// <summary>
    /// Matches bare signs like CNotesToolsAuto, but indents entries by two spaces and separates the
    /// ';' form with a space.
    /// </summary>
    class CNotesToolsOldAuto : CNotesTools_base
    {
        internal override string MyName { get { return "oldauto"; } }
        override protected Regex RgxNoteSign { get { return new Regex(@"(;#[A-J]{1,3}2|[9\""]9#[A-J]{1,3})"); } }
        override protected Regex RgxNoteSignForDictionary { get { return new Regex(@"^\s{0,2}(?:;#[A-J]{1,3}2|;2|[""9]9#[A-J]{1,3})\s\S"); } }
        override protected string TopSpacesInLine { get { return "  "; } }
        override protected string HeadOfNote { get { return SingleNoteSign.FirstOrDefault() == (';') ? " " : " 8"; } }
        override protected string TailOfNote { get { return (SingleNoteSign.FirstOrDefault() == ';') ? " 33" : "0 33"; } }
        override protected string GetNoteSign(string ns)
        {
            return ns;
        }
    }
}
