/*
 * Edits braille printer settings (serial port, baud rate and printer model) in a WPF dialog and
 * hands the result back through Pram. The constructor keeps the caller's object in cpr_org and
 * works on a clone in cpr, and init fills the three lists from that clone and from the serial
 * ports the system reports. Exit writes the chosen values into the clone, saves it and sets Result
 * true. Cancel, or having no serial port, makes Pram return the original object with Result set
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Drawing.Printing;
using System.Windows.Xps.Packaging;
using CPrinterBrailleU;
using CBrlPrinter;
using KootaKun8;
using RalveTor;

namespace CPrinterBrailleU
{
    public partial class SettingBrlPrinter : Window
    {
        private CBraillePrintPram cpr;
        private CBraillePrintPram cpr_org;
        private bool _NTJ = true;
        /// <summary>
        /// The order matters: an index in SpeedLst is used directly as an index into this array,
        /// both when the list is built and when Exit reads the choice.
        /// </summary>
        private int[] Speed = { 4800, 9600, 19200, 38400, 57600 };
        /// <summary>
        /// Maps each PrinterLst index to its device; init rebuilds it so that index 0 is always the
        /// currently configured device.
        /// </summary>
        private Dictionary<int, brlprinter> LBrldvc = new Dictionary<int, brlprinter>();
        public SettingBrlPrinter(CBraillePrintPram pr, bool ntj = false)
        {
            InitializeComponent();
            _NTJ = ntj;
            cpr_org = pr;
            // Edits go to the copy, so the caller's object is not changed by the dialog's edits
            // before Exit.
            cpr = cpr_org.Clone();
            init();
            TxtTitle.Text = "点字プリンタの設定ウィンドウ";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
        private void PushRefresh(object Sender, RoutedEventArgs e)
        {
            // Resets to fixed defaults (port 1, 9600 baud, esa721) and rebuilds every list from
            // them.
            cpr.BrlPort = 1;
            cpr.BrlSpeed = 9600;
            cpr.BrlDevice = brlprinter.esa721;
            init();
        }

        private void PushExit(object Sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty((string)PortLst.SelectedItem))
                return;
            var pt = (string)PortLst.SelectedItem;
            // "NoCOM" is the placeholder that init adds when no port exists.
            if(pt == "NoCOM")
            {
                MessageBox.Show("シリアルポートが見つかりません。");
                cpr = cpr_org;
                cpr.Result = false;
                this.Close();
                return;
            }
            int tl;
            // Strips the "COM" prefix, so "COM12" gives 12; a name without a number leaves the
            // dialog open.
            if (!int.TryParse(pt.Substring(3), out tl))
                return;
            var sp = Speed[SpeedLst.SelectedIndex];
            var dc = LBrldvc[PrinterLst.SelectedIndex];
            if (cpr.BrlPort != tl)
            {
                cpr.BrlPort = tl;
            }
            if (cpr.BrlSpeed != sp)
            {
                cpr.BrlSpeed = sp;
            }
            if (cpr.BrlDevice != dc)
            {
                cpr.BrlDevice = dc;
            }
            // Saves only after all three values are copied into the clone.
            cpr.Save();
            cpr.Result = true;
            this.Close();
        }

        private void PushCancel(object Sender, RoutedEventArgs e)
        {
            cpr = cpr_org;
            cpr.Result = false;
            this.Close();
        }

        private void init()
        {
            LBrldvc.Clear();
            List<string> getSerial = new List<string>();
            List<string> getBrlDevice = new List<string>();
            string[] tx = System.IO.Ports.SerialPort.GetPortNames();
            if (tx.Count() == 0)
            {
                getSerial.Add("NoCOM");
                PortLst.ItemsSource = getSerial;
                PortLst.SelectedIndex = 0;
                TxtPort.Text = "シリアルポートなし";
            }
            else
            {
                // The saved port number is turned into the name used to preselect it below.
                string portname = "COM" + cpr.BrlPort.ToString();
                getSerial.AddRange(tx);
                for (int ij = 0; ij < getSerial.Count(); ij++)
                {
                    // Pads one-digit ports so that the string sort orders them numerically, then
                    // the next loop removes the padding: ["COM10","COM3"] becomes
                    // ["COM10","COM03"], sorts to ["COM03","COM10"] and ends as ["COM3","COM10"].
                    if (getSerial[ij].Length == 4)
                    {
                        getSerial[ij] = getSerial[ij].Insert(3, "0");
                    }
                }
                getSerial.Sort();
                for (int ij = 0; ij < getSerial.Count(); ij++)
                {
                    if (getSerial[ij][3] == '0')
                    {
                        getSerial[ij] = getSerial[ij].Remove(3, 1);
                    }
                }
                PortLst.ItemsSource = getSerial;
                // IndexOf gives -1 when the saved port is no longer present, so the first port is
                // chosen instead.
                PortLst.SelectedIndex = getSerial.IndexOf(portname);
                if (PortLst.SelectedIndex < 0)
                    PortLst.SelectedIndex = 0;
                TxtPort.Text = PortLst.SelectedItem.ToString();
            }
            int cnt = 0;
            var dc = cpr.BrlDevice;
            // The current device goes first so that SelectedIndex 0 shows it; ten100 is shown as
            // "ESASOLO", and other devices are shown as their names in upper case.
            getBrlDevice.Add(dc == brlprinter.ten100 ? "ESASOLO" : dc.ToString().ToUpper());
            LBrldvc.Add(cnt++, dc);
            foreach (var bd in CBrlPrinter.CBrlPrinterFactory.GetBrlDevice())
            {
                // Skips the current device, which is already at index 0.
                if(dc != bd)
                {
                    getBrlDevice.Add(bd == brlprinter.ten100 ? "ESASOLO" : bd.ToString().ToUpper());
                    LBrldvc.Add(cnt++, bd);
                }
            }
            PrinterLst.ItemsSource = getBrlDevice;
            PrinterLst.SelectedIndex = 0;
            TxtPrinter.Text = PrinterLst.SelectedItem.ToString();
            List<string> getSpeed = new List<string>();
            foreach (int ty in Speed)
            {
                getSpeed.Add(ty.ToString() + " Baud");
            }
            SpeedLst.ItemsSource = getSpeed;
            SpeedLst.SelectedIndex = 0;
            // Selects the baud rate matching the saved speed; an unlisted speed leaves the first
            // entry (4800) selected.
            for (int i = 0; i < Speed.Length; i++)
            {
                if (Speed[i] == cpr.BrlSpeed)
                {
                    SpeedLst.SelectedIndex = i;
                }
            }
            TxtSpeed.Text = SpeedLst.SelectedItem.ToString();
        }
        /// <summary>
        /// Read by the caller after the dialog closes, together with its Result flag.
        /// </summary>
        public CBraillePrintPram Pram
        { get { return cpr; } }

        private void SpeedLst_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns when there is no selected item, so the text is not updated.
            if (SpeedLst.SelectedItem == null)
                return;
            TxtSpeed.Text = SpeedLst.SelectedItem.ToString();
        }

        private void PortLst_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PortLst.SelectedItem == null)
                return;
            TxtPort.Text = PortLst.SelectedItem.ToString();
        }

        private void PrinterLst_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PrinterLst.SelectedItem == null)
                return;
            TxtPrinter.Text = PrinterLst.SelectedItem.ToString();
        }
    }

}
