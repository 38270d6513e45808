/*
 * Handles keys in the word-wrapping overwrite mode, again with three classes splitting
 * Edit_OverWordWrapWrite into ordinary keys, backspace and carriage return. Inside the margins a
 * key overwrites the cell under the cursor. Once the cursor has reached RM, the last word of the
 * line is cut, the typed key is appended to it, and the result is written from the left position
 * of the next line. Backspace blanks the cell left of the cursor. Enter either just advances the
 * line or passes the text after the cursor to CMoveWordsUpDown_Down. The wrap decisions depend on
 * ForwardLine returning blank text, fetched from the NLine strategy picked by cpr.KindOfEditBook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalveTor;


namespace CWinktnEditdll
{
    // ベース 行編集（文字列上書き）
    class CEditBrlLineOverWordWrapWrite : CEditBrlLine_Base
    {
        /// <summary>
        /// 仕様通りの名前・修飾文字が対象となる
        /// </summary>
        /// <param name="act"></param>
        /// <returns></returns>
        internal override bool IsMyName(EditMode act, char cx)
        {
            if (act != EditMode.Edit_OverWordWrapWrite) return false;
            if (cx == '\b') return false;   // 逆鉤
            if (cx == '\r') return false;       // 改行

            return true;
        }


        // 1文字書き込む     ？記号は空白で返る
        internal override CPage EditChar(CBook cbk, CPage edpg, CCalvifenPram cpr, char cx, int sw = 0)
        {
            List<char> inlist;

            if (cpr.CurCl < cpr.RM)
            {
                // The column is saved before OverWriteInLine advances CurCl, so the test below
                // sees the column that was typed into.
                int cur = cpr.CurCl;
                OverWriteInLine(edpg, cpr, cx);

                #region

                // for one eye 追加   7月11日　追加　連続上書きで残った文字を先送りにする
                if (cx == ' ' && cur == cpr.RM - 1)
                {
                    // A space typed into the last column (RM-1) moves to the next line at once
                    // when ForwardLine is blank. Otherwise the cursor is left at RM, and the next
                    // key takes the wrap path below.
                    if (String.IsNullOrWhiteSpace(NLine.GetNLine(cpr.KindOfEditBook).ForwardLine(cbk, edpg, cpr)))
                    {
                        return NLine.GetNLine(cpr.KindOfEditBook).NextLine(cbk, edpg, cpr);
                    }
                }
                #endregion

                return edpg;
            }

            // 送れる文字列かないなら空白で次行
            if (String.IsNullOrWhiteSpace(NLine.GetNLine(cpr.KindOfEditBook).ForwardLine(cbk, edpg, cpr)))
            {

                // A space at the margin is not carried along; it only moves to the next line.
                if (cx == ' ')
                {
                    return NLine.GetNLine(cpr.KindOfEditBook).NextLine(cbk, edpg, cpr);
                }

                // With scrolling off and no line below the current one, the word cannot move, so
                // nothing changes and the key is dropped.
                if (cpr.Scroll == false && cpr.CurLn == edpg.BottomLine(cpr.CurLn) - 1)
                {
                    return edpg;
                }

                inlist = edpg.GetLineList(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);

                // 空白がないと折り返し文字列ができない
                if (!inlist.Contains(' '))
                {
                    // A line with no space has no word break, so no word can be moved.
                    return edpg;
                }

                // 行末空白は返さない
                if (inlist.LastIndexOf(' ') == inlist.IndexOf(inlist.First(c => c != ' ')) - 1)
                {
                    // Reached when the last space sits just before the first non-space, so the
                    // only spaces are leading indent. For example, "  ABC" has its last space at 1
                    // and its first letter at 2, which leaves no gap between words to break at.
                    return edpg;
                }

                // 最後の単語列を持ってくる
                List<char> words = LastBrlWordInLine(edpg, cpr);
                // LastBrlWordInLine has already blanked the word on this line. The typed key
                // becomes the last character of the moved word.
                words.Add(cx);     // 入力キーをくっつける

                edpg = NLine.GetNLine(cpr.KindOfEditBook).NextLine(cbk, edpg, cpr);

                // Kinds below Exam take the Plain left position. Unlike the other branches, later
                // kinds use their own kind, not Exam.
                cpr.CurCl = NLine.GetNLine(cpr.KindOfEditBook < CKindOfEditBook.Exam ? CKindOfEditBook.Plain : cpr.KindOfEditBook)
                                .LeftPosition(cbk, edpg, cpr);

                // 送られた文字を入力する
                foreach (char c in words)
                {
                    // Each OverWriteInLine advances CurCl, so the word is laid out left to right
                    // from the left position.
                    OverWriteInLine(edpg, cpr, c);
                }

                return edpg;
            }


            // When ForwardLine is not blank at or past RM, the page and cursor stay unchanged and
            // the typed key is dropped.
            return edpg;
        }

    }

    // ベース 行編集（文字列上書き） BackSpace
    class CEditBrlLineOverWordWrapWrite_Back : CEditBrlLine_Base
    {
        /// <summary>
        /// 仕様通りの名前・修飾文字が対象となる
        /// </summary>
        /// <param name="act"></param>
        /// <returns></returns>
        internal override bool IsMyName(EditMode act, char cx)
        {
            if (act != EditMode.Edit_OverWordWrapWrite) return false;

            return cx == '\b';   // 逆鉤
        }


        // 1文字書き込む  左に移動
        internal override CPage EditChar(CBook cbk, CPage edpg, CCalvifenPram cpr, char cx, int sw = 0)
        {
            // The result, the new column or -1 when out of range, is not used. The page is
            // returned either way.
            BackSpaceOverWriteInLine(edpg, cpr);

            return edpg;
        }
    }

    // ベース 行編集（行上書き） Enter
    class CEditBrlLineOverWordWrapWrite_Enter : CEditBrlLine_Base
    {
        /// <summary>
        /// 仕様通りの名前・修飾文字が対象となる
        /// </summary>
        /// <param name="act"></param>
        /// <returns></returns>
        internal override bool IsMyName(EditMode act, char cx)
        {
            if (act != EditMode.Edit_OverWordWrapWrite) return false;

            return cx == '\r';    // 改行
        }


        // 1文字書き込む  左に移動
        internal override CPage EditChar(CBook cbk, CPage edpg, CCalvifenPram cpr, char cx, int sw = 0)
        {
            // 罫線ソフトorぷれんと
            edpg.SetLineCR(cpr.CurLn, (sw == 1 ? true : false));

            // 自動あとはいつもと違うことしない
            if (cpr.CurLn < cpr.AutoPage)
            {
                // Lines above AutoPage skip every wrap check below and only advance.
                return NLine.GetNLine(cpr.KindOfEditBook).SimpleNextLine(cbk, edpg, cpr);
            }


            // カーソルは移動しても、１行に収める
            if (NLine.GetNLine(cpr.KindOfEditBook).CheckMoveToNextLine(cbk, edpg, cpr) == false)
            {
                // When CheckMoveToNextLine returns false, the cursor stays on this line and
                // nothing is carried.
                return edpg;
            }



            // 行末ならほかすことない
            if (cpr.CurCl >= cpr.RM - 1)     // (12月3日　常用漢が入ったため-1伴っている)
            {
                // At or past RM-1, at the left margin, or with only blanks after the cursor, there
                // is nothing to split, so each of these cases only advances the line.
                return NLine.GetNLine(cpr.KindOfEditBook < CKindOfEditBook.Exam ? CKindOfEditBook.Plain : CKindOfEditBook.Exam)
                    .SimpleNextLine(cbk, edpg, cpr);
            }

            // 行頭ならほかしようない
            if (cpr.CurCl == cpr.LM)
            {
                return NLine.GetNLine(cpr.KindOfEditBook < CKindOfEditBook.Exam ? CKindOfEditBook.Plain : CKindOfEditBook.Exam)
                    .SimpleNextLine(cbk, edpg, cpr);   // 罫線枠なら一歩とばす
            }

            // カレントから行末までの文字列を切りぬく　→　空白のみならほかすことない
            if (String.IsNullOrWhiteSpace(edpg.GetLineString(cpr.CurLn, cpr.CurCl, cpr.RM - cpr.CurCl)))
            {
                return NLine.GetNLine(cpr.KindOfEditBook < CKindOfEditBook.Exam ? CKindOfEditBook.Plain : cpr.KindOfEditBook)
                    .SimpleNextLine(cbk, edpg, cpr);   // 罫線枠なら一歩とばす
            }


            // 行の最後の単語を増やす
            edpg = new CMoveWordsUpDown_Down().Move(cbk, edpg, cpr);

            return edpg;
        }
    }
}
