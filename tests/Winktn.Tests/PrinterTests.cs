using System.Diagnostics;
using System.Text;
using CBrlPrinter;
using RalveTor;
using Xunit;

namespace Winktn.Tests
{
    /// <summary>
    /// Tests in this collection share the port counter and create COMn files in the current
    /// directory, so they run one at a time.
    /// </summary>
    [CollectionDefinition("Printer", DisableParallelization = true)]
    public class PrinterCollection { }

    // Prints as 005 does into the stand-in printer (stubs/brlprinter.py) and checks the bytes it receives.
    [Collection("Printer")]
    public class PrinterTests : IDisposable
    {
        /// <summary>
        /// Ports start from a base set by the process id, e.g. pid 12345 gives 10000+345*100 =
        /// 44500. Each test process then uses its own range of 100.
        /// </summary>
        private static int lastPort = 10000 + Environment.ProcessId % 1000 * 100;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder, and Dispose
        /// removes it.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "PrinterTests_" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() => Directory.Delete(dir, true);

        private static string Stub()
        {
            // The folder walk goes upward from the output folder until it finds the one holding
            // Winktn.sln.
            var d = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(d.FullName, "Winktn.sln"))) d = d.Parent;
            return Path.Combine(d.FullName, "stubs", "brlprinter.py");
        }

        // A book of pages given as lines (line 0 first).
        private static CBook Book(int cell, int line, params string[][] pages)
        {
            var bk = new CBook(cell, line, 1);
            for (int p = 0; p < pages.Length; p++)
            {
                if (p > 0) bk.AddPage();
                for (int l = 0; l < pages[p].Length; l++) if (pages[p][l] != null) bk.SetLineString(p + 1, l, pages[p][l]);
            }
            return bk;
        }

        // The book with a figure (Edel) sheet on page 1.
        private static CBook Figure(CBook bk)
        {
            var edel = new CEdel();
            edel.AddLine("1ADADAJAJ");
            edel.AddLine("2AJAJBABA");
            bk.AddEdel(1, edel);
            return bk;
        }

        // Runs act with stand-in printers on COMn ports in the current directory; returns what each printer received.
        private string[] WithPrinters(int count, Action<int[]> act)
        {
            // Interlocked gives every printer a port number no other call has taken.
            var ports = Enumerable.Range(0, count).Select(_ => Interlocked.Increment(ref lastPort)).ToArray();
            var cwd = Directory.GetCurrentDirectory();
            var outs = ports.Select(p => Path.Combine(dir, p + ".bin")).ToArray();
            var stubs = new List<Process>();
            try
            {
                for (int k = 0; k < count; k++)
                {
                    var psi = new ProcessStartInfo("python3") { RedirectStandardOutput = true };
                    foreach (var a in new[] { Stub(), cwd, ports[k].ToString(), outs[k], "300" }) psi.ArgumentList.Add(a);
                    stubs.Add(Process.Start(psi));
                    // Printing waits for "ready", so the port file exists before CPrintBrlBook
                    // opens it.
                    Assert.Equal("ready", stubs[k].StandardOutput.ReadLine());
                }
                act(ports);
                return outs.Select(outf =>
                {
                    long len = -1;
                    // The length is polled every 150 ms until two reads agree, which waits out
                    // bytes still being written. The -1 start forces at least one sleep.
                    while (len != new FileInfo(outf).Length)
                    {
                        len = new FileInfo(outf).Length;
                        Thread.Sleep(150);
                    }
                    return Encoding.Latin1.GetString(File.ReadAllBytes(outf));
                }).ToArray();
            }
            finally
            {
                foreach (var stub in stubs)
                {
                    // The printers are stopped and the COMn files deleted even when the test
                    // fails.
                    stub.Kill();
                    stub.WaitForExit();
                    stub.Dispose();
                }
                foreach (var port in ports) File.Delete(Path.Combine(cwd, "COM" + port));
            }
        }

        // Prints the book as 005 does (second: a figure printer to register), the first printer on the first port.
        private static void Print(brlprinter model, int port, CBook bk, Style_Print style, int spg = 1, int epg = 99, int copies = 1, CPrintBrlBook second = null)
        {
            var pb = new CPrintBrlBook(model, port, 9600);
            if (second != null) Assert.True(pb.SetPrintGraphicPage("721", second));
            Assert.True(pb.SetCopy(bk, spg, epg, copies));
            pb.SetPrintStyle(style);
            // ReTry must succeed, with the port open, before Print is called.
            Assert.True(pb.ReTry());
            pb.Print();
            pb.Exit();
        }

        private string Print(brlprinter model, CBook bk, Style_Print style, int spg = 1, int epg = 99, int copies = 1)
        {
            return WithPrinters(1, p => Print(model, p[0], bk, style, spg, epg, copies))[0];
        }

        [Theory]
        [InlineData(brlprinter.esa721)]
        [InlineData(brlprinter.esa300)]
        [InlineData(brlprinter.esa300c)]
        [InlineData(brlprinter.esa300x2)]
        [InlineData(brlprinter.esa300x2a)]
        [InlineData(brlprinter.esa919)]
        [InlineData(brlprinter.esa2000l)]
        [InlineData(brlprinter.ten100)]
        public void EachModelEmbossesAPage(brlprinter model)
        {
            var got = Print(model, Book(32, 22, new[] { "  #A", ",HELLO", "", "WORLD" }), Style_Print.Style_OneSide);
            Assert.Contains("\u001b\u001bN", got);
            Assert.Contains(",HELLO\r\n", got);
            Assert.Contains("WORLD\r\n", got);
            // The page ends in CR LF and a single form feed.
            Assert.EndsWith("\r\n\f", got);
            Assert.Single(got, '\f');
        }

        // Double-sided: the back page comes with the front one (on esa300x2a mirrored, marked with bit 7), the third page on a second sheet.
        [Theory]
        [InlineData(brlprinter.esa919, "=3=\r\n")]
        [InlineData(brlprinter.esa300x2a, "\u00bd\u00b3\u00bd\r\n")]
        public void DoubleSidedPrintsTheBackPage(brlprinter model, string back)
        {
            var got = Print(model, Book(32, 22, new[] { "", "FRONT" }, new[] { "", "=3=" }, new[] { "", "THIRD" }), Style_Print.Style_DoubleSided);
            Assert.Contains(back, got);
            Assert.Contains("THIRD\r\n", got);
            // Three pages printed double-sided take two sheets, so there are two form feeds.
            Assert.Equal(2, got.Count(c => c == '\f'));
        }

        // Page commands that select a list maker: the page goes to that maker (and the page it takes along is printed).
        [Theory]
        [InlineData(brlprinter.esa300x2a, 22, ";<,>", "\u001b\u001bPF")]
        [InlineData(brlprinter.esa300x2a, 22, ";<1>", "=3=\r\n")]
        [InlineData(brlprinter.esa300x2a, 22, ";<2>", "\u00bd\u00b3\u00bd\r\n")]
        [InlineData(brlprinter.esa300x2a, 22, ";<U>", "CCCCCCCCCCCCCCCCCCCCCCCCCCCCCCC")]
        [InlineData(brlprinter.esa721, 22, ";<S5>", "\u001b\u001bF10\r\n\u001b\u001bF07FIRST")]
        [InlineData(brlprinter.esa721, 22, ";<2>", "=3=\r\n")]
        [InlineData(brlprinter.esa721, 22, ";<'>", "=3=\r\n")]
        [InlineData(brlprinter.esa721, 18, ";<7>", "77777777777777777777777777777777\r\n")]
        [InlineData(brlprinter.esa721, 18, ";<80>", "H333333333333333333333333333333J\r\n")]
        [InlineData(brlprinter.esa300c, 18, ";<80>", "H333333333333333333333333333333J\r\n")]
        [InlineData(brlprinter.esa300c, 18, ";<'>", "=3=\r\n")]
        [InlineData(brlprinter.esa300, 22, ";<,>", "\u001b\u001bF07")]
        public void PageCommandSelectsItsMaker(brlprinter model, int line, string cmd, string expected)
        {
            var got = Print(model, Book(32, line, new[] { cmd, "FIRST" }, new[] { "", "=3=" }), Style_Print.Style_OneSide);
            Assert.Contains(expected, got);
        }

        // Two pages condensed on one sheet (esa300 uses the esa721 maker): page 2 follows page 1, page 1 is not printed twice.
        [Fact]
        public void TwoCondensePrintsTheSecondPage()
        {
            var got = Print(brlprinter.esa300, Book(32, 22, new[] { ";<1>", "FIRST" }, new[] { "", "SECOND" }), Style_Print.Style_OneSide);
            Assert.Contains("SECOND\r\n", got);
            // Splitting on FIRST must leave exactly one piece after the first part, so FIRST is
            // sent only once.
            Assert.Single(got.Split("FIRST")[1..]);
        }

        // ten100: a page that no list maker claims prints as plain lines, each page once.
        [Fact]
        public void Ten100UnclaimedPagePrintsPlain()
        {
            var got = Print(brlprinter.ten100, Book(32, 22, new[] { ";<3>", "FIRST" }, new[] { "", "SECOND" }, new[] { "", "THIRD" }), Style_Print.Style_OneSide);
            Assert.Equal(new[] { "FIRST", "SECOND", "THIRD" }, System.Text.RegularExpressions.Regex.Matches(got, "FIRST|SECOND|THIRD").Select(m => m.Value));
            Assert.Contains("\u001b\u001bF11FIRST", got);
        }

        // On esa300x2a two condensed pages fill 35 lines: the 35th is page 2's line 13, not its last line.
        [Fact]
        public void TwoCondenseOnEsa300x2aKeepsTheFirst35Lines()
        {
            var p2 = new string[22];
            p2[13] = "KEEP";
            p2[21] = "DROP";
            var got = Print(brlprinter.esa300x2a, Book(32, 22, new[] { ";<1>", "FIRST" }, p2), Style_Print.Style_OneSide);
            Assert.Contains("KEEP\r\n", got);
            Assert.DoesNotContain("DROP", got);
        }

        // A blank page is sent as one line and a form feed.
        [Theory]
        [InlineData(brlprinter.esa300)]
        [InlineData(brlprinter.esa300c)]
        [InlineData(brlprinter.esa919)]
        [InlineData(brlprinter.esa2000l)]
        public void BlankPageGetsAFormFeed(brlprinter model)
        {
            // The whole output is compared: one blank line and a form feed, nothing more.
            Assert.Equal("\u001b\u001bN \r\n\f", Print(model, Book(32, 22, new[] { "" }), Style_Print.Style_OneSide));
        }

        // A page without a command prints as normal braille; ;<,> condenses it.
        [Theory]
        [InlineData(brlprinter.ten100, "", "\u001b\u001bF11,HELLO")]
        [InlineData(brlprinter.ten100, ";<,>", "\u001b\u001bF07,HELLO")]
        [InlineData(brlprinter.esa300x2a, "", "\u001b\u001bPH")]
        public void PageWithoutCommandPrintsNormal(brlprinter model, string cmd, string expected)
        {
            Assert.Contains(expected, Print(model, Book(32, 22, new[] { cmd, ",HELLO" }), Style_Print.Style_OneSide));
        }

        // Coordinate forms other than ;<U> are not taken by the special-forms maker, which builds only that one.
        [Fact]
        public void CoordinatesPageIsPrinted()
        {
            Assert.EndsWith("\f", Print(brlprinter.esa300x2a, Book(32, 22, new[] { ";<X>", ",HELLO" }), Style_Print.Style_OneSide));
        }

        // Pages 2 to 3 of a three-page book, two copies.
        [Fact]
        public void PageRangeAndCopies()
        {
            var got = Print(brlprinter.esa721, Book(32, 22, new[] { "", "ONE" }, new[] { "", "TWO" }, new[] { "", "THREE" }), Style_Print.Style_OneSide, 2, 3, 2);
            Assert.Equal(new[] { "TWO", "THREE", "TWO", "THREE" }, System.Text.RegularExpressions.Regex.Matches(got, "ONE|TWO|THREE").Select(m => m.Value));
            Assert.Equal(4, got.Count(c => c == '\f'));
        }

        // An Edel (figure) page: its points go out as graphics (esa721 stretches y), then the braille page and one form feed.
        [Theory]
        [InlineData(brlprinter.esa721, "!d!F")]
        [InlineData(brlprinter.ten100, "!d!D")]
        public void EdelPagePrintsGraphicPoints(brlprinter model, string point)
        {
            var got = Print(model, Figure(Book(32, 22, new[] { "", "FIGURE" })), Style_Print.Style_OneSide);
            Assert.StartsWith("\u001b\u001bG\u001b\u001bD1", got);
            Assert.Contains(point, got);
            Assert.Contains("\r\u001b\u001bN", got);
            Assert.Single(got, '\f');
        }

        // ten100: the copies of a figure page are alike (its text drawn as points each time), and the book keeps its text.
        [Fact]
        public void Ten100FigurePageCopiesAlike()
        {
            var bk = Figure(Book(32, 22, new[] { "", "FIGURE", "TEXT" }));
            var copies = Print(brlprinter.ten100, bk, Style_Print.Style_OneSide, copies: 2).Split('\f');
            // Two copies end in two form feeds, so the split gives three parts, the last one
            // empty.
            Assert.Equal(3, copies.Length);
            Assert.Equal(copies[0], copies[1]);
            Assert.Equal("TEXT", bk.NthPage(1).GetLineString(2).TrimEnd());
        }

        // A figure page goes to the registered figure printer (esa721), the text page to the first printer.
        [Fact]
        public void FigurePageGoesToTheRegisteredPrinter()
        {
            var bk = Figure(Book(32, 22, new[] { "", "FIGURE" }, new[] { "", "TEXT" }));
            var got = WithPrinters(2, p => Print(brlprinter.esa300, p[0], bk, Style_Print.Style_OneSide, second: new CPrintBrlBook(brlprinter.esa721, p[1], 9600)));
            // Ordinal comparison matches the ESC characters exactly.
            Assert.DoesNotContain("\u001b\u001bG", got[0], StringComparison.Ordinal);
            Assert.Contains("TEXT\r\n", got[0]);
            Assert.StartsWith("\u001b\u001bG", got[1]);
            Assert.DoesNotContain("TEXT", got[1]);
        }

        // The print-style button steps through the styles the model has.
        [Theory]
        [InlineData(brlprinter.esa721, Style_Print.Style_OneSide, Style_Print.Style_RightSide)]
        [InlineData(brlprinter.esa721, Style_Print.Style_RightSide, Style_Print.Style_UnderSide)]
        [InlineData(brlprinter.esa721, Style_Print.Style_UnderSide, Style_Print.Style_OneSide)]
        [InlineData(brlprinter.esa919, Style_Print.Style_OneSide, Style_Print.Style_DoubleSided)]
        [InlineData(brlprinter.esa919, Style_Print.Style_DoubleSided, Style_Print.Style_OneSide)]
        public void ChangePrintStyleSteps(brlprinter model, Style_Print from, Style_Print to)
        {
            // No printer listens on this port. Stepping the style does not need one.
            var pb = new CPrintBrlBook(model, Interlocked.Increment(ref lastPort), 9600);
            Assert.Equal(to, pb.SetPrintStyle(pb.ChangePrintStyle(from)));
        }

        // No printer on the port: not enabled, and ReTry fails.
        [Fact]
        public void PortThatCannotBeOpened()
        {
            var pb = new CPrintBrlBook(brlprinter.esa721, Interlocked.Increment(ref lastPort), 9600);
            Assert.False(pb.Enable);
            Assert.False(pb.ReTry());
        }

        // Page commands at the page's edge print inside the page: a bracket end mark from column 20, a guide line in column 1 or 32.
        [Theory]
        [InlineData(";<(20>", "\u001b\u001bF00                 7\"\\,&3\"\\' (VE<7\r\n")]
        [InlineData(";<G1-10C1>", "\u001b\u001bF07 L\r\n")]
        [InlineData(";<G1-10C32>", "\u001b\u001bF07 L\r\n")]
        public void PageCommandAtThePageEdge(string cmd, string expected)
        {
            Assert.Contains(expected, Print(brlprinter.esa721, Book(32, 22, new[] { cmd, "FIRST" }), Style_Print.Style_OneSide));
        }

        // A 30-cell page condensed on esa300x2a fills the 35 lines that its page code (ESC ESC P F) announces.
        [Theory]
        [InlineData(";<1>")]
        [InlineData(";<,>")]
        public void CondensedNarrowPageHas35Lines(string cmd)
        {
            var p2 = Enumerable.Range(0, 22).Select(k => "P" + k).ToArray();
            var got = Print(brlprinter.esa300x2a, Book(30, 22, new[] { cmd, "FIRST" }, p2), Style_Print.Style_OneSide).Split('\f')[0];
            Assert.StartsWith("\u001b\u001bPF", got);
            // Only the first sheet, before the first form feed, is counted: 35 carriage returns.
            Assert.Equal(35, got.Count(c => c == '\r'));
        }

        // The printer goes away after its port is opened: printing ends without an exception, the port no longer enabled.
        [Fact]
        public void PrinterLostBeforePrinting()
        {
            CPrintBrlBook pb = null;
            // The port is opened while the printer is running. WithPrinters stops it before Print
            // is called.
            WithPrinters(1, p => pb = new CPrintBrlBook(brlprinter.esa721, p[0], 9600));
            Assert.True(pb.Enable);
            Assert.True(pb.SetCopy(Book(32, 22, new[] { "", ",HELLO" }), 1, 1, 1));
            Assert.Null(Record.Exception(() => pb.Print()));
            Assert.False(pb.Enable);
            pb.Exit();
        }
    }
}
