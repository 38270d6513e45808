/*
 * Printer class chosen when the device is brlprinter.ten100: it picks a print-list builder for the
 * current style and turns a page's drawn lines into emboss points. GetPrintPoints gathers points
 * from OCRPageline and, for pages of at most 32 cells, from every line that
 * GetEdelCurveFromBrlLine turns into a curve. It mirrors these points on reversed pages and clears
 * the converted lines from cpg1. GetPrintPointsOfVerticalBrlLines covers only wider pages, using
 * the lines of the Esa721 normal layout. Both keep points inside 0..479 by 0..684 and skip
 * duplicates.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Collections.Generic;

using RalveTor;

namespace CBrlPrinter
{
  // TEN_100 의 Class
  public class CEsaPaper_Ten100 : CEsaPaper_Base 
  {
    public override brlprinter Device { get { return brlprinter.ten100; } }
    public override bool IsMyPrinter(brlprinter brlp) { if (Device != brlp) { return false; } return true; }
    public override string BrlPrinterName { get { return Device.ToString(); } }

    CMakePrintList_Base[] Factory = new CMakePrintList_Base[] { new CMakePrintListTen100_EmptyPaper(), new CMakePrintListTen100_Normal(), new CMakePrintListTen100_DoubleSided(), 
                                                                new CMakePrintListEsa300_NormalWithExtendedDots(), 
                                                                new CMakePrintListEsa721_OneCondense(), new CMakePrintListEsa721_TwoCondense() };

    public override List<PrintLine> GetPrintLines()
    {
      // The first builder whose IsMyName accepts the style and page is used, so array order
      // decides ties; with no match, Factory[1], the Ten100 normal builder, is the fallback.
      return (Factory.FirstOrDefault(d => d.IsMyName(PrintStyle, cpg1)) ?? Factory[1]).GetBrlLinesListForPrint(cpg1, cpg2, 21);
    }

    public override List<PrintEdelPoint> GetPrintPoints()
    {
            RalveTor.CChangeBrailleLine clCBL = new RalveTor.CChangeBrailleLine();
            int PH_maxX = 479;
            int PH_maxY = 684;
            // OCRPageline points with Y below NotPrintDotsInRows().Item2 times 31 are dropped.
            int YBound = NotPrintDotsInRows().Item2 * 31;

            List<PrintEdelPoint> LstPrintPoints = new List<PrintEdelPoint>();

            List<PrintEdelPoint> otcLst = OCRPageline();
            // Only pages of at most 32 cells are mirrored; a reversed wider page falls to the
            // other branch and keeps its coordinates.
            if (cpg1.PageReverse && cpg1.Cell <= 32)
            {
                // Mirroring flips both axes about the bounds: a point at (10, 20) becomes (469,
                // 664).
                foreach (var et in otcLst.Where(ee => ee.Y >= YBound).Select(e => new PrintEdelPoint() { Dot = e.Dot, X = PH_maxX - e.X, Y = PH_maxY - e.Y }))
                {
                    // List.Contains skips points already collected, as judged by PrintEdelPoint's
                    // equality, and the bounds check drops any point outside 0..479 by 0..684.
                    if (!LstPrintPoints.Contains(et) && et.Y >= 0 && et.Y <= PH_maxY && et.X >= 0 && et.X <= PH_maxX)
                        LstPrintPoints.Add(et);
                }

                // Rows 1 through MaxLine()-1 are tried, so row 0 is never converted; a Flag of -1
                // means the row gave no curve and is left alone.
                foreach (var idx in Enumerable.Range(1, cpg1.MaxLine() - 1))
                {
                    string brllines = cpg1.GetLineString(idx);
                    if (string.IsNullOrWhiteSpace(brllines)) continue;

                    EdelCurve edcurve = clCBL.GetEdelCurveFromBrlLine(brllines.ToList(), idx, 31);
                    if (edcurve.Flag != -1)
                    {
                        foreach (var et in edcurve.XPointList.Zip(edcurve.YPointList, (x, y) => new Pair<int, int>(edcurve.XMin + x, edcurve.YMin + y)).Select(e => new PrintEdelPoint() { Dot = edcurve.Dot, X = PH_maxX - e.a, Y = PH_maxY - e.b }))
                        {
                            if (!LstPrintPoints.Contains(et) && et.Y >= 0 && et.Y <= PH_maxY && et.X >= 0 && et.X <= PH_maxX)
                                LstPrintPoints.Add(et);
                        }

                        // Clearing a converted row removes its text from cpg1, so anything that
                        // reads the page afterwards no longer sees it.
                        cpg1.ClearLine(idx);
                    }
                }
            }
            else
            {
                foreach (var et in otcLst.Where(ee => ee.Y >= YBound).Select(e => new PrintEdelPoint() { Dot = e.Dot, X = e.X, Y = e.Y }))
                {
                    if (!LstPrintPoints.Contains(et) && et.Y >= 0 && et.Y <= PH_maxY && et.X >= 0 && et.X <= PH_maxX)
                        LstPrintPoints.Add(et);
                }

                if (cpg1.Cell <= 32)
                {
                    foreach (var idx in Enumerable.Range(1, cpg1.MaxLine() - 1))
                    {
                        string brllines = cpg1.GetLineString(idx);
                        if (string.IsNullOrWhiteSpace(brllines)) continue;

                        EdelCurve edcurve = clCBL.GetEdelCurveFromBrlLine(brllines.ToList(), idx, 31);
                        if (edcurve.Flag != -1)
                        {
                            foreach (var et in edcurve.XPointList.Zip(edcurve.YPointList, (x, y) => new Pair<int, int>(edcurve.XMin + x, edcurve.YMin + y)).Select(e => new PrintEdelPoint() { Dot = edcurve.Dot, X = e.a, Y = e.b }))
                            {
                                if (!LstPrintPoints.Contains(et) && et.Y >= 0 && et.Y <= PH_maxY && et.X >= 0 && et.X <= PH_maxX)
                                    LstPrintPoints.Add(et);
                            }

                            cpg1.ClearLine(idx);
                        }
                    }
                }
            }

            return LstPrintPoints;
    }

    public override List<PrintEdelPoint> GetPrintPointsOfVerticalBrlLines()
    {
            RalveTor.CChangeBrailleLine ChangeBL = new RalveTor.CChangeBrailleLine();
            int PH_maxX = 479;
            int PH_maxY = 684;
            List<PrintEdelPoint> LstPrintPoints = new List<PrintEdelPoint>();

            // Only wider pages are handled here; pages of 32 cells or fewer get their curves from
            // GetPrintPoints.
            if (cpg1.Cell <= 32)
                return LstPrintPoints;

            // Each line's position in the Esa721 normal builder's list is passed as its row; these
            // points are neither mirrored nor removed from the page.
            foreach (var VerticalBrl in new CMakePrintListEsa721_Normal().GetBrlLinesListForPrint(cpg1, cpg2, 21).Select((l, i) => new { Line = l.Line, i = i }))
            {
                if (string.IsNullOrWhiteSpace(VerticalBrl.Line)) continue;

                EdelCurve edcurve = ChangeBL.GetEdelCurveOfVerticalBrlLineFromBrlLine(VerticalBrl.Line.ToList(), VerticalBrl.i, 40);
                if (edcurve.Flag != -1)
                {
                    foreach (var et in edcurve.XPointList.Zip(edcurve.YPointList, (x, y) => new Pair<int, int>(edcurve.XMin + x, edcurve.YMin + y)).Select(e => new PrintEdelPoint() { Dot = edcurve.Dot, X = e.a, Y = e.b }))
                    {
                        if (!LstPrintPoints.Contains(et) && et.Y >= 0 && et.Y <= PH_maxY && et.X >= 0 && et.X <= PH_maxX)
                            LstPrintPoints.Add(et);
                    }
                }
            }

            return LstPrintPoints;
    }

  }
}
