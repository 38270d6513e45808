/*
 * Converts a string of English Grade 1 braille cells, written as braille ASCII, into readable
 * English text and appends the result to the character list carried in the tuple. TranslateToKana
 * walks the input one position at a time, asks CheckingForEnglish to classify the cell at that
 * position, and then consumes however many further cells that class needs while emitting the
 * mapped output. Most mappings are pairs of parallel tables, where a braille character's index in
 * a Brl_ string selects the output string at the same index. A '\b' followed by one character is
 * an escape pair that is copied through unchanged and skipped when looking ahead. The bracket
 * toggle and the cloned parameters are held in fields, so they carry over between calls on the
 * same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveTor;

namespace UCalvifenTranslate
{
    internal class CTranslateFullEnglish : CTranslateToKana_Base
    {
        /// <summary>
        /// Classes returned by CheckingForEnglish; the digits in names such as Eng_356 follow the
        /// braille dot numbers of the mark's first cell.
        /// </summary>
        private enum EngFlag
        {
            Eng_Escape,
            Eng_OneChar,
            Eng_6,
            Eng_5,
            Eng_56,
            Eng_356,
            Eng_2356,
            Eng_36,
            Eng_56_36_3,
            Eng_6_36_23,
            Eng_SmallGreek,
            Eng_LargeGreek,
            Eng_Number,
            Eng_Capital,
            Eng_DoubleCapital,
            Eng_Normal,
            Eng_Blank,
            Eng_BlankOne,
            Eng_Space,
            Eng_QuoteOpen,
            Eng_Note,
            Eng_Skip,
            Eng_Bracket,
            Eng_Italic,
            Eng_Error_2,
            Eng_Error_3,
            Eng_None
        }

        /// <summary>
        /// Alternated by eng_BracketFlag, which flips between 0 and 1 on each bracket cell and is
        /// not reset between calls.
        /// </summary>
        private string[] Eng_Bracket = { "|", "|" };
        private int eng_BracketFlag;
        private CTranslateToKanaParameters htpr;

        /// <summary>
        /// Parallel with Eng_EngOneChar, 37 entries each; for example '4' sits at index 29, so it
        /// becomes ".".
        /// </summary>
        private string Brl_EngOneChar = "ABCDEFGHIJKLMNOPQRSTUVWXYZ123468'0#-/";
        private string[] Eng_EngOneChar = { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z", ",", ";", ":", ".", "!", "?", "'", "”", "(number)", "-", "/" };

		/// <summary>
		/// Each pair below has a single entry, so the second cell of the two-cell mark is looked up
		/// at index 0, e.g. "-" then "-" gives "―".
		/// </summary>
		private string Brl_Eng36 = "-";
        private string[] Eng_eng36 = { "―" };
		private string Brl_Eng5 = "7";
        private string[] Eng_Eng5 = { "(" };
        private string Brl_Eng6 = "8";
        private string[] Eng_Eng6 = { "\"" };
		private string Brl_Eng356 = ",";
        private string[] Eng_Eng356 = { "\"" };
		private string Brl_Eng2356 = "1";
        private string[] Eng_Eng2356 = { ")" };

        private string Brl_OnlyAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        /// <summary>
        /// Parallel with both Greek arrays, 24 entries each; the letter after the Greek prefix
        /// selects, e.g., 'G' → γ or Γ.
        /// </summary>
        private string Brl_Greek = "ABGDEZ:?IKLMNXOPRSTUF&YW";
        private string[] Jpn_SmallGreek = { "α", "β", "γ", "δ", "ε", "ζ", "η", "θ", "ι", "κ", "λ", "µ", "ν", "ξ", "ο", "π", "ρ", "σ", "τ", "υ", "φ", "χ", "ψ", "ω" };
        private string[] Jpn_LargeGreek = { "Α", "Β", "Γ", "Δ", "Ε", "Ζ", "Η", "Θ", "Ι", "Κ", "Λ", "Μ", "Ν", "Ξ", "Ο", "Π", "Ρ", "Σ", "Τ", "Υ", "Φ", "Χ", "Ψ", "Ω" };

		/// <summary>
		/// After the number sign, 'A' to 'J' give 1 to 9 and 0, and the remaining four give ",",
		/// ".", ":" and "-".
		/// </summary>
		private string Brl_ENGNumber = "ABCDEFGHIJ'.3-";
        private string[] Eng_EngNumber = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", ",", ".", ":", "-" };

        /// <summary>
        /// Index 0 is emitted for the ";-'" sequence and index 1 for ",-2".
        /// </summary>
        private string[] Eng_ThreeChars = { "《", "》" };

		private string EngBlank = "□";
        private string EngBlankOne = "■";
        private string EngQuoteOpen = "“";
        private string EngNote = "(note)";
        private string EngItalic = "~";
        /// <summary>
        /// Emitted in place of any single cell that has no entry in Brl_EngOneChar.
        /// </summary>
        private string EngError = "ERE.";

        /// <summary>
        /// True only when the requested mode equals EnglishGradeI.
        /// </summary>
        internal override bool IsMyName(TranslateMode tm)
        {
            if (tm != Myname())
            {
                return false;
            }
            return true;
        }

        internal override TranslateMode Myname()
        {
            return TranslateMode.EnglishGradeI;
        }

        /// <summary>
        /// Classifies the cell at position n by its own value and the next cell that is not part of
        /// an escape pair; any cell that matches no specific rule falls back to Eng_OneChar.
        /// </summary>
        private EngFlag CheckingForEnglish(string es, int n)
        {
            if (string.IsNullOrEmpty(es))
            {
                return EngFlag.Eng_None;
            }
            EngFlag ef = EngFlag.Eng_OneChar;
            // Keeps the caller's position, because n may move forward while skipping escape pairs.
            int n2 = n;
            // FirstOrDefault on a string yields '\0' past the end, which the '\0' case turns into
            // Eng_None to stop the caller's loop.
            char c = es.Skip(n).FirstOrDefault();
            char c2 = es.Skip(n + 1).FirstOrDefault();
            while (c2 == '\b')
            {
                n += 2;
                c2 = es.Skip(n + 1).FirstOrDefault();
            }
            switch (c)
            {
                case '\0':
                    ef = EngFlag.Eng_None;
                    break;
                case '\b':
                    ef = EngFlag.Eng_Escape;
                    break;
                case ' ':
                    if (c2 == '8')
                    {
                        ef = EngFlag.Eng_QuoteOpen;
                    }
                    else
                    {
                        ef = EngFlag.Eng_Space;
                    }
                    break;
                case '8':
                    // '8' opens a quote only at the very start of the input; elsewhere it stays
                    // Eng_OneChar and maps to "?".
                    if (n2 == 0)
                    {
                        ef = EngFlag.Eng_QuoteOpen;
                    }
                    break;
                case '9':
                    if (c2 == '9')
                    {
                        ef = EngFlag.Eng_Note;
                    }
                    break;
                case '#':
                    if (Brl_ENGNumber.Contains(c2))
                    {
                        ef = EngFlag.Eng_Number;
                    }
                    break;
                case '-':
                    if (Brl_Eng36.Contains(c2))
                    {
                        ef = EngFlag.Eng_36;
                    }
                    break;
                case '"':
                    if (Brl_Eng5.Contains(c2))
                    {
                        ef = EngFlag.Eng_5;
                    }
                    break;
                case '0':
                    if (Brl_Eng356.Contains(c2))
                    {
                        ef = EngFlag.Eng_356;
                    }
                    break;
                case '7':
                    if (Brl_Eng2356.Contains(c2))
                    {
                        ef = EngFlag.Eng_2356;
                    }
                    else
                    {
                        // A '7' not followed by '1' is treated as a bracket rather than a closing
                        // parenthesis.
                        ef = EngFlag.Eng_Bracket;
                    }
                    break;
                case ',':
                    // Three-cell sequences are tested before the two-cell and capital rules.
                    if (es.Skip(n).Take(3).SequenceEqual(",-2"))
                    {
                        ef = EngFlag.Eng_6_36_23;
                    }
                    else if (Brl_Eng6.Contains(c2))
                    {
                        ef = EngFlag.Eng_6;
                    }
                    else
                    {
                        // Escape pairs between the capital sign and its letter are skipped so that
                        // ",\bxA" still counts as a capital.
                        while (es.Skip(n + 1).FirstOrDefault() == '\b')
                        {
                            n += 2;
                        }
                        if (Brl_OnlyAlphabet.Contains(es.Skip(n + 1).FirstOrDefault()))
                        {
                            ef = EngFlag.Eng_Capital;
                        }
                        else if (es.Skip(n + 1).FirstOrDefault() == ',')
                        {
                            while (es.Skip(n + 2).FirstOrDefault() == '\b')
                            {
                                n += 2;
                            }
                            if (Brl_OnlyAlphabet.Contains(es.Skip(n + 2).FirstOrDefault()))
                            {
                                ef = EngFlag.Eng_DoubleCapital;
                            }
                        }
                    }
                    break;
                case ';':
                    if (es.Skip(n).Take(3).SequenceEqual(";-'"))
                    {
                        ef = EngFlag.Eng_56_36_3;
                    }
                    else if (Brl_OnlyAlphabet.Contains(c2))
                    {
                        ef = EngFlag.Eng_Normal;
                    }
                    else if (c2 == ',')
                    {
                        // ';' followed by ',' gets no output of its own; the ',' is classified
                        // again on the next position.
                        ef = EngFlag.Eng_Skip;
                    }
                    else if (c2 == '@' && Brl_Greek.Contains(es.Skip(n + 2).FirstOrDefault()))
                    {
                        ef = EngFlag.Eng_SmallGreek;
                    }
                    else if (c2 == '.' && Brl_Greek.Contains(es.Skip(n + 2).FirstOrDefault()))
                    {
                        ef = EngFlag.Eng_LargeGreek;
                    }
                    break;
                case '_':
                    if (es.Skip(n).Take(3).SequenceEqual("_XL"))
                    {
                        // "_XL" is tested first so that a single X gives the one-cell filled blank
                        // rather than a run.
                        ef = EngFlag.Eng_BlankOne;
                    }
                    else if (c2 == 'X')
                    {
                        // Moves onto the first 'X' so SkipWhile passes the whole run of X's;
                        // "_XXL" reaches 'L' and is a Blank.
                        n++;
                        if (es.Skip(n).SkipWhile((d) =>
                        {
                            return d == 'X';
                        }).FirstOrDefault() == 'L')
                        {
                            ef = EngFlag.Eng_Blank;
                        }
                    }
                    break;
                case '.':
                    ef = EngFlag.Eng_Italic;
                    break;
            }
            return ef;
        }

        /// <summary>
        /// Returns an empty string, the caller's list with this call's output appended to it, and a
        /// clone of the parameters with CurrentMode set to EnglishGradeI; empty input returns the
        /// tuple unchanged.
        /// </summary>
        internal override Tuple<string, List<char>, CTranslateToKanaParameters> TranslateToKana(Tuple<string, List<char>, CTranslateToKanaParameters> tupl)
        {
            string es = tupl.Item1;
            List<char> cc = new List<char>();
            string ys = string.Empty;
            // Cloned so that changing CurrentMode at the end does not alter the caller's parameter
            // object.
            htpr = tupl.Item3.Clone();

            if (String.IsNullOrEmpty(es))
            {
                return tupl;
            }

            EngFlag ef = EngFlag.Eng_OneChar;
            // Starts at -1 because the loop pre-increments, so the first cell checked is index 0.
            int n = -1;
            // Each case below leaves n on the last cell it consumed, so the next ++n lands on the
            // first unprocessed cell.
            while ((ef = CheckingForEnglish(es, ++n)) != EngFlag.Eng_None)
            {
                char c2;
                char c = es.Skip(n + 1).FirstOrDefault();  //その次の点字（もしあれば）
                int n2 = 0;
                // n2 counts the escape characters, two per pair, that lie between cell n and the
                // next real cell.
                while (c == '\b')
                {
                    n2 += 2;
                    c = es.Skip(n + n2 + 1).FirstOrDefault();
                }

                // Eng_Skip has no case here, so that ';' emits nothing.
                switch (ef)
                {
                    case EngFlag.Eng_Escape:
                        // Copies the '\b' and its following character verbatim and moves n past
                        // both.
                        cc.Add(es.Skip(n).FirstOrDefault());
                        cc.Add(es.Skip(++n).FirstOrDefault());
                        break;
                    case EngFlag.Eng_Space:
                        cc.AddRange(Space);
                        break;
                    case EngFlag.Eng_QuoteOpen:
                        // A space before '8' emits the space, copies any escape pairs, and steps
                        // onto the '8' before emitting the opening quote.
                        if (es.Skip(n).FirstOrDefault() == ' ')
                        {
                            cc.AddRange(Space);
                            while (n2 > 0)
                            {
                                cc.Add(es.Skip(++n).FirstOrDefault());
                                cc.Add(es.Skip(++n).FirstOrDefault());
                                n2 -= 2;
                            }
                            n++;
                        }
                        cc.AddRange(EngQuoteOpen);
                        break;
                    case EngFlag.Eng_Note:
                        // Consumes the second '9' and emits the note marker.
                        n++;
                        cc.AddRange(EngNote);
                        break;
                    case EngFlag.Eng_Bracket:
                        cc.AddRange(Eng_Bracket.Skip(eng_BracketFlag).FirstOrDefault());
                        eng_BracketFlag = ++eng_BracketFlag % 2;
                        break;
                    case EngFlag.Eng_36:
                        // Consumes the second cell and emits the mark looked up from it.
                        cc.AddRange(Eng_eng36.Skip(Brl_Eng36.IndexOf(es.Skip(++n).FirstOrDefault())).FirstOrDefault());
                        break;
                    case EngFlag.Eng_5:
                        cc.AddRange(Eng_Eng5.Skip(Brl_Eng5.IndexOf(es.Skip(++n).FirstOrDefault())).FirstOrDefault());
                        break;
                    case EngFlag.Eng_356:
                        cc.AddRange(Eng_Eng356.Skip(Brl_Eng356.IndexOf(es.Skip(++n).FirstOrDefault())).FirstOrDefault());
                        break;
                    case EngFlag.Eng_6:
                        cc.AddRange(Eng_Eng6.Skip(Brl_Eng6.IndexOf(es.Skip(++n).FirstOrDefault())).FirstOrDefault());
                        break;
                    case EngFlag.Eng_2356:
                        cc.AddRange(Eng_Eng2356.Skip(Brl_Eng2356.IndexOf(es.Skip(++n).FirstOrDefault())).FirstOrDefault());
                        break;
                    case EngFlag.Eng_Blank:
                        // Emits one □ per 'X' and stops with n on the closing 'L', which the next
                        // ++n passes; "_XXL" gives "□□".
                        while (es.Skip(++n).FirstOrDefault() == 'X')
                        {
                            cc.AddRange(EngBlank);
                        }
                        break;
                    case EngFlag.Eng_BlankOne:
                        cc.AddRange(EngBlankOne);
                        break;
                    case EngFlag.Eng_Number:
                        // Consumes cells as long as they appear in Brl_ENGNumber, so "#AB" gives
                        // "12" and the number ends at the first other cell.
                        while (Brl_ENGNumber.Contains(es.Skip(n + 1).FirstOrDefault()))
                        {
                            cc.AddRange(Eng_EngNumber.Skip(Brl_ENGNumber.IndexOf(es.Skip(++n).FirstOrDefault())).FirstOrDefault());
                        }
                        break;
                    case EngFlag.Eng_6_36_23:
                        // n += 2 skips the remaining two cells of the three-cell mark.
                        cc.AddRange(Eng_ThreeChars.Skip(1).FirstOrDefault());
                        n += 2;
                        break;
                    case EngFlag.Eng_56_36_3:
                        cc.AddRange(Eng_ThreeChars.Skip(0).FirstOrDefault());
                        n += 2;
                        break;
                    case EngFlag.Eng_LargeGreek:
                        // The first increment passes the '.' prefix and the second reaches the
                        // letter.
                        n++;
                        cc.AddRange(Jpn_LargeGreek.Skip(Brl_Greek.IndexOf(es.Skip(++n).FirstOrDefault())).FirstOrDefault());
                        c2 = es.Skip(n + 1).FirstOrDefault();
                        if (c2 == '@' || c2 == '.')
                        {
                            // Inserting ';' into the local copy makes the next prefix look like a
                            // fresh Greek sign, so ";@A@B" is read as ";@A;@B" and gives "αβ".
                            es = es.Insert(n + 1, ";");
                        }
                        break;
                    case EngFlag.Eng_SmallGreek:
                        n++;
                        cc.AddRange(Jpn_SmallGreek.Skip(Brl_Greek.IndexOf(es.Skip(++n).FirstOrDefault())).FirstOrDefault());
                        c2 = es.Skip(n + 1).FirstOrDefault();
                        if (c2 == '@' || c2 == '.')
                        {
                            es = es.Insert(n + 1, ";");
                        }
                        break;
                    // Without escapes this steps past the ';' and emits the letter in lower case,
                    // so ";A" gives "a".
                    case EngFlag.Eng_Normal:
                        if (n2 > 0)
                        {
                            cc.Add(es.Skip(n).FirstOrDefault());
                            cc.Add(es.Skip(++n).FirstOrDefault());
                        }
                        cc.AddRange(Eng_EngOneChar.Skip(Brl_EngOneChar.IndexOf(es.Skip(++n).FirstOrDefault())).FirstOrDefault());
                        break;
                    case EngFlag.Eng_Capital:
                        // Copies escape pairs that follow the capital sign, then emits the letter
                        // in upper case, so ",A" gives "A".
                        while (n2 > 0)
                        {
                            cc.Add(es.Skip(++n).FirstOrDefault());
                            cc.Add(es.Skip(++n).FirstOrDefault());
                            n2 -= 2;
                        }
                        cc.AddRange(Eng_EngOneChar.Skip(Brl_EngOneChar.IndexOf(es.Skip(++n).FirstOrDefault())).FirstOrDefault().ToUpper());
                        break;
                    case EngFlag.Eng_DoubleCapital:
                        while (n2 > 0)
                        {
                            cc.Add(es.Skip(n).FirstOrDefault());
                            cc.Add(es.Skip(++n).FirstOrDefault());
                            n2 -= 2;
                        }
                        // Steps onto the second capital sign, then upper-cases every following
                        // letter; escape pairs in the run are copied and do not end it, so ",,AB "
                        // gives "AB" and the space is handled next.
                        n++;
                        c2 = es.Skip(n + 1).FirstOrDefault();
                        while (Brl_OnlyAlphabet.Contains(c2) || c2 == '\b')
                        {
                            if (c2 == '\b')
                            {
                                cc.Add(es.Skip(++n).FirstOrDefault());
                                cc.Add(es.Skip(n + 1).FirstOrDefault());
                            }
                            else
                            {
                                cc.AddRange(Eng_EngOneChar.Skip(Brl_EngOneChar.IndexOf(c2)).FirstOrDefault().ToUpper());
                            }
                            c2 = es.Skip(++n + 1).FirstOrDefault();
                        }
                        break;
                    case EngFlag.Eng_OneChar:
                        // A mapped cell gives its table entry, e.g. "0" gives "”"; an unmapped
                        // one, such as ';' with no valid follower, gives the error marker.
                        if (Brl_EngOneChar.Contains(es.Skip(n).FirstOrDefault()))
                        {
                            cc.AddRange(Eng_EngOneChar.Skip(Brl_EngOneChar.IndexOf(es.Skip(n).FirstOrDefault())).FirstOrDefault());
                        }
                        else
                        {
                            cc.AddRange(EngError);
                        }
                        break;
                    case EngFlag.Eng_Italic:
                        cc.AddRange(EngItalic);
                        break;
                }
            }
            // The mode is set only after the whole input has been converted, and the output is
            // appended to the caller's list rather than a new one.
            htpr.CurrentMode = Myname();
            tupl.Item2.AddRange(cc);
            return Tuple.Create(ys, tupl.Item2, htpr);
        }

    }
}
