using System.Collections.Generic;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace RalveTor {
    public class CPage {
		/// <summary>
		/// Carried across by Copy and CopyOnPaperWindow; nothing else in this class reads it.
		/// </summary>
		public bool RightPageReverse { get; set; }
		private List<CLine> PLines = new List<CLine>();
        /// <summary>
        /// Marker substrings for ExistNoteLine, IsNoteLine and BottomLine; a plain Contains test is
        /// used, so any one of them anywhere in a row's windowed text makes that row a note line.
        /// </summary>
        private static string[] chu = new string[] {"3333333333 @N3 3333333333", "3333333333 ,NOTE 3333333333", "3333333333 ,NOTES 3333333333" };
        private CPaperWindow Paper_Window;
        /// <summary>
        /// Replaced by the window width in the constructor and by ChangeWidthOfPaperWindow; it is
        /// the default slice length for every windowed read and write.
        /// </summary>
        private int cell = 32;
        /// <summary>
        /// Minimum line count: MinusLine, RemoveLinesOverLine and AutoSetLineModeInPage never
        /// shrink the page below it, while the Line property reports the actual row count.
        /// </summary>
        private int line = 22;
        /// <summary>
        /// Recomputed by init from cell and line; 33 is the default and 42 is used for short pages.
        /// </summary>
        private int linestep = 33;
        private bool formfeed = false;
        private bool reverse = false;
        public PageMode PgMode { get; set; } = PageMode.Page_Normal;
        private List<CEdel> Edel_Sheet = new List<CEdel>();
        /// <summary>
        /// 1-based index into Edel_Sheet; 0 means no sheet is selected.
        /// </summary>
        private int Current_EdeL_Sheet = 0;
		private Regex RegLeft = new Regex("(?:=#[A-J]{1,3};L=|;<.*?L>)");
		private Regex RegPageType = new Regex(";<.*?>");
        /// <summary>
        /// Characters allowed by CheckCharsForUpperTwoDots; a row made only of these is classed as
        /// an upper one-dot line.
        /// </summary>
        private string Upper4Dots_Chars = " ABCDEFGHIJ13@^\"";
        /// <summary>
        /// Fallback test in BelowNoteLineOrNote, used when no marker from chu is present on the
        /// page.
        /// </summary>
        private Regex RgxChu = new Regex("\\s{4,}7(;P#[A-J]{1,3}S\\s){0,1}@N37\\s*$");

        /// <summary>
        /// The window width becomes cell, while each CLine is built with the window's full Cell
        /// length so the window can slide later without losing data.
        /// </summary>
        public CPage(CPaperWindow cpw, int ln)
        {
            Paper_Window = cpw;
            cell = cpw.Width;
            line = ln;
            init();
        }

        /// <summary>
        /// Discards every existing row and rebuilds `line` blank rows, so callers must restore
        /// content afterwards. Example: cell 32 with 18 lines gives linestep 42; cell 32 with 22
        /// lines keeps 33; cell 40 needs 20 lines or fewer to get 42.
        /// </summary>
        void init()
        {
            linestep = 33;
            if ((cell == 32) && (line <= 18))
            {
                linestep = 42;
            }
            if ((cell == 40) && (line <= 20))
            {
                linestep = 42;
            }
            PgMode = PageMode.Page_Normal;
            PLines.Clear();
            foreach(var _ in Enumerable.Range(0, line))
            {
                PLines.Add(new CLine(Paper_Window.Cell));
            }
		}

		/// <summary>
		/// The getter returns the live window, so this mutates it in place and keeps Left within
		/// 0..Cell-Width. Example: Cell 40, Width 32, left 10 gives 10+32 &gt; 40, so Left becomes
		/// 8. The cell field is left unchanged.
		/// </summary>
		public int ChangeLeftOfPaperWindow(int left)
		{
			if (left < 0)
			{
				left = 0;
			}
			if ((left + PaperWindow.Width) > PaperWindow.Cell) {
				PaperWindow.Left = PaperWindow.Cell - PaperWindow.Width;
			} else {
				PaperWindow.Left = left;
			}
			return PaperWindow.Left;
		}

		/// <summary>
		/// Width is capped at Cell and then at Cell-left, and cell follows it so every later
		/// windowed access uses the new width. Example: Cell 40, left 10, width 40 passes the first
		/// cap and is then cut to 30.
		/// </summary>
		public int ChangeWidthOfPaperWindow(int left, int width)
		{
			if (left < 0)
			{
				left = 0;
			}
			if (width > PaperWindow.Cell)
			{
				width = PaperWindow.Cell;
			}
			if ((left + width) > PaperWindow.Cell) {
				width = PaperWindow.Cell - left;
			}
			PaperWindow.Left = left;
			PaperWindow.Width = width;
			cell = PaperWindow.Width;
			return PaperWindow.Width;
		}

		public bool Edel(string etp = null) {
			if (Edel_Sheet.Count() < 1) {
				return false;
			}
			if (string.IsNullOrEmpty(etp))
			{
				return true;
			}
			if (etp.Contains("ura"))
			{
				var rg = RegPageType.Match(GetLineString(0));
				if (!rg.Success)
				{
					return false;
				}
				var rge = new Regex(";<E.*?U\\s?>");
				return rge.Match(rg.Value).Success;
			}
			return true;
		}

		/// <summary>
		/// Looks past real sheets to the line-0 tag: the character right after ";&lt;" must be 'E'.
		/// For "ura" the last non-space before '&gt;' must also be 'U'. Example: ";&lt;EU &gt;"
		/// reversed is "&gt; UE&lt;;"; skipping '&gt;' and the space leaves 'U', so the result is
		/// true.
		/// </summary>
		public bool EdelPossibility(string edl=null)
		{
			if (Edel(edl))
			{
				return true;
			}
			var rg = RegPageType.Match(GetLineString(0));
			if (!rg.Success)
			{
				return false;
			}
			if (rg.Value.Skip(2).FirstOrDefault() != 'E')
			{
				return false;
			}
			if (string.IsNullOrEmpty(edl) || !edl.Contains("ura"))
			{
				return true;
			}
			return rg.Value.Reverse().Skip(1).FirstOrDefault(d => d != ' ') == 'U';
		}

		/// <summary>
		/// Width is Cell*15-1, and height is 31 per row for 22 or 24 rows plus 2. Example: Cell 32
		/// with 22 lines gives 479 x 684; Cell 40 with 24 lines gives 599 x 746. The "ura" case
		/// always uses the 479 x 684 size.
		/// </summary>
		public EdelPaperSize GetEdelPaperSize()
		{
			var ww = Cell * 15 - 1;
			var wh = ((Line <= 22) ? 22 : 24) * 31 + 2;
			if (Edel("ura"))
			{
				ww = 479;
				wh = 684;
			}
			return new EdelPaperSize(ww, wh);
		}

		/// <summary>
		/// The getter hands out the stored instance, so callers can change it in place. The setter
		/// builds a new CPaperWindow from the value's Left, Width, Top and Height and does not keep
		/// the caller's object.
		/// </summary>
		public CPaperWindow PaperWindow
        {
            get { return Paper_Window; }
            set
            {
                Paper_Window = new CPaperWindow(value.Left, value.Width, value.Top, value.Height);
            }
        }

		/// <summary>
		/// The new page has cpw.Height rows. Source rows past that count are dropped, because
		/// Set_LineExtended writes nothing for an index out of range.
		/// </summary>
		public CPage CloneOnPaperWindow(CPaperWindow cpw)
		{
			var p = new CPage(cpw, cpw.Height);
			p.CopyOnPaperWindow(this);
			return p;
		}

		/// <summary>
		/// Copies row text and flags through this page's own window slice, plus the mode, form
		/// feed, reverse flags and edel sheets. Cell and linestep are not copied. Each source sheet
		/// is rebuilt line by line by moving the source's current-sheet index, which is then
		/// restored.
		/// </summary>
		public bool CopyOnPaperWindow(CPage cpg)
		{
			var lst = cpg.LineListInPage();
			SetLinesFromList(lst);
			PgMode = cpg.PgMode;
			FF = cpg.FF;
			// for Edel_Sheet
			Edel_Sheet.Clear();
			// The pre-increment gives 1-based sheet numbers; the loop ends when
			// SetCurrentEdelSheet rejects a number past the sheet count.
			var i = 0;
			var cur = cpg.Current_EdeL_Sheet;
			if (cpg.Edel())
			{
				while (cpg.SetCurrentEdelSheet(++i))
				{
					var edl = new CEdel();
					for (var j = 0; ; j++)
					{
						// EdelGetLine returns null past the sheet's last line, which ends the copy
						// of that sheet.
						var s = cpg.EdelGetLine(j);
						if (s == null)
						{
							break;
						}
						edl.AddLine(s);
					}
					Edel_Sheet.Add(edl);
				}
				// The source's selection was moved by the loop above and must be put back.
				cpg.Current_EdeL_Sheet = cur;
			}
			Current_EdeL_Sheet = cur;
			PageReverse = cpg.PageReverse;
			RightPageReverse = cpg.RightPageReverse;
			return true;
        }

        /// <summary>
        /// Starts from the same window object, but Copy then assigns it through the PaperWindow
        /// setter, so the clone ends up with its own instance.
        /// </summary>
        public CPage Clone()
        {
            var t = new CPage(Paper_Window, Line);
            t.Copy(this);
            return t;
        }

        /// <summary>
        /// Full copy: window, cell, minimum line count, linestep, a Clone of each CLine, then the
        /// same sheet rebuild that CopyOnPaperWindow does.
        /// </summary>
        public bool Copy(CPage cpg)
        {
            PaperWindow = cpg.PaperWindow;
            cell = cpg.Cell;
            line = cpg.Line;
            linestep = cpg.LineStep;
            // for PLines
            PLines.Clear();
            foreach(var s in cpg.GetCLineEnumerable())
            {
                PLines.Add(s.Clone());
            }
            PgMode = cpg.PgMode;
            FF = cpg.FF;
            // for Edel_Sheet
            Edel_Sheet.Clear();
            var i = 0;
            var cur = cpg.Current_EdeL_Sheet;
            if (cpg.Edel())
            {
                while (cpg.SetCurrentEdelSheet(++i))
                {
                    var edl = new CEdel();
                    for (var j = 0; ; j++)
                    {
                        var s = cpg.EdelGetLine(j);
                        if (s == null)
                        {
                            break;
                        }
                        edl.AddLine(s);
                    }
                    Edel_Sheet.Add(edl);
                }
                cpg.Current_EdeL_Sheet = cur;
            }
            Current_EdeL_Sheet = cur;
            PageReverse = cpg.PageReverse;
            RightPageReverse = cpg.RightPageReverse;
            return true;
        }

		public bool EqualToPageLine(CPage cpg)
		{
			var tline0 = this.GetLineString(0).TrimEnd(' ');
			var ctline0 = cpg.GetLineString(0).TrimEnd(' ');
			if (tline0 != ctline0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Checks reversal first, then rows from topln up to this page's row count with trailing
		/// spaces trimmed. If cpg is shorter, it yields null there and the pages differ; extra rows
		/// in cpg are not compared. For edel pages, only the two current sheets are compared.
		/// </summary>
		public bool EqualToPage(CPage cpg, int topln = 0)
        {
            if (PageReverse != cpg.PageReverse)
            {
                return false;
            }

            var cflag = true;
            for (int i = topln; i < this.MaxLine(); i++)
            {
                var tline = this.GetLineString(i).TrimEnd(' ');
                var ctline = cpg.GetLineString(i)?.TrimEnd(' ');
                if (tline != ctline)
                {
                    cflag = false;
                    break;
                }
            }
            if (!cflag)
            {
                return false;
            }

            if (this.Edel() != cpg.Edel())
            {
                return false;
            }
            if (!this.Edel())
            {
                return true;
            }

            if (this.CurrentEdel == null || cpg.CurrentEdel == null)
            {
                // True only when both are null.
                return this.CurrentEdel == cpg.CurrentEdel;
            }
            return this.CurrentEdel.EqualTo(cpg.CurrentEdel);
		}

		/// <summary>
		/// The Select wrapper stops callers from changing the list itself, but the CLine objects it
		/// yields are the live rows.
		/// </summary>
		public IEnumerable<CLine> GetCLineEnumerable()
		{
			return PLines.Select(s => s);
		}

		/// <summary>
		/// Weights each row by mode: normal 5, any one-dot 3, either two-dot 4, anything else 0,
		/// then subtracts 2. Example: 22 normal rows give 110 - 2 = 108.
		/// </summary>
		public int TotalDotsLines()
		{
			var t = 0;
			foreach(var m in LineModeOfAllLines())
			{
				switch(m) {
				case CLineMode.LimeNormalLine:
					t += 5;
					break;
				case CLineMode.LineUpperOneDotLine:
				case CLineMode.LineMiddleOneDotLine:
				case CLineMode.LineLowerOneDotLine:
					t += 3;
					break;
				case CLineMode.LineUpperTwoDotsLine:
				case CLineMode.LineLowerTwoDotsLine:
					t += 4;
					break;
				default: break;
				}
			}
			return t - 2;
		}

		/// <summary>
		/// A count of zero or less adds nothing.
		/// </summary>
		public int PlusLine(int no)
		{
			while (--no >= 0)
			{
				PLines.Add(new CLine(Paper_Window.Cell));
			}
			return MaxLine();
		}

		/// <summary>
		/// Removes from the end but stops once the row count equals the `line` minimum.
		/// </summary>
		public int MinusLine(int no)
		{
			while (--no >= 0)
			{
				if (line == MaxLine())
				{
					break;
				}
				PLines.RemoveAt(PLines.Count() - 1);
			}
			return MaxLine();
		}

		/// <summary>
		/// Only acts when the page has more rows than `line`. LineModeOfAllLines returns a
		/// snapshot, so removing rows inside the loop is allowed, and rm shifts each later index
		/// back by the rows already removed. Any rows still over the minimum are then trimmed from
		/// the end, up to 30.
		/// </summary>
		public int RemoveLinesOverLine(bool bt)
		{
			if (line >= MaxLine())
			{
				return MaxLine();
			}
			AutoSetLineModeInPage(bt);
			var rm = 0;
			foreach (var md in LineModeOfAllLines().Select((m, i) => new {m, i}))
			{
				if (md.m != CLineMode.LimeNormalLine)
				{
					if (line < MaxLine())
					{
						PLines.RemoveAt(md.i - rm++);
					}
				}
			}
			if (line < MaxLine())
			{
				MinusLine(30);
			}
			return MaxLine();
		}

		/// <summary>
		/// Pairs each character of s with the one at the same position in sn; Zip stops at the
		/// shorter string. Listed characters need a specific partner, ' ' and '3' accept any
		/// partner, and all others fail. An empty pairing returns true.
		/// </summary>
		private bool CheckCharsForMiddleOneDot(string s, string sn)
		{
			var flag = true;
			foreach (var c in s.Zip(sn, (ch, chn) =>
			{
				var bl = true;
				switch (ch)
				{
					case '2':
					case '6':
					case 'L':
					case 'R':
						if (chn != 'B') bl = false;
						break;
					case '4':
					case ';':
					case 'W':
					case '_':
						if (chn != '^') bl = false;
						break;
					case '7':
					case '=':
						if (chn != 'G') bl = false;
						break;
					case ' ':
					case '3':
						// Any chars pass.
						break;
					default:
						bl = false;
						break;
				}
				return bl;
			}))
			{
				// The result of each pair is assigned to flag, and the scan stops at the first
				// false.
				if (!(flag = c))
				{
					break;
				}
			}
			return flag;
		}

		/// <summary>
		/// The listed characters need a space at the same position in sn, a space in s accepts
		/// anything, and any other character fails.
		/// </summary>
		private bool CheckCharsForLowerTwoDots(string s, string sn)
		{
			var flag = true;
			foreach (var c in s.Zip(sn, (ch, chn) =>
			{
				var bl = true;
				switch (ch)
				{
					case '2':
					case '3':
					case '4':
					case '6':
					case '7':
					case ';':
						if (chn != ' ') bl = false;
						break;
					case ' ':
						break;
					default:
						bl = false;
						break;
				}
				return bl;
			}))
			{
				if (!(flag = c))
				{
					break;
				}
			}
			return flag;
		}

		/// <summary>
		/// True when every character is in Upper4Dots_Chars; an empty string also gives true.
		/// </summary>
		private bool CheckCharsForUpperTwoDots(string s)
		{
			var flag = true;
			foreach(var ch in s)
			{
				if (!(flag = Upper4Dots_Chars.Contains(ch)))
				{
					break;
				}
			}
			return flag;
		}

		/// <summary>
		/// A blank row is lower two-dot. With no extended line, a row of only ' ' and '3' is middle
		/// one-dot, and a row made only of Upper4Dots_Chars is upper one-dot; otherwise it is
		/// tested against an all-space partner. The remaining tests run in order, and anything that
		/// fails both is a normal line.
		/// </summary>
		private CLineMode CheckDotLine(string s, string sn)
		{
			if (string.IsNullOrWhiteSpace(s))
			{
				return CLineMode.LineLowerTwoDotsLine;
			}
			if (sn == null)
			{
				if (s.All(c => (c == ' ') || (c == '3')))
				{
					return CLineMode.LineMiddleOneDotLine;
				}
				if (CheckCharsForUpperTwoDots(s))
				{
					return CLineMode.LineUpperOneDotLine;
				}
				sn = new string(' ', s.Length);
			}
			if (CheckCharsForMiddleOneDot(s, sn))
			{
				return CLineMode.LineMiddleOneDotLine;
			}
			if (CheckCharsForLowerTwoDots(s, sn))
			{
				return CLineMode.LineLowerTwoDotsLine;
			}
			return CLineMode.LimeNormalLine;
		}

		/// <summary>
		/// Runs only when bt is set and the page is in one of the two table modes. Row 0 keeps its
		/// mode, rows with CR keep theirs, and every other row is reclassified. Rows are then added
		/// until the dot total reaches target-4, and trimmed while it is over target. Example: 22
		/// rows with 10 one-dot give 60+30-2 = 88 &lt; 101, so three normal rows are added (93, 98,
		/// 103).
		/// </summary>
		public void AutoSetLineModeInPage(bool bt)
		{
			if (!bt)
			{
				return;
			}
			if ((PgMode != PageMode.Page_Table) && (PgMode != PageMode.Page_Table_Double))
			{
				return;
			}
			var m = 0;
			string s;
			// GetBrlLine returns null past the last row, which ends the loop; the pre-increment
			// starts at row 1.
			while ((s = GetBrlLine(++m)) != null)
			{
				SetLineMode(m, (GetLineCR(m) ? GetLineMode(m) : CheckDotLine(s, GetExtendedDotsLine(m))));
			}
			while (TotalDotsLines() < (((line == 24) ? 117 : 105) - 4))
			{
				PlusLine(1);
			}
			while ((TotalDotsLines() > ((line == 24) ? 117 : 105)) && (line < MaxLine()))
			{
				MinusLine(1);
			}
		}

		public int MaxLine()
		{
			return PLines.Count();
		}

		/// <summary>
		/// Returns null out of range, which ReadFlag and ReadBrlFlag turn into -1.
		/// </summary>
		public CLine NthLine(int nln)
		{
			if ((nln < 0) || (nln >= MaxLine()))
			{
				return null;
			}
			return PLines.ElementAt(nln);
		}

		/// <summary>
		/// Tests each row's window slice against every marker and stops at the first hit.
		/// </summary>
		public bool ExistNoteLine()
		{
			var b = false;
			foreach(var s in GetCLineEnumerable())
			{
				var l = s.GetLine(Paper_Window.Left, cell);
				foreach(var k in chu)
				{
					if (b = l.Contains(k))
					{
						break;
					}
				}
				if (b)
				{
					break;
				}
			}
			return b;
		}

		public bool IsNoteLine(int ln)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return false;
			}
			var b = false;
			var l = PLines[ln].GetLine(Paper_Window.Left, cell);
			foreach(var k in chu)
			{
				if (b = l.Contains(k))
				{
					break;
				}
			}
			return b;
		}

		/// <summary>
		/// Starting at ln, finds the first row whose whole slice is a frame row: optional spaces, a
		/// start character, at least eight '3', an end character, and optional spaces. The start
		/// and end characters differ for "open" and "close". Returns -1 for a bad ln, any other
		/// typ, or no match, because m then reaches Count.
		/// </summary>
		public int WhereIsFrameLine(int ln, string typ = "open")
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return -1;
			}
			Regex rgx;
			if (typ == "open")
			{
				rgx = new Regex("^\\s*63{8,}4\\s*$");
			}
			else if (typ == "close")
			{
				rgx = new Regex("^\\s*H3{8,}J\\s*$");
			}
			else
			{
				return -1;
			}
			var m = ln;
			foreach(var s in PLines.Skip(ln))
			{
				var b = s.GetLine(Paper_Window.Left, cell);
				var rm = rgx.Match(b);
				if (rm.Success)
				{
					break;
				}
				m += 1;
			}
			if (m >= PLines.Count())
			{
				return -1;
			}
			return m;
		}

		/// <summary>
		/// Returns the index of the first marker row strictly after cln, or the row count if there
		/// is none or cln is out of range. Example: 22 rows with a marker on row 20 and cln 5 give
		/// 20; a marker on cln itself is not found.
		/// </summary>
		public int BottomLine(int cln)
		{
			var ln = MaxLine();
			if ((cln < 0) || (cln >= ln))
			{
				return ln;
			}
			var k = cln + 1;
			foreach(var s in GetCLineEnumerable().Skip(cln + 1))
			{
				var b = false;
				var l = s.GetLine(Paper_Window.Left, cell);
				foreach(var n in chu)
				{
					if (b = l.Contains(n))
					{
						break;
					}
				}
				if (b)
				{
					break;
				}
				k += 1;
			}
			return k;
		}

		public int BottomLine()
		{
			return BottomLine(0);
		}

		/// <summary>
		/// With markers present, the result is true only for rows strictly after the first marker
		/// row found from row 1. Without markers, rows 1 to ln-1 are scanned with RgxChu. The row
		/// count itself always gives false.
		/// </summary>
		public bool BelowNoteLineOrNote(int ln)
		{
			if (ln == MaxLine())
			{
				return false;
			}
			if (ExistNoteLine())
			{
				if (ln > BottomLine(0))
				{
					return true;
				}
				return false;
			}
			var b = false;
			for (var cn = 1; cn < ln; cn++)
			{
				if (b = RgxChu.Match(GetLineString(cn)).Success)
				{
					break;
				}
			}
			return b;
		}

		/// <summary>
		/// Returns 0 on a bad index, which is also what a successful write to row 0 returns.
		/// </summary>
		public int SetBackFaceLine(int n, string s)
		{
			if ((n < 0) || (n >= PLines.Count()))
			{
				return 0;
			}
			PLines[n].SetBackFaceLine(s, Paper_Window.Left, cell);
			return n;
		}

		/// <summary>
		/// Extended text can only be set on normal or normal-double pages; other modes return 0
		/// without writing.
		/// </summary>
		public int SetInterLine(int n, string s)
		{
			if ((PgMode != PageMode.Page_Normal) && (PgMode != PageMode.Page_Normal_Double))
			{
				return 0;
			}
			if ((n < 0) || (n >= PLines.Count()))
			{
				return 0;
			}
			PLines[n].SetExtendedLine(s, Paper_Window.Left, cell);
			return n;
		}

		public bool ExistGuideLine()
		{
			var rgx = new Regex("^\\s{0,2};P#[A-J]{1,3}\\s");
			return rgx.Match(GetLineString(0)).Success;
		}

		public int GuideLinePosition()
		{
			if (!ExistGuideLine())
			{
				return -1;
			}
			var rgx = new Regex("^\\s{1,8}[L_]{1}\\s");
			var ps = 0;
			var c = 0;
			var s = string.Empty;
			while (!string.IsNullOrEmpty(s = GetBrlLine(++c)))
			{
				if (!string.IsNullOrWhiteSpace(s))
				{
					if (PLines.Skip(c).FirstOrDefault().ExistExtendedDots(Paper_Window.Left, cell))
					{
						var m = rgx.Match(s);
						if (m.Success)
						{
							// The pattern needs at least one leading space, so a found 'L' is
							// always above 0. When the match holds '_', IndexOf('L') is -1 and the
							// '_' test decides.
							if (((ps = m.Value.IndexOf('L'))) > 0)
							{
								break;
							}
							if (((ps = m.Value.IndexOf('_'))) > 0)
							{
								break;
							}
						}
					}
				}
			}
			return ps;
		}

		/// <summary>
		/// With a guide tag, the first five cells of each row are ignored; otherwise the whole
		/// window is tested.
		/// </summary>
		public bool ExistExtendedDotsWithoutGuideline()
		{
			if (ExistGuideLine())
			{
				return ExistExtendedDotsWithoutTop(0, 5);
			}
			return ExistExtendedDots();
		}

		bool ExistExtendedDots(int ln, int width)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return false;
			}
			foreach(var e in PLines.Skip(ln))
			{
				if (e.ExistExtendedDots(Paper_Window.Left, width))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The parameter named width is used as the left offset. Example: with width 5 and cell 32,
		/// cells 5 to 31 of the window are tested.
		/// </summary>
		bool ExistExtendedDotsWithoutTop(int ln, int width)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return false;
			}
			foreach(var e in PLines.Skip(ln))
			{
				if (e.ExistExtendedDots(Paper_Window.Left + width, cell - width))
				{
					return true;
				}
			}
			return false;
		}

		public bool ExistExtendedDots(int ln)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return false;
			}
			foreach(var e in PLines.Skip(ln))
			{
				if (e.ExistExtendedDots(Paper_Window.Left, cell))
				{
					return true;
				}
			}
			return false;
		}

		public bool ExistExtendedDots()
		{
			return ExistExtendedDots(0);
		}

		public int ExistExtendedDotsLinesInPage()
		{
			var n = 0;
			foreach(var p in PLines)
			{
				if (p.ExistExtendedDots(Paper_Window.Left, cell))
				{
					n += 1;
				}
			}
			return n;
		}

		/// <summary>
		/// Overwrites cell cx of the combined row with the braille-only character at the same
		/// position. Returns true without changes when the row has no extended dots, and false only
		/// for a bad ln or cx.
		/// </summary>
		public bool ClearExtendedDotInCell(int ln, int cx)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return false;
			}
			if (PLines[ln].ExistExtendedDots(Paper_Window.Left, cell))
			{
				var lp = GetLineList(ln);
				var bp = GetBrlLineList(ln);
				if ((cx < 0) || (cx >= lp.Count()))
				{
					return false;
				}
				lp[cx] = bp[cx];
				SetLineList(ln, lp);
			}
			return true;
		}

		/// <summary>
		/// Writing the braille-only list back over the window removes the extended dots in one
		/// step.
		/// </summary>
		public bool ClearExtendedDotsInLine(int ln)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return false;
			}
			if (PLines[ln].ExistExtendedDots(Paper_Window.Left, cell))
			{
				SetLineList(ln, GetBrlLineList(ln));
			}
			return true;
		}

		/// <summary>
		/// The loop ends when ClearExtendedDotsInLine returns false past the last row. The result
		/// is false only when no extended dots exist from ln onward.
		/// </summary>
		public bool ClearExtendedDotsInPage(int ln = 0)
		{
			if (ExistExtendedDots(ln))
			{
				while (ClearExtendedDotsInLine(ln++));
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Skip treats a negative ln as 0.
		/// </summary>
		public bool ExistBackFace(int ln = 0)
		{
			foreach(var p in PLines.Skip(ln))
			{
				if (p.ExistBackFace(Paper_Window.Left, cell))
				{
					return true;
				}
			}
			return false;
		}

		public int ExistBackFaceLinesInPage()
		{
			var n = 0;
			foreach(var p in PLines)
			{
				if (p.ExistBackFace(Paper_Window.Left, cell))
				{
					n += 1;
				}
			}
			return n;
		}

		/// <summary>
		/// Uses the same braille-only overwrite as ClearExtendedDotsInLine.
		/// </summary>
		public bool ClearBackFaceInLine(int ln)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return false;
			}
			if (PLines[ln].ExistBackFace(Paper_Window.Left, cell))
			{
				SetLineList(ln, GetBrlLineList(ln));
			}
			return true;
		}

		public bool ClearBackFaceInPage(int ln)
		{
			if (ExistBackFace(ln))
			{
				while (ClearBackFaceInLine(ln++));
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// On normal pages, each step-33 row that has an extended line is split in two: a
		/// braille-only row with step 21 and a new row with the extended text and step 12. The two
		/// steps add up to 33. The `line` minimum is set to the new row count.
		/// </summary>
		int DivideExtendedLine()
		{
			// for CPage.cs only
			if (PgMode != PageMode.Page_Normal)
			{
				return 0;
			}
			var lst = new List<CLine>();
			foreach(var l in PLines)
			{
				if (l.Step != 33)
				{
					lst.Add(l);
				}
				else
				{
					var el = l.GetExtendedLine(Paper_Window.Left, cell);
					if (el == null)
					{
						lst.Add(l);
					}
					else
					{
						var il = l.GetBrlLine(Paper_Window.Left, cell);
						l.SetLine(il, Paper_Window.Left, cell);
						l.Step = 21;
						lst.Add(l);
						var n = new CLine(Paper_Window.Cell);
						n.SetLine(el, Paper_Window.Left, cell);
						n.Step = 12;
						lst.Add(n);
					}
				}
			}
			PLines.Clear();
			foreach(var m in lst)
			{
				PLines.Add(m);
			}
			return line = PLines.Count();
		}

		/// <summary>
		/// sht is 0-based, unlike the current-sheet index; the paper label depends on whether Cell
		/// is 32 or less.
		/// </summary>
		public List<string> GetEdelForEdlFile(int sht = 0)
		{
			if (!Edel())
			{
				return null;
			}
			if (sht >= Edel_Sheet.Count())
			{
				return null;
			}
			return Edel_Sheet[sht].GetEdelForEdlFile((Cell <= 32) ? "B5" : "A4");
		}

		/// <summary>
		/// Puts a page-number entry before the page block.
		/// </summary>
		public List<string> GetCalvifenPage(int cl, int ln, int lnstep, int pgno)
		{
			var sa = new List<string> {$"<PageNumber={pgno}>"};
			sa.AddRange(GetCalvifenPage(cl, ln, lnstep));
			return sa;
		}

		/// <summary>
		/// Header attributes appear only where this page differs from the given defaults. Example:
		/// with defaults 32, 22, 33 and a 40-cell page, the header is `&lt;page cells="40"&gt;`.
		/// Every edel sheet follows the rows, not just the current one.
		/// </summary>
		public List<string> GetCalvifenPage(int cl, int ln, int lnstep)
		{
			var sa = new List<string>();
			var sb = new List<char>();
			sb.AddRange("<page");
			if (cell != cl)
			{
				sb.AddRange(" cells=\"" + Cell.ToString() + "\"");
			}
			if (line != ln)
			{
				sb.AddRange(" lines=\"" + line.ToString() + "\"");
			}
			if (linestep != lnstep)
			{
				sb.AddRange(" linehight=\"" + linestep.ToString() + "\"");
			}
			if (reverse)
			{
				sb.AddRange(" reverse=on");
			}
			if (FF)
			{
				sb.AddRange(" ff=on");
			}
			sb.AddRange(">");
			sa.Add(new string(sb.ToArray()));
			foreach(var l in PLines)
			{
				sa.AddRange(l.GetCalvifenLine(linestep, Paper_Window.Left, cell));
			}
			if (Edel())
			{
				foreach(var e in Edel_Sheet)
				{
					sa.AddRange(e.GetCalvifenEdel());
				}
			}
			sa.Add("</page>");
			return sa;
		}

		/// <summary>
		/// Needs at least 8 entries, with "&lt;page" first and "&lt;/page&gt;" last. The header may
		/// call init and reset the rows; the rows are then rebuilt here. Each row takes the current
		/// linestep, because the header's line-height attribute is not read.
		/// </summary>
		public bool SetFromCalvifenPage(List<string> ls)
		{
			if (ls.Count() < 8)
			{
				return false;
			}
			if (ls.First().IndexOf("<page") < 0)
			{
				return false;
			}
			if (ls.Last().IndexOf("</page>") < 0)
			{
				return false;
			}
			if (!Set_FromFirstCalvifenLine(ls.First()))
			{
				return false;
			}
			PLines.Clear();
			var sa = new List<string>();
			// Starts at the first "<line". Text between a "</line>" and the next "<line" is
			// gathered and then discarded when the next row opens.
			foreach(var s in ls.SkipWhile(c => c.IndexOf("<line") < 0))
			{
				if (s.IndexOf("<line") >= 0)
				{
					sa.Clear();
					sa.Add(s);
				}
				else if (s.IndexOf("</line>") >= 0)
				{
					sa.Add(s);
					var l = new CLine(Paper_Window.Cell);
					l.Step = linestep;
					l.SetFromCalvifenLine(sa, Paper_Window.Left, cell);
					PLines.Add(l);
				}
				else
				{
					sa.Add(s);
				}
			}
			Edel_Sheet.Clear();
			sa.Clear();
			// Each complete edel block becomes a sheet. A new "<edel" arriving while a block is
			// still open ends the parse.
			foreach(var line in ls.SkipWhile(c => c.IndexOf("<edel") < 0))
			{
				if (line.IndexOf("<edel") >= 0)
				{
					if (sa.Count() > 0)
					{
						break;
					}
					sa.Add(line);
				}
				else if (line.IndexOf("</edel>") >= 0)
				{
					sa.Add(line);
					Set_FromCalvifenEdel(sa);
					sa.Clear();
				}
				else if (sa.Count() > 0)
				{
					sa.Add(line);
				}
			}
			// After loading, the minimum equals the rows read and the last sheet is current, or 0
			// when there are no sheets.
			line = PLines.Count();
			Current_EdeL_Sheet = Edel_Sheet.Count();
			return true;
		}

		/// <summary>
		/// An exact "&lt;page&gt;" keeps the current settings. Otherwise cells and lines are read
		/// as exactly two characters after `="`. Example: `lines="24"` gives 24, but `lines="9"`
		/// reads `9"`, the parse fails, the value becomes 0, and the header is rejected. Reverse
		/// and form feed can only be switched on here.
		/// </summary>
		bool Set_FromFirstCalvifenLine(string fs)
		{
			if (string.IsNullOrEmpty(fs))
			{
				return false;
			}
			if (fs.IndexOf("<page") < 0)
			{
				return false;
			}
			if (fs.IndexOf("<page>")>= 0)
			{
				return true;
			}
			var c = cell;
			var ps = fs.IndexOf("cells=\"");
			if (ps > 0)
			{
				int.TryParse(fs.Substring((ps + 7), 2), out c);
			}
			var l = line;
			ps = fs.IndexOf("lines=\"");
			if (ps > 0)
			{
				int.TryParse(fs.Substring((ps + 7), 2), out l);
			}
			if (c == 0 || l == 0)
			{
				return false;
			}
			cell = c;
			line = l;
			// Rebuilds blank rows at the new size and resets the mode, before the type flag below
			// can set it.
			init();
			if (fs.IndexOf("type=normal") > 0)
			{
				PgMode = PageMode.Page_Normal;
			}
			if (fs.IndexOf("reverse=on") > 0)
			{
				reverse = true;
			}
			if (fs.IndexOf("ff=on") > 0)
			{
				FF = true;
			}
			return true;
		}
		
		/// <summary>
		/// Needs at least 3 entries and the literal "&lt;edel&gt;" in the first, so an opening tag
		/// with attributes is rejected and its block is dropped.
		/// </summary>
		bool Set_FromCalvifenEdel(List<string> ls)
		{
			if (ls.Count() < 3)
			{
				return false;
			}
			if (ls[0].IndexOf("<edel>") < 0)
			{
				return false;
			}
			if (ls.Last().IndexOf("</edel>") < 0)
			{
				return false;
			}
			var edl = new CEdel();
			foreach(var l in ls.Skip(1))
			{
				if (l.IndexOf("</edel>") >= 0)
				{
					break;
				}
				edl.AddLine(l);
			}
			Edel_Sheet.Add(edl);
			return true;
		}

		/// <summary>
		/// Gives the same row output as GetCalvifenPage, without the page header, sheets or closing
		/// tag.
		/// </summary>
		public List<string> GetCalvifenLines()
		{
			var sa = new List<string>();
			foreach(var l in PLines)
			{
				sa.AddRange(l.GetCalvifenLine(linestep, Paper_Window.Left, cell));
			}
			return sa;
		}

		public string GetLineString(int ln)
		{
			return Get_Line_String(ln, 0, cell);
		}

		public IEnumerable<string> GetLineStringEnumerable()
		{
			for (var i = 0; i < MaxLine(); i++)
			{
				yield return GetLineString(i);
			}
		}

		/// <summary>
		/// l is an offset from the window's Left, and the slice runs to the window's end.
		/// </summary>
		public string GetLineString(int ln, int l)
		{
			return Get_Line_String(ln, l, cell - l);
		}

		/// <summary>
		/// Here m is a length, not a right column.
		/// </summary>
		public string GetLineString(int ln, int l, int m)
		{
			return Get_Line_String(ln, l, m);
		}

		public string SetLineString(int ln, string str)
		{
			return Set_Line_String(ln, str, 0, cell);
		}

		public string SetLineString(int ln, string str, int l)
		{
			return Set_Line_String(ln, str, l, cell - l);
		}

		public string SetLineString(int ln, string str, int l, int m)
		{
			return Set_Line_String(ln, str, l, m);
		}

		public string GetExtendedDotsLine(int ln)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return null;
			}
			return PLines[ln].GetExtendedLine(Paper_Window.Left, cell);
		}

		public string GetBackFaceLine(int ln)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return null;
			}
			return PLines[ln].GetBackFaceLine(Paper_Window.Left, cell);
		}

		public List<byte[]> GetExtendedDotLineForGnbFile(int pg)
		{
			var lb = new List<byte[]>();
			foreach(var b in PLines.Select((l, i) => l.GetExtendedLineForGnbFile((pg - 1) * line + i, ((i == 0) ? PageReverse : false), Paper_Window.Left, cell)))
			{
				if (b != null)
				{
					lb.Add(b);
				}
			}
			return lb;
		}

		public string GetBrlLine(int ln)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return null;
			}
			return PLines[ln].GetBrlLine(Paper_Window.Left, cell);
		}

		/// <summary>
		/// Only row 0 changes: its first tag is replaced by the same number of spaces so columns
		/// stay aligned. Example: ";&lt;EU&gt;abc" becomes "     abc".
		/// </summary>
		public string GetBrlLineWithoutControlSign(int ln)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return null;
			}
			var b = PLines[ln].GetBrlLine(Paper_Window.Left, cell);
			if (ln > 0)
			{
				return b;
			}
			var rg = RegPageType.Match(b);
			if (rg.Success)
			{
				b = b.Remove(rg.Index, rg.Value.Length);
				b = b.Insert(rg.Index, new string(' ', rg.Length));
			}
			return b;
		}

		public string GetUnicodeLine(int ln, bool convex = true)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return null;
			}
			return PLines[ln].GetUnicodeLineString(Paper_Window.Left, cell, convex);
		}

		public List<char> GetBrlLineList(int ln)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return null;
			}
			return PLines[ln].GetBrlLineList(Paper_Window.Left, cell);
		}

    public CExtendedLine GetLineExtended(int ln, int l1, int l2)
    {
        return Get_LineExtended(ln, l1, l2);
    }

    public CExtendedLine GetLineExtended(int ln, int l1)
    {
        return Get_LineExtended(ln, l1, Cell - l1);
    }

    public CExtendedLine GetLineExtended(int ln)
    {
        return Get_LineExtended(ln, 0, cell);
    }

    /// <summary>
    /// For a bad ln, Line is null, Step is -1, CR and LF are false and the mode is normal;
    /// LineListInPage relies on the null Line to stop.
    /// </summary>
    private CExtendedLine Get_LineExtended(int ln, int l1, int l2)
    {
        var el = new CExtendedLine
        {
            Line = Get_Line_String(ln, l1, l2),
            Cr = GetLineCR(ln),
            Lf = GetLineLF(ln),
            Step = GetLineStep(ln),
            LineMode = GetLineMode(ln)
        };
        return el;
    }

		public IEnumerable<CExtendedLine> GetExtendedLineEnumerable()
		{
			for (var i = 0; i < MaxLine(); i++)
			{
				yield return GetLineExtended(i);
			}
		}

		/// <summary>
		/// Stops before the first marker row after curln.
		/// </summary>
		public IEnumerable<CExtendedLine> GetExtendedLineEnumerable(int curln)
		{
			for (int i = 0; i < BottomLine(curln); i++)
			{
				yield return GetLineExtended(i);
			}
		}

		public List<CExtendedLine> LineListInPage()
		{
			return LineListInPage(0, cell);
		}

		/// <summary>
		/// rm is passed on as a length.
		/// </summary>
		public List<CExtendedLine> LineListInPage(int lm, int rm)
		{
			var r = new List<CExtendedLine>();
			var ps = 0;
			CExtendedLine el;
			while ((el = Get_LineExtended(ps++, lm, rm)).Line != null)
			{
				r.Add(el);
			}
			return r;
		}

		/// <summary>
		/// ps is incremented before the test, so only rows with an index below the bottom row are
		/// kept. Example: a bottom row of 20 keeps rows 0 to 19.
		/// </summary>
		public List<CExtendedLine> LineListToBottomInPage(int curln, int lm, int rm)
		{
			var r = new List<CExtendedLine>();
			var bln = BottomLine(curln);
			var ps = 0;
			CExtendedLine el;
			while ((el = Get_LineExtended(ps++, lm, rm)).Line != null)
			{
				if (ps > bln)
				{
					break;
				}
				r.Add(el);
			}
			return r;
		}

		/// <summary>
		/// Returns the number of entries given, including any past the last row, which are ignored.
		/// </summary>
		public int SetLinesFromString(List<CExtendedLine> l)
		{
			var ps = 0;
			foreach(var s in l)
			{
				SetLineExtended(ps++, s);
			}
			return ps;
		}

		public int SetLinesFromList(List<CExtendedLine> l)
		{
			return SetLinesFromList(l, 0, cell);
		}

		public int SetLinesFromList(List<CExtendedLine> l, int lm, int rm)
		{
			var ps = 0;
			foreach(var s in l)
			{
				Set_LineExtended(ps++, s, lm, rm);
			}
			return ps;
		}

		/// <summary>
		/// Takes the row as a character list rather than a string; the value returned is the row's
		/// previous state.
		/// </summary>
		CExtendedLine Set_LineListExtended(int ln, CExtendedLine es)
		{
			var el = Get_LineExtended(ln, 0, cell);
			SetLineList(ln, es.LLine);
			SetLineCR(ln, es.Cr);
			SetLineLF(ln, es.Lf);
			SetLineStep(ln, es.Step);
			SetLineMode(ln, es.LineMode);
			return el;
		}

		public CExtendedLine SetLineExtended(int ln, CExtendedLine es, int l1, int l2)
		{
			return Set_LineExtended(ln, es, l1, l2);
		}

		public CExtendedLine SetLineExtended(int ln, CExtendedLine es, int l1)
		{
			return Set_LineExtended(ln, es, l1, Cell - l1);
		}

		public CExtendedLine SetLineExtended(int ln, CExtendedLine es)
		{
			return Set_LineExtended(ln, es, 0, cell);
		}

		/// <summary>
		/// Takes a snapshot before writing, so the caller receives the previous contents.
		/// </summary>
		CExtendedLine Set_LineExtended(int ln, CExtendedLine es, int l1, int l2)
		{
			var el = Get_LineExtended(ln, l1, l2);
			Set_Line_String(ln, es.Line, l1, l2);
			SetLineCR(ln, es.Cr);
			SetLineLF(ln, es.Lf);
			SetLineStep(ln, es.Step);
			SetLineMode(ln, es.LineMode);
			return el;
		}

		public List<char> GetLineList(int ln)
		{
			return Get_LineList(ln, 0, Cell);
		}

		public List<char> GetLineList(int ln, int l)
		{
			return Get_LineList(ln, l, Cell - l);
		}

		public List<char> GetLineList(int ln, int l, int m)
		{
			return Get_LineList(ln, l, m);
		}

		List<char> Get_LineList(int ln, int l, int m)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return null;
			}
			return PLines[ln].GetLineList((Paper_Window.Left + l), m);
		}

		/// <summary>
		/// Joins the same column slice of every row from ln to the end into one list.
		/// </summary>
		public List<char> GetLineOfPageList(int ln, int l, int m)
		{
			var lc = new List<char>();
			List<char> cl;
			while ((cl = Get_LineList(ln++, l, m)) != null)
			{
				lc.AddRange(cl);
			}
			return lc;
		}

		/// <summary>
		/// The length here is PaperWindow.Width, while the other overloads use cell.
		/// </summary>
		public List<char> SetLineList(int ln, List<char> ls)
		{
			return Set_LineList(ln, ls, 0, PaperWindow.Width);
		}

		public List<char> SetLineList(int ln, List<char> ls, int l)
		{
			return Set_LineList(ln, ls, l, cell - l);
		}

		public List<char> SetLineList(int ln, List<char> ls, int l, int m)
		{
			return Set_LineList(ln, ls, l, m);
		}

		List<char> Set_LineList(int ln, List<char> ls, int l, int m)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return null;
			}
			if (ls == null)
			{
				return null;
			}
			return PLines[ln].SetLine(ls, (Paper_Window.Left + l), m);
		}

		/// <summary>
		/// Stops at the first failed write, and the count includes that failed index. Example: 25
		/// lists into 22 rows stop at index 22 and return 23.
		/// </summary>
		public int SetLinesFromList(List<List<char>> l)
		{
			var ln = 0;
			foreach(var s in l)
			{
				if (SetLineList(ln++, s) == null)
				{
					break;
				}
			}
			return ln;
		}

    public bool ScreenFlag(int ln)
    {
        return PLines.Skip(ln).FirstOrDefault()?.ScreenFlag ?? false;
    }

    /// <summary>
    /// FirstOrDefault gives null past the last row; a negative ln acts as 0 because Skip treats it
    /// that way.
    /// </summary>
    public string GetLineStringForScreen(int ln)
    {
        var el = PLines.Skip(ln);
        if (el == null)
        {
            return null;
        }
        return PLines.Skip(ln).FirstOrDefault()?.GetLineForScreen(Paper_Window.Left, Cell) ?? null;
    }

		/// <summary>
		/// l1 is an offset from the window's Left, and l2 is the slice length.
		/// </summary>
		string Get_Line_String(int ln, int l1, int l2)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return null;
			}
			return PLines[ln].GetLine((Paper_Window.Left + l1), l2);
		}

		string Set_Line_String(int ln, string str, int l1, int l2)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return null;
			}
			return PLines[ln].SetLine(str, (Paper_Window.Left + l1), l2);
		}

		public int GetLineStep(int ln)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return -1;
			}
			return PLines[ln].Step;
		}

    public bool GetLineCR(int ln)
    {
        if ((ln < 0) || (ln >= PLines.Count()))
        {
			return false;
        }
        return PLines[ln].CR;
    }

    /// <summary>
    /// Each setter returns the previous value; for CR and LF, an out-of-range false cannot be told
    /// apart from a previous false.
    /// </summary>
    public int SetLineStep(int ln, int stp)
    {
        if ((ln < 0) || (ln >= PLines.Count()))
        {
			return -1;
        }
        var r = PLines[ln].Step;
        PLines[ln].Step = stp;
        return r;
    }

    public bool GetLineLF(int ln)
    {
        if ((ln < 0) || (ln >= PLines.Count()))
        {
			return false;
        }
        return PLines[ln].LF;
    }

    public bool SetLineCR(int ln, bool bs)
    {
        if ((ln < 0) || (ln >= PLines.Count()))
        {
			return false;
        }
        var r = PLines[ln].CR;
        PLines[ln].CR = bs;
        return r;
    }

    public bool SetAllLinesCR(bool bs)
    {
        foreach(var p in PLines)
        {
            p.CR = bs;
        }
        return bs;
    }

    public bool SetLineLF(int ln, bool bs)
    {
        if ((ln < 0) || (ln >= PLines.Count()))
        {
			return false;
        }
        var r = PLines[ln].LF;
        PLines[ln].LF = bs;
        return r;
    }

		public CLineMode GetLineMode(int ln)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return CLineMode.LimeNormalLine;
			}
			return PLines[ln].LineMode;
		}

		public CLineMode SetLineMode(int ln, CLineMode cm)
		{
			if ((ln < 0) || (ln >= PLines.Count()))
			{
				return CLineMode.LimeNormalLine;
			}
			var r = PLines[ln].LineMode;
			PLines[ln].LineMode = cm;
			return r;
		}

		/// <summary>
		/// Returns a copy, so callers can change rows while looping over it.
		/// </summary>
		public List<CLineMode> LineModeOfAllLines()
		{
			var lst = new List<CLineMode>();
			foreach(var l in PLines)
			{
				lst.Add(l.LineMode);
			}
			return lst;
		}

		/// <summary>
		/// Returns the index of the last non-blank row, not a count. Example: text last on row 15
		/// of 22 gives 15. An all-blank page gives -1, because IsSpacesLine(-1) is false.
		/// </summary>
		public int BrlLinesInPage()
		{
			var ls = MaxLine();
			while (IsSpacesLine((--ls)));
			return ls;
		}

    public bool IsSpacesLine(int ln)
    {
        return Is_Spaces_Line(ln, 0, cell);
    }

    public bool IsSpacesLine(int ln, int l)
    {
        return Is_Spaces_Line(ln, l, cell - l);
    }

    public bool IsSpacesLine(int ln, int l, int m)
    {
        return Is_Spaces_Line(ln, l, m);
    }

    bool Is_Spaces_Line(int ln, int l1, int l2)
    {
        if ((ln < 0) || (ln >= PLines.Count()))
        {
			return false;
        }
        return PLines[ln].IsSpaceLine((Paper_Window.Left + l1), l2);
    }

		/// <summary>
		/// When edl is set, any edel sheet makes the page count as non-blank.
		/// </summary>
		public bool IsSpacesPage(int ln, bool edl = false)
		{
			if (edl)
			{
				if (Edel())
				{
					return false;
				}
			}
			return Is_Spaces_Page(ln, MaxLine() - ln, 0, Cell);
		}

    public bool IsSpacesPage(int ln, int n)
    {
        return Is_Spaces_Page(ln, n, 0, Cell);
    }

    public bool IsSpacesPage(int ln, int n, int l)
    {
        return Is_Spaces_Page(ln, n, l, Cell - l);
    }

    public bool IsSpacesPage(int ln, int n, int l, int m)
    {
        return Is_Spaces_Page(ln, n, l, m);
    }

    /// <summary>
    /// n is a row count; asking for more rows than exist just checks the rows that remain.
    /// </summary>
    bool Is_Spaces_Page(int ln, int n, int l, int m)
    {
        if ((ln < 0) || (ln >= PLines.Count()))
        {
			return false;
        }
        foreach(var s in PLines.Skip(ln).Take(n))
        {
            if (!(s.IsSpaceLine((Paper_Window.Left + l), m)))
            {
                return false;
            }
        }
	    return true;
    }

		public int TopSpacesInLine(int ln, int l)
		{
			var s = GetLineString(ln, l);
			return s.TakeWhile(d => d == ' ').Count();
		}

		/// <summary>
		/// Returns the last non-space position relative to l, with r as the slice length, or -1 for
		/// a blank slice.
		/// </summary>
		public int LastCharPositionInLine(int ln, int l, int r)
		{
			var w = GetLineString(ln, l, r);
			var p = -1;
			for (var i = 0; i < w.Length; i++)
			{
				if (w[i] != ' ')
				{
					p = i;
				}
			}
			return p;
		}

    public string ClearLine(int ln)
    {
        return Clear_Line(ln, 0, cell);
    }

    public string ClearLine(int ln, int l)
    {
        return Clear_Line(ln, l, cell - l);
    }

    public string ClearLine(int ln, int l, int m)
    {
        return Clear_Line(ln, l, m);
    }

    /// <summary>
    /// Returns "" for a bad ln, which Clear_Page treats as failure.
    /// </summary>
    string Clear_Line(int ln, int l1, int l2)
    {
        string es = "";
        if ((ln < 0) || (ln >= PLines.Count()))
        {
            return es;
        }
        var sb = new string(' ', l2);
        return PLines[ln].SetLine(sb, (Paper_Window.Left + l1), l2);
    }

    /// <summary>
    /// Removes the current sheet and keeps the index on the new last sheet if needed. Example:
    /// removing sheet 3 of 3 leaves 2 sheets with 2 current; removing the only sheet leaves 0.
    /// </summary>
    public bool ClearEdel()
    {
        if (Current_EdeL_Sheet < 1)
        {
            return false;
        }
        if (Current_EdeL_Sheet > Edel_Sheet.Count())
        {
            return false;
        }
        Edel_Sheet.RemoveAt(Current_EdeL_Sheet - 1);
        if (Current_EdeL_Sheet > Edel_Sheet.Count())
        {
            Current_EdeL_Sheet = Edel_Sheet.Count();
        }
        return true;
    }

    public bool ClearPage(int ln = 0)
    {
        return Clear_Page(ln, (MaxLine() - ln), 0, cell);
    }

    public bool ClearPage(int ln1, int ln2)
    {
        return Clear_Page(ln1, ln2, 0, cell);
    }

    public bool ClearPage(int ln1, int ln2, int l, int m)
    {
        return Clear_Page(ln1, ln2, l, m);
    }

    /// <summary>
    /// ln2 is a row count, and the loop also stops at the last row. Returns false for a negative
    /// start or offset, or if any row fails to clear.
    /// </summary>
    bool Clear_Page(int ln1, int ln2, int l1, int l2)
    {
        bool bl = false;
        if (ln1 < 0)
        {
            return bl;
        }
        if (l1 < 0)
        {
            return bl;
        }
        bl = true;
        for (int i = ln1; i < (ln1 + ln2) && i < MaxLine(); i++)
        {
            if (ClearLine(i, l1, l2) == "")
            {
                bl = false;
            }
        }
        return bl;
    }

    /// <summary>
    /// pn is 0-based, and the result is null past the last sheet.
    /// </summary>
    public List<List<EdelPoint>> SheetDataOnCanvas(int pn = 0)
    {
        var sa = Edel_Sheet.Skip(pn).FirstOrDefault()?.SheetDataOnCanvas();
        return sa??null;
    }

    public string EdelGetLine(int ln)
    {
        if (Current_EdeL_Sheet < 1)
        {
            return null;
        }
        if (Current_EdeL_Sheet > Edel_Sheet.Count())
        {
            return null;
        }
        return Edel_Sheet.ElementAt(Current_EdeL_Sheet - 1).GetLine(ln);
    }

    /// <summary>
    /// The added sheet becomes the current one; a null argument changes nothing.
    /// </summary>
    public int AddEdel(CEdel edl)
    {
        if (edl == null)
        {
            return Edel_Sheet.Count();
        }
        Edel_Sheet.Add(edl);
        return Current_EdeL_Sheet = Edel_Sheet.Count();
    }

    public bool DeleteEdel()
    {
        Edel_Sheet.Clear();
        Current_EdeL_Sheet = Edel_Sheet.Count();
        return true;
    }

		public int CurrentEdelSheet {
			get {
				if (Current_EdeL_Sheet >= 1)
				{
					return Current_EdeL_Sheet;
				}
				return 0;
			}
		}

		public bool SetCurrentEdelSheet(int cursheet)
		{
			if (cursheet < 1)
			{
				return false;
			}
			if (cursheet > Edel_Sheet.Count())
			{
				return false;
			}
			Current_EdeL_Sheet = cursheet;
			return true;
		}

		public CEdel CurrentEdel {
			get {
				if (CurrentEdelSheet >= 1)
				{
					return Edel_Sheet.Skip(CurrentEdelSheet - 1).FirstOrDefault();
				}
				return null;
			}
		}

		/// <summary>
		/// With no valid current sheet, this returns a placeholder curve with Dot and Flag at -1
		/// and empty point lists.
		/// </summary>
		public EdelCurve GetEdelCurve(int ln)
		{
			if (Current_EdeL_Sheet < 1 || Current_EdeL_Sheet > Edel_Sheet.Count())
			{
				return new EdelCurve{Dot = -1, XMin = 0, XPointList = new List<int>(), YMin = 0, YPointList = new List<int>(), Flag = -1};
			}
			return Edel_Sheet.ElementAt(Current_EdeL_Sheet - 1).GetCurve(ln);
		}

		/// <summary>
		/// As an iterator, this reads the current sheet when enumeration begins, and it buffers all
		/// curves before yielding any.
		/// </summary>
		public IEnumerable<EdelCurve> GetCurveEnumerable()
		{
			if (Current_EdeL_Sheet >= 1 && Current_EdeL_Sheet <= Edel_Sheet.Count())
			{
				var rcv = new List<EdelCurve>();
				foreach(var c in Edel_Sheet.ElementAt(Current_EdeL_Sheet - 1).GetCurveEnumerable())
				{
					rcv.Add(c);
				}
				foreach(var e in rcv)
				{
					yield return e;
				}
			}
		}

		/// <summary>
		/// Walks every sheet in order, whatever sheet is current.
		/// </summary>
		public IEnumerable<EdelCurve> GetAllCurvesEnumerable()
		{
			var rcv = new List<EdelCurve>();
			foreach (var edl in Edel_Sheet)
			{
				rcv.Clear();
				foreach(var c in edl.GetCurveEnumerable())
				{
					rcv.Add(c);
				}
				foreach(var e in rcv)
				{
					yield return e;
				}
			}
		}

		public bool EdelSetYPositionOnPaper(int y)
		{
			return CurrentEdel?.SetYPositionOnPaper(y) ?? false;
		}

		public bool EdelSetXPositionOnPaper(int x)
		{
			return CurrentEdel?.SetXPositionOnPaper(x) ?? false;
		}

		/// <summary>
		/// Aligns to the paper width, while the bottom variant uses the height minus 1.
		/// </summary>
		public bool EdelSetRightPositionOnPaper()
		{
			return CurrentEdel?.SetRightOnPaper(GetEdelPaperSize().Width) ?? false;
		}

		public bool EdelSetBottomPositionOnPaper()
		{
			return CurrentEdel?.SetBottomPositionOnPaper(GetEdelPaperSize().Height - 1) ?? false;
		}

		/// <summary>
		/// Moves the current sheet by dp, 10 by default; returns false when there is no current
		/// sheet.
		/// </summary>
		public bool EdelUp(int dp = 10)
		{
			return CurrentEdel?.SetYPositionOnPaper(CurrentEdel.YPosition() - dp) ?? false;
		}

		public bool EdelDown(int dp = 10)
		{
			return CurrentEdel?.SetYPositionOnPaper(CurrentEdel.YPosition() + dp) ?? false;
		}

		public bool EdelLeft(int dp = 10)
		{
			return CurrentEdel?.SetXPositionOnPaper(CurrentEdel.XPosition() - dp) ?? false;
		}

		public bool EdelRight(int dp = 10)
		{
			return CurrentEdel?.SetXPositionOnPaper(CurrentEdel.XPosition() + dp) ?? false;
		}

		public int Cell { get { return cell; } }
        /// <summary>
        /// The actual row count, which can exceed the `line` minimum.
        /// </summary>
        public int Line { get { return MaxLine(); } }
        public bool FF { get { return formfeed; } set { formfeed = value; } }

        public int PrintPagesOfType
		{
			get {
				var c = 1;
				var rg = RegPageType.Match(GetLineString(0));
				if (rg.Success)
				{
					switch (rg.Value.Skip(2).FirstOrDefault())
					{
					case '\'':
					case '1':
					case '2':
						c = 2;
						break;
					}
				}
				return c;
			}
		}

		public bool PageReverse {
			get {
				if (reverse)
				{
					return reverse;
				}
				if (GetLineString(0).Contains(";<L>"))
				{
					return true;
				}
				return RegLeft.Match(GetLineString(0)).Success;
			}
			set { reverse = value; }
		}

		public int LineStep { get { return linestep; } set { linestep = value; } }

    /// <summary>
    /// -1 out of range; the two-argument form stores fv and returns the old value.
    /// </summary>
    public int ReadFlag(int ln)
    {
        var l = NthLine(ln);
        if (l == null)
        {
            return -1;
        }
        return l.ReadFlag;
    }

    public int ReadFlag(int ln, int fv)
    {
        var l = NthLine(ln);
        if (l == null)
        {
            return -1;
        }
        var rv = l.ReadFlag;
        l.ReadFlag = fv;
        return rv;
    }

    public int ReadBrlFlag(int ln)
    {
        var l = NthLine(ln);
        if (l == null)
        {
            return -1;
        }
        return l.ReadBrlFlag;
    }

    public int ReadBrlFlag(int ln, int fv)
    {
        var l = NthLine(ln);
        if (l == null)
        {
            return -1;
        }
        var rv = l.ReadBrlFlag;
        l.ReadBrlFlag = fv;
        return rv;
    }
  }
}
