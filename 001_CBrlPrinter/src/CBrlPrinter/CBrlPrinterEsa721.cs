/*
 * Prints text pages on a graph-capable printer whose PageCode sends nothing. Blank lines add their
 * widths to a pending feed that is sent in steps of at most 150 before the next text line. Graph
 * pages take the paper's dot points, reorder them with ArrangePrintEdelPoints.PrintBlock, and pass
 * them to PrintGraphPoints.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using RalveTor;

namespace CBrlPrinter
{
    public class CBrlPrinterEsa721 : CBrlPrint_Base
    {
        public override brlprinter Device { get { return brlprinter.esa721; } }
        public override bool IsMyPrinter(brlprinter bp) { if(Device != bp) return false; return true; }
        public override string BrlPrinterName { get { return Device.ToString(); } }
        public override bool Graph { get { return true; } }
        public override bool JTR { get { return true; } }
        public override bool DoubleSided { get { return false; } }
        public override bool SizeA4 { get { return true; } }
        public override bool Density { get { return true; } }
        /// <summary>
        /// Empty, so the PageCode call in PrintBrlPaper sends no paper code.
        /// </summary>
        public override void PageCode(BrlPrinterCode bpc)
        {
        }
        public override int PrintBrlPaper(CEsaPaper_Base esapr)
        {
            if (esapr == null) return 0;

            int space = 0;
            String sptr = " ";
            PageCode(esapr.PageCode());
            esc_sequence('N');
            if (esapr.IsSpacePage())
            {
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
                int width = pl.Width;
                // Blank lines are not printed; their width accumulates in space.
                if (ptr.Length == 0)
                {
                    space += width;
                    continue;
                }
                if (space > 0)
                {
                    // For example, a pending 200 is fed as 150 and then 50, before the line's own
                    // width is set.
                    while (space > 150)
                    {
                        set_lfwidth(150);
                        PrintCrLf(1, 1);
                        space -= 150;
                    }
                    if (space > 0)
                    {
                        set_lfwidth(space);
                        PrintCrLf(1, 1);
                    }
                    space = 0;
                }
                set_lfwidth(width);
                Println(ptr, 1, 1, 0);
                continue;
            }
            // Blank widths left at the end of the page are not fed; a single space line is printed
            // instead, at the width last set.
            if (space > 0)
                Println(sptr, 1, 1, 0);
            PrintFf(1);
            return 1;
        }
        /// <summary>
        /// Ignores the back string and prints the face untrimmed.
        /// </summary>
        private int PrintOnFaceAndBack(string sf, string sb, int cr, int lf)
        {
            return Println(sf, cr, lf, 0);
        }
        /// <summary>
        /// Fetches the paper's points, reorders them with PrintBlock(-1), and prints them; EachDot
        /// is not read here.
        /// </summary>
        public override int PrintGraphPaper(CEsaPaper_Base esapr, bool EachDot = true)
        {
            List<PrintEdelPoint> epl = esapr.GetPrintPoints();
            List<PrintEdelPoint> epl2 = new ArrangePrintEdelPoints().PrintBlock(epl, -1);
            return PrintGraphPoints(epl2);
        }

    }
}
