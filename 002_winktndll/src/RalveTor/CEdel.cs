/*
 * Stores figures as encoded text lines and lets callers decode, move, re-encode and export them.
 * Each line is a leading dot character followed by four-letter x,y coordinate groups. CEdelLine
 * decodes a string into x and y lists kept relative to its XMin/YMin origin, and re-encodes from
 * those lists whenever its string is requested, so a move only changes the origin or individual
 * offsets. CEdel holds an ordered list of CEdelLine objects and computes the group's bounding box
 * from them. It repositions the whole group while keeping the lines' offsets from each other, and
 * turns the lines into canvas point lists, a tagged list or an EDEL-headed file listing.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace RalveTor
{
    // エーデルの線：１文字目は点数。以下4文字ずつが座標値。
    class CEdelLine
    {
        /// <summary>
        /// Encoded form, rebuilt from the lists by GetLineString, so after a move it is stale until
        /// that call.
        /// </summary>
        private string EdelString;
        /// <summary>
        /// Dot value is the first character's code minus 49, so '1' gives 0.
        /// </summary>
        private int dot;
        /// <summary>
        /// Points are relative to XMin/YMin; after decoding, the smallest value in each list is 0.
        /// </summary>
        private List<int> xlist = new List<int>();
        private List<int> ylist = new List<int>();
        public int XMin { get; private set; }
        public int YMin { get; private set; }
        public CEdelLine()
        {
            return;
        }
        public CEdelLine(string s)
        {
            this.SetLine(s);
        }
        public CEdelLine(EdelCurve curve)
        {
            this.SetLine(curve);
        }
        /// <summary>
        /// Returns copies of the point lists, so callers can edit the curve without changing this
        /// line; Flag 1 marks a real curve, unlike the -1 sentinel from CEdel.GetCurve.
        /// </summary>
        public EdelCurve GetCurve()
        {
            List<int> xpnts = new List<int>();
            xpnts.AddRange(xlist);
            List<int> ypnts = new List<int>();
            ypnts.AddRange(ylist);
            EdelCurve curve = new EdelCurve()
            {
                Dot = dot,
                XMin = XMin,
                XPointList = xpnts,
                YMin = YMin,
                YPointList = ypnts,
                Flag = 1
            };
            return curve;
        }
        /// <summary>
        /// A string whose length is not 1 plus a multiple of 4 is rejected with null and the
        /// current state is kept; otherwise it is decoded and the previous string is returned,
        /// which is null on the first call.
        /// </summary>
        public string SetLine(string s)
        {
            if (s.Length % 4 != 1)
            {
                return null;
            }
            string old = this.EdelString;
            this.EdelString = s;
            this.dot = (int)EdelString[0] - 49;
            this.make_xy_list_fromstring();
            return old;
        }
        /// <summary>
        /// Replaces all state from the curve, including the origin, and returns the freshly encoded
        /// string.
        /// </summary>
        public string SetLine(EdelCurve curve)
        {
            this.dot = curve.Dot;
            this.XMin = curve.XMin;
            this.xlist.Clear();
            this.xlist.AddRange(curve.XPointList);
            this.YMin = curve.YMin;
            this.ylist.Clear();
            this.ylist.AddRange(curve.YPointList);
            this.make_string_from_x_y_list();
            return this.EdelString;
        }
        /// <summary>
        /// Re-encodes first so the result reflects any moves made through XMin, YMin or the point
        /// lists.
        /// </summary>
        public string GetLineString()
        {
            this.make_string_from_x_y_list();
            return this.EdelString;
        }
        /// <summary>
        /// Copies through the encoded string, so the copy gets its own lists and re-derives its
        /// origin from the decoded points.
        /// </summary>
        public void Copy(CEdelLine cln)
        {
            this.SetLine(cln.GetLineString());
        }
        public CEdelLine Clone()
        {
            CEdelLine cln = new CEdelLine();
            cln.Copy(this);
            return cln;
        }
        /// <summary>
        /// Lines are equal when their encodings match, which covers the dot value, the origin and
        /// every point in order.
        /// </summary>
        public bool EqualTo(CEdelLine edln)
        {
            return this.GetLineString() == edln.GetLineString();
        }
        /// <summary>
        /// Each coordinate is two letters, a high and a low base-26 digit with code 64 as zero; for
        /// example "AB" gives 26*1 + 2 = 28. The minimum of each axis becomes XMin or YMin and is
        /// subtracted from every point.
        /// </summary>
        private void make_xy_list_fromstring()
        {
            if(EdelString == null)
            {
                return;
            }
            xlist.Clear();
            ylist.Clear();
            int x, y;
            for (int i = 1; i < EdelString.Length; i += 4)
            {
                x = 26 * ((int)EdelString[i] - 64) + ((int)EdelString[i + 1] - 64);
                y = 26 * ((int)EdelString[i + 2] - 64) + ((int)EdelString[i + 3] - 64);
                this.xlist.Add(x);
                this.ylist.Add(y);
            }
            this.XMin = this.xlist.Min();
            this.YMin = this.ylist.Min();
            foreach (int i in Enumerable.Range(0, this.xlist.Count()))
            {
                this.xlist[i] -= this.XMin;
                this.ylist[i] -= this.YMin;
            }
        }
        /// <summary>
        /// This is the inverse of decoding: an absolute value of 28 gives 28/26 = 1, which is 'A',
        /// and 28%26 = 2, which is 'B'. With no points, the previous string is left as it was.
        /// </summary>
        private void make_string_from_x_y_list()
        {
            if (xlist.Count() < 1)
            {
                return;
            }
            char[] a = new char[xlist.Count() * 4 + 1];
            a[0] = (char)(dot + 49);
            int ptr = 1;
            foreach (int i in Enumerable.Range(0, this.xlist.Count()))
            {
                int ex = this.xlist.ElementAt(i);
                int ey = this.ylist.ElementAt(i);
                ex += this.XMin;
                ey += this.YMin;
                a[ptr++] = (char)(ex / 26 + 64);
                a[ptr++] = (char)(ex % 26 + 64);
                a[ptr++] = (char)(ey / 26 + 64);
                a[ptr++] = (char)(ey % 26 + 64);
            }
            this.EdelString = new string(a);
        }
        /// <summary>
        /// Emits three header points before the relative points: the largest relative x and y (the
        /// line's width and height), the origin's offset from the sheet origin (sx, sy), and the
        /// dot value in x.
        /// </summary>
        public List<EdelPoint> CurveDataOnCanvas(int sx, int sy)
        {
            List<EdelPoint> curve = new List<EdelPoint>()
            {
                new EdelPoint(){ x = this.xlist.Max(), y = this.ylist.Max() },      // xmax,ymax
                new EdelPoint(){ x = this.XMin - sx, y = this.YMin - sy },          // xmin,ymin
                new EdelPoint(){ x = this.dot, y = 0 }
            };
            curve.AddRange(this.xlist.Zip(this.ylist, (a, b) =>
            {
                return new EdelPoint { x = a, y = b };
            }));
            return curve;
        }
        public int YMax
        {
            get
            {
                return this.YMin + this.ylist.Max();
            }
        }
        public int XMax
        {
            get
            {
                return this.XMin + this.xlist.Max();
            }
        }
        /// <summary>
        /// Shifts by y the part of the line at or below row nrng. A line wholly at or past nrng
        /// moves through its origin; a line that straddles nrng moves only the qualifying points.
        /// For example, with YMin 10, ylist {0,5,20}, nrng 20 and y 3, absolute rows 10, 15, 30
        /// become 10, 15, 33. Returns false when the whole line lies above nrng.
        /// </summary>
        public bool MoveDown(int y, int nrng)
        {
            if(this.YMax < nrng)
            {
                return false;       // change nothing.
            }
            if(this.YMin >= nrng)
            {
                YMin += y;
            }
            else
            {
                foreach (int i in Enumerable.Range(0, ylist.Count()))
                {
                    if (this.YMin + this.ylist[i] >= nrng)
                    {
                        this.ylist[i] += y;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Pulls up by y only the points at or beyond nrng + y, so points between nrng and nrng + y
        /// stay put. For example, with YMin 10, ylist {0,20}, nrng 20 and y 5, absolute row 30 is
        /// at least 25 and becomes 25, while row 10 is unchanged.
        /// </summary>
        public bool MoveUp(int y, int nrng)
        {
            if (this.YMax < nrng)
            {
                return false;       // change nothing.
            }
            if (this.YMin >= nrng + y)
            {
                YMin -= y;
            }
            else
            {
                foreach (int i in Enumerable.Range(0, ylist.Count()))
                {
                    if (this.YMin + this.ylist[i] >= nrng + y)
                    {
                        ylist[i] -= y;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Works like MoveDown along x: the whole line shifts through XMin when XMin &gt;= nrng,
        /// otherwise only points whose absolute x is at least nrng move.
        /// </summary>
        public bool MoveRight(int X, int nrng)
        {
            if (this.XMax < nrng)
            {
                return false;       // change nothing.
            }
            if (this.XMin >= nrng)
            {
                XMin += X;
            }
            else
            {
                foreach (int i in Enumerable.Range(0, xlist.Count()))
                {
                    if (this.XMin + xlist[i] >= nrng)
                    {
                        this.xlist[i] += X;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Works like MoveUp along x, with the threshold at nrng + x.
        /// </summary>
        public bool MoveLeft(int x, int nrng)
        {
            if (this.XMax < nrng)
            {
                return false;       // change nothing.
            }
            if (this.XMin >= nrng + x)
            {
                XMin -= x;
            }
            else
            {
                foreach (int i in Enumerable.Range(0, xlist.Count()))
                {
                    if (XMin + xlist[i] >= nrng + x)
                    {
                        xlist[i] -= x;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Sets only the absolute origin; the relative points keep the shape.
        /// </summary>
        public void SetXPositionOnPaper(int x)
        {
            XMin = x;
        }
        public void SetYPositionOnPaper(int y)
        {
            YMin = y;
        }
    }
    /// <summary>
    /// Ordered collection of lines; the index taken by GetLine, DeleteLine and GetCurve is the
    /// position in EdelLine.
    /// </summary>
    public class CEdel
    {
        public string FName { get; set; }
        private List<CEdelLine> EdelLine = new List<CEdelLine>();
        public CEdel()
        {
            return;
        }
        public CEdel(string fn)
        {
            this.FName = fn;
        }
        /// <summary>
        /// Returns the new line count, which is one more than the new line's index, or -1 when the
        /// length is not 1 plus a multiple of 4.
        /// </summary>
        public int AddLine(string s)
        {
            if (s.Length % 4 != 1)
            {
                return -1;
            }
            EdelLine.Add(new CEdelLine(s));
            return this.EdelLine.Count();
        }
        public int AddLine(EdelCurve curve)
        {
            EdelLine.Add(new CEdelLine(curve));
            return this.EdelLine.Count();
        }
        public void ClearEdelCurves()
        {
            this.EdelLine.Clear();
        }

        public string GetLine(int ln)
        {
            if ( ln <0 || ln >= this.EdelLine.Count() )
            {
                return null;
            }
            return this.EdelLine.ElementAt(ln).GetLineString();
        }
        /// <summary>
        /// Requires the same number of lines and equal encoded strings at each index, so order
        /// matters.
        /// </summary>
        public bool EqualTo(CEdel edl)
        {
            if(edl == null ) { return false; }
            if (this.MaxLine() != edl.MaxLine())
            {
                return false;
            }
            bool boo = true;
            foreach (int i in Enumerable.Range(0, this.MaxLine()))
            {
                if(this.GetLine(i) != edl.GetLine(i))
                {
                    boo= false;
                    break;
                }
            }
            return boo;
        }
        public int MaxLine() { return this.EdelLine.Count(); }
        public string DeleteLine(int ln)
        {
            if( ln< 0 ||  ln >= this.MaxLine())
            {
                return null;
            }
            string s = this.EdelLine.ElementAt(ln).GetLineString();
            this.EdelLine.RemoveAt(ln);
            return s;
        }
        /// <summary>
        /// An out-of-range index gives a curve with Dot and Flag set to -1 and empty lists, rather
        /// than null.
        /// </summary>
        public EdelCurve GetCurve(int ln)
        {
            if(ln <0 || ln >= this.MaxLine() )
            {
                return new EdelCurve()
                {
                    Dot = -1,
                    XMin = 0,
                    XPointList = new List<int>(),
                    YMin = 0,
                    YPointList = new List<int>(),
                    Flag = -1
                };
            }
            return this.EdelLine.ElementAt(ln).GetCurve();
        }
        /// <summary>
        /// Bounding values of the whole group, recomputed from the lines on every read.
        /// </summary>
        private int XMin
        {
            get
            {
                return this.EdelLine.Select(l => l.XMin).Min();
            }
        }
        private int YMin
        {
            get
            {
                return this.EdelLine.Select(l => l.YMin).Min();
            }
        }
        private int XMax
        {
            get
            {
                return this.EdelLine.Select(l => l.XMax).Max();
            }
        }
        private int YMax
        {
            get
            {
                return this.EdelLine.Select(l => l.YMax).Max();
            }
        }
        public int XPosition() { return XMin; }
        public int YPosition() { return YMin; }
        /// <summary>
        /// Moves the group so its top-left corner is at (x, y) while each line keeps its offset
        /// from the others; lines at XMin 30 and 50 with x = 10 end at 10 and 30. The group minimum
        /// is read once before each loop because XMin would change as lines are moved.
        /// </summary>
        public bool SetPositionOnPaper(int x, int y)
        {
            if ( x < 0 || y < 0 )
            {
                return false;
            }
            int xmin = XMin;
            foreach(CEdelLine line in EdelLine)
            {
                line.SetXPositionOnPaper((line.XMin - xmin) + x);
            }
            int ymin = YMin;
            foreach (CEdelLine line in EdelLine)
            {
                line.SetYPositionOnPaper((line.YMin - ymin) + y);
            }
            return true;
        }
        public bool SetXPositionOnPaper(int x)
        {
            if(x< 0)
            {
                return false;
            }
            // Captured before the loop, since XMin is recomputed from the lines being changed.
            int x0 = XMin;
            foreach(CEdelLine line in EdelLine)
            {
                line.SetXPositionOnPaper(line.XMin - x0 + x);
            }
            return true;
        }
        public bool SetYPositionOnPaper(int y)
        {
            if (y< 0)
            {
                return false;
            }
            int y0 = YMin;
            foreach (CEdelLine line in EdelLine)
            {
                line.SetYPositionOnPaper(line.YMin - y0 + y);
            }
            return true;
        }
        /// <summary>
        /// Aligns the group's right edge with mx. After the move to 0, XMax equals the width, so a
        /// width of 40 and mx = 100 give x1 = 60 and the group spans 60 to 100. If the group is as
        /// wide as mx or wider, it returns to its former left position x0.
        /// </summary>
        public bool SetRightOnPaper(int mx)
        {
            if(mx <= 0)
            {
                return false;
            }
            int x0 = XMin;
            SetXPositionOnPaper(0);
            int x1 = mx - XMax;
            return SetXPositionOnPaper(x1 <= 0 ? x0 : x1);
        }
        /// <summary>
        /// Does the same as SetRightOnPaper vertically, placing the bottom edge at my.
        /// </summary>
        public bool SetBottomPositionOnPaper(int my)
        {
            if(my <= 0)
            {
                return false;
            }
            int y0 = YMin;
            SetYPositionOnPaper(0);
            int y1 = my - YMax;
            return SetYPositionOnPaper(y1 <= 0 ? y0 : y1);
        }
        /// <summary>
        /// The first list holds the sheet's absolute maxima and minima; each further list comes
        /// from CurveDataOnCanvas, with offsets measured from those minima. DefaultIfEmpty(0) gives
        /// zeros for an empty sheet instead of failing.
        /// </summary>
        public List<List<EdelPoint>> SheetDataOnCanvas()
        {
            int sxmin = this.EdelLine.Select(c => c.XMin).DefaultIfEmpty(0).Min();
            int symin = this.EdelLine.Select(c => c.YMin).DefaultIfEmpty(0).Min();
            List<EdelPoint> first_curve = new List<EdelPoint>();
            first_curve.Add(
                new EdelPoint(){
                    x = this.EdelLine.Select(c => c.XMax).DefaultIfEmpty(0).Max(),
                    y = this.EdelLine.Select(c => c.YMax).DefaultIfEmpty(0).Max()
                }
                );
            first_curve.Add(new EdelPoint { x = sxmin, y = symin });
            List<List<EdelPoint>> sheet = new List<List<EdelPoint>>()
            {
                first_curve
            };
            sheet.AddRange(this.EdelLine.Select(c => c.CurveDataOnCanvas(sxmin,symin)));

            return sheet;
        }
        public IEnumerable<string> GetEdelStringEnumerable()
        {
            foreach (CEdelLine line in this.EdelLine)
            {
                yield return line.GetLineString();
            }
            yield break;
        }
        public IEnumerable<EdelCurve> GetCurveEnumerable()
        {
            foreach (CEdelLine line in this.EdelLine)
            {
                yield return line.GetCurve();
            }
            yield break;
        }
        /// <summary>
        /// Wraps the encoded lines between "&lt;edel&gt;" and "&lt;/edel&gt;" entries.
        /// </summary>
        public List<string> GetCalvifenEdel()
        {
            List<string> edlist = new List<string>();
            edlist.Add("<edel>");
            foreach (string line in this.GetEdelStringEnumerable())
            {
                edlist.Add(line);
            }
            edlist.Add("</edel>");
            return edlist;
        }
        /// <summary>
        /// The header is EDELB5, or EDELA4 for any other paper value, followed by the vertical
        /// extent ymin,ymax (0,0 when there are no lines), then one encoded string per line.
        /// </summary>
        public List<string> GetEdelForEdlFile(string paper= "B5")
        {
            List<string> edlist = new List<string>();
            int ymin = this.EdelLine.Select(s => s.YMin).DefaultIfEmpty(0).Min();
            int ymax = this.EdelLine.Select(s => s.YMax).DefaultIfEmpty(0).Max();
            if (paper == "B5")
            {
                edlist.Add("EDELB5," + ymin.ToString() + "," + ymax.ToString());
            }
            else
            {
                edlist.Add("EDELA4," + ymin.ToString() + "," + ymax.ToString());
            }
            foreach (CEdelLine line in this.EdelLine)
            {
                edlist.Add(line.GetLineString());
            }
            return edlist;
        }
    }
}
