/*
 * Moves the editing cursor and the edit page through a book of fixed-width text pages, with one
 * small class for each editing action. Each subclass answers IsMyName for one CCalvifenEditAction
 * and does its move in JumpInBook by changing the shared CCalvifenPram position (CurPg, CurLn,
 * CurCl, LM, RM) and returning the page to edit. Page-changing actions first write the edited page
 * back with CopyPage, then load the target as a single or doubled page and pass it through
 * SetFromPage. The base class also keeps a static stack of packed positions. Its SetPLC helpers
 * turn a page/line reference found in the text into a target position and push both the current
 * position and that target, so PopPLC can restore them later.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、頁を移動する作業の部品です
	/// </summary>
	internal abstract class CJumpInBook_Base
	{
		/// <summary>
		/// Decides where a problem's run of pages ends; ProblemLastPage and SetPLCFromSymbol
		/// consult it.
		/// </summary>
		protected CCheckStopping Stops = new CCheckStopping();
		protected Regex SymbolsOfUnderlineRgx = new Regex("(\\*\\]0|\"!3\\]0)(\"X){0,1}\\s(7{0,1}(#[A-J]{1,3}|;,{0,2}[A-Z]{1,5})4{0,1}7{0,1}|7\\S4{0,1}7|\\S4)");
																	private Regex RgxFirstPageOfProblem = new Regex("#[A-J]{1,3}-#A\\s*$");
		/// <summary>
		/// The leading group is optional. SetPLCFromPageLine checks whether the match contains 'O'
		/// to tell whether the group matched, because the letters after ;L# are limited to A–J.
		/// </summary>
		private Regex RgxLine = new Regex("(\\\\O\\s){0,1};L#[A-J]{1,2}");
		/// <summary>
		/// Same reference as RgxLine but with the prefix required, so a match always means the line
		/// is counted from the bottom.
		/// </summary>
		private Regex RgxLineFromBottom = new Regex("\\\\O\\s;L#[A-J]{1,2}");
		/// <summary>
		/// Static, so every instance of every subclass shares one stack. Cursor entries are packed
		/// as page*10000 + line*100 + column and screen entries as page*100 + line, so each line
		/// and column must stay below 100 to decode back correctly.
		/// </summary>
		private static Stack<int> StackPLC = new Stack<int>();

		protected CSearchWord CalvifenSearchWord = new CSearchWord();

		/// <summary>
		/// 自分の名前かどうかを判定します
		/// </summary>
		/// <param name="act">CWinktnEdit_KindOfJumpでの指定</param>
		/// <returns>自分の名前ならtrueを返す</returns>
		internal abstract bool IsMyName(CCalvifenEditAction act);
		/// <summary>
		/// 実装 指定された場所に移動します
		/// </summary>
		/// <param name="cbk">Book形式の当該データ</param>
		/// <param name="cpg">移動先の当該データ</param>
		/// <param name="cpr">起動の条件設定</param>
		/// <returns>移動後のPage</returns>
		internal abstract RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0);
		/// <summary>
		/// Default does nothing and returns the page unchanged; subclasses that search override it.
		/// </summary>
		internal virtual RalveTor.CPage SearchWord(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, string swd)
		{
			return cpg;
		}

		/// <summary>
		/// cpgがMergeのときは切り離して cprの当該頁に置き、戻り値にその頁から生成したSingleのページを返す。
		/// そうでないときはcpgをそのまま返す
		/// </summary>
		/// <param name="cbk"></param>
		/// <param name="cpg"></param>
		/// <param name="cpr"></param>
		/// <returns></returns>
		protected RalveTor.CPage ToSinglePage(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr)
		{
			// Only a doubled page is split; a page in any other mode passes through untouched.
			if (cpg.PgMode == RalveTor.PageMode.Page_Normal_Double)
			{
				// The merged page is first written back to the book at CurPg, so edits are not
				// lost when the page is reloaded as a single page.
				cbk.CopyPage(cpr.CurPg, cpg);
				cpg = cbk.ClonePage(cpr.CurPg);
				return cpr.SetFromPage(cpg, 0);
			}
			return cpg;
		}
		/// <summary>
		/// 現在の作業位置を保存し、別のページへのジャンプの用意をする
		/// </summary>
		/// <param name="cpr">CWinktnEditのメインクラスの引数</param>
		protected void PushPLC(CCalvifenPram cpr)
		{
			StackPLC.Push(cpr.CurPg * 10000 + cpr.CurLn * 100 + cpr.CurCl);
			StackPLC.Push(cpr.ScreenPram.TopPg * 100 + cpr.ScreenPram.TopLn);
			StackPLC.Push(cpr.ScreenPram.ScreenPg * 100 + cpr.ScreenPram.ScreenLn);
		}
		/// <summary>
		/// 保存しておいた現在の作業位置に戻る
		/// </summary>
		/// <param name="cpr">CWinktnEditのメインクラスの引数 </param>
		/// <returns></returns>
		protected bool PopPLC(CCalvifenPram cpr)
		{
			// All three entries must be present; otherwise nothing is changed and false is
			// returned.
			if (StackPLC.Count() < 3)
			{
				return false;
			}
			// Entries come off in reverse of PushPLC: screen first, then top of view, then cursor.
			int sd = StackPLC.Pop();
			cpr.ScreenPram.ScreenPg = sd / 100;
			cpr.ScreenPram.ScreenLn = sd % 100;
			sd = StackPLC.Pop();
			cpr.ScreenPram.TopPg = sd / 100;
			cpr.ScreenPram.TopLn = sd % 100;
			int ad = StackPLC.Pop();
			cpr.CurPg = ad / 10000;
			cpr.CurLn = (ad % 10000) / 100;
			cpr.CurCl = ad % 100;
			return true;
		}
		/// <summary>
		/// 作業位置だけを飛ばす
		/// </summary>
		/// <param name="cpr"></param>
		/// <returns></returns>
		protected bool PopPLCOnly(CCalvifenPram cpr)
		{
			// Pops a single int and decodes it as a packed cursor position. GetPosition* push one
			// search result just before calling this.
			if (StackPLC.Count() < 1)
			{
				return false;
			}
			int ad = StackPLC.Pop();
			cpr.CurPg = ad / 10000;
			cpr.CurLn = (ad % 10000) / 100;
			cpr.CurCl = ad % 100;
			return true;
		}
		/// <summary>
		/// 問題文の開始頁を見つける
		/// </summary>
		/// <param name="cbk"></param>
		/// <param name="cpr"></param>
		/// <returns></returns>
		protected int ProblemFirstPage(RalveTor.CBook cbk, CCalvifenPram cpr)
		{
			// Starts at CurPg+1 so that the first pre-decrement tests CurPg itself, then walks
			// back to page 1. If no page matches, the loop ends with i = 0, which callers treat as
			// failure (x < 1).
			int i = cpr.CurPg + 1;
			for (; (i = i - 1) >= 1;)
			{
				if (RgxFirstPageOfProblem.Match(cbk.GetLineString(i, 0)).Success)
				{
					return i;
				}
			}
			return i;
		}
		/// <summary>
		/// 問題文の終了ページを見つける 
		/// </summary>
		/// <param name="cbk"></param>
		/// <param name="cpr"></param>
		/// <returns></returns>
		protected int ProblemLastPage(RalveTor.CBook cbk, CCalvifenPram cpr)
		{
			int i = cpr.CurPg;
			for (int m = cbk.MaxPage(); i <= m; i++)
			{
				if (!Stops.CheckPageLine(cbk.GetLineString(i, 0), cbk.GetLineString(i + 1, 0)))
				{
					return i;
				}
			}
			return i;
		}
		/// <summary>
		/// 有効な最終行を求める
		/// </summary>
		/// <param name="cpg">指定のページ</param>
		/// <param name="cpr">引数</param>
		/// <returns>行番号+1</returns>
		protected int LastLineInPage(RalveTor.CPage cpg, CCalvifenPram cpr)
		{
			int ln = cpg.MaxLine();

			// A guideline column, when found, replaces the left margin, so anything left of the
			// vertical rule does not count as text.
			int lm = CheckGuideline(cpg, cpr);
			if (lm < 0) lm = cpr.LM;

			while ((--ln) >= cpr.AutoPage)
			{
				if (!string.IsNullOrWhiteSpace(cpg.GetLineString(ln, lm, cpr.RM - lm))) break;
			}

			return (ln < cpr.AutoPage) ? cpr.AutoPage : ln;
		}
		/// <summary>
		/// ガイドラインがあるかどうかを探す 
		/// </summary>
		/// <param name="cpg">指定のページ</param>
		/// <param name="cpr">引数</param>
		/// <returns>ガイドラインの縦線があれば0から。ないときは－1</returns>
		private int CheckGuideline(RalveTor.CPage cpg, CCalvifenPram cpr)
		{
			int i = cpg.GetLineString(0).IndexOf(";P#");
			if (i < 0 || i >= 8) return -1;

			int result = -1;
			for (int j = i + 2; (++j) <= 8;)
			{
				if (CheckVerticalChars(cpg, cpr, cpr.AutoPage, j))
				{
					result = j;
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// 縦向きに、指定した文字が並んでいるか調べる
		/// </summary>
		/// <param name="cpg">指定のページ</param>
		/// <param name="cpr">引数</param>
		/// <param name="ln">左上の行数</param>
		/// <param name="cl">検査する相対の位置</param>
		/// <param name="ch">検査する文字</param>
		/// <returns></returns>
		private bool CheckVerticalChars(
			RalveTor.CPage cpg, CCalvifenPram cpr, int ln, int cl, char ch = ' ')
		{
			// Start line must lie inside the page and the column inside [LM, RM); otherwise the
			// result is false.
			if (ln < 0) return false;
			if (ln >= cpg.MaxLine()) return false;
			if (cl < cpr.LM) return false;
			if (cl >= cpr.RM) return false;
			bool result = true;
			string text = null;
			// Reads lines downward from ln until an empty line, requiring ch at column cl on each
			// one. A line shorter than cl yields '\0' and fails. If the first line read is already
			// empty, the result stays true.
			while (!string.IsNullOrEmpty(text = cpg.GetLineString(ln++)))
			{
				if (text.Skip(cl).FirstOrDefault() != ch)
				{
					result = false;
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// 行の有効な最終行を設定する 
		/// </summary>
		/// <param name="cpg">指定のページ</param>
		/// <param name="cpr">引数</param>
		/// <returns>列の位置</returns>
		protected int LastCellInLine(RalveTor.CPage cpg, CCalvifenPram cpr)
		{
			// Returns the column just past the last non-space character inside the margins, or LM
			// when the span is blank.
			string text = cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
			if (string.IsNullOrWhiteSpace(text))
			{
				return cpr.LM;
			}
			// LastOrDefault picks the last non-space character, and LastIndexOf of that character
			// lands on that same position. Example: LM = 2 and text "ab c  " → index 3 → result
			// 3+2+1 = 6.
			int col = text.LastIndexOf(text.LastOrDefault(c => c != ' '));
			return col + cpr.LM + 1;
		}
		/// <summary>
		/// 下から位置を示す文から移動先の候補を設定する
		/// </summary>
		/// <param name="cbk"></param>
		/// <param name="cpg"></param>
		/// <param name="cpr"></param>
		/// <returns></returns>
		protected bool SetPLCFromPageLineOfBottom(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr)
		{
			// Matches a from-bottom line reference starting at the cursor column, measured
			// relative to LM.
			string text = cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
			Match mt_here = RgxLineFromBottom.Match(text.Substring(cpr.CurCl - cpr.LM));
			if (!mt_here.Success) return false;

			CCalvifenPram cpr_p = cpr.Clone();
			int n;
			// LastIndexOf with a start index searches backward, finding the ";P#" page marker at
			// or before the cursor on this line. If there is none, the previous line is used
			// instead; it must end in '"' and contain the marker, and the fallback is not allowed
			// on the AutoPage line or above.
			if ((n = text.LastIndexOf(";P#", cpr_p.CurCl - cpr_p.LM)) < 0)
			{
				if (cpr.CurLn <= cpr.AutoPage) return false;

				text = cpg.GetLineString(cpr.CurLn - 1, cpr.LM, cpr.RM - cpr.LM);
				if (text.LastOrDefault(c => c != ' ') != '"') return false;
				if ((n = text.LastIndexOf(";P#")) < 0) return false;
			}
			// n is the page number relative to the problem start (the Substring starts at the
			// '#'). p is the line number after the last '#' in the match.
			n = cbk.NabccNumberToNumber(text.Substring(n + 2));
			int p = cbk.NabccNumberToNumber(mt_here.Value.Substring(mt_here.Value.LastIndexOf('#')));

			int x = ProblemFirstPage(cbk, cpr_p);
			if (x < 1) return false;
			cpr_p.CurPg = x + n - 1;
			cpr_p.CurLn = LastLineInPage(cbk.ClonePage(cpr_p.CurPg), cpr_p) - p + 1;
			// Shifts the column by the match's offset from the cursor.
			cpr_p.CurCl += mt_here.Index;

			// Pushes the origin and then the target, so the target is on top: the first PopPLC
			// moves to the target and a second returns to the origin.
			PushPLC(cpr);
			PushPLC(cpr_p);
			return true;
		}
		/// <summary>
		/// ";P#H#0;L#A"などの文から移動先の候補を設定する
		/// </summary>
		/// <param name="cbk"></param>
		/// <param name="cpg"></param>
		/// <param name="cpr"></param>
		/// <returns></returns>
		protected bool SetPLCFromPageLine(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr)
		{
			string text = cpg.GetLineString(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);
			Match mt_here = RgxLine.Match(text.Substring(cpr.CurCl - cpr.LM));
			if (!mt_here.Success) return false;

			CCalvifenPram cpr_p = cpr.Clone();
			int n;
			// The backward search starts at the match offset, so a page marker lying between the
			// cursor and the line reference is still found.
			if ((n = text.LastIndexOf(";P#", cpr_p.CurCl - cpr_p.LM + mt_here.Index)) < 0)
			{
				if (cpr.CurLn <= cpr.AutoPage) return false;

				text = cpg.GetLineString(cpr.CurLn - 1, cpr.LM, cpr.RM - cpr.LM);
				if (text.LastOrDefault(c => c != ' ') != '"') return false;
				if ((n = text.LastIndexOf(";P#")) < 0) return false;
			}
			n = cbk.NabccNumberToNumber(text.Substring(n + 2));
			int p = cbk.NabccNumberToNumber(mt_here.Value.Substring(mt_here.Value.LastIndexOf('#')));

			int x = ProblemFirstPage(cbk, cpr_p);
			if (x < 1) return false;
			cpr_p.CurPg = x + n - 1;
			// If the match contains 'O', the optional prefix matched and p counts up from the last
			// text line; otherwise p is used directly as the line index.
			cpr_p.CurLn = (mt_here.Value.Contains('O')) ? LastLineInPage(cbk.ClonePage(cpr_p.CurPg), cpr_p) - p + 1 : p;
			cpr_p.CurCl += mt_here.Index;

			PushPLC(cpr);
			PushPLC(cpr_p);
			return true;
		}
		/// <summary>
		/// 問題文から取り出した文字列から移動先の候補を設定する
		/// </summary>
		/// <param name="cbk"></param>
		/// <param name="cpr"></param>
		/// <param name="sf"></param>
		/// <param name="position"></param>
		/// <returns></returns>
		protected bool SetPLCFromSymbol(RalveTor.CBook cbk, CCalvifenPram cpr, string sf, int position = 1)
		{
			// Finds the position-th line containing sf, scanning forward from the problem's first
			// page up to, but not including, the current page.
			if (string.IsNullOrWhiteSpace(sf)) return false;

			int x = ProblemFirstPage(cbk, cpr);
			if (x < 1) return false;

			CCalvifenPram cpr_p = cpr.Clone();
			// Starts one page early because the loop pre-increments CurPg.
			cpr_p.CurPg = x - 1;
			// The last page of the problem bounds the stop check so it never looks past that page.
			int y = ProblemLastPage(cbk, cpr);
			cpr_p.Result = false;

			while ((++cpr_p.CurPg) < cpr.CurPg)
			{
				// Set one before AutoPage because the inner loop pre-increments, so AutoPage is
				// the first line read.
				cpr_p.CurLn = cpr_p.AutoPage - 1;
				cpr_p.CurCl = cpr_p.LM;
				string s = null;
				RalveTor.CPage cpg = cbk.ClonePage(cpr_p.CurPg);
				while (!string.IsNullOrEmpty(s = cpg.GetLineString(++cpr_p.CurLn, cpr_p.LM, cpr_p.RM - cpr_p.LM)))
				{
					// Each line with a match uses up one count of position. For example, with
					// position 2 the first matching line brings it to 1 and the second to 0, which
					// stops the scan. The found index is relative to LM and is offset by LM below.
					int i = cpr_p.CurCl = s.IndexOf(sf, cpr_p.LM);
					if (i >= 0 && (--position <= 0))
					{
						cpr_p.CurCl += cpr_p.LM;
						cpr_p.Result = true;
						break;
					}
				}
				// Stops on success, or before the end page when Stops.StopAction judges that the
				// next page's line ends the problem.
				if (cpr_p.Result == true ||
					(cpr_p.CurPg < y && (Stops.StopAction(cbk.GetLineString(cpr_p.CurPg + 1, 1, cpr_p.LM, cpr_p.RM - cpr_p.LM), CKindOfEditBook.Exam))))
				{
					break;
				}
			}
			// Pushes only on success, so a failed search leaves the stack as it was.
			if (cpr_p.Result)
			{
				PushPLC(cpr);
				PushPLC(cpr_p);
			}
			return cpr_p.Result;
		}
		/// <summary>
		/// 引数に取り込んだ位置の指定から移動先の候補を設定する
		/// </summary>
		/// <param name="cbk"></param>
		/// <param name="cpr"></param>
		/// <returns></returns>
		protected bool GetPositionOfPageLine(RalveTor.CBook cbk, CCalvifenPram cpr)
		{
			// Search's result is treated as a packed cursor position, and a value ≤ 0 means not
			// found. Pushing it and then calling PopPLCOnly decodes it into cpr_p without changing
			// the stack's size.
			CSearchWordForwardRegexInProblem sftr = new CSearchWordForwardRegexInProblem();
			CCalvifenPram cpr_p = cpr.Clone();
			int i = sftr.Search(cbk, cpr_p, @"(\\O\s){0,1};L#[A-J]{1,2}");
			if (i <= 0) return false;
			StackPLC.Push(i);
			PopPLCOnly(cpr_p);
			return SetPLCFromPageLine(cbk, cbk.ClonePage(cpr_p.CurPg), cpr_p);
		}
		/// <summary>
		/// 引数に取り込んだ下からの位置の指定から移動先の候補を設定する
		/// </summary>
		/// <param name="cbk"></param>
		/// <param name="cpr"></param>
		/// <returns></returns>
		protected bool GetPositionOfPageLineFromBottom(RalveTor.CBook cbk, CCalvifenPram cpr)
		{
			// Same flow as GetPositionOfPageLine, but the pattern requires the from-bottom prefix.
			CSearchWordForwardRegexInProblem sftr = new CSearchWordForwardRegexInProblem();
			CCalvifenPram cpr_p = cpr.Clone();
			int i = sftr.Search(cbk, cpr_p, @"\\O\s;L#[A-J]{1,2}");
			if (i <= 0) return false;
			StackPLC.Push(i);
			PopPLCOnly(cpr_p);
			return SetPLCFromPageLineOfBottom(cbk, cbk.ClonePage(cpr_p.CurPg), cpr_p);
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、真左の列で終了する部品です
	/// </summary>
	internal class CJumpInBook_SetLeftMargin : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.SetLeftMargin) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			// The left margin moves only if at least 10 columns remain before RM; e.g. RM 32 and
			// CurCl 20 → 12 columns, so it is set.
			if ((cpr.RM - cpr.CurCl) >= 10)
			{
				cpr.LM = cpr.CurCl;
			}
			return cpg;
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、左外を有効にする部品です
	/// </summary>
	internal class CJumpInBook_ClearLeftMargin : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.ClearLeftMargin) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			// Zero removes the left margin.
			cpr.LM = 0;
			return cpg;
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、真右の列で終了する部品です
	/// </summary>
	internal class CJumpInBook_SetRightMargin : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.SetRightMargin) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			// Needs the cursor before Cell and at least 10 columns to the right of LM. RM is
			// stored one past the cursor, so the cursor column itself stays inside the margins.
			if (cpr.CurCl < cpr.Cell && (cpr.CurCl - cpr.LM) >= 10)
			{
				cpr.RM = cpr.CurCl + 1;
			}
			return cpg;
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、右外を有効にする部品です
	/// </summary>
	internal class CJumpInBook_ClearRightMargin : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.ClearRightMargin) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			// Cell is used as the full line width, which restores the widest right margin.
			cpr.RM = cpr.Cell;
			return cpg;
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、上から作業した頁をコピーして作る部品です
	/// </summary>
	internal class CJumpInBook_CurrentPageFromBook : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.CurrentPageToEditPage) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			// Reloads the book's current page into the edit page, doubled when the edit mode is
			// double. Unlike CurrentPage, it does not write the edited page back first.
			cpg = (cpr.EditPageMode == RalveTor.PageMode.Page_Normal_Double) ?
				cbk.DoublePage(cpr.CurPg) : cbk.ClonePage(cpr.CurPg);
			return cpr.SetFromPage(cpg, 1);
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、下に作業した頁をBookに置く部品です
	/// </summary>
	internal class CJumpInBook_CurrentPageToBook : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.EditPageToBook) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			// Writes the edited page into the book at CurPg without moving the cursor.
			cbk.CopyPage(cpr.CurPg, cpg);
			return cpg;
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、カレントな列に移動する部品です
	/// </summary>
	internal class CJumpInBook_CurrentCell : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.CurrentCell) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			// Clamps jn into [LM, RM]; e.g. LM 2, RM 30, jn 40 → column 30.
			if (jn < cpr.LM) jn = cpr.LM;
			if (jn > cpr.RM) jn = cpr.RM;
			cpr.CurCl = jn;
			return cpg;
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、右となりの列に飛ぶ部品です
	/// </summary>
	internal class CJumpInBook_NextCell : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.NextCell) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			// At RM the cursor wraps to LM, and NextLine may continue onto the next page when
			// Scroll is on.
			if (cpr.CurCl < cpr.RM)
			{
				cpr.CurCl++;
				return cpg;
			}

			cpr.CurCl = cpr.LM;
			return new CJumpInBook_NextLine().JumpInBook(cbk, cpg, cpr);
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、左となりの列に飛ぶ部品です
	/// </summary>
	internal class CJumpInBook_PreviousCell : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.PrevCell) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			// At LM the cursor wraps to RM on the line above, possibly on the previous page.
			if (cpr.CurCl > cpr.LM)
			{
				cpr.CurCl--;
				return cpg;
			}

			cpr.CurCl = cpr.RM;
			return new CJumpInBook_PreviousLine().JumpInBook(cbk, cpg, cpr);
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、カレントな行に移動する部品です
	/// </summary>
	internal class CJumpInBook_CurrentLine : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.CurrentLine) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			// Clamps jn to 0..MaxLine()−1.
			if (jn < 0) jn = 0;
			if (jn >= cpg.MaxLine()) jn = cpg.MaxLine() - 1;
			cpr.CurLn = jn;
			return cpg;
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、その行の終わりに飛ぶ部品です
	/// </summary>
	internal class CJumpInBook_EndOfCurrentLine : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.EndOfCurrentLine) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			// Starts at RM and steps left while the character before the cursor is a space,
			// stopping just after the last non-space character or at LM. The line is read from
			// column 0, so index CurCl−1 is absolute. Example: last non-space at column 9 → CurCl
			// 10.
			cpr.CurCl = cpr.RM;
			string text = cpg.GetLineString(cpr.CurLn, 0, cpr.RM);
			while (cpr.CurCl > cpr.LM)
			{
				if (text.Skip(cpr.CurCl - 1).FirstOrDefault() != ' ') break;
				cpr.CurCl--;
			}

			return cpg;
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、下となりの行に飛ぶ部品です
	/// </summary>
	internal class CJumpInBook_NextLine : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.NextLine) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			// Below the last line the cursor moves to the next page only when Scroll is on;
			// otherwise it stays.
			if (cpr.CurLn < (cpg.MaxLine() - 1))
			{
				cpr.CurLn++;
				return cpg;
			}

			if (cpr.Scroll)
			{
				return new CJumpInBook_NextPage().JumpInBook(cbk, cpg, cpr, 1);
			}

			return cpg;
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、上となりの行に飛ぶ部品です
	/// </summary>
	internal class CJumpInBook_PreviousLine : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.PrevLine) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			if (cpr.CurLn > 0)
			{
				cpr.CurLn--;
				return cpg;
			}

			// After moving back a page, the cursor goes to that page's last line.
			if (cpr.Scroll && cpr.CurPg > 1)
			{
				cpg = new CJumpInBook_PreviousPage().JumpInBook(cbk, cpg, cpr, 1);
				cpr.CurLn = cpg.MaxLine() - 1;
			}
			return cpg;
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、次の単語に飛ぶ部品です
	/// </summary>
	internal class CJumpInBook_NextWord : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.MoveToNextWord) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			if (cpr.CurCl < cpr.LM || cpr.CurCl > cpr.RM) return cpg;
			if (cpr.CurLn < cpr.AutoPage) return cpg;

			// Positions in this list map to lines and columns by the margin width, so indexes past
			// one width reach into following lines (see the decode below).
			List<char> lstC = cpg.GetLineOfPageList(cpr.CurLn, cpr.LM, cpr.RM - cpr.LM);

			int i = (cpr.CurCl - cpr.LM);
			char c = lstC.Skip(i).FirstOrDefault();
			// jn == 1 marks the retry after a page change; a word starting right at the cursor is
			// then the target.
			if (jn == 1 && c != ' ') return cpg;

			// Skips the rest of the current word and then the spaces after it. '\0' from
			// FirstOrDefault marks the end of the list.
			if (c != ' ')
			{
				while ((c = lstC.Skip(++i).FirstOrDefault()) != 0)
				{
					if (c == ' ') break;
				}
			}
			if (c != 0)
			{
				while ((c = lstC.Skip(++i).FirstOrDefault()) != 0)
				{
					if (c != ' ') break;
				}
			}

			if (c != 0)
			{
				// Decodes the list index: width 30 and i = 35 → one line down, column LM+5.
				cpr.CurLn = cpr.CurLn + (i / (cpr.RM - cpr.LM));
				cpr.CurCl = cpr.LM + (i % (cpr.RM - cpr.LM));
				return cpg;
			}

			// Out of text with no scrolling or on the book's last page: the cursor parks on the
			// last cell of the page.
			if (!cpr.Scroll || cpr.CurPg == cbk.MaxPage())
			{
				cpr.CurCl = cpr.RM - 1;
				cpr.CurLn = cpg.MaxLine() - 1;
				return cpg;
			}

			// CurrentPage writes this page back and loads the next one; the retry with jn = 1
			// starts from LM.
			cpg = new CJumpInBook_CurrentPage().JumpInBook(cbk, cpg, cpr, cpr.CurPg + 1);
			cpr.CurCl = cpr.LM;
			return JumpInBook(cbk, cpg, cpr, 1);
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、前の単語に飛ぶ部品です
	/// </summary>
	internal class CJumpInBook_PreviousWord : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.MoveToPreviousWord) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			if (cpr.CurCl < cpr.LM || cpr.CurCl > cpr.RM) return cpg;
			if (cpr.CurLn < cpr.AutoPage) return cpg;

			// At the very start of the text area, moves to the previous page's last cell and
			// retries.
			if (cpr.CurLn == cpr.AutoPage && cpr.CurCl == cpr.LM)
			{
				if (!cpr.Scroll || cpr.CurPg == 1) return cpg;
				cpg = new CJumpInBook_CurrentPage().JumpInBook(cbk, cpg, cpr, cpr.CurPg - 1);
				cpr.CurLn = cpg.MaxLine() - 1;
				cpr.CurCl = cpr.RM - 1;
				return JumpInBook(cbk, cpg, cpr, 1);
			}
			List<char> lstC = cpg.GetLineOfPageList(1, cpr.LM, cpr.RM - cpr.LM);

			int i = (cpr.CurLn - 1) * (cpr.RM - cpr.LM) + cpr.CurCl - cpr.LM;
			char c = lstC.Skip(i).FirstOrDefault();
			// On a fresh call over a non-space character, first backs up to the space before the
			// word, then back over spaces to the end of the previous word.
			if (jn == 0 && c != ' ')
			{
				while (i > 0)
				{
					if ((c = lstC.Skip(--i).FirstOrDefault()) == ' ') break;
				}
			}
			if (c == ' ')
			{
				while (i > 0)
				{
					if ((c = lstC.Skip(--i).FirstOrDefault()) != ' ') break;
				}
			}

			// Index 0 with a space there means no earlier word on this page, so the search moves
			// to the previous page if allowed.
			if (i != 0 || lstC.FirstOrDefault() != ' ')
			{
				cpr.CurLn = 1 + (i / (cpr.RM - cpr.LM));
				cpr.CurCl = cpr.LM + (i % (cpr.RM - cpr.LM));
				return cpg;
			}
			if (!cpr.Scroll || cpr.CurPg == 1)
			{
				return cpg;
			}

			cpg = new CJumpInBook_CurrentPage().JumpInBook(cbk, cpg, cpr, cpr.CurPg - 1);
			cpr.CurLn = cpg.MaxLine() - 1;
			cpr.CurCl = cpr.RM - 1;

			return JumpInBook(cbk, cpg, cpr, 1);
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、カレントな頁に移動する部品です
	/// </summary>
	internal class CJumpInBook_CurrentPage : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.CurrentPage) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			// Writes the edited page back before switching, then clamps jn to 1..MaxPage().
			cbk.CopyPage(cpr.CurPg, cpg);

			if (jn < 1) jn = 1;
			if (jn > cbk.MaxPage()) jn = cbk.MaxPage();
			cpr.CurPg = jn;

			cpg = (cpr.EditPageMode == RalveTor.PageMode.Page_Normal_Double) ? cbk.DoublePage(cpr.CurPg) : cbk.ClonePage(cpr.CurPg);
			return cpr.SetFromPage(cpg, 1);
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、次の頁に飛ぶ部品です
	/// </summary>
	internal class CJumpInBook_NextPage : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.NextPage) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			cbk.CopyPage(cpr.CurPg, cpg);
			// Stops at MaximumPage. On the book's last page a new page is added first, so moving
			// forward has a target; the result is then clamped to MaxPage().
			if (cpr.CurPg == cpr.MaximumPage) return cpg;

			if (cpr.CurPg == cbk.MaxPage()) cbk.AddPage();
			cpr.CurPg += jn;
			if (cpr.CurPg > cbk.MaxPage()) cpr.CurPg = cbk.MaxPage();
			cpg = (cpr.EditPageMode == RalveTor.PageMode.Page_Normal_Double) ? cbk.DoublePage(cpr.CurPg) : cbk.ClonePage(cpr.CurPg);
			return cpr.SetFromPage(cpg, 1);
		}
	}
	/// <summary>
	/// CWinktnEditのジャンプ作業のうち、前の頁に飛ぶ部品です
	/// </summary>
	internal class CJumpInBook_PreviousPage : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.PrevPage) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			cbk.CopyPage(cpr.CurPg, cpg);
			// On page 1 the page is still refreshed through SetFromPage without moving.
			if (cpr.CurPg == 1)
			{
				return cpr.SetFromPage(cpg, 1);
			}
			cpr.CurPg--;
			cpg = (cpr.EditPageMode == RalveTor.PageMode.Page_Normal_Double) ? cbk.DoublePage(cpr.CurPg) : cbk.ClonePage(cpr.CurPg);
			return cpr.SetFromPage(cpg, 1);
		}
	}

	/// <summary>
	/// Switches the current edit page to single-page mode after saving it to the book.
	/// </summary>
	internal class CJumpInBook_ToSinglePage : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.ToSinglePage) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			cbk.CopyPage(cpr.CurPg, cpg);

			// An already single page is only refreshed; a doubled one is split by the base
			// ToSinglePage.
			if (cpg.PgMode == RalveTor.PageMode.Page_Normal)
			{
				return cpr.SetFromPage(cpg, 1);
			}
			return cpr.SetFromPage(ToSinglePage(cbk, cpg, cpr), 1);
		}
	}

	internal class CJumpInBook_ToDoublePage : CJumpInBook_Base
	{
		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.ToDoublePage) return false;
			return true;
		}
		internal override RalveTor.CPage JumpInBook(RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, int jn = 0)
		{
			cbk.CopyPage(cpr.CurPg, cpg);

			// An already doubled page is only refreshed; otherwise the book's current page is
			// loaded as a doubled page.
			if (cpg.PgMode == RalveTor.PageMode.Page_Normal_Double)
			{
				return cpr.SetFromPage(cpg, 1);
			}
			return cpr.SetFromPage(cbk.DoublePage(cpr.CurPg), 1);
		}
	}
}
