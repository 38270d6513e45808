/*
 * Builds guide lines on the pages of a CBook. Each page-level class reads lines downward from the
 * cursor line, gathers text from each line (symbol fragments, a line number or a matched code) and
 * writes it at the cursor column, then runs an inter-line step and, in most classes, may add a
 * page number. Each "InProblem" class wraps a page-level partner and repeats it on the following
 * pages, starting each later page at the AutoPage line, until a page call fails, the last page is
 * reached or the Stops rules reject the next page. SetCharForGuideLine must succeed before any
 * scan, and SetInterLineForGuideLine runs after it. ToOnlyInPage gives each action's single-page
 * form, and IsInProblem tells which kind a class is.
 */
using RalveTor;
using UCalvifenTranslate;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace CWinktnEditdll
{
    /// <summary>
    /// 解答用ガイドラインのアクション
    /// </summary>
    class CGuideLineOfItemsInPage : CGuideLine_Base
    {
        internal override CCalvifenEditAction MyName => CCalvifenEditAction.SetGuideLineOfItemsInPage;
        /// <summary>
        /// A page-level action is its own single-page form.
        /// </summary>
        internal override CCalvifenEditAction ToOnlyInPage() { return MyName; }
        internal override bool IsInProblem() { return false; }

        /// <summary>
        /// ガイドラインを作る
        /// </summary>
        /// <param name="cbk">CBook</param>
        /// <param name="cprm">範囲</param>
        /// <param name="pgn">true=ページ番号付き</param>
        /// <param name="wdsp">語の始めの空け</param>
        /// <returns></returns>
        internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
        {
            // The scan runs only after SetCharForGuideLine succeeds. On failure no line is
            // rewritten and false is returned, which makes a problem-level caller end its page
            // walk.
            if (!SetCharForGuideLine(cbk, cprm, 'L', 5)) { return false; }

            // Starts one line before the cursor line, so the pre-increment in the loop reads CurLn
            // first.
            int index = cprm.CurLn - 1;
            string sRead = null;
            // Only a null line ends this scan; empty lines are read and pass through the checks.
            while ((sRead = cbk.GetLineString(cprm.CurPg, ++index)) != null)
            {
                // A line that StopAction accepts for this kind of book ends the scan before that
                // line is changed.
                if (Stops.StopAction(sRead, cprm.KindOfEditBook)) { break; }

                // s gathers the text to write for this line, built from every symbol match in
                // order.
                var s = "";
                foreach (var item in SymbolsRgx.Matches(sRead).OfType<Match>())
                {
                    // Before each new match, a trailing '4' and then a trailing '7' are dropped
                    // from the gathered text. For example, matches "A4_XX" then "B_XX" give "A4"
                    // and then "AB", and "A74" becomes "A". The piece appended last keeps its
                    // trailing digit.
                    if (s.LastOrDefault() == '4') s = s.Substring(0, s.Length - 1);
                    if (s.LastOrDefault() == '7') s = s.Substring(0, s.Length - 1);

                    var index2 = -1;
                    // From each match only the text before its last "_XX" is kept, or else before
                    // its last ";-", or else before its last "\"-". The test is > 0, so a marker
                    // at position 0, or a match with none of them, adds nothing.
                    if ((index2 = item.Value.LastIndexOf("_XX")) > 0)
                        s += item.Value.Substring(0, index2);
                    else if ((index2 = item.Value.LastIndexOf(";-")) > 0)
                        s += item.Value.Substring(0, index2);
                    else if ((index2 = item.Value.LastIndexOf("\"-")) > 0)
                        s += item.Value.Substring(0, index2);
                }
                // Overwrites s.Length characters of the line starting at column index CurCl - 1.
                // Lines where nothing was gathered are left unchanged.
                if (s.Length > 0) cbk.SetLineString(cprm.CurPg, index, s, cprm.CurCl - 1, s.Length);
            }

            // The inter-line step comes after every line write, whether the scan ended on a null
            // line or on a stop line.
            SetInterLineForGuideLine(cbk, cprm);

            // A page number is added only when pgn is set and the scan started at the AutoPage
            // line, which is the line the problem-level classes use on each later page.
            if (pgn && (cprm.CurLn == cprm.AutoPage)) { PlusPageNumber(cbk, cprm); }
            // Returns true whenever SetCharForGuideLine succeeded, however the scan ended.
            return true;
        }

    }

    /// <summary>
    /// 解答用ガイドラインのアクション
    /// </summary>
    class CGuideLineOfItemsInProblem : CGuideLine_Base
    {
        internal override CCalvifenEditAction MyName => CCalvifenEditAction.SetGuideLineOfItemsInProblem;
        /// <summary>
        /// Its single-page form is the items-only page action.
        /// </summary>
        internal override CCalvifenEditAction ToOnlyInPage() { return CCalvifenEditAction.SetGuideLineOfItemsInPage; }
        /// <summary>
        /// true marks the classes that walk over several pages.
        /// </summary>
        internal override bool IsInProblem() { return true; }
        /// <summary>
        /// ガイドラインを作る 問題単位
        /// </summary>
        /// <param name="cbk">CBook</param>
        /// <param name="cprm">範囲</param>
        /// <param name="pgn">true=ページ番号付き</param>
        /// <param name="wdsp">語の始めの空け</param>
        /// <returns></returns>
        internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
        {
            // The page-level worker that does the actual work on each page of the problem.
            var CGDL = new CGuideLineOfItemsInPage();

            // One page before the start page, because the loop pre-increments.
            var pgpage = cprm.CurPg - 1;
            cprm.IResult = cprm.CurPg * 100 + cprm.CurLn;
            // The clone carries the per-page position, so cprm keeps the caller's start page,
            // start line and the running IResult.
            var cprm2 = cprm.Clone();

            while (++pgpage <= cbk.MaxPage())
            {
                cprm2.CurPg = pgpage;
                // Only the start page begins at the caller's line. Every later page begins at the
                // AutoPage line.
                if(pgpage > cprm.CurPg) cprm2.CurLn = cprm.AutoPage;
                // A failing page call ends the walk, but this method still returns true.
                if (!CGDL.SetGuideLine(cbk, cprm2, pgn, 5)) { break; }
                // Keeps the largest IResult that any page call leaves in the clone.
                if (cprm.IResult < cprm2.IResult) cprm.IResult = cprm2.IResult;
                // The last page has no following page to check, so the walk ends here.
                if (pgpage == cbk.MaxPage()) { break; }
                else
                {
                    if (!Stops.CheckPageLine(cbk.GetLineString(pgpage, 0), cbk.GetLineString(pgpage+1,0)))
                    { break; }
                    // The next page's AutoPage line, cut from LM with length RM - LM, goes to
                    // StopAction. A stop line there ends the problem before that page is touched.
                    if (Stops.StopAction(
                            cbk.GetLineString(pgpage+1, cprm.AutoPage,cprm.LM, cprm.RM - cprm.LM)
                            , cprm.KindOfEditBook))
                    {
                        break;
                    }
                }
            }

            // Returns true even when a page call failed; the outcome is left in IResult and in the
            // book.
            return true;
        }
    }

    /// <summary>
    /// 解答用ガイドラインのアクション
    /// </summary>
    class CGuideLineOfItemsAndNotesInPage : CGuideLine_Base
    {
        /// <summary>
        /// Page worker that works like the items-only worker but stops at the note marker line and
        /// hands it to SetNoteNumberOnGuideline.
        /// </summary>
        internal override CCalvifenEditAction MyName => CCalvifenEditAction.SetGuideLineOfItemsAndNotesInPage;
        internal override CCalvifenEditAction ToOnlyInPage() { return MyName; }
        internal override bool IsInProblem() { return false; }

        /// <summary>
        /// ガイドラインを作る
        /// </summary>
        /// <param name="cbk">CBook</param>
        /// <param name="cprm">範囲</param>
        /// <param name="pgn">true=ページ番号付き</param>
        /// <param name="wdsp">語の始めの空け</param>
        /// <returns></returns>
        internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
        {
            /* 脚注を拾う */
            if (cprm.CurPg < 1 || cprm.CurPg > cbk.MaxPage()) { return false; }
            // After the page-range check, a page without a note line is handed whole to the
            // items-only worker with the same arguments, and that worker's result is returned.
            if (!cbk.NthPage(cprm.CurPg).ExistNoteLine())
                return new CGuideLineOfItemsInPage().SetGuideLine(cbk, cprm, pgn, wdsp);

            if (!SetCharForGuideLine(cbk, cprm, 'L', 5)) { return false; }

            int index = cprm.CurLn - 1;
            string sRead = null;
            // Unlike the items-only scan, an empty line also ends this scan.
            while (!string.IsNullOrEmpty(sRead = cbk.GetLineString(cprm.CurPg, ++index)))
            {
                // A line containing this fixed marker passes its index to SetNoteNumberOnGuideline
                // and ends the scan. The marker is tested before StopAction, and the marker line
                // is not rewritten by the gathering below.
                if (sRead.Contains("3333333 @N3 3333333"))
                {
                    SetNoteNumberOnGuideline(cbk, cprm, index);
                    break;
                }
                if (Stops.StopAction(sRead, cprm.KindOfEditBook)) { break; }

                var s = "";
                // The symbol gathering matches the items-only worker step for step, so a change to
                // it must be repeated in every page worker.
                foreach (var item in SymbolsRgx.Matches(sRead).OfType<Match>())
                {
                    if (s.LastOrDefault() == '4') s = s.Substring(0, s.Length - 1);
                    if (s.LastOrDefault() == '7') s = s.Substring(0, s.Length - 1);

                    var index2 = -1;
                    if ((index2 = item.Value.LastIndexOf("_XX")) > 0)
                        s += item.Value.Substring(0, index2);
                    else if ((index2 = item.Value.LastIndexOf(";-")) > 0)
                        s += item.Value.Substring(0, index2);
                    else if ((index2 = item.Value.LastIndexOf("\"-")) > 0)
                        s += item.Value.Substring(0, index2);
                }
                if (s.Length > 0) cbk.SetLineString(cprm.CurPg, index, s, cprm.CurCl - 1, s.Length);
            }

            SetInterLineForGuideLine(cbk, cprm);

            if (pgn && (cprm.CurLn == cprm.AutoPage)) { PlusPageNumber(cbk, cprm); }
            return true;
        }

    }

    /// <summary>
    /// 解答用ガイドラインのアクション
    /// </summary>
    class CGuideLineOfItemsAndNotesInProblem : CGuideLine_Base
    {
        internal override CCalvifenEditAction MyName => CCalvifenEditAction.SetGuideLineOfItemsAndNotesInProblem;
        internal override CCalvifenEditAction ToOnlyInPage() { return CCalvifenEditAction.SetGuideLineOfItemsInPage; }
        internal override bool IsInProblem() { return true; }
        /// <summary>
        /// ガイドラインを作る 問題単位
        /// </summary>
        /// <param name="cbk">CBook</param>
        /// <param name="cprm">範囲</param>
        /// <param name="pgn">true=ページ番号付き</param>
        /// <param name="wdsp">語の始めの空け</param>
        /// <returns></returns>
        internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
        {
            // Runs the same page walk as the items problem action, but with the notes-aware page
            // worker.
            var CGDL = new CGuideLineOfItemsAndNotesInPage();

            var pgpage = cprm.CurPg - 1;
            cprm.IResult = cprm.CurPg * 100 + cprm.CurLn;
            var cprm2 = cprm.Clone();

            while (++pgpage <= cbk.MaxPage())
            {
                cprm2.CurPg = pgpage;
                if (pgpage > cprm.CurPg) cprm2.CurLn = cprm.AutoPage;
                // On each page the worker either falls back to the items-only scan or stops at the
                // note marker, depending on whether that page has a note line.
                if (!CGDL.SetGuideLine(cbk, cprm2, pgn, 5)) { break; }
                if (cprm.IResult < cprm2.IResult) cprm.IResult = cprm2.IResult;
                if (pgpage == cbk.MaxPage()) { break; }
                else
                {
                    if (!Stops.CheckPageLine(cbk.GetLineString(pgpage, 0), cbk.GetLineString(pgpage + 1, 0)))
                    { break; }
                    if (Stops.StopAction(
                            cbk.GetLineString(pgpage + 1, cprm.AutoPage, cprm.LM, cprm.RM - cprm.LM)
                            , cprm.KindOfEditBook))
                    {
                        break;
                    }
                }
            }

            return true;
        }
    }
    /// <summary>
    /// Page worker that, on pages with a note line, puts a paragraph-sign prefix before the
    /// gathered symbols and stops at the note marker. Other pages go to
    /// CGuideLineOfItemsAndNumberInPage.
    /// </summary>
    class CGuideLineOfItemsAndNumberAndNotesInPage : CGuideLine_Base
    {
        internal override CCalvifenEditAction MyName => CCalvifenEditAction.SetGuideLineOfItemsAndNumberAndNotesInPage;
        internal override CCalvifenEditAction ToOnlyInPage() { return MyName; }
        internal override bool IsInProblem() { return false; }

        /// <summary>
        /// ガイドラインを作る
        /// </summary>
        /// <param name="cbk">CBook</param>
        /// <param name="cprm">範囲</param>
        /// <param name="pgn">true=ページ番号付き</param>
        /// <param name="wdsp">語の始めの空け</param>
        /// <returns></returns>
        internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
        {
            /* 脚注を拾う */
            if (cprm.CurPg < 1 || cprm.CurPg > cbk.MaxPage()) { return false; }
            // Pages without a note line are delegated to the items-and-number worker, which does
            // not look for the note marker.
            if (!cbk.NthPage(cprm.CurPg).ExistNoteLine())
                return new CGuideLineOfItemsAndNumberInPage().SetGuideLine(cbk, cprm, pgn, wdsp);

            if (!SetCharForGuideLine(cbk, cprm, 'L', 5)) { return false; }

            int index = cprm.CurLn - 1;
            string sRead = null;
            // Here only a null line ends the scan, unlike the notes-only worker, which also stops
            // on an empty line.
            while ((sRead = cbk.GetLineString(cprm.CurPg, ++index)) != null)
            {
                if (sRead.Contains("3333333 @N3 3333333"))
                {
                    SetNoteNumberOnGuideline(cbk, cprm, index);
                    break;
                }
                if (Stops.StopAction(sRead, cprm.KindOfEditBook)) { break; }

                var s = "";
                // When ParagraphSignsRgx matches, its text with spaces trimmed starts s, and
                // symbol fragments are appended after it. The trailing '4' and '7' trimming also
                // cuts that prefix before the first match is added.
                var pm = ParagraphSignsRgx.Match(sRead);
                if (pm.Success) s = pm.Value.Trim(' ');

                foreach (var item in SymbolsRgx.Matches(sRead).OfType<Match>())
                {
                    if (s.LastOrDefault() == '4') s = s.Substring(0, s.Length - 1);
                    if (s.LastOrDefault() == '7') s = s.Substring(0, s.Length - 1);

                    var index2 = -1;
                    if ((index2 = item.Value.LastIndexOf("_XX")) > 0)
                        s += item.Value.Substring(0, index2);
                    else if ((index2 = item.Value.LastIndexOf(";-")) > 0)
                        s += item.Value.Substring(0, index2);
                    else if ((index2 = item.Value.LastIndexOf("\"-")) > 0)
                        s += item.Value.Substring(0, index2);
                }
                if (s.Length > 0) cbk.SetLineString(cprm.CurPg, index, s, cprm.CurCl - 1, s.Length);
            }

            SetInterLineForGuideLine(cbk, cprm);

            if (pgn && (cprm.CurLn == cprm.AutoPage)) { PlusPageNumber(cbk, cprm); }
            return true;
        }
    }

    /// <summary>
    /// Problem-level wrapper that repeats CGuideLineOfItemsAndNumberAndNotesInPage over the
    /// following pages.
    /// </summary>
    class CGuideLineOfItemsAndNumberAndNotesInProblem : CGuideLine_Base
    {
        internal override CCalvifenEditAction MyName => CCalvifenEditAction.SetGuideLineOfItemsAndNumberAndNotesInProblem;
        /// <summary>
        /// Its single-page form is the items-and-number page action.
        /// </summary>
        internal override CCalvifenEditAction ToOnlyInPage() { return CCalvifenEditAction.SetGuideLineOfItemsAndNumberInPage; }
        internal override bool IsInProblem() { return true; }
        /// <summary>
        /// ガイドラインを作る 問題単位
        /// </summary>
        /// <param name="cbk">CBook</param>
        /// <param name="cprm">範囲</param>
        /// <param name="pgn">true=ページ番号付き</param>
        /// <param name="wdsp">語の始めの空け</param>
        /// <returns></returns>
        internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
        {
            var CGDL = new CGuideLineOfItemsAndNumberAndNotesInPage();

            var pgpage = cprm.CurPg - 1;
            cprm.IResult = cprm.CurPg * 100 + cprm.CurLn;
            var cprm2 = cprm.Clone();

            while (++pgpage <= cbk.MaxPage())
            {
                cprm2.CurPg = pgpage;
                if (pgpage > cprm.CurPg) cprm2.CurLn = cprm.AutoPage;
                // Each page decides on its own whether to use the notes-aware scan, because the
                // note-line check is made inside the page worker.
                if (!CGDL.SetGuideLine(cbk, cprm2, pgn, 5)) { break; }
                if (cprm.IResult < cprm2.IResult) cprm.IResult = cprm2.IResult;
                if (pgpage == cbk.MaxPage()) { break; }
                else
                {
                    if (!Stops.CheckPageLine(cbk.GetLineString(pgpage, 0), cbk.GetLineString(pgpage + 1, 0)))
                    { break; }
                    if (Stops.StopAction(
                            cbk.GetLineString(pgpage + 1, cprm.AutoPage, cprm.LM, cprm.RM - cprm.LM)
                            , cprm.KindOfEditBook))
                    {
                        break;
                    }
                }
            }

            return true;
        }
    }
    /// <summary>
    /// 解答用ガイドラインのアクション
    /// </summary>
    class CGuideLineOfItemsLineNumberInPage : CGuideLine_Base
    {
        /// <summary>
        /// Page worker that writes a number derived from the line's index, instead of gathered
        /// symbols, on each line that has a symbol.
        /// </summary>
        internal override CCalvifenEditAction MyName => CCalvifenEditAction.SetGuideLineOfLineNumberInPage;
        internal override CCalvifenEditAction ToOnlyInPage() { return MyName; }
        internal override bool IsInProblem() { return false; }
        /// <summary>
        /// ガイドラインを作る
        /// </summary>
        /// <param name="cbk">CBook</param>
        /// <param name="cprm">範囲</param>
        /// <param name="pgn">true=ページ番号付き</param>
        /// <param name="wdsp">語の始めの空け</param>
        /// <returns></returns>
        internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
        {
            if (!SetCharForGuideLine(cbk, cprm, 'L', 5)) { return false; }
            int index = cprm.CurLn - 1;
            string sRead = null;
            while ((sRead = cbk.GetLineString(cprm.CurPg, ++index)) != null)
            {
                if (Stops.StopAction(sRead, cprm.KindOfEditBook)) { break; }
                // Any symbol match marks the line; only the line's index is used, not the matched
                // text.
                if (SymbolsRgx.Match(sRead).Success)
                {
                    // The written text comes from NumberToNabccNumber applied to the line's index
                    // on the page, and it replaces as many characters as the text is long.
                    var s = NumberToNabccNumber(index);
                    cbk.SetLineString(cprm.CurPg, index, s, cprm.CurCl - 1, s.Length);
                }
            }

            SetInterLineForGuideLine(cbk, cprm);

            if (pgn && (cprm.CurLn == cprm.AutoPage)) { PlusPageNumber(cbk, cprm); }
            return true;
        }

    }
    /// <summary>
    /// Problem-level wrapper that repeats the line-number page worker over the following pages.
    /// </summary>
    class CGuideLineOfItemsLineNumberInProblem : CGuideLine_Base
    {
        internal override CCalvifenEditAction MyName => CCalvifenEditAction.SetGuideLineOfLineNumberInProblem;
        internal override CCalvifenEditAction ToOnlyInPage() { return CCalvifenEditAction.SetGuideLineOfLineNumberInPage; }
        internal override bool IsInProblem() { return true; }
        /// <summary>
        /// ガイドラインを作る 問題単位
        /// </summary>
        /// <param name="cbk">CBook</param>
        /// <param name="cprm">範囲</param>
        /// <param name="pgn">true=ページ番号付き</param>
        /// <param name="wdsp">語の始めの空け</param>
        /// <returns></returns>
        internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
        {
            var CGDL = new CGuideLineOfItemsLineNumberInPage();

            var pgpage = cprm.CurPg - 1;
            cprm.IResult = cprm.CurPg * 100 + cprm.CurLn;
            var cprm2 = cprm.Clone();

            while (++pgpage <= cbk.MaxPage())
            {
                cprm2.CurPg = pgpage;
                if (pgpage > cprm.CurPg) cprm2.CurLn = cprm.AutoPage;
                // Line indexes restart on every page, so numbering follows each page's own line
                // positions.
                if (!CGDL.SetGuideLine(cbk, cprm2, pgn, 5)) { break; }
                if (cprm.IResult < cprm2.IResult) cprm.IResult = cprm2.IResult;
                if (pgpage == cbk.MaxPage()) { break; }
                else
                {
                    if (!Stops.CheckPageLine(cbk.GetLineString(pgpage, 0), cbk.GetLineString(pgpage + 1, 0)))
                    { break; }
                    if (Stops.StopAction(
                            cbk.GetLineString(pgpage + 1, cprm.AutoPage, cprm.LM, cprm.RM - cprm.LM)
                            , cprm.KindOfEditBook))
                    {
                        break;
                    }
                }
            }

            return true;
        }
    }
    /// <summary>
    /// Page worker like the items-only worker, but it may put a paragraph-sign prefix before the
    /// gathered symbols.
    /// </summary>
    class CGuideLineOfItemsAndNumberInPage : CGuideLine_Base
    {
        internal override CCalvifenEditAction MyName => CCalvifenEditAction.SetGuideLineOfItemsAndNumberInPage;
        internal override CCalvifenEditAction ToOnlyInPage() { return MyName; }
        internal override bool IsInProblem() { return false; }
        /// <summary>
        /// ガイドラインを作る
        /// </summary>
        /// <param name="cbk">CBook</param>
        /// <param name="cprm">範囲</param>
        /// <param name="pgn">true=ページ番号付き</param>
        /// <param name="wdsp">語の始めの空け</param>
        /// <returns></returns>
        internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
        {
            if (!SetCharForGuideLine(cbk, cprm, 'L', 5)) { return false; }

            int index = cprm.CurLn - 1;
            string sRead = null;
            while ((sRead = cbk.GetLineString(cprm.CurPg, ++index)) != null)
            {
                if (Stops.StopAction(sRead, cprm.KindOfEditBook)) { break; }

                var s = "";
                var pm = ParagraphSignsRgx.Match(sRead);
                // The prefix is taken only when PLRgx finds nothing on the same line; otherwise
                // only symbol fragments are gathered.
                if (pm.Success && !PLRgx.Match(sRead).Success) s = pm.Value.Trim(' '); 

                foreach (var item in SymbolsRgx.Matches(sRead).OfType<Match>())
                {
                    if (s.LastOrDefault() == '4') s = s.Substring(0, s.Length - 1);
                    if (s.LastOrDefault() == '7') s = s.Substring(0, s.Length - 1);

                    var index2 = -1;
                    if ((index2 = item.Value.LastIndexOf("_XX")) > 0)
                        s += item.Value.Substring(0, index2);
                    else if ((index2 = item.Value.LastIndexOf(";-")) > 0)
                        s += item.Value.Substring(0, index2);
                    else if ((index2 = item.Value.LastIndexOf("\"-")) > 0)
                        s += item.Value.Substring(0, index2);
                }
                if (s.Length > 0) cbk.SetLineString(cprm.CurPg, index, s, cprm.CurCl - 1, s.Length);
            }


            // Only a null line or a stop line ends the scan above; this worker has no note-marker
            // check.
            SetInterLineForGuideLine(cbk, cprm);

            if (pgn && (cprm.CurLn == cprm.AutoPage)) { PlusPageNumber(cbk, cprm); }
            return true;
        }

    }

    /// <summary>
    /// Problem-level wrapper that repeats the items-and-number page worker over the following
    /// pages.
    /// </summary>
    class CGuideLineOfItemsAndNumberInProblem : CGuideLine_Base
    {
        internal override CCalvifenEditAction MyName => CCalvifenEditAction.SetGuideLineOfItemsAndNumberInProblem;
        internal override CCalvifenEditAction ToOnlyInPage() { return CCalvifenEditAction.SetGuideLineOfItemsAndNumberInPage; }
        internal override bool IsInProblem() { return true; }

        /// <summary>
        /// ガイドラインを作る 問題単位
        /// </summary>
        /// <param name="cbk">CBook</param>
        /// <param name="cprm">範囲</param>
        /// <param name="pgn">true=ページ番号付き</param>
        /// <param name="wdsp">語の始めの空け</param>
        /// <returns></returns>
        internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
        {
            var CGDL = new CGuideLineOfItemsAndNumberInPage();

            var pgpage = cprm.CurPg - 1;
            cprm.IResult = cprm.CurPg * 100 + cprm.CurLn;
            var cprm2 = cprm.Clone();

            while (++pgpage <= cbk.MaxPage())
            {
                cprm2.CurPg = pgpage;
                if (pgpage > cprm.CurPg) cprm2.CurLn = cprm.AutoPage;
                // A page call fails only when SetCharForGuideLine fails for that page, and this
                // ends the walk.
                if (!CGDL.SetGuideLine(cbk, cprm2, pgn, 5)) { break; }
                if (cprm.IResult < cprm2.IResult) cprm.IResult = cprm2.IResult;
                if (pgpage == cbk.MaxPage()) { break; }
                else
                {
                    if (!Stops.CheckPageLine(cbk.GetLineString(pgpage, 0), cbk.GetLineString(pgpage + 1, 0)))
                    { break; }
                    if (Stops.StopAction(
                            cbk.GetLineString(pgpage + 1, cprm.AutoPage, cprm.LM, cprm.RM - cprm.LM)
                            , cprm.KindOfEditBook))
                    {
                        break;
                    }    
                }
            }

            return true;
        }
    }
    /// <summary>
    /// 解答用ガイドラインのアクション
    /// </summary>
    class CGuideLineOnlyInPage : CGuideLine_Base
    {
        /// <summary>
        /// Page worker that only prepares the guide line: no line content is read or written.
        /// </summary>
        internal override CCalvifenEditAction MyName => CCalvifenEditAction.SetGuideLineOnlyWithP;
        internal override CCalvifenEditAction ToOnlyInPage() { return MyName; }
        internal override bool IsInProblem() { return false; }
        /// <summary>
        /// ガイドラインを作る
        /// </summary>
        /// <param name="cbk">CBook</param>
        /// <param name="cprm">範囲</param>
        /// <param name="pgn">true=ページ番号付き</param>
        /// <param name="wdsp">語の始めの空け</param>
        /// <returns></returns>
        internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
        {
            // Only the character setup and the inter-line step run, followed by the optional page
            // number.
            if (!SetCharForGuideLine(cbk, cprm, 'L', 5)) { return false; }

            SetInterLineForGuideLine(cbk, cprm);

            if (pgn && (cprm.CurLn == cprm.AutoPage)) { PlusPageNumber(cbk, cprm); }
            return true;
        }

    }

    /// <summary>
    /// Eikenのマスク位置
    /// </summary>
    class CGuideLineOfEikenInPage : CGuideLine_Base
    {
        /// <summary>
        /// Matches a '7', a '#', one or two letters from A to J, and then "7_XXL". As a field it is
        /// built once per instance.
        /// </summary>
        Regex EikenRgx = new Regex("7#[A-J]{1,2}7_XXL");
        /// <summary>
        /// Eiken page worker; it passes 3 to SetCharForGuideLine where the other workers pass 5.
        /// </summary>
        internal override CCalvifenEditAction MyName => CCalvifenEditAction.SetGuideLineOfEikenInPage;
        internal override CCalvifenEditAction ToOnlyInPage() { return MyName; }
        internal override bool IsInProblem() { return false; }
        /// <summary>
        /// ガイドラインを作る
        /// </summary>
        /// <param name="cbk">CBook</param>
        /// <param name="cprm">範囲</param>
        /// <param name="pgn">Ture=ページ番号を挿入</param>
        /// <param name="wdsp">語の前の空き数</param>
        /// <returns></returns>
        internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
        {
            /* 初期 文字を探す */
            if (!SetCharForGuideLine(cbk, cprm, 'L', 3)) { return false; }
            var index = cprm.CurLn - 1;
            string sRead = null;
            // There is no StopAction check here, so the scan runs to the last line GetLineString
            // returns, and only the first EikenRgx match on each line is used.
            while ((sRead = cbk.GetLineString(cprm.CurPg, ++index)) != null)
            {
                var m = EikenRgx.Match(sRead);
                if (m.Success)
                {
                    /*記号をとる*/
                    var s1 = new string(m.Value.Skip(1).TakeWhile(c => c != '7').ToArray());
                    // For a match such as "7#AB7_XXL", skipping the first character and taking up
                    // to the next '7' yields "#AB", which is written at column index CurCl - 1.
                    cbk.SetLineString(cprm.CurPg, index, s1, cprm.CurCl - 1, s1.Length);
                }
            }

            SetInterLineForGuideLine(cbk, cprm);

            // Unlike the other page workers, no page-number step follows the inter-line step.
            return true;
        }
    }
}
