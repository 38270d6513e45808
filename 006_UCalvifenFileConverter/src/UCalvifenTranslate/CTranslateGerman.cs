/*
 * Turns German braille, written as ASCII cells, into German text. CheckingForGerman looks at the
 * cell at a position and the one after it and returns a GermanFlag. TranslateToKana walks es by
 * that flag and moves the index past any extra cells the flag uses. The constructor's kind picks
 * German8 for 1 and German otherwise, and that mode is used for matching and for the returned
 * parameters. ger_BracketFlag lives on the instance, so the alternation of '(' and ')' carries
 * over from one call to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
    internal class CTranslateGerman : CTranslateToKana_Base
    {
        private TranslateMode mode;

        /// <summary>
        /// Parallel to Ger_SmallChar by index: after the 26 letters, '&gt;' gives "ä", '*' gives
        /// "au" and ':' gives "sch".
        /// </summary>
        private string Brl_SmallChar = "ABCDEFGHIJKLMNOPQRSTUVWXYZ>[\\!/*<%+?:)";
        private string[] Ger_SmallChar = { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z", "ä", "ö", "ü", "ß", "äu", "au", "eu", "ei", "ie", "ch", "sch", "st" };
        /// <summary>
        /// Parallel to Ger_OneKigou by index, so '5' gives "?" and '\'' gives "."; '7' has no entry
        /// and is handled as a bracket.
        /// </summary>
        private string Brl_OneKigou = "1235'680-7";
        private string[] Ger_OneKigou = { ",", ";", ":", "?", ".", "!", "„", "“", "-" };
        private string Brl_Number = "JABCDEFGHI";
        private string[] Ger_Bracket = { "(", ")" };
        /// <summary>
        /// The index into Ger_Bracket for the next '7': it is 0 for "(" and 1 for ")", and flips
        /// after each use.
        /// </summary>
        private int ger_BracketFlag;
        private string GerDash = "–";
        private string GerError = "ERE.";

        internal CTranslateGerman(int kind)
        {
            mode = kind == 1 ? TranslateMode.German8 : TranslateMode.German;
        }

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
            return mode;
        }

        private GermanFlag CheckingForGerman(string es, int n)
        {
            // Past the end, FirstOrDefault yields '\0', which returns GerFlag_None and ends the
            // caller's loop.
            char c = es.Skip(n).FirstOrDefault();
            char c1 = es.Skip(n + 1).FirstOrDefault();
            switch (c)
            {
                case '\0':
                    return GermanFlag.GerFlag_None;
                case ' ':
                    return GermanFlag.GerFlag_Space;
                case '#':
                    // "#J0" is checked before the number test, so it becomes '%' and not the digit
                    // 0.
                    if (es.Skip(n).Take(3).SequenceEqual("#J0"))
                    {
                        return GermanFlag.GerFlag_Percent;
                    }
                    return Brl_Number.Contains(c1) ? GermanFlag.GerFlag_Number : GermanFlag.GerFlag_Error;
                case '.':
                    if (c1 == '.')
                    {
                        return GermanFlag.GerFlag_WordCapital;
                    }
                    // A single '.' capitalises only the next cell, and only if that cell is in
                    // Brl_SmallChar; otherwise it is an error.
                    return Brl_SmallChar.Contains(c1) ? GermanFlag.GerFlag_Capital : GermanFlag.GerFlag_Error;
                case '-':
                    // A lone '-' falls to GerFlag_OneKigou and becomes a hyphen, while "--" is a
                    // dash.
                    return c1 == '-' ? GermanFlag.GerFlag_Dash : GermanFlag.GerFlag_OneKigou;
                case ',':
                    return GermanFlag.GerFlag_Apostoro;
                case '_':
                    return c1 == '/' ? GermanFlag.GerFlag_Slash : GermanFlag.GerFlag_Error;
            }
            // Letter cells are checked before punctuation; the switch above has already taken '.',
            // '-', ',', '_' and '#'.
            if (Brl_SmallChar.Contains(c))
            {
                return GermanFlag.GerFlag_SmallChar;
            }
            return Brl_OneKigou.Contains(c) ? GermanFlag.GerFlag_OneKigou : GermanFlag.GerFlag_Error;
        }

        internal override Tuple<string, List<char>, CTranslateToKanaParameters> TranslateToKana(Tuple<string, List<char>, CTranslateToKanaParameters> tupl)
        {
            if (String.IsNullOrEmpty(tupl.Item1))
            {
                return tupl;
            }
            var htpr = tupl.Item3.Clone();
            var es = tupl.Item1;
            var m = ForeignLangClose.Match(es);
            var ys = HandBackToJapanese(ref es, m.Success ? m.Index : -1, htpr);

            List<char> cc = new List<char>();
            bool upper = false;
            GermanFlag gf;
            // n starts at -1 because the loop condition pre-increments it before classifying each
            // cell.
            int n = -1;
            while ((gf = CheckingForGerman(es, ++n)) != GermanFlag.GerFlag_None)
            {
                char c = es[n];
                switch (gf)
                {
                    case GermanFlag.GerFlag_Space:
                        cc.Add(' ');
                        upper = false;
                        break;
                    case GermanFlag.GerFlag_SmallChar:
                        var s = Ger_SmallChar[Brl_SmallChar.IndexOf(c)];
                        // Inside a capitalised word the whole mapped string is uppercased, so ':'
                        // becomes "SCH".
                        cc.AddRange(upper ? s.ToUpper() : s);
                        break;
                    case GermanFlag.GerFlag_Capital:
                        // The capital flag consumes the next cell and uppercases only its first
                        // letter, so ".:" gives "Sch".
                        s = Ger_SmallChar[Brl_SmallChar.IndexOf(es[++n])];
                        cc.AddRange(s.Substring(0, 1).ToUpper() + s.Substring(1));
                        break;
                    case GermanFlag.GerFlag_WordCapital:
                        upper = true;
                        // Skips the second '.'; upper stays set until the next space.
                        n++;
                        break;
                    case GermanFlag.GerFlag_Number:
                        // Consumes digit cells after '#' and leaves n on the last one used; for
                        // example, "#AB'C" gives "12.3" because '\'' becomes '.' and '1' becomes
                        // ',' when a digit cell follows.
                        while (n + 1 < es.Length)
                        {
                            c = es[n + 1];
                            char c2 = es.Skip(n + 2).FirstOrDefault();
                            if (Brl_Number.Contains(c))
                            {
                                cc.Add((char)('0' + Brl_Number.IndexOf(c)));
                            }
                            else if ((c == '\'' || c == '1') && Brl_Number.Contains(c2))
                            {
                                cc.Add(c == '1' ? ',' : '.');
                            }
                            else
                            {
                                break;
                            }
                            n++;
                        }
                        break;
                    case GermanFlag.GerFlag_Percent:
                        cc.Add('%');
                        // Skips "J0" after '#'.
                        n += 2;
                        break;
                    case GermanFlag.GerFlag_Dash:
                        cc.AddRange(GerDash);
                        n++;
                        break;
                    case GermanFlag.GerFlag_Slash:
                        cc.Add('/');
                        n++;
                        break;
                    case GermanFlag.GerFlag_Apostoro:
                        cc.Add('\'');
                        break;
                    case GermanFlag.GerFlag_OneKigou:
                        if (c == '7')
                        {
                            cc.AddRange(Ger_Bracket[ger_BracketFlag]);
                            // Brackets alternate by count, not by context, so every second '7'
                            // closes.
                            ger_BracketFlag = ++ger_BracketFlag % 2;
                        }
                        else
                        {
                            cc.AddRange(Ger_OneKigou[Brl_OneKigou.IndexOf(c)]);
                        }
                        break;
                    default:
                        // GerFlag_Error appends the marker and moves on one cell, so the following
                        // cell is decoded again by itself.
                        cc.AddRange(GerError);
                        break;
                }
            }
            htpr.CurrentMode = Myname();
            tupl.Item2.AddRange(cc);
            return Tuple.Create(ys, tupl.Item2, htpr);
        }
    }
}
