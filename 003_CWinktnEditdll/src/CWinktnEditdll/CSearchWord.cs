/*
 * Finds text in a paged book and reports either where it is or how often it occurs. SearchWord
 * picks one strategy object by edit action, and each strategy reads lines through
 * CBook.GetLineString inside the column window from LM up to RM. Page strategies scan the lines of
 * one page, while book strategies clone the parameters and run a fresh page strategy page by page.
 * Positions come back packed as page*10000 + line*100 + column, counts as plain numbers, and -1
 * means no hit or no usable word. The strategies live as long as the CSearchWord object, so each
 * keeps its last word and regex state between calls.
 */
using RalveTor;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CWinktnEditdll
{
    public class CSearchWord
    {
        /// <summary>
        /// When no strategy claims the action, the first entry (the forward in-page search) is
        /// used; strategies built on SetSearchWord reuse their stored word when swd is null or
        /// empty.
        /// </summary>
        public int SearchWord(CCalvifenEditAction act, CBook cbk, CCalvifenPram cpr, string swd = null)
        {
            CSearchWord_Base ck = Factory.FirstOrDefault(c => c.IsMyName(act)) ?? Factory.First(); ;

            return ck.Search(cbk, cpr, swd);
        }

        /// <summary>
        /// Each of the 14 entries answers to a different action, so the lookup finds at most one;
        /// the order matters only for the fallback.
        /// </summary>
        CSearchWord_Base[] Factory = new CSearchWord_Base[]
        {
            new CSearchWordForwardInPage(),
            new CSearchWordBackwardInPage(),
            new CSearchWordForwardInBook(),
            new CSearchWordBackwardInBook(),
            new CSearchWordForwardInProblem(),
            new CSearchWordToNoteLineInPage(),
            new CSearchWordForwardRegexInPage(),
            new CSearchWordForwardRegexInBook(),
            new CSearchWordForwardRegexInProblem(),
            new CSearchWordForwardInPage_HowMany(),
            new CSearchWordForwardInBook_HowMany(),
            new CSearchWordBackwardInPage_HowMany(),
            new CSearchWordBackwardInBook_HowMany(),
            new CSearchWordReplaceWord(),
        };
    }

    /// <summary>
    /// Holds plain-text state in Word, plus a regex built from plain text or from a raw pattern,
    /// and the last match with the offset it was taken from, which later calls depend on.
    /// </summary>
    internal abstract class CSearchWord_Base
    {
        internal abstract CCalvifenEditAction MyName { get; }

        internal abstract int Search(CBook cbk, CCalvifenPram cpr, string swd = null);

        internal bool IsMyName(CCalvifenEditAction act)
        {
            if (act != MyName) return false;

            return true;
        }

        /// <summary>
        /// Keeps the stored Word when swd is empty, so a repeated search needs no word; it fails
        /// only when neither a new word nor a stored one exists.
        /// </summary>
        protected bool SetSearchWord(string swd)
        {
            if (string.IsNullOrEmpty(swd) && string.IsNullOrEmpty(Word)) return false;

            if (!string.IsNullOrEmpty(swd)) Word = swd;

            return true;
        }

        protected int Forward(string s, int pos = 0)
        {
            if (string.IsNullOrWhiteSpace(s)) return -1;
            if (string.IsNullOrEmpty(Word)) return -1;

            if (pos >= s.Length) return -1;

            return s.IndexOf(Word, pos);
        }

        /// <summary>
        /// A pos of -1, or any pos past the end, starts the search at the last character: for a
        /// string of length 8 and pos 20 the search starts at index 7.
        /// </summary>
        protected int Backward(string s, int pos = -1)
        {
            if (string.IsNullOrWhiteSpace(s)) return -1;
            if (string.IsNullOrEmpty(Word)) return -1;

            if (pos == -1) pos = s.Length - 1;
            if (pos >= s.Length) pos = s.Length - 1;

            return s.LastIndexOf(Word, pos);
        }

        protected string GetOneLine(CBook cbk, int pg, int ln, int stp, int cnt)
        {
            return cbk.GetLineString(pg, ln, stp, cnt);
        }

        /// <summary>
        /// Joins a line and the line after it with one space, so a phrase broken at the line end
        /// can still match; with no following line only the first line is returned.
        /// </summary>
        protected string GetTwoLines(CBook cbk, int pg, int ln, int stp, int cnt)
        {
            string r1 = cbk.GetLineString(pg, ln, stp, cnt);
            if (string.IsNullOrEmpty(r1)) return r1;

            List<char> lNew = new List<char>();
            lNew.AddRange(r1);

            string r2 = NextLine(cbk, pg, ln, stp, cnt);
            if (string.IsNullOrEmpty(r2))
                return new string(lNew.ToArray());

            lNew.Add(' ');
            lNew.AddRange(r2);

            return new string(lNew.ToArray());
        }

        private string NextLine(CBook cbk, int pg, int ln, int stp, int cnt)
        {
            int max_ln = cbk.NthPage(pg).MaxLine();

            if (ln < max_ln - 1)
                return cbk.GetLineString(pg, ln + 1, stp, cnt);


            if (pg == cbk.MaxPage())
                return null;

            return cbk.GetLineString(pg + 1, 1, stp, cnt);
        }


        /// <summary>
        /// Mirrors NextLine for writing, but bounds the page with BottomLine(ln); on the last page
        /// it writes nothing and returns null.
        /// </summary>
        private string SetNextLine(CBook cbk, string s, int pg, int ln, int stp, int cnt)
        {
            int l = cbk.NthPage(pg).BottomLine(ln);

            if (ln < l - 1)
                return cbk.SetLineString(pg, ln + 1, s, stp, cnt);

            if (pg == cbk.MaxPage())
                return null;

            return cbk.SetLineString(pg + 1, 1, s, stp, cnt);
        }


        /// <summary>
        /// Removes the text of the last regex match, which must come from RegexForward on this same
        /// line; the match starts at RgxPos + RgxMatch.Index.
        /// </summary>
        protected bool DeleteWordInTwoLines(CBook cbk, int pg, int ln, int stp, int cnt)
        {
            if (string.IsNullOrEmpty(RgxWord)) return false;
            if (RGXSearch == null) return false;
            if (RgxMatch.Success == false) return false;


            string lineSrc = cbk.GetLineString(pg, ln, stp, cnt);
            if (string.IsNullOrEmpty(lineSrc)) return false;


            List<char> lTo = new List<char>();
            lTo.AddRange(lineSrc.Take(RgxMatch.Index + RgxPos));

            // A match that ends inside the window is cut out and the line is padded back to cnt.
            // Example: cnt 10, line "ab XY cd  ", RgxPos 0 and match "XY" at 3 give "ab  cd"
            // followed by four spaces.
            if (RgxPos + RgxMatch.Index + RgxMatch.Value.Length <= cnt)
            {
                lTo.AddRange(lineSrc.Skip(RgxPos + RgxMatch.Index + RgxMatch.Value.Length));
                while (lTo.Count() < cnt) lTo.Add(' ');

                cbk.SetLineString(pg, ln, new string(lTo.ToArray()), stp, cnt);
                return true;
            }

            // The match runs into the next line, so the joined text after the match is appended
            // and then reflowed across both lines.
            string lineNext = NextLine(cbk, pg, ln, stp, cnt);
            if (string.IsNullOrEmpty(lineNext)) return false;

            lineSrc = lineSrc + ' ' + lineNext;

            lTo.AddRange(lineSrc.Skip(RgxPos + RgxMatch.Index + RgxMatch.Value.Length));

            // If index cnt, which is the slot for the joining space, is not a space, a word would
            // straddle the line end. p becomes the last space after the match start and before
            // cnt, or the match start itself, and spaces are inserted there until that word moves
            // past cnt.
            if (lTo.Skip(cnt).FirstOrDefault() != ' ')
            {
                int p = RgxPos + RgxMatch.Index;
                int i = p;
                while (++i < cnt)
                    if (lTo.Skip(i).FirstOrDefault() == ' ')
                        p = i;

                while (lTo.Skip(cnt).FirstOrDefault() != ' ')
                    lTo.Insert(p, ' ');
            }
            // Keeps cnt characters plus the separator, then the next line's leading spaces so its
            // indentation survives, then the remaining text with its own leading spaces dropped,
            // padded to 2 * cnt + 1.
            List<char> lLeft = new List<char>();
            lLeft.AddRange(lTo.Take(cnt + 1));
            lLeft.AddRange(lineNext.TakeWhile(d => d == ' '));
            lLeft.AddRange(lTo.Skip(cnt).SkipWhile(d => d == ' '));

            while (lLeft.Count() < 2 * cnt + 1) lLeft.Add(' ');

            cbk.SetLineString(pg, ln, new string(lLeft.Take(cnt).ToArray()), stp, cnt);
            SetNextLine(cbk, new string(lLeft.Skip(cnt + 1).ToArray()), pg, ln, stp, cnt);

            return true;
        }

        /// <summary>
        /// Uses swd as a raw pattern and clears the compiled regex and last match, so the next
        /// RegexForward compiles the pattern again.
        /// </summary>
        protected bool SetSearchRgxWord(string swd)
        {
            RgxWord = (string.IsNullOrEmpty(swd)) ? null : swd;
            RGXSearch = null;
            RgxMatch = null;

            if (!string.IsNullOrEmpty(RgxWord)) return true;

            return false;
        }

        /// <summary>
        /// Escapes regex special characters, and each run of spaces becomes \s{1,}, which also
        /// matches the space that GetTwoLines inserts between lines. Example: "a.b  c" becomes
        /// a\.b\s{1,}c.
        /// </summary>
        protected bool SetSearchRgxWordFromNormalWord(string swd)
        {
            if (string.IsNullOrEmpty(swd))
                RgxWord = null;
            else
            {
                List<char> lTo = new List<char>();

                foreach (char c in swd)
                {
                    if (c == ' ')
                    {
                        if (lTo.LastOrDefault() != '}')
                            lTo.AddRange("\\s{1,}");
                    }
                    else
                    {
                        if (SpecialForRgx.Contains(c)) lTo.Add('\\');
                        lTo.Add(c);
                    }
                }

                RgxWord = new string(lTo.ToArray());
                RGXSearch = null;
                RgxMatch = null;
            }

            if (!string.IsNullOrEmpty(RgxWord)) return true;

            return false;
        }

        /// <summary>
        /// Matching runs on the substring that starts at pos, so indices and anchors count from
        /// pos. RgxPos keeps that offset for NextRegexForward and DeleteWordInTwoLines, and the
        /// returned index is absolute.
        /// </summary>
        protected int RegexForward(string s, int pos = 0)
        {
            if (string.IsNullOrEmpty(RgxWord)) return -1;
            if (string.IsNullOrWhiteSpace(s)) return -1;

            if (pos >= s.Length) return -1;

            RgxPos = pos;

            if (RGXSearch == null)
                RGXSearch = new Regex(RgxWord);

            RgxMatch = RGXSearch.Match(new string(s.Skip(pos).ToArray()));

            if (!RgxMatch.Success) return -1;

            return RgxMatch.Index + pos;
        }

        /// <summary>
        /// Continues on the same substring as the last match and gives -1 once matches run out or
        /// when no RegexForward has succeeded.
        /// </summary>
        protected int NextRegexForward()
        {
            if (RGXSearch == null) return -1;
            if (RgxMatch == null) return -1;
            if (!RgxMatch.Success) return -1;

            RgxMatch = RgxMatch.NextMatch();

            if (!RgxMatch.Success) return -1;

            return RgxMatch.Index + RgxPos;
        }

        /// <summary>
        /// Counts every match from pos without changing RgxMatch or RgxPos.
        /// </summary>
        protected int HowManyRegexForward(string s, int pos = 0)
        {
            if (string.IsNullOrEmpty(RgxWord)) return -1;
            if (string.IsNullOrWhiteSpace(s)) return -1;

            if (pos >= s.Length) return -1;

            if (RGXSearch == null)
                RGXSearch = new Regex(RgxWord);

            Match mt = RGXSearch.Match(new string(s.Skip(pos).ToArray()));

            int i = 0;
            for (; mt.Success; i++, mt = mt.NextMatch()) ;

            return i;
        }

        protected string Word = string.Empty;
        /// <summary>
        /// In the Problem searches, decides whether the scan may go on to the next page.
        /// </summary>
        protected CCheckStopping Stops = new CCheckStopping();

        string SpecialForRgx = @"[]()-\?*.+:^$";

        string RgxWord;

        Regex RGXSearch;
        Match RgxMatch;
        int RgxPos;
    }

    internal class CSearchWordForwardInPage : CSearchWord_Base
    {
        internal override CCalvifenEditAction MyName { get => CCalvifenEditAction.SearchWordForwardInPage; }

        /// <summary>
        /// Scans downward from the cursor line and returns the first match that starts inside the
        /// window. The cursor column is clamped and made relative: with LM 2 and RM 34, CurCl 10
        /// gives 8, CurCl 1 gives 0, and CurCl 40 gives 31.
        /// </summary>
        internal override int Search(CBook cbk, CCalvifenPram cpr, string swd = null)
        {
            if (!SetSearchRgxWordFromNormalWord(swd)) return -1;

            int n_pg = cpr.CurPg;
            int n_ln = cpr.CurLn - 1;

            int l_win = cpr.LM;
            int w_win = cpr.RM - cpr.LM;
            int p_cur = (cpr.CurCl < cpr.LM) ? 0 : (cpr.CurCl >= (cpr.RM)) ? w_win - 1 : cpr.CurCl - cpr.LM;

            int p_word = -1;
            string lsrc;

            int jmax = cbk.PageLine(n_pg);

            // n_ln is pre-incremented, so the first pass reads the cursor line itself, and an
            // empty line ends the scan.
            while (!string.IsNullOrEmpty(lsrc = GetTwoLines(cbk, n_pg, ++n_ln, l_win, w_win)))
            {
                p_word = RegexForward(lsrc, p_cur);
                // A match at or past w_win starts in the appended next line and is left for that
                // line's own pass; later lines are searched from column 0, and the scan stops at
                // line PageLine.
                if (p_word < 0 || p_word >= w_win)
                {
                    p_cur = 0;
                    p_word = -1;

                    if (n_ln == jmax)
                        break;
                }
                else
                    break;
            }

            if (p_word < 0) return p_word;

            return n_pg * 10000 + n_ln * 100 + p_word + cpr.LM;
        }
    }

    internal class CSearchWordForwardInPage_HowMany : CSearchWord_Base
    {
        internal override CCalvifenEditAction MyName { get => CCalvifenEditAction.SearchWordForwardInPageHowMany; }

        /// <summary>
        /// Counts matches that start inside the window, from the cursor to the first empty line. A
        /// match in the appended line ends that line's count and is counted on its own pass.
        /// </summary>
        internal override int Search(CBook cbk, CCalvifenPram cpr, string swd = null)
        {
            if (!SetSearchRgxWordFromNormalWord(swd)) return -1;

            CCalvifenPram kpr2 = cpr.Clone();

            int n_pg = kpr2.CurPg;
            int n_ln = kpr2.CurLn - 1;

            int l_win = cpr.LM;
            int w_win = cpr.RM - cpr.LM;
            int p_cur = (cpr.CurCl < cpr.LM) ? 0 : (cpr.CurCl >= cpr.RM) ? w_win - 1 : cpr.CurCl - cpr.LM;

            int p_word = -1;
            int n_word = 0;

            string lsrc;

            while (!string.IsNullOrEmpty(lsrc = GetTwoLines(cbk, n_pg, ++n_ln, l_win, w_win)))
            {
                p_word = RegexForward(lsrc, p_cur);

                p_cur = 0;

                for (; p_word >= 0 && p_word < w_win; p_word = NextRegexForward()) n_word++;
            }

            return n_word;
        }
    }

    internal class CSearchWordForwardRegexInPage : CSearchWord_Base
    {
        internal override CCalvifenEditAction MyName { get => CCalvifenEditAction.SearchWordForwardRegexInPage; }

        /// <summary>
        /// The raw pattern runs on single lines, so a match cannot span a line end; the first match
        /// at or after the cursor is returned.
        /// </summary>
        internal override int Search(CBook cbk, CCalvifenPram cpr, string swd = null)
        {
            if (!SetSearchRgxWord(swd)) return -1;

            int n_pg = cpr.CurPg;
            int n_ln = cpr.CurLn - 1;

            int l_win = cpr.LM;
            int w_win = cpr.RM - cpr.LM;
            int p_cur = (cpr.CurCl < cpr.LM) ? 0 : (cpr.CurCl >= (cpr.RM)) ? w_win - 1 : cpr.CurCl - cpr.LM;

            int p_word = -1;
            string lsrc;

            while (!string.IsNullOrEmpty(lsrc = GetOneLine(cbk, n_pg, ++n_ln, l_win, w_win)))
            {
                p_word = RegexForward(lsrc, p_cur);
                if (p_word >= 0)
                    break;

                p_cur = 0;
            }

            if (p_word < 0) return p_word;

            return n_pg * 10000 + n_ln * 100 + p_word + cpr.LM;
        }
    }

    internal class CSearchWordBackwardInPage : CSearchWord_Base
    {
        internal override CCalvifenEditAction MyName { get => CCalvifenEditAction.SearchWordBackwardInPage; }

        internal override int Search(CBook cbk, CCalvifenPram cpr, string swd = null)
        {
            if (!SetSearchRgxWordFromNormalWord(swd)) return -1;
            // A cursor line numbered below AutoPage, or at or before LM on line AutoPage, has
            // nothing before it.
            if (cpr.CurLn < cpr.AutoPage) return - 1;
            if (cpr.CurLn == cpr.AutoPage && cpr.CurCl <= cpr.LM) return - 1;

            int n_pg = cpr.CurPg;
            int n_ln = cpr.CurLn + 1;

            int l_win = cpr.LM;
            int w_win = cpr.RM - cpr.LM;
            // With LM 2 and CurCl 10, p_cur is 9, so relative columns 0 to 8 qualify, including
            // the cursor column.
            int p_cur = cpr.CurCl - cpr.LM + 1;

            int p_word = -1;
            int p_pos = -1;
            string lsrc;

            // n_ln starts one past the cursor line and is pre-decremented, so the first pass reads
            // the cursor line; every match is walked and the last one before p_cur is kept.
            while (!string.IsNullOrEmpty(lsrc = GetTwoLines(cbk, n_pg, --n_ln, l_win, w_win)))
            {
                p_word = RegexForward(lsrc, 0);
                for(; p_word >= 0; p_word = NextRegexForward())
                {
                    if (p_word < p_cur) p_pos = p_word;
                }

                if (p_pos >= 0) break;

                if (n_ln == cpr.AutoPage)
                    break;

                // Earlier lines are searched across the whole window, but matches in the appended
                // following line still do not count; the scan stops at line AutoPage.
                p_cur = w_win;
            }

            if (p_pos < 0) return p_pos;

            return n_pg * 10000 + n_ln * 100 + p_pos + cpr.LM;
        }
    }

    internal class CSearchWordBackwardInPage_HowMany : CSearchWord_Base
    {
        internal override CCalvifenEditAction MyName { get => CCalvifenEditAction.SearchWordBackwardInPageHowMany; }

        internal override int Search(CBook cbk, CCalvifenPram cpr, string swd = null)
        {
            if (!SetSearchRgxWordFromNormalWord(swd)) return -1;
            if (cpr.CurLn < cpr.AutoPage) return -1;
            if (cpr.CurLn == cpr.AutoPage && cpr.CurCl <= cpr.LM) return -1;

            int n_pg = cpr.CurPg;
            int n_ln = cpr.CurLn + 1;

            int l_win = cpr.LM;
            int w_win = cpr.RM - cpr.LM;
            int p_cur = cpr.CurCl - cpr.LM + 1;

            int n_word = 0;
            int p_word = -1;

            string lsrc;

            while (!string.IsNullOrEmpty(lsrc = GetTwoLines(cbk, n_pg, --n_ln, l_win, w_win)))
            {
                p_word = RegexForward(lsrc, 0);

                for (; p_word >= 0 && p_word < p_cur; p_word = NextRegexForward()) n_word++;

                if (n_ln == cpr.AutoPage)
                    break;

                p_cur = w_win;
            }

            return n_word;
        }
    }

    internal class CSearchWordForwardInBook : CSearchWord_Base
    {
        internal override CCalvifenEditAction MyName { get => CCalvifenEditAction.SearchWordForwardInBook; }

        /// <summary>
        /// Searches a clone so the caller's position does not move, and starts each later page at
        /// line AutoPage and column LM. Any hit is at least LM, so a smaller value means no hit.
        /// </summary>
        internal override int Search(CBook cbk, CCalvifenPram cpr, string swd = null)
        {
            if (!SetSearchWord(swd)) return -1;

            CCalvifenPram kpr2 = cpr.Clone();
            int p_word = -1;

            // Each call builds a fresh page searcher with empty state; only this object's Word
            // carries over between calls.
            CSearchWordForwardInPage csp = new CSearchWordForwardInPage();

            int jmax = cbk.MaxPage();
            while (kpr2.CurPg <= jmax)
            {
                if ((p_word = csp.Search(cbk, kpr2, Word)) >= kpr2.LM) break;

                ++kpr2.CurPg;
                kpr2.CurLn = kpr2.AutoPage;
                kpr2.CurCl = kpr2.LM;
            }

            if (p_word < kpr2.LM) return -1;
            return p_word;
        }
    }

    internal class CSearchWordForwardInBook_HowMany : CSearchWord_Base
    {
        internal override CCalvifenEditAction MyName { get => CCalvifenEditAction.SearchWordForwardInBookHowMany; }

        /// <summary>
        /// Adds up the page counts from the current page to the last. cpr.NResult on the caller's
        /// object gets the highest page with a hit, or 0.
        /// </summary>
        internal override int Search(CBook cbk, CCalvifenPram cpr, string swd = null)
        {
            if (!SetSearchWord(swd)) return -1;

            CCalvifenPram kpr2 = cpr.Clone();
            int n_word = 0;
            int l_pg = 0;

            CSearchWordForwardInPage_HowMany csp = new CSearchWordForwardInPage_HowMany();
            int p_word = -1;

            int jmax = cbk.MaxPage();
            while (kpr2.CurPg <= jmax)
            {
                if ((p_word = csp.Search(cbk, kpr2, Word)) > 0)
                {
                    n_word += p_word;
                    l_pg = kpr2.CurPg;
                }

                ++kpr2.CurPg;
                kpr2.CurLn = kpr2.AutoPage;
                kpr2.CurCl = kpr2.LM;
            }

            cpr.NResult = l_pg;

            return n_word;
        }
    }

    internal class CSearchWordForwardRegexInBook : CSearchWord_Base
    {
        internal override CCalvifenEditAction MyName { get => CCalvifenEditAction.SearchWordForwardRegexInBook; }

        internal override int Search(CBook cbk, CCalvifenPram cpr, string swd = null)
        {
            if (!SetSearchRgxWord(swd)) return -1;

            CCalvifenPram kpr2 = cpr.Clone();
            int p_word = -1;

            CSearchWordForwardRegexInPage csp = new CSearchWordForwardRegexInPage();

            int jmax = cbk.MaxPage();
            while (kpr2.CurPg <= jmax)
            {
                // A positive packed value counts as found; if no page matches, -1 comes back.
                if ((p_word = csp.Search(cbk, kpr2, swd)) > 0) break;

                ++kpr2.CurPg;
                kpr2.CurLn = kpr2.AutoPage;
                kpr2.CurCl = kpr2.LM;
            }

            return p_word;
        }
    }

    internal class CSearchWordBackwardInBook : CSearchWord_Base
    {
        internal override CCalvifenEditAction MyName { get => CCalvifenEditAction.SearchWordBackwardInBook; }

        /// <summary>
        /// After the cursor's own page, each earlier page is searched from line MaxLine() - 1 and
        /// column RM - 1, which makes p_cur the full window width; page 1 is searched last.
        /// </summary>
        internal override int Search(CBook cbk, CCalvifenPram cpr, string swd = null)
        {
            if (!SetSearchWord(swd)) return -1;

            CCalvifenPram kpr2 = cpr.Clone();
            int p_word = -1;

            CSearchWordBackwardInPage csp = new CSearchWordBackwardInPage();

            if ((p_word = csp.Search(cbk, kpr2, Word)) >= kpr2.LM) return p_word;


            while (--kpr2.CurPg >= 1)
            {
                kpr2.CurLn = cbk.NthPage(kpr2.CurPg).MaxLine() - 1;
                kpr2.CurCl = kpr2.RM - 1;

                if ((p_word = csp.Search(cbk, kpr2, Word)) >= kpr2.LM)
                    break;
            }

            if (p_word < kpr2.LM) return -1;
            return p_word;
        }
    }

    internal class CSearchWordBackwardInBook_HowMany : CSearchWord_Base
    {
        internal override CCalvifenEditAction MyName { get => CCalvifenEditAction.SearchWordBackwardInBookHowMany; }

        /// <summary>
        /// Because l_pg is overwritten while the pages go down, cpr.NResult ends as the lowest page
        /// with a hit, or 0.
        /// </summary>
        internal override int Search(CBook cbk, CCalvifenPram cpr, string swd = null)
        {
            if (!SetSearchWord(swd)) return -1;

            CCalvifenPram kpr2 = cpr.Clone();
            int n_word = 0;
            int l_pg = 0;

            CSearchWordBackwardInPage_HowMany csp = new CSearchWordBackwardInPage_HowMany();
            int p_word = -1;

            while (kpr2.CurPg >= 1)
            {
                if ((p_word = csp.Search(cbk, kpr2, Word)) > 0)
                {
                    n_word += p_word;
                    l_pg = kpr2.CurPg;
                }

                if (--kpr2.CurPg < 1) break;
                kpr2.CurLn = cbk.NthPage(kpr2.CurPg).MaxLine() - 1;
                kpr2.CurCl = kpr2.RM - 1;
            }

            cpr.NResult = l_pg;

            return n_word;
        }
    }

    internal class CSearchWordForwardInProblem : CSearchWord_Base
    {
        internal override CCalvifenEditAction MyName { get => CCalvifenEditAction.SearchWordForwardInProblem; }

        internal override int Search(CBook cbk, CCalvifenPram cpr, string swd = null)
        {
            if (!SetSearchWord(swd)) return -1;

            CCalvifenPram kpr2 = cpr.Clone();
            int p_word = -1;

            CSearchWordForwardInPage csp = new CSearchWordForwardInPage();

            int jmax = cbk.MaxPage();
            while (kpr2.CurPg <= jmax)
            {
                if ((p_word = csp.Search(cbk, kpr2, Word)) > 0 ||
                   !Stops.CheckPageLine(cbk.GetLineString(kpr2.CurPg, 0), cbk.GetLineString(kpr2.CurPg + 1, 0))
                    )
                    break;

                ++kpr2.CurPg;
                kpr2.CurLn = kpr2.AutoPage;
                kpr2.CurCl = kpr2.LM;
            }

            return p_word;
        }
    }

    internal class CSearchWordForwardRegexInProblem : CSearchWord_Base
    {
        internal override CCalvifenEditAction MyName { get => CCalvifenEditAction.SearchWordForwardRegexInProblem; }

        internal override int Search(CBook cbk, CCalvifenPram cpr, string swd = null)
        {
            if (!SetSearchRgxWord(swd)) return -1;

            CCalvifenPram kpr2 = cpr.Clone();
            int p_word = -1;

            CSearchWordForwardRegexInPage csp = new CSearchWordForwardRegexInPage();

            int jmax = cbk.MaxPage();
            while (kpr2.CurPg <= jmax)
            {
                if ((p_word = csp.Search(cbk, kpr2, swd)) > 0 ||
                   !Stops.CheckPageLine(cbk.GetLineString(kpr2.CurPg, 0), cbk.GetLineString(kpr2.CurPg + 1, 0))
                    )
                    break;

                ++kpr2.CurPg;
                kpr2.CurLn = kpr2.AutoPage;
                kpr2.CurCl = kpr2.LM;
            }

            return p_word;
        }
    }

    internal class CSearchWordToNoteLineInPage : CSearchWord_Base
    {
        internal override CCalvifenEditAction MyName { get => CCalvifenEditAction.SearchWordToNoteLineInPage; }

        /// <summary>
        /// Uses a plain Forward lookup on single lines and stops at BottomLine() - 1. Only a null
        /// line ends the scan early; an empty line just yields no match.
        /// </summary>
        internal override int Search(CBook cbk, CCalvifenPram cpr, string swd = null)
        {
            if (!SetSearchWord(swd)) return -1;

            int n_pg = cpr.CurPg;
            int n_ln = cpr.CurLn - 1;

            int l_win = cpr.LM;
            int w_win = cpr.RM - cpr.LM;
            int p_cur = (cpr.CurCl < cpr.LM) ? 0 : (cpr.CurCl >= (cpr.RM)) ? w_win - 1 : cpr.CurCl - cpr.LM;

            int p_word = -1;
            string lsrc;

            int n_max = cbk.NthPage(n_pg).BottomLine() - 1;

            while ((lsrc = GetOneLine(cbk, n_pg, ++n_ln, l_win, w_win)) != null)
            {
                p_word = Forward(lsrc, p_cur);
                if (p_word >= 0)
                    break;

                p_cur = 0;

                if (n_ln == n_max)
                    break;
            }

            if (p_word < 0) return p_word;

            return n_pg * 10000 + n_ln * 100 + p_word + cpr.LM;
        }
    }

    internal class CSearchWordReplaceWord : CSearchWord_Base
    {
        internal override CCalvifenEditAction MyName { get => CCalvifenEditAction.SearchWordReplaceWord; }

        /// <summary>
        /// Reads only the cursor line, which is not pre-incremented here, from the cursor column
        /// onward. DeleteWordInTwoLines uses the RgxMatch and RgxPos that RegexForward has just
        /// left, so the order of the two calls is fixed.
        /// </summary>
        internal override int Search(CBook cbk, CCalvifenPram cpr, string swd = null)
        {
            if (!SetSearchRgxWordFromNormalWord(swd)) return -1;

            int n_pg = cpr.CurPg;
            int n_ln = cpr.CurLn;

            int l_win = cpr.LM;
            int w_win = cpr.RM - cpr.LM;
            int p_cur = (cpr.CurCl < cpr.LM) ? 0 : (cpr.CurCl >= (cpr.RM)) ? w_win - 1 : cpr.CurCl - cpr.LM;

            string lsrc = GetTwoLines(cbk, n_pg, n_ln, l_win, w_win);
            if (string.IsNullOrEmpty(lsrc)) return -1;

            int p_word = RegexForward(lsrc, p_cur);
            if (p_word < 0 || p_word >= w_win) return -1;

            if (DeleteWordInTwoLines(cbk, n_pg, n_ln, l_win, w_win))
                return n_pg * 10000 + n_ln * 100 + p_word + cpr.LM;

            return -1;
        }
    }
}
