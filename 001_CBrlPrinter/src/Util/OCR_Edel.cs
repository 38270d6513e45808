/*
 * Reads braille text back from a page of embossed dot positions. Points with Dot 1 are grouped by
 * Y into rows. Rows are then grouped into braille lines of up to three dot rows about 7 units
 * apart. Each line becomes a 40-cell string: the six-dot bit weights in each 15-unit-wide cell are
 * summed and used as an index into BrlChars. A fixed mode expects 24 lines on a 31-unit pitch and
 * keys results by line number; a free mode scans down in 20-unit steps and keys results by the Y
 * of each line's top row. Points of recognized lines collect in StringSources, which each
 * page-level entry clears first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace CBrlPrinter
{
    internal class OCR_Edel
    {
        /// <summary>
        /// Shared across calls: holds the dot rows of every line that decoded to non-blank text
        /// since the last page-level call, and is read back through UsedPrintEdelPoints.
        /// </summary>
        private List<PrintEdelPoint> StringSources = new List<PrintEdelPoint>();
        /// <summary>
        /// Lookup table of 64 characters indexed by the 6-bit cell value built in ToBrlLine; index
        /// 0 is a space, so an empty cell decodes to a space.
        /// </summary>
        private static string BrlChars = " A1B'K2L@CIF/MSP\"E3H9O6R^DJG>NTQ,*5<-U8V.%[$+X!&;:4\\0Z7(_?W]#Y)=";

        /// <summary>
        /// Fixed-grid decoding: line ln is looked for near Y = ln * 31 for ln 0 to 23, and the
        /// result maps each line index to its text, omitting blank lines.
        /// </summary>
        internal ConcurrentDictionary<int, string> StringFixedLinesInPage(List<PrintEdelPoint> lp)
        {
            StringSources.Clear();
            ConcurrentDictionary<int, string> ds = new ConcurrentDictionary<int, string>();

            List<List<PrintEdelPoint>> bls = LinesList(lp.Where(l => l.Dot == 1).ToList());
            // Y windows reach at most 23 * 31 + 18 = 731, so rows below that are never read in
            // this mode.
            foreach (int ln in Enumerable.Range(0, 24))
            {
                string ss = (ln == 0) ? PageLine(bls, ln) : FirstSubLine(bls, ln);
                if (!string.IsNullOrWhiteSpace(ss))
                {
                    ds[ln] = ss;
                }
            }
            return ds;
        }

        /// <summary>
        /// Unlike the page-level methods, this overload does not clear StringSources, so repeated
        /// calls keep adding to it; LinesList filters out Dot values other than 1 here.
        /// </summary>
        internal string PageLine(List<PrintEdelPoint> lp, int ln = 0)
        {
            return PageLine(LinesList(lp), ln);
        }

        internal string PageLine(List<List<PrintEdelPoint>> lps, int ln = 0)
        {
            string brls = string.Empty;
            // Takes the rows whose Y lies in [ln*31, ln*31+15]; for example ln = 2 keeps rows with
            // Y from 62 to 77.
            List<List<PrintEdelPoint>> bls = FixedBrlLineList(lps, ln);
            if (!IsFixedBrlThreeLines(bls))
            {
                return brls;
            }
            if (!IsThreeBrlDotsLines(bls))
            {
                return brls;
            }
            // Only a non-blank result records its rows, so lines made only of empty cells leave no
            // trace in StringSources.
            brls = ToBrlLine(bls);
            if (!string.IsNullOrWhiteSpace(brls))
            {
                foreach (List<PrintEdelPoint> cl in bls)
                {
                    StringSources.AddRange(cl);
                }
            }
            return brls;
        }

        /// <summary>
        /// Returns a new list, so callers can change it without affecting StringSources.
        /// </summary>
        internal List<PrintEdelPoint> UsedPrintEdelPoints()
        {
            List<PrintEdelPoint> ps = new List<PrintEdelPoint>();
            ps.AddRange(StringSources);
            return ps;
        }

        /// <summary>
        /// Free-layout decoding with no page grid. Each result is keyed by the Y of the line's top
        /// row, so a line found again from a later start position overwrites the same key instead
        /// of duplicating it.
        /// </summary>
        internal ConcurrentDictionary<int, string> StringFreeLinesInPage(List<PrintEdelPoint> lp)
        {
            StringSources.Clear();
            ConcurrentDictionary<int, string> ds = new ConcurrentDictionary<int, string>();

            List<List<PrintEdelPoint>> bls = LinesList(lp.Where(l => l.Dot == 1).ToList());
            // px is a search floor that grows by 20 from its previous value, not from the found
            // line. Example: a line at Y=100 is found for px 0, 20, 40, 60, 80 and 100 before px
            // passes it. The loop stops once FreeLine finds no three evenly spaced rows at or
            // below px.
            int px = 0;
            Tuple<int, string> s = FreeLine(bls, px);
            while (s.Item1 >= 0)
            {
                if (!string.IsNullOrWhiteSpace(s.Item2))
                {
                    ds[s.Item1] = s.Item2;
                }
                px += 20;
                s = FreeLine(bls, px);
            }
            return ds;
        }

        /// <summary>
        /// Returns (-1, "") when no candidate line exists at or below Y = p, which ends the
        /// caller's loop. When rows are found but their X positions do not fit the cell grid, it
        /// returns (topY, ""), so scanning continues without storing text.
        /// </summary>
        internal Tuple<int, string> FreeLine(List<List<PrintEdelPoint>> bls, int p = 0)
        {
            string brls = string.Empty;
            if (bls.Count() < 2)
            {
                return Tuple.Create(-1, brls);
            }
            List<List<PrintEdelPoint>> freelist = FreeBrlLinesList(bls, p);
            if (!IsFreeBrlThreeLines(freelist))
            {
                return Tuple.Create(-1, brls);
            }
            // FreeBrlLinesList yields either no rows or exactly three, so reaching here means
            // three rows spaced 7 apart.
            if (!IsThreeBrlDotsLines(freelist))
            {
                return Tuple.Create(freelist.First().First().Y, brls);
            }
            brls = ToBrlLine(freelist);
            if (!string.IsNullOrWhiteSpace(brls))
            {
                foreach (List<PrintEdelPoint> cl in freelist)
                {
                    StringSources.AddRange(cl);
                }
            }
            return Tuple.Create(freelist.First().First().Y, brls);
        }

        /// <summary>
        /// Builds one list per distinct Y from the minimum to the maximum Y, each sorted by X and
        /// holding copies of the points. Empty Y values are skipped, so every returned row has at
        /// least one point. Empty input gives an empty list.
        /// </summary>
        private List<List<PrintEdelPoint>> LinesList(List<PrintEdelPoint> lp)
        {
            List<List<PrintEdelPoint>> bls = new List<List<PrintEdelPoint>>();
            if (lp.Count() < 1)
            {
                return bls;
            }
            // The loop runs over every Y value in the range, not only those that occur, so the
            // work grows with the vertical extent as well as the point count.
            for (int i = lp.Min(s => s.Y); i <= lp.Max(s => s.Y); i++)
            {
                List<PrintEdelPoint> cw = new List<PrintEdelPoint>();
                cw.AddRange(lp.Where(m => m.Dot == 1).Where(l => l.Y == i).Select(s => new PrintEdelPoint { Dot = s.Dot, X = s.X, Y = s.Y }).OrderBy(t => t.X));
                if (cw.Count() >= 1)
                {
                    bls.Add(cw);
                }
            }
            return bls;
        }

        /// <summary>
        /// Finds the first row with Y &gt;= p. From there it returns the first three consecutive
        /// rows whose Y values step by exactly 7, or an empty list if fewer than three rows exist
        /// or no such triple follows.
        /// </summary>
        private List<List<PrintEdelPoint>> FreeBrlLinesList(List<List<PrintEdelPoint>> bls, int p = 0)
        {
            List<List<PrintEdelPoint>> freelist = new List<List<PrintEdelPoint>>();
            int cnt = bls.Count();
            if (cnt < 3)
            {
                return freelist;
            }
            int i = -1;
            // Starting at -1 lets the first loop test row 0. It stops with i one below the first
            // row at or past p; if no row qualifies, i ends at cnt-2 and the second loop does not
            // run.
            for (; i < (cnt - 2); i++)
            {
                if (bls.Skip(i + 1).First().First().Y >= p)
                {
                    break;
                }
            }
            for (i++; i < (cnt - 2); i++)
            {
                List<PrintEdelPoint> line1 = bls.Skip(i).FirstOrDefault();
                List<PrintEdelPoint> line2 = bls.Skip(i + 1).FirstOrDefault();
                List<PrintEdelPoint> line3 = bls.Skip(i + 2).FirstOrDefault();
                int dist12 = line2.FirstOrDefault().Y - line1.FirstOrDefault().Y;
                int dist23 = line3.FirstOrDefault().Y - line2.FirstOrDefault().Y;
                int dist13 = line3.FirstOrDefault().Y - line1.FirstOrDefault().Y;
                if (dist12 == 7 && dist23 == 7 && dist13 == 14)
                {
                    freelist.Add(line1);
                    freelist.Add(line2);
                    freelist.Add(line3);
                    break;

                }
            }
            return freelist;
        }

        /// <summary>
        /// Only 2 rows 14 apart (top and bottom dot rows) or 3 rows each 7 apart pass; any other
        /// count fails.
        /// </summary>
        private bool IsFreeBrlThreeLines(List<List<PrintEdelPoint>> bls)
        {
            int dist1 = 0;
            bool seems = false;
            int linecount = bls.Count();
            if (linecount == 2)
            {
                if ((bls.Skip(1).First().First().Y - bls.First().First().Y) == 14)
                {
                    seems = true;
                }
            }
            else if (linecount == 3)
            {
                int dist12 = bls.Skip(1).First().First().Y - bls.First().First().Y;
                dist1 = bls.Skip(2).First().First().Y - bls.Skip(1).First().First().Y;
                if (dist12 == 7 && dist1 == 7)
                {
                    seems = true;
                }
            }
            return seems;
        }

        /// <summary>
        /// A row is accepted when every dot's X offset within its 15-unit cell is 0 or 1 (left
        /// column) or 6 or 7 (right column). For example X=37 gives 7 and passes, while X=33 gives
        /// 3 and rejects the whole row.
        /// </summary>
        private bool IsBrlDotsLine(List<PrintEdelPoint> lp)
        {
            if (lp.Count() < 1)
            {
                return false;
            }
            int line = lp.First().Y;
            if ((lp.Any(l => l.Y != line)))
            {
                return false;
            }
            bool isbrl = true;
            foreach (PrintEdelPoint l in lp.OrderBy(s => s.X))
            {
                int rest = l.X % 15;
                if (rest > 1)
                {
                    if (rest < 6 || rest > 7)
                    {
                        isbrl = false;
                        break;
                    }
                }
            }
            return isbrl;
        }

        /// <summary>
        /// Needs 1 to 3 rows and stops at the first row that fails IsBrlDotsLine; an empty list
        /// returns false.
        /// </summary>
        private bool IsThreeBrlDotsLines(List<List<PrintEdelPoint>> bls)
        {
            if (bls.Count() < 1 || bls.Count() > 3)
            {
                return false;
            }
            bool isbrl = true;
            foreach (List<PrintEdelPoint> l in bls)
            {
                isbrl = IsBrlDotsLine(l);
                if (!isbrl)
                {
                    break;
                }
            }
            return isbrl;
        }

        /// <summary>
        /// Checks that rows fit the 31-unit line pitch, allowing 1 unit of slack. The top dot row
        /// sits at offset 0 or 1, the middle at 7 or 8, the bottom at 14 or 15.
        /// </summary>
        private bool IsFixedBrlThreeLines(List<List<PrintEdelPoint>> bls)
        {
            int dist1 = 0;
            int dist2 = 0;
            int first = 0;
            bool seems = false;

            switch (bls.Count())
            {
                case 3:
                    dist1 = bls.Skip(1).First().First().Y - bls.First().First().Y;
                    dist2 = bls.Skip(2).First().First().Y - bls.Skip(1).First().First().Y;
                    if (dist1 >= 7 && dist1 <= 8)
                    {
                        if (dist2 >= 7 && dist2 <= 8)
                        {
                            first = bls.First().First().Y;
                            // With three rows the first must be the top dot row, for example Y=62
                            // (62 % 31 = 0).
                            if ((first % 31) < 2)
                            {
                                seems = true;
                            }
                        }
                    }
                    break;
                // Two rows pass as top+middle or middle+bottom (gap 7 or 8), or as top+bottom (gap
                // 14 or 15 with the first at the top offset).
                case 2:
                    first = bls.First().First().Y;
                    dist1 = first % 31;
                    int dist12 = bls.Skip(1).First().First().Y - bls.First().First().Y;
                    if ((dist12 >= 7 && dist12 <= 8))
                    {
                        if (dist1 < 2)
                        {
                            seems = true;
                        }
                        else if (dist1 >= 7 && dist1 <= 8)
                        {
                            seems = true;
                        }
                    }
                    if ((dist12 >= 14 && dist12 <= 15) && dist1 < 2)
                    {
                        seems = true;
                    }
                    break;
                // A single row needs at least four dots and may sit at any of the three dot-row
                // offsets.
                case 1:
                    if (bls.First().Count() >= 4)
                    {
                        first = bls.First().First().Y;
                        dist1 = first % 31;
                        if (dist1 < 2)
                        {
                            seems = true;
                        }
                        if (dist1 >= 7 && dist1 <= 8)
                        {
                            seems = true;
                        }
                        if (dist1 >= 14 && dist1 <= 15)
                        {
                            seems = true;
                        }
                    }
                    break;
                default:
                    break;
            }
            return seems;
        }

        /// <summary>
        /// lnwidth sets how far below the line start rows are taken, inclusive: 15 in PageLine and
        /// 18 in FirstSubLine.
        /// </summary>
        private List<List<PrintEdelPoint>> FixedBrlLineList(List<List<PrintEdelPoint>> bls, int ln = 0, int lnwidth = 15)
        {
            List<List<PrintEdelPoint>> lines = new List<List<PrintEdelPoint>>();
            int start = ln * 31;
            int end = start + lnwidth;
            foreach (List<PrintEdelPoint> l in bls)
            {
                int lln = l.FirstOrDefault().Y;
                if (lln >= start && lln <= end)
                {
                    lines.Add(l);
                }
            }
            return lines;
        }

        /// <summary>
        /// Replaces each row's Y with its braille row weight: 1 for the top row, 2 for the middle,
        /// 4 for the bottom. The weight is chosen from the row count and, for one or two rows, from
        /// the Y offset within the 31-unit pitch.
        /// </summary>
        private List<List<PrintEdelPoint>> Normalize(List<List<PrintEdelPoint>> lps)
        {
            List<List<PrintEdelPoint>> nlll = new List<List<PrintEdelPoint>>();
            int mul = 1;
            int linecount = lps.Count();
            switch (linecount)
            {
                case 3:
                    mul = 1;
                    foreach (List<PrintEdelPoint> l in lps)
                    {
                        List<PrintEdelPoint> nl = new List<PrintEdelPoint>();
                        nl.AddRange(l.Select(s => new PrintEdelPoint { Dot = s.Dot, X = s.X, Y = mul }));
                        mul *= 2;
                        if (nl.Count() >= 1)
                        {
                            nlll.Add(nl);
                        }
                    }
                    break;
                case 2:
                    // Example: rows at Y 62 and 76 give offsets 0 and 14, so weights 1 and 4. Rows
                    // at 69 and 76 give offsets 7 and 14, so weights 2 and 4.
                    mul = lps.First().First().Y % 31 < 2 ? 1 : 2;
                    int mult = lps.Last().First().Y % 31 <= 8 ? 2 : 4;
                    foreach (List<PrintEdelPoint> l in lps)
                    {
                        List<PrintEdelPoint> nl = new List<PrintEdelPoint>();
                        nl.AddRange(l.Select(s => new PrintEdelPoint { Dot = s.Dot, X = s.X, Y = mul }));
                        mul = mult;
                        if (nl.Count() >= 1)
                        {
                            nlll.Add(nl);
                        }
                    }
                    break;
                case 1:
                    // Offsets 0 or 1 give the top row, up to 8 the middle, anything above that the
                    // bottom.
                    mul = lps.First().First().Y % 31 < 2 ? 1 : (lps.First().First().Y % 31 <= 8 ? 2 : 4);
                    foreach (List<PrintEdelPoint> l in lps)
                    {
                        List<PrintEdelPoint> nl = new List<PrintEdelPoint>();
                        nl.AddRange(l.Select(s => new PrintEdelPoint { Dot = s.Dot, X = s.X, Y = mul }));
                        if (nl.Count() >= 1)
                        {
                            nlll.Add(nl);
                        }
                    }
                    break;
                default:
                    break;
            }
            return nlll;
        }

        /// <summary>
        /// Produces exactly 40 characters, one per 15-unit cell. Cells without dots become the
        /// space at index 0.
        /// </summary>
        private string ToBrlLine(List<List<PrintEdelPoint>> lp)
        {
            List<List<PrintEdelPoint>> nlp = Normalize(lp);
            int[] mla = new int[40];
            foreach (int p in Enumerable.Range(0, 40))
            {
                mla[p] = 0;
            }

            foreach (List<PrintEdelPoint> l in nlp)
            {
                foreach (PrintEdelPoint s in l)
                {
                    // Dots past X = 599 are folded into the last cell.
                    int p = s.X / 15;
                    if (p >= 40)
                    {
                        p = 39;
                    }

                    // An X offset under 3 is the left column (factor 1), otherwise the right
                    // (factor 8). With row weights 1, 2 and 4, this yields the usual six-dot bits.
                    // Example: dots at (X 30, top) and (X 36, middle) both land in cell 2, with
                    // value 1*1 + 2*8 = 17.
                    int m = s.X % 15 < 3 ? 1 : 2 * 4;
                    mla[p] += s.Y * m;

                }
            }

            // A sum above 63, as from repeated points in one cell, runs past the table and yields
            // '\0' through FirstOrDefault.
            return new string(mla.Select(n => BrlChars.Skip(n).FirstOrDefault()).ToArray());

        }

        internal string FirstSubLine(List<PrintEdelPoint> lp, int ln = 0)
        {
            return FirstSubLine(LinesList(lp), ln);

        }

        /// <summary>
        /// Same flow as PageLine, but first drops every cell containing any dot off the exact grid,
        /// so stray marks inside the line window do not spoil the whole line.
        /// </summary>
        internal string FirstSubLine(List<List<PrintEdelPoint>> lps, int ln = 0)
        {
            string brls = string.Empty;
            // The 18-unit window takes in rows from ln*31 through ln*31+18; rows at offsets 15 to
            // 18 lead RemoveCells to drop their cells.
            List<List<PrintEdelPoint>> bls = FixedBrlLineList(lps, ln, 18);
            if (bls.Count() < 1)
            {
                return brls;
            }
            // The cleaned points are regrouped into rows, which may leave none; in that case the
            // line is treated as blank.
            bls = RemoveCells(bls);
            if (bls.Count() < 1)
            {
                return brls;
            }

            if (!IsFixedBrlThreeLines(bls))
            {
                return brls;
            }
            if (!IsThreeBrlDotsLines(bls))
            {
                return brls;
            }
            brls = ToBrlLine(bls);
            if (!string.IsNullOrWhiteSpace(brls))
            {
                foreach (List<PrintEdelPoint> cl in bls)
                {
                    StringSources.AddRange(cl);
                }
            }
            return brls;
        }

        /// <summary>
        /// Flattens the cells kept by GetCellLists and rebuilds rows from them with LinesList.
        /// </summary>
        private List<List<PrintEdelPoint>> RemoveCells(List<List<PrintEdelPoint>> bls)
        {
            List<PrintEdelPoint> ppl = new List<PrintEdelPoint>();
            foreach (List<PrintEdelPoint> cell in GetCellLists(bls))
            {
                ppl.AddRange(cell);
            }
            return LinesList(ppl);
        }

        /// <summary>
        /// Splits dots into 40 cells by X / 15. Only dots at exact X offsets 0 or 6 are kept, and
        /// dots beyond cell 39 are discarded.
        /// </summary>
        private List<PrintEdelPoint>[] GetCellLists(List<List<PrintEdelPoint>> blp)
        {
            List<PrintEdelPoint>[] cela = new List<PrintEdelPoint>[40];
            foreach (int pos in Enumerable.Range(0, 40))
            {
                cela[pos] = new List<PrintEdelPoint>();
            }

            foreach (List<PrintEdelPoint> l in blp)
            {
                foreach (PrintEdelPoint s in l)
                {
                    int pos = s.X / 15;
                    int rest = s.X % 15;
                    if (pos < 40)
                    {
                        if (rest == 0 || rest == 6)
                        {
                            cela[pos].Add(s);
                        }
                    }
                }
            }
            foreach (List<PrintEdelPoint> l in cela)
            {
                // A cell is emptied entirely if any of its dots has a Y offset other than 0, 7 or
                // 14 in the 31-unit pitch; for example a dot at Y=64 (offset 2) clears its cell.
                if (l.Count(s => ((s.Y % 31) != 0) && ((s.Y % 31) != 7) && ((s.Y % 31) != 14)) > 0)
                {
                    l.Clear();
                }
            }
            return cela;
        }
    }
}
