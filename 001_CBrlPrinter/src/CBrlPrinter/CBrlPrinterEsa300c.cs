/*
 * Prints single-sided text pages in which each line carries its own line-feed width. The widths of
 * blank lines are added up and fed out in steps of at most 150 just before the next non-blank
 * line. Each line waits for esa_onoff to return zero before it is sent.
 */
using System;
using System.IO.Ports;
using RalveTor;

namespace CBrlPrinter
{
    public class CBrlPrinterEsa300c : CBrlPrint_Base
    {
        public override brlprinter Device { get { return brlprinter.esa300c; } }
        public override bool IsMyPrinter(brlprinter bp) { if(Device != bp) return false; return true; }
        public override string BrlPrinterName { get { return Device.ToString(); } }
        public override bool Graph { get { return false; } }
        public override bool JTR { get { return true; } }
        public override bool DoubleSided { get { return false; } }
        public override bool SizeA4 { get { return false; } }
        public override bool Density { get { return true; } }
        public override int PrintBrlPaper(CEsaPaper_Base esapr)
        {
            if (esapr == null) return 0;

            int space = 0;
            String sptr = " ";
            // 'N' is sent before the space-page check, so a space page also receives it.
            esc_sequence('N');
            if (esapr.IsSpacePage())
            {
                // A space page prints one space line with a last argument of 1 and returns without
                // calling PrintFf.
                Println(sptr, 1, 1, 1);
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
                // A line that is empty after trimming prints nothing; it only adds its width to
                // the pending feed.
                if (ptr.Length == 0)
                {
                    space += width;
                    continue;
                }
                if (space > 0)
                {
                    // Pending space is fed in chunks of at most 150. For example, 320 becomes
                    // feeds of 150, 150 and 20.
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
                // Restores the line's own width after any pending feeds changed it.
                set_lfwidth(width);
                Println(ptr, 1, 1, 0);
                continue;
            }
            // Widths still pending from blank lines at the end of the page are not fed before the
            // form feed.
            PrintFf(1);
            return 1;
        }
    }
}
