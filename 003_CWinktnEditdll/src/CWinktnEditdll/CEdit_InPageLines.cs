/*
 * Implements page-wide edits on a book that apply to the current page and all later pages,
 * dispatched by edit action to the first handler that claims it. The handlers defined here check
 * the cursor, write the edited page back into the book, and work on the book through GetLineString
 * and SetLineString. They return a fresh clone of the current page, or the caller's page when the
 * request is rejected. Two kinds of work are defined here: copying a column range of line index 0
 * onto every later page, and renumbering the page number at the end of that line. Preface
 * renumbering goes through a second dispatcher whose variants differ only in the pattern used on
 * line index 1 to detect a new section prefix.
 */
using RalveTor;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CWinktnEditdll
{
    // ページ全体のセット、カーソル位置から、右端まで、セル挿入等あわせて７種類のページ全体の編集操作をとり決める処理
    public class CEditPageLineInBook
    {
        /// <summary>
        /// Ordered handler table: ActionInPageLines uses the first entry whose IsMyName accepts the
        /// action, so if two entries accepted the same action the later one would never run.
        /// </summary>
        CEditPageLineInBook_Base[] Factory = new CEditPageLineInBook_Base[]{
        // SYUUTEN;ページの行データに対し、カーソル位置（SYUUTEN）から、右端（１００マス）までのデータを消去して空行で埋める処理
        new CEditPageLineInBook_ClearFromCursorToEnd(),

        // SYUUTEN; ページの行データに対し、カーソル位置（SYUUTEN）から、右端（１００マス）までのデータを別のページにコピーする処理
        new CEditPageLineInBook_CopyFromCursorToEnd(),

        // SYUUTEN;　ページの行データに対し、FROM0（左端）から、カーソル位置（SYUUTEN）までのデータを消去して空行で埋める処理
        new CEditPageLineInBook_ClearFromTopToCursor(),

        // SYUUTEN; ページの行データに対し、FROM0（左端）から、カーソル位置（SYUUTEN）までのデータを別のページにコピーする処理
        new CEditPageLineInBook_CopyFromTopToCursor(),

        // SYUUTEN;ページの行データに対し、ローマ字・かなの点字が跨っている場合、カーソル位置（SYUUTEN）より右から、まとめて、右方向に第二引数（指定マス数+1）の分だけ移動し、空白をセットする処理
        new CEditPageLineInBook_InsertSpaces(),

        // SYUUTEN;　ページの行データに対し、第二引数（指定マス数+1）の分だけ左にシフトしてセットする処理
        new CEditPageLineInBook_ShiftLeftFromCursorToEnd(),

        // SYUUTEN; ページの行データに対し、第２引数（指定マス数+1）の分だけ右にシフトしてセットする処理
        new CEditPageLineInBook_ShiftRightFromCursorToEnd(),

        // ページ番号の再設定（連続ページ）
        new CEditPageLineInBook_ResetContinuousPage(),

        // ページ番号の再設定（前書きページ）
        new CEditPageLineInBook_ResetPageNumber()
        };

        public CPage ActionInPageLines(CCalvifenEditAction act, CBook cbk, CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            // With no matching handler f is null and the null-coalescing returns the caller's page
            // unchanged.
            CEditPageLineInBook_Base f = Factory.FirstOrDefault(c => c.IsMyName(act));
            return  f?.ActionInPageLines(cbk, cpg, cpr, cxn) ?? cpg;
        }
    }

    // ページ全体のセット、カーソル位置から、右端まで、セル挿入等あわせて７種類のページ全体の編集操作処理の内親
    internal abstract class CEditPageLineInBook_Base
    {
        internal abstract bool IsMyName(CCalvifenEditAction act);
        internal abstract CPage ActionInPageLines(CBook cbk, CPage cpg, CCalvifenPram cpr, int cxn = 0);
        /// <summary>
        /// Rebuilds the string as the first sx characters, then cntx spaces, then the tail after
        /// sx+cntx, so "abcdef", 2, 3 gives "ab   f". Null or empty input yields null, and sx at or
        /// past the end returns the input. When sx+cntx runs past the end all cntx spaces are still
        /// added, so "abc", 1, 5 yields six characters.
        /// </summary>
        protected string ReplaceSpaces(string str, int sx, int cntx) // 文字列の指定位置から指定数の文字を空白に置き換える処理
        {
            if (string.IsNullOrEmpty(str)) return null;
            if (cntx <= 0) return str;
            if (sx >= str.Length) return str;
            List<char> pgch = new List<char>();
            pgch.AddRange(str.Take(sx));
            pgch.AddRange(Enumerable.Repeat(' ', cntx));
            pgch.AddRange(str.Skip(sx + cntx));
            return new string(pgch.ToArray());
        }
        /// <summary>
        /// Unlike ReplaceSpaces, sx may equal the length, which appends the spaces; the result
        /// grows by cntx, e.g. "abc", 1, 2 gives "a  bc".
        /// </summary>
        protected string InsertSpaces(string str, int sx, int cntx)// 文字列の指定位置から指定数の空白を挿入する処理
        {
            if (string.IsNullOrEmpty(str)) return null;
            if (cntx <= 0) return str;
            if (sx > str.Length) return str;
            List<char> pgch = new List<char>();
            pgch.AddRange(str.Take(sx));
            pgch.AddRange(Enumerable.Repeat(' ', cntx));
            pgch.AddRange(str.Skip(sx));
            return new string(pgch.ToArray());
        }
        /// <summary>
        /// Keeps the first sx characters and the tail after sx+cntx, so "abcdef", 2, 3 gives "abf";
        /// a start beyond the length returns null here where the two helpers above return the
        /// input.
        /// </summary>
        protected string DeleteChars(string str, int sx, int cntx)// 文字列の指定位置から指定数の文字数を削除する処理
        {
            if (string.IsNullOrEmpty(str)) return null;
            if (cntx <= 0) return str;
            if (sx > str.Length) return null;
            List<char> pgch = new List<char>();
            pgch.AddRange(str.Take(sx));
            pgch.AddRange(str.Skip(sx + cntx));
            return new string(pgch.ToArray());
        }
        /// <summary>
        /// Calls PageReverse(i, true) for each page from the current one to the end whose
        /// continuous-page match contains ";L". Renumbering rebuilds that text from scratch and
        /// re-emits ";L" only where PageReverse reports it, so this has to run before the rewrite.
        /// </summary>
        protected void SetReversePageFromL(CBook cbk, CCalvifenPram cpr)
        {
            // Starts one below CurPg because the loop pre-increments, so the current page is
            // checked too; the scan ends when GetLineString returns null.
            int i = cpr.CurPg - 1;
            string s;
            while ((s = cbk.GetLineString(++i, 0)) != null)
            {
                Match match = Stops.RgxContinuousPage.Match(s);
                if (match.Success)
                {
                    if (match.Value.Contains(";L")) cbk.PageReverse(i, true);
                }
            }
        }
        /// <summary>
        /// Source of the continuous-page pattern used by SetReversePageFromL and the continuous
        /// renumbering.
        /// </summary>
        protected CCheckStopping Stops = new CCheckStopping();
    }
}

namespace CWinktnEditdll
{
    // ページ番号の再設定（連続ページ）編集操作
    internal class CEditPageLineInBook_ResetContinuousPage : CEditPageLineInBook_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ResetContinuousPage) return false;
            return true;
        }
        internal override CPage ActionInPageLines(CBook cbk, CPage cpg, CCalvifenPram cpr, int cxn = 0)  
        { // 連続ページ番号の再設定をします（事前にカーソルを点字ページの任意の位置にしてください）
            // An out-of-range page or column returns the caller's page without touching the book.
            if (cpr.CurPg < 1 || cpr.CurPg > cbk.MaxPage()) return cpg;
            if (cpr.CurCl < 0 || cpr.CurCl >= cpr.Cell) return cpg;
            // The edited page is written back first so the book reads below, and the clone
            // returned at the end, see its current content.
            cbk.CopyPage(cpr.CurPg, cpg);

            CCalvifenPram cprx = cpr.Clone();
            SetReversePageFromL(cbk, cprx);

            string s = cbk.GetLineString(cprx.CurPg, 0);
            Match match = Stops.RgxContinuousPage.Match(s);
            if (!match.Success) return cpg;
            // The match must start and end with the same character; that character is reused as
            // both delimiters of every rewritten number.
            if (match.Value.FirstOrDefault() != match.Value.LastOrDefault()) return cpg;

            char fchar = match.Value.FirstOrDefault();
            // The start value is parsed from the first '#' of the match onward, and ix is the
            // column where the match starts; later pages get number+1, number+2 and so on, written
            // from that same column.
            int number = cbk.NabccNumberToNumber(match.Value.Substring(match.Value.IndexOf('#')));
            int ix = match.Index;
            List<char> pgch = new List<char>();
            while ((s = cbk.GetLineString(++cprx.CurPg, 0)) != null)
            {
                match = Stops.RgxContinuousPage.Match(s);
                // ex is where this page's old match ends, or 0 without one. Padding to ex blanks
                // leftovers of a longer old number, and the original line is copied back from the
                // new length onward. E.g. an old match ending at column 40 and a new one ending at
                // 38: columns 38 and 39 become spaces and the text from 40 is kept.
                int ex = match.Success ? match.Index + match.Value.Length : 0;
                // Reads the flag set by SetReversePageFromL, so ";L" survives the rewrite.
                bool r = cbk.PageReverse(cprx.CurPg);
                pgch.Clear();
                pgch.AddRange(s.Take(ix));
                pgch.Add(fchar);
                pgch.AddRange(cbk.NumberToNabccNumber(++number, 0));
                if (r) pgch.AddRange(";L");
                pgch.Add(fchar);
                while (pgch.Count() < ex) pgch.Add(' ');
                pgch.AddRange(s.Skip(pgch.Count()));
                cbk.SetLineString(cprx.CurPg, 0, new string(pgch.ToArray()));
            }
            // Only later pages are rewritten; the current page comes back as a fresh clone from
            // the book.
            return cbk.ClonePage(cpr.CurPg);
        }

    }
}

namespace CWinktnEditdll
{
    // ページ番号の再設定（前書きページ）のパターン選択
    internal class CResetPageNumber
    {
        CResetPageNumberBase[] Factory = new CResetPageNumberBase[]{

            // ページ番号の再設定（前書きページ）
            new CResetPageNumber_NormalOrUnderPage(),

            // ページ番号の再設定（もんだいページ）５行目から
            new CResetPageNumber_SimpleFromFive(),

            // ページ番号の再設定（ＴＢ・もんだいページ）５行目から
            new CResetPageNumber_ToiFromFive(),

            // ページ番号の再設定（もんだいページ）５行目から
            new CResetPageNumber_MondaiFromFive()
        };
        /// <summary>
        /// Returns cpg when no variant claims tp; TypeOfResetPageNumber.None matches none of the
        /// four entries, so it falls through here.
        /// </summary>
        internal CPage ResetPageNumber(TypeOfResetPageNumber tp, CBook cbk, CPage cpg, CCalvifenPram cpr)
        {
            CResetPageNumberBase f = Factory.FirstOrDefault(c => c.IsMyName(tp));
            return f?.ResetNumbers(cbk, cpg, cpr) ?? cpg;
        }
    }
}

namespace CWinktnEditdll
{
    // ページ番号の再設定（前書きページ）の内親

    internal abstract class CResetPageNumberBase
    {
        internal abstract bool IsMyName(TypeOfResetPageNumber tp);

        /// <summary>
        /// Renumbers line index 0 of every page after the current one, taking the start value, its
        /// column and its form from the current page's trailing number. Each later page keeps its
        /// own text before the cursor column and takes the current page's text from the cursor up
        /// to the prefix column. The prefix sn and the next number follow, padded with spaces to
        /// cbk.Cell.
        /// </summary>
        internal virtual CPage ResetNumbers(CBook cbk, CPage cpg, CCalvifenPram cpr, string rs = null) 
        { // ページ番号の再設定をします（事前にカーソルを点字ページの任意の位置にしてください）
            CCalvifenPram cprx = cpr.Clone();
            string all = cbk.GetLineString(cprx.CurPg, 0);
            Match match1 = RgxFirstPage.Match(all);
            if (!match1.Success) return cpg;
            string temp = all;
            // A digit sorts below 'A', so "#12  " ends in '2' and selects the under-number
            // converters; a trailing letter selects the plain ones.
            bool alpha = (match1.Value.LastOrDefault(c => c!=' ') < 'A')? false: true;
            int number = alpha ? cbk.NabccNumberToNumber(match1.Value.Substring(match1.Value.IndexOf('#'))) : cbk.NabccUnderNumberToNumber(match1.Value.Substring(match1.Value.IndexOf('#')));
            int ix = match1.Index;

            Match match2 = ProblemPageRgx.Match(all);
            // sn is written between the header and the number: three spaces when a section pattern
            // is given, empty otherwise. When the line ends in a two-part number such as "#B-#C",
            // sn is the part before the last '#', here "#B-".
            string sn = "   ";
            if (string.IsNullOrEmpty(rs)) sn = string.Empty;
            if(match2.Success)
            {
                sn = match2.Value.Substring(0, match2.Value.LastIndexOf('#'));
            }
            // ixx is the column where sn starts, so the number keeps its old column; e.g. ix 34
            // with sn "#B-" gives 31.
            int ixx = ix - sn.Length; // 開始位置;

            Regex rx = !string.IsNullOrEmpty(rs) ? new Regex(rs) : null;

            
            List<char> pgch = new List<char>();
            while ((all = cbk.GetLineString(++cprx.CurPg, 0)) != null)
            {
                if (rx != null)
                {
                    // With a section pattern, line index 1 of each page is tested. A hit starts a
                    // new section: sn becomes the match text from its first '#' up to the next
                    // space, and the count restarts so that page gets 1 in the plain form.
                    string line = cbk.GetLineString(cprx.CurPg, 1);
                    Match match = rx.Match(line);
                    if (match.Success)
                    {
                        sn = (match.Value.Contains('#'))? new string(match.Value.SkipWhile(c=>c!='#').TakeWhile(d=>d!=' ').ToArray()) : new string(match.Value.SkipWhile(c => c != ';').TakeWhile(d => d != ' ').ToArray())+"-";
                        number = 0;
                        alpha = true;
                    }
                }

                pgch.Clear();
                // With the cursor at or before ixx, columns CurCl to ixx-1 come from the starting
                // page, so a cursor at 0 copies its whole header onto each page. Past ixx, the
                // page's own first ixx characters are kept.
                if (cprx.CurCl <= ixx)
                {
                    pgch.AddRange(all.Take(cprx.CurCl));
                    pgch.AddRange(temp.Skip(cprx.CurCl).Take(ixx - cprx.CurCl));
                }
                else pgch.AddRange(all.Take(ixx));
                pgch.AddRange(sn);
                pgch.AddRange(alpha ? cbk.NumberToNabccNumber(++number, 0) : cbk.NumberToNabccUnderNumber(++number));
                
                while (pgch.Count() < cbk.Cell )pgch.Add(' ');
                // Everything after the number becomes spaces up to cbk.Cell, since both patterns
                // anchor the number at the line end.
                cbk.SetLineString(cprx.CurPg, 0, new string(pgch.ToArray()));
            }
            return cbk.ClonePage(cpr.CurPg);
        }

        /// <summary>
        /// Trailing page number: '#' then one to four letters A to J or one to three digits, then
        /// optional whitespace at the line end.
        /// </summary>
        protected Regex RgxFirstPage = new Regex("#(?:[A-J]{1,4}|[0-9]{1,3})\\s*$");

        /// <summary>
        /// Two-part trailing number; the part before its last '#' becomes the prefix sn.
        /// </summary>
        protected Regex ProblemPageRgx = new Regex("#[A-J]{1,3}-#[A-J]{1,4}\\s*$");
    }
}

namespace CWinktnEditdll
{
    // ページ番号の再設定（前書きページ）の通常
    internal class CResetPageNumber_NormalOrUnderPage : CResetPageNumberBase
    {
        
        internal override bool IsMyName(TypeOfResetPageNumber tp)
        {
            return (tp == TypeOfResetPageNumber.NormalOrUnder);
        }

        internal override CPage ResetNumbers(CBook cbk, CPage cpg, CCalvifenPram cpr, string rs = null)
        {
            // Passes no section pattern, so sn stays empty unless the current page ends in a
            // two-part number, and no section restart happens.
            return base.ResetNumbers(cbk, cpg, cpr);
        }
    }
}

namespace CWinktnEditdll
{
    // ページ番号の再設定（中学教科書もんだいページ）５行目から
    internal class CResetPageNumber_SimpleFromFive : CResetPageNumberBase
    {
        internal override bool IsMyName(TypeOfResetPageNumber tp)
        {
            return (tp == TypeOfResetPageNumber.SimpleFromfive);
        }
        internal override CPage ResetNumbers(CBook cbk, CPage cpg, CCalvifenPram cpr, string rs = null)
        {
            return base.ResetNumbers(cbk, cpg, cpr, "\\s{4}(;,{0,1}[A-Z]){0,1}#[A-J]{1,4}\\s{2,}");
        }
    }
}
namespace CWinktnEditdll
{
    // ページ番号の再設定（英検ＴＢもんだいページ）５行目から

    internal class CResetPageNumber_ToiFromFive : CResetPageNumberBase
    {
        

        internal override bool IsMyName(TypeOfResetPageNumber tp)
        {
            return (tp == TypeOfResetPageNumber.ToiFromFive);
        }
        internal override CPage ResetNumbers(CBook cbk, CPage cpg, CCalvifenPram cpr, string rs = null)
        {
            return base.ResetNumbers(cbk, cpg, cpr, "\\s{4}TB[\\-\\s]#[A-J]{1,3}\\s{2,}");
        }
    }
}
namespace CWinktnEditdll
{
    // ページ番号の再設定（英検もんだいページ）５行目から

    internal class CResetPageNumber_MondaiFromFive : CResetPageNumberBase
    {

        internal override bool IsMyName(TypeOfResetPageNumber tp)
        {
            if (tp != TypeOfResetPageNumber.mondaiFromFive) return false;
            return true;
        }
        internal override CPage ResetNumbers(CBook cbk, CPage cpg, CCalvifenPram cpr, string rs = null)
        {
            return base.ResetNumbers(cbk, cpg, cpr, "\\s{4}\\)0\"OB[\\-\\s]#[A-J]{1,3}\\s{2,}");
        }
    }
}

namespace CWinktnEditdll
{
    // ページ番号の再設定（前書きページ）
    internal class CEditPageLineInBook_ResetPageNumber : CEditPageLineInBook_Base
    {
        

        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return (act == CCalvifenEditAction.ResetPageNumber);
        }
        internal override CPage ActionInPageLines(CBook cbk, CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            // Same checks and write-back as the continuous renumbering; when GetTypeOfResetPage
            // yields None no variant matches, and the caller's page is returned with no page
            // renumbered.
            if (cpr.CurPg < 1 || cpr.CurPg > cbk.MaxPage()) return cpg;
            if (cpr.CurCl < 0 || cpr.CurCl >= cpr.Cell) return cpg;
            cbk.CopyPage(cpr.CurPg, cpg);

            return new CResetPageNumber().ResetPageNumber(GetTypeOfResetPage(cbk, cpr), cbk, cpg, cpr);
        }

        Regex RgxFirstPage = new Regex("#([A-J]{1,4}|[0-9]{1,3})\\s*$");
        /// <summary>
        /// The second pattern is the two-part form whose second part is exactly "#A"; it marks the
        /// first page of a section in the backward walk.
        /// </summary>
        Regex RgxFirstProblemPage = new Regex("(;,{0,1}[A-Z]){0,1}#[A-J]{1,3}-#[A-J]{1,3}\\s*$");
        Regex RgxFirstProblemPage_1 = new Regex("#[A-J]{1,3}-#A\\s*$");
        Regex RgxProblemNormal = new Regex("\\s{4}(;,{0,1}[A-Z]){0,1}#[A-J]{1,4}\\s{2,}");
        Regex RgxProblemToi = new Regex("\\s{4}TB[\\-\\s]#[A-J]{1,4}\\s{2,}");
        Regex RgxProblemMondai = new Regex("\\s{4}\\)0\"OB[\\-\\s]#[A-J]{1,4}\\s{2,}");
        /// <summary>
        /// Returns None when line index 0 has no trailing number, and NormalOrUnder for book kinds
        /// ordered before Exam. If the current page is not in a two-part-numbered section, the
        /// first later page whose line index 1 matches a section pattern decides. Otherwise the
        /// walk goes back to the page ending in "-#A" and tests its line index 1. The Normal
        /// pattern is tried first, so it wins on a line fitting several.
        /// </summary>
        private TypeOfResetPageNumber GetTypeOfResetPage(CBook cbk, CCalvifenPram cpr)
        {
            string s = cbk.GetLineString(cpr.CurPg, 0);
            if (!RgxFirstPage.Match(s).Success) return TypeOfResetPageNumber.None;
            if (cpr.KindOfEditBook < CKindOfEditBook.Exam) return TypeOfResetPageNumber.NormalOrUnder;

            int i = cpr.CurPg;
            if (!RgxFirstProblemPage.Match(s).Success)
            {
                while ((++i <= cbk.MaxPage()))
                {
                    s = cbk.GetLineString(i, 1);
                    if (RgxProblemNormal.Match(s).Success) return TypeOfResetPageNumber.SimpleFromfive;
                    if (RgxProblemToi.Match(s).Success) return TypeOfResetPageNumber.ToiFromFive;
                    if (RgxProblemMondai.Match(s).Success) return TypeOfResetPageNumber.mondaiFromFive;
                }
                return TypeOfResetPageNumber.NormalOrUnder;
            }

            // The walk stops at page 1; i reaching 0 means no section start was found, giving
            // NormalOrUnder.
            while (!RgxFirstProblemPage_1.Match(cbk.GetLineString(i, 0)).Success)
            {
                if (--i < 1) break;
            }
            if (i > 0)
            {
                s = cbk.GetLineString(i, 1);
                if (RgxProblemNormal.Match(s).Success) return TypeOfResetPageNumber.SimpleFromfive;
                if (RgxProblemToi.Match(s).Success) return TypeOfResetPageNumber.ToiFromFive;
                if (RgxProblemMondai.Match(s).Success) return TypeOfResetPageNumber.mondaiFromFive;
            }
            return TypeOfResetPageNumber.NormalOrUnder;

        }

    }
}
namespace CWinktnEditdll
{
    // ページの行データに対し。カーソル位置より右から指定数分だけ別のページにコピー
    internal class CEditPageLineInBook_CopyFromCursorToEnd : CEditPageLineInBook_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.CopyFromCursorToEndInPageLines) return false;
            return true;
        }

        internal override CPage ActionInPageLines(CBook cbk, CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            if (cpr.CurPg < 1 || cpr.CurPg > cbk.MaxPage()) return cpg;
            // The cursor must lie within [LM, RM) and inside the line width.
            if (cpr.CurCl < cpr.LM || cpr.CurCl >= cpr.RM) return cpg;
            if (cpr.CurCl >= cpr.Cell) return cpg;
            cbk.CopyPage(cpr.CurPg, cpg);

            CCalvifenPram cprx = cpr.Clone();
            // Takes RM - CurCl cells from the cursor on line index 0, e.g. CurCl 10 and RM 38 copy
            // 28 cells. They are written at the same columns on every later page until
            // GetLineString returns null.
            string s = cbk.GetLineString(cprx.CurPg, 0, cprx.CurCl, cprx.RM - cprx.CurCl);
            while (cbk.GetLineString(++cprx.CurPg, 0) != null)
                cbk.SetLineString(cprx.CurPg, 0, s, cprx.CurCl, cprx.RM - cprx.CurCl);


            // Results go into the caller's cpr, not the clone. After the loop cprx.CurPg is one
            // past the last page, so IResult is the last page number times 100, e.g. 1200 for a
            // 12-page book.
            cpr.IChar = 'p';
            cpr.IResult = (cprx.CurPg - 1) * 100;


            return cbk.ClonePage(cpr.CurPg);
        }
    }
}


namespace CWinktnEditdll
{
    // ページの行データに対し。0より右からカーソル位置より、指定数分だけ別のページにコピー
    internal class CEditPageLineInBook_CopyFromTopToCursor : CEditPageLineInBook_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.CopyFromTopToCursorInPageLines) return false;
            return true;
        }


        internal override CPage ActionInPageLines(CBook cbk, CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            if (cpr.CurPg < 1 || cpr.CurPg > cbk.MaxPage()) return cpg;
            if (cpr.CurCl < cpr.LM || cpr.CurCl >= cpr.RM) return cpg;
            if (cpr.CurCl >= cpr.Cell) return cpg;
            cbk.CopyPage(cpr.CurPg, cpg);

            CCalvifenPram cprx = cpr.Clone();
            // Copies CurCl - LM + 1 cells, cursor column included; e.g. LM 2 and CurCl 9 copy
            // columns 2 to 9, eight cells, onto every later page.
            string s = cbk.GetLineString(cprx.CurPg, 0, cprx.LM, cprx.CurCl - cprx.LM + 1);
            while (cbk.GetLineString(++cprx.CurPg, 0) != null)
                cbk.SetLineString(cprx.CurPg, 0, s, cprx.LM, cprx.CurCl - cprx.LM + 1);


            // Same result values as the copy from the cursor to the right margin.
            cpr.IChar = 'p';
            cpr.IResult =(cprx.CurPg - 1) * 100;


            return cbk.ClonePage(cpr.CurPg);
        }
    }
}
