/*
 * Drives one double-sided braille printer model. PrintBrlPaper sends a paper-code escape chosen by
 * PageCode, then the 'N' escape, then each line of the page, and ends with a form feed. Before
 * each line it waits for esa_onoff to return zero. A line that has back-side content goes through
 * PrintOnFaceAndBack, which merges face and back characters into one byte stream before the CR/LF
 * is sent.
 */
using System;
using System.Linq;
using System.IO.Ports;
using RalveTor;

namespace CBrlPrinter
{
    public class CBrlPrinterEsa300X2a : CBrlPrint_Base
    {
        public override brlprinter Device { get { return brlprinter.esa300x2a; } }
        public override bool IsMyPrinter(brlprinter bp) { return Device == bp; }
        public override string BrlPrinterName { get { return Device.ToString(); } }
        public override bool Graph { get { return false; } }
        public override bool JTR { get { return true; } }
        public override bool DoubleSided { get { return true; } }
        public override bool SizeA4 { get { return true; } }
        public override bool Density { get { return true; } }
        /// <summary>
        /// Toggles the style: OneSide becomes DoubleSided, and every other value becomes OneSide.
        /// </summary>
        public override Style_Print ChangePrintStyle(Style_Print stp)
        {
            Style_Print sp = Style_Print.Style_OneSide;
            if (stp == Style_Print.Style_OneSide)
                sp = Style_Print.Style_DoubleSided;
            return sp;
        }
        /// <summary>
        /// Sends nothing for book-level codes.
        /// </summary>
        public override void BookCode(BrlPrinterCode bpc) { }
        /// <summary>
        /// Maps each BrlPrinterCode to the second character of an ESC 'P' sequence. Several codes
        /// share one character; for example, DoubleSided35, SingleSided18 and SingleSidedUnder18
        /// all send 'P','0'. A code not listed here sends nothing.
        /// </summary>
        public override void PageCode(BrlPrinterCode bpc)
        {
            switch (bpc)
            {
                case BrlPrinterCode.DoubleSided35:
                case BrlPrinterCode.SingleSided18:
                case BrlPrinterCode.SingleSidedUnder18:
                    esc_sequence('P', '0');
                    break;
                case BrlPrinterCode.SingleSided22:
                    esc_sequence('P', '2');
                    break;
                case BrlPrinterCode.SingleSidedUnder22:
                    esc_sequence('P', '3');
                    break;
                case BrlPrinterCode.SingleSided35:
                    esc_sequence('P', 'F');
                    break;
                case BrlPrinterCode.SingleSidedUnder35:
                    esc_sequence('P', 'G');
                    break;
                case BrlPrinterCode.SingleSided105:
                    esc_sequence('P', 'H');
                    break;
                case BrlPrinterCode.SingleSidedUnder105:
                    esc_sequence('P', '1');
                    break;

                case BrlPrinterCode.DoubleSided39:
                case BrlPrinterCode.SingleSided20:
                case BrlPrinterCode.SingleSidedUnder20:
                    esc_sequence('P', '5');
                    break;
                case BrlPrinterCode.SingleSided24:
                    esc_sequence('P', '6');
                    break;
                case BrlPrinterCode.SingleSidedUnder24:
                    esc_sequence('P', '7');
                    break;
                case BrlPrinterCode.SingleSided39:
                    esc_sequence('P', 'J');
                    break;
                case BrlPrinterCode.SingleSidedUnder39:
                    esc_sequence('P', 'K');
                    break;
                case BrlPrinterCode.SingleSided117:
                    esc_sequence('P', 'U');
                    break;
                case BrlPrinterCode.SingleSidedUnder117:
                    esc_sequence('P', 'V');
                    break;


            }
        }
        public override int PrintBrlPaper(CEsaPaper_Base esapr)
        {
            // A null paper returns 0 and sends nothing; every other path returns 1.
            if (esapr == null) return 0;

            String sptr = " ";
            // A space page skips the paper code and sends only 'N', one single-space line and a
            // form feed.
            if (esapr.IsSpacePage())
            {
                esc_sequence('N');
                Println(sptr, 1, 1, 0);
                PrintFf(1);
                return 1;
            }
            // The paper code goes out before 'N' and before any line text.
            PageCode(esapr.PageCode());
            esc_sequence('N');
            foreach (PrintLine pl in esapr.GetPrintLines())
            {
                // Busy-waits with no timeout, so printing blocks for as long as esa_onoff stays
                // nonzero.
                while (esa_onoff() != 0)
                {
                    ;
                }
                {
                    string ptr = pl.Line.TrimEnd(' ');
                    // A line counts as blank only when both the face text and the back text are
                    // whitespace; it then prints as a single space.
                    if (string.IsNullOrWhiteSpace(pl.Line) && string.IsNullOrWhiteSpace(pl.ULine))
                    {
                        Println(sptr, 1, 1, 0);
                        continue;
                    }
                    PrintOnFaceAndBack(pl.Line, pl.ULine,1, 1);
                    continue;
                }
            }
            PrintFf(1);
            return 1;
        }
        /// <summary>
        /// When the back string is blank, the face is printed with trailing spaces trimmed.
        /// Otherwise the two strings are merged byte by byte and sent without trimming.
        /// </summary>
        private int PrintOnFaceAndBack(string sf, string sb, int cr, int lf)
        {
            if (string.IsNullOrWhiteSpace(sb))
                return Println(sf.TrimEnd(' '), cr, lf, 0);
            // Zip stops at the shorter string, so the output length is the smaller of the two
            // lengths. A space on the back keeps the face character as it is, and any other back
            // character sets bit 0x80. For example, face 'A' (0x41) with back 'x' gives 0xC1, and
            // with back ' ' gives 0x41.
            byte[] bs = sf.Zip(sb, (x, y) => (byte)(y == ' ' ? x : x | (byte)0x80)).ToArray();
            println(bs, bs.Length);
            // The raw bytes carry no line ending, so CR/LF is sent separately afterwards.
            return PrintCrLf(cr, lf);
        }
    }
}
