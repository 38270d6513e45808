/*
 * Holds one line of fixed-width braille cells as a list of chars, each packing a cell code in its
 * low 7 bits, an extended-dot level in 0x100 steps (bits 8 and 9) and a back-face mark in bit 10
 * (0x400). The Set methods write one layer over a cell range and keep the others, and the Get
 * methods read one layer back out. GetCalvifenLine and SetFromCalvifenLine turn all the layers
 * into tagged text lines and back. The cell list is only touched under the _sync lock, and most
 * cell changes set both read flags to 1 and clear ScreenFlag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalveTor {

    public class CLine {
        public bool ScreenFlag { get; private set; }

        #region private member
        private object _sync = new object();
        private object _step = new object();
        private object _cr = new object();
        private object _lf = new object();
        private object _linemode = new object();

        private List<char> line = new List<char>();
        private CLineMode line_mode = CLineMode.LimeNormalLine;
        private int cell = 80;
        private int step = 33;
        private bool[] carriagereturn = new bool[2];
        int rflag = -1;     //read flag
        int bflag = -1;     //brl flag
        /// <summary>
        /// Bit 10 marks a back-face dot; BackFaceOff (0x3FF) keeps the code and extended-dot bits
        /// and drops that mark.
        /// </summary>
        char BackFace = '\u0400';
        char BackFaceOff = '\u03FF';
        string Nabcc_concave = " Z1VNMY,)(/U'-K*8\";3694705S2>=<PA@^CFIDGJEH._%$[?]W:\\+#RX&!OTQBL";

        /// <summary>
        /// Indexed by a 7-bit cell code minus 32, so its 64 entries cover codes 32 to 95.
        /// </summary>
        char[] Brl_System_Unicode = new char[] {' ', '⠮', '⠐', '⠼', '⠫', '⠩', '⠯', '⠄', '⠷', '⠾', '⠡', '⠬', '⠠', '⠤', '⠨', '⠌',
            '⠴', '⠂', '⠆', '⠒', '⠲', '⠢', '⠖', '⠶', '⠦', '⠔', '⠱', '⠰', '⠣', '⠿', '⠜', '⠹', '⠈',
            '⠁', '⠃', '⠉', '⠙', '⠑', '⠋', '⠛', '⠓', '⠊', '⠚', '⠅', '⠇', '⠍', '⠝', '⠕', '⠏', '⠟',
            '⠗', '⠎', '⠞', '⠥', '⠧', '⠺', '⠭', '⠽', '⠵', '⠪', '⠳', '⠻', '⠘', '⠸'};
        #endregion

        /// <summary>
        /// Fills the line with cl spaces and sets both read flags to 1.
        /// </summary>
        public CLine(int cl) {
            cell = cl;
            line.Clear();
            line.AddRange(Enumerable.Repeat<char>(' ', cell));
            rflag = bflag = 1;
        }
        /// <summary>
        /// Copies only the first cell positions of the source, using the source's cell count, which
        /// this line takes on. The list is replaced under this object's lock, while the source's
        /// GetLineList takes the source's own lock.
        /// </summary>
        public void Copy(CLine cln) {
            this.cell = cln.Cell;
            lock (_sync) {
                line.Clear();
                line.AddRange(cln.GetLineList(0, cell));
                this.ScreenFlag = false;
            }
            this.step = cln.step;
            this.LF = cln.LF;
            this.CR = cln.CR;
            this.LineMode = cln.LineMode;
            rflag = bflag = 1;
        }
        public CLine Clone() {
            CLine cln = new CLine(this.Cell);
            cln.Copy(this);
            return cln;
        }

        // CALVIFEN
        public List<string> GetCalvifenLine(int hight, int l, int m) {
            // Builds the tagged text for cells l to l+m-1. It starts with a <line> header carrying
            // cr and lf attributes, plus a hight attribute only when Step differs from the given
            // default; for example, CR on, Step 30 and hight 33 give <line cr=on hight="30">. Next
            // comes the rightface block, then extention and backface blocks only when those layers
            // exist. Each layer has trailing spaces trimmed, so an all-space layer gives an empty
            // block.
            List<string> ls = new List<string>();
            int st = step;
            string line = "<line";
            if (CR)
                line += " cr=on";
            if (LF)
                line += " lf=on";
            if (st != hight)
                line = line + " hight=\"" + st.ToString() + "\"";
            line += ">";
            ls.Add(line);

            ls.Add("<rightface>");
            GetBackFaceLine(l, m);
            line = GetBrlLine(l, m).TrimEnd(' ');
            if (!string.IsNullOrEmpty(line))
                ls.Add(line);
            ls.Add("</rightface>");

            if (ExistExtendedDots(l, m)) {
                ls.Add("<extention>");
                line = GetExtendedLine(l, m).TrimEnd(' ');
                if (!string.IsNullOrEmpty(line))
                    ls.Add(line);
                ls.Add("</extention>");
            }

            if (ExistBackFace(l, m)) {
                ls.Add("<backface>");
                line = GetBackFaceLine(l, m).TrimEnd(' ');
                if (!string.IsNullOrEmpty(line))
                    ls.Add(line);
                ls.Add("</backface>");
            }
            ls.Add("</line>");
            return ls;
        }
        /// <summary>
        /// Needs at least two lines, with &lt;line at the start and &lt;/line&gt; at the end, or it
        /// returns false without touching the cells. It resets every cell to a space, then writes
        /// the base layer first, because SetLine replaces whole chars, before the back-face and
        /// extended layers, which only change their own bits.
        /// </summary>
        public bool SetFromCalvifenLine(List<string> ls, int l, int m) {
            if (ls.Count() < 2)
                return false;
            if (ls.First().IndexOf("<line") < 0)
                return false;
            if (ls.Last().IndexOf("</line>") < 0)
                return false;

            lock (_sync) {
                line.Clear();
                line.AddRange(Enumerable.Repeat<char>(' ', cell));
            }
            rflag = bflag = 1;

            string one = ls.First();
            // cr and lf are only ever set to true here; when an attribute is absent, the earlier
            // value stays.
            if (one.IndexOf("cr=on") > 0)
                CR = true;
            if (one.IndexOf("lf=on") > 0)
                LF = true;
            int stp = 0;
            // Reads exactly two characters after the opening quote, so Step is set only from a
            // two-digit value such as 30.
            int ix = one.IndexOf("hight=\"");
            if (ix > 0)
                if (int.TryParse(one.Substring(ix + 7, 2), out stp))
                    Step = stp;
            // Takes the first line after <rightface>; if that line is already the closing tag, the
            // block was empty and m spaces are written instead.
            string one_line = ls.SkipWhile(c => !c.Contains("<rightface>")).Skip(1).FirstOrDefault();
            if (one_line.Contains("</rightface>"))
                one_line = new string(' ', m);
            SetLine(one_line, l, m);

            // With no backface content, the back-face bits stay as the reset above left them.
            string back_line = ls.SkipWhile(c => !c.Contains("<backface>")).Skip(1).FirstOrDefault();
            if (string.IsNullOrEmpty(back_line))
                back_line = null;
            else
                if (back_line.Contains("</backface>"))
                back_line = null;
            if (!string.IsNullOrEmpty(back_line))
                SetBackFaceLine(back_line, l, m);

            string ext_line = ls.SkipWhile(c => !c.Contains("<extention>")).Skip(1).FirstOrDefault();
            if (string.IsNullOrEmpty(ext_line))
                ext_line = null;
            else
                if (ext_line.Contains("</extent>"))
                ext_line = null;
            if (!string.IsNullOrEmpty(ext_line))
                SetExtendedLine(ext_line, l, m);
            ScreenFlag = false;
            return true;
        }

        // 6dot Brl
        public string GetBrlLine(int l, int m) {
            return new string(GetBrlLineList(l, m).ToArray());
        }
        /// <summary>
        /// Masking with 0x7F drops the extended and back-face bits; for example, 0x541 becomes
        /// 0x41.
        /// </summary>
        public List<char> GetBrlLineList(int l, int m) {
            return GetLineList(l, m).Select(c => (char)(c & 0x7F)).ToList();
        }

        //通常ライン
        public string GetLineForScreen(int l, int m) {
            // Marks the line as fetched for display; each Set method clears this flag again.
            ScreenFlag = true;
            return new string(GetLineList(l, m).ToArray());
        }
        public string GetLine(int l, int m) {
            return new string(GetLineList(l, m).ToArray());
        }
        /// <summary>
        /// Returns a copy taken under the lock, so the caller may change it; an l past the end
        /// gives an empty list.
        /// </summary>
        public List<char> GetLineList(int l, int m) {
            List<char> ls = new List<char>();
            lock (_sync) {
                ls.AddRange(line.Skip(l).Take(m));
            }
            return ls;
        }

        public string GetUnicodeLineString(int l, int m, bool convex = true) {
            // Each code is masked to 7 bits and looked up at code minus 32. For concave output it
            // is first remapped through Nabcc_concave at the same offset, and the resulting cells
            // are then reversed left to right.
            char[] ca = GetLineList(l, m).Select(c => (char)(c & 0x7F)).
                    Select(c => Brl_System_Unicode[(convex ? c : Nabcc_concave[c - 32]) - 32]).ToArray();
            if (!convex)
                ca = ca.Reverse().ToArray();
            return new string(ca);
        }

        /// <summary>
        /// Overwrites cells l to l+m-1 with ls, padding with spaces when ls is shorter, and returns
        /// the earlier contents. Whole chars are replaced, so the extended and back-face bits in
        /// that range are lost. l+m must not exceed the list length, or the indexer throws.
        /// </summary>
        public List<char> SetLine(List<char> ls, int l, int m) {
            List<char> retls = new List<char>();
            if (m == 0)
                return retls;
            lock (_sync) {
                retls.AddRange(line.Skip(l).Take(m).ToArray());
                for (int i = 0; i < m; i++)
                    if (i < ls.Count())
                        line[l + i] = ls[i];
                    else
                        line[l + i] = ' ';
                rflag = bflag = 1;
            }
            ScreenFlag = false;
            return retls;
        }
        /// <summary>
        /// Works like the list overload, but an m of 0 still sets the read flags and clears
        /// ScreenFlag.
        /// </summary>
        public string SetLine(string s, int l, int m) {
            lock (_sync) {
                string prevstr = new string(line.Skip(l).Take(m).ToArray());
                if (m > 0)
                    for (int i = 0; i < m; i++)
                        if (i < s.Length)
                            line[l + i] = s[i];
                        else
                            line[l + i] = ' ';
                rflag = bflag = 1;
                ScreenFlag = false;
                return prevstr;
            }
        }

        //拡張ドット
        public List<char> SetExtendedLine(List<char> ls, int l1, int l2) {
            List<char> prevlist = new List<char>();
            lock (_sync) {
                foreach (var c in line.Skip(l1).Take(l2))
                    prevlist.Add(c);
                // Masking with 0x047F keeps the code and the back-face bit and clears the old
                // level; B, ^ and G then add 0x100, 0x200 or 0x300. For example, 'A' (0x41) with G
                // becomes 0x341, and any other mark leaves level 0.
                foreach (var i in Enumerable.Range(0, Cell).Skip(l1).Take(l2)) {
                    char c = (char)(line[i] & 0x047f);

                    char code;
                    if (i - l1 < ls.Count())
                        code = ls[i - l1];
                    else
                        code = ' ';
                    switch (code) {
                        case 'B': c = (char)(c + 256); break;
                        case '^': c = (char)(c + 512); break;
                        case 'G': c = (char)(c + 768); break;
                    }
                    line[i] = c;
                }
                rflag = bflag = 1;
            }
            ScreenFlag = false;
            return prevlist;
        }
        public string SetExtendedLine(string s, int l1, int l2) {
            return new string(SetExtendedLine(s.ToList(), l1, l2).ToArray());
        }
        public List<char> GetExtendedLineList(int l1, int l2) {
            List<char> ls = new List<char>();
            if (ExistExtendedDots(l1, l2) == false)
                return ls;
            lock (_sync) {
                foreach (int i in Enumerable.Range(0, Cell).Skip(l1).Take(l2)) {
                    char code = ' ';
                    // The checks run in rising order, so the highest threshold passed wins: 0x341
                    // masked is above 0x300 and gives G.
                    if ((line[i] & BackFaceOff) > 0x0100)
                        code = 'B';
                    if ((line[i] & BackFaceOff) > 0x0200)
                        code = '^';
                    if ((line[i] & BackFaceOff) > 0x0300)
                        code = 'G';
                    ls.Add(code);
                }
                rflag = bflag = 1;
            }
            return ls;
        }
        public string GetExtendedLine(int l1, int l2) {
            // Returns null rather than an empty string when no cell in the range has an extended
            // level.
            if (GetExtendedLineList(l1, l2).Count() >= 1)
                return new string(GetExtendedLineList(l1, l2).ToArray());
            else
                return null;
        }

        //裏面
        public List<char> SetBackFaceLine(List<char> ls, int l1, int l2) {
            List<char> prevlist = new List<char>();
            lock (_sync) {
                foreach (var c in line.Skip(l1).Take(l2))
                    prevlist.Add(c);

                foreach (int i in Enumerable.Range(0, Cell).Skip(l1).Take(l2)) {
                    char ct;
                    if (i - l1 < ls.Count())
                        ct = ls[i - l1];
                    else
                        ct = ' ';
                    // Clears bit 10 first and sets it again only for a non-space char in ls, so
                    // the code and level bits are kept.
                    line[i] = (char)(line[i] & BackFaceOff);
                    if (ct != ' ')
                        line[i] = (char)(line[i] + BackFace);
                }
                rflag = bflag = 1;
            }
            ScreenFlag = false;
            return prevlist;
        }
        public string SetBackFaceLine(string s, int l1, int l2) {
            return new string(SetBackFaceLine(s.ToList(), l1, l2).ToArray());
        }
        public List<char> GetBackFaceLineList(int l1, int l2) {
            List<char> ls = new List<char>();
            if (ExistBackFace(l1, l2) == false)
                return ls;
            lock (_sync) {
                // Cells with bit 10 set show their 7-bit code; all others show a space.
                ls.AddRange(line.Skip(l1).Take(l2).Select(c => (c & BackFace) > 0 ? (char)(c & 0x7f) : ' '));
                rflag = bflag = 1;
            }
            return ls;
        }
        public string GetBackFaceLine(int l1, int l2) {
            if (GetBackFaceLineList(l1, l2).Count() >= 1)
                return new string(GetBackFaceLineList(l1, l2).ToArray());
            else
                return null;
        }

        //gnb handling
        public byte[] GetExtendedLineForGnbFile(int linesfromtop, bool pagereverse, int l, int m) {
            // When there are no extended dots, no record is made (null) unless pagereverse is set;
            // in that case a record of m spaces is still built.
            string str = GetExtendedLine(l, m);
            if (string.IsNullOrWhiteSpace(str) && pagereverse == false)
                return null;
            if (string.IsNullOrWhiteSpace(str))
                str = new string(' ', m);
            // The layout is two bytes of linesfromtop+1, low byte first, then 0x6C or 0x20 for
            // pagereverse, then one byte per four cells, with cell k in bits 2k and 2k+1 (space 0,
            // B 1, ^ 2, G 3). For example, B, ^, G and a space give 1 + 8 + 48 = 0x39. Cells after
            // the last full group of four are not written.
            byte[] ba = new byte[m / 4 + 3];
            int j = 0;
            ba[j++] = (byte)((linesfromtop + 1) % 0x100);
            ba[j++] = (byte)((linesfromtop + 1) / 0x100);
            ba[j++] = pagereverse ? (byte)0x6c : (byte)0x20;
            byte b = 0;
            for (int i = 0; i + 4 <= m; i += 4) {
                b = 0;
                for (int k = 0; k < 4; k++) {
                    byte c = 0;
                    switch (str[i + k]) {
                        case 'B': c = 1; break;
                        case '^': c = 2; break;
                        case 'G': c = 3; break;
                    }
                    c <<= k * 2;
                    b |= c;
                }
                ba[j++] = b;
            }
            return ba;
        }

        // more specific purposes
        public bool ExistExtendedDots(int l1, int l2) {
            bool existedots = false;
            lock (_sync) {
                // A masked value above 0x100 means a level of 1 or higher.
                existedots = line.Skip(l1).Take(l2).Any(c => (c & BackFaceOff) > 0x0100);
            }
            return existedots;
        }
        public bool ExistBackFace(int l1, int l2) {
            bool exsitfaces = false;
            lock (_sync) {
                exsitfaces = line.Skip(l1).Take(l2).Any(c => (c & BackFace) > 0);
            }
            return exsitfaces;
        }
        /// <summary>
        /// Tests for plain spaces only, so a space carrying extended or back-face bits does not
        /// count as empty.
        /// </summary>
        public bool IsSpaceLine(int l1, int l2) {
            lock (_sync) {
                return line.Skip(l1).Take(l2).All(c => c == ' ');
            }
        }

        //public parameters
        public int Cell { get { return cell; } }
        /// <summary>
        /// Each property has its own lock object, separate from _sync, which guards only that
        /// field.
        /// </summary>
        public int Step { get { lock (_step) return step; } set { lock (_step) step = value; } }
        public bool LF { get { lock (_lf) return carriagereturn[1]; } set { lock (_lf) carriagereturn[1] = value; } }
        /// <summary>
        /// Setting CR or LineMode sets the read flags; setting Step or LF does not.
        /// </summary>
        public bool CR { get { lock (_cr) return carriagereturn[0]; } set { lock (_cr) { carriagereturn[0] = value; rflag = bflag = 1; } } }
        public CLineMode LineMode { get { lock (_linemode) return line_mode; } set { lock (_linemode) { line_mode = value; rflag = bflag = 1; } } }
        /// <summary>
        /// Writes are ignored while a flag is negative; it starts at -1, but the constructor sets
        /// it to 1.
        /// </summary>
        public int ReadFlag { get { return rflag; } set { if (rflag >= 0)rflag = value; } }
        public int ReadBrlFlag { get { return bflag; } set { if (bflag >= 0)bflag = value; } }
    }
}
