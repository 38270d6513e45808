/*
 * Holds the settings for up to three braille printers (port, speed and device kind for each, plus
 * on/off flags for the second and third) and stores them as key=value lines in a text file at the
 * path given to the constructor. Save writes the persisted fields in a fixed order after comment
 * header lines. Load reads them back by substring match and leaves a field unchanged when its line
 * is missing or cannot be parsed, so the usual order is construct, Load, edit, then Save.
 * CSoundPrn separately preloads five alert sounds, looking in the system media folder first and
 * then in the application's folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CPrinterBrailleU;
using CBrlPrinter;
using System.Collections.Concurrent;

namespace CPrinterBrailleU
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App
    {
    }
    /// <summary>
    /// Defaults here match what ClearPram restores. AutoPrint, AutoPrintNewFile, AutoAppendFile and
    /// Result are not touched by Save, Load, Copy or ClearPram, so every new instance, including a
    /// Clone, gets their initializer values.
    /// </summary>
    public class CBraillePrintPram
    {
        public int BrlPort { get; set; } = 1;
        public int BrlSpeed { get; set; } = 9600;
        public brlprinter BrlDevice { get; set; } = brlprinter.esa721;
        public bool SecondPrinter { get; set; }
        public int SecondPort { get; set; } = 1;
        public int SecondSpeed { get; set; } = 9600;
        public brlprinter SecondDevice { get; set; } = brlprinter.esa721;
        public bool ThirdPrinter { get; set; }
        public int ThirdPort { get; set; } = 1;
        public int ThirdSpeed { get; set; } = 9600;
        public brlprinter ThirdDevice { get; set; } = brlprinter.ten100;
        public bool AutoPrint { get; set; } = true;
        public bool AutoPrintNewFile { get; set; } = true;
        public bool AutoAppendFile { get; set; } = true;
        /// <summary>
        /// StartPath is the settings file path itself, used directly by Save, Load and Delete, and
        /// fixed at construction.
        /// </summary>
        public string StartPath { get; private set; }
        public int PrintKindOfPage { get; set; } = 1;
        public bool Result { get; set; } = false;

        /// <summary>
        /// Maps each device's enum name to its value so Load can turn the name Save writes back
        /// into a device. A name not in this map is ignored on load.
        /// </summary>
        private Dictionary<string, brlprinter> brlprn = new Dictionary<string, brlprinter>();
        public CBraillePrintPram(string strpth)
        {
            StartPath = strpth;
            // Covers every value from esa721 up to, but not including, PrinterEnd. ToString gives
            // the same text that Save writes.
            for (brlprinter ij = brlprinter.esa721; ij < brlprinter.PrinterEnd; ++ij)
            {
                brlprn.Add(ij.ToString(), ij);
            }
        }
        /// <summary>
        /// Turns the second and third printers off and resets every device, port, speed and the
        /// page kind. StartPath and the auto flags keep their values.
        /// </summary>
        public void ClearPram()
        {
            BrlDevice = brlprinter.esa721;
            BrlPort = 1;
            BrlSpeed = 9600;
            SecondDevice = brlprinter.esa721;
            SecondPort = 1;
            SecondSpeed = 9600;
            ThirdDevice = brlprinter.ten100;
            ThirdPort = 1;
            ThirdSpeed = 9600;
            PrintKindOfPage = 1;
            SecondPrinter = false;
            ThirdPrinter = false;
        }
        /// <summary>
        /// Copies exactly the fields that Save persists. A null source leaves this instance
        /// untouched.
        /// </summary>
        public void Copy(CBraillePrintPram cpr)
        {
            if (cpr == null)
                return;
            this.BrlDevice = cpr.BrlDevice;
            this.BrlPort = cpr.BrlPort;
            this.BrlSpeed = cpr.BrlSpeed;
            this.SecondDevice = cpr.SecondDevice;
            this.SecondPort = cpr.SecondPort;
            this.SecondSpeed = cpr.SecondSpeed;
            this.ThirdDevice = cpr.ThirdDevice;
            this.ThirdPort = cpr.ThirdPort;
            this.ThirdSpeed = cpr.ThirdSpeed;
            this.PrintKindOfPage = cpr.PrintKindOfPage;
            this.SecondPrinter = cpr.SecondPrinter;
            this.ThirdPrinter = cpr.ThirdPrinter;
        }
        /// <summary>
        /// The new object starts from initializer defaults and Copy then overwrites only the
        /// persisted fields, so the auto flags and Result come back as defaults, not as this
        /// instance's values.
        /// </summary>
        public CBraillePrintPram Clone()
        {
            CBraillePrintPram cpr = new CBraillePrintPram(this.StartPath);
            cpr.Copy(this);
            return cpr;
        }
        /// <summary>
        /// Overwrites the file with three comment lines and then one key=value line per field.
        /// Devices are written by enum name and the sub-printer flags as True or False, the forms
        /// Load expects. Write errors surface as exceptions, so true is the only value returned.
        /// </summary>
        public bool Save()
        {
            var pthname = StartPath;
            var dataLst = new List<string>();
            dataLst.Add("// Print Braille version 8.0  initialize Print Braille");
            dataLst.Add("// CopyRight in 2020-04-01 by Seltalin Drarinex");
            dataLst.Add("// " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
            dataLst.Add("BrlPort=" + this.BrlPort.ToString());
            dataLst.Add("BrlSpeed=" + this.BrlSpeed.ToString());
            dataLst.Add("BrlPrinter=" + this.BrlDevice.ToString());
            dataLst.Add("SecondPort=" + this.SecondPort.ToString());
            dataLst.Add("SecondSpeed=" + this.SecondSpeed.ToString());
            dataLst.Add("SecondPrinter=" + this.SecondDevice.ToString());
            dataLst.Add("ThirdPort=" + this.ThirdPort.ToString());
            dataLst.Add("ThirdSpeed=" + this.ThirdSpeed.ToString());
            dataLst.Add("ThirdPrinter=" + this.ThirdDevice.ToString());
            dataLst.Add("PrintKindOfPage=" + this.PrintKindOfPage.ToString());
            dataLst.Add("SecondSubPrinter=" + (SecondPrinter ? "True" : "False"));
            dataLst.Add("ThirdSubPrinter=" + (ThirdPrinter ? "True" : "False"));
            System.IO.File.WriteAllLines(pthname, dataLst);
            return true;
        }
        /// <summary>
        /// Returns false and changes nothing when the file is missing. Otherwise it applies each
        /// recognised line and returns true, even if no line matched.
        /// </summary>
        public bool Load()
        {
            var pthname = StartPath;
            if (!System.IO.File.Exists(pthname))
                return false;
            var dataDic = new List<string>();
            dataDic.AddRange(System.IO.File.ReadAllLines(pthname));
            foreach (var str in dataDic)
            {
                // Any line containing // anywhere is treated as a comment, which skips the header
                // lines Save writes.
                if (str.IndexOf("//") >= 0)
                    continue;
                int num;
                // Keys are matched by substring and the first matching branch wins. The value is
                // the text after the first '=', so "BrlSpeed=19200" sets 19200, while
                // "BrlSpeed=fast" fails TryParse and keeps the previous value.
                if (str.IndexOf("BrlPort=") >= 0)
                {
                    if (int.TryParse(str.Substring(str.IndexOf("=") + 1), out num))
                    {
                        BrlPort = num;
                    }
                }
                else if (str.IndexOf("BrlSpeed=") >= 0)
                {
                    if (int.TryParse(str.Substring(str.IndexOf("=") + 1), out num))
                    {
                        BrlSpeed = num;
                    }
                }
                else if (str.IndexOf("BrlPrinter=") >= 0)
                {
                    var prn = str.Substring(str.IndexOf("=") + 1);
                    if (brlprn.ContainsKey(prn))
                    {
                        BrlDevice = brlprn[prn];
                    }
                }
                else if (str.IndexOf("SecondPort=") >= 0)
                {
                    if (int.TryParse(str.Substring(str.IndexOf("=") + 1), out num))
                    {
                        SecondPort = num;
                    }
                }
                else if (str.IndexOf("SecondSpeed=") >= 0)
                {
                    if (int.TryParse(str.Substring(str.IndexOf("=") + 1), out num))
                    {
                        SecondSpeed = num;
                    }
                }
                else if (str.IndexOf("SecondPrinter=") >= 0)
                {
                    var prn = str.Substring(str.IndexOf("=") + 1);
                    if (brlprn.ContainsKey(prn))
                    {
                        SecondDevice = brlprn[prn];
                    }
                }
                else if (str.IndexOf("ThirdPort=") >= 0)
                {
                    if (int.TryParse(str.Substring(str.IndexOf("=") + 1), out num))
                    {
                        ThirdPort = num;
                    }
                }
                else if (str.IndexOf("ThirdSpeed=") >= 0)
                {
                    if (int.TryParse(str.Substring(str.IndexOf("=") + 1), out num))
                    {
                        ThirdSpeed = num;
                    }
                }
                else if (str.IndexOf("ThirdPrinter=") >= 0)
                {
                    var prn = str.Substring(str.IndexOf("=") + 1);
                    if (brlprn.ContainsKey(prn))
                    {
                        ThirdDevice = brlprn[prn];
                    }
                }
                else if (str.IndexOf("PrintKindOfPage=") >= 0)
                {
                    if (int.TryParse(str.Substring(str.IndexOf("=") + 1), out num))
                    {
                        PrintKindOfPage = num;
                    }
                }
                else if (str.Contains("SecondSubPrinter"))
                {
                    // These flags are not parsed after '=': a line containing True anywhere turns
                    // the printer on and any other text turns it off, so "SecondSubPrinter=False"
                    // gives false.
                    SecondPrinter = str.Contains("True");
                }
                else if (str.Contains("ThirdSubPrinter"))
                {
                    ThirdPrinter = str.Contains("True");
                }
            }
            return true;
        }
        /// <summary>
        /// Returns false when there is no file, in which case a later Load also returns false.
        /// </summary>
        public bool Delete()
        {
            var pthname = StartPath;
            if (!System.IO.File.Exists(pthname))
                return false;
            System.IO.File.Delete(pthname);
            return true;
        }
    }
    /// <summary>
    /// Holds one player per alert name. A sound found in neither location stays null and is never
    /// played.
    /// </summary>
    internal class CSoundPrn
    {
        private System.Media.SoundPlayer Chime;
        private System.Media.SoundPlayer Alarm02;
        private System.Media.SoundPlayer Ring04;
        private System.Media.SoundPlayer Ring10;
        private System.Media.SoundPlayer RingOut;
        internal CSoundPrn(string StartApp)
        {
            var pth = System.IO.Path.GetDirectoryName(StartApp);
            // The system media copy wins when both locations hold the file; the directory of
            // StartApp is the fallback.
            if (System.IO.File.Exists(@"c:\windows\media\chimes.wav"))
            {
                Chime = new System.Media.SoundPlayer(@"c:\windows\media\chimes.wav");
            }
            else if (System.IO.File.Exists(System.IO.Path.Combine(pth, "chimes.wav")))
            {
                Chime = new System.Media.SoundPlayer(System.IO.Path.Combine(pth, "chimes.wav"));
            }
            if (System.IO.File.Exists(@"c:\windows\media\alarm02.wav"))
            {
                Alarm02 = new System.Media.SoundPlayer(@"c:\windows\media\alarm02.wav");
            }
            else if (System.IO.File.Exists(System.IO.Path.Combine(pth, "alarm02.wav")))
            {
                Alarm02 = new System.Media.SoundPlayer(System.IO.Path.Combine(pth, "alarm02.wav"));
            }
            if (System.IO.File.Exists(@"c:\windows\media\ring04.wav"))
            {
                Ring04 = new System.Media.SoundPlayer(@"c:\windows\media\ring04.wav");
            }
            else if (System.IO.File.Exists(System.IO.Path.Combine(pth, "ring04.wav")))
            {
                Ring04 = new System.Media.SoundPlayer(System.IO.Path.Combine(pth, "ring04.wav"));
            }
            if (System.IO.File.Exists(@"c:\windows\media\ring10.wav"))
            {
                Ring10 = new System.Media.SoundPlayer(@"c:\windows\media\ring10.wav");
            }
            else if (System.IO.File.Exists(System.IO.Path.Combine(pth, "ring10.wav")))
            {
                Ring10 = new System.Media.SoundPlayer(System.IO.Path.Combine(pth, "ring10.wav"));
            }
            if (System.IO.File.Exists(@"c:\windows\media\ringout.wav"))
            {
                RingOut = new System.Media.SoundPlayer(@"c:\windows\media\ringout.wav");
            }
            else if (System.IO.File.Exists(System.IO.Path.Combine(pth, "ringout.wav")))
            {
                RingOut = new System.Media.SoundPlayer(System.IO.Path.Combine(pth, "ringout.wav"));
            }
        }
        /// <summary>
        /// The name must match a case exactly, e.g. "Ring04". An unknown name or a null player does
        /// nothing.
        /// </summary>
        internal void Play(string sn)
        {
            switch (sn)
            {
                case "Chime":
                    Chime?.Play();
                    break;
                case "Alarm02":
                    Alarm02?.Play();
                    break;
                case "Ring04":
                    Ring04?.Play();
                    break;
                case "Ring10":
                    Ring10?.Play();
                    break;
                case "RingOut":
                    RingOut?.Play();
                    break;
            }
        }
    }
}
