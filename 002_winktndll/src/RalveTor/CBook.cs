using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

namespace RalveTor
{
    public class CBook
    {
        /// <summary>
        /// Full path of the loaded file; only set through FileName, which keeps LoadFileNameOnly in
        /// step.
        /// </summary>
        private string filename = string.Empty;
        private string save_filename = string.Empty;
        public string LoadFileNameOnly { get; private set; } = string.Empty;
        public string SaveFileNameOnly { get; private set; } = string.Empty;
        private List<CPage> BkPages = new List<CPage>();
        private CPaperWindow Paper_Window;
        /// <summary>
        /// Page width in cells; together with line it sizes every paper window this book creates.
        /// </summary>
        private int cell = 32;
        private int line = 22;
        /// <summary>
        /// Number of leading header lines per page. 0 turns SetAutoPage and ResetPageNumber off;
        /// IsEmptyBook and GetNextLineString skip this many lines.
        /// </summary>
        private int autopage = 1;
        /// <summary>
        /// Column where page 1's auto page number is written. The constructors that take a size set
        /// it to cell - 4, so the default 32 cells gives 28.
        /// </summary>
        private int autopageposition = 28;

        /// <summary>
        /// Neighbouring books, read and replaced only through Prev and Next.
        /// </summary>
        private CBook prevp = null;
        private CBook nextp = null;

        /// <summary>
        /// Finds a continued-page marker in the header text left of the page number: '#' plus one
        /// to three letters A-J, optionally followed by ";L", enclosed by a pair of '=' or a pair
        /// of '7'.
        /// </summary>
        private Regex ContinuousPageRgx = new Regex(@"(=#[A-J]{1,3}(;L){0,1}=|7#[A-J]{1,3}(;L){0,1}7)");
        /// <summary>
        /// Trailing page number in letter form: '#' plus one to four of A-J, optionally followed by
        /// whitespace at end of line.
        /// </summary>
        private Regex NormalAutoPageRgx = new Regex(@"#[A-J]{1,4}\s{0,}$");//autopagerule
        /// <summary>
        /// Trailing page number in plain form: '#' plus one to three ASCII digits at end of line.
        /// Only tried when the letter form does not match.
        /// </summary>
        private Regex UnderAutoPageRgx = new Regex(@"#[0-9]{1,3}\s{0,}$");//autopagerule
        public string Comment { get; set; }
        public int ChangedCellFrom { get; set; }
        public int ChangedLineFrom { get; set; }

        #region CBookのコンストラクタ
        /// <summary>
        /// Default 32 by 22 book with one page. AddPage runs SetAutoPage, so page 1 already gets
        /// "#A" at column 28.
        /// </summary>
        public CBook()
        {
            Paper_Window = new CPaperWindow(cell, line);
            AddPage(line);
        }
        /// <summary>
        /// Same default size; bpg false leaves the book with no pages, so MaxPage is 0 until
        /// AddPage is called.
        /// </summary>
        public CBook(bool bpg)
        {
            Paper_Window = new CPaperWindow(cell, line);
            if (bpg)
                AddPage(line);
        }
        /// <summary>
        /// cell, line and autopage are assigned before the window and first page are made, so the
        /// first header uses the new width and position.
        /// </summary>
        public CBook(int cl, int ln, int autopg = 1)
        {
            cell = cl;
            line = ln;
            autopage = autopg;
            autopageposition = cell - 4;
            Paper_Window = new CPaperWindow(cell, line);
            AddPage(line);
        }
        /// <summary>
        /// Like the sized constructor, but autopage stays 1, and with bpg false no page is added.
        /// </summary>
        public CBook(int cl, int ln, bool bpg)
        {
            cell = cl;
            line = ln;
            autopageposition = cell - 4;
            Paper_Window = new CPaperWindow(cell, line);
            if (bpg)
                AddPage(line);
        }
        /// <summary>
        /// The window is copied, not shared, and cell and line come from its Width and Height, so
        /// the first page matches the given window's size.
        /// </summary>
        public CBook(CPaperWindow cpw)
        {
            Paper_Window = new CPaperWindow(cpw);
            cell = cpw.Width;
            line = cpw.Height;
            autopageposition = cell - 4;
            AddPage(line);
        }
        #endregion
       
        public CPaperWindow PaperWindow { get { return Paper_Window; } }
        /// <summary>
        /// Forwards the new left offset to every page and returns the argument unchanged.
        /// </summary>
        public int ChangeLeftOfPaperWindow(int left)
        {
            foreach (CPage bp in GetPageEnumerable()) { bp.ChangeLeftOfPaperWindow(left); }
            return left;
        }

        #region 本全体の操作
        /// <summary>
        /// Deep copy: a copy of cbk's window replaces this one and every page is cloned. cell, line
        /// and autopage are not taken from cbk, so the sizes this book was built with stay in
        /// place.
        /// </summary>
        public void Copy(CBook cbk)
        {
            Paper_Window = new CPaperWindow(cbk.PaperWindow);
            BkPages.Clear();
            foreach (CPage cpg in cbk.GetPageEnumerable())
                BkPages.Add(cpg.Clone());

            FileName = cbk.FileName;
            SaveFileName = cbk.SaveFileName;
            Comment = cbk.Comment;
            ChangedCellFrom = cbk.ChangedCellFrom;
            ChangedLineFrom = cbk.ChangedLineFrom;
        }
        /// <summary>
        /// Unlike Copy, keeps this book's own paper window and re-creates each of cbk's pages on it
        /// through CloneOnPaperWindow.
        /// </summary>
        public void CopyOnPaperWindow(CBook cbk)
        {
            BkPages.Clear();
            foreach (CPage cpg in cbk.GetPageEnumerable())
                BkPages.Add(cpg.CloneOnPaperWindow(PaperWindow));

            FileName = cbk.FileName;
            SaveFileName = cbk.SaveFileName;
            Comment = cbk.Comment;
            ChangedCellFrom = cbk.ChangedCellFrom;
            ChangedLineFrom = cbk.ChangedLineFrom;
        }
        /// <summary>
        /// The constructor adds one page and takes cell and line from the window; Copy then clears
        /// that page before cloning this book's pages.
        /// </summary>
        public CBook Clone()
        {
            CBook cb = new CBook(PaperWindow);
            cb.Copy(this);
            return cb;
        }
        public CBook CloneOnPaperWindow(CPaperWindow cpw)
        {
            CBook cb = new CBook(cpw);
            cb.CopyOnPaperWindow(this);
            return cb;
        }
        /// <summary>
        /// Returns the 1-based numbers of pages that differ, compared position by position with
        /// EqualToPage. If the page counts differ, it returns an empty list without comparing, so
        /// an empty result alone does not mean the books are equal.
        /// </summary>
        public List<int> NotEqualBook(CBook cbk)
        {
            List<int> lspg = new List<int>();
            if (MaxPage() != cbk.MaxPage())
                return lspg;
            for (int m = MaxPage(), no = 1; no <= m; no++)
            {
                if (!NthPage(no).EqualToPage(cbk.NthPage(no), 0))
                    lspg.Add(no);
            }
            return lspg;
        }
        public List<int> ContainedPages(string Rg = "", ConcurrentDictionary<string, bool> subject = null)
        {
            List<int> lspg = new List<int>();
            Regex rgx = null;
            string rgxs = string.Empty;
            // Each pattern needs at least two spaces, then a trailing '#' number near the end of
            // the line. "1" allows a single letter number or a one- or two-digit plain number, "1
            // 1" allows two numbers separated by two spaces, and "1-1" allows a letter range
            // joined by '-'.
            switch (Rg)
            {
                case "1":
                    rgxs = @"\s{2,}#(?:[A-J]{1,4}|[0-9]{1,2})\s*$"; break;
                case "1  1":
                    rgxs = @"\s{2,}#[A-J]{1,4}\s\s#(?:[A-J]{1,4}|[0-9]{1,2})\s*$"; break;
                case "1-1":
                    rgxs = @"\s{2,}#(?:[A-J]{1,3}\-#[A-J]{1,3}\-{0,3}|[0-9]{1,2})\s*$"; break;
            }

            if (!string.IsNullOrEmpty(rgxs))
            {
                // Each enabled key among the seven recognised subject names adds its fixed code to
                // an alternation, and the group is put in front of the number pattern. For
                // example, two enabled subjects X and Y with Rg "1" give \s{2,}(X|Y)\s{2,}#... .
                // Keys set to false and unknown keys add nothing, and with no code the pattern
                // stays unprefixed.
                if (subject != null)
                {
                    string subcode = string.Empty;
                    foreach (string cd in subject.Keys)
                    {
                        if (!subject[cd])
                            continue;
                        switch (cd)
                        {
                            case "国語":
                                if (!string.IsNullOrEmpty(subcode)) { subcode += "|"; }
                                subcode += @"\[%""\[";
                                break;
                            case "英語":
                                if (!string.IsNullOrEmpty(subcode)) { subcode += "|"; }
                                subcode += @"FB""\[";
                                break;
                            case "数学":
                                if (!string.IsNullOrEmpty(subcode)) { subcode += "|"; }
                                subcode += @"\?3""\*%\s(?:#[ABC]|;,{1,2}[A-Z]{1,3}){0,1}";
                                break;
                            case "世界史":
                                if (!string.IsNullOrEmpty(subcode)) { subcode += "|"; }
                                subcode += @"\]\*B\\";
                                break;
                            case "日本史":
                                if (!string.IsNullOrEmpty(subcode)) { subcode += "|"; }
                                subcode += @"L!0\\";
                                break;
                            case "社会":
                                if (!string.IsNullOrEmpty(subcode)) { subcode += "|"; }
                                subcode += @"@:\*B";
                                break;
                            case "理科":
                                if (!string.IsNullOrEmpty(subcode)) { subcode += "|"; }
                                subcode += @"H\*";
                                break;
                        }
                    }
                    if (!string.IsNullOrEmpty(subcode))
                        rgxs = @"\s{2,}(" + subcode + ")" + rgxs;
                }

                rgx = new Regex(rgxs);
            }

            int l = 0;
            string s = null;
            while (!string.IsNullOrEmpty(s = GetLineString(++l, 0)))
            {
                if (rgx == null) lspg.Add(l);
                else if (rgx.Match(s).Success) lspg.Add(l);
            }
            return lspg;
        }
        /// <summary>
        /// Uses the same Rg and subject pattern rules as ContainedPages, but pairs pages by
        /// identical header text instead of by position. The result holds this book's page numbers
        /// whose paired page in cbk differs, plus any of this book's matching pages that found no
        /// partner in cbk.
        /// </summary>
        public List<int> NotEqualPages(CBook cbk, string Rg = "", ConcurrentDictionary<string, bool> subject = null)
        {
            Regex rgx = null;
            string rgxs = string.Empty;
            switch (Rg)
            {
                case "1":
                    rgxs = @"\s{2,}#(?:[A-J]{1,4}|[0-9]{1,2})\s*$"; break;
                case "1  1":
                    rgxs = @"\s{2,}#[A-J]{1,4}\s\s#(?:[A-J]{1,4}|[0-9]{1,2})\s*$"; break;
                case "1-1":
                    rgxs = @"\s{2,}#(?:[A-J]{1,3}\-#[A-J]{1,3}\-{0,3}|[0-9]{1,2})\s*$"; break;
            }

            if (!string.IsNullOrEmpty(rgxs))
            {
                if (subject != null)
                {
                    string subcode = string.Empty;
                    foreach (string cd in subject.Keys)
                    {
                        if (!subject[cd])
                            continue;
                        switch (cd)
                        {
                            case "国語":
                                if (!string.IsNullOrEmpty(subcode)) { subcode += "|"; }
                                subcode += @"\[%""\[";
                                break;
                            case "英語":
                                if (!string.IsNullOrEmpty(subcode)) { subcode += "|"; }
                                subcode += @"FB""\[";
                                break;
                            case "数学":
                                if (!string.IsNullOrEmpty(subcode)) { subcode += "|"; }
                                subcode += @"\?3""\*%\s(?:#[ABC]|;,{1,2}[A-Z]{1,3}){0,1}";
                                break;
                            case "世界史":
                                if (!string.IsNullOrEmpty(subcode)) { subcode += "|"; }
                                subcode += @"\]\*B\\";
                                break;
                            case "日本史":
                                if (!string.IsNullOrEmpty(subcode)) { subcode += "|"; }
                                subcode += @"L!0\\";
                                break;
                            case "社会":
                                if (!string.IsNullOrEmpty(subcode)) { subcode += "|"; }
                                subcode += @"@:\*B";
                                break;
                            case "理科":
                                if (!string.IsNullOrEmpty(subcode)) { subcode += "|"; }
                                subcode += @"H\*";
                                break;
                        }
                    }
                    if (!string.IsNullOrEmpty(subcode))
                        rgxs = @"\s{2,}(" + subcode + ")" + rgxs;
                }

                rgx = new Regex(rgxs);
            }

            List<int> lspg = new List<int>();
            Dictionary<int, string> lsdc = new Dictionary<int, string>();

            int l = 0;
            string s = null;
            // First pass maps each matching page number of this book to its header text.
            while (!string.IsNullOrEmpty(s = GetLineString(++l, 0)))
            {
                if (rgx == null) lsdc.Add(l, s);
                else if (rgx.Match(s).Success) lsdc.Add(l, s);
            }

            l = 0;
            // Second pass walks cbk's matching headers. The first entry with equal text is paired
            // and removed, so each page here pairs at most once, even when headers repeat. The
            // loop ends early once every entry has been paired.
            while (!string.IsNullOrEmpty(s = cbk.GetLineString(++l, 0)))
            {
                if (rgx == null || rgx.Match(s).Success) 
                {
                    if (lsdc.Count() < 1) break;
                    if (lsdc.ContainsValue(s))
                    {
                        var kv = lsdc.FirstOrDefault(c => c.Value == s);
                        if (!NthPage(kv.Key).EqualToPage(cbk.NthPage(l), 0)) lspg.Add(kv.Key);
                        lsdc.Remove(kv.Key);
                    }
                }
            }

            // Any entries left over had no header match in cbk and count as differing.
            if (lsdc.Count() > 0)
                lspg.AddRange(lsdc.Keys.Select(c => c));

            return lspg;
        }

        public int AddPage()
        {
            return Add_Page(line);
        }
        public int AddPage(int ln)
        {
            return Add_Page(ln);
        }

        /// <summary>
        /// The new page is built on the shared PaperWindow, appended, and given its header from the
        /// previous page. Returns the new page count.
        /// </summary>
        private int Add_Page(int ln)
        {
            CPage cpg = new CPage(PaperWindow, ln);
            BkPages.Add(cpg);
            SetAutoPage(MaxPage());
            return BkPages.Count();
        }
        /// <summary>
        /// Removes the last page and returns the new count; with one or no pages the list ends up
        /// empty and 0 is returned.
        /// </summary>
        public int MinusPage()
        {
            int pg = MaxPage();
            if (pg == 0)
                return 0;
            if (pg == 1)
            {
                BkPages.Clear();
                return 0;
            }
            BkPages.RemoveAt(pg - 1);
            return BkPages.Count();
        }
        /// <summary>
        /// Every page lookup goes through here: a 1-based index, with null for 0, negative or
        /// past-the-end numbers.
        /// </summary>
        public CPage NthPage(int npg)
        {
            if (npg < 1 || npg > BkPages.Count())
                return null;
            return BkPages[npg - 1];
        }
        public int MaxPage()
        {
            return BkPages.Count();
        }
        /// <summary>
        /// Wraps the list in a Select so callers can walk the pages but cannot cast the result back
        /// to the list.
        /// </summary>
        private IEnumerable<CPage> GetPageEnumerable()
        {
            return BkPages.Select(p => p);
        }
        #endregion

        #region 合計本全体の操作
        /// <summary>
        /// Writes the book as lines: an opening brlbook tag with file name (a fixed default when
        /// FileName is blank), cells and lines, then each page's lines, then the closing tag.
        /// </summary>
        public List<string> GetCalvifenBook()
        {
            List<string> lsbk = new List<string>();
            string fname = string.IsNullOrWhiteSpace(FileName) ? "kootakun.calvifen" : FileName;
            string s = string.Format(@"<brlbook filename=""{0}"" cells=""{1}"" lines=""{2}"">", fname, Cell, Line);
            lsbk.Add(s);
            // k is 33, except for 32-cell books of up to 18 lines and 40-cell books of up to 20
            // lines, where it is 42; it is passed to every page's writer.
            int k = 33;
            if (cell == 32 && line <= 18) k = 42;
            if (cell == 40 && line <= 20) k = 42;
            foreach (CPage cpg in BkPages)
                lsbk.AddRange(cpg.GetCalvifenPage(cell, line, k));
            s = @"</brlbook>";
            lsbk.Add(s);
            return lsbk;
        }
        /// <summary>
        /// Rebuilds the book from lines written by GetCalvifenBook. The first line must contain
        /// "&lt;brlbook" and give positive cells and lines, or false is returned and the book is
        /// left unchanged. After that check, all pages are replaced and true is returned.
        /// </summary>
        public bool SetFromCalvifenBook(List<string> lsbk, bool bfname = false)
        {
            string str = lsbk.First();
            if (str.IndexOf("<brlbook") < 0)
                return false;
            int cl = 0;
            int ln = 0;
            int indexOf = 0;
            // Exactly two characters after the opening quote are parsed, so cells="32" gives 32.
            // Text that does not parse leaves 0, and the method then returns false.
            if ((indexOf = str.IndexOf("cells=\"")) >= 0)
                int.TryParse(str.Substring(indexOf + 7, 2), out cl);
            if ((indexOf = str.IndexOf("lines=\"")) >= 0)
                int.TryParse(str.Substring(indexOf + 7, 2), out ln);
            if (cl <= 0 || ln <= 0)
                return false;

            cell = cl; line = ln;
            if (bfname)
            {
                // The file name is read only when bfname is true. It is the text between the first
                // pair of double quotes after "filename=".
                if ((indexOf = str.IndexOf("filename=")) > 0)
                    FileName = new string(str.Skip(indexOf).SkipWhile(c => c != '\"').Skip(1).TakeWhile(c => c != '\"').ToArray());
            }

            BkPages.Clear();
            // The window is rebuilt at the new size before any page is created, so every page read
            // below is built on it.
            Paper_Window = new CPaperWindow(cell, line);
            List<string> lspg = new List<string>();
            // Lines before the first "<page" are skipped. A page's lines are gathered from its
            // "<page" line through "</page>" and then handed to a new CPage. A "<page" line that
            // arrives before the previous page has closed ends the read.
            foreach (string s in lsbk.SkipWhile(c => c.IndexOf("<page") < 0))
            {
                if (s.IndexOf("<page") >= 0)
                {
                    if (lspg.Count() > 0) { break; }
                    lspg.Add(s);
                }
                else
                {
                    if (s.IndexOf("</page>") >= 0)
                    {
                        lspg.Add(s);
                        CPage cpg = new CPage(PaperWindow, line);
                        cpg.SetFromCalvifenPage(lspg);
                        BkPages.Add(cpg);
                        lspg.Clear();
                        continue;
                    }
                    if (lspg.Count() > 0)
                        lspg.Add(s);
                }
            }
            return true;
        }
        /// <summary>
        /// Drops trailing pages that IsSpacesPage reports as blank beyond the header lines and that
        /// hold no Edel. Page 1 is never removed. Returns the remaining page count.
        /// </summary>
        public int DeleteLastEmptyPage()
        {
            int pg = Page;
            while (pg > 1 && NthPage(pg).IsSpacesPage(AutoPage, true) && NthPage(pg).Edel() == false)
            {
                MinusPage();
                pg = Page;
            }
            return pg;
        }
        #region 自動ページ関連
        /// <summary>
        /// 自動ページを付加
        /// </summary>
        /// <param name="npg"></param>
        /// <returns></returns>
        public bool SetAutoPage(int npg)
        {
            // Auto page numbering is off when autopage is 0.
            if (AutoPage == 0)
                return false;
            if (npg < 1 || npg > MaxPage())
                return false;
            string s = string.Empty;
            // Page 1 always gets "#A", which is number 1, written two cells wide at
            // autopageposition.
            if (npg == 1)
            {
                s = @"#A";
                SetLineString(npg, 0, s, autopageposition, 2);
                return true;
            }
            // Later pages start from a full copy of the previous header. A header with no '#' is
            // still copied, but false is returned and the number is not advanced.
            s = GetLineString(npg - 1, 0);
            if (s.LastIndexOf("#") < 0)
                return false;
            SetLineString(npg, 0, s, 0);
            // The trailing number is incremented in place at the same index, letter form first and
            // plain form second. For example, "#I" at index 28 becomes "#AJ" (9 becomes 10),
            // written from index 28.
            Match match = NormalAutoPageRgx.Match(s);
            if (match.Success)
                SetLineString(npg, 0, NabccNumberPlusNumber(match.Value, 1), match.Index);
            else if ((match = UnderAutoPageRgx.Match(s)).Success)
                SetLineString(npg, 0, NabccUnderNumberPlusNumber(match.Value, 1), match.Index);

            if (match.Success)
            {
                // Only the text left of the page number is examined for a continued-page marker.
                string lstr = GetLineString(npg - 1, 0, 0, match.Index);
                List<char> lsc = new List<char>();
                Match conpg = ContinuousPageRgx.Match(lstr);
                if (conpg.Success)
                { //継続ページ符号があったら続いているか確認
                    // The marker keeps its opening delimiter, gets its number incremented, and
                    // resumes from the closing delimiter. For example, "=#B=" becomes "=#C=". Any
                    // ";L" between number and delimiter is skipped over.
                    lsc.AddRange(lstr.Take(conpg.Index + 1));
                    lsc.AddRange(NabccNumberPlusNumber(conpg.Value.Substring(1), 1));
                    lsc.AddRange(lstr.Skip(conpg.Index + 2).SkipWhile(c => c != conpg.Value.First()));
                    // Spaces are inserted at the first space after the marker until the text is
                    // back to its old length.
                    int ps = lsc.IndexOf(' ', conpg.Index);
                    while (lsc.Count() < lstr.Length && ps > 0)
                        lsc.Insert(ps, ' ');
                }
                else
                    lsc.AddRange(lstr);

                // The left part is written over at most min(autopageposition, match.Index) cells,
                // so it cannot overwrite the new page number.
                SetLineString(npg, 0, new string(lsc.ToArray()), 0, 
                    autopageposition < match.Index ? autopageposition : match.Index);
            }
            return true;
        }

        /// <summary>
        /// 通常数字をNABCC数字に
        /// </summary>
        /// <param name="n"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public string NumberToNabccNumber(int n, int len = 0)
        {
            List<char> newstr = new List<char>();
            string s = string.Format("{0}", n);
            newstr.Add('#');
            while ((len -= 1) >= s.Length)
                newstr.Add('J');
            newstr.AddRange(s.Select(d => d == '0' ? 'J' : (char)(d + ('A' - '1'))).ToArray());
            return new string(newstr.ToArray());
        }
        /// <summary>
        /// NABCC数字を通常数字に
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public int NabccNumberToNumber(string s)
        {
            // Returns 0 for blank text or text not starting with '#'. Otherwise it reads letters
            // A-J up to the first other character, so "#AB=" gives 12 and "#J" gives 0.
            if (string.IsNullOrWhiteSpace(s))
                return 0;
            if (s.FirstOrDefault() != '#')
                return 0;
            int n = 0;
            foreach (char c in s.Skip(1).TakeWhile(d => d >= 'A' && d <= 'J'))
                n = n * 10 + (c == 'J' ? 0 : c - ('A' - 1));
            return n;
        }
        /// <summary>
        /// NABCC数字に整数を足す
        /// </summary>
        /// <param name="s"></param>
        /// <param name="no"></param>
        /// <returns></returns>
        public string NabccNumberPlusNumber(string s, int no)
        {
            // Decodes, adds, and re-encodes with no padding, so "#I" plus 1 gives "#AJ" and the
            // string grows by one cell.
            return NumberToNabccNumber(NabccNumberToNumber(s) + no);
        }
        /// <summary>
        /// Plain form: '#' followed by the ordinary decimal digits, for example 12 gives "#12".
        /// </summary>
        public string NumberToNabccUnderNumber(int n)
        {
            List<char> newstr = new List<char>();
            newstr.Add('#');
            newstr.AddRange(string.Format("{0}", n));
            return new string(newstr.ToArray());
        }
        /// <summary>
        /// Mirrors NabccNumberToNumber for the plain form: the digits after '#' are read up to the
        /// first non-digit.
        /// </summary>
        public int NabccUnderNumberToNumber(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
                return 0;
            if (s.FirstOrDefault() != '#')
                return 0;
            int n = 0;
            foreach (char c in s.Skip(1).TakeWhile(d => d >= '0' && d <= '9'))
                n = n * 10 + (c - '0');
            return n;
        }
        public string NabccUnderNumberPlusNumber(string s, int no)
        {
            return NumberToNabccUnderNumber(NabccUnderNumberToNumber(s) + no);
        }
        /// <summary>
        /// Renumbers the pages after npg in a chain: each page's header, read from column excell,
        /// supplies the last '#' number, and one more than that is written onto the next page at
        /// the same column. It stops at the last page or at the first header without '#'. Only the
        /// letter form is written. npg must be below MaxPage.
        /// </summary>
        public bool ResetPageNumber(int npg, int excell)
        {
            if (AutoPage == 0)
                return false;
            if (npg < 1 || npg >= MaxPage())
                return false;
            int indexOf = 0;
            while (npg < MaxPage())
            {
                string s = GetLineString(npg++, 0, excell);
                if ((indexOf = s.LastIndexOf("#")) < 0)
                    break;
                SetLineString(npg, 0, NabccNumberPlusNumber(s.Substring(indexOf), 1), excell + indexOf);
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Returns a new double-width page built from clones of pg and pg + 1; the book's own pages
        /// are not changed. If pg is the last page, a blank page is appended to the book first, so
        /// the right half has a source.
        /// </summary>
        public CPage DoublePage(int pg)
        {
            if (pg <= 0 || pg > MaxPage())
                return null;
            if (pg == MaxPage())
                AddPage();

            CPage cpg1 = ClonePage(pg);
            CPage cpg2 = ClonePage(pg + 1);
            // In order: the clone's window is moved one page width in, the next page's lines are
            // set, and the window is widened to two page widths from column 0. The right page's
            // reverse flag is kept in RightPageReverse.
            cpg1.ChangeLeftOfPaperWindow(cpg1.Cell);
            List<CExtendedLine> lsl = cpg2.LineListInPage();
            cpg1.SetLinesFromList(lsl);
            cpg1.ChangeWidthOfPaperWindow(0, Cell * 2);
            cpg1.PgMode = RalveTor.PageMode.Page_Normal_Double;
            cpg1.RightPageReverse = cpg2.PageReverse;
            return cpg1;
        }
        public CPage ClonePage(int pg)
        {
            if (pg < 1 || pg > MaxPage())
                return null;
            return NthPage(pg).Clone();
        }
        /// <summary>
        /// Writes cpg onto page pg. A double page is split instead: the left half goes onto pg, and
        /// the clone, with its window moved by the half width, goes onto pg + 1 together with its
        /// saved reverse flag. The right half is written only if pg + 1 exists, because
        /// CopyPageOnPaperWindow checks the range.
        /// </summary>
        public bool CopyPage(int pg, CPage cpg)
        {
            if (cpg == null)
                return false;
            if (pg < 1 || pg > MaxPage())
                return false;

            if (cpg.PgMode == RalveTor.PageMode.Page_Normal_Double)
            {
                CPage cp1 = cpg.Clone();
                cp1.ChangeWidthOfPaperWindow(0, cp1.Cell / 2);
                cp1.PgMode = RalveTor.PageMode.Page_Normal;
                CopyPageOnPaperWindow(pg, cp1);
                cp1.ChangeLeftOfPaperWindow(cp1.Cell);
                CopyPageOnPaperWindow(pg + 1, cp1);
                PageReverse(pg + 1, cp1.RightPageReverse);
                return true;
            }
            return NthPage(pg).Copy(cpg);
        }
        public bool CopyPageOnPaperWindow(int pg, CPage cpg)
        {
            if (cpg == null)
                return false;
            if (pg < 1 || pg > MaxPage())
                return false;
            return NthPage(pg).CopyOnPaperWindow(cpg);
        }
        public string GetNextLineString(int pg, int ln, bool skippgln)
        {
            string s = "";
            if (++ln >= PageLine(pg))
            {
                if (++pg > MaxPage())
                    return s;
                ln = skippgln ? autopage : 0;
            }
            return Get_Line_String(pg, ln, 0, cell);
        }
        public string GetLineString(int pg, int ln)
        {
            return Get_Line_String(pg, ln, 0, cell);
        }
        /// <summary>
        /// Reads from column l to the end of the page width.
        /// </summary>
        public string GetLineString(int pg, int ln, int l)
        {
            return Get_Line_String(pg, ln, l, (cell - l));
        }
        public string GetUnicodeLine(int pg, int ln, bool convex = true)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return null;
            return cpg.GetUnicodeLine(ln, convex);
        }
        public string GetLineString(int pg, int ln, int l, int m)
        {
            return Get_Line_String(pg, ln, l, m);
        }
        public string GetBrlLine(int pg, int ln)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return null;
            return cpg.GetBrlLine(ln);
        }
        /// <summary>
        /// A missing page counts as false.
        /// </summary>
        public bool ScreenFlag(int pg, int ln)
        {
            var ret = NthPage(pg)?.ScreenFlag(ln);
            return ret == null ? false : ret.Value;
        }
        public string GetLineStringForScreen(int pg, int ln)
        {
            return NthPage(pg)?.GetLineStringForScreen(ln);
        }
        private string Get_Line_String(int pg, int ln, int l, int m)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return null;
            return cpg.GetLineString(ln, l, m);
        }

        public List<CExtendedLine> GetExtendedLineListInPage(int pg)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return null;
            return cpg.LineListInPage();
        }
        public CExtendedLine GetExtendedLine(int pg, int ln)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return null;
            return cpg.GetLineExtended(ln);
        }
        public CExtendedLine GetExtendedLine(int pg, int ln, int l, int n)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return null;
            return cpg.GetLineExtended(ln, l, n);
        }
        public List<char> GetLineList(int pg, int ln)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return null;
            return cpg.GetLineList(ln);
        }
        public IEnumerable<List<char>> GetPageLinesInBookEnumerable()
        {
            List<List<char>> ls = new List<List<char>>();
            int no = 1;
            List<char> lc = new List<char>();
            while ((lc = GetLineList(no++, 0)) != null)
                ls.Add(lc);
            foreach (List<char> l in ls)
                yield return l;
        }

        public int PageLine(int pg)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return 0;
            return cpg.Line;
        }
        public int PageBottomLine(int pg)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return 0;
            return cpg.BottomLine();
        }
        public bool PageFF(int pg)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return false;
            return cpg.FF;
        }
        /// <summary>
        /// Sets the page's FF flag and returns the old value. The PageReverse and PageMode setters
        /// below follow the same pattern.
        /// </summary>
        public bool PageFF(int pg, bool bs)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return false;
            bool v = cpg.FF;
            cpg.FF = bs;
            return v;
        }
        /// <summary>
        /// Counts the pages whose reverse flag is set.
        /// </summary>
        public int PageReverse()
        {
            int c = 0;
            for (int no = 1; no <= MaxPage(); no++)
            {
                CPage cpg = NthPage(no);
                if (cpg == null)
                    break;
                if (cpg.PageReverse)
                    c++;
            }
            return c;
        }
        public bool PageReverse(int pg)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return false;
            return cpg.PageReverse;
        }
        public bool PageReverse(int pg, bool bs)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return false;
            bool v = cpg.PageReverse;
            cpg.PageReverse = bs;
            return v;
        }
        /// <summary>
        /// Clears the reverse flag on every page.
        /// </summary>
        public int ClearPageReverseInBook()
        {
            int c = 0;
            for (int no = 1; no <= MaxPage(); no++)
            {
                CPage cpg = NthPage(no);
                if (cpg == null)
                    break;
                cpg.PageReverse = false;
                if (cpg.PageReverse)
                    c++;
            }
            return c;
        }

        public PageMode PageMode(int pg)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return RalveTor.PageMode.Page_None;
            return cpg.PgMode;
        }
        public PageMode PageMode(int pg, PageMode pgm)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return RalveTor.PageMode.Page_None;
            PageMode v = cpg.PgMode;
            cpg.PgMode = pgm;
            return v;
        }
        public CLineMode LineMode(int pg, int ln)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return CLineMode.LimeNormalLine;
            return cpg.GetLineMode(ln);
        }
        public CLineMode LineMode(int pg, int ln, CLineMode bs)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return CLineMode.LimeNormalLine;
            return cpg.SetLineMode(ln, bs);
        }
        public bool LineCR(int pg, int ln)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return false;
            return cpg.GetLineCR(ln);
        }
        public bool LineCR(int pg, int ln, bool bs)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return false;
            return cpg.SetLineCR(ln, bs);
        }
        public bool LineLF(int pg, int ln)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return false;
            return cpg.GetLineLF(ln);
        }
        public bool LineLF(int pg, int ln, bool bs)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return false;
            return cpg.SetLineLF(ln, bs);
        }
        public int GetLineStep(int pg, int ln)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return -1;
            return cpg.GetLineStep(ln);
        }
        public int SetLineStep(int pg, int ln, int step)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return -1;
            return cpg.SetLineStep(ln, step);
        }

        public bool ExistGuideline(int pg)
        {
            if (pg < 1 || pg > BkPages.Count())
                return false;
            return BkPages[pg - 1].ExistGuideLine();
        }

        //extendeddots
        public int ExistExtendDots()
        {
            int ct = 0;
            foreach (CPage cpg in BkPages)
                if (cpg.ExistExtendedDots())
                    ct++;
            return ct;
        }
        public bool ExistExtendedDots(int pg)
        {
            if (pg < 1 || pg > BkPages.Count())
                return false;
            return BkPages[pg - 1].ExistExtendedDots();
        }
        public bool ExistExtendedDotsWithoutGuideline(int pg)
        {
            if (pg < 1 || pg > BkPages.Count())
                return false;
            return BkPages[pg - 1].ExistExtendedDotsWithoutGuideline();
        }
        /// <summary>
        /// Returns false and does nothing when no page has extended dots. Otherwise it clears every
        /// page that has them.
        /// </summary>
        public bool ClearExtendedDots()
        {
            if (ExistExtendDots() == 0)
                return false;
            int no = 0;
            CPage cpg;
            while ((cpg = NthPage(++no)) != null)
            {
                if (cpg.ExistExtendedDots())
                    cpg.ClearExtendedDotsInPage();
            }
            return true;
        }
        #region エディットバー用
        /// <summary>
        /// These edit-bar lists all return an empty list when endpg &lt; strpg, strpg &lt; 1 or
        /// endpg &gt; MaxPage, and otherwise list the 1-based pages in the range that meet each
        /// filter.
        /// </summary>
        public List<int> AllEdelPageList(int strpg, int endpg)
        {
            List<int> lspg = new List<int>();
            if (endpg < strpg) return lspg;
            if (strpg < 1 || endpg > MaxPage()) return lspg;
            for (int pg = strpg; pg <= endpg; pg++)
            { if (Edel(pg)) lspg.Add(pg); }
            return lspg;
        }
        public List<int> EdelPageListWithoutUra(int strpg, int endpg)
        {
            List<int> lspg = new List<int>();
            if (endpg < strpg) return lspg;
            if (strpg < 1 || endpg > MaxPage()) return lspg;
            for (int pg = strpg; pg <= endpg; pg++)
            { if (Edel(pg) && !Edel(pg, "ura")) lspg.Add(pg); }
            return lspg;
        }
        public List<int> EdelUraPageList(int strpg, int endpg)
        {
            List<int> lspg = new List<int>();
            if (endpg < strpg) return lspg;
            if (strpg < 1 || endpg > MaxPage()) return lspg;
            for (int pg = strpg; pg <= endpg; pg++)
            { if (Edel(pg, "ura")) lspg.Add(pg); }
            return lspg;
        }
        public List<int> BraillePageListWithoutEdel(int strpg, int endpg)
        {
            List<int> lspg = new List<int>();
            if (endpg < strpg) return lspg;
            if (strpg < 1 || endpg > MaxPage()) return lspg;
            for (int pg = strpg; pg <= endpg; pg++)
            { if (!Edel(pg)) lspg.Add(pg); }
            return lspg;
        }
        /// <summary>
        /// Lists pages with no Edel and pages whose Edel is not of the "ura" type.
        /// </summary>
        public List<int> BraillePageListWithoutUra(int strpg, int endpg)
        {
            List<int> lspg = new List<int>();
            if (endpg < strpg) return lspg;
            if (strpg < 1 || endpg > MaxPage()) return lspg;
            for (int pg = strpg; pg <= endpg; pg++)
            { if (Edel(pg)) { if (!Edel(pg, "ura")) lspg.Add(pg); } else lspg.Add(pg); }
            return lspg;
        }
        #endregion

        /// <summary>
        /// Counts the pages for which the page's Edel(etp) is true; etp null is passed through as
        /// given.
        /// </summary>
        public int Edel(string etp = null)
        {
            int ct = 0;
            foreach (CPage cpg in BkPages)
            {
                if (cpg.Edel(etp))
                    ct++;
            }
            return ct;
        }
        public bool Edel(int pg, string etp = null)
        {
            if (NthPage(pg) == null)
                return false;
            return NthPage(pg).Edel(etp);
        }
        public int TotalEdelPossibility(string etp = null)
        {
            int ct = 0;
            foreach (CPage cpg in BkPages)
            {
                if (cpg.EdelPossibility(etp))
                    ct++;
            }
            return ct;
        }

        public bool EdelPossibility(int pg, string etp = null)
        {
            if (NthPage(pg) == null)
                return false;
            return NthPage(pg).EdelPossibility(etp);
        }
        public string GetEdelFolderName()
        {
            return GetEdelFolderName(FileName);
        }
        /// <summary>
        /// Folder beside the file, named after it with "_Edel" appended, for example dir/book.txt
        /// gives dir/book_Edel.
        /// </summary>
        public string GetEdelFolderName(string fname)
        {
            string dir = Path.GetDirectoryName(fname);
            string str = Path.GetFileNameWithoutExtension(fname) + "_Edel";
            return Path.Combine(dir, str);
        }
        /// <summary>
        /// sheet is 1-based here and 0-based for the page.
        /// </summary>
        public List<string> GetEdelForEdlFile(int pg, int sheet = 1)
        {
            if (NthPage(pg) == null)
                return null;
            return NthPage(pg).GetEdelForEdlFile(sheet - 1);
        }
        public string EdelFileName(int pg, int sheet = 1)
        {
            return EdelFileName(FileName,pg, sheet);
        }
        /// <summary>
        /// Returns null for an empty file name or a missing page. The page number is padded to
        /// three digits, so page 7, sheet 1 gives book_Edel007_1.edl inside the _Edel folder.
        /// </summary>
        public string EdelFileName(string edlfn, int pg, int sheet = 1)
        {
            if (string.IsNullOrEmpty(edlfn))
                return null;
            
            if (NthPage(pg) == null)
                return null;
            string dir = GetEdelFolderName(edlfn);
            List<char> str = new List<char>();
            str.AddRange(Path.GetFileNameWithoutExtension(edlfn));
            str.AddRange(string.Format("_Edel{0}_{1}.edl", pg.ToString("000"), sheet));
            return Path.Combine(dir, new string(str.ToArray()));
        }
        /// <summary>
        /// Calls every page's ClearEdel and returns true.
        /// </summary>
        public bool ClearEdel()
        {
            for (int no = 1; no <= MaxPage(); no++)
                NthPage(no).ClearEdel();
            return true;
        }
        public bool ClearEdel(int pg)
        {
            if (NthPage(pg) == null)
                return false;
            return NthPage(pg).ClearEdel();
        }
        public string EdelGetLineString(int pg, int ln)
        {
            return Edel_Get_Line_String(pg, ln);
        }
        private string Edel_Get_Line_String(int pg, int ln)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return null;
            return cpg.EdelGetLine(ln);
        }
        /// <summary>
        /// Empty means one page with no Edel and only spaces in every line from index autopage on;
        /// header lines are ignored, so an auto page number alone does not make the book non-empty.
        /// A book with no pages also counts as empty.
        /// </summary>
        public bool IsEmptyBook()
        {
            if (MaxPage() > 1)
                return false;
            if (Edel(1))
                return false;
            bool bEmpty = true;
            int no = autopage - 1;
            List<char> lsc = null;
            while ((lsc = GetLineList(1, ++no)) != null)
            {
                if (!lsc.All(c => c == ' '))
                {
                    bEmpty = false;
                    break;
                }
            }
            return bEmpty;
        }
        #endregion

        #region 行の設定・取得
        public string SetLineString(int pg, int ln, string str)
        {
            return Set_Line_String(pg, ln, str, 0, cell);
        }
        public string SetLineString(int pg, int ln, string str, int l)
        {
            // Writes starting at column l and up to the end of the page width.
            return Set_Line_String(pg, ln, str, l, (cell - l));
        }
        public string SetLineString(int pg, int ln, string str, int l, int m)
        {
            return Set_Line_String(pg, ln, str, l, m);
        }
        private string Set_Line_String(int pg, int ln, string str, int l, int m)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return null;
            return cpg.SetLineString(ln, str, l, m);
        }

        public int SetExtendedLineFromListInPage(int pg, List<CExtendedLine> exl)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return -1;
            return cpg.SetLinesFromList(exl);
        }
        public CExtendedLine SetExtendedLine(int pg, int ln, CExtendedLine exl)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return null;
            return cpg.SetLineExtended(ln, exl);
        }

        public List<char> SetLineList(int pg, int ln, List<char> ls)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return null;
            return cpg.SetLineList(ln, ls);
        }
        /// <summary>
        /// double gnb_9*
        /// </summary>
        /// <param name="bs"></param>
        /// <param name="PlusPg"></param>
        /// <returns></returns>
        public int SetInterLineFromGnb(byte[] bs, int PlusPg = 0)
        {
            if (bs.Length < Cell / 4 + 3)
                return -1;

            int l_cnt = ((int)bs[0]) + (256 * ((int)bs[1]));
            if (l_cnt <= 0) return -1;
            l_cnt--;

            int pg = l_cnt / Line + 1;
            int ln = l_cnt % Line;

            char[] lstr = new char[Cell];
            int p = 0;
            for (int i = 3; i < Cell / 4 + 3; i++)
            {
                byte bt = bs[i];
                for (int j = 0; j < 4; j++)
                {
                    // Bit values 1, 2 and 3 map to 'B', '^' and 'G', and 0 maps to a space. For
                    // example, 0x1B yields "G^B ". If Cell is not a multiple of four, the last
                    // cells stay '\0'.
                    switch (bt & 3)
                    {
                        case 1:
                            lstr[p++] = 'B'; break;
                        case 2:
                            lstr[p++] = '^'; break;
                        case 3:
                            lstr[p++] = 'G'; break;
                        default:
                            lstr[p++] = ' '; break;
                    }
                    bt >>= 2;
                }
            }
            var s = new string(lstr);
            // PlusPg shifts the target page. The reverse flag is set before the line is stored.
            CPage cpg = NthPage(pg + PlusPg);
            if (cpg == null) return -1;
            if (bs[2] == 108/*l*/) PageReverse(pg + PlusPg, true);
            return cpg.SetInterLine(ln, s);
        }
        /// <summary>
        /// Joins each page's extended-dot records, in page order, into one byte list.
        /// </summary>
        public List<byte> GetExtendedDotForGnbFile()
        {
            List<byte> lsb = new List<byte>();
            for (int pg = 1; pg <= MaxPage(); pg++)
            {
                List<byte[]> lsbl = NthPage(pg).GetExtendedDotLineForGnbFile(pg);
                if (lsbl.Count() > 0)
                {
                    foreach (byte[] bs in lsbl)
                        lsb.AddRange(bs);
                }
            }
            return lsb;
        }
        #endregion

        public int AddEdel(int pg, CEdel edel)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return -1;
            return cpg.AddEdel(edel);
        }

        public int ReadFlag(int pg, int ln)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return -1;
            return cpg.ReadFlag(ln);
        }
        public int ReadFlag(int pg, int ln, int fv)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return -1;
            return cpg.ReadFlag(ln, fv);
        }
        public int ReadBrlFlag(int pg, int ln)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return -1;
            return cpg.ReadBrlFlag(ln);
        }
        public int ReadBrlFlag(int pg, int ln, int fv)
        {
            CPage cpg = NthPage(pg);
            if (cpg == null)
                return -1;
            return cpg.ReadBrlFlag(ln, fv);
        }

        #region 前と次の本
        public CBook Prev()
        {
            return prevp;
        }
        /// <summary>
        /// Replaces only this book's previous link and returns the old one; the other book's links
        /// are not updated. Next(CBook) works the same way.
        /// </summary>
        public CBook Prev(CBook pv)
        {
            CBook v1 = prevp;
            prevp = pv;
            return v1;
        }
        public CBook Next()
        {
            return nextp;
        }
        public CBook Next(CBook np)
        {
            CBook v1 = nextp;
            nextp = np;
            return v1;
        }
        #endregion

        #region プロパティ
        public int AutoPage
        {
            set { autopage = value; }
            get { return autopage; }
        }
        public int AutoPagePosition
        {
            set { autopageposition = value; }
            get { return autopageposition; }
        }
        /// <summary>
        /// Setting the path also refreshes LoadFileNameOnly with its file-name part, and
        /// SaveFileName does the same for SaveFileNameOnly.
        /// </summary>
        public string FileName
        {
            set
            {
                filename = value;
                LoadFileNameOnly = Path.GetFileName(filename);
            }
            get { return filename; }
        }
        public string SaveFileName
        {
            set { 
                save_filename = value;
                SaveFileNameOnly = Path.GetFileName(save_filename);
            }
            get { return save_filename; }
        }
        public int Cell
        {
            get { return cell; }
        }
        public int Line
        {
            get { return line; }
        }
        /// <summary>
        /// Same as MaxPage: the current page count.
        /// </summary>
        public int Page
        {
            get { return MaxPage(); }
        }
        #endregion
    }
}
