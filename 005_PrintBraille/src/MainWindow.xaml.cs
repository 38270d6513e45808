/*
 * Watches one braille file and prints the pages that change in it. Two thread-pool timers share
 * this instance. One polls the file's last write time and pushes onto EventStack when that time
 * moves. The other, unless the Enable callback returns true or a pass is already running, drains
 * those events through PrintDifference. That method reloads the book, compares it with the earlier
 * version, reports through PrintMessage and hands the changed page numbers to PrintChanged. With
 * AutoPrintNewFile set, the whole book is printed on the first pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Drawing.Printing;
using CBrlPrinter;
using KootaKun8;
using RalveTor;
using System.IO;

namespace CPrinterBrailleU
{
    internal class CWatchingFile
    {
        private PrintEnable Enable;
        private PrintSubBook PrintChanged;
        private PrintMessageFromWatching PrintMessage;
        /// <summary>
        /// Set while PrintDifference runs, so timer ticks that overlap it return at once.
        /// </summary>
        private bool EventFlag;
        private CBook cbk;
        /// <summary>
        /// The book before the current batch of changes. It stays null until the first reload, and
        /// while it is null CheckChangedPages returns no pages.
        /// </summary>
        private CBook PreCbk;
        private string File_Name;
        private DateTime File_Date;
        private bool AutoPrintNewFile;
        /// <summary>
        /// Set by each reload and cleared after printing or a No answer. While it is set,
        /// RereadBook keeps the existing PreCbk, so later edits are compared with the same earlier
        /// baseline.
        /// </summary>
        private bool PrintDiffFlag;
        private System.Threading.Timer PrintTimer;
        private System.Threading.Timer WatchingTimer;
        private DateTime WatchingDate;
        private System.Media.SoundPlayer Chime = new System.Media.SoundPlayer(@"c:\windows\media\chimes.wav");
        private System.Media.SoundPlayer Ring04 = new System.Media.SoundPlayer(@"c:\windows\media\ring04.wav");

        /// <summary>
        /// Only the count matters. Each push marks a detected change or a forced first print, and
        /// RereadBook clears it.
        /// </summary>
        private Stack<int> EventStack = new Stack<int>();
        internal bool Watching { get; private set; }
        /// <summary>
        /// Watching is true only if the file exists. ReadFile then loads the book and starts both
        /// timers, so a missing or unreadable file leaves the object idle with Watching false.
        /// </summary>
        internal CWatchingFile(string fname, PrintEnable enb, PrintSubBook print, PrintMessageFromWatching pmsg, bool prnewfl = false)
        {
            Watching = File.Exists(fname);
            Enable = enb;
            File_Name = fname;
            PrintChanged = print;
            PrintMessage = pmsg;
            ReadFile();
            AutoPrintNewFile = prnewfl;
        }
        ~CWatchingFile()
        {
            StopWatching();
        }
        internal string FileName
        { get { return File_Name; }}
        internal string FileDate
        { get { return File_Date.ToString("yy/MM/dd HH:mm:ss")??""; } }
        internal int Cell
        { get { return (cbk == null) ? -1 :  cbk.Cell; } }
        internal void StopWatching()
        {
            if(Watching)
            {
                StopPrintTimer();
                StopWatcher();
            }
            Watching = false;
        }
        private bool ReadFile()
        {
            if (Watching == false)
                return false;
            CBook cb = new CShelf().LoadBrailleFile(File_Name);
            if(cb == null)
            {
                Watching = false;
                return false;
            }
            cbk = cb;
            File_Date = System.IO.File.GetLastWriteTime(File_Name);
            SetFileWatcher();
            SetPrintTimer();
            return true;
        }
        private bool SetPrintTimer()
        {
            if(PrintTimer != null)
            {
                StopPrintTimer();
            }
            EventFlag = false;
            EventStack.Clear();
            // First tick after 1 s, then every 5 s.
            PrintTimer = new System.Threading.Timer(new System.Threading.TimerCallback(o => LookAt()), null, 1000, 5000);
            return true;
        }
        private void StopPrintTimer()
        {
            if (PrintTimer == null)
                return;
            PrintTimer.Change(-1, -1);
            System.Threading.Thread.Sleep(100);
            PrintTimer.Dispose();
            PrintTimer = null;
        }
        private bool SetFileWatcher()
        {
            if (WatchingTimer != null)
            {
                StopWatcher();
            }
            WatchingDate = File.GetLastWriteTime(File_Name);
            // Takes the current write time as the baseline, then polls after 1 s and every 2 s
            // after that.
            WatchingTimer = new System.Threading.Timer(new System.Threading.TimerCallback(o => WatchingFileDateTime()), null, 1000, 2000);
            return true;
        }
        private void StopWatcher()
        {
            if (WatchingTimer == null)
                return;
            WatchingTimer.Change(-1, -1);
            System.Threading.Thread.Sleep(100);
            WatchingTimer.Dispose();
            WatchingTimer = null;
        }
        private void WatchingFileDateTime()
        {
            if (!File.Exists(File_Name))
                return;
            // Any difference in write time counts as a change, whatever the content. A missing
            // file is skipped until it exists again.
            if (WatchingDate == File.GetLastWriteTime(File_Name))
                return;
            WatchingDate = File.GetLastWriteTime(File_Name);
            EventStack.Push(1);
            Chime.Play();
        }
        private void LookAt()
        {
            if (Enable == null)
                return;
            if (Enable())
                return;
            if (EventFlag)
                return;
            // With no pending change, a forced event is pushed only while AutoPrintNewFile is set.
            // CheckChangedPages clears that flag once it runs with a baseline.
            if (EventStack.Count() < 1)
            {
                if (AutoPrintNewFile != true)
                    return;
                EventStack.Push(1);
            }
            PrintDifference();
        }
        private async void PrintDifference()
        {
            EventFlag = true;
            while(EventStack.Count()>0)
            {
                // Waits 500 ms before each reload. Events pushed meanwhile keep the loop going for
                // another pass.
                System.Threading.Thread.Sleep(500);
                if(RereadBook())
                {
                    List<int> intLst = CheckChangedPages();
                    // Reports the file name, its new write time and the count of changed pages.
                    if (PrintMessage != null)
                        PrintMessage(string.Format("{0}は、{1} に{2} ページ変更されました。", Path.GetFileName(File_Name),File_Date.ToString("yy/MM/dd HH:mm:ss"), intLst.Count()));
                    await PrintChangedPages(intLst);
                }
                else
                {
                    if (PrintMessage != null)
                        PrintMessage(Path.GetFileName(File_Name) + "の読み込みに失敗しました。");
                }
            }
            EventFlag = false;
        }
        private List<int> CheckChangedPages()
        {
            if(PreCbk == null)
            {
                return new List<int>();
            }
            List<int> intLst = new List<int>();
            // Lists all pages (a MaxPage of 3 gives [1, 2, 3]) or only those NotEqualPages finds
            // different from PreCbk.
            if(AutoPrintNewFile)
            {
                intLst.AddRange(Enumerable.Range(1, cbk.MaxPage()));
            }
            else
            {
                intLst = cbk.NotEqualPages(PreCbk);
            }
            AutoPrintNewFile = false;
            return intLst;
        }
        private async Task PrintChangedPages(List<int> lsint)
        {
            // With no callback or no changed page, PrintDiffFlag stays set, so the next reload
            // keeps the older PreCbk and the differences carry over.
            if (PrintChanged == null)
                return;
            if (lsint.Count() < 1)
                return;
            // More than five pages asks first: six pages plays Ring04 and shows the prompt, while
            // five prints at once. Answering No drops this batch.
            if(lsint.Count() > 5)
            {
                Ring04.Play();
                if(System.Windows.MessageBox.Show(
                    string.Format("{0}  に変更されたページが{1}ページ見つかりました。印刷しますか。",
                    Path.GetFileName(File_Name), lsint.Count()), "印刷の確認", 
                    MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    PrintDiffFlag = false;
                    return;
                }
            }
            await PrintChanged(cbk, lsint);
            PrintDiffFlag = false;
        }
        /// <summary>
        /// Clears the events and reloads for as long as new ones keep arriving, so several quick
        /// saves become one pass. A reload happens only before the first baseline exists or when
        /// the write time differs from File_Date.
        /// </summary>
        private bool RereadBook()
        {
            CShelf sh = new CShelf();
            var insertFl = true;
            while (EventStack.Count() > 0)
            {
                EventStack.Clear();
                if (PreCbk == null || (File.GetLastWriteTime(File_Name) != File_Date))
                {
                    CBook cb = sh.LoadBrailleFile(File_Name);
                    if (cb == null)
                    {
                        System.Windows.MessageBox.Show(Path.GetFileName(File_Name) + "  を読み込めません。");
                        return false;
                    }
                    // Only the first reload in a call moves the old book into PreCbk, and only
                    // when earlier differences were handled. For saves A, B, C within one call, C
                    // is compared with A.
                    if (insertFl && PrintDiffFlag != true)
                    {
                        PreCbk = cbk;
                    }
                    insertFl = false;
                    cbk = cb;
                    PrintDiffFlag = true;
                    File_Date = File.GetLastWriteTime(File_Name);
                }
            }
            return true;
        }
    }
}
