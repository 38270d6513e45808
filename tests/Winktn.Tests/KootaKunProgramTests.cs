/*
 * Runs KootaKun8 as a child process and checks what it prints and saves. Run starts the program
 * through dotnet with the test's arguments, writes the commands to its standard input and closes
 * that input. It returns the exit code, with the output split into lines, each tab-separated field
 * trimmed and joined with '|'. The tests cover a .nab edit that inserts two typed lines and saves
 * to a second file, a .kml book whose reading must ignore extended-dot and back-face marks, and a
 * missing input file.
 */
using System.Diagnostics;
using System.Text;
using Xunit;

namespace Winktn.Tests
{
    public class KootaKunProgramTests
    {
        private static int Run(string input, out string[] output, params string[] args)
        {
            // Standard output is decoded as UTF-8 because the reading column is kana.
            var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
            psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "KootaKun8.dll"));
            foreach (var a in args) psi.ArgumentList.Add(a);
            using var p = Process.Start(psi);
            p.StandardInput.Write(input);
            // Closing standard input marks the end of the command list for the program.
            p.StandardInput.Close();
            // Output is read to the end before WaitForExit, so a full pipe cannot block the child
            // while the test waits; empty lines are dropped, and trimming each field also removes
            // a '\r'.
            output = p.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries)
                .Select(l => string.Join("|", l.Split('\t').Select(s => s.TrimEnd()))).ToArray();
            p.WaitForExit();
            return p.ExitCode;
        }

        [Fact]
        public void EditsPrintsPageWithReadingAndSaves()
        {
            var dir = Directory.CreateTempSubdirectory("kootakun").FullName;
            var inf = Path.Combine(dir, "in.nab");
            var outf = Path.Combine(dir, "out.nab");
            // A header line, then ten page lines, with blank lines written as a single space and
            // CRLF line endings.
            File.WriteAllText(inf, "3210\r\n \r\nABC\r\nKLM\r\n" + string.Concat(Enumerable.Repeat(" \r\n", 7)));

            Assert.Equal(0, Run("CurrentLine 2\nInsertLineInPageWithoutLastLine\nI\nO\n", out var output, inf, outf));

            Assert.Equal(40, output.Length);
            Assert.Equal(new[] { "|", "ABC|あいう", "|", "KLM|なにぬ" }, output.Skip(10).Take(4));
            Assert.Equal(new[] { "|", "ABC|あいう", "I|お", "O|た", "KLM|なにぬ", "|" }, output.Skip(30).Take(6));
            Assert.Equal(new[] { " ", "ABC", "I", "O", "KLM", " ", " ", " ", " ", " " }, File.ReadAllLines(outf).Skip(1));
            Directory.Delete(dir, true);
        }

        // The kana reading comes from the cells alone, not from the extended-dot and back-face marks.
        [Fact]
        public void ReadingIgnoresExtendedDotsAndBackFace()
        {
            var inf = Path.Combine(Directory.CreateTempSubdirectory("kootakun").FullName, "in.kml");
            static string Line(string cells, string extra = "") => "<line cr=on>\n<rightface>\n" + cells + "\n</rightface>\n" + extra + "</line>\n";
            File.WriteAllText(inf, "<kootakun version=\"10\">\n<brlbook filename=\"x\" cells=\"32\" lines=\"10\">\n<page>\n" + Line("")
                + Line("ABC KLM", "<extention>\n B^G\n</extention>\n") + Line("ABC", "<backface>\n B\n</backface>\n")
                + string.Concat(Enumerable.Repeat(Line(""), 7)) + "</page>\n</brlbook>\n</kootakun>\n");

            Assert.Equal(0, Run("CurrentLine 1\n", out var output, inf));

            Assert.Equal(new[] { "あいう　なにぬ", "あいう" }, output.Skip(1).Take(2).Select(l => l.Split('|')[1]));
            Directory.Delete(Path.GetDirectoryName(inf), true);
        }

        [Fact]
        public void UnknownInputFileEndsWithOne()
        {
            // The program is expected to exit with 1 for an input path that the test never
            // creates.
            Assert.Equal(1, Run("", out _, Path.Combine(Path.GetTempPath(), "no-such-kootakun.nab")));
        }
    }
}
