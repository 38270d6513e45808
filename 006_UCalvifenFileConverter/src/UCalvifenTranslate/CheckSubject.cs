/*
 * Internal contract for checking the translation mode: GetTranslateMode takes a list of strings
 * and the current CTranslateToKanaParameters and returns a bool paired with parameters, while
 * SetBook and SetPage pick the book and page.
 */
using RalveTor;
using System;
using System.Collections.Generic;

namespace UCalvifenTranslate
{
    internal interface CheckSubject
    /////////////////////////////
    // 点訳モードを調べるためのインターフェイス
    /////////////////////////////
    {
        Tuple<bool, CTranslateToKanaParameters> GetTranslateMode(List<string> ls, CTranslateToKanaParameters tpr);
        // 教科書のパラメータを得る

        void SetBook(CBook cbk, int curpg, CPage Editpg);
        // 外部か編集のかを切り替える

        void SetPage(int curpg, CPage Editpg);
        // ページを切り替える
    }
}
