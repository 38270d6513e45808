/*
 * Drives a braille embosser over a serial port: it builds and opens a COM port, writes raw bytes
 * one at a time, and wraps commands as double-ESC sequences. Subclasses supply model capabilities
 * and a page routine built on the protected helpers println, Println and esc_sequence. Between
 * lines and points, callers poll esa_onoff, which reads XON/XOFF bytes from the device into a
 * shared flag. Graphics run inside a mode opened by Esa_Start_Graph, where each point is sent as
 * four coordinate bytes and a dot-size command goes out only when the size changes. Esa_End_Graph
 * closes the mode with a final point and CR, and without an open port println and Println return
 * -1.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Threading;
using RalveTor;

namespace CBrlPrinter
{
    public abstract class CBrlPrint_Base
    {
        /// <summary>
        /// Every command helper sends this byte twice before its arguments.
        /// </summary>
        private readonly byte Esc = 0x1b;
        /// <summary>
        /// Port number is appended to "COM", so the default 1 gives COM1; Port and Speed change
        /// only through SerialOpen(pt, spd).
        /// </summary>
        public int Port { get; private set; } = 1;
        public int Speed { get; private set; } = 9600;
        private readonly int cbuf_size = 5000;
        private byte[] rcvdt = new byte[10];
        /// <summary>
        /// Last dot size sent to the device; -1 means none has been sent since graph mode began, so
        /// the next size from 0 to 2 is always emitted.
        /// </summary>
        protected int Esa_Dot = -1;
        private SerialPort cserial;
        private int[] cbuf;
        private int cbuf_rcvp, cbuf_readp;
        /// <summary>
        /// Flow-control flag: 0 lets output continue, 1 after the device sent XOFF (0x13) until it
        /// sends XON (0x11).
        /// </summary>
        private int xon_xoff;
        /// <summary>
        /// Capability flags and the model name are fixed per subclass, and PrintBrlPaper is each
        /// model's page output.
        /// </summary>
        public abstract brlprinter Device { get; }
        public abstract bool IsMyPrinter(brlprinter bp);
        public abstract bool Graph { get; }
        public abstract bool DoubleSided { get; }
        public abstract bool SizeA4 { get; }
        public abstract bool JTR { get; }
        public abstract string BrlPrinterName { get; }
        public abstract bool Density { get; }
        public abstract int PrintBrlPaper(CEsaPaper_Base esapr);
        /// <summary>
        /// The default graph-page printing sends nothing and returns 0; BookCode and PageCode
        /// likewise send nothing unless a model overrides them.
        /// </summary>
        public virtual int PrintGraphPaper(CEsaPaper_Base esapr, bool EachDot = true) { return 0; }
        public virtual void BookCode(BrlPrinterCode bpc)
        {
        }
        public virtual void PageCode(BrlPrinterCode bpc)
        {
        }
        /// <summary>
        /// Cycles OneSide → RightSide → UnderSide → OneSide, and any other input also yields
        /// OneSide.
        /// </summary>
        public virtual Style_Print ChangePrintStyle(Style_Print stp)
        {
            switch (stp)
            {
                case Style_Print.Style_OneSide:
                    return Style_Print.Style_RightSide;
                case Style_Print.Style_RightSide:
                    return Style_Print.Style_UnderSide;
                default:
                    break;
            }
            return Style_Print.Style_OneSide;
        }
        /// <summary>
        /// Overlays two strings position by position: where sb has a space the sf character is
        /// kept, elsewhere a space is written. The result is as long as the shorter string, e.g. sf
        /// "abc" and sb " x" give "a ". A null or empty sb returns sf unchanged.
        /// </summary>
        protected string StringOfFace(string sf, string sb)
        {
            if (string.IsNullOrEmpty(sb))
                return sf;
            var dst = sf.Zip(sb, (x, y) => y == ' ' ? x : ' ').ToArray();
            return new string(dst);
        }
        /// <summary>
        /// Builds a fresh 8-N-1 port with no handshake, 1024-byte buffers and 100 ms timeouts, but
        /// does not open it; pausing is handled by esa_onoff reading XON/XOFF bytes.
        /// </summary>
        private void SerialInit()
        {
            cbuf = new int[cbuf_size];
            cbuf_readp = cbuf_rcvp = 0;
            cserial = new SerialPort();
            cserial.PortName = "COM" + Port.ToString();
            cserial.BaudRate = Speed;
            cserial.Parity = Parity.None;
            cserial.Handshake = Handshake.None;
            cserial.StopBits = StopBits.One;
            cserial.DataBits = 8;
            cserial.ReadBufferSize = 1024;
            cserial.WriteBufferSize = 1024;
            cserial.ReadTimeout = 100;
            cserial.WriteTimeout = 100;
        }
        private int Xon_Xoff()
        {
            return xon_xoff;
        }
        /// <summary>
        /// Only XON and XOFF change the flag; any other received byte leaves it as it was.
        /// </summary>
        private void Xon_Xoff(int c)
        {
            if (c == 0x11)
                xon_xoff = 0;
            if (c == 0x13)
                xon_xoff = 1;
        }


        public bool SerialOpen(int pt,int spd)
        {
            Port = pt;
            Speed = spd;
            return SerialOpen();
        }

        /// <summary>
        /// Any existing port is first closed and disposed through exit, which also clears the flow
        /// flag, so a reopen starts unpaused. Returns whether the new port actually opened.
        /// </summary>
        public bool SerialOpen()
        {
            if (cserial != null)
            {
                exit();
            }
            SerialInit();
            open();
            return cserial.IsOpen;
        }
        /// <summary>
        /// Open failures are caught and reported as false; the port object stays allocated, so
        /// Enable stays false until a later open succeeds.
        /// </summary>
        private bool open()
        {
            try
            {
                if (cserial == null)
                    return false;
                cbuf_rcvp = cbuf_readp = 0;
                cserial.Open();
                return cserial.IsOpen;
            }
            catch
            {
                return false;
            }
        }
        public bool Enable
        {
            get
            {
                if (cserial == null)
                    return false;
                return cserial.IsOpen;
            }
        }
        /// <summary>
        /// Can be called when no port exists; afterwards Enable is false and println and Println
        /// return -1.
        /// </summary>
        public void exit()
        {
            xon_xoff = 0;
            if (cserial != null)
            {
                cserial.Close();
                cserial.Dispose();
            }
            cserial = null;
        }
        /// <summary>
        /// With p = -1 it reads at most one pending byte and updates the flag, p = 0 forces the
        /// flag to 0, and other values only report it. Returns 0 when output may continue and 1
        /// while paused, so callers spin on it before each line or point.
        /// </summary>
        public int esa_onoff(int p = -1)
        {
            if (p == -1)
            {
                int c = 0;
                if (!Enable || cserial.BytesToRead <= 0)
                    return Xon_Xoff();
                // ReadByte gives -1 at end of stream; that and a zero byte leave the flag
                // unchanged.
                if ((c = cserial.ReadByte()) <= 0)
                    return Xon_Xoff();
                c &= 0xff;
                if (c != 0)
                    Xon_Xoff(c);
            }
            else if (p == 0)
                xon_xoff = 0;
            return Xon_Xoff();
        }
        /// <summary>
        /// Writes the first n bytes with one call per byte and stops early if the array is shorter.
        /// If a write throws, the port is closed, given 100 ms, reopened and -1 returned, with the
        /// remaining bytes dropped; otherwise n is returned.
        /// </summary>
        protected int println(byte[] strb, int n)
        {
            try
            {
                if (!Enable)
                    return -1;
                for (int i = 0; i < n && i < strb.Length; i++)
                {
                    cserial.Write(strb, i, 1);
                }
            }
            catch
            {
                cserial.Close();
                Thread.Sleep(100);
                open();
                return -1;
            }
            return n;
        }
        /// <summary>
        /// SerialPort's default encoding is ASCII and this class never changes it, so each
        /// character becomes one byte and s.Length matches the byte count; non-ASCII characters are
        /// sent as '?'.
        /// </summary>
        public int Println(string s)
        {
            if (!Enable)
                return -1;
            if (string.IsNullOrEmpty(s))
                return 0;
            return println(cserial.Encoding.GetBytes(s), s.Length);
        }
        /// <summary>
        /// The result of writing the text is discarded, so the return value counts only control
        /// bytes, e.g. cr=1, lf=1, ff=1 returns 3.
        /// </summary>
        public int Println(string s, int cr, int lf, int ff = 0)
        {
            Println(s);
            return PrintCrLf(cr, lf) + PrintFf(ff);

        }
        /// <summary>
        /// Only the value 1 enables each byte, and CR always goes before LF. Returns how many bytes
        /// were queued, even when the port is closed.
        /// </summary>
        public int PrintCrLf(int cr, int lf)
        {
            byte[] cb = new byte[3];
            int i = 0;
            if (cr == 1)
                cb[i++] = 0x0d;
            if (lf == 1)
                cb[i++] = 0x0a;
            if (i > 0)
                println(cb, i);
            return i;
        }
        public int PrintFf(int ff)
        {
            byte[] cb = new byte[3];
            int i = 0;
            if (ff == 1)
                cb[i++] = 0x0c;
            if (i > 0)
                println(cb, i);
            return i;
        }
        /// <summary>
        /// Sends lfwidth/3 as two ASCII digits, tens first: 30 gives 10, so ESC ESC 'F' '1' '0'.
        /// Digits stay within '0'–'9' only for lfwidth 0–299, and the remainder is dropped, so 31
        /// sends the same as 30.
        /// </summary>
        protected int set_lfwidth(int lfwidth)
        {
            int kk = lfwidth / 3;
            int kk1 = kk % 10 + '0';
            int kk2 = kk / 10 + '0';
            esc_sequence('F', kk2, kk1);
            return lfwidth;
        }

        /// <summary>
        /// Each overload sends ESC ESC plus its arguments, each cut to one byte, leaves off the
        /// trailing zero, and returns that byte count.
        /// </summary>
        protected int esc_sequence(int n1)
        {
            byte[] escb = new byte[4] { Esc, Esc, (byte)n1, 0 };
            println(escb, 3);
            return 3;
        }
        protected int esc_sequence(int n1, int n2)
        {
            byte[] escb = new byte[5] { Esc, Esc, (byte)n1, (byte)n2, 0 };
            println(escb, 4);
            return 4;
        }
        protected int esc_sequence(int n1, int n2, int n3)
        {
            byte[] escb = new byte[6] { Esc, Esc, (byte)n1, (byte)n2, (byte)n3, 0 };
            println(escb, 5);
            return 5;
        }


        /// <summary>
        /// Enters graph mode, waits for XON before each point, finishes with a move to (x, y)
        /// followed by CR, and returns 1.
        /// </summary>
        public int PrintGraphPoints(List<PrintEdelPoint> epl, int x = 0, int y = 0)
        {
            Esa_Start_Graph();
            foreach (PrintEdelPoint p in epl)
            {
                while (esa_onoff() != 0)
                {
                    ;
                }
                Print_Esa_Dot_on(p);
            }
            Esa_End_Graph(x, y);
            return 1;
        }
        /// <summary>
        /// Set_Esa_Dot(p) already sends a coordinate group led by 29 for this point; this method
        /// then sends the same point again as four bytes without the 29.
        /// </summary>
        private int Print_Esa_Dot_on(PrintEdelPoint p)
        {
            Set_Esa_Dot(p);
            byte[] cb = new byte[6];
            int i = 0;
            // The point's X goes through the Y encoders and its Y through the X encoders, so X is
            // sent first, using the 0x60 low-byte base.
            cb[i++] = Y_High(p.X);
            cb[i++] = Y_Low(p.X);
            cb[i++] = X_High(p.Y);
            cb[i++] = X_Low(p.Y);
            cb[i] = 0;
            return println(cb, i);
        }
        /// <summary>
        /// Sends the dot-size command only when p.Dot differs from the last one. Sizes 0 and 2 pass
        /// through and any other value is sent as 1, while Esa_Dot keeps the raw value, e.g. Dot 7
        /// sends '1' and a following Dot 7 sends nothing.
        /// </summary>
        protected virtual int Set_Esa_Dot(PrintEdelPoint p)
        {
            if (p.Dot != Esa_Dot)
            {
                int n = 0;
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

                esc_sequence('D', 0x30 + n);
            }
            byte[] cb = new byte[6];
            int i = 0;
            cb[i++] = 29;
            cb[i++] = Y_High(p.X);
            cb[i++] = Y_Low(p.X);
            cb[i++] = X_High(p.Y);
            cb[i++] = X_Low(p.Y);
            cb[i] = 0;
            println(cb, i);
            return Esa_Dot;
        }
        /// <summary>
        /// Decodes a packed string: a size digit '1'–'3' (sizes 0–2), then groups of four letters,
        /// each pair a base-26 number counted from '@'. For "2AABA", xx = 26·1+1 = 27 and yy =
        /// 26·2+1 = 53, sent at size 1. With sw = 0 graph mode opens first; with sw = 2 it closes
        /// afterwards and 2 is returned; other values return 1.
        /// </summary>
        public int PrintEdelString(string s, int sw)
        {
            int len, i, j;
            int dot, xx, yy, print_end;
            // A null string only closes graph mode at the origin.
            if (s == null)
            {
                Esa_End_Graph();
                return 2;
            }
            // An empty string, a length other than 1 + 4k, or an unknown size digit sends nothing
            // and returns sw unchanged.
            if ((len = (s.Length)) == 0)
                return sw;
            if (len % 4 != 1)
                return sw;
            int ii = 0;
            switch (s[ii++])
            {
                case '1':
                    dot = 0;
                    break;
                case '2':
                    dot = 1;
                    break;
                case '3':
                    dot = 2;
                    break;
                default:
                    dot = -1;
                    break;
            }
            if (dot == -1)
                return sw;
            if (sw == 0)
                Esa_Start_Graph();
            print_end = 1;
            while (ii < len)
            {
                xx = 26 * (s[ii] - '@') + (s[ii + 1] - '@');
                yy = 26 * (s[ii + 2] - '@') + (s[ii + 3] - '@');
                ii += 4;
                Print_Esa_Dot_on(xx, yy, dot, 1);
            }
            if (sw == 2)
            {
                Esa_End_Graph();
                print_end = 2;
            }
            return print_end;
        }

        /// <summary>
        /// Resetting Esa_Dot forces the next dot-size command to be sent after the mode change.
        /// </summary>
        protected int Esa_Start_Graph()
        {
            esc_sequence('G');
            Esa_Dot = -1;
            return Esa_Dot;
        }
        /// <summary>
        /// sw = 0 puts byte 29 before the group; sw = 1 sends the four coordinate bytes alone.
        /// </summary>
        private int Print_Esa_Dot_on(int x, int y, int dot, int sw)
        {
            Set_Esa_Dot(dot);
            byte[] cb = new byte[6];
            int i = 0;
            if (sw == 0)
                cb[i++] = 29;
            cb[i++] = Y_High(x);
            cb[i++] = Y_Low(x);
            cb[i++] = X_High(y);
            cb[i++] = X_Low(y);
            cb[i] = 0;
            return println(cb, i);
        }
        /// <summary>
        /// Sends a point at (x, y) led by 29 with size 1, then CR; the parameterless overload uses
        /// (0, 0).
        /// </summary>
        protected int Esa_End_Graph(int x, int y)
        {
            Print_Esa_Dot_on(x, y, 1, 0);
            PrintCrLf(1, 0);
            return 1;
        }
        protected int Esa_End_Graph()
        {
            Print_Esa_Dot_on(0, 0, 1, 0);
            PrintCrLf(1, 0);
            return 1;
        }
        /// <summary>
        /// Opens graph mode only to send one point led by 29 at (x, y), then CR, which equals
        /// Esa_Start_Graph followed by Esa_End_Graph(x, y).
        /// </summary>
        protected int Set_GraphicPositionForCharacter(int x, int y)
        {
            Esa_Start_Graph();
            Print_Esa_Dot_on(x, y, 1, 0);
            PrintCrLf(1, 0);
            return 1;
        }


        /// <summary>
        /// Unlike the PrintEdelPoint overload, out-of-range sizes are clamped to 0–2 instead of
        /// being sent as 1, so dot 5 sends '2'. The change check compares the unclamped value, so
        /// repeating 5 resends the command.
        /// </summary>
        private int Set_Esa_Dot(int dot)
        {
            if (dot == Esa_Dot)
                return Esa_Dot;
            Esa_Dot = dot; // 不正指定のとき、丸めで誤るのは避ける。
            if (dot < 0)
                Esa_Dot = 0;
            if (dot > 2)
                Esa_Dot = 2;
            esc_sequence('D', 0x30 + Esa_Dot);
            return Esa_Dot;
        }
        /// <summary>
        /// Each coordinate is split into n &gt;&gt; 5 offset by 0x20 and its low 5 bits offset by
        /// 0x40 (X) or 0x60 (Y), so n = 100 gives 0x23, then 0x44 or 0x64. The high byte stays
        /// within 0x20–0x3F for n from 0 to 1023.
        /// </summary>
        private byte X_High(int n)
        {
            return (byte)(0x20 + (n >> 5));
        }
        private byte X_Low(int n)
        {
            return (byte)(0x40 + (n & 0x1f));
        }
        private byte Y_High(int n)
        {
            return (byte)(0x20 + (n >> 5));
        }
        private byte Y_Low(int n)
        {
            return (byte)(0x60 + (n & 0x1f));
        }
    }
}
