/*
 * Builds the one-sided print list for a page whose print commands include PlusBetweenLines. A
 * five-line group is inserted into the dot lines at group index StartPnt. Each group of five is
 * then merged through chnbrl.GetFrom14_14_14 into two output lines, the first three lines into one
 * and the last two into the other. Reversed pages take their own grouping path in Reverse.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CBrlPrinter
{
    public class CMakePrintListEsa300c_InsertSpaceLine : CMakePrintList_Base
    {
        public override bool IsMyName(Style_Print stp, RalveTor.CPage cpg)
        {
            if (stp != Style_Print.Style_OneSide)
            { return false; }

            // GetBrlLinesListForPrint reads PrintCommand and PrintCommandContained without calling
            // AnalyzePrintCommand itself, so it uses what this call found.
            AnalyzePrintCommand(cpg);

            return PrintCommandContained(Type_Print.PlusBetweenLines);
        }

        public override List<PrintLine> GetBrlLinesListForPrint(RalveTor.CPage cpg1, RalveTor.CPage cpg2, int cr_step = 21)
        {
            List<PrintLine> plst = new List<PrintLine>();
            if (cpg1 == null) { return plst; }

            if (PrintCommandContained(Type_Print.PlusGuideLine))
            {
                SetGuideLineInPage();
            }

            var brl7lst = GetDotsLines_ExistExtendedDots(cpg1, cpg2);
            if (brl7lst.Count() < 1) { return plst; }

            // A blank as wide as the page's Cell count; it stands in for every missing or empty
            // line below.
            var space = new String(' ', cpg1.Cell);
            var plusBetweenLines = PrintCommand(Type_Print.PlusBetweenLines);
            var blpc = plusBetweenLines.StartPnt;
            var lstr = plusBetweenLines.LineStr;

            var fdots = brl7lst.Skip(blpc * 5 - 1).FirstOrDefault().Line;
            if (string.IsNullOrEmpty(fdots)) { fdots = space; }
            if (string.IsNullOrWhiteSpace(lstr))
            {
                // With no line text, the inserted group is five identical copies of fdots.
                foreach (var i in Enumerable.Range(0, 5)) { brl7lst.Insert(blpc * 5, new PrintLine() { Line = fdots, Width = 21 }); }
            }
            else
            {
                // The text is padded to Cell characters. Zip stops at the shorter of fdots and the
                // text. Where the text has a space, an 'A', '@' or 'C' in fdots becomes 'L', '_'
                // or '=', and other text characters are kept: fdots "A@C" with text "x  " gives
                // "x_=".
                if (lstr.Length < cpg1.Cell) { lstr = lstr + new string(' ', cpg1.Cell - lstr.Length); }
                lstr = new string(fdots.Zip(lstr, (c, d) =>
                {
                    var q = d;
                    switch (c)
                    {
                        case 'A': q = d == ' ' ? 'L' : d; break;
                        case '@': q = d == ' ' ? '_' : d; break;
                        case 'C': q = d == ' ' ? '=' : d; break;
                    }
                    return q;
                }).ToArray());

                // wcnt++ keeps the five new lines in order: the three chnbrl lines built from the
                // text, then two copies of fdots.
                var wcnt = blpc * 5;
                brl7lst.Insert(wcnt++, new PrintLine() { Line = new string(chnbrl.Get14(lstr.ToList()).ToArray()), Width = 21 });
                brl7lst.Insert(wcnt++, new PrintLine() { Line = new string(chnbrl.Get14From25(lstr.ToList()).ToArray()), Width = 21 });
                brl7lst.Insert(wcnt++, new PrintLine() { Line = new string(chnbrl.Get14From36(lstr.ToList()).ToArray()), Width = 21 });
                brl7lst.Insert(wcnt++, new PrintLine() { Line = fdots, Width = 21 });
                brl7lst.Insert(wcnt++, new PrintLine() { Line = fdots, Width = 21 });
            }

            // Reversed pages are regrouped by Reverse and skip the loop below.
            if (cpg1.PageReverse)
            { return Reverse(brl7lst); }

            for (var i = 0; i < brl7lst.Count(); i += 5)
            {
                var l1 = brl7lst.Skip(i + 0).FirstOrDefault()?.Line;
                var l2 = brl7lst.Skip(i + 1).FirstOrDefault()?.Line;
                var l3 = brl7lst.Skip(i + 2).FirstOrDefault()?.Line;
                var l4 = brl7lst.Skip(i + 3).FirstOrDefault()?.Line;
                var l5 = brl7lst.Skip(i + 4).FirstOrDefault()?.Line;
                if (string.IsNullOrEmpty(l1)) { l1 = space; }
                if (string.IsNullOrEmpty(l2)) { l2 = space; }
                if (string.IsNullOrEmpty(l3)) { l3 = space; }
                if (string.IsNullOrEmpty(l4)) { l4 = space; }
                if (string.IsNullOrEmpty(l5)) { l5 = space; }
                var dots = new string(chnbrl.GetFrom14_14_14(l1.ToList(), l2.ToList(), l3.ToList()).ToArray());
                if (string.IsNullOrWhiteSpace(dots))
                {
                    plst.Add(new PrintLine() { Line = space, Width = 21 });
                }
                else
                {
                    plst.Add(new PrintLine() { Line = dots, Width = 3 });
                    plst.Add(new PrintLine() { Line = space, Width = 6 });
                }
                if (string.IsNullOrWhiteSpace(l4))
                {
                    plst.Add(new PrintLine() { Line = space, Width = 12 });
                }
                else
                {
                    plst.Add(new PrintLine() { Line = new string(chnbrl.GetFrom14_14_14(l4.ToList(), l5.ToList(), space.ToList()).ToArray()), Width = 9 });
                }
            }
            return plst;
        }

        private List<PrintLine> Reverse(List<PrintLine> plst)
        {
            if (plst.Count() < 1) { return plst; }

            var cnt = plst.Count();

            var copy = new List<PrintLine>();

            var space = new String(' ', plst.FirstOrDefault().Line.Length);
            var tmp = new List<PrintLine>();
            tmp.AddRange(plst.Select(l => new PrintLine { Line = new string(l.Line.Reverse().Select(d => d == 'A' ? '@' : d == '@' ? 'A' : d).ToArray()), Width = 21 }).Reverse());
            cnt = tmp.Count();
            var i = 2;
            while (i < cnt)
            {
                var d1 = tmp.Skip(i++).FirstOrDefault()?.Line;
                var d2 = tmp.Skip(i++).FirstOrDefault()?.Line;
                var d3 = tmp.Skip(i++).FirstOrDefault()?.Line;
                if (string.IsNullOrEmpty(d1)) { d1 = space; }
                if (string.IsNullOrEmpty(d2)) { d2 = space; }
                if (string.IsNullOrEmpty(d3)) { d3 = space; }
                var l4 = tmp.Skip(i++).FirstOrDefault()?.Line;
                var l5 = tmp.Skip(i++).FirstOrDefault()?.Line;
                if (string.IsNullOrEmpty(l4)) { l4 = space; }
                if (string.IsNullOrEmpty(l5)) { l5 = space; }
                var ln = new string(chnbrl.GetFrom14_14_14(d1.ToList(), d2.ToList(), d3.ToList()).ToArray());
                if (string.IsNullOrWhiteSpace(ln))
                {
                    copy.Add(new PrintLine() { Line = space, Width = 21 });
                }
                else
                {
                    copy.Add(new PrintLine() { Line = ln, Width = 3 });
                    copy.Add(new PrintLine() { Line = space, Width = 6 });
                }
                if (string.IsNullOrWhiteSpace(l4))
                {
                    copy.Add(new PrintLine() { Line = space, Width = 12 });
                }
                else
                {
                    copy.Add(new PrintLine() { Line = new string(chnbrl.GetFrom14_14_14(l4.ToList(), l5.ToList(), space.ToList()).ToArray()), Width = 9 });
                }
            }
            // When the last pair runs past the end it falls back to spaces and adds a Width-12
            // blank, which is dropped here.
            if (string.IsNullOrWhiteSpace(copy.Last().Line))
            {
                copy.RemoveAt(copy.Count() - 1);
            }
            return copy;
        }
    }
}
