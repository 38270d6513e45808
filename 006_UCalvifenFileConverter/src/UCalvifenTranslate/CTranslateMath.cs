/*
 * Translates a braille-ASCII math string into math characters and appends them to a shared output
 * list. TranslateToKana walks the input one position at a time: CheckingChars classifies the
 * position as a MathFlags value, then a switch emits the mapped text and moves the index past any
 * extra cells the pattern used. Most lookups use parallel tables, where a character's index in a
 * BrlChar_* string selects the entry at the same index in its MthChar_* table. Classification
 * leaves state in instance fields (the space-allowance counters and the last regex match) that the
 * emit step and later positions read, so each position must be classified just before it is
 * emitted. Some patterns stop the walk and return the unread rest of the string, with a target
 * mode, for another translator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
    /// <summary>
    /// SpcCount and CurScpCnt are not reset when TranslateToKana starts, so values left by one call
    /// on an instance carry into the next call.
    /// </summary>
    class CTranslateMath : CTranslateToKana_Base
    {
        /// <summary>
        /// Digit cells read after '#'. Index 0 ('1') is the decimal mark and maps to '.', and 'J',
        /// 'A'..'I' map to '０'..'９' in MthChar_Numbers. IndexOf returns the first hit, so 'J'
        /// always yields index 1, which is '０'.
        /// </summary>
        private string BrlChar_Numbers              = "1JABCDEFGHIJ";
        private string MthChar_Numbers              = ".０１２３４５６７８９";
        /// <summary>
        /// Cells that can follow ',' to form a subscript; a cell's index is its digit, used with
        /// MthChar_SubscriptCont. CheckingCapitalChar also treats comma-plus-digit just before a
        /// letter as a capital cue.
        /// </summary>
        private string BrlChar_UnderNumbers         = "0123456789";


        /// <summary>
        /// OneChar letters are passed to CheckingCapitalChar, and its result picks the same index
        /// in MthChar_LargeAlphabets or MthChar_SmallAlphabets. Take(10) of this string (A to J) is
        /// the digit-letter set used by Checking56ForTerminateNumber.
        /// </summary>
        private string BrlChar_OnlyAlphabets        = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        /// <summary>
        /// Matched index by index with MthChar_SmallAlphabets, so both must keep the same length
        /// and order. For example '=' gives '∞', '(' gives '「', '!' gives '∫' and ';' gives '_'. A
        /// character found in neither alphabet string becomes ErrorSign.
        /// </summary>
        private string BrlChar_SmallAlphabets       = "ABCDEFGHIJKLMNOPQRSTUVWXYZ=80\\()59*/!;^<%:>]-'+641$?[.";

        /// <summary>
        /// Some entries have several characters (for example "^2"), which is why every emit adds
        /// the chosen string with AddRange.
        /// </summary>
        private string[] MthChar_SmallAlphabets = { "ａ", "ｂ", "ｃ", "ｄ", "ｅ", "ｆ", "ｇ", "ｈ", "ｉ", "ｊ", "ｋ", "ｌ", "ｍ", "ｎ", "ｏ", "ｐ", "ｑ", "ｒ", "ｓ", "ｔ", "ｕ", "ｖ",
                                                    "ｗ", "ｘ", "ｙ", "ｚ", "∞", "（","）", "｜", "「", "」","＋", "-", "×", "／", "∫", "_", "^", "^2", "^3", "^(-1)", "√", "<√>", "-",
                                                    "●", "▲", "∈", "∋", "，", "ラウンド", "∠", "⌒", "＼"
                                                  };
        private string FractionOpen                 = "「";
        private string FractionClose                = "」";

        /// <summary>
        /// The cell after a ',' capital cue. The letters plus '&lt;', '(' and '\'' map by index
        /// into MthChar_LargeAlphabets, so ",&lt;" gives '{'.
        /// </summary>
        private string BrlChar_LargeAlphabets       = "ABCDEFGHIJKLMNOPQRSTUVWXYZ<('";

        private string[] MthChar_LargeAlphabets     = { "Ａ", "Ｂ", "Ｃ", "Ｄ", "Ｅ", "Ｆ", "Ｇ", "Ｈ", "Ｉ", "Ｊ", "Ｋ", "Ｌ", "Ｍ", "Ｎ", "Ｏ", "Ｐ",
                                                        "Ｑ", "Ｒ", "Ｓ", "Ｔ", "Ｕ", "Ｖ", "Ｗ", "Ｘ", "Ｙ", "Ｚ", "{", "[", "∽"
                                                      };

        /// <summary>
        /// CheckingChars accepts these only before ';', or before a space when they start the
        /// string or follow a space.
        /// </summary>
        private string BrlChar_CupCap               = "+%";
        private string[] MthChar_CupCap             = { "∪", "∩" };

        /// <summary>
        /// Each BrlChar_*_TwoCells string lists the allowed second cells and its MthChar array
        /// holds the output at the same index. CheckingChars picks the table from the first cell:
        /// '"' selects 5, '5' selects 26, '9' selects 35, '/' selects 34, '3' selects 25, ';'
        /// selects 56, '6' selects 235, '4' selects 256, ')' selects 23456, '7' selects 2356,
        /// '&gt;' selects 345, '@' selects 4, '0' selects 356 and '_' selects 456.
        /// </summary>
        private string BrlChar_26_TwoCells          = "5";
        private string[] MthChar_26_TwoCells        = { "＞" };
        private string BrlChar_35_TwoCells          = "9";
        private string[] MthChar_35_TwoCells        = { "＜" };
        private string BrlChar_34_TwoCells          = "/'";
        private string[] MthChar_34_TwoCells        = { "÷", "∴" };
        private string BrlChar_25_TwoCells          = "34";
        private string[] MthChar_25_TwoCells        = { "＝", "⊇＝" };
        /// <summary>
        /// Includes a space, so "; " maps to '，' through TwoChar56 and the space is consumed
        /// together with the ';'.
        /// </summary>
        private string BrlChar_56_TwoCells          = "26 ";
        private string[] MthChar_56_TwoCells        = { "平行", "！", "，" };
        private string BrlChar_235_TwoCells         = "613";
        private string[] MthChar_235_TwoCells       = { "≦", "⊂", "⊂=" };
        private string BrlChar_256_TwoCells         = "4";
        private string[] MthChar_256_TwoCells       = { "≧" };
        private string BrlChar_23456_TwoCells       = "'";
        private string[] MthChar_23456_TwoCells     = { "]" };
        private string BrlChar_2356_TwoCells        = "7";
        private string[] MthChar_2356_TwoCells      = { "≡" };
        private string BrlChar_345_TwoCells         = "'";
        private string[] MthChar_345_TwoCells       = { "}" };
        private string BrlChar_4_TwoCells           = "'HJC";
        private string[] MthChar_4_TwoCells         = { "。", "h", "j", "￣" };
        private string BrlChar_5_TwoCells           = "143";
        private string[] MthChar_5_TwoCells         = { "：", "⊇", "≒" };
        private string BrlChar_356_TwoCells         = "'";
        private string[] MthChar_356_TwoCells       = { "⊥" };
        private string BrlChar_456_TwoCells         = "/ ";
        private string[] MthChar_456_TwoCells       = { "／", "| " };

        /// <summary>
        /// Greek letter cells, read after '@' for small letters or after '.' for capitals. The same
        /// index is used for both Greek arrays.
        /// </summary>
        private string BrlChar_Greek                = "ABGDEZ:?IKLMNXOPRSTUF&YW3";
        private string[] MthChar_SmallGreek         = { "α", "β", "γ", "δ", "ε", "ζ", "η", "θ", "ι", "κ", "λ", "µ", "ν", "ξ", "ο", "π", "ρ", "σ",
                                                        "τ", "υ", "φ", "χ", "ψ", "ω", "￣"
                                                      };
        private string[] MthChar_LargeGreek         = { "Α", "Β", "Γ", "Δ", "Ε", "Ζ", "Η", "Θ", "Ι", "Κ", "Λ", "Μ", "Ν", "Ξ", "Ο", "Π", "Ρ", "Σ",
                                                        "Τ", "Υ", "Φ", "Χ", "Ψ", "Ω", "≠"
                                                      };

        /// <summary>
        /// Indexed by the digit after ','. The last entry, "_10", is used only for the LOG,10
        /// exception.
        /// </summary>
        private string[] MthChar_SubscriptCont      = { "_0", "_1", "_2", "_3", "_4", "_5", "_6", "_7", "_8", "_9", "_10"};

        private string RightArrow                   = "→";
        private string LeftArrow                    = "←";
        private string SmallEqual                   = "=";
        /// <summary>
        /// Emitted once for each 'X' in a "_XX…L" run of two or more X cells; "_XL" gives BlankOne
        /// instead.
        /// </summary>
        private string Blank                        = "□";
        private string BlankOne                     = "■";

        /// <summary>
        /// Emitted when ',' ends the string or is followed only by spaces.
        /// </summary>
        private string ContinueSign                 = "↓";
        private string EmptySet                     = "φ";
        private string Period                       = "。";
        private string MathHence                    = "∴";
        private string MathBecause                  = "∵";
        private string JpnComma                     = "，";

        /// <summary>
        /// Emitted by OneChar for a cell found in no table; it adds two characters.
        /// </summary>
        private string ErrorSign                    = "M.";

        /// <summary>
        /// Cell that must come before ';', a letter and '3' for a sigma subscript. Index 0 or 1
        /// ('+', '%') is accepted directly; 'S' and 'P' count only when a '.' comes right before
        /// them.
        /// </summary>
        private string SigmaSubCont                 = "+%SP";


        /// <summary>
        /// Anchored at ';', then a non-space run, a space, another run, a space and one non-space,
        /// meaning two space-separated parts follow the sign. The limit, integral and bracket-close
        /// checks use it to allow those two spaces.
        /// </summary>
        System.Text.RegularExpressions.Regex        RgxIntegralLimit    = new System.Text.RegularExpressions.Regex(@"^;\S+\s\S+\s\S");
        /// <summary>
        /// '"7', then the shortest non-space run up to '71'. The whole match, delimiters included,
        /// goes to CTranslateChemistry.
        /// </summary>
        System.Text.RegularExpressions.Regex        RgxChemicalUnit     = new System.Text.RegularExpressions.Regex(@"""7\S+?71");
        /// <summary>
        /// ",8 … ,0". Only the text between the two-cell delimiters goes to CTranslateAscii.
        /// </summary>
        System.Text.RegularExpressions.Regex        RgxProgPrm          = new System.Text.RegularExpressions.Regex(@",8\S*?,0");
        /// <summary>
        /// Set by CheckingChars and read by TranslateToKana in the same loop turn, for both
        /// ChemicalUnit and ProgParam.
        /// </summary>
        System.Text.RegularExpressions.Match        MchChemicalUnit     = null;

        /// <summary>
        /// Number of coming spaces that stay plain spaces before the space case checks for a
        /// hand-off. It is set to 2 by the sigma, limit, integral and bracket-close checks and to 1
        /// by a standalone cup/cap.
        /// </summary>
        private int SpcCount                        = 0;
        /// <summary>
        /// Spaces counted against SpcCount. Both are set to 0 once the count exceeds the allowance,
        /// and on every call to the sigma, limit, integral and bracket-close checks, whatever they
        /// return.
        /// </summary>
        private int CurScpCnt                       = 0;

        /// <summary>
        /// Clone of the caller's parameters. CheckingChars reads CurrentMode and BaseMode from it,
        /// and TranslateToKana changes its modes and returns it.
        /// </summary>
        CTranslateToKanaParameters                  htpr = null;
        internal override bool IsMyName(TranslateMode tm)
        {
            if (tm != TranslateMode.Mathematics) return false;
            return true;
        }

        internal override TranslateMode Myname()
        {
            return TranslateMode.Mathematics;
        }

        /// <summary>
        /// Decides the case of the letter at n from the cells before it. A ',' just before gives
        /// Capital and a ';' just before gives Small. Otherwise a ",," run earlier in the same word
        /// makes the letter capital, unless a ";8" opened after the run has not yet been closed by
        /// '0'. It returns None when the cell is not a letter.
        /// </summary>
        private MathFlags CheckingCapitalChar(string ms, int n)
        {
            if (string.IsNullOrWhiteSpace(ms)) return MathFlags.None;
            var ctr = ms.Skip(n).FirstOrDefault();
            if (!BrlChar_OnlyAlphabets.Contains(ctr)) return MathFlags.None;
            if (n == 0) return MathFlags.Small;
            ctr = ms.Skip(n - 1).FirstOrDefault();
            if (ctr == ',') return MathFlags.Capital;               //1個前の文字確認
            if (ctr == ';') return MathFlags.Small;
            // The search runs backward from n-1, so k is the last ",," that fits entirely before
            // the letter.
            var k = ms.LastIndexOf(",,", n - 1);                    //2個前の文字確認
            if (k < 0) return MathFlags.Small;                      //2個前の文字が無い
            if (k == (n - 2)) return MathFlags.Capital;             //2個前までに文字が2個並んでいる
            if (ms.LastIndexOf(' ', n) > k) return MathFlags.Small; //2個前の文字との間にスペースあり
            if (!BrlChar_OnlyAlphabets.Contains(ms.Skip(k + 2).FirstOrDefault())) return MathFlags.Small;
            int n56;
            // n56 is the last ";8" anywhere in the string. Between it and n, each '8' counts +1
            // and each '0' counts −1. For ",,AB;8X0Y", 'X' at 6 sums 1 (odd, Small) and 'Y' at 8
            // sums 0 (even, Capital).
            if ((n56 = ms.LastIndexOf(";8")) >= k) {
                var ns = ms.Skip(n56).Take(n - n56).Select(c => { return c == '8' ? 1 : c == '0' ? -1 : 0; }).Sum();
                 return ns % 2 == 0 ? MathFlags.Capital : MathFlags.Small;
            }
            // Two cells back: ';' gives Capital, and ',' followed by a digit cell gives Capital.
            ctr = ms.Skip(n - 2).FirstOrDefault();                  //3個前の文字確認
            if (ctr == ';') return MathFlags.Capital;
            if (ctr == ',') { 
                if(BrlChar_UnderNumbers.Contains(ms.Skip(n - 1).FirstOrDefault())) return MathFlags.Capital;
            }
            return MathFlags.Small;

        }
        /// <summary>
        /// Recognises '3' as the equals sign of a sigma subscript by walking back through a letter,
        /// an optional ',', a ';' and a SigmaSubCont sign. For "+;I3" at n=3: 'I' is a letter, ';'
        /// is found, '+' has index 0, so the method returns true and allows two spaces.
        /// </summary>
        private bool CheckingSigmaSubScript(string ms, int n)
        {
            CurScpCnt = SpcCount = 0;
            if (string.IsNullOrWhiteSpace(ms)) return false ;
            if (ms.Skip(n).FirstOrDefault() != '3') return false;
            // Input "33" is left to the TwoChar25 table.
            if (ms.Skip(n + 1).FirstOrDefault() == '3') return false; //3が2つ続くのは苦手
            if (n < 3) return false;
            int c = n - 1;  //まず　”;3”
            if (!BrlChar_OnlyAlphabets.Contains(ms.Skip(c--).FirstOrDefault())) return false;   //文字
            if (ms.Skip(c).FirstOrDefault() == ',') c--;                                        //カンマ付き
            if (ms.Skip(c--).FirstOrDefault() != ';') return false;                             //セミコロン
            // Stops before reading the sign when ';' is the first cell.
            if (c < 0) return false;
            var ctr = ms.Skip(c--).FirstOrDefault();     //シグマサブ記号
            if (!SigmaSubCont.Contains(ctr)) return false;
            if (SigmaSubCont.IndexOf(ctr) < 2) {
                SpcCount = 2;
                return true;
            }
            else if (c >= 0 && ms.Skip(c).FirstOrDefault() == '.') {           //小数点
                SpcCount = 2;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Called at 'M'. The two cells before must be "LI" and the cell after must be ';',
        /// followed by two space-separated limit parts. On a match it allows the next two spaces to
        /// stay spaces.
        /// </summary>
        bool CheckingLimitSign(string ms, int n)
        {
            CurScpCnt = SpcCount = 0;
            if (string.IsNullOrWhiteSpace(ms)) return false;
            if (n < 2) return false;
            if (ms.Skip(n - 2).Take(4).SequenceEqual("LIM;") && (RgxIntegralLimit.Match(new string(ms.Skip(n + 1).ToArray())).Success)){
                    SpcCount = 2;
                    return true;
            }
            return false;
        }
        /// <summary>
        /// An integral sign is '!' followed by ';' and two space-separated parts. For "!;A B C"
        /// SpcCount becomes 2, so the spaces after A and B count 1 and 2, neither exceeds 2, and
        /// both stay spaces.
        /// </summary>
        bool CheckingIntegralSign(string ms, int n)
        {
            CurScpCnt = SpcCount = 0;
            if (string.IsNullOrWhiteSpace(ms)) return false;
            var ctr = ms.Skip(n).FirstOrDefault();
            if (ctr != '!') return false;
            ctr = ms.Skip(n + 1).FirstOrDefault();
            if (ctr != ';') return false;
            if (RgxIntegralLimit.Match(new string(ms.Skip(n + 1).ToArray())).Success) {
                SpcCount = 2;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same test as the integral check, applied to '\'' followed by ';'; it runs only for its
        /// effect on the space counters.
        /// </summary>
        private bool CheckingBracketCloseSign(string ms, int n)
        {
            CurScpCnt = SpcCount = 0;
            if (string.IsNullOrWhiteSpace(ms)) return false;
            if (ms.Skip(n).FirstOrDefault() != '\'') return false;
            if (ms.Skip(n + 1).FirstOrDefault() != ';') return false;
            if (RgxIntegralLimit.Match(new string(ms.Skip(n + 1).ToArray())).Success) {
                SpcCount = 2;
                return true;
            }
            return false;
        }
        /// <summary>
        /// A ';' is a number terminator when every cell from the last '#' up to it, and the cell
        /// after it, is a digit letter A–J. For "#AB;C" at n=3: 'C' and 'B' pass, and the loop
        /// checks 'A' and 'B'. The method returns true, so CheckingChars skips the ';'.
        /// </summary>
        private bool Checking56ForTerminateNumber(string ms, int n)
        {
            if (string.IsNullOrWhiteSpace(ms)) return false;
            if (n < 2) return false;
            if (ms.Skip(n).FirstOrDefault() != ';') return false;
            var c = ms.LastIndexOf('#', n);
            if (c < 0) return false;
            if (!BrlChar_OnlyAlphabets.Take(10).Contains(ms.Skip(n + 1).FirstOrDefault())) return false;
            if (!BrlChar_OnlyAlphabets.Take(10).Contains(ms.Skip(n - 1).FirstOrDefault())) return false;
            var ret = true;
            while (c < n - 1) {
                if(!(ret = BrlChar_OnlyAlphabets.Take(10).Contains(ms.Skip(c = c + 1).FirstOrDefault()))) break;
            }
            return ret;

        }
        /// <summary>
        /// Classifies the cell at mn without moving mn. TranslateToKana then consumes any extra
        /// cells for the returned flag. Some branches update SpcCount, CurScpCnt or
        /// MchChemicalUnit.
        /// </summary>
        private MathFlags CheckingChars(string ms, int mn)
        {
            if (string.IsNullOrEmpty(ms)) return MathFlags.None;
            // A cell that no case below claims keeps this value, so it is handled by the OneChar
            // table lookup.
            MathFlags m = MathFlags.OneChar;
            var ctr = ms.Skip(mn).FirstOrDefault();
            if (CheckWithExtendedDots(ctr)) return MathFlags.ExtendedDots;
            // Past the end, FirstOrDefault gives '\0', which the comparisons with 0 below detect.
            var ctrNext = ms.Skip(mn + 1).FirstOrDefault();
            switch (ctr)
            {
                // Reading past the end also yields '\0', so TranslateToKana's loop stops here.
                case '\0':                                          //終了マーク
                    m = MathFlags.None;
                    break;
                // A ';' at the start or after a space is skipped. Skip has no case in
                // TranslateToKana, so it emits nothing.
                case ';':
                    if (mn == 0) m = MathFlags.Skip;
                    else if (ms.Skip(mn - 1).FirstOrDefault() == ' ') m = MathFlags.Skip;
                    else if (BrlChar_56_TwoCells.Contains(ctrNext)) m = MathFlags.TwoChar56;
                    else if (Checking56ForTerminateNumber(ms, mn)) m = MathFlags.Skip;
                    else if (ctrNext == 0 || ctrNext == ' ') m = MathFlags.JpnComma;
                    break;
                case ' ':                                           //スペース
                    m = MathFlags.Space;
                    // The counter is compared only after a space. With the default SpcCount of 0,
                    // the first space already goes into the hand-off check.
                    if (++CurScpCnt > SpcCount)
                    {
                        SpcCount = CurScpCnt = 0;
                        // CurrentMode is set to Mathematics only after the loop, so a hand-off can
                        // happen only when the incoming parameters carried another mode.
                        if (htpr.CurrentMode != this.Myname()) {
                            if (mn > 1) {
                                // "\"1 " and "71 " always hand the rest over, starting at this
                                // space.
                                if (ms.Skip(mn - 2).Take(3).SequenceEqual("\"1 ") || ms.Skip(mn - 2).Take(3).SequenceEqual("71 ")) { m = MathFlags.ToFrom; break; }
                            }
                            // A space right after the decimal-mark cell '1' stays a space.
                            if(mn > 0) { if (ms.Skip(mn - 1).FirstOrDefault() == '1') break; } //小数点の0.1のスペースはスルー
                            var ctra = ms.Skip(mn + 2).FirstOrDefault();
                            // For " + " or " % " the space stays, and the sign becomes a
                            // standalone CupCap at the next position.
                            if (ctrNext == '+' || ctrNext == '%') {
                                if (ctra == ' ') break;                //記号消し記号。下で処理する
                            }
                            else if (ctrNext == ',') {
                                // A space followed by a final ',' stays; the ',' then gives
                                // ContinuingSign.
                                if (ctra == 0) break;                   //スペース→カンマ→記号…は→単体, ;5の最後だけ
                            }
                            // The rest of the string, from this space on, is returned for the
                            // caller to translate in ToMode.
                            m = MathFlags.ToFrom;
                        }
                    }
                    break;
                case '#':                                           //数字   
                    // '#' without a digit cell after it falls to OneChar, and since '#' is in no
                    // table it yields ErrorSign.
                    if (BrlChar_Numbers.Contains(ctrNext))
                        m = MathFlags.NumberChar;
                    break;
                case '_':
                    // "_XL" is tested before the longer form, so one X gives '■' and two or more
                    // give one '□' per X.
                    if (BrlChar_456_TwoCells.Contains(ctrNext)) { m = MathFlags.TwoChar456; }
                    else if (ms.Skip(mn).Take(3).SequenceEqual("_XL")) m = MathFlags.BlankOne;
                    else if (ctrNext == 'X') if (ms.Skip(mn + 1).SkipWhile(c => c == 'X').FirstOrDefault() == 'L') m = MathFlags.Blank;

                    break;
                case ',':                                           //カンマ
                    // A trailing ',' marks a continued line and also sends the caller back to the
                    // incoming mode.
                    if (ctrNext == 0) m = MathFlags.ContinuingSign ;
                    else if (ms.Skip(mn + 1).All(c => c == ' ')) m = MathFlags.ContinuingSign;
                    else
                    {
                        // Only in JapaneseComputer base mode does ',8' open a program parameter.
                        // The regex is matched on the text from this comma onward.
                        if (ctrNext == '8' && htpr.BaseMode == TranslateMode.JapaneseComputer)     //BrlChar_8はカシオBR-150の配列
                        {
                            if ((MchChemicalUnit = RgxProgPrm.Match(new string(ms.Skip(mn).ToArray()))).Success) { m = MathFlags.ProgParam; break; }
                        }
                        if (ctrNext == ',')
                        {
                            // ",," counts as a capital run only when a letter follows; otherwise
                            // the ',' gives ErrorSign.
                            if (BrlChar_OnlyAlphabets.Contains(ms.Skip(mn + 2).FirstOrDefault())) m = MathFlags.DoubleCapital;
                        }
                        else if ( BrlChar_UnderNumbers.Contains(ctrNext) && mn > 0)
                        {
                            var ctrBack = ms.Skip(mn - 1).FirstOrDefault();
                            if (BrlChar_OnlyAlphabets.Contains(ctrBack)) {
                                // "LOG,10" is read as a base-10 subscript instead of the subscript
                                // digit 1 followed by 0.
                                if (mn > 2 && ms.Skip(mn - 3).Take(6).SequenceEqual("LOG,10")) { m = MathFlags.ExceptionLog; break;}
                                m = MathFlags.SubscriptCont;
                                break;
                            }
                        }
                        else if (BrlChar_LargeAlphabets.Contains(ctrNext)) m = MathFlags.Capital ;
                    }
                    break;
                case '3':
                    // "33O " or "3O " at the start or after a space is a right arrow.
                    if (ms.Skip(mn).Take(4).SequenceEqual("33O ")) {
                        if (mn == 0) { m = MathFlags.RightArrow; break; }
                        else if (ms.Skip(mn - 1).FirstOrDefault() == ' ') { m = MathFlags.RightArrow; break; }
                    }
                    if (BrlChar_25_TwoCells.Contains(ctrNext)) m = MathFlags.TwoChar25;
                    else
                    {
                        if (ctrNext == 'O' && ms.Skip(mn + 2).FirstOrDefault() == ' ') {
                            if (mn == 0) { m = MathFlags.RightArrow; break; }
                            else if (ms.Skip(mn - 1).FirstOrDefault() == ' ') { m = MathFlags.RightArrow; break; }
                        }
                        // When this returns true it has also set SpcCount to 2.
                        if (CheckingSigmaSubScript(ms, mn))
                            m = MathFlags.SigmaSubCont;
                        else
                            m = MathFlags.OneChar;
                    }
                    break;
                case '[':
                    // "[3 " or "[33 " at the start or after a space is a left arrow.
                    if (ms.Skip(mn).Take(4).SequenceEqual("[33 ") || ms.Skip(mn).Take(3).SequenceEqual("[3 ")){
                        if (mn == 0) m = MathFlags.LeftArrow;
                        else if (ms.Skip(mn - 1).FirstOrDefault() == ' ') m = MathFlags.LeftArrow;
                    }
                    break;
                case '9':
                    if (BrlChar_35_TwoCells.Contains(ctrNext)) m = MathFlags.TwoChar35;
                    break;
                case '5':
                    if (BrlChar_26_TwoCells.Contains(ctrNext)) m = MathFlags.TwoChar26;
                    break;
                case '0':
                    if (BrlChar_356_TwoCells.Contains(ctrNext)) m = MathFlags.TwoChar356;
                    break;
                case '6':
                    if (BrlChar_235_TwoCells.Contains(ctrNext)) m = MathFlags.TwoChar235;
                    break;
                case '4':
                    if (BrlChar_256_TwoCells.Contains(ctrNext)) m = MathFlags.TwoChar256;
                    else if (ctrNext == ' ' || ctrNext == 0) m = MathFlags.Period;
                    break;
                case '"':
                    if (BrlChar_5_TwoCells.Contains(ctrNext)) m = MathFlags.TwoChar5;
                    else if (ctrNext == '7') {
                        // The chemical unit is recognised only when the regex finds a match; the
                        // match is kept for the emit step.
                        if ((MchChemicalUnit = RgxChemicalUnit.Match(new string(ms.Skip(mn).ToArray()))).Success) { m = MathFlags.ChemicalUnit; }
                    }
                    break;
                case '/':
                    // "/' " at the start or after a space is "hence"; "//" and "/'" elsewhere go
                    // through TwoChar34.
                    if (ms.Skip(mn).Take(3).SequenceEqual("/' ")) {
                        if (mn == 0) { m = MathFlags.Hence; break; }
                        else if (ms.Skip(mn - 1).FirstOrDefault() == ' ') { m = MathFlags.Hence; break; }
                    }
                    if (BrlChar_34_TwoCells.Contains(ctrNext)) m = MathFlags.TwoChar34;
                    break;
                case '*':
                    if (ms.Skip(mn).Take(3).SequenceEqual("*A ")) {
                        if (mn == 0) m = MathFlags.Because;
                        else if (ms.Skip(mn - 1).FirstOrDefault() == ' ') m = MathFlags.Because;
                    }
                    break;
                case '%':
                case '+':
                    // After ';' the sign is always CupCap. Before a space it also needs a space or
                    // the start before it, and then one following space is allowed.
                    if (ctrNext == ' ' || ctrNext == ';') {
                        if (ctrNext == ';') m = MathFlags.CupCap;
                        else if (mn == 0){ SpcCount = 1; CurScpCnt = 0; m = MathFlags.CupCap; }
                        else if (ms.Skip(mn - 1).FirstOrDefault() == ' ') { SpcCount = 1; CurScpCnt = 0; m = MathFlags.CupCap;}
                    }
                    break;
                case '7':
                    // '7' before a space hands the rest over, including the '7'. Any other
                    // following cell hands over the text after the '7' with OptionMode
                    // Mathematics_ToUnder7.
                    if (BrlChar_2356_TwoCells.Contains(ctrNext)) m = MathFlags.TwoChar2356;
                    else if (ctrNext == ' ') m = MathFlags.ToFrom;
                    else m = MathFlags.OneSkipToFrom;
                    break;
                case ')':
                    // The return value is ignored; the call only sets the space allowance.
                    if (ctrNext ==  '\'') CheckingBracketCloseSign(ms, mn + 1);
                    if (BrlChar_23456_TwoCells.Contains(ctrNext)) m = MathFlags.TwoChar23456;
                    else m = MathFlags.FractionClose;
                    break;
                case '>':
                    if (BrlChar_345_TwoCells.Contains(ctrNext)) m = MathFlags.TwoChar345;
                    break;
                case '@':
                    // "@3O" is also a right arrow; after that check, '@' selects a two-cell sign
                    // or a small Greek letter.
                    if(ctrNext == '3' && ms.Skip(mn + 2).FirstOrDefault() == 'O') m = MathFlags.RightArrow;
                    else if (BrlChar_4_TwoCells.Contains(ctrNext)) m = MathFlags.TwoChar4;
                    else if (BrlChar_Greek.Contains(ctrNext)) m = MathFlags.SmallGreek;
                    break;
                case '.':                                           //小数点
                    // ".#J" is the empty set, and '.' before a Greek cell gives a capital Greek
                    // letter.
                    if (ms.Skip(mn).Take(3).SequenceEqual(".#J")){
                        m = MathFlags.EmptySet;
                    } else if (BrlChar_Greek.Contains(ctrNext)) m = MathFlags.LargeGreek;
                    break;
                case 'M':
                    // m is already OneChar, so only the space allowance set by the check changes
                    // here.
                    if (CheckingLimitSign(ms, mn)) m = MathFlags.OneChar;
                    break;
                case '!':
                    if (CheckingIntegralSign(ms, mn)) m = MathFlags.OneChar;
                    break;
                default:
                    if (BrlChar_SmallAlphabets.Contains(ctr)) m = MathFlags.OneChar;
                    break;
            }
            return m;
        }
        /// <summary>
        /// Takes (input, output list, parameters) and returns (unread rest, the same output list,
        /// updated parameter clone). The rest is empty unless a ToFrom, OneSkipToFrom or
        /// fraction-only close ended the walk early. Output is gathered in braOut and appended to
        /// the caller's list only after the loop.
        /// </summary>
        internal override Tuple<string, List<char>, CTranslateToKanaParameters> TranslateToKana(Tuple<string, List<char>, CTranslateToKanaParameters> tupl)
        {
            var ms      = tupl.Item1;
            var retStr  = String.Empty;
            htpr        = tupl.Item3.Clone();
            var braOut  = new List<char>();
            // On empty input the original tuple is returned unchanged.
            if (String.IsNullOrEmpty(ms)) return tupl;
            MathFlags mf = MathFlags.None;
            // Starts at −1 because the loop condition increments before its first classification.
            var mn = -1;
            // Cases that use extra cells leave mn on the last cell they used. Setting mn to
            // ms.Length forces the next lookup past the end, where '\0' ends the loop.
            while ((mf = CheckingChars(ms, ++mn)) != MathFlags.None) 
            {
                switch (mf)
                {
                    case MathFlags.Space:
                        braOut.AddRange(Space);
                        break;
                    case MathFlags.ExtendedDots:
                        braOut.AddRange(CharWithExtendedDots);
                        break;
                    case MathFlags.NumberChar:
                        // Runs over consecutive digit cells. For "#A1B": 'A' gives '１'; '1' is
                        // followed by the digit 'B', so it gives '.'; 'B' gives '２'. A '1' with no
                        // digit after it gives ',' instead.
                        var ctr  = ms.Skip(mn + 1).FirstOrDefault();
                        var iNo  = BrlChar_Numbers.IndexOf(ctr);
                        while (iNo >= 0)
                        {
                            if (iNo > 0) braOut.Add(MthChar_Numbers.Skip(iNo).FirstOrDefault());
                            else if(BrlChar_Numbers.IndexOf(ctr = ms.Skip(mn + 2).FirstOrDefault()) >= 0) 
                                braOut.Add(MthChar_Numbers.Skip(iNo).FirstOrDefault());
                            else braOut.Add(',');
                            ++mn;
                            iNo = BrlChar_Numbers.IndexOf(ms.Skip(mn + 1).FirstOrDefault());
                        }
                        break;
                    case MathFlags.Capital:
                        // Moves onto the letter after the ',' cue.
                        ctr = ms.Skip(++mn).FirstOrDefault();
                        iNo = BrlChar_LargeAlphabets.IndexOf(ctr);
                        braOut.AddRange(MthChar_LargeAlphabets.Skip(iNo).FirstOrDefault());
                        break;
                    case MathFlags.DoubleCapital:
                        // For ",,AB ": mn moves to the second comma, then 'A' and 'B' give "ＡＢ".
                        // The loop stops at the space with mn on 'B'.
                        ctr = ms.Skip(++mn).Skip(1).FirstOrDefault();
                        iNo = BrlChar_OnlyAlphabets.IndexOf(ctr);
                        while (iNo >= 0)
                        {
                            braOut.AddRange(MthChar_LargeAlphabets.Skip(iNo).FirstOrDefault());
                            ctr = ms.Skip(++mn).Skip(1).FirstOrDefault();
                            iNo = BrlChar_OnlyAlphabets.IndexOf(ctr);
                        }
                        break;
                    case MathFlags.Blank:
                        // The pre-increment steps over '_', emits one '□' per X and leaves mn on
                        // 'L', which the loop then passes.
                        while(ms.Skip(++mn).FirstOrDefault() == 'X')     //最初の_はスキップ
                            braOut.AddRange(Blank);
                        break;
                    case MathFlags.BlankOne:              //_XL
                        // Leaves mn on the 'L' of "_XL".
                        mn += 2;                          //最初の_XLはスキップ
                        braOut.AddRange(BlankOne);
                        break;
                    case MathFlags.RightArrow:
                        // Skips every '3' and stops on the 'O', so the arrow's 'O' is consumed
                        // too.
                        while (ms.Skip(++mn).FirstOrDefault() == '3') { }
                        braOut.AddRange(RightArrow);
                        break;
                    case MathFlags.LeftArrow:
                        while (ms.Skip(mn + 1).FirstOrDefault() == '3') mn++;
                        braOut.AddRange(LeftArrow);
                        break;
                    case MathFlags.SigmaSubCont:
                        // Only the '3' is replaced; the preceding sign and letter were emitted at
                        // their own positions.
                        braOut.AddRange(SmallEqual);
                        break;
                    case MathFlags.TwoChar5:
                        // Each TwoChar case steps mn onto the second cell and looks it up in the
                        // table chosen by the first cell; for example "55" gives '＞'.
                        ctr = ms.Skip(++mn).FirstOrDefault();
                        iNo = BrlChar_5_TwoCells.IndexOf(ctr);
                        braOut.AddRange(MthChar_5_TwoCells.Skip(iNo).FirstOrDefault());
                        break;
                    case MathFlags.TwoChar26:
                        ctr = ms.Skip(++mn).FirstOrDefault();
                        iNo = BrlChar_26_TwoCells.IndexOf(ctr);
                        braOut.AddRange(MthChar_26_TwoCells.Skip(iNo).FirstOrDefault());
                        break;
                    case MathFlags.TwoChar25:
                        ctr = ms.Skip(++mn).FirstOrDefault();
                        iNo = BrlChar_25_TwoCells.IndexOf(ctr);
                        braOut.AddRange(MthChar_25_TwoCells.Skip(iNo).FirstOrDefault());
                        break;
                    case MathFlags.TwoChar256:
                        ctr = ms.Skip(++mn).FirstOrDefault();
                        iNo = BrlChar_256_TwoCells.IndexOf(ctr);
                        braOut.AddRange(MthChar_256_TwoCells.Skip(iNo).FirstOrDefault());
                        break;
                    case MathFlags.TwoChar356:
                        ctr = ms.Skip(++mn).FirstOrDefault();
                        iNo = BrlChar_356_TwoCells.IndexOf(ctr);
                        braOut.AddRange(MthChar_356_TwoCells.Skip(iNo).FirstOrDefault());
                        break;
                    case MathFlags.TwoChar235:
                        ctr = ms.Skip(++mn).FirstOrDefault();
                        iNo = BrlChar_235_TwoCells.IndexOf(ctr);
                        braOut.AddRange(MthChar_235_TwoCells.Skip(iNo).FirstOrDefault());
                        break;
                    case MathFlags.TwoChar2356:
                        ctr = ms.Skip(++mn).FirstOrDefault();
                        iNo = BrlChar_2356_TwoCells.IndexOf(ctr);
                        braOut.AddRange(MthChar_2356_TwoCells.Skip(iNo).FirstOrDefault());
                        break;
                    case MathFlags.TwoChar345:
                        ctr = ms.Skip(++mn).FirstOrDefault();
                        iNo = BrlChar_345_TwoCells.IndexOf(ctr);
                        braOut.AddRange(MthChar_345_TwoCells.Skip(iNo).FirstOrDefault());
                        break;
                    case MathFlags.TwoChar23456:
                        ctr = ms.Skip(++mn).FirstOrDefault();
                        iNo = BrlChar_23456_TwoCells.IndexOf(ctr);
                        braOut.AddRange(MthChar_23456_TwoCells.Skip(iNo).FirstOrDefault());
                        break;
                    case MathFlags.TwoChar35:
                        ctr = ms.Skip(++mn).FirstOrDefault();
                        iNo = BrlChar_35_TwoCells.IndexOf(ctr);
                        braOut.AddRange(MthChar_35_TwoCells.Skip(iNo).FirstOrDefault());
                        break;
                    case MathFlags.TwoChar34:
                        ctr = ms.Skip(++mn).FirstOrDefault();
                        iNo = BrlChar_34_TwoCells.IndexOf(ctr);
                        braOut.AddRange(MthChar_34_TwoCells.Skip(iNo).FirstOrDefault());
                        break;
                    case MathFlags.TwoChar56:
                        ctr = ms.Skip(++mn).FirstOrDefault();
                        iNo = BrlChar_56_TwoCells.IndexOf(ctr);
                        braOut.AddRange(MthChar_56_TwoCells.Skip(iNo).FirstOrDefault());
                        break;
                    case MathFlags.TwoChar456:
                        ctr = ms.Skip(++mn).FirstOrDefault();
                        iNo = BrlChar_456_TwoCells.IndexOf(ctr);
                        braOut.AddRange(MthChar_456_TwoCells.Skip(iNo).FirstOrDefault());
                        break;                        
                    case MathFlags.CupCap:
                        // mn is not advanced, because the following space or ';' is handled at its
                        // own position.
                        ctr = ms.Skip(mn).FirstOrDefault();
                        iNo = BrlChar_CupCap.IndexOf(ctr);
                        braOut.AddRange(MthChar_CupCap.Skip(iNo).FirstOrDefault());
                        break;
                    case MathFlags.SmallGreek:
                        ctr = ms.Skip(++mn).FirstOrDefault();
                        iNo = BrlChar_Greek.IndexOf(ctr);
                        braOut.AddRange(MthChar_SmallGreek.Skip(iNo).FirstOrDefault());
                        break;
                    case MathFlags.LargeGreek:
                        ctr = ms.Skip(++mn).FirstOrDefault();
                        iNo = BrlChar_Greek.IndexOf(ctr);
                        braOut.AddRange(MthChar_LargeGreek.Skip(iNo).FirstOrDefault());
                        break;
                        
                    case MathFlags.SubscriptCont:
                        ctr = ms.Skip(++mn).FirstOrDefault();
                        iNo = BrlChar_UnderNumbers.IndexOf(ctr);
                        braOut.AddRange(MthChar_SubscriptCont.Skip(iNo).FirstOrDefault());
                        break;
                    case MathFlags.ExceptionLog:
                        // mn moves from the ',' to the '0' of "LOG,10", so both subscript digits
                        // are consumed.
                        braOut.AddRange(MthChar_SubscriptCont.Last());
                        mn += 2;
                        break;
                    case MathFlags.ContinuingSign:
                        braOut.AddRange(ContinueSign);
                        // The caller is sent back to the mode it carried in, because CurrentMode
                        // is not yet Mathematics.
                        htpr.ToMode = htpr.CurrentMode;
                        break;
                    case MathFlags.Period:
                        braOut.AddRange(Period);
                        break;
                    case MathFlags.JpnComma:
                        braOut.AddRange(JpnComma);
                        break;
                    case MathFlags.Hence:
                        braOut.AddRange(MathHence);
                        // Steps over the second cell ('\'') of "/' ".
                        mn++;
                        break;
                    case MathFlags.Because:
                        braOut.AddRange(MathBecause);
                        // Steps over the 'A' of "*A ".
                        mn++;
                        break;
                    case MathFlags.EmptySet:
                        braOut.AddRange(EmptySet);
                        // Steps over "#J" of ".#J".
                        mn += 2;
                        break;
                    case MathFlags.FractionClose:
                        braOut.AddRange(FractionClose);
                        // Only in the fraction-only option does the closing bracket end math mode
                        // and return the text after it.
                        if (htpr.OptionMode != TranslateMode.Mathematics_FractionOnly) break;
                        htpr.ToMode = htpr.CurrentMode;
                        htpr.OptionMode = TranslateMode.None;
                        retStr = new string(ms.Skip(mn + 1).ToArray());
                        mn = ms.Length;
                        break;
                    case MathFlags.OneSkipToFrom:
                        // The handed-over text starts after the '7'.
                        htpr.ToMode = htpr.CurrentMode;
                        htpr.OptionMode = TranslateMode.Mathematics_ToUnder7;
                        retStr = new string(ms.Skip(++mn).ToArray());
                        mn = ms.Length;
                        break;
                    case MathFlags.ChemicalUnit:
                        // The whole match is translated into braOut by a separate chemistry
                        // translator with its own parameters; its returned tuple is not used.
                        var nd = MchChemicalUnit.Value;
                        new CTranslateChemistry().TranslateToKana(
                            Tuple.Create(nd, braOut, new CTranslateToKanaParameters("Chemistry"))
                            ) ;
                        // Advances by the match length minus one, so the loop's ++mn lands just
                        // past a match that begins at this cell.
                        mn += (nd.Length - 1);
                        break;
                    case MathFlags.ProgParam:
                        nd = MchChemicalUnit.Value;
                        new CTranslateAscii(
                            htpr.ComputerMode == TranslateMode.ComputerJisLower ? AsciiMode.Lower : AsciiMode.Upper 
                            ).TranslateToKana(
                                Tuple.Create(new string(nd.Skip(2).Take(nd.Length - 4).ToArray()), braOut, 
                                new CTranslateToKanaParameters(htpr.ComputerMode == TranslateMode.ComputerJisLower ? "JisLower" : "JisUpper"))
                                ) ;
                        mn += (nd.Length - 1);
                        break;
                    case MathFlags.ToFrom:
                        // The rest of the string from this cell on is returned for the caller to
                        // translate in ToMode.
                        htpr.ToMode = htpr.CurrentMode;
                        retStr = new string(ms.Skip(mn).ToArray());
                        mn = ms.Length;
                        break;
                    case MathFlags.OneChar:
                        ctr = ms.Skip(mn).FirstOrDefault();
                        iNo = BrlChar_OnlyAlphabets.IndexOf(ctr);
                        if(iNo >=0)
                        {
                            // For a letter, the case decision decides whether the large or the
                            // small table is used.
                            var ctp = CheckingCapitalChar(ms, mn);       //大文字・小文字確認
                            if (ctp == MathFlags.Capital)
                            {
                                braOut.AddRange(MthChar_LargeAlphabets.Skip(iNo).FirstOrDefault());
                                break;
                            } else if (ctp == MathFlags.Small)
                            {
                                braOut.AddRange(MthChar_SmallAlphabets.Skip(iNo).FirstOrDefault());
                                break;
                            }
                        }
                        // Non-letter cells use the shared small-symbol table; a cell in neither
                        // string yields ErrorSign.
                        iNo = BrlChar_SmallAlphabets.IndexOf(ctr);
                        if (iNo >= 0)
                        {
                            braOut.AddRange(MthChar_SmallAlphabets.Skip(iNo).FirstOrDefault());
                        } else
                        {
                            braOut.AddRange(this.ErrorSign);
                        }
                        break;
                }
            }
            // Set after the loop, so the space hand-off checks during this call saw the incoming
            // mode.
            htpr.CurrentMode = Myname();
            tupl.Item2.AddRange(braOut);
            return Tuple.Create(retStr, tupl.Item2, htpr);
        }

    }
}
