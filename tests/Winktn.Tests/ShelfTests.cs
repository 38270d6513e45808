/*
 * Tests CShelf's loading, saving, merging and reshaping of braille books using small sample files
 * written into a temporary directory for each test instance. Make writes a sample of a requested
 * kind, built from NabPage, BesFile, BesPage and KmlLine. Each test then loads or saves through
 * the shelf and checks the resulting CBook's cells, lines per page, page count and line texts.
 * Book and Line1s build in-memory books and reduce them to one string of first lines, so
 * page-range operations can be checked in one assert. Dispose removes the directory with
 * everything the tests wrote into it.
 */
using System.Text;
using KootaKun8;
using RalveTor;
using Xunit;

namespace Winktn.Tests
{
    public class ShelfTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form (32 hex digits, no hyphens) gives each test instance a directory of
        /// its own, so samples with the same names don't collide.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ShelfTests_" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly CShelf shelf = new CShelf();

        /// <summary>
        /// The delete is recursive, so the figure-sheet subfolders that some tests create go too.
        /// </summary>
        public void Dispose() => Directory.Delete(dir, true);

        /// <summary>
        /// Builds a ten-line CRLF page: the two given lines, then eight lines holding a single
        /// space. For example, NabPage("A", "B") is "A\r\nB" followed by eight "\r\n " and a final
        /// "\r\n".
        /// </summary>
        private static string NabPage(string l0, string l1) => l0 + "\r\n" + l1 + string.Concat(Enumerable.Repeat("\r\n ", 8)) + "\r\n";

        /// <summary>
        /// Fills a header of len spaces, writes the magic, fixed text and pages - 1 right-aligned
        /// in five characters at its start, then appends the body. For example, pages = 2 writes "
        /// 1".
        /// </summary>
        private static byte[] BesFile(string magic, int len, int pages, params byte[] body)
        {
            var h = Enumerable.Repeat((byte)0x20, len).ToArray();
            Encoding.ASCII.GetBytes($"{magic}2026/01/01    3310    {pages - 1,5}").CopyTo(h, 0);
            // Callers pass len 0x401 with this magic, so offset 0x400 exists inside the header.
            if (magic == "%BET400%") h[0x400] = 0xFF;
            return h.Concat(body).ToArray();
        }

        /// <summary>
        /// Prefixes the body with its length plus the two prefix bytes, as a ushort. BesPage(0x0C),
        /// for example, yields a prefix value of 3 followed by 0x0C.
        /// </summary>
        private static byte[] BesPage(params byte[] body) => BitConverter.GetBytes((ushort)(body.Length + 2)).Concat(body).ToArray();

        private static readonly byte[] BesBody = Enumerable.Repeat((byte)0xA0, 28).Concat(new byte[] { 0xDC, 0xA1, 0xFE,
            0xC0, 0xA3, 0xB1, 0xAE, 0xA0, 0xA7, 0xAA, 0xBD, 0xB1, 0x0D, 0xFE, 0x0D, 0xFE, 0xB1, 0xBD, 0xB9, 0xFE, 0x0C }).ToArray();

        /// <summary>
        /// The extention and backface blocks are written only when their argument is non-null.
        /// Every line is marked cr=on.
        /// </summary>
        private static string KmlLine(string rightface, string ext = null, string back = null) => "<line cr=on>\n<rightface>\n" + rightface
            + "\n</rightface>\n" + (ext == null ? "" : "<extention>\n" + ext + "\n</extention>\n")
            + (back == null ? "" : "<backface>\n" + back + "\n</backface>\n") + "</line>\n";

        // Writes a small sample file of the given kind, as formats.md lays it out.
        private string Make(string ext, string stem = null)
        {
            // Without a stem, the name is the extension without its dot, so Make(".nab") writes
            // "nab.nab". The stem also fixes the name of the "<stem>_Edel" folder that later tests
            // fill.
            var f = Path.Combine(dir, (stem ?? ext.Substring(1)) + ext);
            switch (ext)
            {
                case ".nab":
                case ".bse":
                    // .nab and .bse share this text: a "3210" line, then two ten-line pages whose
                    // line index 1 holds ",NAB TEST" and "END".
                    File.WriteAllText(f, "3210\r\n" + NabPage("                            #A", ",NAB TEST") + NabPage("=#B;L=", "END"));
                    // Only .nab gets a .gnb companion with the same stem. Of the two
                    // text-identical formats, the tests expect only .nab to load extended dots on
                    // page 1 and a reversed page 2.
                    if (ext == ".nab") File.WriteAllBytes(Path.ChangeExtension(f, ".gnb"), new byte[] { 2, 0, 0x20, 0xE4, 0, 0, 0, 0, 0, 0, 0 });
                    break;
                case ".kml":
                    // A single page declared with 10 lines: two written lines plus eight empty
                    // ones, the second carrying extension and backface text.
                    File.WriteAllText(f, "<kootakun version=\"10\">\n<brlbook filename=\"x\" cells=\"32\" lines=\"10\">\n<page>\n" + KmlLine("  #A")
                        + KmlLine(",KML TEST", " B^G", " AC") + string.Concat(Enumerable.Repeat(KmlLine(""), 8)) + "</page>\n</brlbook>\n</kootakun>\n");
                    break;
                case ".bes":
                    File.WriteAllBytes(f, BesFile("%BET400%", 0x401, 1, BesPage(BesBody)));
                    break;
                case ".bet":
                    // The header is 512 bytes and counts two pages. The body follows directly,
                    // without BesPage length prefixes.
                    File.WriteAllBytes(f, BesFile("%BET200%", 512, 2, 0xFD, 0xA0, 0xA0, 0xDC, 0xA1, 0xFE, 0xB9, 0xB5, 0xAE, 0x0D, 0xFE, 0x0C,
                        0xFD, 0xA0, 0xA0, 0xDC, 0xA3, 0xFE, 0x1A));
                    break;
                case ".brl":
                    File.WriteAllText(f, ",BRL TEST\r\n\r\nSECOND\r\n");
                    break;
                case ".edl":
                    // The three text lines that GetEdelForEdlFile is expected to return unchanged.
                    File.WriteAllText(f, "EDELB5,30,53\r\n1ADADAJAJ\r\n2AJAJBABA\r\n");
                    break;
            }
            // An extension with no case writes nothing, but its path is still returned.
            return f;
        }

        /// <summary>
        /// Each row gives the expected lines per page, the page count, line index 1 of page 1, and
        /// its extended dots and back face. Null means the format yields none there.
        /// </summary>
        [Theory]
        [InlineData(".nab", 10, 2, ",NAB TEST", " B^G", null)]
        [InlineData(".bse", 10, 2, ",NAB TEST", null, null)]
        [InlineData(".kml", 10, 1, ",KML TEST", " B^G", " KM")]
        [InlineData(".bes", 10, 1, ",BES LINE", null, null)]
        [InlineData(".bet", 10, 2, "DOS", null, null)]
        [InlineData(".brl", 22, 1, ",BRL TEST", null, null)]
        public void LoadBrailleFile_ReadsEachFormat(string ext, int lines, int pages, string line1, string dots, string back)
        {
            var f = Make(ext);
            var cbk = shelf.LoadBrailleFile(f);
            // Tuples compare element by element, so one assert checks all three sizes. Every
            // format is expected to load as 32 cells.
            Assert.Equal((32, lines, pages), (cbk.Cell, cbk.Line, cbk.Page));
            Assert.Equal(line1, cbk.GetBrlLine(1, 1).TrimEnd());
            // The ?. turns a missing dots line into null, matching the null rows.
            Assert.Equal(dots, cbk.NthPage(1).GetExtendedDotsLine(1)?.TrimEnd());
            Assert.Equal(back, cbk.NthPage(1).GetBackFaceLine(1)?.TrimEnd());
            Assert.Equal(f, cbk.FileName);
        }

        [Fact]
        public void LoadBrailleFile_NabReadsReversePageAndEdelSheets()
        {
            var f = Make(".nab");
            // Figure sheets for page 2 of nab.nab are looked up as nab_Edel/nab_Edel002_1.edl: the
            // stem, a three-digit page number and a sheet number.
            Directory.CreateDirectory(Path.Combine(dir, "nab_Edel"));
            File.WriteAllText(Path.Combine(dir, "nab_Edel", "nab_Edel002_1.edl"), "EDELB5,30,53\r\n1ADADAJAJ\r\n2AJAJBABA\r\n");
            var cbk = shelf.LoadBrailleFile(f);
            Assert.Equal(new[] { false, true }, new[] { cbk.PageReverse(1), cbk.PageReverse(2) });
            // Only page 2 of the range 1..2 has a sheet.
            Assert.Equal(new List<int> { 2 }, cbk.AllEdelPageList(1, 2));
            Assert.Equal(new[] { "EDELB5,30,53", "1ADADAJAJ", "2AJAJBABA" }, cbk.GetEdelForEdlFile(2));
        }

        [Fact]
        public void LoadBrailleFile_ReadsBesLineAndPageEnds()
        {
            var cbk = shelf.LoadBrailleFile(Make(".bes"));
            // Line index 0 is readable and holds the first line of the sample.
            Assert.Equal("#A", cbk.GetBrlLine(1, 0).Trim());
            Assert.Equal((true, false, "END"), (cbk.LineCR(1, 1), cbk.LineCR(1, 3), cbk.GetBrlLine(1, 3).TrimEnd()));
            Assert.True(cbk.PageFF(1));
        }

        [Fact]
        public void LoadBrailleFile_EdlGivesOneFigurePage()
        {
            var cbk = shelf.LoadBrailleFile(Make(".edl"));
            // An .edl loads as a single 32-cell, 22-line page that holds the figure.
            Assert.Equal((32, 22, 1), (cbk.Cell, cbk.Line, cbk.Page));
            Assert.Equal(new[] { "EDELB5,30,53", "1ADADAJAJ", "2AJAJBABA" }, cbk.GetEdelForEdlFile(1));
        }

        [Theory]
        [InlineData(".nab", " B^G")]
        [InlineData(".bse", null)]
        [InlineData(".kml", " B^G")]
        [InlineData(".brl", null)]
        public void SaveBrailleFile_LoadsBack(string ext, string dots)
        {
            // One page from the constructor plus AddPage makes two. SetLineString takes page, then
            // line.
            var cbk = new CBook(32, 22, 1);
            cbk.AddPage();
            cbk.SetLineString(1, 1, ",SAVE TEST");
            cbk.SetLineString(2, 3, "PAGE TWO");
            cbk.NthPage(1).SetInterLine(1, " B^G");
            var f = Path.Combine(dir, "saved" + ext);
            Assert.True(shelf.SaveBrailleFile(cbk, f));
            var back = shelf.LoadBrailleFile(f);
            Assert.Equal((32, 22, 2), (back.Cell, back.Line, back.Page));
            Assert.Equal(",SAVE TEST", back.GetBrlLine(1, 1).TrimEnd());
            Assert.Equal("PAGE TWO", back.GetBrlLine(2, 3).TrimEnd());
            Assert.Equal(dots, back.NthPage(1).GetExtendedDotsLine(1)?.TrimEnd());
        }

        /// <summary>
        /// The 32-cell formats report the cell count without a full load. The .kml and .brl rows
        /// expect 0.
        /// </summary>
        [Theory]
        [InlineData(".nab", 32)]
        [InlineData(".bse", 32)]
        [InlineData(".bes", 32)]
        [InlineData(".bet", 32)]
        [InlineData(".edl", 32)]
        [InlineData(".kml", 0)]
        [InlineData(".brl", 0)]
        public void CellsOfBook_ReadsEachKind(string ext, int cells)
        {
            Assert.Equal(cells, shelf.CellsOfBook(Make(ext)));
        }

        [Fact]
        public void CellsOfBook_MissingFileIsMinusOne()
        {
            // A path that does not exist gives -1, not an exception.
            Assert.Equal(-1, shelf.CellsOfBook(Path.Combine(dir, "none.nab")));
        }

        private static CBook Book(int lines, params string[] line1)
        {
            var cbk = new CBook(32, lines, 1);
            for (int pg = 1; pg <= line1.Length; pg++)
            {
                if (pg > 1) cbk.AddPage();
                cbk.SetLineString(pg, 1, line1[pg - 1]);
            }
            return cbk;
        }

        /// <summary>
        /// Book(22, "A1", "B2") gives "A1 B2".
        /// </summary>
        private static string Line1s(CBook cbk) => string.Join(" ", Enumerable.Range(1, cbk.Page).Select(pg => cbk.GetBrlLine(pg, 1).Trim()));

        [Theory]
        [InlineData(".nab", "NAB TEST END NAB TEST END", " B^G")]
        [InlineData(".bes", "NAB TEST END BES LINE", null)]
        [InlineData(".kml", "NAB TEST END KML TEST", " B^G")]
        public void LoadPlusBrailleFile_AppendsPages(string ext, string line1s, string dots)
        {
            // The base book has two pages, so page 3 is the first appended page. Appending .bes
            // adds one page, giving "NAB TEST END BES LINE".
            var cbk = shelf.LoadBrailleFile(Make(".nab", "first"));
            Assert.True(shelf.LoadPlusBrailleFile(cbk, Make(ext, "plus")));
            // Commas are dropped, so ",NAB TEST" compares as "NAB TEST".
            Assert.Equal(line1s, Line1s(cbk).Replace(",", ""));
            Assert.Equal(dots, cbk.NthPage(3).GetExtendedDotsLine(1)?.TrimEnd());
        }

        // Appending a .nab takes each page's figure sheets 1, 2 ... as loading it alone does.
        [Fact]
        public void LoadPlusBrailleFile_NabTakesEveryFigureSheet()
        {
            var cbk = shelf.LoadBrailleFile(Make(".nab", "first"));
            Directory.CreateDirectory(Path.Combine(dir, "plus_Edel"));
            // Sheets 1 and 2 belong to page 1 of plus.nab, which becomes page 3 after appending to
            // the two-page book.
            foreach (var sheet in new[] { 1, 2 }) File.WriteAllText(Path.Combine(dir, "plus_Edel", $"plus_Edel001_{sheet}.edl"), "EDELB5,30,53\r\n1ADADAJAJ\r\n2AJAJBABA\r\n");
            Assert.True(shelf.LoadPlusBrailleFile(cbk, Make(".nab", "plus")));
            // Reading sheet 2 of page 3 checks that the second sheet was taken too, with its page
            // number shifted.
            Assert.Equal(new[] { "EDELB5,30,53", "1ADADAJAJ", "2AJAJBABA" }, cbk.GetEdelForEdlFile(3, 2));
        }

        [Fact]
        public void SaveBrailleFile_NabOfFewerThanTenLines()
        {
            var f = Path.Combine(dir, "nine.nab");
            // Nine lines per page must survive saving and reloading.
            Assert.True(shelf.SaveBrailleFile(Book(9, "NINE"), f));
            var back = shelf.LoadBrailleFile(f);
            Assert.Equal((32, 9, "NINE"), (back.Cell, back.Line, back.GetBrlLine(1, 1).Trim()));
        }

        [Fact]
        public void LoadBrailleFile_BesEmptyPageIsFormFeed()
        {
            var f = Path.Combine(dir, "empty.bes");
            // The second page body is the single byte 0x0C, with a BesPage prefix of 3.
            File.WriteAllBytes(f, BesFile("%BET400%", 0x401, 2, BesPage(BesBody).Concat(BesPage(0x0C)).ToArray()));
            var cbk = shelf.LoadBrailleFile(f);
            Assert.Equal(2, cbk.Page);
            Assert.True(cbk.PageFF(2));
        }

        [Fact]
        public void AddBook_AppendsPageRange()
        {
            // Pages 2 to 3 of the source are appended after A1.
            Assert.Equal("A1 B2 B3", Line1s(shelf.AddBook(Book(22, "A1"), Book(22, "B1", "B2", "B3"), 2, 3)));
        }

        [Fact]
        public void SubBook_TakesPageRange()
        {
            // The range 2..3 is inclusive at both ends.
            Assert.Equal("B2 B3", Line1s(shelf.SubBook(Book(22, "B1", "B2", "B3"), 2, 3)));
        }

        [Fact]
        public void InsertBook_InsertsBeforeCurrentPage()
        {
            // Source page 2 goes in before page 2 of the target, pushing A2 to page 3.
            Assert.Equal("A1 B2 A2", Line1s(shelf.InsertBook(Book(22, "A1", "A2"), 2, Book(22, "B1", "B2"), 2, 2)));
        }

        [Fact]
        public void ChangeLine_ReflowsLinesToNewPageLength()
        {
            var cbk = Book(22);
            // Twenty-one filled lines do not fit in pages of 18, so the reflow needs a second
            // page. The asserts fix where L17, L18 and L21 land.
            for (int ln = 1; ln < 22; ln++) cbk.SetLineString(1, ln, "L" + ln);
            var nb = shelf.ChangeLine(cbk, 18);
            Assert.Equal((18, 2), (nb.Line, nb.Page));
            Assert.Equal(("L17", "L18", "L21"), (nb.GetBrlLine(1, 17).Trim(), nb.GetBrlLine(2, 1).Trim(), nb.GetBrlLine(2, 4).Trim()));
        }

        [Fact]
        public void ChangeLineToDeleteBottomLines_CutsEachPage()
        {
            var cbk = Book(22, "ONE", "TWO");
            cbk.SetLineString(2, 19, "KEEP");
            cbk.SetLineString(2, 21, "DROP");
            var nb = shelf.ChangeLineToDeleteBottomLines(cbk, 20);
            Assert.Equal((20, 2, 20), (nb.Line, nb.Page, nb.PageLine(2)));
            Assert.Equal(("TWO", "KEEP"), (nb.GetBrlLine(2, 1).Trim(), nb.GetBrlLine(2, 19).Trim()));
        }

        [Fact]
        public void SaveEdelPage_LoadEdelFile_RoundTrip()
        {
            var cbk = shelf.LoadBrailleFile(Make(".edl"));
            var f = Path.Combine(dir, "page.edl");
            Assert.True(shelf.SaveEdelPage(cbk, 1, f));
            var other = Book(22, "TEXT");
            // A book whose page holds text but no figure is expected to report failure.
            Assert.False(shelf.SaveEdelPage(other, 1, Path.Combine(dir, "none.edl")));
            Assert.True(shelf.LoadEdelFile(other, 1, f));
            // The sheet loaded into the other book must equal the one saved from the .edl book.
            Assert.Equal(cbk.GetEdelForEdlFile(1), other.GetEdelForEdlFile(1));
        }

        [Fact]
        public void RunEdel_ReloadsFigureEditedByEditor()
        {
            // Climbs the parent directories from the test output folder to the one holding
            // stubs/edel-editor.
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "edel-editor"))) root = Path.GetDirectoryName(root);
            var cbk = shelf.LoadBrailleFile(Make(".edl"));
            Assert.True(shelf.RunEdel(cbk, 1, Path.Combine(root, "stubs", "edel-editor"), dir));
            // The expected sheet is the original three lines plus one more, which can only come
            // from the editor run being read back.
            Assert.Equal(new[] { "EDELB5,30,53", "1ADADAJAJ", "2AJAJBABA", "1ADADBAADBABAADBAADAD" }, cbk.GetEdelForEdlFile(1));
        }

        // .bes files that still load: a header counting one page more than the file holds, a line feed (no BES code) after a line end.
        [Theory]
        [InlineData(2, new byte[] { 0xA1, 0xA3, 0x0D, 0xFE, 0xA1, 0x0D, 0x0C })]
        [InlineData(1, new byte[] { 0xA1, 0xA3, 0x0D, 0x0A, 0xFE, 0xA1, 0x0D, 0x0C })]
        public async Task LoadBrailleFile_BesOddFileStillLoads(int pages, byte[] body)
        {
            var f = Path.Combine(dir, "odd.bes");
            File.WriteAllBytes(f, BesFile("%BET400%", 0x401, pages, BesPage(body)));
            // The load runs on a worker task, and the three-second race fails the test instead of
            // letting a load that never returns hang the run.
            var load = Task.Run(() => shelf.LoadBrailleFile(f));
            Assert.True(await Task.WhenAny(load, Task.Delay(TimeSpan.FromSeconds(3))) == load, "LoadBrailleFile does not return");
            var cbk = await load;
            Assert.Equal(("AB", "A"), (cbk.GetBrlLine(1, 0).TrimEnd(), cbk.GetBrlLine(1, 1).TrimEnd()));
        }

        [Fact]
        public void SavedNabKeepsAnEmptyFigureSheetAndTheDotsOfA30CellBook()
        {
            var cbk = new CBook(30, 22, 1);
            cbk.SetLineString(1, 1, "ONE");
            cbk.NthPage(1).SetInterLine(1, " B^G");
            cbk.NthPage(1).SetInterLine(2, "GG");
            // An empty CEdel stands as page 1's figure sheet. The assert below expects it to come
            // back as the single line "EDELB5,0,0".
            cbk.AddEdel(1, new CEdel());
            var f = Path.Combine(dir, "narrow.nab");
            Assert.True(shelf.SaveBrailleFile(cbk, f));
            var back = shelf.LoadBrailleFile(f);
            // Both dots lines must survive in a book of 30 cells rather than 32.
            Assert.Equal((" B^G", "GG"), (back.NthPage(1).GetExtendedDotsLine(1)?.TrimEnd(), back.NthPage(1).GetExtendedDotsLine(2)?.TrimEnd()));
            Assert.Equal(new[] { "EDELB5,0,0" }, back.GetEdelForEdlFile(1));
        }
    }
}
