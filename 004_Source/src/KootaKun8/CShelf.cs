/*
 * Loads braille books from several file types into CBook objects, choosing the reader by file
 * extension, and can also append a file's pages to a book that is already open, save a book back
 * out, copy, join or insert page ranges, change the number of lines per page, and run an external
 * editor on one page's edl data. Most text readers follow one pattern: read lines in code page
 * 932, take cells and lines per page from a header, then pour each following line into rows page
 * by page with a line step of 33, or 42 for 18-line pages. The class holds no state of its own;
 * all state lives in the CBook passed in or returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Diagnostics;
using RalveTor;

namespace KootaKun8
{
    public class CShelf
    {
        /// <summary>
        /// Runs once before the class is first used. It registers the code-page provider so that
        /// every later Encoding.GetEncoding(932) call resolves, which .NET Core cannot do without
        /// it.
        /// </summary>
        static CShelf()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public CShelf()
        {
        }

        /// <summary>
        /// Writes the page's first edl data to ktnedel.edl under CalvifenPath and opens it in an
        /// editor, blocking until the editor exits. It reloads the page's edl only if the file's
        /// write time has changed. Returns false only when the page has no edl data to write, and
        /// then no editor is started.
        /// </summary>
        public bool RunEdel(CBook cbk, int page, string EdelPath, string CalvifenPath)
        {
            var fpath = System.IO.Path.Combine(CalvifenPath, "ktnedel.edl");
            if (!SaveEdelPage(cbk, page, fpath)) return false;
            // This write time is compared with the one read after the editor closes. If the user
            // closes without saving, the times match and the page keeps its current edl data.
            var dt = System.IO.File.GetLastWriteTime(fpath);

            var str = "%SystemRoot%\\system32\\notepad.exe";
            var fname = string.IsNullOrEmpty(EdelPath) ? System.Environment.ExpandEnvironmentVariables(str) : EdelPath;
            // An EdelPath that points to a missing file also falls back to Notepad, so some editor
            // is always launched.
            if (!System.IO.File.Exists(fname)) fname = System.Environment.ExpandEnvironmentVariables(str);

            var p = new ProcessStartInfo();
            p.FileName = fname;
            p.Arguments = fpath;
            using (Process proc = Process.Start(p))
            {
                proc.WaitForExit();
            }
            var dt1 = System.IO.File.GetLastWriteTime(fpath);
            if (dt != dt1)
            {
                // Clears the page's existing edl data before the edited file is read back through
                // the public LoadEdelFile overload.
                cbk.NthPage(page).DeleteEdel();
                LoadEdelFile(cbk, page, fpath);
            }
            return true;
        }

        //拡張版対応
        public bool LoadPlusBrailleFile(CBook cbk, string fname)
        {
            // Dispatches on the extension to append a file to cbk. .nab and .bse share one reader,
            // and so do .bes and .bet. .brl, .edl and any other extension return false and leave
            // the book untouched.
            bool plus = false;
            if (fname.ToLower().EndsWith(".nab"))
            {
                plus = LoadPlusNabFile(cbk, fname);
            }
            if (fname.ToLower().EndsWith(".bse"))    //BSEEDITOR
            {
                plus = LoadPlusNabFile(cbk, fname);
            }
            if (fname.ToLower().EndsWith(".kml"))
            {
                plus = LoadPlusCalvifenFile(cbk, fname);
            }
            if (fname.ToLower().EndsWith(".bes"))
            {
                plus = LoadPlusBesFile(cbk, fname);
            }
            if (fname.ToLower().EndsWith(".bet"))
            {
                plus = LoadPlusBesFile(cbk, fname);
            }
            return plus;
        }

        /// <summary>
        /// Reads only enough of a file to report cells per line, without building a book. Returns
        /// -1 for a blank name, a missing file or an unusable header, and 0 for an extension it
        /// does not recognise.
        /// </summary>
        public Int32 CellsOfBook(string fname)
        {
            if (string.IsNullOrWhiteSpace(fname)) return (-1);
            if (!System.IO.File.Exists(fname)) return (-1);
            string s = fname.ToLower();
            if (s.EndsWith(".nab") || s.EndsWith(".bse"))
            {
                // Only the first line, the header, is decoded here; CNabFile parses cells from it.
                CNabFile nabFile = new CNabFile(System.IO.File.ReadLines(fname, System.Text.Encoding.GetEncoding(932)).First());
                Int32 cells = nabFile.cell();
                if (cells > 0) return cells;
                return (-1);
            }
            else if (s.EndsWith(".bes") || s.EndsWith(".bet"))
            {
                CWinBes_Base bes = (new CWinBes(fname)).WinBes;
                if (bes == null) return (-1);
                Int32 cells = bes.Cell();
                if (cells > 0) return cells;
                return (-1);
            }
            else if (s.EndsWith(".edl"))
            {
                var s1 = System.IO.File.ReadLines(fname, System.Text.Encoding.GetEncoding(932)).First();
                // EDELA4 is tested first, so a header containing both markers reports 40.
                if (s1.Contains("EDELA4")) return 40;
                else if (s1.Contains("EDELB5")) return 32;
                return (-1);
            }
            return 0;
        }


        //新しい本データを作成
        public CBook LoadBrailleFile(string fname, bool bfname = false)
        {
            // Returns a new book, or null for an unknown extension or a failed read. bfname is
            // passed only to the kml reader.
            string s = fname.ToLower();
            CBook cbk = null;
            if (s.EndsWith(".nab"))
            {
                cbk = LoadNabFile(fname);
            }
            if (s.EndsWith(".bse"))    //BSEEDITOR
            {
                cbk = LoadNabFile(fname);
            }
            if (s.EndsWith(".kml"))
            {
                cbk = LoadCalvifenFile(fname, bfname);
            }
            if (s.EndsWith(".bes"))
            {
                cbk = LoadBesFile(fname);
            }
            if (s.EndsWith(".bet"))
            {
                cbk = LoadBesFile(fname);
            }
            if (s.EndsWith(".brl"))
            {
                cbk = LoadBrlFile(fname);
            }
            // FileName is set before the .edl branch, so a book built from an .edl file leaves
            // here with a FileName that this method has not set.
            if (cbk != null) cbk.FileName = fname;
            if (s.EndsWith(".edl"))
            {
                cbk = LoadEdelFile(fname);
            }
            return cbk;
        }

        /// <summary>
        /// A .brl file has no header, so the book is fixed at 32 cells by 22 lines.
        /// </summary>
        public CBook LoadBrlFile(string fname)
        {
            CBook cbknew = null;
            if (!System.IO.File.Exists(fname)) return cbknew;
            List<string> ls = new List<string>();
            try
            {
                foreach (string s in System.IO.File.ReadLines(fname, System.Text.Encoding.GetEncoding(932)))
                {
                    // Any character outside 0x20–0x7f becomes a space. A read error returns null.
                    ls.Add(new string(s.Select(c => (char)(c >= 0x20 && c <= 0x7f ? c : 0x20)).ToArray()));
                }
            }
            catch
            {
                return null;
            }
            int cells = 32;
            int lines = 22;
            cbknew = new CBook(cells, lines, 1);
            int nLines = 33;
            // Because lines is fixed at 22 just above, nLines stays 33 in this reader.
            if (lines == 18) nLines = 42;  //42, 56, 66  ok、but 70全点には対応していません。
            // Rows start at 1 and wrap back to 1 when ln reaches 22, so each page fills rows 1–21
            // and row 0 is never set. For example, 42 non-empty lines fill rows 1–21 of page 1 and
            // rows 1–21 of page 2.
            int pg = 0, ln = 1;
            foreach (string s1 in ls)
            {
                // Empty lines are skipped entirely and do not take up a row.
                if (!string.IsNullOrEmpty(s1))
                {
                    // The constructor already creates page 1, so AddPage is called only from the
                    // second page on.
                    if (ln == 1) { if ((pg += 1) > 1) cbknew.AddPage(); }
                    cbknew.SetLineString(pg, ln, s1);
                    cbknew.SetLineStep(pg, ln++, nLines);
                    if (ln == lines) ln = 1;
                }
            }
            cbknew.FileName = fname;
            return cbknew;
        }

        /// <summary>
        /// Builds a book from a .nab or .bse file. For .nab files it then applies a companion .gnb
        /// file and any edl files in the book's edl folder. Returns null if the file is missing or
        /// cannot be read.
        /// </summary>
        public CBook LoadNabFile(string fname)
        {
            CBook cbknew = null;
            if (!System.IO.File.Exists(fname)) return cbknew;
            List<string> ls = new List<string>();
            try
            {
                bool fl = false;
                foreach (string s in System.IO.File.ReadLines(fname, System.Text.Encoding.GetEncoding(932)))
                {
                    if (fl)
                    {
                        // The first line is kept as it is, as the header. In later lines, only
                        // characters 0x20–0x5f survive and all others become spaces; for example,
                        // 'a' (0x61) turns into a space.
                        ls.Add(new string(s.Select(c => (char)(c >= 0x20 && c < 0x60 ? c & 0x7f : 0x20)).ToArray()));
                    }
                    else
                    {
                        fl = true;
                        ls.Add(s);
                    }
                }
            }
            catch
            {
                return null;
            }
            CNabFile nabFile = new CNabFile(ls.First());
            int cells = nabFile.cell();
            int lines = nabFile.line();
            cbknew = new CBook(cells, lines, 1);
            int nLines = 33;
            if (lines == 18) nLines = 42;  //42, 56, 66  ok、but 70全点には対応していません。
            List<char> lchar = new List<char>();
            // Unlike the .brl reader, rows start at 0 here, so every page takes exactly `lines`
            // file lines, blank ones included.
            int pg = 0, ln = 0;
            foreach (string xs in ls.Skip(1))
            {
                if (ln == 0)
                {
                    if ((pg += 1) > 1) cbknew.AddPage();
                    int y1 = xs.IndexOf("=#");
                    int y2 = xs.IndexOf("L=");
                    // In the first row of a page, if "=#" appears before "L=" and "L=" is not at
                    // position 0, the page is marked as reversed.
                    if (y1 >= 0 && y2 > 0 && y1 < y2) cbknew.PageReverse(pg, true);
                }
                lchar.Clear();
                lchar.AddRange(xs);
                while (lchar.Count() < cells) lchar.Add(' ');
                cbknew.SetLineString(pg, ln, new string(lchar.ToArray()));
                cbknew.SetLineStep(pg, ln++, nLines);
                if (ln == lines) ln = 0;
            }
            cbknew.FileName = fname;
            // .bse files stop here, with no .gnb or edl processing.
            if (!fname.ToLower().EndsWith(".nab")) return cbknew;
            //gnb読み込み改ページ時にリセット処理
            string s1 = System.IO.Path.ChangeExtension(fname, ".gnb");
            try
            {
                if (System.IO.File.Exists(s1))
                {
                    byte[] gb = System.IO.File.ReadAllBytes(s1);
                    // The .gnb bytes are cut into records of Cell/4+3 bytes each; a 32-cell book
                    // gives 11-byte records. A trailing partial record is ignored.
                    int c1 = cbknew.Cell / 4 + 3;
                    List<byte> lb = new List<byte>();
                    foreach (byte b in gb)
                    {
                        lb.Add(b);
                        // Offset 0 because the records belong to a freshly built book.
                        if (lb.Count() == c1) { cbknew.SetInterLineFromGnb(lb.ToArray(), 0); lb.Clear(); }
                    }
                }
            }
            catch
            {
                // If reading the .gnb file fails, the book is returned with no edl data loaded.
                return cbknew;
            }
            //拡張editahon.edl
            if (!System.IO.Directory.Exists(cbknew.GetEdelFolderName())) return (cbknew);
            for (int cnt = 1; cnt <= cbknew.MaxPage(); cnt++)
            {
                // Each page loads its own edl files, numbered by the same page number.
                LoadEdelFile(cbknew, cnt, cnt);
            }
            return cbknew;
        }

        //読み込んだ本の行文字数が異なる時は失敗する。
        public bool LoadPlusNabFile(CBook cbk, string fname)
        {
            if (!System.IO.File.Exists(fname)) return false;
            List<string> ls = new List<string>();
            bool fl = false;
            foreach (string s in System.IO.File.ReadLines(fname, System.Text.Encoding.GetEncoding(932)))
            {
                if (fl)
                {
                    // This mapping keeps 0x20–0x7f, which is wider than the 0x20–0x5f that
                    // LoadNabFile keeps.
                    ls.Add(new string(s.Select(c => (char)(c >= 0x20 && c <= 0x7f ? c : 0x20)).ToArray()));
                }
                else
                {
                    fl = true;
                    ls.Add(s);
                }
            }
            CNabFile nabFile = new CNabFile(ls.First());
            int cells = nabFile.cell();
            int lines = nabFile.line();
            // Cell width and line count must match the open book, or nothing is added.
            if (cbk.Cell != cells || cbk.Line != lines) return false;

            // endpg is the last existing page, and each new page lands at endpg + pg.
            int endpg = cbk.MaxPage();
            int nLines = 33;
            if (lines == 18) nLines = 42;  //42, 56, 66  ok、but 70全点には対応していません。
            List<char> lchar = new List<char>();
            int pg = 0, ln = 0;
            foreach (string xs in ls.Skip(1))
            {
                if (ln == 0)
                {
                    pg += 1;
                    // AddPage is called for every page of the file, because the target book
                    // already holds its own pages.
                    cbk.AddPage();
                    int y1 = xs.IndexOf("=#");
                    int y2 = xs.IndexOf("L=");
                    if (y1 >= 0 && y2 > 0 && y1 < y2) cbk.PageReverse(endpg + pg, true);
                }
                lchar.Clear();
                lchar.AddRange(xs);
                while (lchar.Count() < cells) lchar.Add(' ');
                cbk.SetLineString(endpg + pg, ln, new string(lchar.ToArray()));
                cbk.SetLineStep(endpg + pg, ln++, nLines);
                if (ln == lines) ln = 0;
            }
            // The book's FileName now names the appended file.
            cbk.FileName = fname;
            if (!fname.ToLower().EndsWith(".nab")) return true;
            //gnb読み込み改ページ時にリセット
            string s1 = System.IO.Path.ChangeExtension(fname, ".gnb");
            if (System.IO.File.Exists(s1))
            {
                byte[] gb = System.IO.File.ReadAllBytes(s1);
                int c1 = cbk.Cell / 4 + 3;
                List<byte> lb = new List<byte>();
                foreach (byte b in gb)
                {
                    lb.Add(b);
                    // The offset endpg places the .gnb records on the appended pages rather than
                    // the original ones.
                    if (lb.Count() == c1) { cbk.SetInterLineFromGnb(lb.ToArray(), endpg); lb.Clear(); }
                }
            }
            //拡張editahon.edl
            if (!System.IO.Directory.Exists(cbk.GetEdelFolderName(fname))) return (true);
            for (int cnt = endpg + 1; cnt <= cbk.MaxPage(); cnt++)
            {
                // cnt - endpg turns a book page back into the page number inside the appended
                // file; with 5 existing pages, book page 6 reads the edl files of file page 1.
                LoadEdelFile(cbk, cnt, cnt - endpg);
            }
            return (true);
        }

        /// <summary>
        /// Builds a book from a .bes or .bet file through CWinBes. Returns null if parsing gives
        /// nothing or reports no pages.
        /// </summary>
        public CBook LoadBesFile(string fname)
        {
            CBook cbknew = null;
            var bes = (new CWinBes(fname)).WinBes;
            if (bes == null) return cbknew;
            int cells = bes.Cell();
            int lines = bes.Line();
            int pages = bes.Page();
            if (pages < 1) return cbknew;
            cbknew = new CBook(cells, lines, 1);
            int nLines = 33;
            if (lines == 18) nLines = 42;  //42, 56, 66  ok、but 70全点には対応していません。
            int pg = 0, ln = 0;
            // pg runs from 1 to pages. Each page's lines come from BesBrlInPage, and each line
            // carries its own CR flag and FF flag.
            while ((pg += 1) <= pages)
            {
                if (pg > 1) cbknew.AddPage();
                // Rows restart at 0 on every page, because page breaks come from the file rather
                // than from counting rows.
                ln = 0;
                foreach (BesLine bs in bes.BesBrlInPage(pg))
                {
                    if (ln == 0)
                    {
                        int y1 = bs.Line.IndexOf("=#");
                        int y2 = bs.Line.IndexOf("L=");
                        if (y1 >= 0 && y2 > 0 && y1 < y2) cbknew.PageReverse(pg, true);
                    }
                    cbknew.SetLineString(pg, ln, bs.Line);
                    cbknew.SetLineStep(pg, ln, nLines);
                    cbknew.LineCR(pg, ln++, bs.CR);
                    cbknew.PageFF(pg, bs.FF);
                }
            }
            cbknew.FileName = fname;
            return cbknew;
        }

        //読み込んだ本の行文字数が異なる時は失敗する。
        public bool LoadPlusBesFile(CBook cbk, string fname)
        {
            if (!fname.ToLower().EndsWith(".bes") && !fname.ToLower().EndsWith(".bet")) return false; ;
            var bes = (new CWinBes(fname)).WinBes;
            if (bes == null) return false;
            int cells = bes.Cell();
            int lines = bes.Line();
            int pages = bes.Page();
            if (pages < 1) return false;
            if (cbk.Cell != cells || cbk.Line != lines) return false;

            int endpg = cbk.MaxPage();
            int nLines = 33;
            if (lines == 18) nLines = 42;  //42, 56, 66  ok、but 70全点には対応していません。
            int pg = 0, ln = 0;
            while ((pg += 1) <= pages)
            {
                cbk.AddPage();
                ln = 0;
                foreach (BesLine bs in bes.BesBrlInPage(pg))
                {
                    if (ln == 0)
                    {
                        int y1 = bs.Line.IndexOf("=#");
                        int y2 = bs.Line.IndexOf("L=");
                        if (y1 >= 0 && y2 > 0 && y1 < y2) cbk.PageReverse(pg + endpg, true);
                    }
                    cbk.SetLineString(pg + endpg, ln, bs.Line);
                    cbk.SetLineStep(pg + endpg, ln, nLines);
                    cbk.LineCR(pg + endpg, ln++, bs.CR);
                    cbk.PageFF(pg + endpg, bs.FF);
                }
            }
            cbk.FileName = fname;
            return true;
        }

        /// <summary>
        /// Appends pages strpg..endpg of Pcbk to cbk. A null Pcbk, a bad range or a size mismatch
        /// returns cbk unchanged. When cbk is empty, a new book is created instead, so callers must
        /// use the return value.
        /// </summary>
        public CBook AddBook(CBook cbk, CBook Pcbk, int strpg, int endpg)
        {
            if (Pcbk == null) return cbk;
            if (strpg < 1 || endpg > Pcbk.MaxPage() || endpg < strpg) return cbk;
            if (!cbk.IsEmptyBook())
            {
                if (cbk.Cell != Pcbk.Cell || cbk.Line != Pcbk.Line) return cbk;
                int c = cbk.MaxPage();
                for (int i = strpg; i <= endpg; i++)
                {
                    cbk.AddPage();
                    cbk.CopyPage(++c, Pcbk.ClonePage(i));
                }
            }
            else
            {
                cbk = new CBook(Pcbk.Cell, Pcbk.Line, 1);
                int c = cbk.MaxPage();
                // c starts at the new book's single page, so the first copied page overwrites page
                // 1 and AddPage runs only after that. For strpg 3 and endpg 5: page 3 goes to 1,
                // then page 4 to a new page 2, then page 5 to a new page 3.
                for (int i = strpg; i <= endpg; i++)
                {
                    if (c > cbk.MaxPage()) cbk.AddPage();
                    cbk.CopyPage(c++, Pcbk.ClonePage(i));
                }
            }
            return cbk;
        }

        /// <summary>
        /// Copies pages strpg..endpg into a new book of the same size. Returns null for a null
        /// source or a bad range.
        /// </summary>
        public CBook SubBook(CBook Pcbk, int strpg, int endpg)
        {
            CBook cbk = null;
            if (Pcbk == null) return cbk;
            if (strpg < 1 || endpg > Pcbk.MaxPage() || endpg < strpg) return cbk;
            cbk = new CBook(Pcbk.Cell, Pcbk.Line, 1);
            int c = 0;
            for (int i = strpg; i <= endpg; i++)
            {
                if ((c += 1) > 1) cbk.AddPage();
                cbk.CopyPage(c, Pcbk.ClonePage(i));
            }
            return cbk;
        }

        /// <summary>
        /// Builds a new book made of cbk's pages before curpg, then Pcbk's range, then cbk's pages
        /// from curpg to the end. For a 5-page cbk, curpg 3 and range 2–3, the result is pages 1,
        /// 2, P2, P3, 3, 4, 5. Bad arguments or a size mismatch return cbk itself.
        /// </summary>
        public CBook InsertBook(CBook cbk, int curpg, CBook Pcbk, int strpg, int endpg)
        {
            if (Pcbk == null) return cbk;
            if (strpg < 1 || endpg > Pcbk.MaxPage() || endpg < strpg) return cbk;
            if (curpg < 1 || curpg > cbk.MaxPage()) return cbk;
            CBook cbknew = new CBook(cbk.Cell, cbk.Line, 1);
            if (!cbk.IsEmptyBook())
            {
                if (cbk.Cell != Pcbk.Cell || cbk.Line != Pcbk.Line) return cbk;
                if (curpg > 1) cbknew = AddBook(cbknew, cbk, 1, curpg - 1);
                cbknew = AddBook(cbknew, Pcbk, strpg, endpg);
                cbknew = AddBook(cbknew, cbk, curpg, cbk.MaxPage());
            }
            else
            {
                cbknew = AddBook(cbknew, Pcbk, strpg, endpg);
            }
            return cbknew;
        }

        /// <summary>
        /// Writes the header, then every row of every page, to the named file in code page 932. For
        /// .nab files it also rewrites the companion .gnb file and the edl folder.
        /// </summary>
        public bool SaveNabFile(CBook cbk, string fname)
        {
            List<string> ls = new List<string>();
            if (File.Exists(fname))
            {
                FileAttributes fileAttributes = System.IO.FileAttributes.Normal;
                // Resetting the attributes to Normal clears any read-only flag, so WriteAllLines
                // can overwrite the file.
                File.SetAttributes(fname, fileAttributes);
            }
            //ヘッダー生成部
            CNabFile nabFile = new CNabFile();
            // DeleteLastEmptyPage runs before the page loop reads cbk.Page, and its result goes
            // into the header.
            string rs = nabFile.GetHeader(cbk.Cell, cbk.Line, cbk.DeleteLastEmptyPage());
            ls.Add(rs);
            int pg = 1, ln = 0;
            while (pg <= cbk.Page)
            {
                rs = cbk.GetBrlLine(pg, ln++).TrimEnd(' ');
                // A blank row is written as a single space, so every row still produces a line and
                // the reader's count of lines per page stays correct.
                if (rs.Length == 0) rs = " ";
                ls.Add(rs);
                if (ln == cbk.Line)
                {
                    ln = 0;
                    pg += 1;
                }
            }
            File.WriteAllLines(fname, ls, System.Text.Encoding.GetEncoding(932));
            cbk.SaveFileName = fname;
            string s1 = Path.ChangeExtension(fname, ".gnb");
            if (File.Exists(s1))
            {
                FileAttributes fileAttributes = System.IO.FileAttributes.Normal;
                File.SetAttributes(s1, fileAttributes);
            }
            if (!fname.ToLower().EndsWith(".nab")) return true;
            List<byte> lb = cbk.GetExtendedDotForGnbFile();
            // If the book has no extended-dot data, a leftover .gnb file is deleted rather than
            // kept.
            if (lb.Count() < 1) { if (File.Exists(s1)) File.Delete(s1); }
            else File.WriteAllBytes(s1, lb.ToArray());
            //edl
            string s2 = cbk.GetEdelFolderName(fname);
            // The edl folder is deleted and rebuilt from scratch, so files for removed edl data do
            // not survive. It is recreated only if the book holds edl data.
            if (Directory.Exists(s2)) Directory.Delete(s2, true);
            if (cbk.Edel() > 0)
            {
                Directory.CreateDirectory(s2);
            }
            pg = 0;
            string s3 = null;
            // The outer loop moves page by page and stops when EdelFileName gives null for a
            // page's first file. The inner loop writes files 1, 2 and so on until either the name
            // or the data runs out.
            for (int cnt = 1; (s3 = cbk.EdelFileName(fname, pg += 1, cnt)) != null; cnt = 1)
            {
                List<string> list = cbk.GetEdelForEdlFile(pg, cnt);
                while (list != null)
                {
                    File.WriteAllLines(s3, list);
                    if ((s3 = cbk.EdelFileName(fname, pg, cnt += 1)) == null) break;
                    list = cbk.GetEdelForEdlFile(pg, cnt);
                }
            }
            return true;
        }

        public bool SaveNabFile(CBook cbk)
        {
            // When the book has never had a file name, default names are filled in. The book is
            // then saved under SaveFileName, falling back to FileName.
            if (string.IsNullOrEmpty(cbk.FileName)) { cbk.FileName = "新期ファイル.nab"; if (string.IsNullOrEmpty(cbk.SaveFileName)) cbk.SaveFileName = "KootakunFile.nab"; }
            else if (string.IsNullOrEmpty(cbk.SaveFileName)) cbk.SaveFileName = new string(cbk.FileName.ToArray());
            return SaveNabFile(cbk, cbk.SaveFileName);
        }

        /// <summary>
        /// Writes rows 1 to Line-1 of each page, matching how LoadBrlFile fills a page, so row 0 is
        /// not saved. WriteAllLines uses its default encoding here, and the book's FileName is
        /// updated.
        /// </summary>
        public bool SaveBrlFile(CBook cbk, string fname)
        {
            List<string> ls = new List<string>();
            if (File.Exists(fname))
            {
                FileAttributes fileAttributes = System.IO.FileAttributes.Normal;
                File.SetAttributes(fname, fileAttributes);
            }
            int pg = 1, ln = 1;
            while (pg <= cbk.Page)
            {
                string rs = cbk.GetBrlLine(pg, ln++).TrimEnd(' ');
                if (rs.Length == 0) rs = " ";
                ls.Add(rs);
                if (ln == cbk.Line)
                {
                    ln = 1;
                    pg += 1;
                }
            }
            File.WriteAllLines(fname, ls);
            cbk.FileName = fname;
            return true;
        }

        /// <summary>
        /// Writes only the page's first edl data to fname. Returns false when the page has none.
        /// </summary>
        public bool SaveEdelPage(CBook cbk, int page, string fname)
        {
            if (File.Exists(fname))
            {
                FileAttributes fileAttributes = System.IO.FileAttributes.Normal;
                File.SetAttributes(fname, fileAttributes);
            }
            int cnt = 1;
            List<string> list = cbk.GetEdelForEdlFile(page, cnt);
            if (list == null) return false;
            File.WriteAllLines(fname, list);
            return true;
        }

        /// <summary>
        /// Loads edl files 1 to 9 for file page filepg into book page pg, stopping at the first
        /// missing file. After the loop, cnt of 2 or more means file 1 existed. For example, if
        /// files 1 and 2 exist, the loop breaks at 3 and returns true; if none exist, cnt stays 1
        /// and it returns false.
        /// </summary>
        private bool LoadEdelFile(CBook cbk, int pg, int filepg)
        {
            int cnt = 0;
            while ((cnt += 1) < 10)
            {
                string fname = cbk.EdelFileName(filepg, cnt);
                if (string.IsNullOrEmpty(fname) || !File.Exists(fname)) break;
                LoadEdelFile(cbk, pg, fname);
            }
            return cnt >=2 ? true : false;
        }

        /// <summary>
        /// Adds one .edl file to page pg. The first line is a header and is skipped; the other
        /// lines have trailing spaces trimmed, and blank lines are dropped. A page beyond MaxPage,
        /// a wrong extension or a missing file returns false. The file is read with ReadLines'
        /// default encoding, not code page 932.
        /// </summary>
        public bool LoadEdelFile(CBook cbk, int pg, string fname)
        {
            if (pg > cbk.MaxPage()) return false;
            if (!fname.ToLower().EndsWith(".edl")) return false;
            if (!File.Exists(fname)) return false;
            List<string> ls = new List<string>();
            foreach (string xs in File.ReadLines(fname))
            {
                ls.Add(xs);
            }
            CEdel cEdel = new CEdel();
            foreach (string s in ls.Skip(1))
            {
                string xs = s.TrimEnd(' ');
                if (xs.Length != 0)
                    cEdel.AddLine(xs);
            }
            cEdel.FName = fname;
            cbk.AddEdel(pg, cEdel);
            return true;
        }
        /// <summary>
        /// Builds a book that holds only one edl entry on page 1. An EDELA4 header makes the book
        /// 40×24; any other header gives 32×22, even where CellsOfBook would report -1.
        /// </summary>
        public CBook LoadEdelFile(string fname)
        {
            if (!fname.ToLower().EndsWith(".edl")) return null;
            if (!File.Exists(fname)) return null;
            List<string> ls = new List<string>();
            foreach (string xs in File.ReadLines(fname))
            {
                ls.Add(xs);
            }
            int cells = 32, lines = 22;
            if (ls.First().Contains("EDELA4")) { 
                cells = 40; lines = 24;
            }

            CEdel cEdel = new CEdel();
            foreach (string s in ls.Skip(1))
            {
                string xs = s.TrimEnd(' ');
                if (xs.Length != 0)
                    cEdel.AddLine(xs);
            }
            cEdel.FName = fname;
            CBook cbkNew = new CBook(cells, lines, 0);
            cbkNew.AddEdel(1, cEdel);
            return cbkNew;
        }

        /// <summary>
        /// Checks that the first line contains "&lt;kootakun" and that some line equals exactly
        /// "&lt;/kootakun&gt;". It then keeps the lines from the first "&lt;brlbook" line up to the
        /// closing tag. Fewer than 8 kept lines, or a failed SetFromCalvifenBook, returns null.
        /// </summary>
        public CBook LoadCalvifenFile(string fname, bool bfname = false)
        {
            if (!File.Exists(fname)) return null;

            List<string> ls = new List<string>();
            foreach (string xs in File.ReadLines(fname))
            {
                ls.Add(xs);
            }
            //ファイルフォーマットチェック
            if (ls.First().IndexOf("<kootakun") < 0) return null;
            if (!ls.Contains("</kootakun>")) return null;
            //本データを別途リスト形式に
            List<string> list = new List<string>();
            foreach (string s in ls.SkipWhile(c => c.IndexOf("<brlbook") < 0))
            {
                if (s.IndexOf("</kootakun>") >= 0) break;
                list.Add(s);
            }
            if (list.Count() < 8) return null;
            int cells = 32;
            int lines = 22;
            CBook cbk;
            // The 32×22 size is only the starting size; SetFromCalvifenBook fills the book from
            // the kept lines.
            cbk = new CBook(cells, lines, 1);
            if (!cbk.SetFromCalvifenBook(list, bfname))
                return null;
            // When bfname is true, FileName is left unset.
            if(!bfname) cbk.FileName = fname;
            return cbk;
        }

        /// <summary>
        /// Parses the file into a temporary book sized like cbk, then appends each of its pages
        /// after cbk's last page. It returns false without changing cbk when the format check or
        /// the parse fails.
        /// </summary>
        public bool LoadPlusCalvifenFile(CBook cbk, string fname)
        {
            if (!File.Exists(fname)) return false;

            List<string> ls = new List<string>();
            foreach (string xs in File.ReadLines(fname))
            {
                ls.Add(xs);
            }
            //ファイルフォーマットチェック
            if (ls.First().IndexOf("<kootakun") < 0) return false;
            if (!ls.Contains("</kootakun>")) return false;
            //本データを別途リスト形式に
            List<string> list = new List<string>();
            foreach (string s in ls.SkipWhile(c => c.IndexOf("<brlbook") < 0))
            {
                if (s.IndexOf("</kootakun>") >= 0) break;
                list.Add(s);
            }

            if (list.Count() < 8) return false;
            CBook plus = new CBook(cbk.Cell, cbk.Line, 1);
            if (!plus.SetFromCalvifenBook(list, false))
                return false;
            for (int pg = 1; pg <= plus.MaxPage(); pg++)
            {
                cbk.AddPage();
                cbk.CopyPage(cbk.MaxPage(), plus.ClonePage(pg));
            }
            cbk.FileName = fname;
            return true;
        }

        /// <summary>
        /// Wraps GetCalvifenBook's lines in the kootakun root tags with version 10 and writes them.
        /// A null book or no lines returns false, and no file is written.
        /// </summary>
        public bool SaveCalvifenFile(CBook cbk, string fname)
        {
            if (cbk == null) return false;
            List<string> list = cbk.GetCalvifenBook();
            if (list.Count() < 1) return false;
            if (File.Exists(fname))
            {
                FileAttributes fileAttributes = System.IO.FileAttributes.Normal;
                File.SetAttributes(fname, fileAttributes);
            }
            list.Insert(0, "<kootakun version=\"10\">");
            list.Add("</kootakun>");
            File.WriteAllLines(fname ?? @"d:\testktn.kml", list);
            return true;
        }

        /// <summary>
        /// Yields the list's strings one at a time as a lazy sequence, so the list is read only
        /// while the sequence is being enumerated.
        /// </summary>
        private IEnumerable<string> Get_String_Enumerable(List<string> ls)
        {
            foreach (string s in ls)
                yield return s;
            yield break;
        }


        /// <summary>
        /// .bse is written by the .nab writer. .bes, .bet, .edl and unknown extensions return
        /// false, and nothing is written.
        /// </summary>
        public bool SaveBrailleFile(CBook cbk, string fname)
        {
            if (fname.ToLower().EndsWith(".nab"))
            {
                return SaveNabFile(cbk, fname);
            }
            if (fname.ToLower().EndsWith(".bse"))
            {
                return SaveNabFile(cbk, fname);
            }
            if (fname.ToLower().EndsWith(".kml"))
            {
                return SaveCalvifenFile(cbk, fname);
            }
            if (fname.ToLower().EndsWith(".brl"))
            {
                return SaveBrlFile(cbk, fname);
            }
            return false;
        }

        //一行縮める、１９行を１８行へ
        // lineは最大行数だけど１９指定時はその他の情報を合わせて１年前の１８行とする
        // CalvifenBookの情報をそのままに余分を削除するメソッド
        public CBook ChangeLine(CBook cbks, int line)
        {
            CBook newbook = null;
            if (line == cbks.Line) return newbook;
            int brllines = 33;
            // Both 18 and 20 lines use a line step of 42 here, while the readers use 42 only for
            // 18.
            if (line == 18 || line==20) brllines = 42;  //42, 56, 66  ok、but 70全点には対応していません。
            int cnt = 0, c = 0;
            string s;
            List<string> list = new List<string>();
            while ((cnt += 1) <= cbks.Page)
            {
                c = 0;
                // GetLineString returning null marks the end of a page's rows.
                while ((s = cbks.GetLineString(cnt, c += 1)) != null)
                {
                    if (cbks.LineCR(cnt, c)) list.Add("c" + s);
                    else list.Add(" " + s);
                }
                if (cbks.PageFF(cnt)) list.Add("ff");
            }
            newbook = new CBook(cbks.Cell, line, 1);

            int pagecnt = 0;
            cnt = 0;
            c = 0;
            foreach (string s1 in list)
            {
                // Only "ff" entries begin with 'f', since text entries begin with 'c' or a space.
                // An "ff" forces the next entry onto a new page.
                if (s1.First() == 'f') { c = 0; continue; }
                if (c == 0)
                {
                    if ((pagecnt += 1) > 1) newbook.AddPage();
                    // Row 0 of each new page is copied from the source page with the same number.
                    // If the new book has more pages than the source, s3 is null and row 0 stays
                    // empty.
                    string s3 = cbks.GetLineString(cnt += 1, 0);
                    if (s3 != null)
                    {
                        newbook.SetLineString(pagecnt, 0, s3);
                        newbook.SetLineStep(pagecnt, 0, brllines);
                    }
                    c += 1;
                }
                newbook.SetLineString(pagecnt, c, s1.Substring(1));
                newbook.SetLineStep(pagecnt, c, brllines);
                // cnt rises together with pagecnt, so this marks the row on the page being filled.
                if (s1.First() == 'c') newbook.LineCR(cnt, c, true);
                // Once c reaches the page's PageLine, the next entry starts a new page.
                if ((c += 1) >= newbook.PageLine(pagecnt))
                    c = 0;
            }
            return newbook;
        }

        /// <summary>
        /// Shrinks every page to `line` rows by dropping rows from the bottom, and returns a new
        /// book that keeps the source's FileName. A line count that is not smaller than the current
        /// one returns null. Pages are read until GetExtendedLineListInPage returns null.
        /// </summary>
        public CBook ChangeLineToDeleteBottomLines(CBook cbkp, int line)
        {
            CBook newbook = null;
            if (line >= cbkp.Line) return newbook;
            newbook = new CBook(cbkp.Cell, line, 1);
            List<CExtendedLine> l = null;
            int j = 0;
            while ((l = cbkp.GetExtendedLineListInPage(++j))!=null)
            {
                while (l.Count() > line)
                {
                    l.RemoveAt(l.Count() - 1);
                }
                if (j > 1) newbook.AddPage();
                newbook.SetExtendedLineFromListInPage(j, l);
            }
            newbook.FileName = cbkp.FileName;
            return newbook;
        }
    }
}
