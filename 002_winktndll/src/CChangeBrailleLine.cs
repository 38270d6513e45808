/*
 * Converts characters that each stand for a six-dot braille cell into dot bitmasks and back, and
 * moves dots within and across lines of such characters. The constructor fills lookup lists from a
 * table of dot numbers. Every method then turns a character into a mask with Binary_Char[c - ' '],
 * changes or merges masks with bit arithmetic, and turns the result back into a character with
 * B_Char[mask]. Row-moving methods take one list per source line and pair cells by position. Two
 * methods turn a line into point lists for an EdelCurve, laid out either horizontally or
 * vertically.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace RalveTor
{
    /// <summary>
    /// Every character passed in must lie between space and '_' (c - ' ' from 0 to 63); anything
    /// else makes the list indexer throw ArgumentOutOfRangeException.
    /// </summary>
    public class CChangeBrailleLine
    {
        /// <summary>
        /// The tables must exist before any conversion, so the constructor builds them; each
        /// instance fills its own lists.
        /// </summary>
        public CChangeBrailleLine()
        {
            init();
        }

        #region 点字変換

        /// <summary>
        /// Keeps only the left-column bits 0x01, 0x04 and 0x10 (dots 1, 2, 3 in the layout built by
        /// init) and drops the right column.
        /// </summary>
        public char GetChar123(char c)
        {
            return B_Char[Binary_Char[c - ' '] & 0x15];
        }

        /// <summary>
        /// Shifting the right column right by one moves it into the left column: 0x02 becomes 0x01,
        /// 0x08 becomes 0x04 and 0x20 becomes 0x10, so dots 4, 5, 6 become dots 1, 2, 3.
        /// </summary>
        public char GetChar123From456(char c)
        {
            return B_Char[(Binary_Char[c - ' '] & 0x2A) >> 1];
        }

        /// <summary>
        /// Keeps the right column (dots 4, 5, 6) in place and clears the left.
        /// </summary>
        public char GetChar456From456(char c)
        {
            return B_Char[Binary_Char[c - ' '] & 0x2A];
        }

        /// <summary>
        /// The left column of d is doubled into the right column and placed beside c's left column;
        /// e.g. c with dot 1 (0x01) and d with dot 2 (0x04 becomes 0x08) give 0x09. The two parts
        /// never share a bit, so the + acts as a bitwise OR.
        /// </summary>
        public char GetCharFrom123_123(char c, char d)
        {
            return B_Char[(Binary_Char[c - ' '] & 0x15) + (Binary_Char[d - ' '] & 0x15) * 2];
        }

        /// <summary>
        /// Takes the left column from c and the right column from d without shifting either; the
        /// bits do not overlap, so adding them is safe.
        /// </summary>
        public char GetCharFrom123_456(char c, char d)
        {
            return B_Char[(Binary_Char[c - ' '] & 0x15) + (Binary_Char[d - ' '] & 0x2A)];
        }

        #endregion 点字変換

        #region チェック

        public bool IsSpaceChar(char c)
        {
            return c == ' ';
        }

        /// <summary>
        /// True when no right-column bit is set. A zero mask passes both this test and IsRightChar.
        /// </summary>
        public bool IsLeftChar(char c)
        {
            return (Binary_Char[c - ' '] & 0x2A) <= 0;
        }

        /// <summary>
        /// True when no left-column bit is set.
        /// </summary>
        public bool IsRightChar(char c)
        {
            return (Binary_Char[c - ' '] & 0x15) <= 0;
        }

        /// <summary>
        /// True only for a non-space character that has dots in both columns.
        /// </summary>
        public bool IsLeftRightChar(char c)
        {
            if (!IsSpaceChar(c))
            {
                if (!IsLeftChar(c) && !IsRightChar(c))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion チェック

        #region 変換

        /// <summary>
        /// The mask % 4 keeps the top row (bits 0x01 and 0x02, dots 1 and 4). Like each list method
        /// here, it builds a new list of the same length and leaves the input unchanged; an empty
        /// input gives an empty list.
        /// </summary>
        public List<char> Get14(List<char> ls)
        {
            var v = new List<char>();

            foreach (var i in from c in ls select Binary_Char[c - ' '] % 4)
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// The % 16 drops the bottom row and / 4 * 4 clears the top, so the middle row stays in
        /// place; e.g. mask 0x3F gives 15 / 4 * 4 = 12, which is 0x0C.
        /// </summary>
        public List<char> Get25(List<char> ls)
        {
            var v = new List<char>();

            foreach (var i in from c in ls select (Binary_Char[c - ' ']) % 16 / 4 * 4)
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Keeps the bottom row (0x10 and 0x20) in place.
        /// </summary>
        public List<char> Get36(List<char> ls)
        {
            var v = new List<char>();

            foreach (var i in from c in ls select Binary_Char[c - ' '] / 16 * 16)
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Keeps the top two rows in place and clears the bottom.
        /// </summary>
        public List<char> Get1425(List<char> ls)
        {
            var v = new List<char>();

            foreach (var i in from c in ls select (Binary_Char[c - ' ']) % 16)
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Keeps the bottom two rows in place and clears the top.
        /// </summary>
        public List<char> Get2536(List<char> ls)
        {
            var v = new List<char>();

            foreach (var i in from c in ls select (Binary_Char[c - ' ']) / 4 * 4)
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Clears the middle row by turning the top-row and bottom-row results back into masks and
        /// adding them. This needs each character in B_Char to map back to the same mask through
        /// Binary_Char.
        /// </summary>
        public List<char> Get1436(List<char> ls)
        {
            var v = new List<char>();
            var lst14 = Get14(ls);
            var lst36 = Get36(ls);

            foreach (var i in lst14.Zip(lst36, (a, b) => Binary_Char[a - ' '] + Binary_Char[b - ' ']))
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Moves the middle row up into the top row: 0x04 becomes 0x01 and 0x08 becomes 0x02.
        /// </summary>
        public List<char> Get14From25(List<char> ls)
        {
            var v = new List<char>();

            foreach (var i in from c in ls select (Binary_Char[c - ' '] % 16) / 4)
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Moves the bottom row up into the top row by dividing by 16.
        /// </summary>
        public List<char> Get14From36(List<char> ls)
        {
            var v = new List<char>();

            foreach (var i in from c in ls select Binary_Char[c - ' '] / 16)
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Moves the top row down into the middle row.
        /// </summary>
        public List<char> Get25From14(List<char> ls)
        {
            var v = new List<char>();

            foreach (var i in from c in ls select Binary_Char[c - ' '] % 4 * 4)
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Moves the bottom row up into the middle row: 0x10 becomes 0x04 and 0x20 becomes 0x08.
        /// </summary>
        public List<char> Get25From36(List<char> ls)
        {
            var v = new List<char>();

            foreach (var i in from c in ls select (Binary_Char[c - ' '] / 16 * 4))
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Moves the top row down into the bottom row.
        /// </summary>
        public List<char> Get36From14(List<char> ls)
        {
            var v = new List<char>();

            foreach (var i in from c in ls select Binary_Char[c - ' '] % 4 * 16)
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Moves the middle row down into the bottom row.
        /// </summary>
        public List<char> Get36From25(List<char> ls)
        {
            var v = new List<char>();

            foreach (var i in from c in ls select (Binary_Char[c - ' '] % 16 / 4 * 16))
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Moves rows 2 and 3 up one row; integer division discards the old top row.
        /// </summary>
        public List<char> Get1425From2536(List<char> ls)
        {
            var v = new List<char>();

            foreach (var i in from c in ls select Binary_Char[c - ' '] / 4)
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Moves the top two rows down one row. The % 16 first drops the bottom row, so the result
        /// is at most 0x3C.
        /// </summary>
        public List<char> Get2356From1425(List<char> ls)
        {
            var v = new List<char>();

            foreach (var i in from c in ls select Binary_Char[c - ' '] % 16 * 4)
            {
                v.Add(B_Char[i]);
            }
            return v;
        }

        /// <summary>
        /// Keeps the top row and moves the bottom row into the middle, dropping the old middle;
        /// e.g. 0x21 (dots 1 and 6) gives 1 + 2 * 4 = 9, which is dots 1 and 5.
        /// </summary>
        public List<char> Get1425From1436(List<char> ls)
        {
            var v = new List<char>();
            foreach (var i in from c in ls select Binary_Char[c - ' '] % 4 + (Binary_Char[c - ' '] / 16) * 4)
            {
                v.Add(B_Char[i]);
            }
            return v;
        }

        /// <summary>
        /// Builds one line from two: l1's bottom row becomes the top row and l2's top two rows move
        /// down one row. Zip stops at the shorter list, so extra cells are dropped.
        /// </summary>
        public List<char> GetFrom36_1425(List<char> l1, List<char> l2)
        {
            var v = new List<char>();

            var lst14 = BinaryGet14From36(l1);
            var lst1425 = BinaryGet1425(l2);

            foreach (var i in lst14.Zip(lst1425, (a, b) => a + b * 4))
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Puts l1's bottom row on top and keeps l2's bottom two rows in place (dividing by 4 and
        /// then multiplying by 4 clears only l2's top row).
        /// </summary>
        public List<char> GetFrom36_2536(List<char> l1, List<char> l2)
        {
            var v = new List<char>();

            var lst14 = BinaryGet14From36(l1);
            var lst1425 = BinaryGet1425From2536(l2);
            foreach (var i in lst14.Zip(lst1425, (a, b) => a + b * 4))
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// l1's rows 2 and 3 move up to rows 1 and 2, and l2's top row goes to the bottom.
        /// </summary>
        public List<char> GetFrom2536_14(List<char> l1, List<char> l2)
        {
            var v = new List<char>();

            var lst1425 = BinaryGet1425From2536(l1);
            var lst14 = BinaryGet14(l2);
            foreach (var i in lst1425.Zip(lst14, (a, b) => a + b * 16))
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// l1's rows 2 and 3 move up, and l2's middle row goes to the bottom.
        /// </summary>
        public List<char> GetFrom2536_25(List<char> l1, List<char> l2)
        {
            var v = new List<char>();

            var lst1425 = BinaryGet1425From2536(l1);
            var lst14 = BinaryGet14From25(l2);
            foreach (var i in lst1425.Zip(lst14, (a, b) => a + b * 16))
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// l1's rows 2 and 3 move up, and l2's bottom row stays at the bottom.
        /// </summary>
        public List<char> GetFrom2536_36(List<char> l1, List<char> l2)
        {
            var v = new List<char>();

            var lst1425 = BinaryGet1425From2536(l1);
            var lst14 = BinaryGet14From36(l2);
            foreach (var i in lst1425.Zip(lst14, (a, b) => a + b * 16))
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Keeps l1's top two rows and puts l2's top row at the bottom.
        /// </summary>
        public List<char> GetFrom1425_14(List<char> l1, List<char> l2)
        {
            var v = new List<char>();

            var lst1425 = BinaryGet1425(l1);
            var lst14 = BinaryGet14(l2);
            foreach (var i in lst1425.Zip(lst14, (a, b) => a + b * 16))
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Keeps l1's top row and moves l2's top two rows down one row beneath it.
        /// </summary>
        public List<char> GetFrom14_1425(List<char> l1, List<char> l2)
        {
            var v = new List<char>();

            var lst14 = BinaryGet14(l1);
            var lst1425 = BinaryGet1425(l2);
            foreach (var i in lst14.Zip(lst1425, (a, b) => a + b * 4))
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Stacks the top rows of three lines into rows 1, 2 and 3. The output length follows l1.
        /// Where l2 or l3 is shorter, FirstOrDefault supplies 0 so those rows stay empty, and extra
        /// cells in l2 or l3 are ignored.
        /// </summary>
        public List<char> GetFrom14_14_14(List<char> l1, List<char> l2, List<char> l3)
        {
            var v = new List<char>();

            var lst1 = BinaryGet14(l1);
            var lst2 = BinaryGet14(l2);
            var lst3 = BinaryGet14(l3);
            foreach (var i in from i1 in Enumerable.Range(0, l1.Count()) select (lst1.Skip(i1).FirstOrDefault()) + (lst2.Skip(i1).FirstOrDefault()) * 4 + (lst3.Skip(i1).FirstOrDefault()) * 16)
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Mirrors each cell's columns through Binary_Char_LeftRight and keeps the rows; e.g. dot 1
        /// (0x01) becomes 0x02, which is dot 4.
        /// </summary>
        public List<char> Change123_456(List<char> ls)
        {
            var v = new List<char>();
            foreach (var i in from c in ls select (Binary_Char_LeftRight[c - ' ']))
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Turns each cell a half turn, so dots 1 and 6, 2 and 5, and 3 and 4 swap; e.g. dots 1 and
        /// 2 (0x05) become 0x20 + 0x08, which is dots 6 and 5.
        /// </summary>
        public List<char> RotatePie(List<char> ls)
        {
            var v = new List<char>();
            foreach (var i in from c in ls select Binary_Char_RotatePie[c - ' '])
            {
                v.Add(B_Char[i]);
            }

            return v;
        }

        /// <summary>
        /// Turns a line into dot coordinates. An all-space line, or an empty one (All is true on an
        /// empty list), returns empty point lists with Flag -1 and Dot 2.
        /// </summary>
        public EdelCurve GetEdelCurveFromBrlLine(List<char> ls, int ln, int stp = 31)
        {
            var ptx = new List<int>();
            var pty = new List<int>();

            if (ls.All(d => d == ' ')) return new EdelCurve
            {
                Dot = 2,
                XMin = 0,
                YMin = 0,
                XPointList = ptx,
                YPointList = pty,
                Flag = -1
            };


            var ymin = ln * stp;

            // Zero masks are skipped, but the index from Select keeps each cell's original
            // position, so blank cells still use their width.
            foreach (var i in from p in ls.Select((c, i) => new { v = Binary_Char[c - ' '], i }) where p.v > 0 select p)
            {
                // Cells are 15 apart, columns 6 apart and rows 7 apart; dot 5 in the third cell (i
                // = 2) gives the point (36, 7).
                var x = i.i * 15;

                // Each test isolates one bit in turn: 0x01 dot 1, 0x02 dot 4, 0x04 dot 2, 0x08 dot
                // 5, 0x10 dot 3, and / 32 reads 0x20 dot 6. A cell therefore yields up to six
                // points, in that order.
                if (i.v % 2 > 0)
                {
                    ptx.Add(x);
                    pty.Add(0);
                }
                if (i.v % 4 / 2 > 0)
                {
                    ptx.Add(x + 6);
                    pty.Add(0);
                }
                if (i.v % 8 / 4 > 0)
                {
                    ptx.Add(x);
                    pty.Add(7);
                }
                if (i.v % 16 / 8 > 0)
                {
                    ptx.Add(x + 6);
                    pty.Add(7);
                }
                if (i.v % 32 / 16 > 0)
                {
                    ptx.Add(x);
                    pty.Add(14);
                }
                if (i.v / 32 > 0)
                {
                    ptx.Add(x + 6);
                    pty.Add(14);
                }
            }

            return new EdelCurve
            {
                Dot = 1,
                XMin = 0,
                YMin = ymin,
                XPointList = ptx,
                YPointList = pty,
                Flag = 1
            };
        }

        /// <summary>
        /// Lays a line out as a vertical run of cells, each turned sideways, with the same
        /// empty-line result as the horizontal version.
        /// </summary>
        public EdelCurve GetEdelCurveOfVerticalBrlLineFromBrlLine(List<char> ls, int ln, int stp = 40)
        {
            var ptx = new List<int>();
            var pty = new List<int>();

            if (ls.All(d => d == ' ')) return new EdelCurve
            {
                Dot = 2,
                XMin = 0,
                YMin = 0,
                XPointList = ptx,
                YPointList = pty,
                Flag = -1
            };

            var ymin = ln * stp;
            // Cell i is drawn at y = 660 - i * 15, so later cells get smaller y.
            int g = 660;
            var rv = new List<char>();
            if (ymin < 480) rv.AddRange(ls);
            else rv.AddRange(Change123_456(ls).ToArray().Reverse());

            foreach (var i in from p in rv.Select((c, i) => new { v = Binary_Char[c - ' '], i }) where p.v > 0 select p)
            {
                // Cell rows become x = 0, 7 and 14, and columns become y and y - 6; e.g. dot 5 at
                // i = 1 gives (7, 639).
                var y = g - i.i * 15;

                if (i.v % 2 > 0)
                {
                    ptx.Add(0);
                    pty.Add(y);
                }
                if (i.v % 4 / 2 > 0)
                {
                    ptx.Add(0);
                    pty.Add(y - 6);
                }
                if (i.v % 8 / 4 > 0)
                {
                    ptx.Add(7);
                    pty.Add(y);
                }
                if (i.v % 16 / 8 > 0)
                {
                    ptx.Add(7);
                    pty.Add(y - 6);
                }
                if (i.v % 32 / 16 > 0)
                {
                    ptx.Add(14);
                    pty.Add(y);
                }
                if (i.v / 32 > 0)
                {
                    ptx.Add(14);
                    pty.Add(y - 6);
                }
            }

            return new EdelCurve
            {
                Dot = ymin < 480 ? 1 : 0,
                XMin = ymin < 480 ? ymin : ymin - 460,
                YMin = 0,
                XPointList = ptx,
                YPointList = pty,
                Flag = 1
            };
        }

        #endregion 変換

        #region ヘルパメゾッド

        /// <summary>
        /// Same mask as Get14, but returns raw ints so the GetFrom methods can shift and add rows
        /// before a single B_Char lookup.
        /// </summary>
        private List<int> BinaryGet14(List<char> ls)
        {
            var v = new List<int>();

            foreach (var i in from c in ls select Binary_Char[c - ' '] % 4)
            {
                v.Add(i);
            }

            return v;
        }

        /// <summary>
        /// Middle row moved to the top, as a raw int.
        /// </summary>
        private List<int> BinaryGet14From25(List<char> ls)
        {
            var v = new List<int>();

            foreach (var i in from c in ls select (Binary_Char[c - ' '] % 16) / 4)
            {
                v.Add(i);
            }

            return v;
        }

        /// <summary>
        /// Bottom row moved to the top, as a raw int.
        /// </summary>
        private List<int> BinaryGet14From36(List<char> ls)
        {
            var v = new List<int>();

            foreach (var i in from c in ls select Binary_Char[c - ' '] / 16)
            {
                v.Add(i);
            }

            return v;
        }

        /// <summary>
        /// Top two rows, as a raw int.
        /// </summary>
        private List<int> BinaryGet1425(List<char> ls)
        {
            var v = new List<int>();

            foreach (var i in from c in ls select Binary_Char[c - ' '] % 16)
            {
                v.Add(i);
            }

            return v;
        }

        /// <summary>
        /// Rows 2 and 3 moved up one row, as a raw int.
        /// </summary>
        private List<int> BinaryGet1425From2536(List<char> ls)
        {
            var v = new List<int>();

            foreach (var i in from c in ls select Binary_Char[c - ' '] / 4)
            {
                v.Add(i);
            }

            return v;
        }

        /// <summary>
        /// Fills the four lookup lists from one table that gives six slots of dot numbers per
        /// entry; entry i becomes the mask for character ' ' + i. Each list is cleared first, so
        /// calling init again rebuilds the lists instead of appending to them.
        /// </summary>
        private void init()
        {
            var lst = new List<int> { 0, 0, 0, 0, 0, 0, 2, 3, 4, 6, 0, 0, 5, 0, 0, 0, 0, 0, 3, 4, 5, 6, 0, 0, 1, 2, 4, 6, 0, 0, 1, 4, 6, 0, 0, 0, 1, 2, 3, 4, 6, 0, 3, 0, 0, 0, 0, 0, 1, 2, 3, 5, 6, 0, 2, 3, 4, 5, 6, 0, 1, 6, 0, 0, 0, 0, 3, 4, 6, 0, 0, 0, 6, 0, 0, 0, 0, 0, 3, 6, 0, 0, 0, 0, 4, 6, 0, 0, 0, 0, 3, 4, 0, 0, 0, 0, 3, 5, 6, 0, 0, 0, 2, 0, 0, 0, 0, 0, 2, 3, 0, 0, 0, 0, 2, 5, 0, 0, 0, 0, 2, 5, 6, 0, 0, 0, 2, 6, 0, 0, 0, 0, 2, 3, 5, 0, 0, 0, 2, 3, 5, 6, 0, 0, 2, 3, 6, 0, 0, 0, 3, 5, 0, 0, 0, 0, 1, 5, 6, 0, 0, 0, 5, 6, 0, 0, 0, 0, 1, 2, 6, 0, 0, 0, 1, 2, 3, 4, 5, 6, 3, 4, 5, 0, 0, 0, 1, 4, 5, 6, 0, 0, 4, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, 2, 0, 0, 0, 0, 1, 4, 0, 0, 0, 0, 1, 4, 5, 0, 0, 0, 1, 5, 0, 0, 0, 0, 1, 2, 4, 0, 0, 0, 1, 2, 4, 5, 0, 0, 1, 2, 5, 0, 0, 0, 2, 4, 0, 0, 0, 0, 2, 4, 5, 0, 0, 0, 1, 3, 0, 0, 0, 0, 1, 2, 3, 0, 0, 0, 1, 3, 4, 0, 0, 0, 1, 3, 4, 5, 0, 0, 1, 3, 5, 0, 0, 0, 1, 2, 3, 4, 0, 0, 1, 2, 3, 4, 5, 0, 1, 2, 3, 5, 0, 0, 2, 3, 4, 0, 0, 0, 2, 3, 4, 5, 0, 0, 1, 3, 6, 0, 0, 0, 1, 2, 3, 6, 0, 0, 2, 4, 5, 6, 0, 0, 1, 3, 4, 6, 0, 0, 1, 3, 4, 5, 6, 0, 1, 3, 5, 6, 0, 0, 2, 4, 6, 0, 0, 0, 1, 2, 5, 6, 0, 0, 1, 2, 4, 5, 6, 0, 4, 5, 0, 0, 0, 0, 4, 5, 6, 0, 0, 0 };

            // Dots 1 and 4 take the lowest bit pair, 2 and 5 the next, and 3 and 6 the top, with
            // the left column on even bits. This order is what lets % 4, / 4 and / 16 select rows
            // and 0x15 and 0x2A select columns.
            Binary_Char.Clear();
            for (var i = 0; i < 64; i++)
            {
                int n = 0;
                for (var k = 0; k < 6; k++)
                {
                    // Values other than 1 to 6, such as padding zeros, match no case and add
                    // nothing.
                    switch (lst[i * 6 + k])
                    {
                        case 6: n += 0x20; break;
                        case 5: n += 0x08; break;
                        case 4: n += 0x02; break;
                        case 3: n += 0x10; break;
                        case 2: n += 0x04; break;
                        case 1: n += 0x01; break;
                    }
                }
                Binary_Char.Add(n);
            }

            // Uses the same bit layout with the columns swapped, so dot 1 lands on dot 4's bit and
            // dot 4 on dot 1's.
            Binary_Char_LeftRight.Clear();
            for (var i = 0; i < 64; i++)
            {
                int n = 0;
                for (var k = 0; k < 6; k++)
                {
                    switch (lst[i * 6 + k])
                    {
                        case 3: n += 0x20; break;
                        case 2: n += 0x08; break;
                        case 1: n += 0x02; break;
                        case 6: n += 0x10; break;
                        case 5: n += 0x04; break;
                        case 4: n += 0x01; break;
                    }
                }
                Binary_Char_LeftRight.Add(n);
            }

            // Puts dot n on the bit that dot 7 - n has in Binary_Char.
            Binary_Char_RotatePie.Clear();
            for (var i = 0; i < 64; i++)
            {
                int n = 0;
                for (var k = 0; k < 6; k++)
                {
                    switch (lst[i * 6 + k])
                    {
                        case 6: n += 0x01; break;
                        case 5: n += 0x04; break;
                        case 4: n += 0x10; break;
                        case 3: n += 0x02; break;
                        case 2: n += 0x08; break;
                        case 1: n += 0x20; break;
                    }
                }
                Binary_Char_RotatePie.Add(n);
            }

            // Plain numeric order: dot n sets bit n - 1, so dots 1 and 3 give 0x05.
            Binary_Char_UpDown.Clear();
            for (var i = 0; i < 64; i++)
            {
                int n = 0;
                for (var k = 0; k < 6; k++)
                {
                    switch (lst[i * 6 + k])
                    {
                        case 6: n += 0x20; break;
                        case 5: n += 0x10; break;
                        case 4: n += 0x08; break;
                        case 3: n += 0x04; break;
                        case 2: n += 0x02; break;
                        case 1: n += 0x01; break;
                    }
                }
                Binary_Char_UpDown.Add(n);
            }
        }

        #endregion ヘルパメゾッド

        /// <summary>
        /// Holds the mask for each character from ' ' upward, indexed by c - ' '; only init fills
        /// it.
        /// </summary>
        private readonly List<int> Binary_Char = new List<int>();
        private readonly List<int> Binary_Char_LeftRight = new List<int>();
        private readonly List<int> Binary_Char_RotatePie = new List<int>();
        private readonly List<int> Binary_Char_UpDown = new List<int>();
        /// <summary>
        /// Works in the other direction: indexed by a six-bit mask, it gives the character for that
        /// cell. It is static, so all instances share it.
        /// </summary>
        private static string B_Char = " A@C1BIF\"E^D3HJG'K/M2LSP9O>N6RTQ,*.%5<[$;:_?4\\W]-U+X8V!&0Z#Y7()=";
    }
}
