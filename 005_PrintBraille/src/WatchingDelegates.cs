/*
 * Declares the callback signatures that let a watching component check print state, await printing
 * of a book's page list and report messages.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalveTor;

namespace CPrinterBrailleU
{
    // CWatchingFile に渡すデリゲート
    internal delegate bool PrintEnable();                                   // 印刷中なら true
    internal delegate Task PrintSubBook(CBook book, List<int> pages);       // 変更されたページを印刷する
    internal delegate void PrintMessageFromWatching(string msg);            // メッセージを表示する
}
