using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;

using RalveTor;


namespace CBrlPrinter
{
  public class CAnalzePrintCommand
  {
    CPage Page;
    CPage NxtPage;
    public bool Analysis { get; private set; }

    string StrCmd = string.Empty;
    /// <summary>
    /// Entries are appended in the order Analyze runs the parsers, and PrintCommand returns the
    /// first entry of a type, so earlier entries win.
    /// </summary>
    List<ExtendedBrlPrintCommand> ExtendedLst = new List<ExtendedBrlPrintCommand>();

    public CAnalzePrintCommand(CPage cpg,CPage npg = null)
    {
      Regex rgx = new Regex(@";<.+?>");
      Match m = rgx.Match(cpg.GetLineString(0));
      Page = cpg;
			NxtPage = npg;
      if (m.Success)
      {
        Analysis = true;
        StrCmd = m.Value;
      }
    }

    /// <summary>
    /// Adds one PlusEndLine entry for a full row printed after the page, chosen by the character
    /// right after ';&lt;' (3, 7, 8, 1 or '('); a bare character uses a preset width, while a
    /// column range such as '3,5-20' limits it to those 1-based columns.
    /// </summary>
    Type_Print EndOfLine()
    {
      if (!Analysis) return Type_Print.None;

      // The lookbehind keeps ';<' out of the match, so m.Value starts with the kind character;
      // ';<3,5-20>' yields '3,5-20'.
      Regex rgx = new Regex(@"(?<=;<)[3781\(],?[0-9]*(\-[0-9]+)?");
      Match m = rgx.Match(StrCmd);
      if (!m.Success) return Type_Print.None;

      Type_Print ret = Type_Print.None;

      // A lone kind character uses a fixed layout: '3' and '1' leave six blank cells at each side
      // (on a 32-cell page, 6 + 20 + 6), and '7' fills every cell.
      if (m.Value.Length == 1)
      {
        int frmln = 0;
        string frmstr = string.Empty;

        ret = Type_Print.PlusEndLine;
        switch(m.Value.FirstOrDefault())
        {
					case '3': ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = 6, Count = Page.Cell - 12, EndPnt = 0, LineStr = new string(' ', 6) + new string('3', Page.Cell - 12) + new string(' ', 6) }); break;
          case '7': ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = 0, Count = Page.Cell, EndPnt = 0, LineStr = new string('7', Page.Cell) }); break;
          case '8':
						// Reuses the page's open frame line, searched from row 1, swapping its '6'
						// and '4' for 'H' and 'J'; without one it builds 'H', Cell-2 threes and
						// 'J'.
						frmln = Page.WhereIsFrameLine(1, "open");
						if (frmln >= 1)
							frmstr = Page.GetLineString(frmln).Replace('6', 'H').Replace('4', 'J');
            else
              frmstr = "H" + new string('3', Page.Cell - 2) + "J";
            ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = 0, Count = Page.Cell, EndPnt = 0, LineStr = frmstr }); break;
          case '1': ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = 6, Count = Page.Cell - 12, EndPnt = 0, LineStr = new string(' ', 6) + new string('1', Page.Cell - 12) + new string(' ', 6) }); break;
          // The two literal parts are 17 characters together, so the padding of Cell-17 spaces
          // makes the row exactly Page.Cell long.
          case '(': ExtendedLst.Add(new ExtendedBrlPrintCommand() 
                    { Typ = ret, StartPnt = 0, Count = Page.Cell, EndPnt = 0, 
                      LineStr ="  7\"\\,&3\"\\' "+"(VE<7" + new string(' ', Page.Cell - 17) }); break;
          default: ret = Type_Print.None; break;
        }

        return ret;
      }

      string strV = m.Value;
      int endpnt = 0;              // 출력할 끝위치
      {
        // The number after '-' is a 1-based end column; '3,5-20' gives endpnt 20, and strV is cut
        // to '3,5' before the start is read.
        if (m.Value.Contains('-'))
        {
          foreach (char chr in m.Value.SkipWhile(d => d != '-').Skip(1).TakeWhile(d => d >= '0' && d <= '9'))
          {
            endpnt = endpnt * 10 + (chr - '0');
          }

          strV = strV.Substring(0, strV.IndexOf('-'));
        }
        if (endpnt > 0) --endpnt;  //  10 번째 칸까지 이니까..  10 -> 9 로
      }

      int stpnt = 0;

      // Skips the kind character and an optional comma, so both '3,5' and '35' read start column
      // 5.
      int idx = strV.Skip(1).FirstOrDefault() == ',' ? 2 : 1;

      foreach (char chr in strV.Skip(idx).TakeWhile(d => d >= '0' && d <= '9'))
      {
        stpnt = stpnt * 10 + (chr - '0');
      }

      if (stpnt > 0) stpnt--; // 1 번쨰 칸부터 출력할 꺼니까.. 1 -> 0 으로

      int maxchr = Page.Cell;
      // A start in the last column or beyond drops the command; an end of 0 (none given) or past
      // the page is clamped to the last column; an end before the start drops it.
      if (stpnt >= maxchr - 1) return Type_Print.None;
      if (endpnt == 0) endpnt = maxchr - 1;
      if (endpnt >= maxchr) endpnt = maxchr - 1;
      if (endpnt < stpnt) return Type_Print.None;

      ret = Type_Print.PlusEndLine;
      // endpnt becomes a cell count: '3,5-20' on a 32-cell page gives start 4, end 19, count 16,
      // so 4 spaces, 16 threes and 12 spaces.
      endpnt = endpnt - stpnt +1;
      switch (m.Value.FirstOrDefault())
      {
        case '3': ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = stpnt, Count = endpnt, EndPnt = stpnt + endpnt - 1, LineStr = new string(' ', stpnt) + new string('3', endpnt) + new string(' ', Page.Cell - endpnt - stpnt) }); break;
        case '7': ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = stpnt, Count = endpnt, EndPnt = 0, LineStr = new string(' ', stpnt) + new string('7', endpnt) + new string(' ', Page.Cell - endpnt - stpnt) }); break;
        case '8': ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = stpnt, Count = endpnt, EndPnt = 0, LineStr = new string(' ', stpnt) + "H" + new string('3', endpnt - 2) + "J" + new string(' ', Page.Cell - endpnt - stpnt) }); break;
        case '1': ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = stpnt, Count = endpnt, EndPnt = stpnt + endpnt - 1, LineStr = new string(' ', stpnt) + new string('1', endpnt) + new string(' ', Page.Cell - endpnt - stpnt) }); break;
        // The 15-character text is shifted right by the start, but never past Cell-15, so with the
        // padding it always fills Page.Cell.
        case '(': ExtendedLst.Add(new ExtendedBrlPrintCommand() 
                                  { Typ = ret, StartPnt = stpnt, Count = endpnt, EndPnt = stpnt + endpnt - 1, 
                                    LineStr = new string(' ', Math.Min(stpnt, Page.Cell - 15)) + "7\"\\,&3\"\\' "+"(VE<7" + new string(' ', Math.Max(0, Page.Cell - 15 - stpnt)) }); break;
        default: ret = Type_Print.None; break;
      }

      return ret;
    }

    /// <summary>
    /// Adds one entry for a row placed at page row ln, parsed from 'S&lt;row&gt;' (blank row) or
    /// 'I&lt;kind&gt;&lt;row&gt;' with an optional ',start-end' column range; StartPnt carries the
    /// row number and LineStr the row text.
    /// </summary>
    Type_Print InsertLine()
    {
      if (!Analysis) return Type_Print.None;

      Regex rgx = new Regex(@"(?<=;<)(S|I[S36871N])[0-9]{1,2}(,[0-9]{1,2}(\-[0-9]{1,2})?)?");
      Match m = rgx.Match(StrCmd);
      if (!m.Success) return Type_Print.None;

      Type_Print ret = Type_Print.None;
      char chr = m.Value.FirstOrDefault();
      if (chr != 'S' && chr != 'I') return Type_Print.None;

      // The row number follows one or two letters; for 'I' the second letter becomes the kind, so
      // 'IS' and 'S' both give a blank row.
      int idx2 = chr == 'I' ? 2 : 1;
      if (chr == 'I')
        chr = m.Value.Skip(1).FirstOrDefault();

      int ln = 0;

      foreach (char chr2 in m.Value.Skip(idx2).TakeWhile(d => d >= '0' && d <= '9'))
      {
        ln = ln * 10 + (chr2 - '0');
      }
      // The row must lie in 1..Page.Line; the last row is added after the page (PlusEndLine),
      // while any earlier row goes between lines.
      if (ln < 1 || ln > Page.Line) return Type_Print.None;
      ret = (ln < Page.Line ? Type_Print.PlusBetweenLines : Type_Print.PlusEndLine);

      string strsp = m.Value;
      int curveStart = 0;  // 출력할 선의 열의 시작위치
      int curveEnd = Page.Cell - 1;  // 출력할 선의 열의 끝위치

      // For kind '8' the default columns come from the last open frame line above row ln: start at
      // its '6333', end at the index of its '3334' plus 4; a frame line lacking either keeps the
      // page edge on that side.
      if (chr == '8')
      {
        int frmstr = 1;
        int frmidx = 0;
        // Each search starts one row after the previous hit, and the loop ends when no later frame
        // line is returned or one lies at or below ln.
        while ((frmidx = Page.WhereIsFrameLine(frmstr, "open")) >= frmstr)
        {
          if (frmidx >= ln)
            break;
          var temp = Page.GetLineString(frmidx);
          if ((curveStart = temp.IndexOf("6333")) < 0)
            curveStart = 0;
          if ((curveEnd = temp.IndexOf("3334")) < 0)
            curveEnd = Page.Cell - 1;
          else
            curveEnd += 4;

          frmstr = frmidx + 1;
        }

      }

      #region curveStart curveEnd 계산
      // An explicit range replaces the defaults and turns 1-based columns into 0-based ones;
      // 'I35,3-10' gives row 5, start 2, end 9.
      if (strsp.Contains(','))
      {

        strsp = strsp.Substring(strsp.IndexOf(',') + 1);

        if (strsp.Contains('-'))
        {
          curveEnd = 0;

          foreach (char chr2 in strsp.SkipWhile(d => d != '-').Skip(1).TakeWhile(d => d >= '0' && d <= '9'))
          {
            curveEnd = curveEnd * 10 + (chr2 - '0');
          }

          strsp = strsp.Substring(0, strsp.IndexOf('-'));
          if (curveEnd > 0) curveEnd--;
        }

        curveStart = 0;
        foreach (char chr3 in strsp.TakeWhile(d => d >= '0' && d <= '9'))
        {
          curveStart = curveStart * 10 + (chr3 - '0');
        }
        if (curveStart > 0) curveStart--;
      }
      #endregion

      int maxchr = Page.Cell;
      // Same clamping as EndOfLine: a start at the last column drops the command, and a missing or
      // too large end becomes the last column.
      if (curveStart >= maxchr - 1) return Type_Print.None;
      if (curveEnd == 0) curveEnd = maxchr-1;
      if (curveEnd >= maxchr) curveEnd = maxchr -1;
      if (curveEnd < curveStart) return Type_Print.None;

      // curveEnd now holds the cell count: start 2, end 9 gives 8.
      curveEnd = curveEnd - curveStart + 1;

      switch (chr)
      {
        case '3': ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = ln, Count = 0, EndPnt = 0, LineStr = new string(' ', curveStart) + new string('3', curveEnd) + new string(' ', maxchr - curveStart - curveEnd + 1) }); break;
        case '7': ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = ln, Count = 0, EndPnt = 0, LineStr = new string(' ', curveStart) + new string('7', curveEnd) + new string(' ', maxchr - curveStart - curveEnd + 1) }); break;
        case '6': ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = ln, Count = 0, EndPnt = 0, LineStr = new string(' ', curveStart) + '6' + new string('3', curveEnd - 2) + '4' + new string(' ', maxchr - curveStart - curveEnd + 1) }); break;
        case '8': ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = ln, Count = 0, EndPnt = 0, LineStr = new string(' ', curveStart) + 'H' + new string('3', curveEnd - 2) + 'J' + new string(' ', maxchr - curveStart - curveEnd + 1) }); break;
        case '1': ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = ln, Count = 0, EndPnt = 0, LineStr = new string(' ', curveStart) + new string('1', curveEnd) + new string(' ', maxchr - curveStart - curveEnd + 1) }); break;
        // 'N' ignores any range end: the remaining Cell-start-5 cells are split into threes around
        // the five-character ' @N3 ' text, the odd one going right; on a 32-cell page from column
        // 0 that is 13 + 5 + 14.
        case 'N': curveEnd = maxchr - curveStart - 5; ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = ln, Count = 0, EndPnt = 0, LineStr = new string(' ', curveStart) + new string('3', curveEnd / 2) + " @N3 " + new string('3', curveEnd / 2 + curveEnd % 2) }); break;
        case 'S': ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = ln, Count = 0, EndPnt = 0, LineStr = new string(' ', Page.Cell) }); break;
        default: ret = Type_Print.None; break;
      }

      return ret;
    }

    /// <summary>
    /// Parses a 'G' command into a PlusGuideLine entry: StartPnt and EndPnt are page rows, CellChr
    /// is '_' when written 'G_' and 'L' otherwise, CellPnt is the column, and Count is 1 when the
    /// match ends in 'P'.
    /// </summary>
    Type_Print GuideLine()
    {
      if (!Analysis) return Type_Print.None;

      // Unlike the other parsers, this regex is not tied to ';<', so it takes the first 'G'
      // anywhere in StrCmd.
      Regex rgx = new Regex(@"G_?(F8?|[0-9]*(\-[0-9]+)?)?(C[0-9]+)?P?");
      Match m = rgx.Match(StrCmd);
      if (!m.Success) return Type_Print.None;

      Type_Print ret = Type_Print.PlusGuideLine;
      string readString = m.Value;

      char cellChr = m.Value.Skip(1).FirstOrDefault();
      if (cellChr == '_')
      {
        // Removing the '_' lets the later digit scan read 'G_3-10' the same way as 'G3-10'.
        readString = readString.Remove(1, 1);
      }
      else
      {
        cellChr = 'L';
      }

      int cellpnt = 1;
      if (m.Value.Contains('C'))
      {
        cellpnt = 0;

        foreach (char chr3 in m.Value.SkipWhile(d => d != 'C').Skip(1).TakeWhile(d => d >= '0' && d <= '9'))
        {
          cellpnt = cellpnt * 10 + (chr3 - '0');
        }
        // A column below 2, or not inside the page, falls back to 1, and any other column drops by
        // one; 'C5' gives 4, and SetGuideLineInPage writes three cells starting at CellPnt-1.
        if (cellpnt < 2 || cellpnt >= Page.Cell) cellpnt = 1; else cellpnt--; 
        readString = readString.Substring(0, readString.IndexOf('C'));
      }

      // 'F' ties the guide to the frame. Plain 'F' runs from the open frame line to a closing one,
      // which must lie below it. 'F8' instead adds a PlusEndLine copy of the open frame line with
      // a marker at CellPnt and runs the guide to Page.Line.
      if (readString.Contains('F'))
      {

        int whatLine = Page.WhereIsFrameLine(1, "open");
        if (whatLine == -1)
          return Type_Print.None;

        if (!readString.Contains('8'))
        {
          int whatLine2 = Page.WhereIsFrameLine(whatLine, "close");
          if (whatLine2 <= whatLine)
            return Type_Print.None;

          ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = whatLine, EndPnt = whatLine2, CellChr = cellChr, CellPnt = cellpnt });
        }

        if (readString.Contains('8'))
        {
          //   이미 6333  은  H333 으로  3334 는 J333 으로 바뀌어져 있음.
          string FrmStr = Page.GetLineString(whatLine).Replace('6', 'H').Replace('4', 'J').Remove(cellpnt, 1).Insert(cellpnt, cellChr == 'L' ? "B" : "^");
          ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = Type_Print.PlusEndLine, StartPnt = 0, Count = Page.Cell, EndPnt = 0, LineStr = FrmStr });
          ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = whatLine, EndPnt = Page.Line, CellChr = cellChr, CellPnt = cellpnt });

        }
      }
      else
      {
        int stpoint = 0;
        if (m.Value.Contains('-'))
        {
          foreach (char chr in m.Value.SkipWhile(d => d != '-').Skip(1).TakeWhile(e => e >= '0' && e <= '9'))
          {
            stpoint = stpoint * 10 + (chr - '0');
          }

          readString = readString.Substring(0, readString.IndexOf('-'));
        }
        // A missing end row, or one that is zero or not below Page.Line, becomes Page.Line-1. A
        // missing start, or one not above the end, becomes 1. 'G3-10P' on a 22-row page gives rows
        // 3 to 10 with Count 1.
        if (stpoint < 1 || stpoint >= Page.Line) stpoint = Page.Line - 1;
        int stchr = 0;

        foreach (char chr2 in readString.SkipWhile(d => d < '0' || d > '9').TakeWhile(d => d >= '0' && d <= '9'))
        {
          stchr = stchr * 10 + (chr2 - '0');
        }
        if (stchr < 1 || stchr >= stpoint) stchr = 1;

        int print = m.Value.LastOrDefault() == 'P' ? 1 : 0;

        ExtendedLst.Add(new ExtendedBrlPrintCommand() { Typ = ret, StartPnt = stchr, EndPnt = stpoint, CellChr = cellChr, CellPnt = cellpnt, Count = print });
      }

      return ret;
    }

    /// <summary>
    /// Draws the first PlusGuideLine entry into the page and returns false when there is none. Each
    /// row from StartPnt to EndPnt, stopping at Page.Line, gets the three-cell ' L ' or ' _ ' piece
    /// at CellPnt-1, but only where those cells are blank.
    /// </summary>
    public bool SetGuideLineInPage()
    {
      if (ExtendedLst.Count() < 1) return false;
      if (!ContainsIn(Type_Print.PlusGuideLine)) return false;

      ExtendedBrlPrintCommand eptmnd = PrintCommand(Type_Print.PlusGuideLine);
      string green = eptmnd.CellChr == 'L' ? " L " : " _ ";
      string curve = eptmnd.CellChr == 'L' ? " B " : " ^ ";

      int strtln = eptmnd.StartPnt - 1;			// 먼저 칸 채움..
      while ((++strtln) <= eptmnd.EndPnt)
      {
        if (strtln == Page.Line) break;
        if (string.IsNullOrWhiteSpace(Page.GetLineString(strtln, eptmnd.CellPnt - 1, 3)))
        {
          Page.SetLineString(strtln, green, eptmnd.CellPnt - 1, 3);
          // The ' B ' or ' ^ ' piece goes into the row's extended-dots line when this is the
          // second-to-last row or the next row's cells are blank. It is written only if the
          // extended-dots line is blank there too.
          if (strtln != eptmnd.EndPnt || eptmnd.EndPnt >= Page.Line) // 전선을 쓰는건 끝나는 줄이 아닐때.
          {
            if (strtln >= Page.Line - 1 || string.IsNullOrWhiteSpace(Page.GetLineString(strtln + 1, eptmnd.CellPnt - 1, 3)))
            {
              string carr = Page.GetExtendedDotsLine(strtln);		// 확장점 줄에 전선이 있는지 있으면 print 금지.
              if (string.IsNullOrWhiteSpace(carr)) carr = new string(' ', Page.Cell);
              if (string.IsNullOrWhiteSpace(carr.Substring(eptmnd.CellPnt - 1, 3)))
              {
                carr = carr.Remove(eptmnd.CellPnt - 1, 3);
                carr = carr.Insert(eptmnd.CellPnt - 1, curve);
                Page.SetInterLine(strtln, carr);
              }
            }
          }
        }
      }

      if (eptmnd.Count == 1)
      {
				string pttrn = @"#([A-J]+|[0-9]+)(?=\s*$)";


				Regex rgx = new Regex(pttrn);
        string strout = Page.GetLineString(0);
        Match m2 = rgx.Match(strout);

        if (m2.Success)
				{
					string pagenumberinfo = ";P" + m2.Value;
					Page.SetLineString(0, pagenumberinfo, eptmnd.CellPnt - 1, pagenumberinfo.Length);
				}
      }

      return true;
    }    

    #region 

    /// <summary>
    /// Parsing runs only for 32x22 and 40x24 pages. Order matters: an 'F8' guide adds its
    /// PlusEndLine entry before those of InsertLine or EndOfLine, and PrintCommand returns the
    /// first match. Returns whether any entry was produced.
    /// </summary>
    public bool Analyze()
    {
      if (!Analysis) return false;
      if ((Page.Cell == 32 && Page.Line == 22) || (Page.Cell == 40 && Page.Line == 24))
      {
        this.GuideLine();
        this.InsertLine();
        this.EndOfLine();
      }

      return ExtendedLst.Count() > 0;
    }

    /// <summary>
    /// When no entry of that type exists, a fresh one is returned instead of null, typed
    /// WithExtendedDots if the page has extended dots and None otherwise, so callers test Typ.
    /// </summary>
    public ExtendedBrlPrintCommand PrintCommand(Type_Print exc)
    {
      var ret = ExtendedLst.Where(t => t.Typ == exc).FirstOrDefault();
      if (ret == null)
        return new ExtendedBrlPrintCommand() { Typ = (Page.ExistExtendedDots() ? Type_Print.WithExtendedDots : Type_Print.None) };
      else
        return ret;
    }

    public bool ContainsIn(Type_Print exc)
    {
      return ExtendedLst.Select(t => t.Typ).Contains<Type_Print>(exc);
    }

    #endregion

  } // Analyze

}
