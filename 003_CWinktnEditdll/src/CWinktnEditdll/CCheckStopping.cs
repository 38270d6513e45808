/*
 * Provides regex-based tests on single text lines that decide whether automatic editing stops at a
 * line, skips it, joins it to the next one, or treats it as standing alone. Every method answers
 * by matching the line against one or more compiled patterns held in the fields. The class keeps
 * no other state, so its methods can be called in any order. CheckPageLine compares two page-label
 * lines, and PeriodForConnect returns a count, drawing on cpr.Period for one case.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace CWinktnEditdll
{
    public class CCheckStopping
    {
        internal Regex RgxPageLineOfProblem = new Regex(";P#[A-J]{1,3}\\s(\\\\O\\s){0,1};L#[A-J]{1,2}");

        internal Regex RgxLineOfProblem = new Regex("\\s;L#[A-J]{1,2}");

        internal Regex RgxContinuousPage = new Regex("[7=]#[A-J]{1,3}(;L){0,1}[7=]");

        internal Regex SpecialSignForCALVIFEN = new Regex("\\s;<\\S{1,3}>\\s");

        /// <summary>
        /// Accepts a label at the very start of the line or after two or more spaces, followed by
        /// one or two spaces, or a ",{1,2}...3" form followed by one space.
        /// </summary>
        internal Regex RgxOneOrTwoSpacesIndent = new Regex("(^|^\\s{2,})((7#[A-J]{1,3}4{0,1}7|#[A-J]{1,3}4|7;,{0,2}[A-Z]{1,5}4{0,1}7|;,{0,2}[A-Z]{1,5}4|7\\S4{0,1}7|\\S4)\\s{1,2}\\S|;{0,1},{1,2}\\S{1,8}3\\s\\S)");

        /// <summary>
        /// Stricter than RgxOneOrTwoSpacesIndent: it needs two or more leading spaces and exactly
        /// two spaces between the label and the next non-space.
        /// </summary>
        internal Regex RgxIndent = new Regex("^\\s{2,}(?:(?:7#[A-J]{1,3}4{0,1}7|#[A-J]{1,3}4|7;,{0,2}[A-Z]{1,5}4{0,1}7|;,{0,2}[A-Z]{1,5}4?|7\\S4{0,1}7|\\S4)\\s{2}\\S)");

        internal Regex RgxNotes = new Regex("(?:^|^\\s{2,})(?:;|\"9)(#[A-J]{1,3}){0,1}(2\\s{0,1}|\\s)");

        /// <summary>
        /// Allows exactly one space after the label, and lets the "#" label omit its trailing 4.
        /// </summary>
        private Regex RgxIndentStopAutoEditInPlain = new Regex("^\\s{2,}(7#[A-J]{1,3}4{0,1}7|#[A-J]{1,3}4{0,1}|7;,{0,2}[A-Z]{1,5}4{0,1}7|;,{0,2}[A-Z]{1,5}4{0,1}|7\\S4{0,1}7|\\S4)\\s{1}\\S");

        private Regex AlphabetOnePage_Rgx = new Regex("\\s;{0,1},{0,2}[A-Z]{1,5}\\-#[A-J]{1,3}\\s*$");

        private Regex RomanPage_Rgx = new Regex("\\s;{0,1},{0,2}[A-Z]{1,5}\\s*$");

        private Regex ProblemPage_Rgx = new Regex("\\s(;,{0,1}[A-Z]){0,1}#[A-J]{1,3}\\-#[A-J]{1,3}\\s*$");

        private Regex ProblemUnderPage_Rgx = new Regex("\\s(;,{0,1}[A-J]){0,1}#[A-J]{1,3}\\-#[0-9]{1,3}\\s*$");

        private Regex NormalPage_Rgx = new Regex("\\s#[A-J]{1,4}\\s*$");

        private Regex UnderPage_Rgx = new Regex("\\s#[0-9]{1,3}\\s*$");

        private Regex Stops1Rgx = new Regex("\\s{2,4}(#[A-J]{1,3}|;,{0,2}[A-Z]{1,5}\\s)\\s{0,1}S\\s\\]N\\)0\\s{2,}");

        private Regex Stops2Rgx = new Regex("\\s{2,4}(TB|\\]N\\)0|\\)0\"OB)[\\s\\-]{0,1}7{0,1}(#[A-J]{1,3}|;,{0,2}[A-Z]{1,5})4{0,1}7{0,1}\\s{2,}");

        private Regex Stops3Rgx = new Regex("\\s{2,4}[7\\-]{0,1}(TB|\\}N\\)0)[7\\-]{0,1}\\s{3,}");

        private Regex StopsRgxNote = new Regex("\\s{2,4}[7\\-]{0,1}(;P#[A-J]{1,3}\\s{0,1}S\\s){0,1}@N3[7\\-]{0,1}\\s{2,}");

        private Regex StopsRgxFirstLineInPage = new Regex("^\\s{6,8}(?:\"OB){0,1}#[A-J]{1,3}(?:@W3){0,1}\\s{2,}");

        private Regex RgxQUALELIA_DaimonAndPart = new Regex("^\\s{8}(,\"P\\s){0,1}#[A-J]{1,2}");

        private Regex RgxPeriodForNextLine = new Regex("(#[A-J]{1,}|;,{0,1}[A-Z]{1,5}|\\-\\-\\S)4 $");

        private Regex RgxPeriodForConnect = new Regex("(#[A-J]{1,}|;,{0,1}[A-Z]{1,5}|\\-\\-\\S)4\\s{1,}$");

        private Regex StopsRgxNoteForMakingList = new Regex("\\s{2,4}([7\\-]{0,1}@N3[7\\-]{0,1}|7{0,1}8,NOTE[S]{0,1}07{0,1})\\s{3,}");

        /// <summary>
        /// A line that matches any of these six patterns counts as a line of its own in
        /// IsOnlyOneLine.
        /// </summary>
        private Regex[] RgxOneLine = new Regex[]
                                        {
            new Regex("^\\s*[6H]{0,1}3{8,}[4J]{0,1}\\s*$"),
            new Regex("^\\s*\\S[7G]{8,}\\S\\s*$"),
            new Regex("^\\s*3{8,}\\s@N3\\s3{8,}\\s*$"),
            new Regex("^\\s{2,}[7\\-](;P#[A-J]{1,3}\\s{0,1}S\\s)@N3[7\\-]\\s*$"),
            new Regex("^\\s*_{0,1}[346HJRW]{8,}\\s*$"),
            new Regex("^\\s*\\S\\s{8,}\\S\\s*$")
        };

        internal bool SkipAutoEdit(string s)
        {
            return this.RgxIndent.Match(s).Success;
        }

        internal bool SkipAutoEditInPlain(string s)
        {
            // Catches both the one-space indent form and the two-space RgxIndent form.
            return this.RgxIndentStopAutoEditInPlain.Match(s).Success || this.RgxIndent.Match(s).Success;
        }

        public bool CheckPageLine(string p1, string p2)
        {
            // An empty p2 always passes; an empty p1 paired with a non-empty p2 fails.
            if (string.IsNullOrWhiteSpace(p2))
            {
                return true;
            }
            if (string.IsNullOrWhiteSpace(p1))
            {
                return false;
            }
            Match match = this.ProblemPage_Rgx.Match(p1);
            Match match2 = this.ProblemPage_Rgx.Match(p2);
            if (match.Success && match2.Success)
            {
                // Compares the text up to '-', so " #A-#B" and " #A-#C" share the prefix " #A" and
                // return true.
                return match.Value.Substring(0, match.Value.IndexOf('-')) == match2.Value.Substring(0, match2.Value.IndexOf('-'));
            }
            // Normal and under-page labels only need to match the same pattern; their numbers are
            // not compared.
            if (this.NormalPage_Rgx.Match(p1).Success && this.NormalPage_Rgx.Match(p2).Success)
            {
                return true;
            }
            if (this.UnderPage_Rgx.Match(p1).Success && this.UnderPage_Rgx.Match(p2).Success)
            {
                return true;
            }
            match = this.AlphabetOnePage_Rgx.Match(p1);
            match2 = this.AlphabetOnePage_Rgx.Match(p2);
            if (match.Success && match2.Success)
            {
                return match.Value.Substring(0, match.Value.IndexOf('-')) == match2.Value.Substring(0, match2.Value.IndexOf('-'));
            }
            match = this.ProblemUnderPage_Rgx.Match(p1);
            match2 = this.ProblemUnderPage_Rgx.Match(p2);
            if (match.Success && match2.Success)
            {
                return match.Value.Substring(0, match.Value.IndexOf('-')) == match2.Value.Substring(0, match2.Value.IndexOf('-'));
            }
            return this.RomanPage_Rgx.Match(p1).Success && this.RomanPage_Rgx.Match(p2).Success;
        }

        internal bool StopAction(string sg, CKindOfEditBook knd)
        {
            // This relies on the enum's order: kinds below Exam test only the first-line-in-page
            // pattern.
            if (knd < CKindOfEditBook.Exam)
            {
                return this.StopsRgxFirstLineInPage.Match(sg).Success;
            }
            if (this.Stops1Rgx.Match(sg).Success)
            {
                return true;
            }
            if (this.Stops2Rgx.Match(sg).Success)
            {
                return true;
            }
            if (this.Stops3Rgx.Match(sg).Success)
            {
                return true;
            }
            if (this.StopsRgxNote.Match(sg).Success)
            {
                return true;
            }
            // The QUALELIA pattern is checked only for kinds at or above Eiken, after all the
            // other stop patterns have failed.
            return knd >= CKindOfEditBook.Eiken && this.RgxQUALELIA_DaimonAndPart.Match(sg).Success;
        }

        internal bool PeriodForNextLine(string s)
        {
            return this.RgxPeriodForNextLine.Match(s).Success;
        }

        public int PeriodForConnect(string s, CCalvifenPram cpr)
        {
            // LastOrDefault gives '\0' for an empty or all-space string, which falls into the
            // return of 1.
            char last = s.LastOrDefault((char c) => c != ' ');
            if (last != '4' && last != '5' && last != '6')
            {
                return 1;
            }
            if (!this.RgxPeriodForConnect.Match(s).Success)
            {
                // The line ends in 4, 5 or 6 but is not a label-plus-period ending, so the
                // caller's Period setting decides the result.
                return cpr.Period;
            }
            Match match = this.RgxIndent.Match(s);
            if (!match.Success)
            {
                return 1;
            }
            // Returns 2 only when nothing but spaces follows the RgxIndent match. For "  #A4  #B4
            // ", the match ends at the second '#' and "B4 " remains, so the result is 1.
            return s.Skip(match.Index + match.Value.Length).Any((char c) => c != ' ') ? 1 : 2;
        }

        internal bool InsertListOfNotes(string s)
        {
            return this.StopsRgxNoteForMakingList.Match(s).Success;
        }

        internal bool IsOnlyOneLine(string s)
        {
            // An empty or null line is treated as standing alone.
            if (string.IsNullOrEmpty(s))
            {
                return true;
            }
            // A line with no spaces at all is also treated as standing alone.
            if (s.All((char d) => d != ' '))
            {
                return true;
            }
            foreach (Regex regex in this.RgxOneLine)
            {
                if (regex.Match(s).Success)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
