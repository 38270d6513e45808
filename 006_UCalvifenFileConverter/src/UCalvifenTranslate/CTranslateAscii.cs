/*
 * Converts a line of braille cells, written as one ASCII character per cell, into printed ASCII
 * characters. TranslateToKana walks the input with a counter and asks CheckingBrlCodeForAscii to
 * classify the cell at each position. It then consumes that cell, plus any run that belongs to it,
 * and appends the mapped characters to a local list. The two methods share two fields: htpr, which
 * TranslateToKana must set before the first classification, and MchAsc, which the classifier fills
 * for a blank field with text and the translator then reads. When a Japanese switch marker
 * appears, the rest of the input is handed back unconverted with ToMode set to Japanese.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;


namespace UCalvifenTranslate
{
    /// <summary>
    /// Each instance serves one letter case, fixed by the constructor; that case decides how bare
    /// letter cells are printed and which TranslateMode the instance answers to.
    /// </summary>
    internal class CTranslateAscii : CTranslateToKana_Base
    {
        #region property
        /// <summary>
        /// CheckingBrlCodeForAscii returns one of these for each position; AsciiFlag_None marks the
        /// end of the input and stops the translation loop, and Ascii_Error is the result for any
        /// cell or pair that matches no rule.
        /// </summary>
        private enum AsciiFlags
        {
            AsciiFlag_None = 0,

            /// <summary>
            /// 　#301232332123⇒301232332123
            /// </summary>
            AsciiFlag_Number,
            /// <summary>
            /// 　#339⇔=
            /// </summary>
            Ascii_Equal,
            /// <summary>
            /// 　#3"
            /// </summary>
            Ascii_Space,

            /// <summary>
            /// 　#301#_F
            /// </summary>
            Ascii_SpaceSign,

            /// <summary>
            /// 　#_1
            /// </summary>
            Ascii_Kigou5,

            /// <summary>
            /// 　#_9A-Z/a-z#_F記号(特殊な奴らだけは別扱い) #67': ]&'80*+1-4/2.の部分
            /// </summary>
            Ascii_Kigou,

            /// <summary>
            /// 　#_9AB
            /// </summary>
            Ascii_LargeAlphabets,

            /// <summary>
            /// 　#_9ab
            /// </summary>
            Ascii_SmallAlphabets,

            /// <summary>
            /// 　#_91A
            /// </summary>
            Ascii_LargeAlphabetsOneSkip,

            /// <summary>
            /// 　#_91a
            /// </summary>
            Ascii_SmallAlphabetsOneSkip,

            Ascii_ContinuedSign,
            Ascii_Blank,
            Ascii_BlankTop,
            Ascii_BlankLast,
            Ascii_HasJapanese,
            Ascii_ToJapanese,
            Ascii_Error
        }



        /// <summary>
        /// Upper makes a bare letter run print as capitals and any other value as small letters;
        /// the ',' and ';' prefixes force the case regardless.
        /// </summary>
        private AsciiMode basemode;


        /// <summary>
        /// Written by CheckingBrlCodeForAscii when it returns Ascii_BlankTop and read by
        /// TranslateToKana in that case, so the two calls must stay back to back.
        /// </summary>
        private Match MchAsc;
        /// <summary>
        /// Converts the text between the 'X' runs of an Ascii_BlankTop match.
        /// </summary>
        private CTranslateHiragana Jpn = new CTranslateHiragana();

        /// <summary>
        /// ３ 0123456789
        /// </summary>

        private string BrlAscii_Number = "4JABCDEFGHI",
        CAscii_Number = ".0123456789";


        /// <summary>
        /// #B 大文字
        /// </summary>
        private string BrlAscii_Alphabets = "ABCDEFGHIJKLMNOPQRSTUVWXYZ",
        CAscii_LargeAlphabets = "ABCDEFGHIJKLMNOPQRSTUVWXYZ",
        CAscii_SmallAlphabets = "abcdefghijklmnopqrstuvwxyz";

        /// <summary>
        /// #3= 等号
        /// </summary>
        private Dictionary<char, string> CAscii_Equal = new Dictionary<char, string>()
        {
            {'9',"<" },
            {'5',">" },
            {'3',"=" }
        };


        /// <summary>
        /// ＊"　点字半角記号
        /// </summary>
        private string Brl_Kigou5 = "18C-",
        CAscii_kigou5 = ":?~_";

        /// <summary>
        /// 　#記号
        /// </summary>
        private string Brl_Kigou = " 67%?]&'80*+1-4/2[($)^<\\>",
        CAscii_Kigou = " !\"#$%&'()*+,-./;@[\\]^{|}";

        private string Ascii_SpaceSign = "◆";
        /// <summary>
        /// Appended once for each position the classifier cannot match; only that one cell is
        /// consumed, so translation continues with the next cell.
        /// </summary>
        private string Ascii_Error = "A.";
        private string Ascii_ContinuedSign = "↑";
        private string Ascii_Blank = "□";
        #endregion


        #region private Regex
        private Regex RgxBlank = new Regex("_X{2,}L");
        private Regex RgxBlankLast = new Regex("X{2,}L");
        /// <summary>
        /// Matches, starting at '_', 2 to 8 'X' cells, the shortest run of non-space cells, then 2
        /// to 8 'X' cells and 'L', e.g. "_XXabcXXL".
        /// </summary>
        private Regex RgxAsciiBlank = new Regex("^_(X{2,8})\\S+?X{2,8}L");
        #endregion

        internal CTranslateAscii(AsciiMode ascmd)
        {
            this.basemode = ascmd;
        }

        internal override bool IsMyName(TranslateMode tm)
        {
            if (tm == TranslateMode.ComputerJisLower && this.basemode == AsciiMode.Lower) return true;
            if (tm == TranslateMode.ComputerJisUpper && this.basemode == AsciiMode.Upper) return true;
            return false;
        }

        /// <summary>
        /// Any case other than Lower reports ComputerJisUpper.
        /// </summary>
        internal override TranslateMode Myname()
        {
            if (this.basemode == AsciiMode.Lower) return TranslateMode.ComputerJisLower;
            return TranslateMode.ComputerJisUpper;
        }

        /// <summary>
        /// Cloned parameters of the current call; the ',' rule in CheckingBrlCodeForAscii reads
        /// FromMode from this field, so it must be assigned before the first classification.
        /// </summary>
        CTranslateToKanaParameters htpr;

        /// <summary>
        /// Classifies the cell at index n, looking at most one cell ahead, and consumes nothing
        /// itself. Past the end both lookups yield '\0', so any index at or beyond the length gives
        /// AsciiFlag_None.
        /// </summary>
        AsciiFlags CheckingBrlCodeForAscii(string s, int n)
        {
            if (string.IsNullOrEmpty(s)) return AsciiFlags.AsciiFlag_None;
            // A branch whose second-cell test fails keeps this value, so for example '#' followed
            // by a non-number cell is an error.
            AsciiFlags rtn = AsciiFlags.Ascii_Error;
            char first = s.Skip(n).FirstOrDefault();
            char second = s.Skip(n + 1).FirstOrDefault();

            switch (first)
            {
                case '\0':
                    rtn=AsciiFlags.AsciiFlag_None;
                    break;
                case ' ':
                    rtn= AsciiFlags.Ascii_Space;
                    break;
                case ':':
                    rtn= AsciiFlags.Ascii_SpaceSign;
                    break;
                case '@':
                    // '@' is the continuation sign only when every cell before it is a space, i.e.
                    // the count of leading spaces equals n: "  @" with n = 2 qualifies, "a@" does
                    // not.
                    if (s.TakeWhile((c) =>
                    {
                        return c == ' ';
                    }).Count() == n)
                    {
                        rtn=AsciiFlags.Ascii_ContinuedSign;
                    }
                    break;
                case '#':
                    if (BrlAscii_Number.Contains(second))
                    {
                        rtn=AsciiFlags.AsciiFlag_Number;
                    }
                    break;
                case '9':
                case '5':
                case '3':
                    // Only a doubled cell counts: "99", "55" and "33" become '<', '>' and '='.
                    if (first == second)
                    {
                        rtn=AsciiFlags.Ascii_Equal;
                    }
                    break;
                case '"':
                    if (Brl_Kigou5.Contains(second))
                    {
                        rtn=AsciiFlags.Ascii_Kigou5;
                    }
                    break;
                case ',':
                    // ",0" switches to Japanese only when the text came from Japanese mode;
                    // otherwise ',' must be followed by a letter cell.
                    if (second == '0' && htpr.FromMode == TranslateMode.Japanese)
                    {
                        rtn=AsciiFlags.Ascii_ToJapanese;
                    }
                    else if (BrlAscii_Alphabets.Contains(second))
                    {
                        rtn=AsciiFlags.Ascii_LargeAlphabetsOneSkip;
                    }
                    break;
                case ';':
                    if (BrlAscii_Alphabets.Contains(second))
                    {
                        rtn=AsciiFlags.Ascii_SmallAlphabetsOneSkip;
                    }
                    break;
                case '_':
                    // "_8" hands the rest over to Japanese and is checked before any blank test.
                    if (second == '8')
                    {
                        rtn=AsciiFlags.Ascii_HasJapanese;
                        break;
                    }
                    // A blank field needs at least two 'X' cells after '_'. If the first non-'X'
                    // cell is 'L', the field is empty, as in "_XXXL"; otherwise the regex is tried
                    // on the text from n to find a field with text inside.
                    if (s.Skip(n + 1).TakeWhile((d) =>
                    {
                        return d == 'X';
                    }).Count() >= 2)
                    {
                        if (s.Skip(n + 1).FirstOrDefault((d) =>
                        {
                            return d != 'X';
                        }) == 'L')
                        {
                            rtn=AsciiFlags.Ascii_Blank;
                        }
                        else if ((MchAsc = RgxAsciiBlank.Match(new string(s.Skip(n).ToArray()))).Success)
                        {
                            rtn=AsciiFlags.Ascii_BlankTop;
                        }
                    }
                    break;
                default:
                    // Letter cells are tested before symbol cells, and their case comes from
                    // basemode.
                    if (BrlAscii_Alphabets.Contains(first))
                    {
                        rtn = (basemode == AsciiMode.Upper) ? AsciiFlags.Ascii_LargeAlphabets : AsciiFlags.Ascii_SmallAlphabets;
                        break;
                    }
                    if (Brl_Kigou.Contains(first))
                    {
                        rtn=AsciiFlags.Ascii_Kigou;
                    }
                    break;
            }
            return rtn;
        }

        /// <summary>
        /// Converts tupl.Item1 into characters appended to tupl.Item2. It returns the unconverted
        /// remainder (empty unless a Japanese marker was met), the same list, and a clone of the
        /// parameters with CurrentMode set to this instance's mode.
        /// </summary>
        internal override Tuple<string, List<char>, CTranslateToKanaParameters> TranslateToKana(Tuple<string, List<char>, CTranslateToKanaParameters> tupl)
        {
            var brlcode = tupl.Item1;
            var afterJapanese = string.Empty;
            htpr = tupl.Item3.Clone();
            List<char> kana = new List<char>();

            // Null or empty input returns the given tuple itself, with nothing appended and no
            // mode changed.
            if (string.IsNullOrEmpty(brlcode)) return tupl;
            // Starts at -1 because the loop pre-increments before each classification; every case
            // leaves counter on the last cell it consumed.
            var counter = -1;
            char tmp;
            AsciiFlags f = AsciiFlags.AsciiFlag_None;
            while ((f = CheckingBrlCodeForAscii(brlcode, ++counter)) != AsciiFlags.AsciiFlag_None)
            {
                switch (f)
                {
                    case AsciiFlags.Ascii_Space:
                        kana.AddRange(Space);
                        break;
                    case AsciiFlags.Ascii_ContinuedSign:
                        kana.AddRange(Ascii_ContinuedSign);
                        break;
                    case AsciiFlags.Ascii_SpaceSign:
                        kana.AddRange(Ascii_SpaceSign);
                        break;
                    case AsciiFlags.AsciiFlag_Number:
                        // counter sits on '#'. Each following number cell maps by position ('A' to
                        // '1', 'J' to '0', '4' to '.'), so "#AJ" gives "10", and counter stops on
                        // the last digit cell.
                        while (BrlAscii_Number.Contains(tmp = brlcode.Skip(counter + 1).FirstOrDefault()))
                        {
                            kana.Add(CAscii_Number.Skip(BrlAscii_Number.IndexOf(tmp)).FirstOrDefault());
                            counter++;
                        }
                        break;
                    case AsciiFlags.Ascii_Equal:
                        // Steps onto the second cell of the pair and looks it up, so both cells
                        // are consumed.
                        tmp = brlcode.Skip(++counter).FirstOrDefault();
                        kana.AddRange(CAscii_Equal[tmp]);
                        break;
                    case AsciiFlags.Ascii_Kigou5:
                        // Consumes the '"' and the cell after it, mapping '1', '8', 'C', '-' to
                        // ':', '?', '~', '_'.
                        kana.Add(CAscii_kigou5.Skip(Brl_Kigou5.IndexOf(brlcode.Skip(++counter).FirstOrDefault())).FirstOrDefault());
                        break;
                    case AsciiFlags.Ascii_LargeAlphabetsOneSkip:

                        // counter sits on the ',' prefix; every letter cell after it prints as a
                        // capital, so ",AB" gives "AB" in either case mode.
                        while (BrlAscii_Alphabets.Contains(tmp = brlcode.Skip(counter + 1).FirstOrDefault()))
                        {
                            kana.Add(CAscii_LargeAlphabets.Skip(BrlAscii_Alphabets.IndexOf(tmp)).FirstOrDefault());
                            counter++;
                        }
                        break;

                    case AsciiFlags.Ascii_SmallAlphabetsOneSkip:

                        // Same as the ',' prefix but with small letters: ";AB" gives "ab".
                        while (BrlAscii_Alphabets.Contains(tmp = brlcode.Skip(counter + 1).FirstOrDefault()))
                        {
                            kana.Add(CAscii_SmallAlphabets.Skip(BrlAscii_Alphabets.IndexOf(tmp)).FirstOrDefault());
                            counter++;
                        }
                        break;

                    case AsciiFlags.Ascii_LargeAlphabets:

                        // counter sits on the first letter itself and advances only while the next
                        // cell is also a letter, so it ends on the last letter of the run.
                        while (BrlAscii_Alphabets.Contains(tmp = brlcode.Skip(counter).FirstOrDefault()))
                        {
                            kana.Add(CAscii_LargeAlphabets.Skip(BrlAscii_Alphabets.IndexOf(tmp)).FirstOrDefault());
                            if (BrlAscii_Alphabets.Contains(brlcode.Skip(counter + 1).FirstOrDefault()))
                            {
                                counter++;
                            }
                            else
                            {
                                break;
                            }
                        }
                        break;


                    case AsciiFlags.Ascii_SmallAlphabets:
                        while (BrlAscii_Alphabets.Contains(tmp = brlcode.Skip(counter).FirstOrDefault()))
                        {
                            kana.Add(CAscii_SmallAlphabets.Skip(BrlAscii_Alphabets.IndexOf(tmp)).FirstOrDefault());
                            if (BrlAscii_Alphabets.Contains(brlcode.Skip(counter + 1).FirstOrDefault()))
                            {
                                counter++;
                            }
                            else
                            {
                                break;
                            }
                        }
                        break;
                    case AsciiFlags.Ascii_Kigou:
                        // Works like the letter runs but through the symbol table, e.g. '6' to '!'
                        // and '8' to '('; a space inside the run is also mapped through the table.
                        while (Brl_Kigou.Contains(tmp = brlcode.Skip(counter).FirstOrDefault()))
                        {
                            kana.Add(CAscii_Kigou.Skip(Brl_Kigou.IndexOf(tmp)).FirstOrDefault());
                            if (Brl_Kigou.Contains(brlcode.Skip(counter + 1).FirstOrDefault()))
                            {
                                counter++;
                            }
                            else
                            {
                                break;
                            }
                        }
                        break;
                    case AsciiFlags.Ascii_Blank:
                        // Adds one blank box per 'X' and leaves counter on the closing 'L', which
                        // the next pre-increment skips; "_XXXL" gives three boxes.
                        while (brlcode.Skip(++counter).FirstOrDefault() == 'X')
                        {
                            kana.AddRange(Ascii_Blank);
                        }
                        break;
                    case AsciiFlags.Ascii_BlankTop:
                        // For "_XXabcXXL" this loop adds two boxes and ends with searchpos = 4,
                        // one past the index of the first text cell.
                        var searchpos = 1;
                        //Xの数だけ
                        while (MchAsc.Value.Skip(searchpos++).FirstOrDefault() == 'X')
                        {
                            kana.AddRange(Ascii_Blank);
                        }
                        //Xの後ろの数を数える
                        var kai = 1;
                        while (MchAsc.Value.Skip(MchAsc.Value.Length - (++kai)).FirstOrDefault() == 'X') ;
                        // Takes Length - searchpos - kai + 2 = 3 cells from index 3, giving "abc".
                        // It passes them with kana as the output list and "JapaneseUEB"
                        // parameters; the returned tuple is not used.
                        Jpn.TranslateToKana
                        (
                            Tuple.Create<string, List<char>, CTranslateToKanaParameters>
                            (
                                new string(MchAsc.Value.Skip(searchpos - 1).Take(MchAsc.Value.Length - searchpos - kai + 2).ToArray()),
                                kana, new CTranslateToKanaParameters("JapaneseUEB"))
                            );
                        // Adds kai - 2 boxes for the trailing 'X' cells, two in the example.
                        while ((--kai) > 1)
                        {
                            kana.AddRange(Ascii_Blank);
                        }
                        // Moves counter onto the 'L' at the end of the match, so the whole field
                        // is consumed.
                        counter += (MchAsc.Value.Length - 1);
                        break;
                    case AsciiFlags.Ascii_BlankLast:
                        while (brlcode.Skip(++counter).FirstOrDefault() == 'X')
                        {
                            kana.AddRange(Ascii_Blank);
                        }
                        break;

                    case AsciiFlags.Ascii_HasJapanese:
                    case AsciiFlags.Ascii_ToJapanese:
                        // The marker is two cells long, so the remainder starts at counter + 2;
                        // setting counter to the length makes the next classification return
                        // AsciiFlag_None and ends the loop.
                        htpr.ToMode = TranslateMode.Japanese;
                        afterJapanese = new string(brlcode.Skip(counter + 2).ToArray());
                        counter = brlcode.Length;
                        break;
                    case AsciiFlags.Ascii_Error:
                        kana.AddRange(Ascii_Error);
                        break;

                }
            }
            // kana is added to the caller's list only here, after the loop, and that same list
            // goes back in the result.
            htpr.CurrentMode = Myname();
            tupl.Item2.AddRange(kana);
            return Tuple.Create<string, List<char>, CTranslateToKanaParameters>(afterJapanese, tupl.Item2, htpr);
        }

    }
}
