/*
 * Drives printing of a CBook on a printer object from CBrlPrinterFactory, passing pages through a
 * paper object that holds the print style and the current pair of pages. SetCopy must run before
 * Print, because it sets the book, the page range and the copy count that both print loops read.
 * Print then loops over copies and pages and calls PrintBrlPaper for every page. For pages where
 * book.Edel reports true, it either calls PrintGraphPaper on this printer or hands a one-page
 * clone to a registered second or third CPrintBrlBook. A countdown counter shared by both loops
 * triggers a test page when it reaches zero, and Quit clears the PrintSw flag that both loops
 * poll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveTor;

namespace CBrlPrinter
{
    //印刷を司る
    public class CPrintBrlBook
    {
        /// <summary>
        /// Printer object from the factory. Graph, DoubleSided, SizeA4, Enable and the print loops
        /// read it without a null check, so they need the factory to have returned an object.
        /// </summary>
        private CBrlPrint_Base PrintPage;
        /// <summary>
        /// Holds PrintStyle and the two pages last passed to SetPrintPages; PrintStyle decides how
        /// far the full-range loop advances per iteration.
        /// </summary>
        private CEsaPaper_Base EsaPaper;
        /// <summary>
        /// Set by SetCopy even when null, so a SetCopy call with null clears the previous book.
        /// </summary>
        public CBook book { get; private set; } // nullable
        /// <summary>
        /// Defaults that the constructor overwrites; ReTry reopens with the parameterless
        /// SerialOpen, not with these values.
        /// </summary>
        private int Port = 5;            //prt_info構造体のint型
        private int Speed = 9600;
        /// <summary>
        /// Clamped to at least 1 by SetCopy; bounds the outer loop of both print methods.
        /// </summary>
        private int copies = 1;    //印刷部数
        /// <summary>
        /// Also overwritten by the list print, so a later Print() starts from the last list entry
        /// it used.
        /// </summary>
        private int StartPage;//印刷開始ページ
        private int EndPage;//印刷終了ページ、最終ページ
        /// <summary>
        /// Starts as the printer's Graph value, then is recomputed by SetCopy and SetPrintEdel;
        /// whichever ran last wins.
        /// </summary>
        public bool PrintEdel { get; private set; }//Edelに刻印印刷 porosは制御できない
        public bool PrintEdelOnly { get; private set; }    //ebrオプションでは、表裏ベースのみ印刷する
        public bool PrintEachDotsOnEdel { get; set; } = true;//Edelで、Dotsごとに刻印制御する。falseの場合スーパーインポーズまとめ印刷
        private Action<string> PrintMessage;//プログレスバー更新で使うデリゲート


        /// <summary>
        /// Set true when a print loop starts and false when it ends; Quit clears it so the loops
        /// stop at the next page or copy check.
        /// </summary>
        private bool PrintSw;

        #region "新プリンター印刷管理"

        /// <summary>
        /// The serial open result is discarded, so a failed open only shows later through Enable,
        /// and ReTry can reopen it before printing.
        /// </summary>
        public CPrintBrlBook(brlprinter bpr, int port, int spd)
        {

            Port = port;
            Speed = spd;

            PrintPage = CBrlPrinterFactory.GetBrlPrint(bpr);

            EsaPaper = CEsaPaperForBrlPrinter.GetPaperForPrinter(bpr);

            _ = PrintPage?.SerialOpen(Port, Speed);

            PrintEdel = PrintPage.Graph;

        }

        /// <summary>
        /// Capability reads forwarded straight to the printer object; Graph also gates SetPrintEdel
        /// and the PrintEdel default.
        /// </summary>
        public bool Graph
        {
            get => PrintPage.Graph;
        }

        public bool DoubleSided
        {
            get => PrintPage.DoubleSided;
        }

        public bool SizeA4
        {
            get => PrintPage.SizeA4;
        }

        public string PrinterName
        {
            get => PrintPage.BrlPrinterName;
        }

        #region "dot-A撮影印刷切り換え"
        /// <summary>
        /// dot撮影印刷、および dot-A撮影印刷用に、もうひとつの印刷データが存在する場合に利用する
        /// </summary>
        public CPrintBrlBook SecondPrintBook { get; private set; }

        public CPrintBrlBook ThirdPrintBook { get; private set; }

        /// <summary>
        /// Calls Exit on each helper before dropping it, so the helpers' printers are closed, not
        /// just unreferenced.
        /// </summary>
        public void ClearPrintGraphicPage()
        {
            SecondPrintBook?.Exit();
            ThirdPrintBook?.Exit();

            SecondPrintBook = null;
            ThirdPrintBook = null;
        }

        /// <summary>
        /// 撮影印刷機となる印刷セットを登録する
        /// </summary>
        /// <param name="prnm">　専用プリンタ名を登録する。通常プリンタの場合は登録しない</param>
        /// <param name="secprbk">撮影用印刷セットを登録する</param>
        /// <returns>エラーの場合false</returns>
        public bool SetPrintGraphicPage(string prnm, CPrintBrlBook secprbk)
        {
            //PrinterNameに「721」が入っていれば点字撮影印刷機、
            //「100」が入っていれば音楽点字撮影印刷機とする
            //初期化時 SecondPrintBook、ThirdPrintBook は null。
            if (prnm.Contains("721"))
            {
                // A name containing both "721" and "100" lands here because this test runs first.
                // A null secprbk clears the slot and returns false; otherwise the result is the
                // helper's Enable.
                SecondPrintBook = secprbk;
                return SecondPrintBook == null ? false : SecondPrintBook.Enable;
            }
            else if (prnm.Contains("100"))
            {
                ThirdPrintBook = secprbk;
                return ThirdPrintBook == null ? false : ThirdPrintBook.Enable;
            }
            else
            {
                // Any other name clears both helper slots, so later Edel pages are handled only by
                // this printer.
                SecondPrintBook = null;
                ThirdPrintBook = null;
                return false;
            }

        }
        #endregion

        #region "印刷部数・印刷ページ設定"
        //印刷部数をセットする
        public bool SetCopy(CBook cbk, int spg, int epg, int cpy)
        {
            // Assigned before the null check on purpose of the contract: a null book clears state
            // and returns false, leaving the range and copies unchanged.
            book = cbk;

            if (book == null)
            {
                return false;
            }

            //page数から、スタートページ、エンドページ設定

            StartPage = spg;

            // Range clamp example with MaxPage 10: spg 0, epg 50 gives 1..10; spg 12, epg 3 gives
            // StartPage 10, then EndPage 3 is raised to 10, printing only page 10.
            if (StartPage <= 0)
            {
                StartPage = 1;
            }

            if (StartPage > book.MaxPage())
            {
                StartPage = book.MaxPage();
            }

            EndPage = epg;

            if (EndPage > book.MaxPage())
            {
                EndPage = book.MaxPage();
            }

            //min、maxの再設定
            if (EndPage < StartPage)
            {
                EndPage = StartPage;
            }

            // Zero or negative copy counts become 1, so a print always runs at least once unless
            // Quit intervenes.
            copies = cpy;

            if (copies <= 0)
            {
                copies = 1;
            }

            // Recomputes PrintEdel from the book and printer, discarding any earlier SetPrintEdel
            // result, so SetPrintEdel must follow SetCopy to take effect.
            PrintEdel = book.Edel(null) == 0 ? false : PrintPage.Graph;

            return true;
        }
        #endregion

        #region "印刷タイプ・スタイル"
        //Edelに刻印を印刷するかどうかのフラグをセットする
        public bool SetPrintEdel(bool pedl, bool only)
        {
            // Each failed guard (printer without Graph, flag off, no book, book with no Edel
            // content) clears both flags and returns false.
            if (!PrintPage.Graph)
            {
                return PrintEdel = PrintEdelOnly = false;
            }

            if (!pedl)
            {
                return PrintEdel = PrintEdelOnly = false;
            }

            if (book == null)
            {
                return PrintEdel = PrintEdelOnly = false;
            }

            if (book.Edel(null) == 0)
            {
                return PrintEdel = PrintEdelOnly = false;
            }

            // PrintEdelOnly is changed only on this success path or cleared by the guards above.
            PrintEdelOnly = only;
            return PrintEdel = true;
        }


        /// <summary>
        /// set print style in EsaPaper property.
        /// </summary>
        /// <param name="stp">vaild value is style_DoubleSided, style_UnderSide,style_RightSide or style_Onseide</param>
        /// <returns>if printer class don't have enough functin for setting value, returns style_None</returns>
        public Style_Print SetPrintStyle(Style_Print stp)
        {
            // A double-sided request on a printer without double-sided support is stored as
            // OneSide; other styles are stored as given.
            if (stp == Style_Print.Style_DoubleSided)
            {
                EsaPaper.PrintStyle = PrintPage.DoubleSided ? stp : Style_Print.Style_OneSide;
            }
            else
            {
                EsaPaper.PrintStyle = stp;
            }

            return EsaPaper == null ? Style_Print.Style_None : EsaPaper.PrintStyle;
        }
        #endregion

        /// <summary>
        /// Forwards to the printer without touching EsaPaper.PrintStyle, so the loops' page
        /// stepping is unaffected.
        /// </summary>
        public Style_Print ChangePrintStyle(Style_Print stp)
        {
            return (PrintPage == null) ? Style_Print.Style_OneSide : PrintPage.ChangePrintStyle(stp);
        }

        #endregion
        #region "新プリンター関連チックオフ他まとめ"
        public bool Enable
        {
            get => PrintPage.Enable;
        }

        /// <summary>
        /// Closes this printer first, then each helper, which closes its own helpers in turn.
        /// </summary>
        public void Exit()
        {
            PrintPage.exit();
            SecondPrintBook?.Exit();
            ThirdPrintBook?.Exit();
        }

        /// <summary>
        /// 前回オープン時に失敗もしくは、シリアルポートを外されて
        /// 開かなかった場合も、印刷前に利用する
        /// </summary>
        /// <returns>正常終了時true</returns>
        public bool ReTry()
        {
            // When already enabled, this returns true without retrying the helpers; otherwise
            // helper results are ignored and only this printer's reopen result is returned.
            if (Enable)
            {
                return true;
            }
            else
            {
                _ = SecondPrintBook?.ReTry();
                _ = ThirdPrintBook?.ReTry();
                return PrintPage.SerialOpen();
            }
        }
        #endregion
        #region "印刷メッセージ（現在のバージョンでは、収容不要か）"
        /// <summary>
        /// 進捗状を教えてくれるデリゲートを登録します
        /// </summary>
        /// <param name="msg">　デリゲートに仮引数として渡されるのは、進捗状況のstring</param>
        public void SetMessage(Action<string> msg)
        {
            // Passing null turns off progress messages, since every message call checks for null
            // first.
            PrintMessage = msg;
        }
        #endregion
        #region "印刷命令"

        /// <summary>
        /// 印刷途中であっても、印刷停止命令を送る
        /// </summary>
        public void Quit()
        {
            // The flag is cleared before esa_onoff(0). The loops check it only before each page or
            // copy, so calls already under way for the current page still finish.
            PrintSw = false;
            PrintPage.esa_onoff(0);
        }

        //印刷命令
        public void Print()
        {
            PrintFromTop();
        }

        public void Print(List<int> lsint)
        {//ページにあるもの。
            PrintFromTop(lsint);
        }

        //先頭ページから最終ページへ、印刷部数印刷を行う
        private void PrintFromTop()
        {
            PrintSw = true;

            // 印刷部数を元に外側からループを制御する
            int ccount = 0;
            // Declared outside the loops so the abort message can report the page where printing
            // stopped.
            int i = StartPage;
            // With copies 3, ccount runs 1, 2, 3 and the fourth test fails; after a normal finish
            // ccount is copies + 1, and after an abort it is the copy that was under way.
            while (++ccount <= copies && PrintSw)
            {//まずは部数分繰り返して
                // Checked only at copy boundaries. A counter at 0 or below prints a test page and
                // resets the counter to CheckInterval, so the default starting counter of 0 puts a
                // test page before the first copy.
                if (CheckPrint && CheckCurrentCounter() <= 0)
                {//印字チェックする
                    PrintTestPage();
                    _ = ResetCounter();
                }


                i = StartPage;
                while (i <= EndPage && PrintSw)
                {//全ページ印刷

                    #region "表面・裏面印刷を制御するためのユーザー側ステップ"
                    // Double-sided and the one-side-of-pair styles advance 2 because EsaPaper
                    // receives pages i and i+1; OneSide advances by the page's PrintPagesOfType.
                    // DoubleSided with the range 1..5 visits i = 1, 3, 5.
                    int step = 1;
                    switch (EsaPaper.PrintStyle)
                    {
                        case Style_Print.Style_DoubleSided:
                            step = 2;
                            break;
                        case Style_Print.Style_RightSide:
                        case Style_Print.Style_UnderSide:
                            step = 2;
                            break;
                        case Style_Print.Style_OneSide:
                            step = book.NthPage(i).PrintPagesOfType;
                            break;
                        default:
                            step = 1;
                            break;
                    }
                    #endregion

                    // Two clones are always supplied; the printer's style decides whether the
                    // second is used.
                    EsaPaper.SetPrintPages(book.ClonePage(i), book.ClonePage(i + 1));


                    if (book.Edel(i, null))
                    {
                        // With no helpers, Edel pages get a graph print only when PrintEdel is
                        // set; otherwise only the braille print below runs.
                        if (SecondPrintBook == null && ThirdPrintBook == null)
                        {
                            if (PrintEdel)
                            {
                                _ = PrintPage.PrintGraphPaper(EsaPaper, true);
                            }
                        }
                        else if (SecondPrintBook != null && ThirdPrintBook == null)
                        {
                            // With only the second helper, this printer handles the graph print
                            // when PrintEdel is set; otherwise the second helper does.
                            if (PrintEdel)
                            {
                                _ = PrintPage.PrintGraphPaper(EsaPaper, true);
                            }
                            else
                            {
                                // The helper gets a full book clone but a one-page range and one
                                // copy, so its own loop prints just page i before this loop
                                // continues. Its PrintEdel is recomputed by its SetCopy.
                                _ = SecondPrintBook?.SetCopy(book.Clone(), i, i, 1);
                                SecondPrintBook?.Print();
                            }
                        }
                        else if (SecondPrintBook == null && ThirdPrintBook != null)
                        {
                            // Pages where Edel(i, "ura") is true go to the third helper whatever
                            // PrintEdel says; the rest follow the same PrintEdel choice as above.
                            if (book.Edel(i, "ura"))
                            {
                                _ = ThirdPrintBook?.SetCopy(book.Clone(), i, i, 1);
                                ThirdPrintBook?.Print();
                            }
                            else
                            {
                                if (PrintEdel)
                                {
                                    _ = PrintPage.PrintGraphPaper(EsaPaper, true);
                                }
                                else
                                {
                                    _ = ThirdPrintBook?.SetCopy(book.Clone(), i, i, 1);
                                    ThirdPrintBook?.Print();
                                }
                            }
                        }
                        else
                        {
                            // With both helpers, "ura" pages go to the third and the remaining
                            // Edel pages go to the second, unless PrintEdel keeps them on this
                            // printer.
                            if (book.Edel(i, "ura"))
                            {
                                _ = ThirdPrintBook?.SetCopy(book.Clone(), i, i, 1);
                                ThirdPrintBook?.Print();
                            }
                            else
                            {
                                if (PrintEdel)
                                {
                                    _ = PrintPage.PrintGraphPaper(EsaPaper, true);
                                }
                                else
                                {
                                    _ = SecondPrintBook?.SetCopy(book.Clone(), i, i, 1);
                                    SecondPrintBook?.Print();
                                }
                            }
                        }//現状で、撮影印刷プログラムによる印刷指示をユーザーに返したり、ユーザーからの指示を受け取る手段が用意されていない
                         //　このため、DOTAを印刷する場合　comannderからdot印刷を予約する必要がある。
                        ;
                    }
                    // Sent for every visited page, after any graph print or helper print for the
                    // same page.
                    _ = PrintPage.PrintBrlPaper(EsaPaper);

                    if (CheckPrint)
                    {
                        // Decremented per page iteration, not per copy. With interval 500 and 200
                        // iterations per copy, the counter goes 300, 100, -100, and the test page
                        // comes before copy 4.
                        _ = Counter();
                    }

                    if (PrintMessage != null)
                    {
                        PrintMessage($"{ccount}部、{StartPage}から{i}まで送信しました。");
                    }

                    i += step;
                }
            }

            // PrintSw is still true here only when no Quit arrived, which selects the finish or
            // abort message.
            if (PrintMessage != null)
            {
                if (PrintSw)
                {
                    PrintMessage($"{copies}部送信終了。");
                }
                else
                {
                    PrintMessage($"{ccount}部、{i}ページで中断されました。");
                }
            }

            // The closing test page is skipped after an abort, even if the counter has run out.
            if (PrintSw && CheckPrint && CheckCurrentCounter() <= 0)
            {//印字チェックする
                PrintTestPage();
                _ = ResetCounter();
            }

            PrintSw = false;

        }

        //先頭ページから最終ページへ、印刷部数印刷を行う
        private void PrintFromTop(List<int> lsint)
        {

            // An empty list returns before PrintSw, messages or test pages are touched.
            if (lsint.Count() < 1)
            {
                return;
            }

            int ccount = 0;

            PrintSw = true;

            while (++ccount <= copies && PrintSw)
            {
                if (CheckPrint && CheckCurrentCounter() <= 0)
                {//印字チェックする
                    PrintTestPage();
                    _ = ResetCounter();
                }

                // Starting at -1 with a pre-increment visits indices 0 through Count - 1.
                int i = -1;
                while (++i < lsint.Count() && PrintSw)
                {
                    // Entries are not deduplicated. Under DoubleSided, the list [5, 6] maps both
                    // entries to 5 and sends that pair twice.
                    StartPage = lsint.Skip(i).FirstOrDefault();

                    switch (EsaPaper.PrintStyle)
                    {
                        //片面印刷の場合、二ページ単位で印刷されていたら、１ページ目の印刷命令を読み込むように戻す
                        case Style_Print.Style_OneSide:
                            // Example: entry 4 where page 4 has PrintPagesOfType 1 and page 3 has
                            // 2 prints from page 3, so the pair 3/4 is sent together.
                            if (book.NthPage(StartPage).PrintPagesOfType == 1 &&
                                StartPage > 1 &&
                                book.NthPage(StartPage - 1).PrintPagesOfType == 2)
                            {
                                StartPage -= 1;
                            }
                            break;
                        // Example: entry 6 becomes 5, so the pair 5/6 is printed.
                        case Style_Print.Style_DoubleSided:
                            //偶数指定の場合、一つ戻して、奇数ページから印刷が始まるようにする
                            if (StartPage % 2 == 0)
                            {
                                StartPage -= 1;
                            }
                            break;
                        default:
                            break;
                    }

                    EsaPaper.SetPrintPages(book.ClonePage(StartPage), book.ClonePage(StartPage + 1));


                    // Same routing as the full-range loop, except that each helper also gets
                    // SetPrintEdel(true, …) after SetCopy, which overrides the value its SetCopy
                    // computed. The third helper's only-flag is true when book.Cell exceeds 32.
                    if (book.Edel(StartPage, null))
                    {
                        if (SecondPrintBook == null && ThirdPrintBook == null)
                        {
                            if (PrintEdel)
                            {
                                _ = PrintPage.PrintGraphPaper(EsaPaper, true);
                            }
                        }
                        else if (SecondPrintBook != null && ThirdPrintBook == null)
                        {
                            if (PrintEdel)
                            {
                                _ = PrintPage.PrintGraphPaper(EsaPaper, true);
                            }
                            else
                            {
                                _ = SecondPrintBook?.SetCopy(book.Clone(), StartPage, StartPage, 1);
                                _ = SecondPrintBook?.SetPrintEdel(true, false);
                                SecondPrintBook?.Print();
                            }
                        }
                        else if (SecondPrintBook == null && ThirdPrintBook != null)
                        {
                            if (book.Edel(StartPage, "ura"))
                            {
                                _ = ThirdPrintBook?.SetCopy(book.Clone(), StartPage, StartPage, 1);
                                _ = ThirdPrintBook?.SetPrintEdel(true, (book.Cell > 32));
                                ThirdPrintBook?.Print();
                            }
                            else
                            {
                                if (PrintEdel)
                                {
                                    _ = PrintPage.PrintGraphPaper(EsaPaper, true);
                                }
                                else
                                {
                                    _ = ThirdPrintBook?.SetCopy(book.Clone(), StartPage, StartPage, 1);
                                    _ = ThirdPrintBook?.SetPrintEdel(true, (book.Cell > 32));
                                    ThirdPrintBook?.Print();
                                }
                            }
                        }
                        else
                        {
                            if (book.Edel(StartPage, "ura"))
                            {
                                _ = ThirdPrintBook?.SetCopy(book.Clone(), StartPage, StartPage, 1);
                                _ = ThirdPrintBook?.SetPrintEdel(true, (book.Cell > 32));
                                ThirdPrintBook?.Print();
                            }
                            else
                            {
                                if (PrintEdel)
                                {
                                    _ = PrintPage.PrintGraphPaper(EsaPaper, true);
                                }
                                else
                                {
                                    _ = SecondPrintBook?.SetCopy(book.Clone(), StartPage, StartPage, 1);
                                    _ = SecondPrintBook?.SetPrintEdel(true, false);
                                    SecondPrintBook?.Print();
                                }
                            }
                        }//現状で、撮影印刷プログラムによる印刷指示をユーザーに返したり、ユーザーからの指示を受け取る手段が用意されていない
                         //　このため、DOTAを印刷する場合　comannderからdot印刷を予約する必要がある。

                    }
                    // Runs for every list entry, whether or not the page went to a helper.
                    _ = PrintPage.PrintBrlPaper(EsaPaper);

                    if (CheckPrint)
                    {
                        // Counts list entries per copy, feeding the same copy-boundary check as
                        // the full-range loop.
                        _ = Counter();
                    }

                    if (PrintMessage != null)
                    {
                        PrintMessage($"{StartPage}を{ccount}部送信しました。");
                    }
                }
            }

            // The abort message reports StartPage after the odd-page or previous-page adjustment,
            // not the raw list entry.
            if (PrintMessage != null)
            {
                if (PrintSw)
                {
                    PrintMessage("送信終了。");
                }
                else
                {
                    PrintMessage($"{StartPage}ページで中断されました。");
                }
            }

            //すべての印刷指示が終了し、印字確認のための一枚印刷が
            //禁止されていないので印刷する。
            if (PrintSw && CheckPrint && CheckCurrentCounter() <= 0)
            {//印字チェックする
                // Skipped after an abort, as in the full-range loop.
                PrintTestPage();
                _ = ResetCounter();
            }

            PrintSw = false;
        }
        #endregion
        #region "印字確認用テストページ印刷"

        /// <summary>
        /// Passes the string straight to the printer without using EsaPaper.
        /// </summary>
        public void PrintLn(string s)
        {
            PrintPage.Println(s);
        }

        /// <summary>
        /// Overwrites EsaPaper's page pair with the test pages; the loops set the pages again
        /// before their next print, so the order stays correct.
        /// </summary>
        private void PrintTestPage()
        {
            // The local book shadows the field; the field supplies only the size inside
            // GetTestBook.
            CBook book = GetTestBook();

            EsaPaper.SetPrintPages(book.NthPage(1), book.NthPage(2));

            _ = PrintPage.PrintBrlPaper(EsaPaper);
        }

        private CBook GetTestBook()
        {
            // Reads the field book, so a test page needs SetCopy to have stored a non-null book.
            int cell = book.Cell;
            int line = book.Line;

            CBook bk = new CBook(cell, line, 1);

            //'0'の列に当たると、一桁の場合見づらいので、再度表示値を取り直して微調整する。
            System.Text.RegularExpressions.Regex r1 = new System.Text.RegularExpressions.Regex("([ACDFH]|[^J#]J)$");

            //1行目、2点点全部
            int l = -1;
            string s = new string('=', cell);

            //残りプリンターで印刷するのは先頭から6行使う
            while (++l <= line - 4)
            {
                bk.SetLineString(1, l++, s);
            }

            //印刷日の表示

            System.DateTime n = System.DateTime.Now;

            //分の７列目のみの場合の対策
            string wrk = bk.NumberToNabccNumber(n.Minute);
            //分の7列目が9の場合の対策　追加で＠発生
            wrk += r1.Match(wrk).Success ? ",X0" : "X0";

            // The date and time rows combine NumberToNabccNumber output with fixed text fragments.
            s = "    " + bk.NumberToNabccNumber(n.Year) + "P0 "
                + bk.NumberToNabccNumber(n.Month) + "\"*N "
                + bk.NumberToNabccNumber(n.Day) + "LR";
            bk.SetLineString(1, l++, s);

            s = "    " + bk.NumberToNabccNumber(n.Hour) + "\"\\ " + wrk + " " + bk.NumberToNabccNumber(n.Second) + "^!3";

            bk.SetLineString(1, l++, s);

            //裏面印刷が可能な環境の表裏フォーマットを印刷する場合、２ページ目を印刷する

            if (EsaPaper.PrintStyle == Style_Print.Style_DoubleSided)
            {
                // A second page is added only for DoubleSided, matching the two pages
                // PrintTestPage passes to SetPrintPages.
                bk.AddPage();
                //１ページ目と同様に印刷
                l = 0;
                s = new string('=', cell);

                //残りプリンターで印刷するのは先頭から6行使う
                while (++l <= line - 5)
                {
                    bk.SetLineString(2, l++, s);
                }

                //２ページ目は三行準備

                n = System.DateTime.Now;

                //分の７列目のみの場合の対策
                wrk = bk.NumberToNabccNumber(n.Minute);
                //分の7列目が9の場合の対策　追加で＠発生
                wrk += r1.Match(wrk).Success ? ",X0" : "X0";

                s = "    " + bk.NumberToNabccNumber(n.Year) + "P0 "
                    + bk.NumberToNabccNumber(n.Month) + "\"*N "
                    + bk.NumberToNabccNumber(n.Day) + "LR";
                bk.SetLineString(2, l++, s);

                s = "    " + bk.NumberToNabccNumber(n.Hour) + "\"\\ " + wrk + " " + bk.NumberToNabccNumber(n.Second) + "^!3";

                bk.SetLineString(2, l++, s);

            }



            return bk;
        }

        #endregion
        #region "印字確認用ページ印刷制御"

        /// <summary>
        /// Defaults to false, so without SetCheckPrint or ChangeCheckPrint no test pages print and
        /// the counter is never decremented.
        /// </summary>
        public bool CheckPrint { get; private set; }

        /// <summary>
        /// The value ResetCounter restores after each test page; SetCheckPrint keeps it at 1 or
        /// more.
        /// </summary>
        public int CheckInterval { get; private set; } = 500;

        /// <summary>
        /// 印字確認用の用紙を印刷する間隔の制御を一時的に変更したい場合に、
        /// 実行前と同じフラグを返す。
        /// </summary>
        /// <param name="br">印字確認用の用紙を定期的に印刷したい場合はtrue</param>
        /// <returns>変更前のフラグ</returns>
        public bool ChangeCheckPrint(bool br)
        {
            // Changes only the flag; the interval and the counter keep their values, so restoring
            // the old flag resumes the same countdown.
            bool re = CheckPrint;
            CheckPrint = br;
            return re;
        }

        /// <summary>
        /// 現在の印字確認用の用紙を印刷する間隔　カウンタを 取得する。
        /// </summary>
        /// <returns>印字確認用の用紙を印刷する間隔　カウンタ</returns>
        public int CheckCurrentCounter()
        {
            return Check_Counter;
        }

        /// <summary>
        /// 印字確認用の用紙を印刷する間隔　カウンタを再設定して
        /// 変更後の値を返す
        /// </summary>
        /// <param name="cnt">印字確認用の用紙を印刷する間隔　カウンタ</param>
        /// <returns>変更後のカウンタ</returns>
        public int CheckCurrentCounter(int cnt)
        {
            // Negative values are stored as 0, so the next check at a copy boundary prints a test
            // page.
            Check_Counter = (cnt <= 0) ? 0 : cnt;
            return Check_Counter;
        }

        /// <summary>
        /// Counts down one per printed page; any value of 0 or below means a test page is due.
        /// </summary>
        int Check_Counter;

        //点字打ちごとに何部に１部確認用を出しますか？
        //打ち出し開始数とともに
        public bool SetCheckPrint(bool chk, int intvl = 500, int cur = 0)
        {
            CheckPrint = chk;
            // Example: intvl 0 or 1 becomes 1, so a test page comes due after every printed page,
            // checked at copy boundaries.
            CheckInterval = (intvl <= 1) ? 1 : intvl;
            // The default cur of 0 makes the first copy start with a test page when checking is
            // on.
            _ = CheckCurrentCounter(cur);

            return CheckPrint;
        }

        /// <summary>
        /// Can go below zero on long copies; every check uses &lt;= 0, so the overshoot still
        /// triggers.
        /// </summary>
        private int Counter() => --Check_Counter;
        private int ResetCounter() => Check_Counter = CheckInterval;
        #endregion

    }
}
