/*
 * Loads one braille book, from the first command-line argument or a file dialog, lets the user
 * choose a page range, copy count and print style, and sends the job to a CPrintBrlBook on a
 * worker task. Every print path follows the same order: SetMessage and SetCopy with a cloned book,
 * ReTry to open the port, set task_sw, await Print on a task, then Exit and clear task_sw. Every
 * other handler checks task_sw first. Besides the current book, RecordList holds reserved files
 * that can be printed one after another. When auto printing is on, WatchingList holds
 * CWatchingFile objects that get PrintChangedPages as a callback, and a timer can scan a folder to
 * add more of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;

using RalveTor;
using CBrlPrinter;

using KootaKun8;

namespace CPrinterBrailleU
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Named after the executable; created in Window_Loaded and held while the window lives so
        /// a second instance fails WaitOne, then closed in Window_Unloaded.
        /// </summary>
        private Mutex mutex;

        /// <summary>
        /// Both are 1-based page numbers, checked against cbk.MaxPage() by PramForPrint;
        /// FailureOfReadingFile resets them to 0.
        /// </summary>
        private int Start_Page;         // 印刷開始ページ
        private int End_Page;           // 印刷終了ページ
        private int Copies = 1;             // 印刷部数

        /// <summary>
        /// Null whenever no book is loaded, including right after RecordBtn_Click moves the book
        /// into RecordList; PushPrint then prints the reserved list instead.
        /// </summary>
        private CBook cbk;              // 読み込んだ点字ファイル

        /// <summary>
        /// Set only when the same path is reopened or reread, so CheckChangedPages always compares
        /// two versions of one file; any other load clears it.
        /// </summary>
        private CBook PreCbk = null;    // 読み込む前の点字ファイル（自動印刷用）

        private CBraillePrintPram PrintPram;    // プリンタの設定パラメータ

        /// <summary>
        /// Set just before a print task is awaited and cleared after it, so it blocks reading,
        /// registering, settings and new prints meanwhile; watchers read it through
        /// PrintEnableFlag.
        /// </summary>
        private bool task_sw = false;           // 印刷処理を行うスイッチ


        /// <summary>
        /// Rebuilt by initpram and PushSetting, each calling Exit on the old instance first; every
        /// print path calls ReTry on it before printing.
        /// </summary>
        private CPrintBrlBook PrintBook;        // 点字プリンタ
        private Style_Print PrintStyle;         // 印刷スタイル

        private CSoundPrn PSound;           // ボタン音

        /// <summary>
        /// Full path from the first command-line argument; it gives the ini path, the sound base,
        /// the window title and the mutex name.
        /// </summary>
        private string StartApp;            // アプリケーション
        private string StartApp_Prm;        // パラメータファイル

        private string File_Name;           // 現在のファイル名
        private DateTime File_Date;         // ファイルの作成日
        /// <summary>
        /// Copied from the ini file by initpram; the constructor, PushRead and RereadBtn_Click only
        /// set up watchers when it is true.
        /// </summary>
        private bool AutoPrint;             // ファイル名の更新で自動印刷する
        /// <summary>
        /// Passed to each CWatchingFile that LookAt creates; SetAutoAppendFiles clears it before a
        /// folder scan starts and LookAt sets it after each scan, so only files found on the first
        /// scan get false.
        /// </summary>
        private bool AutoPrintNewFile;      // 新規ファイルを自動印刷するか

        private string CheckFolder;          // チェックするフォルダのパス

        /// <summary>
        /// Set by LookAt while it scans, so a timer tick that arrives during a scan does nothing.
        /// </summary>
        private bool FolderEvent;            // フォルダの状態変化中か
        private Timer FolderTimer;           // フォルダのファイル追加か変更を検知

        private bool AutoAppendFile;         // フォルダのファイル追加か変更を検知する

        /// <summary>
        /// Kept in the order entries were added; ViewRecordList shows it newest first, which is why
        /// list positions have to be converted back.
        /// </summary>
        private List<CRecordFile> RecordList = new List<CRecordFile>();     // 印刷の予約
        private List<CWatchingFile> WatchingList = new List<CWatchingFile>(); // ファイル更新を検知

        /// <summary>
        /// Button labels for the four print styles; any other style shows "None".
        /// </summary>
        private Dictionary<Style_Print, string> PrintStyleName = new Dictionary<Style_Print, string> { { Style_Print.Style_OneSide, "片面" }, { Style_Print.Style_RightSide, "両面表" }, { Style_Print.Style_UnderSide, "両面裏" }, { Style_Print.Style_DoubleSided, "両面" }, };

        /// <summary>
        /// Index in GetFilesLst, which is reversed relative to RecordList; RecordOnContextMenu maps
        /// it back as Count - pos - 1.
        /// </summary>
        private int GetFilesLst_Pos;

        /// <summary>
        /// Copy count that PrintChangedPages passes to SetCopy, separate from the Copies value read
        /// from the combo box.
        /// </summary>
        private int AutoCopies = 1;         // 自動印刷の部数

        public MainWindow()
        {
            InitializeComponent();

            // initpram must run before StartFile, because SuccessOfReadingFile calls
            // PrintBook.SetPrintStyle and PrintBook is created in initpram.
            StartApp = Environment.GetCommandLineArgs().FirstOrDefault();
            initpram();
            PSound = new CSoundPrn(StartApp);
        
            Title    = Path.GetFileNameWithoutExtension(StartApp)+" Ver. 9.10 (by Seltalin)";

            // Without a file argument, or when loading fails, the window shows the empty state and
            // no watcher or folder timer is set up.
            if (!StartFile())
            {
                FailureOfReadingFile();
                return;
            }

            if (AutoPrint)
            {
                // The loaded file is watched first and is added only when the watcher reports
                // Watching; the folder scan is started after it, so this file sets the cell width
                // later scans compare against.
                CWatchingFile ffl = new CWatchingFile(File_Name, PrintEnableFlag, PrintChangedPages, PrintMessage, false);
                if (ffl.Watching) WatchingList.Add(ffl);

                if (AutoAppendFile) { SetAutoAppendFiles(true); }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs the framework check before the single-instance check, so the window closes
            // early on either failure.
            if(!Get45or451FromRegistry())
            {
                MessageBox.Show(".net4.62以上をインストールしてください。");
                Close();
                 return;
            }

            mutex = new Mutex(false, Path.GetFileNameWithoutExtension(StartApp));
            // WaitOne with a zero timeout returns at once; false means another process already
            // holds the mutex with this executable's name.
            if(!mutex.WaitOne(0, false))
            {
                MessageBox.Show("すでに " + Path.GetFileNameWithoutExtension(StartApp) + " が起動しています。");
                Close();
            }
        }

        private bool Get45or451FromRegistry()
        {
            // Reads the 32-bit registry view of HKLM; when the subkey is missing, ndpKey is null
            // and the check falls through to the failure branch.
            using (Microsoft.Win32.RegistryKey ndpKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
            {
                // Needs the Release value to exist and be at least 393295; a missing key or value
                // shows the message and returns false.
                if (ndpKey != null && ndpKey.GetValue("Release") != null && (int)ndpKey.GetValue("Release") >= 393295)
                {
                    return true;
                }
                else
                {
                    MessageBox.Show("net framework4.6 がインストールされていません。これをインストールしてから再度実行してください。");
                    return false;
                }
            }
        }


        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Closes the mutex taken in Window_Loaded, so the name is free for the next launch.
            mutex.Close();
            mutex = null;
        }

        // 印刷中かどうか
        private bool PrintEnableFlag()
        {
            // Handed to each CWatchingFile as a delegate so a watcher can see whether a print is
            // running.
            return task_sw;
        }

        // パラメータファイル
        private void initpram()
        {
            // The ini file sits next to the executable with the same base name, for example
            // PrintBraille.exe gives PrintBraille.ini.
            StartApp_Prm = Path.ChangeExtension(Environment.GetCommandLineArgs().FirstOrDefault(), ".ini");

            // ClearPram runs only when the parameter object is first created; later calls reload
            // the ini over the existing object.
            if (PrintPram == null)
            {
                PrintPram = new CBraillePrintPram(StartApp_Prm);
                PrintPram.ClearPram();
            }
            PrintPram.Load();
            // Any speed below 4800 is replaced with 9600, for example a stored 2400 becomes 9600
            // before the printer is built.
            if (PrintPram.BrlSpeed < 4800) PrintPram.BrlSpeed = 9600;
            AutoPrint = PrintPram.AutoPrint;
            AutoPrintNewFile = PrintPram.AutoPrintNewFile;
            AutoAppendFile = PrintPram.AutoAppendFile;

            // Exits the previous printer before building a new one from the reloaded device, port
            // and speed.
            if (PrintBook != null) PrintBook.Exit();
            PrintBook = new CPrintBrlBook(PrintPram.BrlDevice, PrintPram.BrlPort, PrintPram.BrlSpeed);
            // Optional second and third printers are attached to the main CPrintBrlBook under the
            // keys "721" and "100" through SetPrintGraphicPage.
            if (PrintPram.SecondPrinter) PrintBook.SetPrintGraphicPage("721", new CPrintBrlBook(PrintPram.SecondDevice, PrintPram.SecondPort, PrintPram.SecondSpeed));
            if (PrintPram.ThirdPrinter) PrintBook.SetPrintGraphicPage("100", new CPrintBrlBook(PrintPram.ThirdDevice, PrintPram.ThirdPort, PrintPram.ThirdSpeed));

            // Called from the constructor before any book is loaded, so cbk is null here and the
            // style is one-sided; SuccessOfReadingFile sets the style again once a book exists.
            PrintStyle = SetPrintStyle(cbk);
            PrintBook.SetPrintStyle(PrintStyle);

            BtnStyle.Content = PrintStyleName.ContainsKey(PrintStyle) ? PrintStyleName[PrintStyle] : "None";


            SettingBtn.Content = "プリンタの設定";
            SettingBtn.ContextMenu = ContextMenuOfTestPrint();
            // Shows device, COM port and speed, for example a device named esa721 on port 3 at
            // 9600 shows "ESA721: Com3, 9600"; ten100 is shown with its own fixed label.
            SettingTxt.Text = (PrintPram.BrlDevice == brlprinter.ten100 ? "ESASOLO" : PrintPram.BrlDevice.ToString().ToUpper()) + ": Com" + PrintPram.BrlPort.ToString() + ", " + PrintPram.BrlSpeed.ToString();

            // Right-clicking the record button offers reading several files straight into
            // RecordList.
            RecordBtn.ContextMenu = ContextMenuOfGetRecordFiles();
            RecordBtn.Content = $"登録：{RecordList.Count()}";

            GetFilesLst.ContextMenu = ContextMenuOfRecord();
            ViewRecordList();
        }

        // 監視の設定
        private void SetWatchingInfo()
        {
        }

        /// <summary>
        /// Restarting replaces any running timer. The first tick comes after 1 s and later ticks
        /// every 5 s on a thread-pool thread; each tick skips while FolderEvent is set and locks
        /// WatchingList during LookAt. Always returns true.
        /// </summary>
        private bool SetFolderTimer()
        {
            if (FolderTimer != null) StopFolderTimer();

            FolderEvent = false;
            FolderTimer = new Timer(o => { if (!FolderEvent) lock (WatchingList) LookAt(); }, null, 1000, 5000);

            return true;
        }

        private void StopFolderTimer()
        {
            if (FolderTimer == null) return;
            // Stops further ticks, waits 100 ms, then disposes the timer and clears the field so
            // SetAutoAppendFiles can start a new one.
            FolderTimer.Change(Timeout.Infinite, Timeout.Infinite);
            Thread.Sleep(100);
            FolderTimer.Dispose();
            FolderTimer = null;
        }

        /// <summary>
        /// Scans CheckFolder and all subfolders, first for .nab and then for .bse files, and
        /// creates a watcher for each path not yet in WatchingList. Returns at once if a scan is
        /// already running or the folder is unset or missing.
        /// </summary>
        private void LookAt()
        {
            if (FolderEvent) return;
            if (string.IsNullOrWhiteSpace(CheckFolder)) return;
            if (!Directory.Exists(CheckFolder)) return;

            FolderEvent = true;

            // Counted once before the scan. If the list starts empty, the width filter below is
            // skipped for the whole scan, so files of both widths can be added on that pass.
            int n_wl = WatchingList.Count();
            CShelf shelf = new CShelf();

            DirectoryInfo di = new DirectoryInfo(CheckFolder);
            // nab
            foreach (var fi in di.EnumerateFiles("*.nab", SearchOption.AllDirectories))
            {
                // Paths already watched are skipped, so repeated ticks do not create duplicate
                // watchers.
                if (WatchingList.Select(w => w.FileName).Contains(fi.FullName)) continue;

                if (n_wl > 0)
                {
                    // Files whose cell count is 0 or less are skipped. Otherwise the file must
                    // fall on the same side of 32 cells as the first watched file: with a 32-cell
                    // first file, a 40-cell file is skipped and a 30-cell file is kept.
                    int cl = shelf.CellsOfBook(fi.FullName);
                    if (cl <= 0) continue;
                    int wcl = WatchingList.First().Cell;
                    // n_wl はいくつでもよいので、cell だけで判定する。
                    if ((wcl <= 32 && cl > 32) || (wcl > 32 && cl <= 32)) continue;
                }
                CWatchingFile fl = new CWatchingFile(fi.FullName, PrintEnableFlag, PrintChangedPages, PrintMessage, AutoPrintNewFile);
                if (fl.Watching)
                {
                    WatchingList.Add(fl);
                    // Only new .nab watchers play a sound; .bse watchers are added silently.
                    PSound?.Play("RingOut");
                }
                // Waits 100 ms after each file before moving to the next.
                Thread.Sleep(100);
            }
            // bse
            foreach (var fi in di.EnumerateFiles("*.bse", SearchOption.AllDirectories))
            {
                if (WatchingList.Select(w => w.FileName).Contains(fi.FullName)) continue;

                if (n_wl > 0)
                {
                    int cl = shelf.CellsOfBook(fi.FullName);
                    if (cl <= 0) continue;
                    int wcl = WatchingList.First().Cell;
                    // n_wl はいくつでもよいので、cell だけで判定する。
                    if ((wcl <= 32 && cl > 32) || (wcl > 32 && cl <= 32)) continue;
                }
                CWatchingFile fl = new CWatchingFile(fi.FullName, PrintEnableFlag, PrintChangedPages, PrintMessage, AutoPrintNewFile);
                if (fl.Watching)
                {
                    WatchingList.Add(fl);
                }
                Thread.Sleep(100);
            }
            // SetWatchingInfo runs only when this scan added at least one watcher.
            if(n_wl != WatchingList.Count()) SetWatchingInfo();

            // From the second scan on, new watchers are created with AutoPrintNewFile true;
            // SetAutoAppendFiles sets it false before the first scan.
            AutoPrintNewFile = true;

            FolderEvent = false;
        }

        private Style_Print SetPrintStyle(CBook bk)
        {
            // Returns one-sided when there is no printer or no book; otherwise double-sided only
            // when the printer reports DoubleSided.
            Style_Print style = Style_Print.Style_OneSide;

            if (PrintBook == null) return style;
            if (bk == null) return style;

            style = PrintBook.DoubleSided ? Style_Print.Style_DoubleSided : Style_Print.Style_OneSide;

            // 40マス行の考慮
            if (bk.Line > 20) return Style_Print.Style_OneSide;

            return style;
        }

        // ファイル読み込み
        private bool StartFile()
        {
            // Only the second argument is used as the book path; with fewer than two arguments, or
            // when CShelf returns null, nothing is loaded and false is returned.
            string[] arg = Environment.GetCommandLineArgs();

            if (arg.Count() < 2) return false;

            string fn = arg[1];

            CShelf shelf = new CShelf();
            cbk = shelf.LoadBrailleFile(fn);
            if (cbk == null) return false;

            // File_Name is set only after a successful load, because SuccessOfReadingFile reads
            // its timestamp.
            File_Name = fn;
            SuccessOfReadingFile();

            return true;
        }

        // 読み込みの失敗
        private void FailureOfReadingFile()
        {
            // Puts the window into the no-book state; Start_Page and End_Page become 0 and the
            // combo boxes list placeholder entries.
            TBlock.Text = "ファイルが読み込まれていません。";

            List<string> lss;

            // Builds ["0", "0"], so each combo box has two zero entries and selects the first.
            lss = Enumerable.Repeat(0, 2).Select(c => "" + c).ToList();
            StartPg.ItemsSource = lss;
            StartPg.SelectedIndex = 0;
            Start_Page = 0;

            lss = Enumerable.Repeat(0, 2).Select(c => "" + c).ToList();
            EndPg.ItemsSource = lss;
            EndPg.SelectedIndex = 0;
            End_Page = 0;

            lss = Enumerable.Repeat(0, 2).Select(c => "" + c).ToList();
            CopyNo.ItemsSource = lss;
            CopyNo.SelectedIndex = 0;

            StartPgBlk.Text = string.Format("開始ページ({0})：", Start_Page);
            EndPgBlk.Text = string.Format("終了ページ({0})：", End_Page);
            CopyPgBlk.Text = "印刷部数(0)：";

            BtnStyle.Content = PrintStyleName.ContainsKey(PrintStyle) ? PrintStyleName[PrintStyle] : "None";
        }


        // 読み込みの成功
        private void SuccessOfReadingFile()
        {
            // The write time stored here is compared against the file again in PushPrint to warn
            // when the file has changed since it was read.
            File_Date = File.GetLastWriteTime(File_Name);

            Start_Page = 1;
            End_Page = cbk.MaxPage();
            // Dispatcher.Invoke runs the UI updates synchronously on the window's thread.
            Dispatcher.Invoke(() =>
            {
                TBlock.Text = Path.GetFileName(File_Name) + " （" + File_Date.ToString("yy/MM/dd HH:mm:ss") + " に作成。)";

                StartPgBlk.Text = string.Format("開始ページ({0}～{1})：", Start_Page, End_Page);
                // Page choices run from 1 to MaxPage; with 5 pages the start combo lists "1" to
                // "5" and selects index 0, and the end combo selects index 4, page 5.
                List<string> lss_s = Enumerable.Range(1, cbk.MaxPage()).Select(c => "" + c).ToList();
                StartPg.ItemsSource = lss_s;
                StartPg.SelectedIndex = 0;

                EndPgBlk.Text = string.Format("終了ページ({0}～{1})：", Start_Page, End_Page);
                List<string> lss_e = Enumerable.Range(1, cbk.MaxPage()).Select(c => "" + c).ToList();
                EndPg.ItemsSource = lss_e;
                EndPg.SelectedIndex = cbk.MaxPage() - 1;

                CopyPgBlk.Text = "印刷部数(1～999)：";
                CopyNo.ItemsSource = Enumerable.Range(1, 999).Select(c => "" + c).ToList();
                CopyNo.SelectedIndex = 0;


                // The style is set again for each loaded book, because SetPrintStyle forces
                // one-sided for books with more than 20 lines.
                PrintStyle = SetPrintStyle(cbk);
                PrintBook.SetPrintStyle(PrintStyle);

                BtnStyle.Content = PrintStyleName.ContainsKey(PrintStyle) ? PrintStyleName[PrintStyle] : "None";
            });
        }

        // 1行のマス数がプリンタの用紙に合うかの確認
        private bool CheckingCellsForRead(int cl)
        {
            // Returns false for a cell count below 1. For esa721, or any device whose printer is
            // not A4, only up to 32 cells fit, so a 40-cell book there asks the user and a No
            // answer rejects it; other devices accept any width.
            if (cl < 1) return false;

            bool fit = true;
            switch (PrintPram.BrlDevice)
            {
            case brlprinter.esa721:
            // This pattern case matches any device when the printer is not A4; it is reached only
            // when no earlier case label matches.
            case var _ when !PrintBook.SizeA4:
                fit = cl <= 32;
                break;
            default:
                break;
            }

            if (!fit && MessageBox.Show("プリンタの用紙サイズと違います。読み込みますか？", "読み込みの確認", MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return false;
            }
            return true;
        }


        // 点字ファイルを読み込む（読み込むときは、1ページ、1部が初期値）
        private void PushRead(object Sender, RoutedEventArgs e)
        {
            // Lets the user pick a braille file, checks its width, and on success makes it the
            // current book and watches it when auto printing is on; a rejected or unreadable file
            // clears the current book.
            if (task_sw)
            {
                MessageBox.Show(Path.GetFileName(File_Name) + " を印刷しています。");
                return;
            }

            MsgBox.Text = "";
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "点字ファイルを開く";
            ofd.Filter = "コータくん；ベース；ウィンべす；標準点字|*.nab;*.kml;*.bse;*.bet;*.bes;*.brl|エーデルペーパー|*.edl";

            if ((bool)ofd.ShowDialog())
            {
                string fn = ofd.FileName;
                CShelf shelf = new CShelf();
                CBook kbk = shelf.LoadBrailleFile(fn);

                // A book the user declines in the width check is treated like a failed load.
                if(kbk != null && !CheckingCellsForRead(kbk.Cell))
                {
                    kbk = null;
                }
                if (kbk != null)
                {
                    // Reopening the current path keeps the old book in PreCbk for page comparison;
                    // opening another path drops it.
                    PreCbk = (File_Name == fn) ? cbk : null;
                  
                    cbk = kbk;
                    File_Name = fn;
                    SuccessOfReadingFile();


                    // 新規の監視先
                    lock (WatchingList)
                    if (AutoPrint)
                    {
                        // 現在の監視先を解除
                        if (WatchingList.Count() > 0)
                        {
                            // Maps each watcher to its index when it watches the current file and
                            // to -1 otherwise, then takes the maximum: files A,B with B current
                            // gives [-1,1] and index 1; no match gives -1.
                            int fi = WatchingList.Select((w, i) => (File_Name == w.FileName) ? i : -1).Max();
                            if (fi >= 0)
                            {
                                WatchingList[fi].StopWatching();
                                WatchingList.RemoveAt(fi);
                            }
                        }
                        // With an empty list the new book is compared with itself, so the width
                        // test always passes and the book is watched.
                        int wcl = (WatchingList.Count() > 0) ? WatchingList.First().Cell : cbk.Cell;
                        // The book is watched only when it falls on the same side of 32 cells as
                        // the first remaining watcher, the same rule LookAt uses.
                        if ((wcl <= 32 && cbk.Cell <= 32) || (wcl > 32 && cbk.Cell > 32))
                        {
                            CWatchingFile wfl = new CWatchingFile(File_Name, PrintEnableFlag, PrintChangedPages, PrintMessage, false);
                            if (wfl.Watching)
                            {
                                WatchingList.Add(wfl);
                            }

                            if (AutoAppendFile) { SetAutoAppendFiles(true); }
                        }
                    }

                    SetWatchingInfo();
                }
                else
                {
                    // Load failed or the user declined: every reference to the previous book is
                    // dropped and the empty state is shown.
                    MsgBox.Text = "";
                    File_Name = null;
                    cbk = null;
                    PreCbk = null;
                    FailureOfReadingFile();
                }
            }
            else
            {
                MsgBox.Text = "ファイルの読み込みがキャンセルされました。";
            }
        }

        private List<int> CheckChangedPages()
        {
            List<int> lsint;

            // Without a previous version there is nothing to compare, so the result is an empty
            // list; otherwise it is whatever NotEqualPages reports between the new and the old
            // book.
            lsint = (PreCbk == null) ? new List<int>() : cbk.NotEqualPages(PreCbk);

            return lsint;
        }

        /// <summary>
        /// Handed to each CWatchingFile as its print callback. Returns without printing for a null
        /// book, an empty page list or while another print runs. Otherwise it sets up the whole
        /// book (pages 1 to 1, AutoCopies copies) and prints only the listed pages through
        /// Print(lsint).
        /// </summary>
        private async Task PrintChangedPages(CBook book, List<int> lsint)
        {
            if (book == null) return;
            if (lsint.Count() < 1) return;
            if (task_sw) return;

            PrintBook.SetCopy(book.Clone(), 1, 1, AutoCopies);
            PrintBook.SetMessage(PrintMessage);

            if (!PrintBook.ReTry())
            {
                MessageBox.Show($"ポート com{PrintPram.BrlPort} が開けません。");
                return;
            }

            // task_sw is set only after the port opened, so a failed ReTry leaves other actions
            // enabled.
            task_sw = true;
            await Task.Factory.StartNew(() => { Print_Braille(lsint); });
            PrintBook?.Exit();
            task_sw = false;
        }

        private void BtnStyle_Click(object sender, RoutedEventArgs e)
        {
            // Ignored while printing. ChangePrintStyle gives the next style from the printer; with
            // no printer the style falls back to one-sided.
            if (task_sw) return;
            PrintStyle = PrintBook?.ChangePrintStyle(PrintStyle) ?? Style_Print.Style_OneSide;
            BtnStyle.Content = PrintStyleName.ContainsKey(PrintStyle) ? PrintStyleName[PrintStyle] : "None";
            PrintBook?.SetPrintStyle(PrintStyle);
        }



        // 終了
        private void PushExit(object Sender, RoutedEventArgs e)
        {
            // Exit is refused while a print runs. Otherwise the folder timer is stopped first, so
            // no new watchers appear, then every watcher is stopped under the list lock, then the
            // printer is exited.
            if (task_sw)
            {
                MsgBox.Text = Path.GetFileName(File_Name) + " を印刷しています。";
                return;
            }

            StopFolderTimer();

            lock (WatchingList) foreach (var w in WatchingList) w.StopWatching();

            PrintBook?.Exit();

            Close();
        }



        // 印刷する
        private async void PushPrint(object Sender, RoutedEventArgs e)
        {
            // Prints the current book when one is loaded; with no book it prints every entry of
            // RecordList in order, and with neither it does nothing.
            if (task_sw)
            {
                MessageBox.Show(Path.GetFileName(File_Name) + " を印刷しています。");
                return;
            }

            if (cbk == null)
            {
                if (RecordList.Count() < 1)
                {
                    return;
                }
            }

            if (cbk != null)
            {


                // Books wider than 32 cells need an A4 printer; a 40-cell book on another printer
                // is refused with a message.
                if (cbk.Cell >32 && !PrintBook.SizeA4)
                {
                    MessageBox.Show($"{PrintBook.PrinterName}は、1行{cbk.Cell}マスの用紙に対応していません。");
                    return;
                }

                // ファイルの更新の確認
                if (File.Exists(File_Name))
                {
                    DateTime lmdt = File.GetLastWriteTime(File_Name);
                    // When the file's write time differs from the one stored at load time, the
                    // user may cancel; a deleted file skips this check.
                    if (File_Date != lmdt && MessageBox.Show(Path.GetFileName(File_Name) + "は、" + lmdt.ToString("yy/MM/dd HH:mm:ss") + "に変更された可能性があります。印刷を続けますか？", "印刷の確認", MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        return;
                    }
                }

                // 印刷ページ、部数の確認
                if (!PramForPrint(true)) return;

                PrintBook.SetMessage(PrintMessage);
                PrintBook.SetCopy(cbk.Clone(), Start_Page, End_Page, Copies);


                // プリンタ事前チェック
                if (!PrintBook.ReTry())
                {
                    MessageBox.Show($"ポート com{PrintPram.BrlPort} が開けません。");
                    return;
                }

                task_sw = true;


                // The method group resolves to the parameterless Print_Braille, so all pages in
                // the range set by SetCopy are printed.
                await Task.Factory.StartNew(Print_Braille);
                PrintBook?.Exit();
                task_sw = false;
            }
            else
            {
                // プリンタ事前チェック
                if (!PrintBook.ReTry())
                {
                    MessageBox.Show($"ポート com{PrintPram.BrlPort} が開けません。");
                    return;
                }

                task_sw = true;
                // Each entry is set up and awaited before the next one starts, so the jobs print
                // strictly in list order; the list is left as it is afterwards.
                foreach (var p in RecordList)
                {
                    PrintBook.SetMessage(PrintMessage);
                    PrintBook.SetCopy(p.Book.Clone(), p.StartPage, p.EndPage, p.Copy);
                    await Task.Factory.StartNew(Print_Braille);
                }
                task_sw = false;
                PrintBook?.Exit();
            }
        }

        // 印刷を行うタスク
        private void Print_Braille()
        {
            // Runs on a worker task, printing whatever SetCopy last set on PrintBook.
            PrintBook.Print();
        }

        private void Print_Braille(List<int> lsint)
        {
            // Prints only the listed pages of the book set by SetCopy; used by PrintChangedPages.
            PrintBook.Print(lsint);
        }


        // 印刷の確認
        private bool PramForPrint(bool msg = false)
        {
            // Reads the three combo texts on the UI thread and keeps only the leading digits after
            // spaces: " 12 pages" gives 12, "abc" gives 0, which is invalid. With msg true it
            // stops with a message at the first bad value; with msg false it uses defaults
            // instead: start 1, end MaxPage, end raised to start, copies 1.
            if (cbk == null) return false;

            int nb;
            string fns = string.Empty;

            Dispatcher.Invoke(() => fns = new string(StartPg.Text.TrimStart(' ').TakeWhile(c => (c >= '0' && c <= '9')).ToArray()));
            int.TryParse(fns, out nb);
            if ((nb <= 0) || (nb > cbk.MaxPage()))
            {
                if (msg)
                {
                    MessageBox.Show("開始ページを正しく設定してください。");
                    return false;
                }
                else
                {
                    nb = 1;
                }
            }
            // Start_Page is stored before the end page is checked, so a later failure still leaves
            // the new start value in the field.
            Start_Page = nb;


            Dispatcher.Invoke(() => fns = new string(EndPg.Text.TrimStart(' ').TakeWhile(c => (c >= '0' && c <= '9')).ToArray()));
            int.TryParse(fns, out nb);
            if ((nb <= 0) || (nb > cbk.MaxPage()))
            {
                if (msg)
                {
                    MessageBox.Show("終了ページを正しく設定してください。");
                    return false;
                }
                else
                {
                    nb = cbk.MaxPage();
                }
            }
            End_Page = nb;

            if (Start_Page > End_Page)
            {
                if (msg)
                {
                    MessageBox.Show("終了ページ >= 開始ページ　に設定してください。");
                    return false;
                }
                else
                {
                    End_Page = Start_Page;
                }
            }

            Dispatcher.Invoke(() => fns = new string(CopyNo.Text.TrimStart(' ').TakeWhile(c => (c >= '0' && c <= '9')).ToArray()));
            int.TryParse(fns, out nb);
            // Copies must be between 1 and 1000.
            if ((nb <= 0) || (nb > 1000))
            {
                if (msg)
                {
                    MessageBox.Show("印刷部数を１～１０００の範囲で設定してください。");
                    return false;
                }
                else
                {
                    nb = 1;
                }
            }
            Copies = nb;

            return true;
        }



        private void PrintMessage(string s)
        {
            // BeginInvoke queues the text update without waiting, so the printer and worker
            // threads can report progress without blocking.
            MsgBox.Dispatcher.BeginInvoke(new Action(() => MsgBox.Text = s));
        }

        // 印刷の中止
        private void PushQuit(object Sender, RoutedEventArgs e)
        {
            if (task_sw)
            {
                // Quit is sent only while a print runs; otherwise the button does nothing.
                PrintBook.Quit();
            }
        }

        // 点字ファイルを再読み込む
        private void RereadBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reloads the current path from disk while keeping the old book as PreCbk, then
            // replaces this file's watcher with a new one when auto printing is on.
            if (task_sw)
            {
                MessageBox.Show(Path.GetFileName(File_Name) + " を印刷しています。");
                return;
            }
            
            if ((string.IsNullOrEmpty(File_Name) || cbk==null))
            {
                MessageBox.Show("ファイルが読み込まれていません。");
                return;
            }

            if (!File.Exists(File_Name))
            {
                MessageBox.Show(Path.GetFileName(File_Name) + " が見つかりません。");
                return;
            }

            // Cleared first so that, if the reload fails, no stale version stays for comparison.
            PreCbk = null;

            if (RereadBook())
            {
                PrintMessage(Path.GetFileName(File_Name) + " （" + File.GetLastWriteTime(File_Name).ToString("yy/MM/dd HH:mm:ss") + " に変更）を再読み込みしました。");

                lock (WatchingList)
                if (AutoPrint)
                {
                    // 現在の監視先を解除
                    if (WatchingList.Count() > 0)
                    {
                        int fi = WatchingList.Select((w, i) => (File_Name == w.FileName) ? i : -1).Max();
                        if (fi >= 0)
                        {
                            WatchingList[fi].StopWatching();
                            WatchingList.RemoveAt(fi);
                        }
                    }
                    // Unlike PushRead, no width check is made here, since the path is the one
                    // already being watched.
                    CWatchingFile wfl = new CWatchingFile(File_Name, PrintEnableFlag, PrintChangedPages, PrintMessage, false);
                    if (wfl.Watching)
                    {
                        WatchingList.Add(wfl);
                    }

                }
            }
        }

        private bool RereadBook()
        {
            CShelf shelf = new CShelf();
            // On failure the current book and PreCbk stay as they were after the earlier clear; on
            // success the old book becomes PreCbk.
            CBook lbk = shelf.LoadBrailleFile(File_Name);

            if (lbk == null)
            {
                MessageBox.Show("ファイルを読み込めません。");
                return false;
            }

            PreCbk = cbk;
            cbk = lbk;
            SuccessOfReadingFile();

            return true;
        }

        // 予約印刷のコンテキストメニュー
        private ContextMenu ContextMenuOfRecord()
        {
            // All four items share one handler, which tells them apart by their Header text, so
            // any header change must be matched in RecordOnContextMenu.
            ContextMenu Cmenu = new ContextMenu();

            MenuItem mi = new MenuItem();
            mi.Header = "削除";
            mi.Click += RecordOnContextMenu;
            Cmenu.Items.Add(mi);

            mi = new MenuItem();
            mi.Header = "すべて削除";
            mi.Click += RecordOnContextMenu;
            Cmenu.Items.Add(mi);

            mi = new MenuItem();
            mi.Header = "印刷";
            mi.Click += RecordOnContextMenu;
            Cmenu.Items.Add(mi);

            mi = new MenuItem();
            mi.Header = "すべて印刷";
            mi.Click += RecordOnContextMenu;
            Cmenu.Items.Add(mi);

            return Cmenu;
        }

        private async void RecordOnContextMenu(object sender, RoutedEventArgs e)
        {
            // With an empty list the view shows only its placeholder line, so every menu action
            // stops here.
            if (RecordList.Count() < 1) return;    // 登録がない

            string mns = (string)((MenuItem)sender).Header;
            // Converts the view position back to a list index: with 3 entries the view reads
            // 3,2,1, and selecting the top line (position 0) gives index 2, the newest entry.
            int vp = RecordList.Count() - GetFilesLst_Pos - 1;
            if ((vp < 0) || (vp >= RecordList.Count())) return;

            if (mns == "削除")
            {
                Dispatcher.Invoke(() =>
                {
                    RecordList.RemoveAt(vp);
                    RecordBtn.Content = $"登録：{RecordList.Count()}";
                });

                ViewRecordList();
                PSound?.Play("Ring10");
            }
            if (mns == "すべて削除")
            {
                Dispatcher.Invoke(() =>
                {
                    RecordList.Clear();
                    RecordBtn.Content = $"登録：{RecordList.Count()}";
                });

                ViewRecordList();
                PSound?.Play("Ring10");
            }
            if (mns == "印刷")
            {
                await PrintFromMenu(vp);
            }
            if (mns == "すべて印刷")
            {
                // When entries differ in cell count, the user must confirm before all of them are
                // printed.
                if (RecordList.Select(w => w.Cell).Min() != RecordList.Select(w => w.Cell).Max() &&
                    MessageBox.Show("1行のマス数が異なっているものが登録されています。\n印刷してよろしいですか？", "印刷の確認",
                    MessageBoxButton.YesNo) == MessageBoxResult.No) { return; }
                await PrintFromMenu();
            }
        }

        // 一ファイルを印刷する
        private async Task PrintFromMenu(int n)
        {
            // Prints one reserved entry with its own range and copy count. Skip(n).FirstOrDefault
            // returns null for an index past the end, which ends the method.
            if (task_sw) return;

            CRecordFile rfl = RecordList.Skip(n).FirstOrDefault();
            if (rfl == null) return;

            // プリンタ事前チェック
            if (!PrintBook.ReTry())
            {
                MessageBox.Show($"ポート com{PrintPram.BrlPort} が開けません。");
                return;
            }
            task_sw = true;
            PrintBook.SetMessage(PrintMessage);
            PrintBook.SetCopy(rfl.Book.Clone(), rfl.StartPage, rfl.EndPage, rfl.Copy);

            await Task.Factory.StartNew(Print_Braille);

            PrintBook?.Exit();
            task_sw = false;
        }

        // 登録したすべてのファイルを印刷する
        private async Task PrintFromMenu()
        {
            // Prints every reserved entry in list order on one ReTry, awaiting each before the
            // next; the list is not cleared.
            if (task_sw) return;

            // プリンタ事前チェック
            if (!PrintBook.ReTry())
            {
                MessageBox.Show($"ポート com{PrintPram.BrlPort} が開けません。");
                return;
            }

            task_sw = true;
            foreach (var p in RecordList)
            {
                PrintBook.SetMessage(PrintMessage);
                PrintBook.SetCopy(p.Book.Clone(), p.StartPage, p.EndPage, p.Copy);
                await Task.Factory.StartNew(Print_Braille);
            }
            PrintBook?.Exit();
            task_sw = false;
        }


        // 登録の一覧
        private void ViewRecordList()
        {
            // Insert(0) reverses the order while numbering follows list order: two entries show as
            // "2:..." above "1:...". An empty list shows one placeholder line, and the selection
            // resets to the top.
            List<string> VsList = new List<string>();
            int i = 1;
            foreach (var r in RecordList)
            {
                VsList.Insert(0, $"{i++}:{r.InfoForList}");
            }
            if (VsList.Count() < 1) VsList.Add("登録がありません。");

            Dispatcher.Invoke(() =>
            {
                GetFilesLst.ItemsSource = VsList;
                GetFilesLst.SelectedIndex = 0;
                GetFilesLst_Pos = 0;
            });
        }

        // 印刷するファイルリストに読み込んだファイルを記載する。
        private void RecordBtn_Click(object sender, RoutedEventArgs e)
        {
            // Moves the current book into RecordList with the range and copies from the combo
            // boxes, then unloads it so that PushPrint will print the reserved list.
            if (String.IsNullOrWhiteSpace(File_Name)) return;
            if (cbk == null) return;

            if (task_sw)
            {
                MessageBox.Show(Path.GetFileName(File_Name) + " を印刷しています。");
                return;
            }

            // Cell width is compared only with the first entry; a mismatch needs confirmation.
            if (RecordList.Count() >= 1 && RecordList.First().Cell != cbk.Cell)
            {
                if (MessageBox.Show("1行のマス数が異なっています。登録してよろしいですか？", "登録の確認",
                    MessageBoxButton.YesNo) == MessageBoxResult.No) { return; }
            }
            // 印刷範囲＆部数の確認
            if (!PramForPrint(true)) return;

            // The stored book is cbk itself; the fields are cleared right after, so the entry
            // holds the only reference kept here.
            CRecordFile PrintFile = new CRecordFile(File_Name, cbk, Start_Page, End_Page, Copies);
            RecordList.Add(PrintFile);
            PSound?.Play("Alarm02");
            ViewRecordList();

            File_Name = null;
            cbk = PreCbk = null;
            FailureOfReadingFile();

            RecordBtn.Content = $"登録：{RecordList.Count()}";
        }

        // 印刷リストのクリア
        private void ClearRecordBtn_Click(object sender, RoutedEventArgs e)
        {
            // Empties the reserved list and updates the button count.
            RecordList.Clear();
            PSound?.Play("Ring10");

            RecordBtn.Content = $"登録：{RecordList.Count()}";
        }

        // メニューの編集
        private ContextMenu ContextMenuOfGetRecordFiles()
        {
            // Both items share RecordFilesOnContextMenu, which picks the file filter by the header
            // text.
            ContextMenu Cmenu = new ContextMenu();

            MenuItem mi;
 
            mi = new MenuItem();
            mi.Header = "点字ファイル";
            mi.Click += RecordFilesOnContextMenu;
            Cmenu.Items.Add(mi);

            mi = new MenuItem();
            mi.Header = "エーデルペーパーファイル";
            mi.Click += RecordFilesOnContextMenu;
            Cmenu.Items.Add(mi);
            

            return Cmenu;
        }

        // コンテクストメニュー
        private void RecordFilesOnContextMenu(object sender, RoutedEventArgs e)
        {
            // Only the second header selects the edl filter; any other item reads with the default
            // filter.
            string mns = (string)((MenuItem)sender).Header;

            if (mns == "エーデルペーパーファイル")
            {
                ReadForRecord("edl");
                return;
            }

            ReadForRecord();
        }

        // 点字ファイルを複数について読み込んで、記録ファイルに入れる
        private bool ReadForRecord(string fkn = "nab")
        {
            // Adds every selected file that loads to RecordList with pages 1 to MaxPage and one
            // copy; files CShelf cannot read are skipped. Returns false when the dialog yields no
            // files and true otherwise, including when it is cancelled.
            if (task_sw)
            {
                MessageBox.Show(Path.GetFileName(File_Name) + " を印刷しています。");
                return false;
            }

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "登録する点字ファイルの選択";
            ofd.Filter = "コータくん；ベース；ウィンべす；標準点字|*.nab;*.kml;*.bse;*.bet;*.bes;*.brl|エーデルペーパー|*.edl";
            ofd.Multiselect = true;
            // A value of 2 selects the second filter entry, the edl one.
            ofd.FilterIndex = (fkn == "edl") ? 2 : 0;

            CShelf shelf = new CShelf();

            if ((bool)ofd.ShowDialog())
            {
                if (ofd.FileNames == null) return false;
                if (ofd.FileNames.Length == 0) return false;

                foreach (string fn in ofd.FileNames)
                {
                    CBook rbk = shelf.LoadBrailleFile(fn);
                    if (rbk != null)
                    {
                        CRecordFile PrintFile = new CRecordFile(fn, rbk.Clone(), 1, rbk.MaxPage(), 1);
                        RecordList.Add(PrintFile);

                    }
                }
                PSound.Play("Alarm02");
                Dispatcher.Invoke(() =>
                {
                    RecordBtn.Content = $"登録：{RecordList.Count()}";

                    ViewRecordList();
                });
            }
            return true;
        }

        // テストプリントの設定
        private ContextMenu ContextMenuOfTestPrint()
        {
            // The headers carry the width and whether the page holds a graphic;
            // TestPrintOnContextMenu finds them by substring.
            ContextMenu Cmenu = new ContextMenu();

            MenuItem mi;
 
            mi = new MenuItem();
            mi.Header = "テスト印刷３２ます";
            mi.Click += TestPrintOnContextMenu;
            Cmenu.Items.Add(mi);

            mi = new MenuItem();
            mi.Header = "テスト印刷４０ます";
            mi.Click += TestPrintOnContextMenu;
            Cmenu.Items.Add(mi);
            

            mi = new MenuItem();
            mi.Header = "テスト印刷点図３２ます";
            mi.Click += TestPrintOnContextMenu;
            Cmenu.Items.Add(mi);
 
            mi = new MenuItem();
            mi.Header = "テスト印刷点図４０ます";
            mi.Click += TestPrintOnContextMenu;
            Cmenu.Items.Add(mi);
            

            return Cmenu;
        }



        
        
        // テストプリント
        private async void TestPrintOnContextMenu(object sender, RoutedEventArgs e)
        {
            // Builds a test book from the menu header and prints it. The size starts at 32 cells
            // by 22 lines.
            int cl = 32;
            int ln = 22;
            string mns = (string)((MenuItem)sender).Header;

            bool gp = mns.Contains("点図");

            // A 40-cell request becomes 40 by 24 unless the device is esa721 or ten100 or the
            // printer is not A4, which falls back to 32 by 22.
            if(mns.Contains("４０ます"))
            {
                cl = 40;
                ln = 24;
                switch (PrintPram.BrlDevice)
                {
                case brlprinter.esa721:
                case brlprinter.ten100:
                case var _ when !PrintBook.SizeA4:
                    cl = 32;
                    ln = 22;
                    break;
                default:
                    break;
                }
            }

            if(!gp)
            {
                // Text tests in double-sided style use fewer lines: 22 becomes 18 and 24 becomes
                // 20.
                if(PrintStyle == Style_Print.Style_DoubleSided) {
                    if (ln == 22) ln = 18;
                    if (ln == 24) ln = 20;
                }

                await (TestPrintFromMenu(GetTestBook(cl, ln)));
            }
            else
            {
                // A graphic test runs only on esa721, on ten100, or on a printer reporting Graph;
                // otherwise a message is shown.
                if(PrintPram.BrlDevice != brlprinter.esa721 && !PrintBook.Graph &&
                   PrintPram.BrlDevice != brlprinter.ten100)
                {
                    System.Windows.MessageBox.Show(PrintPram.BrlDevice.ToString() + " では、点図を印刷できません。");
                    return;
                }
                await (TestPrintFromMenu(GetTestBook(cl, ln, gp)));
            }
        }


        // テスト印刷用のデータ取り込み
        private CBook GetTestBook(int cl = 32, int ln = 22)
        {
            CBook tbk = new CBook(cl, ln, 1);

            int i = 1;
            string bs;

            {
                bs = "       Q?T B0:N";
                tbk.SetLineString(1, i++, bs);      // 1
                i++;
                // Full-width rows repeat one character cl times, so they span the whole line for
                // either width.
                bs = new string('=', cl);
                tbk.SetLineString(1, i++, bs);      // 3
                bs = new string('C', cl);
                tbk.SetLineString(1, i++, bs);      // 4
                bs 
                = new string('3', cl);
                tbk.SetLineString(1, i++, bs);      // 5
                bs = new string('-', cl);
                tbk.SetLineString(1, i++, bs);      // 6

                bs = "ABCFI *<%$[ :\\?]W ORNQT KLMPS";
                // For 40 cells the 29-character pattern gets "==  " in front and "  ==" behind, so
                // it is 37 characters long.
                if (cl == 40) bs = "==  " + bs + "  ==";
                tbk.SetLineString(1, i++, bs);    // 7

                bs = "UVX&! Z(Y=) /B+F> EHDGJ 'BCF9";
                if (cl == 40) bs = "==  " + bs + "  ==";
                tbk.SetLineString(1, i++, bs);   // 8

                bs = new string('G', cl);
                tbk.SetLineString(1, i++, bs);      // 9

                bs = new string('7', cl);
                tbk.SetLineString(1, i++, bs);      // 10

                // The current date and time are written as numbers through NumberToNabccNumber, so
                // each test page shows when it was made.
                DateTime dt = DateTime.Now;
                bs = "    " + tbk.NumberToNabccNumber(dt.Year, 0) + "P0 " + tbk.NumberToNabccNumber(dt.Month, 0) + "\"*N " + tbk.NumberToNabccNumber(dt.Day, 0) + "LR";
                tbk.SetLineString(1, i++, bs);      // 11

                bs = "    " + tbk.NumberToNabccNumber(dt.Hour, 0) + "\"\\ " + tbk.NumberToNabccNumber(dt.Minute, 0) + "X0 " + tbk.NumberToNabccNumber(dt.Second, 0) + "^!3";
                tbk.SetLineString(1, i++, bs);      // 12

                bs = (cl == 32) ? "       NN\"\\ XG0\"T" : "          NN\"\\ XG0\"T";
                tbk.SetLineString(1, ln-1, bs);     // 22
            }

            if(PrintStyle == Style_Print.Style_DoubleSided)
            {
                // AddPage adds page 2, and its lines are written with page number 2.
                tbk.AddPage();
                i = 1;
                bs = "       Q?T B0:N CE=0";
                tbk.SetLineString(2, i++, bs);      // 1
                i++;
                bs = new string('=', cl);
                tbk.SetLineString(2, i++, bs);      // 3
                bs = new string('C', cl);
                tbk.SetLineString(2, i++, bs);      // 4
                bs 
                = new string('3', cl);
                tbk.SetLineString(2, i++, bs);      // 5
                bs = new string('-', cl);
                tbk.SetLineString(2, i++, bs);      // 6

                bs = "ABCFI *<%$[ :\\?]W ORNQT KLMPS";
                if (cl == 40) bs = "==  " + bs + "  ==";
                tbk.SetLineString(2, i++, bs);    // 7

                bs = "UVX&! Z(Y=) /B+F> EHDGJ 'BCF9";
                if (cl == 40) bs = "==  " + bs + "  ==";
                tbk.SetLineString(2, i++, bs);   // 8

                bs = new string('G', cl);
                tbk.SetLineString(2, i++, bs);      // 9

                bs = new string('7', cl);
                tbk.SetLineString(2, i++, bs);      // 10

                DateTime dt = DateTime.Now;
                bs = "    " + tbk.NumberToNabccNumber(dt.Year, 0) + "P0 " + tbk.NumberToNabccNumber(dt.Month, 0) + "\"*N " + tbk.NumberToNabccNumber(dt.Day, 0) + "LR";
                tbk.SetLineString(2, i++, bs);      // 11

                bs = "    " + tbk.NumberToNabccNumber(dt.Hour, 0) + "\"\\ " + tbk.NumberToNabccNumber(dt.Minute, 0) + "X0 " + tbk.NumberToNabccNumber(dt.Second, 0) + "^!3";
                tbk.SetLineString(2, i++, bs);      // 12

                bs = (cl == 32) ? "       NN\"\\ XG0\"T" : "            NN\"\\ XG0\"T";
                tbk.SetLineString(2, ln-1, bs);     // 22
            }

            string[] es = new string[]
            {
                "2HSEAI@EAIHEAIOEAHLEBIVEBHFEDJBEDGYEFJIEFGREIJPEIGLELJVELGFEOKBEOG@ETKHETFUEXKMEXFOFCKSFCFKFHKWFHFFFNLBFNFCFTLEFTEYG@LIG@EVGFLLGFGBGHGIGHGPGHGWGHHEGHHLGHHSGHI@GHIGGHINGHIUGHJBGHJJGHJQGHJXGHKEGHGHGLJYGLETGMLNGMGBGOGNGOJSGOKEGOLXGPLFGRGTGSJMGSERGTLPGTGBGVKEGVH@GWJGGWLWGW",
                "1JWGX",
                "2LJGX",
                "1GMH@GUH@",
                "2HFH@JBH@",
                "1JOH@",
                "2EQHALQHALUHBLMHCGBHDHLHDIVHDKEHD",
                "1GMHHGUHHHCHH",
                "2HRHHIPHH",
                "1JGHHJOHHJWHH",
                "2LRHHGBHKHXHKIJHKKEHKIDHO",
                "1GMHPGUHPHCHPHKHPHRHPIQHPIYHPJGHPJOHPJWHP",
                "2GBHRKEHREPHV",
                "1GMHXGUHXHCHXHKHXHSHXIAHXIIHXIQHXIYHXJGHXJOHXJWHX",
                "2GBHYKEHYETIBEMICEQICLQIC",
                "1GMIFGUIFHCIFHKIFHSIFIAIFIIIFIQIFIYIFJGIFJOIFJWIF",
                "2EWIGGBIGKEIGELIIERIJLPIJFAIMGBIN",
                "1GUINHCINHKINHSINIAINIIINIQINIYINJGINJOINJWIN",
                "2KEINEJIO",
                "1GLIO",
                "2ETIQLNIQGBIUGIIUGPIUGWIUHEIUHLIUHSIUI@IUIGIUINIUIUIUJBIUJJIUJQIUJXIUKEIUEVIXLLIXEYJDLIJDFCJJLEJJFFJPLBJPFKJVKWJVFOKAKSKAFUKFKMKFG@KJKHKJGFKOKBKOGLKRJVKRGRKUJPKUGYKXJIKXHFL@JBL@HLLBIVLBHSLCI@LCIHLCIOLC"
            };

            // Each string is added as one line of the graphic, which is placed at (100, 430) for
            // 32 cells or (170, 460) otherwise and attached to page 1.
            CEdel edl = new CEdel();
            foreach (string s in es) edl.AddLine(s);
            edl.SetPositionOnPaper(cl == 32 ? 100 : 170, cl == 32 ? 430 : 460);
            tbk.AddEdel(1, edl);

            return tbk;
        }

        private CBook GetTestBook(int cl, int ln, bool graph)
        {
            CBook tbk = new CBook(cl, ln, 1);

            int i = 1;
            string bs;

            {
                bs = "       Q?T B0:N Q0\"?";
                if (cl == 40) bs = "    " + bs;                 //。。。。Q?T B0:N Q0"?
                tbk.SetLineString(1, i++, bs);      // 1
                i++;


                DateTime dt = DateTime.Now;
                bs = "    " + tbk.NumberToNabccNumber(dt.Year, 0) + "P0 " + tbk.NumberToNabccNumber(dt.Month, 0) + "\"*N " + tbk.NumberToNabccNumber(dt.Day, 0) + "LR";
                tbk.SetLineString(1, ln - 4, bs);

                bs = "    " + tbk.NumberToNabccNumber(dt.Hour, 0) + "\"\\ " + tbk.NumberToNabccNumber(dt.Minute, 0) + "X0 " + tbk.NumberToNabccNumber(dt.Second, 0) + "^!3";
                tbk.SetLineString(1, ln - 3, bs);

                bs = (cl == 32) ? "       NN\"\\ XG0\"T" : "          NN\"\\ XG0\"T";
                tbk.SetLineString(1, ln - 1, bs);
            }
            string[] es = new string[]
            {
                "2BIDTBQDTBYDTCFDTCNDTCVDTDDDTDKDTDSDTEADTEIDTEPDTEXDTFFDTFNDTFVDTGCDTGKDTGSDTHADTHHDTHPDTHXDTIFDTIMDTIUDTJCDTJKDTJSDTK@DTKHDTKPDTKXDTLEDTLMDTLUDTMCDTMKDTMRDTN@DTNHDTNPDTNWDTOEDTOMDTOUDTPBDTPJDTPRDT",
                "1BNDY",
                "2ISE@BIEBEXEBINEBMCEBPREB",
                "1BSED",
                "2IXEFBIEJ",
                "1BWEJ",
                "2EXEJINEJMCEJPREJJDEL",
                "1IVENCBEO",
                "2BIEQEXEQINEQMCEQPREQJIER",
                "1CGETIVEV",
                "2JOEXBIEY",
                "1CLEY",
                "2EXEYINEYMCEYPREY",
                "1CQFDIVFDJDFD",
                "2JTFDBIFGEXFGINFGMCFGPRFG",
                "1CUFI",
                "2K@FJ",
                "1IVFLJDFLJLFL",
                "2BIFO",
                "1D@FO",
                "2EXFOINFOMCFOPRFOKEFP",
                "1DEFTIVFTJDFTJLFTJTFT",
                "2KKFUBIFVEXFVINFVMCFVPRFV",
                "1DJFY",
                "2KPGA",
                "1IVGBJDGBJLGBJTGBKBGB",
                "2BIGD",
                "1DOGD",
                "2EXGDINGDMCGDPRGDKVGG",
                "1DSGIIVGJJDGJJLGJJTGJKBGJKJGJ",
                "2BIGLEXGLINGLMCGLPRGLLAGM",
                "1DXGOIVGRJDGRJLGRJTGRKBGRKJGRKRGR",
                "2LGGSBIGT",
                "1ECGT",
                "2EXGTINGTMCGTPRGT",
                "1EHGY",
                "2LLGY",
                "1IVH@JDH@JLH@JTH@KBH@KJH@KRH@L@H@",
                "2BIHAEXHAINHAMCHAPRHA",
                "1EMHD",
                "2LRHE",
                "1IVHHJDHHJLHHJTHHKBHHKJHHKRHHL@HHLHHH",
                "2BIHI",
                "1EQHI",
                "2EXHIINHIMCHIPRHILWHK",
                "1EVHN",
                "2BIHQBQHQBYHQCFHQCNHQCVHQDDHQDKHQDSHQEAHQEIHQEPHQEXHQFFHQFNHQFVHQGCHQGKHQGSHQHAHQHHHQHPHQHXHQIFHQIMHQIUHQJCHQJKHQJSHQK@HQKHHQKPHQKXHQLEHQLMHQLUHQMCHQMKHQMRHQN@HQNHHQNPHQNWHQOEHQOMHQOUHQPBHQPJHQPRHQ",
                "1FAHTLXHV",
                "2MHHW",
                "1MVHXNDHXNLHXNTHXOBHXOJHXORHXP@HXPHHX",
                "2BIHYEXHY",
                "1FFHY",
                "2INHYMCHYPRHY",
                "1LTIA",
                "2MNIC",
                "1FJID",
                "2BIIFEXIFINIF",
                "1LOIF",
                "2MCIF",
                "1NDIFNLIFNTIFOBIFOJIFORIFP@IFPHIF",
                "2PRIF",
                "1FOII",
                "2MSII",
                "1LJIK",
                "2BIINEXIN",
                "1FTIN",
                "2ININMCIN",
                "1NLINNTINOBINOJINORINP@INPHIN",
                "2PRINMYIO",
                "1LFIPFYISLAIU",
                "2NDIUBIIVEXIVINIVMCIV",
                "1NTIVOBIVOJIVORIVP@IVPHIV",
                "2PRIV",
                "1GDIYKVJ@",
                "2NJJABIJDEXJD",
                "1GHJD",
                "2INJDMCJD",
                "1OBJDOJJDORJDP@JDPHJD",
                "2PRJD",
                "1KRJE",
                "2NOJG",
                "1GMJIKMJJ",
                "2BIJKEXJKINJKMCJKPRJK",
                "1OJJLORJLP@JLPHJL",
                "2NUJM",
                "1GRJNKHJO",
                "2O@JRBIJSEXJS",
                "1GWJS",
                "2INJSMCJSPRJS",
                "1ORJTP@JTPHJTKDJU",
                "2OFJX",
                "1HBJYJYK@",
                "2BIKAEXKAINKAMCKAPRKA",
                "1ORKBP@KBPHKBHFKD",
                "2OKKD",
                "1JUKE",
                "2BIKIEXKI",
                "1HKKI",
                "2INKIMCKIPRKI",
                "1JPKJ",
                "2OQKJ",
                "1PHKJPAKKHPKNJKKO",
                "2BIKPEXKPINKPMCKPOVKPPRKP",
                "1PHKRHUKSJGKT",
                "2PBKVBIKXEXKX",
                "1I@KX",
                "2INKXMCKXPRKX",
                "1JBKY",
                "2PGLB",
                "1IDLDIWLD",
                "2BILFEXLFINLFMCLFPRLFPMLH",
                "1IILIISLI",
                "2BILNBQLNBYLNCFLNCNLNCVLNDDLNDKLNDSLNEALNEILNEPLNEXLNFFLNFNLNFVLNGCLNGKLNGSLNHALNHHLNHPLNHXLNIFLNIMLNINLNIULNJCLNJKLNJSLNK@LNKHLNKPLNKXLNLELNLMLNLULNMCLNMKLNMRLNN@LNNHLNNPLNNWLNOELNOMLNOULNPBLNPJLNPRLN",
                "1IILSISLS",
                "2BNLTBILUEXLUINLUMCLUPRLU",
                "1CBLXCJLXCRLXD@LXDHLXDPLXDXLXEFLXENLXIELXIXLX",
                "2BTM@BIMCEXMC",
                "1I@MC",
                "2INMC",
                "1JBMC",
                "2MCMCPRMCBYMF",
                "1CRMFD@MFDHMFDPMFDXMFEFMFENMFHUMHJGMH",
                "2BIMKEXMKINMKMCMKPRMKCEML",
                "1HPMMJLMMCRMND@MNDHMNDPMNDXMNEFMNENMN",
                "2CJMR",
                "1HLMR",
                "2BIMSEXMSINMS",
                "1JQMS",
                "2MCMSPRMS",
                "1D@MVDHMVDPMVDXMVEFMVENMV",
                "2CPMW",
                "1HGMWJUMX",
                "2BIN@EXN@INN@MCN@PRN@",
                "1HBNB",
                "2CUNC",
                "1K@NCDHNDDPNDDXNDEFNDENNDGXNG",
                "2BINHEXNHINNH",
                "1KENH",
                "2MCNHPRNHDANI",
                "1DPNLDXNLEFNLENNLGSNLKJNM",
                "2DFNOBINPEXNPINNPMCNPPRNP",
                "1GNNRKNNRDXNTEFNTENNT",
                "2DLNU",
                "1GJNWKSNW",
                "2BINXEXNXINNXMCNXPRNXDQOA",
                "1EFOBENOBGEOBKXOB",
                "2BIOEEXOEINOEMCOEPROEDWOG",
                "1G@OGLCOGENOJFUOLLGOL",
                "2BIOMEBOMEXOMINOMMCOMPROM",
                "1FQOQLLOR",
                "2EHOSBIOUEXOUINOUMCOUPROU",
                "1FLOVLQOW",
                "2EMOY",
                "1FGPALVPB",
                "2BIPCEXPCINPCMCPCPRPCESPE",
                "1FCPFM@PG",
                "2BIPJBQPJBYPJCFPJCNPJCVPJDDPJDKPJDSPJEAPJEIPJEPPJEXPJFFPJFNPJFVPJGCPJGKPJGSPJHAPJHHPJHPPJHXPJIFPJIMPJIUPJJCPJJKPJJSPJK@PJKHPJKPPJKXPJLEPJLMPJLUPJMCPJMKPJMRPJN@PJNHPJNPPJNWPJOEPJOMPJOUPJPBPJPJPJPRPJEXPKFCPP",
                "1MJPQ",
                "2BIPREXPRINPRMCPRPRPRFIPV",
                "1MOPV",
                "2BIQ@EXQ@INQ@MCQ@PRQ@",
                "1MSQA",
                "2FNQB",
                "1MXQF",
                "2BIQHEXQHFTQHINQHMCQHPRQH",
                "1NCQKFLQN",
                "2FYQNBIQOEXQOINQOMCQOPRQO",
                "1NHQQ",
                "2GEQT",
                "1FLQVFTQVNLQV",
                "2BIQWEXQWINQWMCQWPRQWGJR@",
                "1NQRAFLRDFTRDGBRD",
                "2BIREEXREINREMCREPRREGPRF",
                "1NVRFOARKFLRLFTRLGBRLGJRL",
                "2GURLBIRMEXRMINRMMCRMPRRM",
                "1OERP",
                "2HARRBIRTEXRT",
                "1FLRTFTRTGBRTGJRTGRRT",
                "2INRTMCRTPRRT",
                "1OJRU",
                "2HFRX",
                "1OOS@",
                "2BISBEXSB",
                "1FLSBFTSBGBSBGJSBGRSBH@SB",
                "2INSBMCSBPRSBHLSC",
                "1OTSE",
                "2HQSIBISJEXSJ",
                "1FLSJFTSJGBSJGJSJGRSJH@SJHHSJ",
                "2INSJMCSJ",
                "1OXSJ",
                "2PRSJHWSO",
                "1PCSP",
                "2BISREXSR",
                "1FLSRFTSRGBSRGJSRGRSRH@SRHHSRHPSR",
                "2INSRMCSRPRSRIBSU",
                "1PHSU",
                "2BISYEXSYINSYMCSYPRSY",
                "1FLT@FTT@GBT@GJT@GRT@H@T@HHT@HPT@HXT@PMT@",
                "2IHTABITGBQTGBYTGCFTGCNTGCVTGDDTGDKTGDSTGEATGEITGEPTGEXTGFFTGFNTGFVTGGCTGGKTGGSTGHATGHHTGHPTGHXTGIFTGIMTGIUTGJCTGJKTGJSTGK@TGKHTGKPTGKXTGLETGLMTGLUTGMCTGMKTGMRTGN@TGNHTGNPTGNWTGOETGOMTGOUTGPBTGPJTGPRTG",
            };

            // The graphic is placed at (60, 90) for 32 cells or (120, 120) otherwise, on page 1
            // only.
            CEdel edl = new CEdel();
            foreach (string s in es) edl.AddLine(s);
            edl.SetPositionOnPaper(cl == 32 ? 60 : 120, cl == 32 ? 90 : 120);
            tbk.AddEdel(1, edl);

            return tbk;
        }

        // テスト印刷を行う
        private async Task TestPrintFromMenu(CBook Tcbk)
        {
            // Prints every page of the test book once, with the same port check and task_sw
            // handling as the other print paths.
            if (Tcbk == null) return;

            if (task_sw) return;


            // プリンタ事前チェック
            if (!PrintBook.ReTry())
            {
                MessageBox.Show($"ポート com{PrintPram.BrlPort} が開けません。設定を確認してください。");
                    return;
            }

            task_sw = true;
            PrintBook.SetMessage(PrintMessage);
            PrintBook.SetCopy(Tcbk.Clone(), 1, Tcbk.MaxPage(), 1);
            await Task.Factory.StartNew(Print_Braille);
            PrintBook?.Exit();

            task_sw = false;
        }

        // ファイルの監視機能のスイッチ
        private bool SetAutoAppendFiles(bool sw)
        {
            // false stops the timer and turns the feature off. true keeps an already running
            // timer; otherwise it uses CheckFolder, or the current file's folder when that is
            // empty, and fails with false when neither exists. Returns the resulting on/off state.
            if (!sw)
            {
                StopFolderTimer();
                AutoAppendFile = false;
            }
            else
            {
                if (AutoAppendFile && FolderTimer != null) return true;

                if (String.IsNullOrWhiteSpace(CheckFolder))
                {
                    if (String.IsNullOrWhiteSpace(File_Name)) return false;
                    CheckFolder = Path.GetDirectoryName(File_Name);
                }

                // Cleared so that files already in the folder on the first scan get watchers
                // created with false.
                AutoPrintNewFile = false;
                AutoAppendFile = true;

                SetFolderTimer();
            }

            return AutoAppendFile;
        }

        private void GetFilesLst_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the view position for RecordOnContextMenu, which converts it to a RecordList
            // index.
            GetFilesLst_Pos = GetFilesLst.SelectedIndex;
        }


        // 点字プリンタの設定
        private void PushSetting(object Sender, RoutedEventArgs e)
        {
            // Opens the printer settings dialog and, when it reports Result, rebuilds the printer
            // and its optional second and third printers as initpram does.
            if (task_sw)
            {
                MessageBox.Show(Path.GetFileName(File_Name) + " を印刷しています。");
                return;
            }

            SettingBrlPrinter SettingBraillePrinter = new SettingBrlPrinter(PrintPram);
            SettingBraillePrinter.ShowDialog();

            // PrintPram is taken from the dialog before Result is checked; with Result false the
            // printer is not rebuilt and the labels are not updated.
            PrintPram = SettingBraillePrinter.Pram;
            if (!PrintPram.Result) return;

            PrintBook?.Exit();
            PrintBook = new CPrintBrlBook(PrintPram.BrlDevice, PrintPram.BrlPort, PrintPram.BrlSpeed);
            if (PrintPram.SecondPrinter) PrintBook.SetPrintGraphicPage("721", new CPrintBrlBook(PrintPram.SecondDevice, PrintPram.SecondPort, PrintPram.SecondSpeed));
            if (PrintPram.ThirdPrinter) PrintBook.SetPrintGraphicPage("100", new CPrintBrlBook(PrintPram.ThirdDevice, PrintPram.ThirdPort, PrintPram.ThirdSpeed));

            SettingBtn.Content = "プリンタの設定";

            // Style and labels are recomputed because the new printer may differ in double-sided
            // support.
            PrintStyle = SetPrintStyle(cbk);
            PrintBook.SetPrintStyle(PrintStyle);
            BtnStyle.Content = PrintStyleName.ContainsKey(PrintStyle) ? PrintStyleName[PrintStyle] : "None";
            SettingTxt.Text = (PrintPram.BrlDevice == brlprinter.ten100 ? "ESASOLO" : PrintPram.BrlDevice.ToString().ToUpper()) + ": Com" + PrintPram.BrlPort.ToString() + ", " + PrintPram.BrlSpeed.ToString();

        }
    }
}
