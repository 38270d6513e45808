/*
 * Base class for arrangers that reformat a book of text lines page by page. Each subclass says
 * through IsMyName whether it handles an edit action, and does the work in MyAction. The base
 * supplies two backward scans for marker lines and a helper that indents a run of lines. It also
 * holds shared line-editing helpers, pattern regexes and fixed marker strings that subclasses test
 * with Contains. ArrangeEiken_Nothing is the fallback that accepts every action and does nothing.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using RalveTor;

namespace CWinktnEditdll
{
    abstract class ArrangeEiken_Base
    {
        internal abstract bool IsMyName(CCalvifenEditAction act);
        internal abstract bool MyAction(CBook cbk, CCalvifenPram cpr);

        protected bool IsListening(CBook cbk) {
            bool ret = false;
            // 後ろから見つけると早い
            for (int pg = cbk.MaxPage() ; pg >= 1; pg-- )
            {
                string line = string.Empty;
                int ln = 0;
                while (!string.IsNullOrEmpty(line = cbk.GetLineString(pg, ++ln)))
                {
                    if (string.IsNullOrWhiteSpace(line)) { continue; }
                    if (ret = line.Contains("    ,U3T ;,D")) { break; }  // 英検はイタリックの記号がパック仕様
                }
                if (ret) { break; }
            }
            return ret;
        }

        /// <summary>
        /// Scans pages from last to first and stops on the first page holding either six-space
        /// marker. It returns true only if that page's first such line has the ",C" ending; a ",D"
        /// line found first makes it return false.
        /// </summary>
        protected bool IsReading(CBook cbk)
        {
            bool flg = false;
            bool flgTDmsg = false;
            // 後ろから見つけると早い
            for (int pg = cbk.MaxPage(); pg >= 1; pg--)
            {
                string line = string.Empty;
                int ln = 0;
                while (!string.IsNullOrEmpty(line = cbk.GetLineString(pg, ++ln)))
                {
                    if (string.IsNullOrWhiteSpace(line)) { continue; }
                    // When the first test matches, the second is skipped, so flg stays false for
                    // that line.
                    if (    (        flgTDmsg = line.Contains("      ,U3T ;,D"))
                        || (       flg = line.Contains("      ,U3T ;,C")))
                    { break; }
                    
                }
                if (flgTDmsg) { flg = false; break; }
                if (flg) { break; }
            }
            return flg;
        }

        /// <summary>
        /// Indents consecutive lines from cpr.CurLn on page cpr.CurPg that have no leading space,
        /// writing top spaces at column cur through InsWrite under cpr's edit mode. It stops at the
        /// first line that begins with a space or comes back empty. The page is written back and
        /// true returned only if at least one line was touched. Example: for lines "abc", "def", "
        /// x", the first two are edited and the third stops the run.
        /// </summary>
        protected bool InsertSpacesOnTop(CBook cbk, CCalvifenPram cpr, int top, int cur = 0)
        {
            bool ret = false;
            CCalvifenPram pr = cpr.Clone();
            CPage cpg = cbk.ClonePage(pr.CurPg);
            string line = string.Empty;
            // The loop pre-increments, so step back one to start on the caller's line.
            pr.CurLn -= 1;
            while (!string.IsNullOrEmpty(line = cpg.GetLineString(++pr.CurLn)))
            {
                if (line.TakeWhile(d => d == ' ').Count() > 0) { break; }
                ret = true;
                foreach (int t in Enumerable.Range(0, top))
                {
                    // Reset before every call so each space goes to column cur.
                    pr.CurCl = cur;
                    // EditChar returns the edited page, which replaces cpg, so the next line is
                    // read from the updated copy.
                    cpg = InsWrite.EditChar(cbk, cpg, pr, ' ');
                }
            }
            if (ret) { cbk.CopyPage(pr.CurPg, cpg); }
            return ret;
        }

        protected CEditBrlLineInsertWordWrapWrite InsWrite = new CEditBrlLineInsertWordWrapWrite();
        protected CInsertLineFromCursorToNoteInBook InslinesToNextPg = new CInsertLineFromCursorToNoteInBook();
        protected CInsertLineToNoteInBook Insline = new CInsertLineToNoteInBook();
        protected CDeleteLineToNoteInPage DelLineInPage = new CDeleteLineToNoteInPage();
        protected CDeletePageFullPage DelPage = new CDeletePageFullPage();

        /// <summary>
        /// Anchored: six whitespace, "7#", one or two letters A–J, then "7".
        /// </summary>
        protected Regex RgxSmallProblemNumber =
            new Regex(@"^\s{6}7#[A-J]{1,2}7");
        protected Regex RgxChoiceNumber =
            new Regex(@"^\s{2,}#[A-D]4\s{2}\S");
        /// <summary>
        /// After six whitespace, either the RgxSmallProblemNumber form or ",NO4 #" plus one or two
        /// letters A–J.
        /// </summary>
        protected Regex RgxSmallProblemNumberOrNoPeriod =
            new Regex(@"^\s{6}(?:7#[A-J]{1,2}7|,NO4 #[A-J]{1,2})");
        protected Regex RgxGTECChoiceNumber =
           new Regex(@"^\s{2};?[A-D]4\s{2}.");
        protected Regex RgxGTECContinuedNO =
           new Regex(@"^\s{4}#[A-J]{2}\-#[A-J]{2}4");

        /// <summary>
        /// Marker strings matched with Contains. Most are 16 copies of one letter, while Line1 and
        /// Line3 are '#' followed by 18 letters.
        /// </summary>
        protected string Line0 = new string('J', 16);
        protected string Line1 = "#" + new string('A', 18);
        protected string Line2 = new string('B', 16);
        protected string Line3 = "#" + new string('C', 18);
        protected string Line4 = new string('D', 16);
        protected string Line5 = new string('E', 16);
        protected string Line6 = new string('F', 16);
        protected string Line7 = new string('G', 16);
        protected string Line8 = new string('H', 16);
        protected string Line9 = new string('I', 16);
    }

    /// <summary>
    /// Accepts every action and returns false without touching the book.
    /// </summary>
    class ArrangeEiken_Nothing : ArrangeEiken_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return true;
        }

        internal override bool MyAction(CBook cbk, CCalvifenPram cpr)
        {
            return false;
        }
    }
}
