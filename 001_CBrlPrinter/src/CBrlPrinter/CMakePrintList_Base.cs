/*
 * Builds lists of PrintLine rows from one or two CPage objects, ready to send to a braille
 * printer. Subclasses choose a page with IsMyName and PageCode, then combine the protected
 * helpers. GetTypeOfPrint reads a ";<...>" sign on the first braille line to pick a Type_Print and
 * its numeric parameters. GetBrlLineFromPage blanks that sign out of the printed text. Other
 * helpers build rows for extended-dot, double-sided or Esa 721 layouts, reverse them for rotated
 * output, and trim repeated or trailing blank rows. AnalyzePrintCommand must run before
 * PrintCommand, PrintCommandContained or SetGuideLineInPage, since those read the analysis it
 * stores.
 */
namespace CBrlPrinter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using RalveTor;

    public abstract class CMakePrintList_Base
    {
        /// <summary>
        /// Converter used for the per-character transforms (RotatePie, Get14, Get14From25,
        /// Get14From36, Get1425From2536) in the reversing and extended-dot builders.
        /// </summary>
        protected CChangeBrailleLine chnbrl = new CChangeBrailleLine();
        private Regex SpecialSignRgx = new Regex(@";<.+?>");
        protected static string revstr = " N1PZUY@]Q*MACK/F\"^3HEJGDI<B:=SV',;-8507496._+![#)W>T%?RX&$O\\(2L";
        /// <summary>
        /// Used only as a membership set in ExtendedReverse: a rotated first row whose characters
        /// all appear here is kept as-is instead of being converted.
        /// </summary>
        private string UpperBrl = " A1B@CIF\"E3H^DJG";
        /// <summary>
        /// Null until AnalyzePrintCommand runs; the three accessors below fall back to None/false
        /// while it is null.
        /// </summary>
        private CAnalzePrintCommand Analysis = null;
        protected static string revstr_upper4 = "  A              @ C            1\"^3HEJGDIF                   B ";

        /// <summary>
        /// 指定された印刷データが、このクラスの処理対象か確認する。
        /// </summary>
        /// <param name="stp">印刷指定</param>
        /// <param name="cpg">処理対象のページ</param>
        public abstract bool IsMyName(Style_Print stp, CPage cpg);

        /// <summary>
        /// 指定された印刷指定で、編集は可能であるか確認する。
        /// </summary>
        /// <param name="cpg">処理対象のページ</param>
        public virtual BrlPrinterCode PageCode(CPage cpg)
        {
            return BrlPrinterCode.None;
        }

        /// <summary>
        /// 表裏両面のある印刷命令文の終了コード
        /// </summary>
        /// <param name="cpg1">表面のページ</param>
        /// <param name="cpg2">裏面のページ</param>
        protected bool AnalyzePrintCommand(CPage cpg1, CPage cpg2 = null)
        {
            // Replaces any earlier analysis, so later accessor calls always refer to the most
            // recent page pair.
            this.Analysis = new CAnalzePrintCommand(cpg1, cpg2);
            return this.Analysis.Analyze();
        }
        /// <summary>
        /// Without a prior AnalyzePrintCommand this returns a fresh command with Typ None rather
        /// than throwing.
        /// </summary>
        protected ExtendedBrlPrintCommand PrintCommand(Type_Print exc)
        {
            if (this.Analysis == null)
            {
                return new ExtendedBrlPrintCommand() { Typ = Type_Print.None };
            }
            else
            {
                return this.Analysis.PrintCommand(exc);
            }
        }

        protected bool PrintCommandContained(Type_Print exc)
        {
            if (this.Analysis == null)
            {
                return false;
            }
            else
            {
                return this.Analysis.ContainsIn(exc);
            }
        }

        /// <summary>
        /// Print Commandにしたがってガイドラインを作り直す。
        /// </summary>
        protected bool SetGuideLineInPage()
        {
            if (this.Analysis == null)
            {
                return false;
            }
            else
            {
                return this.Analysis.SetGuideLineInPage();
            }
        }

        /// <summary>
        /// ページから、印刷の種類と改行幅を取得する。
        /// </summary>
        protected Tuple<Type_Print, int, int, int, bool, bool> GetTypeOfPrint(CPage cpg, int esa_721 = 0)
        {
            // Result tuple: (print type, j, column offset, row offset, AX, AY), where j holds a
            // per-type number such as a line index or a coordinate size.
            if (cpg == null)
            {
                return Tuple.Create<Type_Print, int, int, int, bool, bool>(Type_Print.None, 0, 0, 0, false, false);
            }
            bool extpagemode = false;
            Type_Print Typ = Type_Print.Normal;
            int coffest = 0;
            int yoffest = 0;
            bool AX = true;
            bool AY = true;
            int k = 1;
            int j = 0;
            char c = (char)0;

            // With extended dots and esa_721 left at 0, returns at once and ignores any sign. A
            // non-zero esa_721 keeps WithExtendedDots as the default but still lets a sign
            // override it.
            extpagemode = cpg.ExistExtendedDots();
            if ((extpagemode == true) && (esa_721 == 0))
            {
                return Tuple.Create<Type_Print, int, int, int, bool, bool>(Type_Print.WithExtendedDots, 0, 0, 0, false, false);
            }
            if (extpagemode == true)
            {
                Typ = Type_Print.WithExtendedDots;
            }

            string sl = cpg.GetBrlLine(0);
            var m1 = SpecialSignRgx.Match(sl);
            if (m1.Success == true)
            {
                if (m1.Value.Contains($"{';'}<"))
                {
                    // k starts at 1, so ++k makes this Skip(2): the character right after ";<".
                    // For example, ";<,>" gives ',' and selects OneCondense.
                    c = m1.Value.Skip(++k).FirstOrDefault();
                    switch (c)
                    {
                        case ',':
                            Typ = Type_Print.OneCondense;
                            break;

                        case '1':
                            Typ = Type_Print.TwoCondense;
                            break;

                        case '2':
                            Typ = Type_Print.TwoDouble;
                            break;

                        case '\'':
                            Typ = Type_Print.PlusOneLineOfNextPage;
                            break;

                        case '3':
                            // Reads the fourth character: ";<3>" ends here with PlusEndOfSection;
                            // anything else is the full form that may carry a two-digit column.
                            switch (c = m1.Value.Skip(++k).FirstOrDefault())
                            {
                                case '>':
                                    Typ = Type_Print.PlusEndOfSection;
                                    break;

                                default:
                                    Typ = Type_Print.PlusEndOfSectionFull;
                                    j = 0;
                                    coffest = cpg.Cell;
                                    // For ";<312>" on a 32-cell page, c='1' and cc='2', so
                                    // j=12-1=11 and coffest=32-11=21. A single digit, as in
                                    // ";<35>", fails the cc test and leaves j=0, coffest=Cell. A
                                    // '-' anywhere also keeps these defaults.
                                    if ((m1.Value.Contains('-') == false) && (c >= '1') && (c <= '9'))
                                    {
                                        char cc = m1.Value.Skip(++k).FirstOrDefault();
                                        if ((cc >= '0') && (cc <= '9'))
                                        {
                                            j = (((int)c - (int)'0') * 10) + ((int)cc - (int)'0') - 1;
                                            coffest = cpg.Cell - j;
                                        }
                                    }
                                    break;
                            }
                            break;

                        case '7':
                            Typ = Type_Print.PlusEndOfBook;
                            break;

                        case '8':
                            // Uses a fixed Skip(3), so only a sign whose fourth character is '0',
                            // such as ";<80>", selects PlusFrameClosed; otherwise Typ stays at its
                            // default.
                            if (m1.Value.Skip(3).FirstOrDefault() == '0')
                            {
                                Typ = Type_Print.PlusFrameClosed;
                            }
                            break;

                        case 'S':
                            // Expects one or two digits after 'S' naming a 1-based line.
                            // PlusSpaceBetweenLines is chosen only when that line's extended-dots
                            // line is blank. ";<S>" or a non-digit leaves the default type.
                            if ((c = m1.Value.Skip(++k).FirstOrDefault()) != '>')
                            {
                                if ((c >= '1') && (c <= '9'))
                                {
                                    j = (int)c - (int)'0';
                                    switch (c = m1.Value.Skip(++k).FirstOrDefault())
                                    {
                                        case '>':
                                            if (string.IsNullOrWhiteSpace(cpg.GetExtendedDotsLine(j - 1)))
                                            {
                                                Typ = Type_Print.PlusSpaceBetweenLines;
                                            }
                                            break;

                                        default:
                                            if ((c >= '0') && (c <= '9'))
                                            {
                                                j = (j * 10) + ((int)c - (int)'0');
                                                // A two-digit value at or past the page's line count
                                                // falls back to 1. For example, ";<S40>" on a
                                                // 26-line page checks extended line index 0.
                                                if (j >= cpg.Line)
                                                {
                                                    j = 1;
                                                }
                                                if (string.IsNullOrWhiteSpace(cpg.GetExtendedDotsLine(j - 1)))
                                                {
                                                    Typ = Type_Print.PlusSpaceBetweenLines;
                                                }
                                            }
                                            break;
                                    }
                                }
                            }
                            break;

                        case 'U':
                            Typ = Type_Print.Coordinates_Free;
                            j = 6;
                            // Digits straight after 'U' set j (default 6). Digits after the first
                            // 'X' and 'Y' set the column and row offsets, which fall back to 0
                            // when absent or unparsable. IndexOf must be greater than 0, which
                            // always holds inside a ";<" match.
                            if (m1.Value.Skip(3).TakeWhile(d => (d >= '0') && (d <= '9')).Count() > 0)
                            {
                                if (int.TryParse(new string(m1.Value.Skip(3).TakeWhile(d => (d >= '0') && (d <= '9')).ToArray()), out j) == false)
                                {
                                    j = 6;
                                }
                            }
                            {
                                int im = m1.Value.IndexOf('X');
                                if (im > 0)
                                {
                                    if (m1.Value.Skip(im + 1).TakeWhile(d => (d >= '0') && (d <= '9')).Count() > 0)
                                    {
                                        if (int.TryParse(new string(m1.Value.Skip(im + 1).TakeWhile(d => (d >= '0') && (d <= '9')).ToArray()), out coffest) == false)
                                        {
                                            coffest = 0;
                                        }
                                    }
                                }
                                im = m1.Value.IndexOf('Y');
                                if (im > 0)
                                {
                                    if (m1.Value.Skip(im + 1).TakeWhile(d => (d >= '0') && (d <= '9')).Count() > 0)
                                    {
                                        if (int.TryParse(new string(m1.Value.Skip(im + 1).TakeWhile(d => (d >= '0') && (d <= '9')).ToArray()), out yoffest) == false)
                                        {
                                            yoffest = 0;
                                        }
                                    }
                                }
                            }
                            // Any 'T' or 'L' anywhere in the sign clears AX or AY respectively,
                            // regardless of position.
                            if (m1.Value.Contains('T') == true)
                            {
                                AX = false;
                            }
                            if (m1.Value.Contains('L') == true)
                            {
                                AY = false;
                            }
                            break;

                        case 'X':
                            Typ = Type_Print.Coordinates;
                            j = 6;
                            // The && short-circuits: with no digits after the type letter, j stays
                            // 6. With digits that overflow int, TryParse fails and j is reset to
                            // 6. For example, ";<X12>" gives j=12.
                            if ((m1.Value.Skip(3).TakeWhile(d => (d >= '0') && (d <= '9')).Count() > 0) && (int.TryParse(new string(m1.Value.Skip(3).TakeWhile(d => (d >= '0') && (d <= '9')).ToArray()), out j) == false))
                            {
                                j = 6;
                            }
                            break;

                        case 'Y':
                            Typ = Type_Print.Coordinates_FirstQuadrant;
                            j = 6;
                            if ((m1.Value.Skip(3).TakeWhile(d => (d >= '0') && (d <= '9')).Count() > 0) && (int.TryParse(new string(m1.Value.Skip(3).TakeWhile(d => (d >= '0') && (d <= '9')).ToArray()), out j) == false))
                            {
                                j = 6;
                            }
                            break;

                        case 'Z':
                            Typ = Type_Print.Coordinates_FirstSecondQuadrant;
                            j = 6;
                            if ((m1.Value.Skip(3).TakeWhile(d => (d >= '0') && (d <= '9')).Count() > 0) && (int.TryParse(new string(m1.Value.Skip(3).TakeWhile(d => (d >= '0') && (d <= '9')).ToArray()), out j) == false))
                            {
                                j = 6;
                            }
                            break;
                    }
                }
            }
            else
            {
                // With no sign, only two exact layouts are recognised. At most 32 cells with 24
                // lines gives Ten24, and more than 32 cells with 26 lines gives Eleven26. Every
                // other size stays Normal, or WithExtendedDots when extended dots exist.
                int cell = cpg.Cell;
                int line = cpg.MaxLine();
                if ((cell <= 32) && (line == 24))
                {
                    Typ = Type_Print.Ten24;
                }
                if ((cell > 32) && (line == 26))
                {
                    Typ = Type_Print.Eleven26;
                }
            }
            // For types that never touch them, j, coffest, yoffest, AX and AY keep their initial
            // values 0, 0/Cell, 0, true, true.
            return Tuple.Create<Type_Print, int, int, int, bool, bool>(Typ, j, coffest, yoffest, AX, AY);
        }

        /// <summary>
        /// ページから印刷用に整形した一行の文字列を作る。
        /// </summary>
        protected string GetBrlLineFromPage(CPage cpg, int ln)
        {
            if (cpg == null)
            {
                return null;
            }

            string sl = cpg.GetBrlLine(0);
            var m1 = SpecialSignRgx.Match(sl);
            if (m1.Success == false)
            {
                return cpg.GetBrlLine(ln);
            }
            // A sign containing " >" turns the whole page into blank rows of Cell width. null
            // marks the end once ln reaches MaxLine, so callers looping to MaxLine never see null
            // here.
            if (m1.Value.Contains(" >") == true)
            {
                if(ln >= cpg.MaxLine())
                {
                    return null;
                }
                return new string(' ', cpg.Cell);
            }
            if(ln > 0)
            {
                return cpg.GetBrlLine(ln);
            }
            // The sign is overwritten with an equal count of spaces, so later columns keep their
            // positions. For example, ";<,>" at index 0 becomes four spaces.
            sl = sl.Remove(m1.Index, m1.Value.Length);
            return sl.Insert(m1.Index, new string(' ', m1.Value.Length));
        }

        protected string EndLineOfSection(int cn = 32)
        {
            // Produces 6 spaces, cn-12 '3' characters and 6 spaces. The default 32 gives 6+20+6=32
            // characters. cn below 12 makes Enumerable.Repeat throw on its negative count.
            return new string(Enumerable.Repeat<char>(' ', 6).Concat(Enumerable.Repeat<char>('3', cn - 12)).Concat(Enumerable.Repeat<char>(' ', 6)).ToArray());
        }

        protected string EndLineOfBook(int cn = 32)
        {
            return new string('7', cn);
        }

        protected string LineOfFrameClosed(int cn = 32)
        {
            // Total length is cn: one 'H', cn-2 '3' characters and one 'J'. cn below 2 makes the
            // string constructor throw.
            return $"H{new string('3', cn - 2)}J";
        }

        /// <summary>
        /// 印刷データの中の、スペース行の最大の連なりをカウントする。
        /// </summary>
        protected int MaxContinuousSpaceLines(List<PrintLine> pls)
        {
            // Despite the name, this counts the longest run of consecutive rows with identical
            // Line and ULine, whatever they contain. For rows A,A,B,B,B the runs are 2 and 3, so
            // it returns 3. An empty list returns 1.
            string s = string.Empty;
            string u = string.Empty;
            int c = 1;
            int m = 0;
            foreach (var i in pls)
            {
                // The starting pair is two empty strings, so a first row with empty Line and ULine
                // already counts as a repeat and raises c to 2.
                if ((s == i.Line) && (u == i.ULine))
                {
                    c++;
                    continue;
                }
                if (m < c)
                {
                    m = c;
                }
                c = 1;
                s = i.Line;
                u = i.ULine;
            }
            // The final run is never compared inside the loop, so Math.Max includes it here.
            return Math.Max(m, c);
        }

        protected List<PrintLine> DeleteSpaceLine(List<PrintLine> pls, bool AfIns = false, bool inpos = false)
        {
            // Removes exactly one row, and only when some identical run is at least 5 long;
            // shorter runs leave the list untouched.
            int mc = this.MaxContinuousSpaceLines(pls);
            if (mc < 5)
            {
                return pls;
            }
            string s = string.Empty;
            string u = string.Empty;
            int i = -1;
            // c counts down the remaining repeats needed. The loop breaks on the row that
            // completes the first run of length mc, and i then indexes that row. For mc=5 with the
            // run at indices 0..4, i ends at 4.
            int c = mc - 1;
            foreach (var p in pls)
            {
                i++;
                if ((s == p.Line) && (u == p.ULine))
                {
                    c--;
                    if(c >= 1)
                    {
                        continue;
                    }
                    break;
                }
                s = p.Line;
                u = p.ULine;
                c = mc - 1;
            }
            // The list passed in is modified and also returned, so callers holding the same list
            // see the removal.
            pls.RemoveAt(i);
            // With AfIns, a blank row as wide as the first row's Line replaces the removed one. It
            // goes at the front when inpos is set and at the end otherwise, so the row count stays
            // unchanged.
            if (AfIns == true)
            {
                string s1 = new string(' ', pls.First().Line.Length);
                if (inpos == true)
                {
                    pls.Insert(0, new PrintLine() { Line = s1, ULine = s1 });
                }
                else
                {
                    pls.Add(new PrintLine() { Line = s1, ULine = s1 });
                }
            }
            return pls;
        }

        /// <summary>
        /// 印刷用のデータを作る。
        /// 点字印刷アプリでページ番号を印刷する場合には、この関数を再定義する。
        /// </summary>
        public virtual List<PrintLine> GetBrlLinesListForPrint(CPage cpg1, CPage cpg2, int cr_step = 21)
        {
            List<PrintLine> pll = new List<PrintLine>();
            if (cpg1 == null)
            {
                return pll;
            }

            int e = cpg1.MaxLine();
            for (int i = 0; i < e; i++)
            {
                // One row per page line up to MaxLine. A missing back-face line becomes Cell
                // spaces so ULine is never empty, and every row gets the same cr_step width.
                pll.Add(new PrintLine() { Line = this.GetBrlLineFromPage(cpg1, i), ULine = string.IsNullOrEmpty(cpg1.GetBackFaceLine(i)) ? new string(' ', cpg1.Cell) : cpg1.GetBackFaceLine(i), Width = cr_step });
            }
            return pll;
        }

        /// <summary>
        /// 指定された印刷データを逆順にする。
        /// </summary>
        protected List<PrintLine> NormalReverse(List<PrintLine> pls)
        {
            // Inserting each row at index 0 reverses the row order, and reversing each string
            // mirrors its columns. Blank rows are reused as the same objects, without RotatePie.
            List<PrintLine> pln = new List<PrintLine>();
            foreach (PrintLine p in pls)
            {
                if (string.IsNullOrWhiteSpace(p.Line))
                {
                    pln.Insert(0, p);
                }
                else
                {
                    // Each character is first mapped through RotatePie, then the string is
                    // reversed. ULine gets the same treatment, using spaces when it is empty.
                    var s = new string(this.chnbrl.RotatePie(p.Line.ToList()).ToArray());
                    var u = string.IsNullOrEmpty(p.ULine) ? new string(' ', s.Length) : p.ULine;
                    u =  new string(this.chnbrl.RotatePie(u.ToList()).ToArray());
                    pln.Insert(0, new PrintLine() { Line = new string(s.Reverse().ToArray()), ULine = new string(u.Reverse().ToArray()), Width = p.Width });
                }
            }
            return pln;
        }

        /// <summary>
        /// つなげ印刷のデータを逆順にする。
        /// </summary>
        protected List<PrintLine> ExtendedReverse(List<PrintLine> pls)
        {
            List<PrintLine> pln = new List<PrintLine>();
            // Walks from the last row to the first. i counts output steps, and p1 is the row at
            // index c-i.
            int c = pls.Count() - 1;
            int i = -1;
            while ((i = i + 1) <= c)
            {
                var p1 = pls.Skip(c - i).FirstOrDefault();
                if(i == 0)
                {
                    // Only the original last row (i==0) gets these cases. Width 0 is converted,
                    // reversed and given width 18. A blank width-12 row is dropped entirely.
                    if (p1.Width == 0)
                    {
                        var l1 = this.chnbrl.RotatePie(p1.Line.ToList());
                        string s1 = l1.All(ch => this.UpperBrl.Contains(ch)) ? new string(l1.ToArray()) : new string(this.chnbrl.Get1425From2536(l1).ToArray());
                        pln.Add(new PrintLine() { Line = new string(s1.Reverse().ToArray()), Width = 18 });
                        continue;
                    }
                    else if (p1.Width == 12 && string.IsNullOrWhiteSpace(p1.Line))
                    {
                        continue;
                    }
                }

                // Each output row keeps its own source width, except the row that comes out last
                // (the original first row), which gets width 0.
                var w1 = i == c ? 0 : p1.Width;
                if (string.IsNullOrWhiteSpace(p1.Line))
                {
                    // Blank rows are not copied, so setting Width here also changes the row object
                    // in the input list.
                    p1.Width = w1;
                    pln.Add(p1);
                    continue;
                }
                // Width-12 rows are rotated and converted with Get1425From2536; width-21 rows are
                // only rotated. A non-blank row of any other width after the first step is not
                // added.
                if (p1.Width == 12)
                {
                    var l1 = this.chnbrl.RotatePie(p1.Line.ToList());
                    string s1 = new string(this.chnbrl.Get1425From2536(l1).ToArray());
                    pln.Add(new PrintLine() { Line = new string(s1.Reverse().ToArray()), Width = w1 });
                    continue;
                }
                if (p1.Width == 21)
                {
                    var s = new string(this.chnbrl.RotatePie(p1.Line.ToList()).ToArray());
                    pln.Add(new PrintLine() { Line = new string(s.Reverse().ToArray()), Width = w1 });
                }
            }
            return pln;
        }

        /// <summary>
        /// Esa 721 用の改行幅を考慮した、印刷データを作る。
        /// </summary>
        protected List<PrintLine> GetBrlLinesForEsa721(CPage cpg1, CPage cpg2)
        {
            List<PrintLine> pll = new List<PrintLine>();
            if (cpg1 == null)
            {
                return pll;
            }
            // Each page line gives one row at its GetLineStep width. When the line has extended
            // dots, its row is forced to width 21 and followed by the extended row at width 12.
            // For example, a line with extended dots gives [text,21],[dots,12].
            int e = cpg1.MaxLine();
            int step = 21;
            for (int i = 0; i < e; i++)
            {
                var s = this.GetBrlLineFromPage(cpg1, i);
                var m = cpg1.GetExtendedDotsLine(i);
                // The step is reset for every line, so a width chosen for one line never carries
                // over to the next.
                step = cpg1.GetLineStep(i);
                if(m != null)
                {
                    step = 21;
                }
                pll.Add(new PrintLine() { Line = s, Width = step });
                if (m != null)
                {
                    step = 12;
                    pll.Add(new PrintLine() { Line = m, Width = step });
                }
            }
            return pll;
        }

        /// <summary>
        /// Esa 721 用の改行幅を考慮した、印刷データを作る。
        /// すべてのつなげ点字行を含める用
        /// </summary>
        protected List<PrintLine> GetBrlLinesWithAllExtendedLineForEsa721(CPage cpg1, CPage cpg2)
        {
            List<PrintLine> pll = new List<PrintLine>();
            if (cpg1 == null)
            {
                return pll;
            }
            var t = new string(' ', cpg1.Cell);
            int e = cpg1.MaxLine();
            int step = 21;
            for (int i = 0; i < e; i++)
            {
                // Unlike GetBrlLinesForEsa721, every line yields exactly two rows (text at 21,
                // extended or Cell spaces at 12), giving 2×MaxLine rows.
                var s = this.GetBrlLineFromPage(cpg1, i);
                var m = cpg1.GetExtendedDotsLine(i);
                step = 21;
                pll.Add(new PrintLine() { Line = s, Width = step });
                if (string.IsNullOrEmpty(m))
                {
                    m = t;
                }
                step = 12;
                pll.Add(new PrintLine() { Line = m, Width = step });
            }
            return pll;
        }

        protected List<PrintLine> GetDotsLines_ExistExtendedDots(CPage cpg1, CPage cpg2)
        {
            List<PrintLine> pll = new List<PrintLine>();
            if (cpg1 == null)
            {
                return pll;
            }

            int e = cpg1.MaxLine();
            var spc = new string(' ', cpg1.Cell);
            for (int i = 0; i < e; i++)
            {
                string s1 = null;
                // Assumes GetBrlLineFromPage returns a string for each index below MaxLine, since
                // ToList is called on it directly.
                var l1 = this.GetBrlLineFromPage(cpg1, i).ToList();
                var lf = (cpg1.GetBackFaceLine(i));
                if (string.IsNullOrWhiteSpace(lf) == true)
                {
                    s1 = spc;
                }
                else
                {
                    // The back face is reduced to a mask: each non-space character becomes 'C' and
                    // spaces stay, and this mask is shared by all rows of the line.
                    s1 = new string(lf.Select(c => (c == ' ') ? ' ' : 'C').ToArray());
                }
                
                // Each page line expands to five rows: three from the braille line (Get14,
                // Get14From25, Get14From36), then two from the extended line or two space rows.
                pll.Add(new PrintLine() { Line = new string(this.chnbrl.Get14(l1).ToArray()), ULine = s1 });
                pll.Add(new PrintLine() { Line = new string(this.chnbrl.Get14From25(l1).ToArray()), ULine = s1 });
                pll.Add(new PrintLine() { Line = new string(this.chnbrl.Get14From36(l1).ToArray()), ULine = s1 });
                
                // The blank substitutes use spaces for ULine as well, not the back-face mask used
                // by the other rows.
                var l2 = cpg1.GetExtendedDotsLine(i);
                if (string.IsNullOrEmpty(l2))
                {
                    pll.Add(new PrintLine() { Line = spc, ULine = spc });
                    pll.Add(new PrintLine() { Line = spc, ULine = spc });
                }
                else
                {
                    pll.Add(new PrintLine() { Line = new string(this.chnbrl.Get14(l2.ToList()).ToArray()), ULine = s1 });
                    pll.Add(new PrintLine() { Line = new string(this.chnbrl.Get14From25(l2.ToList()).ToArray()), ULine = s1 });
                }
            }
            // Pads with space rows to at least 110 rows (Cell ≤ 32) or 120 rows. A page with 22
            // lines already yields 5×22=110 rows and gets no padding.
            var wd = (cpg1.Cell <= 32) ? 110 : 120;
            while (pll.Count() < wd)
            {
                pll.Add(new PrintLine() { Line = spc, ULine = spc });
            }
            return pll;
        }

        /// <summary>
        /// 両面のページから、付属印刷用に加工した点字データを作る。
        /// </summary>
        /// <param name="cpg1"></param>
        /// <param name="cpg2"></param>
        /// <param name="undertop">裏面のページの付属線は、非表示をセットされている！</param>
        /// <param name="wd"></param>
        protected List<PrintLine> GetBrlLines_ForDoubleSided(CPage cpg1, CPage cpg2, int undertop = 1, int wd = 21)
        {
            List<PrintLine> pll = new List<PrintLine>();
            if (cpg1 == null)
            {
                return pll;
            }

            // Always reads a fixed 18 lines (Cell ≤ 32) or 20, not MaxLine, so the page must
            // provide at least that many lines.
            int line = (cpg1.Cell <= 32) ? 18 : 20;
            string spc = new string(' ', cpg1.Cell);
            for (int i = 0; i < line; i++)
            {
                pll.Add(new PrintLine() { Line = this.GetBrlLineFromPage(cpg1, i), ULine = spc, Width = wd });
            }
            // The back page starts at undertop, skipping its first rows. With Cell 32 and undertop
            // 1 the list holds 18+17=35 rows. A null cpg2 still adds the same number of space
            // rows.
            for (int i = undertop; i < line; i++)
            {
                if (cpg2 != null)
                {
                    pll.Add(new PrintLine() { Line = this.GetBrlLineFromPage(cpg2, i), ULine = spc, Width = wd });
                }
                else
                {
                    pll.Add(new PrintLine() { Line = spc, ULine = spc, Width = wd });
                }
            }
            return pll;
        }

        /// <summary>
        /// 行末のスペース行を削除する。
        /// </summary>
        protected List<PrintLine> RemoveLastSpaceLine(List<PrintLine> pln)
        {
            // Trims trailing rows whose Line and ULine are both blank, but never below two rows. A
            // list of two or fewer rows is returned untouched.
            int cn = pln.Count();
            if (cn < 2)
            {
                return pln;
            }
            // The list is modified in place: each pass removes the last row until a non-blank one
            // or the two-row floor is reached.
            while ((cn = pln.Count()) > 2)
            {
                PrintLine pl1 = pln.Last();
                if ((string.IsNullOrWhiteSpace(pl1.Line) == true) && (string.IsNullOrWhiteSpace(pl1.ULine) == true))
                {
                    pln.RemoveAt(cn - 1);
                }
                else
                {
                    break;
                }
            }
            return pln;
        }
    }
}
