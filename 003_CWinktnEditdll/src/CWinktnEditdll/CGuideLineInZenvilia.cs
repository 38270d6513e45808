/*
 * Applies a guide-line action page by page across a book, starting at the current page and line.
 * Each subclass claims style names through IsMyName. It then walks from the current page to the
 * last, calling the given CGuideLine_Base action on one line per page and keeping the highest
 * result code in cprm.IResult. The walk stops at a page boundary that CCheckStopping rejects. The
 * two subclasses differ only in how a failed action is handled.
 */
using System.Linq;
using System.Text.RegularExpressions;
using RalveTor;
using UCalvifenTranslate;
namespace CWinktnEditdll
{
    /// <summary>
    /// 世界史
    /// </summary>
    abstract class CGuideLineInZenvilia
    {
        /// <summary>
        /// Shared boundary checker: one test decides whether the walk may cross to the next page,
        /// the other whether processing pauses there.
        /// </summary>
        protected CCheckStopping Stops = new CCheckStopping();
        /// <summary>
        /// Matches a whole line of at least 8 leading blanks, an optional 7, a semicolon, one or
        /// two commas, one to five capital letters, an optional 7 and at least 3 trailing blanks;
        /// such a line turns processing back on after a pause.
        /// </summary>
        protected Regex AlphaRGX = new Regex("^\\s{8,}7{0,1};,{1,2}[A-Z]{1,5}7{0,1}\\s{3,}$");
        internal abstract bool IsMyName(string snm);
        internal abstract bool SetGuideLine(CGuideLine_Base CGAct, RalveTor.CBook cbk, CCalvifenPram cprm, bool pgn = true);
    }
    /// <summary>
    /// 世界史
    /// </summary>
    class CGuideLineInZenvilia_Sekaishi : CGuideLineInZenvilia
    {
        /// <summary>
        /// Compares character by character, so only these exact strings are claimed; any other
        /// length or character gives false.
        /// </summary>
        internal override bool IsMyName(string snm)
        {
            /* 仕様として、国語が世界史/Sekaishi, 中国語・現代社会・数学/
             * Kanji, 理科/Rika使っているスタイルを後付け
             */
            if ("]*B\\".SequenceEqual(snm)) return true;
            if ("L!0\\".SequenceEqual(snm)) return true;
            return false;
        }

        internal override bool SetGuideLine(CGuideLine_Base CGAct, RalveTor.CBook cbk, CCalvifenPram cprm, bool pgn = true)
        {

            // Starts one below the current page because the loop pre-increments, so the first pass
            // handles the current page itself.
            var pgpage = cprm.CurPg - 1;
            cprm.IResult = cprm.CurPg * 100 + cprm.CurLn;
            // The copy carries the per-pass page and line, so the caller's position is not moved;
            // only IResult is written back to cprm.
            var cprm2 = cprm.Clone();

            bool processflg = true;
            while (++pgpage <= cbk.MaxPage())
            {
                cprm2.CurPg = pgpage;
                // Later pages start at the AutoPage line, while the first page keeps the caller's
                // CurLn.
                if (pgpage > cprm.CurPg) cprm2.CurLn = cprm.AutoPage;
                var pcSR = cbk.GetLineString(cprm2.CurPg, cprm2.CurLn);

                if (AlphaRGX.Match(pcSR).Success)
                {
                    processflg = true;
                }
                // A failed action pauses processing, but the walk goes on so that a later matching
                // line can restart it.
                if (processflg && !CGAct.SetGuideLine(cbk, cprm2, pgn, 5)) { processflg = false; }
                if (cprm.IResult < cprm2.IResult) cprm.IResult = cprm2.IResult;
                // Ending at the last page keeps the boundary checks below from reading a page past
                // the end.
                if (pgpage == cbk.MaxPage()) { break; }
                else
                {
                    if (!Stops.CheckPageLine(cbk.GetLineString(pgpage, 0), cbk.GetLineString(pgpage + 1, 0)))
                    { break; }
                    // Tests the next page's AutoPage line within the LM to RM margins; a hit skips
                    // the action there unless that line also matches AlphaRGX.
                    if (Stops.StopAction(
                            cbk.GetLineString(pgpage + 1, cprm.AutoPage, cprm.LM, cprm.RM - cprm.LM)
                            , cprm.KindOfEditBook))
                    {
                        processflg = false;
                    }
                }
            }

            // Returns true in every case; the outcome is carried in cprm.IResult.
            return true;
        }
    }

    class CGuideLineInZenvilia_EigoHikki : CGuideLineInZenvilia
    {
        internal override bool IsMyName(string snm)
        {
            /* 仕様として、Eigo-Hikkiを後付け */
            if ("V1<".SequenceEqual(snm)) return true;
            return false;
        }

        internal override bool SetGuideLine(CGuideLine_Base CGAct, RalveTor.CBook cbk, CCalvifenPram cprm, bool pgn = true)
        {
            var pgpage = cprm.CurPg - 1;
            cprm.IResult = cprm.CurPg * 100 + cprm.CurLn;
            var cprm2 = cprm.Clone();

            bool processflg = true;
            while (++pgpage <= cbk.MaxPage())
            {
                cprm2.CurPg = pgpage;
                if (pgpage > cprm.CurPg) cprm2.CurLn = cprm.AutoPage;
                var pcSR = cbk.GetLineString(cprm2.CurPg, cprm2.CurLn);

                if (AlphaRGX.Match(pcSR).Success)
                {
                    processflg = true;
                }
                // Here a failed action ends the whole loop, and that page's result is not merged
                // into IResult.
                if (processflg && !CGAct.SetGuideLine(cbk, cprm2, pgn, 5)) { break; }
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
                        processflg = false;
                    }
                }
            }

            return true;
        }
    }
}
