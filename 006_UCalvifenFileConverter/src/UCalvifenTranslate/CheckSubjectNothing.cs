/*
 * A subject check that checks nothing: GetTranslateMode always answers true with the parameters it
 * was given. SetBook stores the book, page number and edit page. SetPage replaces only the page
 * number and edit page and keeps the stored book.
 */
using System;
using System.Collections.Generic;

namespace UCalvifenTranslate
{
    /// <summary>
    /// 何も調べない主題の確認。
    /// 変換の設定はそのまま返す。
    /// </summary>
    public class CheckSubjectNothing : CheckNoSubject, CheckSubject
    {
        /// <summary>
        /// Book, CurrentPage and CurrentEditPage are set only through SetBook and SetPage.
        /// </summary>
        private RalveTor.CBook Book;
        private int CurrentPage;
        private RalveTor.CPage CurrentEditPage;

        /// <summary>
        /// 変換の設定を得る
        /// </summary>
        /// <param name="ls">文字列のリスト</param>
        /// <param name="tpr">変換の設定</param>
        /// <returns>常にtrueと,渡された設定</returns>
        public Tuple<bool, CTranslateToKanaParameters> GetTranslateMode(List<string> ls, CTranslateToKanaParameters tpr)
        {
            return Tuple.Create<bool, CTranslateToKanaParameters>(true, tpr);
        }

        public void SetBook(RalveTor.CBook cbk, int curpg, RalveTor.CPage Editpg)
        {
            Book = cbk;
            CurrentPage = curpg;
            CurrentEditPage = Editpg;
        }

        public void SetPage(int curpg, RalveTor.CPage Editpg)
        {
            CurrentPage = curpg;
            CurrentEditPage = Editpg;
        }
    }
}
