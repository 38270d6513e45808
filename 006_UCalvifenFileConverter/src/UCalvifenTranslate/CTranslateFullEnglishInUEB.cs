/*
 * Turns Unified English Braille, written as ASCII braille cells, into English characters.
 * TranslateToKana finds the foreign-language close marker and gives its index, or -1, to
 * HandBackToJapanese, which may shorten es by reference and returns the text handed back. The part
 * left in es goes through ToGradeI, which returns it unchanged here and is overridden for grade
 * II, and then through GradeIToText. GradeIToText walks the cells with three flags: numeric mode,
 * capitalised word and capitalised passage. The result is appended to the caller's list, and the
 * returned tuple holds the handed-back text, that same list and a cloned parameter set marked with
 * this mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
    internal class CTranslateFullEnglishInUEB : CTranslateToKana_Base
    {
        private string Brl_Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        /// <summary>
        /// A cell's index here is the digit it stands for in numeric mode, so 'J' gives 0 and 'A'
        /// gives 1.
        /// </summary>
        private string Brl_Number = "JABCDEFGHI";
        /// <summary>
        /// Parallel to Eng_OneChar by index, so '1' becomes ',' and '4' becomes '.'.
        /// </summary>
        private string Brl_OneChar = "1234680'-";
        private string[] Eng_OneChar = { ",", ";", ":", ".", "!", "?", "”", "'", "-" };
        /// <summary>
        /// The index of a prefix cell picks the matching entry of Eng_BracketOpen or
        /// Eng_BracketClose, so '.' followed by '&lt;' gives '['.
        /// </summary>
        private string Brl_BracketPrefix = "\".@_";
        private string[] Eng_BracketOpen = { "(", "[", "<", "{" };
        private string[] Eng_BracketClose = { ")", "]", ">", "}" };
        /// <summary>
        /// Cells that, after '.', '_' or '^', form a typeform indicator; the pair is skipped and
        /// outputs nothing.
        /// </summary>
        private string Brl_TypeForm = "127'";
        private string EngQuoteOpen = "“";
        private string EngDash = "—";
        /// <summary>
        /// Appended in place of any cell sequence the decoder does not recognise.
        /// </summary>
        private string EngError = "ERE.";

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
            return TranslateMode.EnglishGradeI_UEB;
        }

        internal override Tuple<string, List<char>, CTranslateToKanaParameters> TranslateToKana(Tuple<string, List<char>, CTranslateToKanaParameters> tupl)
        {
            if (String.IsNullOrEmpty(tupl.Item1))
            {
                return tupl;
            }
            // The parameters are cloned so that setting CurrentMode does not change the caller's
            // object.
            var htpr = tupl.Item3.Clone();
            var es = tupl.Item1;
            var m = ForeignLangClose.Match(es);
            var ys = HandBackToJapanese(ref es, m.Success ? m.Index : -1, htpr);
            tupl.Item2.AddRange(GradeIToText(ToGradeI(es, htpr)));
            htpr.CurrentMode = Myname();
            return Tuple.Create(ys, tupl.Item2, htpr);
        }

        /// <summary>一級の点字はそのまま（二級は展開する）</summary>
        protected virtual string ToGradeI(string es, CTranslateToKanaParameters tpr)
        {
            return es;
        }

        /// <summary>UEB一級の点字を英文にする</summary>
        internal List<char> GradeIToText(string es)
        {
            List<char> cc = new List<char>();
            bool number = false;
            bool capsWord = false;
            bool capsPassage = false;
            int n = 0;
            while (n < es.Length)
            {
                char c = es[n];
                // Skip and FirstOrDefault give '\0' past the end of es, so the look-ahead never
                // throws on the last cells.
                char c1 = es.Skip(n + 1).FirstOrDefault();
                char c2 = es.Skip(n + 2).FirstOrDefault();
                int k;
                // Numeric mode holds only while digit cells follow; for example, "#AB4C" gives
                // "12.3", where '4' before a digit cell becomes a decimal point.
                if (number && (k = Brl_Number.IndexOf(c)) >= 0)
                {
                    cc.Add((char)('0' + k));
                    n++;
                    continue;
                }
                if (number && (c == '1' || c == '4') && Brl_Number.Contains(c1))
                {
                    cc.Add(c == '1' ? ',' : '.');
                    n++;
                    continue;
                }
                // Any other cell ends numeric mode before it is decoded.
                number = false;
                if (Brl_Alphabet.Contains(c))
                {
                    // Letters are stored uppercase and lowercased unless a capitals indicator is
                    // active.
                    cc.Add((capsWord || capsPassage) ? c : char.ToLower(c));
                    n++;
                    continue;
                }
                switch (c)
                {
                    case ' ':
                        cc.AddRange(Space);
                        // A space ends a capitalised word but not a capitalised passage, which
                        // only ",'" ends.
                        capsWord = false;
                        n++;
                        break;
                    case '#':
                        // '#' turns on numeric mode only if a digit cell follows; otherwise it
                        // appends EngError and moves on one cell.
                        number = Brl_Number.Contains(c1);
                        if (!number)
                        {
                            cc.AddRange(EngError);
                        }
                        n++;
                        break;
                    case ',':
                        if (c1 == ',')
                        {
                            // ",,," starts a capitalised passage and consumes three cells, while
                            // ",," capitalises only the current word and consumes two.
                            capsPassage = c2 == ',';
                            capsWord = !capsPassage;
                            n += capsPassage ? 3 : 2;
                        }
                        else if (c1 == '\'')
                        {
                            capsWord = capsPassage = false;
                            n += 2;
                        }
                        else if (Brl_Alphabet.Contains(c1))
                        {
                            // A single ',' before a letter adds that letter in its stored
                            // uppercase form, with no extra flag.
                            cc.Add(c1);
                            n += 2;
                        }
                        else
                        {
                            cc.AddRange(c1 == '-' ? EngDash : c1 == '8' ? "‘" : c1 == '0' ? "’" : EngError);
                            n += 2;
                        }
                        break;
                    case ';':
                        n += (c1 == '\'') ? 2 : 1;
                        break;
                    case '8':
                        // '8' is an opening quote at the start, after a space or after '<';
                        // anywhere else it is a question mark.
                        cc.AddRange((n == 0 || " <".Contains(es[n - 1])) ? EngQuoteOpen : "?");
                        n++;
                        break;
                    default:
                        if ((k = Brl_BracketPrefix.IndexOf(c)) >= 0 && (c1 == '<' || c1 == '>'))
                        {
                            cc.AddRange(c1 == '<' ? Eng_BracketOpen[k] : Eng_BracketClose[k]);
                            n += 2;
                        }
                        else if (c == '_' && c1 == '/')
                        {
                            cc.Add('/');
                            n += 2;
                        }
                        else if (c == '^' && (c1 == '8' || c1 == '0'))
                        {
                            cc.AddRange(c1 == '8' ? EngQuoteOpen : "”");
                            n += 2;
                        }
                        else if ("._^".Contains(c) && Brl_TypeForm.Contains(c1))
                        {
                            n += 2;
                        }
                        else if ((k = Brl_OneChar.IndexOf(c)) >= 0)
                        {
                            cc.AddRange(Eng_OneChar[k]);
                            n++;
                        }
                        else
                        {
                            cc.AddRange(EngError);
                            n++;
                        }
                        break;
                }
            }
            return cc;
        }
    }
}
