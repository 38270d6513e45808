/*
 * Prints pages on a graph-capable, double-sided printer. Space pages get one space line and a form
 * feed. Pages wider than 32 cells that are not Edel are drawn as dot graphics from vertical
 * braille lines. All other pages are printed as text lines with an optional per-line width.
 * Dot-type changes are sent as ESC 'D' only when the requested dot differs from the last one sent.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using RalveTor;

namespace CBrlPrinter
{
    public class CBrlPrinterTen100 : CBrlPrint_Base
    {
        public override brlprinter Device { get { return brlprinter.ten100; } }
        public override bool IsMyPrinter(brlprinter bp) { return Device == bp; }
        public override string BrlPrinterName { get { return Device.ToString(); } }
        public override bool Graph { get { return true; } }
        public override bool JTR { get { return false; } }
        public override bool DoubleSided { get { return true; } }
        public override bool SizeA4 { get { return true; } }
        public override bool Density { get { return false; } }
        public override Style_Print ChangePrintStyle(Style_Print stp)
        {
            Style_Print sp = Style_Print.Style_OneSide;
            if(stp == Style_Print.Style_OneSide)
                sp = Style_Print.Style_DoubleSided;
            return sp;
        }
        public override int PrintBrlPaper(CEsaPaper_Base esapr)
        {
            if (esapr == null) return 0;

            String sptr = " ";
            esc_sequence('N');
            if (esapr.IsSpacePage())
            {
                Println(sptr, 1, 1, 0);
                PrintFf(1);
                return 1;
            }
            // Both conditions must hold: Cell above 32 and Edel false. A 33-cell non-Edel page is
            // drawn as graphics, while a 32-cell page is printed as text.
            if (esapr.Cell > 32 && !esapr.Edel)
            {
                PrintGraphPaper(esapr.GetPrintPointsOfVerticalBrlLines());
                Println(sptr, 1, 1, 0);
                PrintFf(1);
                return 1;
            }
            foreach (PrintLine pl in esapr.GetPrintLines())
            {
                while (esa_onoff() != 0)
                {
                    ;
                }
                string ptr = pl.Line.TrimEnd(' ');
                // A width of zero or less leaves the previously set line-feed width in effect.
                if (pl.Width > 0)
                    set_lfwidth(pl.Width);
                if (ptr.Length > 0)
                    Println(ptr, 1, 1, 0);
                else
                    Println(sptr, 1, 1, 0);
            }
            PrintFf(1);
            return 1;
        }
        /// <summary>
        /// Takes a ready point list, such as the vertical braille lines above, instead of reading
        /// the points from a paper.
        /// </summary>
        public int PrintGraphPaper(List<PrintEdelPoint> epl)
        {
            List<PrintEdelPoint> epl2 = new ArrangePrintEdelPoints().PrintBlock(epl, -1);
            return PrintGraphPoints(epl2);
        }
        public override int PrintGraphPaper(CEsaPaper_Base esapr, bool EachDot = true)
        {
            List<PrintEdelPoint> epl = esapr.GetPrintPoints();
            List<PrintEdelPoint> epl2 = new ArrangePrintEdelPoints().PrintBlock(epl, -1);
            return PrintGraphPoints(epl2);
        }
        /// <summary>
        /// Esa_Dot caches the last dot value requested; a repeated value returns at once and sends
        /// nothing.
        /// </summary>
        protected override int Set_Esa_Dot(PrintEdelPoint p)
        {
            if (p.Dot == Esa_Dot)
                return Esa_Dot;
            int n = 0;
            // The assignment stores p.Dot itself, not n. Codes 0 and 2 map to themselves and any
            // other value maps to 1, so Dot 5 stores 5 and sends '1', and a later Dot 7 sends '1'
            // again.
            switch (Esa_Dot = p.Dot)
            {
                case 0:
                    n = 0;
                    break;
                case 2:
                    n = 2;
                    break;
                default:
                    n = 1;
                    break;
            }

            // Adding 0x30 turns n (0, 1 or 2) into the ASCII digit '0', '1' or '2'.
            esc_sequence('D', (char)(0x30 + n));
            return Esa_Dot;
        }
    }
}
