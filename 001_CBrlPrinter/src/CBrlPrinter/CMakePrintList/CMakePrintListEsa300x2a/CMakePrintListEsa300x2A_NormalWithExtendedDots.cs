/*
 * Decides whether a one-sided page of normal braille, possibly with extended-dot characters, is
 * handled here, and turns it into thermal-printer drawing lines. IsMyName accepts the page and
 * PageCode picks the printer code from the cell width. GetBrlLinesListForPrint takes dot lines
 * from the base class and trims the trailing ruled and blank lines. It then mirrors back pages,
 * merges row groups with chnbrl.GetFrom14_14_14 in SetPreFiveLines, and pads the result to a fixed
 * sheet in SetPrintPaper. The other private helpers build alternative groupings and auxiliary
 * lines from the same row lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.CodeDom.Compiler;

using RalveTor;

namespace CBrlPrinter
{
  public class CMakePrintListEsa300x2A_NormalWithExtendedDots : CMakePrintList_Base
  {
    // 3x2A (Dot)を使って通常点字を600打(20字)×80(40)行印刷
    // 3拡張付きの通常点字打ち出し
    // output :点字サーマルの描画データ

    static int sw = 0;
    /// <summary>
    /// 印刷方法が一致しているか確認する
    /// </summary>
    /// <param name="stp"></param>
    /// <param name="cpg"></param>
    /// <returns></returns>
    public override bool IsMyName(Style_Print stp, CPage cpg)
    {
      // Any style other than one-sided is rejected before the page content is examined.
      if (stp != Style_Print.Style_OneSide)
        return false;		// 印刷スタイルが異なる

      bool rt = false;
      Tuple<Type_Print, int, int, int, bool, bool> t = GetTypeOfPrint(cpg, 0); // 拡張文字とdotを印刷
      switch (t.Item1)
      {
        case Type_Print.WithExtendedDots://3拡張 + Dot(通常点字文字記号)
        case Type_Print.Normal://通常点字 Dot(通常点字文字記号)
          rt = true;
          break;
      }
      return rt;
    }
    /// <summary>
    /// 点字サーマルの点字コードを返す
    /// </summary>
    /// <param name="cpg"></param>
    /// <returns></returns>
    public override BrlPrinterCode PageCode(CPage cpg)
    {
      // More than 32 cells selects the 40-line code; 32 or fewer selects the 20-line code.
      if (cpg.Cell > 32)
        return BrlPrinterCode.SingleSided117;		// 600打40行1ページ
      else
        return BrlPrinterCode.SingleSided105;		// 600打20行1ページ
    }
    /// <summary>
    /// 印刷用の行出力（International)
    /// </summary>
    /// <param name="cpg"></param>
    /// <returns></returns>
    public override List<PrintLine> GetBrlLinesListForPrint(CPage cpg1, CPage cpg2, int cr_step = 21)
    {
      // 拡張点字データを、通常点字(Dot)になおしたデータを取得
      if (cpg1 == null)
        return new List<PrintLine>();

      // An empty list is returned unchanged, so the later index arithmetic only runs on at least
      // one line.
      List<PrintLine> lln = GetDotsLines_ExistExtendedDots(cpg1, cpg2);//拡張線描き
      int co = lln.Count();
      if (co < 1)
        return lln;

      // 描画行を削除 ------------ ここから
      lln.RemoveRange(co - 2, 2); // 末行の「罫線」を削除

      // The count is taken again because two lines were just removed, and the Skip below must
      // index the new second-to-last line.
      co = lln.Count(); // 罫線を削除した分減ってるので再度カウントを取得
      // If the last line has content, DeleteSpaceLine is applied twice with (true, false). If only
      // the line before it has content, it is applied once.
      if (!string.IsNullOrWhiteSpace(lln.LastOrDefault().Line)) // もし、末行が空行でなかったら……
      {
        lln = DeleteSpaceLine(lln, true, false); // 空行を削除
        lln = DeleteSpaceLine(lln, true, false); // 空行を削除
      }
      else if (!string.IsNullOrWhiteSpace(lln.Skip(co - 2).FirstOrDefault().Line)) // もし、末行の前の行が空行でなかったら……
      {
        lln = DeleteSpaceLine(lln, true, false); // 空行を１つ削除
      }
      // 描画行を削除 ------------ ここまで

      List<PrintLine> plst = new List<PrintLine>();
      // On front pages only Line and ULine are copied into new PrintLine objects.
      if (!cpg1.PageReverse) // 裏ページではない(表ページ)
      {
        plst.AddRange(lln.Select(l => new PrintLine() {
          Line = l.Line,
          ULine = l.ULine
        }));
      }
      else // 裏ページ
      {
        // Back pages are mirrored: 'A' and '@' swap and the character order reverses, so "A@ "
        // becomes " A@". In ULine every space becomes 'C' and every other character a space, also
        // reversed.
        plst.AddRange(lln.Select(l => new PrintLine
        {
          Line = new string(l.Line.Select(d => d == 'A' ? '@' : (d == '@' ? 'A' : d)).Reverse().ToArray()),//対点点反転
          ULine = new string(l.ULine.Select(d => d == ' ' ? 'C' : ' ').Reverse().ToArray())//罫線反転
        }));
      }

      int index = cpg1.GetLineString(0).IndexOf(";P#");
      if (index >= 0)
      {
      }

      // Reduces every five rows to two merged lines, capped at 43 or 47 lines.
      plst = SetPreFiveLines(plst);//３行１１文字を一字に置き換える5行構成
      
      // The padded sheet replaces lln and is what the caller receives.
      lln = SetPrintPaper(plst);
      return lln;
    }
    /// <summary>
    /// ３行１１文字を一字に置き換える
    /// </summary>
    /// <param name="plst"></param>
    /// <returns></returns>
    private List<PrintLine> SetThreeLines(List<PrintLine> plst)
    {
      // Each group of three input rows becomes one merged line plus two blank lines.
      List<PrintLine> lst = new List<PrintLine>();
      // Blank filler is as wide as the first row and stands in for rows missing at the end of the
      // list.
      string str = new string(' ', plst.FirstOrDefault().Line.Length);
      for (int i = 0; i < plst.Count(); i += 3)
      {
        string s3 = plst.Skip(i).FirstOrDefault()?.Line;
        string s2 = plst.Skip(i + 1).FirstOrDefault()?.Line;
        string s1 = plst.Skip(i + 2).FirstOrDefault()?.Line;
        string u3 = plst.Skip(i).FirstOrDefault()?.ULine;
        string u2 = plst.Skip(i + 1).FirstOrDefault()?.ULine;
        string u1 = plst.Skip(i + 2).FirstOrDefault()?.ULine;

        if (string.IsNullOrEmpty(s3))
          s3 = str;
        if (string.IsNullOrEmpty(s2))
          s2 = str;
        if (string.IsNullOrEmpty(s1))
          s1 = str;
        if (string.IsNullOrEmpty(u3))
          u3 = str;
        if (string.IsNullOrEmpty(u2))
          u2 = str;
        if (string.IsNullOrEmpty(u1))
          u1 = str;

        // GetFrom14_14_14 receives the rows top first (s3, s2, s1), and the same merge is applied
        // to the ULine rows.
        lst.Add(new PrintLine()
        {
          Line = new string(chnbrl.GetFrom14_14_14(s3.ToList(), s2.ToList(), s1.ToList()).ToArray()),
          ULine = new string(chnbrl.GetFrom14_14_14(u3.ToList(), u2.ToList(), u1.ToList()).ToArray()),
          Width = 21
        });
        lst.Add(new PrintLine()
        {
          Line = str,
          ULine = str,
          Width = 21
        });
        lst.Add(new PrintLine()
        {
          Line = str,
          ULine = str,
          Width = 21
        });
      }
      // The last two blanks are dropped so the output ends on a merged line; six input rows give
      // six lines, then four.
      int cnt = lst.Count();
      lst.RemoveRange(cnt - 2, 2);
      return lst;
    }
    /// <summary>
    /// ３行１１文字を一字に置き換える
    /// </summary>
    /// <param name="plst"></param>
    /// <returns></returns>
    private List<PrintLine> SetFiveLines(List<PrintLine> plst, bool PgReverse)
    {
      List<PrintLine> lst = new List<PrintLine>();
      string str = new string(' ', plst.FirstOrDefault().Line.Length);
      // mx only matters on front pages, because the marker test below also requires !PgReverse.
      int mx = (PgReverse == true) ? 5 : 4;

      int mn = 0;
      for (int i = 0; i < plst.Count();)
      {
        string s3 = plst.Skip(i).FirstOrDefault()?.Line;
        string s2 = plst.Skip(i + 1).FirstOrDefault()?.Line;
        string s1 = plst.Skip(i + 2).FirstOrDefault()?.Line;
        string u3 = plst.Skip(i).FirstOrDefault()?.ULine;
        string u2 = plst.Skip(i + 1).FirstOrDefault()?.ULine;
        string u1 = plst.Skip(i + 2).FirstOrDefault()?.ULine;

        if (string.IsNullOrEmpty(s3))
          s3 = str;
        if (string.IsNullOrEmpty(s2))
          s2 = str;
        if (string.IsNullOrEmpty(s1))
          s1 = str;
        if (string.IsNullOrEmpty(u3))
          u3 = str;
        if (string.IsNullOrEmpty(u2))
          u2 = str;
        if (string.IsNullOrEmpty(u1))
          u1 = str;

        // Each pass consumes five input rows: three are merged into one line followed by two
        // blanks, then the next two are copied unchanged.
        lst.Add(new PrintLine()
        {
          Line = new string(chnbrl.GetFrom14_14_14(s3.ToList(), s2.ToList(), s1.ToList()).ToArray()),
          ULine = new string(chnbrl.GetFrom14_14_14(u3.ToList(), u2.ToList(), u1.ToList()).ToArray()),
          Width = 21
        });
        lst.Add(new PrintLine()
        {
          Line = str,
          ULine = str,
          Width = 21
        });
        lst.Add(new PrintLine()
        {
          Line = str,
          ULine = str,
          Width = 21
        });
	i += 3;
        ++mn;

        s3 = plst.Skip(i).FirstOrDefault()?.Line;
        s2 = plst.Skip(i + 1).FirstOrDefault()?.Line;
        u3 = plst.Skip(i).FirstOrDefault()?.ULine;
        u2 = plst.Skip(i + 1).FirstOrDefault()?.ULine;

        if (string.IsNullOrEmpty(s3))
          s3 = str;
        if (string.IsNullOrEmpty(s2))
          s2 = str;
        if (string.IsNullOrEmpty(u3))
          u3 = str;
        if (string.IsNullOrEmpty(u2))
          u2 = str;

	i += 2;
        // On every mx-th group of a front page, if s3 is blank after column 6, the tail is
        // replaced by E's then I's. For length 32 that is 13 'E' plus 13 'I'.
        if ((mn % mx == 0) && (!PgReverse))
        {
          if (s3.Skip(6).All(d => d == ' '))
          {
            lst.Add(new PrintLine()
            {
              Line = new string(s3.Take(6).ToArray()) + new string('E', (s3.Length - 6) / 2) + new string('I', (s3.Length - 6) / 2),
              ULine = new string(u3.Take(6).ToArray()) + new string('E', (u3.Length - 6) / 2) + new string('I', (u3.Length - 6) / 2),
              Width = 21
            });
          }
          else
          {
            lst.Add(new PrintLine()
            {
              Line = s3,
              ULine = u3,
              Width = 21
            });
          }
        }
        else
        {
          lst.Add(new PrintLine()
          {
            Line = s3,
            ULine = u3,
            Width = 21
          });
        }

        lst.Add(new PrintLine()
        {
          Line = s2,
          ULine = u2,
          Width = 21
        });
      }
      // The last two entries are the two copied rows of the final pass, and they are removed.
      int cnt = lst.Count();
      lst.RemoveRange(cnt - 2, 2);
      return lst;
    }
    /// <summary>
    /// 点字行の間に補助線の行を挿入する。
    /// </summary>
    /// <param name="plst"></param>
    /// <param name="StartCl"></param>
    /// <returns></returns>
    private List<PrintLine> InsertUraLines(List<PrintLine> plst, int StartCl)
    {
      List<PrintLine> lst = new List<PrintLine>();
      string str = new string(' ', plst.FirstOrDefault().Line.Length);
      // Pairs of rows are walked: 22 pairs for widths up to 32, otherwise 24.
      int Mx = str.Length <= 32 ? 22 : 24;//Dot
      int len = str.Length - StartCl;
      string strETs = "IEIEIEIEIEIEIEIEIEIEIEIEIEIEIEIEIEIEIEIEIEIEIE";
      // If no position qualifies, FirstInsertLine returns Mx, which mn never reaches, so every odd
      // row is copied unchanged.
      int firstln = FirstInsertLine(plst, StartCl);
      int mn = -1;
      int k = 0;
      while (++mn < Mx)
      {
        // Output keeps the even row mn*2, then either the odd row mn*2+1 or an auxiliary line
        // replacing it.
        lst.Add(plst.Skip(mn * 2).FirstOrDefault());
        if (mn == firstln)
        {
          string p1 = new string(plst.Skip(mn*2).FirstOrDefault().Line.Skip(StartCl).ToArray()).TrimEnd(' ');
          string p2 = new string(plst.Skip(mn * 2 + 2).FirstOrDefault().Line.Skip(StartCl).ToArray()).TrimEnd(' ');
          // ln1 is the larger of the two rows' leading-space counts, and ln2 is the shorter
          // trimmed length minus ln1. For example, p1 "  ABCD" and p2 "    AB" give ln1 4 and ln2
          // 2.
          int ln1 = (p1.TakeWhile(c => (c == ' ')).Count() >= p2.TakeWhile(c => (c == ' ')).Count()) ? p1.TakeWhile(c => (c == ' ')).Count() : p2.TakeWhile(c => (c == ' ')).Count();
          int ln2 = (p1.Length <= p2.Length ? p1.Length : p2.Length) - ln1;
          // The pattern alternates by k, giving "IE" on one insertion and "EI" on the next, then
          // pads with spaces to len.
          string puratsuma = new string(' ', ln1) + new string(strETs.Skip(k++ % 2).Take(ln2).ToArray()) + new string(' ', (len - ln2 - ln1));
          // The first StartCl characters come from the original odd row; only the part from
          // StartCl onward is replaced.
          lst.Add(new PrintLine()
          {
            Line = new string((plst.Skip(mn * 2 + 1).FirstOrDefault()).Line.Take(StartCl).ToArray()) + puratsuma,
            ULine = new string((plst.Skip(mn * 2 + 1).FirstOrDefault()).ULine.Take(StartCl).ToArray()) + puratsuma,
            Width = 21
          });
          // The search resumes after the current position, so insert positions strictly increase.
          firstln = NextInsertLine(plst, StartCl, mn + 1);
        }
        else
        {
          lst.Add(plst.Skip(mn * 2 + 1).FirstOrDefault());
        }
      }
      return lst;
    }
    /// <summary>
    /// True only when rows StartLn*2 and StartLn*2+2 both have non-space text from StartCl onward
    /// and the row between them is blank there. A missing row gives false.
    /// </summary>
    private bool CheckBothBrlLine(List<PrintLine> plst, int StartCl, int StartLn)
    {
      PrintLine p1 = plst.Skip(StartLn * 2).FirstOrDefault();
      if (p1 == null)
        return false;
      if (p1.Line.Skip(StartCl).All(c => c == ' '))
        return false;
      PrintLine p2 = plst.Skip(StartLn * 2 + 2).FirstOrDefault();
      if (p2 == null)
        return false;
      if (p2.Line.Skip(StartCl).All(c => c == ' '))
        return false;
      PrintLine p3 = plst.Skip(StartLn * 2 + 1).FirstOrDefault();
      if (p3 == null)
        return false;
      if (p3.Line.Skip(StartCl).All(c => c == ' '))
        return true;
      return false;
    }
    /// <summary>
    /// 補助説明行の挿入位置を決める
    /// </summary>
    /// <param name="plst"></param>
    /// <param name="StartCl"></param>
    /// <param name="ln"></param>
    /// <returns></returns>
    private int NextInsertLine(List<PrintLine> plst, int StartCl, int ln)
    {
      // Returns -1 when no position qualifies or ln is already past the last one.
      int lastln = LastInsertLine(plst, StartCl);
      if (lastln == -1)
        return -1;
      if (ln > lastln)
        return -1;
      if (ln == lastln)
        return ln;
      // Within three of the last position, the last position itself is chosen.
      if ((ln + 3) >= lastln)
        return lastln - 0;
      // Offsets 3, 2 and 1 are tried in that order, so the farthest qualifying gap wins. For ln 5
      // and last 12 this checks 8, 7, 6, then 9 to 12.
      int qs = 4;
      while (--qs > 0)
      {
        if (CheckBothBrlLine(plst, StartCl, ln + qs))
          return (ln + qs);
      }
      // ln += 3 and the pre-increment make the scan start at ln+4.
      ln += 3;
      while (++ln <= lastln)
      {
        if (CheckBothBrlLine(plst, StartCl, ln))
          return ln;
      }
      return -1;
    }
    /// <summary>
    /// 最後に挿入する位置の行を返す
    /// </summary>
    /// <param name="plst"></param>
    /// <param name="StartCl"></param>
    /// <returns></returns>
    private int LastInsertLine(List<PrintLine> plst, int StartCl)
    {
      int Mx = plst.FirstOrDefault().Line.Length <= 32 ? 22 : 24;//Dot
      int lnin = -1;
      int mn = 0;
      // Row pair 0 is never tested, and the highest qualifying index is kept.
      while (++mn < Mx)
      {
        if (CheckBothBrlLine(plst, StartCl, mn))
        {
          lnin = mn;
        }
      }
      return lnin;
    }
    /// <summary>
    /// はじめに挿入する位置を返す
    /// </summary>
    /// <param name="plst"></param>
    /// <param name="StartCl"></param>
    /// <returns></returns>
    private int FirstInsertLine(List<PrintLine> plst, int StartCl)
    {
      int Mx = plst.FirstOrDefault().Line.Length <= 32 ? 22 : 24;//Dot
      int mn = 0;
      // Returns the first qualifying index from 1, or Mx when the loop finds none.
      while (++mn < Mx)
      {
        if (CheckBothBrlLine(plst, StartCl, mn))
          break;
      }
      return mn;
      
    }
    /// <summary>
    /// ３行１１文字を一字に置き換える
    /// </summary>
    /// <param name="plst"></param>
    /// <returns></returns>
    private List<PrintLine> SetPreFiveLines(List<PrintLine> plst)
    {
      List<PrintLine> lst = new List<PrintLine>();
      string str = new string(' ', plst.FirstOrDefault().Line.Length);

      // Each pass consumes five rows and emits two lines: rows i to i+2 merged, then rows i+3 and
      // i+4 merged with a blank third row. Ten rows give four lines.
      for (int i = 0; i < plst.Count();)
      {
        string s3 = plst.Skip(i).FirstOrDefault()?.Line;
        string s2 = plst.Skip(i + 1).FirstOrDefault()?.Line;
        string s1 = plst.Skip(i + 2).FirstOrDefault()?.Line;
        string u3 = plst.Skip(i).FirstOrDefault()?.ULine;
        string u2 = plst.Skip(i + 1).FirstOrDefault()?.ULine;
        string u1 = plst.Skip(i + 2).FirstOrDefault()?.ULine;

        if (string.IsNullOrEmpty(s3))
          s3 = str;
        if (string.IsNullOrEmpty(s2))
          s2 = str;
        if (string.IsNullOrEmpty(s1))
          s1 = str;
        if (string.IsNullOrEmpty(u3))
          u3 = str;
        if (string.IsNullOrEmpty(u2))
          u2 = str;
        if (string.IsNullOrEmpty(u1))
          u1 = str;

        lst.Add(new PrintLine()
        {
          Line = new string(chnbrl.GetFrom14_14_14(s3.ToList(), s2.ToList(), s1.ToList()).ToArray()),
          ULine = new string(chnbrl.GetFrom14_14_14(u3.ToList(), u2.ToList(), u1.ToList()).ToArray()),
          Width = 21
        });
        i += 3;

        s3 = plst.Skip(i).FirstOrDefault()?.Line;
        s2 = plst.Skip(i + 1).FirstOrDefault()?.Line;
        u3 = plst.Skip(i).FirstOrDefault()?.ULine;
        u2 = plst.Skip(i + 1).FirstOrDefault()?.ULine;

        if (string.IsNullOrEmpty(s3))
          s3 = str;
        if (string.IsNullOrEmpty(s2))
          s2 = str;
        if (string.IsNullOrEmpty(u3))
          u3 = str;
        if (string.IsNullOrEmpty(u2))
          u2 = str;

        i += 2;
        lst.Add(new PrintLine()
        {
          Line = new string(chnbrl.GetFrom14_14_14(s3.ToList(), s2.ToList(), str.ToList()).ToArray()),
          ULine = new string(chnbrl.GetFrom14_14_14(u3.ToList(), u2.ToList(), str.ToList()).ToArray()),
          Width = 21
        });
      }

      int cnt = lst.Count();
      // The cap is 43 lines for widths up to 32 cells, otherwise 47.
      int mx = str.Length <= 32 ? 43 : 47;//Dot
      if (cnt > mx)
        lst.RemoveRange(mx, cnt - mx);
      return lst;
    }
    /// <summary>
    /// 印刷用紙になるように編集
    /// </summary>
    /// <param name="plst"></param>
    /// <returns></returns>
    private List<PrintLine> SetPrintPaper(List<PrintLine> plst)
    {
      List<PrintLine> lst = new List<PrintLine>();
      string str = new string(' ', plst.FirstOrDefault().Line.Length);
      int mn = -1;
      PrintLine pl = null;
      // Each source line is followed by one blank, plus a second blank after even indices, so two
      // source lines take five sheet lines.
      int Mx = str.Length <= 32 ? 43 : 47;//Dot
      while (++mn < Mx)
      {
        if ((pl = plst.Skip(mn).FirstOrDefault()) != null)
        {
          lst.Add(pl);
        }
        else
        {
          lst.Add(new PrintLine()
          {
            Line = str,
            ULine = str,
            Width = 21
          });
        }
        lst.Add(new PrintLine()
        {
          Line = str,
          ULine = str,
          Width = 21
        });
        // 43 lines give 43*2+22 = 108 entries and 47 give 47*2+24 = 118, matching the cap below.
        if ((mn % 2) == 0)
        {
          lst.Add(new PrintLine()
          {
            Line = str,
            ULine = str,
            Width = 21
          });
        }
      }
      int cnt = lst.Count();
      Mx = str.Length <= 32 ? 108 : 118;//Dot
      if (cnt > Mx)
        lst.RemoveRange(Mx, cnt - Mx);
      cnt = lst.Count();
      // Trailing blank lines are removed, but at least two lines are always kept.
      while (cnt > 2)
      {
        if (!string.IsNullOrWhiteSpace(lst.LastOrDefault().Line))
          break;
        lst.RemoveAt(--cnt);
      }
      return lst;
    }
  }
}
