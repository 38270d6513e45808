/*
 * Holds one reserved print job: a file path, its book, a page range and a copy count, all set once
 * in the constructor and read-only afterwards. The cell value is read from the book on each
 * access, and the list line is rebuilt from the current values each time it is read.
 */
using System.IO;

using RalveTor;

namespace CPrinterBrailleU
{
    /// <summary>
    /// 印刷の予約（登録した点字ファイル）
    /// </summary>
    internal class CRecordFile
    {
        /// <summary>
        /// Only the bare file name, without its directory, appears in the list line.
        /// </summary>
        private string File_Name;

        internal CRecordFile(string fname, CBook book, int spg, int epg, int copy)
        {
            File_Name = fname;
            Book = book;
            StartPage = spg;
            EndPage = epg;
            Copy = copy;
        }

        internal CBook Book { get; private set; }
        internal int StartPage { get; private set; }
        internal int EndPage { get; private set; }
        internal int Copy { get; private set; }
        internal int Cell { get { return Book.Cell; } }

        // 一覧に表示する1行
        internal string InfoForList
        { get { return $"{Path.GetFileName(File_Name)} ({StartPage}～{EndPage}ページ, {Copy}部)"; } }
    }
}
