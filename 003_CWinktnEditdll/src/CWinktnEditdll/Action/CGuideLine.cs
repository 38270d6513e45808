/*
 * Draws guide lines down one column of a braille page in a CBook, for a page or for a run of
 * pages, and stamps line numbers, symbol text or a page mark beside them. CGuideLine receives an
 * edit action and picks the matching handler from its Factory array. If that handler covers a
 * range of pages and the page's first line matches ExAmRGX, it sends the work to a DramenixFactory
 * handler instead. Each handler derives from CGuideLine_Base. It first writes the line characters
 * through SetCharForGuideLine or SetBackFaceLine, then adds its text, then may add inter-line
 * marks and a page number. Handlers report the furthest page and line they reached through
 * CCalvifenPram.IResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using RalveTor;

namespace CWinktnEditdll
{
	/// <summary>
	/// 下線、横線
	/// </summary>
	internal class CGuideLine
	{
		/// <summary>
		/// 該当の下線、横線についての編集工程が、本クラスに登録してあるかを判断します。
		/// </summary>
		/// <param name="act">判断したい下線、横線についての編集工程</param>
		/// <returns>動作可能</returns>
		internal bool IsAvailable(CCalvifenEditAction act)
		{
			// True when any Factory entry's MyName equals act; the DramenixFactory entries are not
			// checked here.
			return Factory.Any(c => c.IsMyName(act));
		}
		/// <summary>
		/// 下線、横線についての編集工程を指定の引数に基づき実行します。
		/// </summary>
		/// <param name="act">下線、横線についての編集工程</param>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cprm">編集情報の引数クラス</param>
		/// <param name="pgn">【true】条件付で、該当対象ページにページ番号の付与を行います。</param>
		/// <returns>処理のステータス（true:実行、false:不実行）</returns>
		internal bool SetGuideLine(CCalvifenEditAction act, CBook cbk, CCalvifenPram cprm, bool pgn = true)
		{
			// Lines above AutoPage are never edited, so the start line is moved down to it first;
			// cprm is the caller's object, so the caller sees the clamped value.
			if (cprm.CurLn < cprm.AutoPage) cprm.CurLn = cprm.AutoPage;
			// Resets the result fields before any handler runs, so IResult ends at 0 if the chosen
			// handler never sets it.
			cprm.IChar = 'p'; cprm.IResult = 0;
			// The special path is tried first; only when it returns false does the normal handler
			// run.
			if (CheckZenvilia(act, cbk, cprm, pgn)) return true;
			// The first matching entry wins, so the Factory order decides ties. An action that
			// matches no entry falls back to Factory[0], CGuideLineOnlyInPage.
			return (Factory.FirstOrDefault(c => c.IsMyName(act)) ?? Factory.First()).SetGuideLine(cbk, cprm, pgn);
		}

		/// <summary>
		/// 下線、横線についての編集工程を指定の引数に基づき実行します。
		/// </summary>
		/// <param name="act">下線、横線についての編集工程</param>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cprm">編集情報の引数クラス</param>
		/// <param name="pgn">【true】条件付で、該当対象ページにページ番号の付与を行います。</param>
		/// <returns>処理のステータス（true:実行、false:不実行）</returns>
		private bool CheckZenvilia(CCalvifenEditAction act, CBook cbk, CCalvifenPram cprm, bool pgn = true)
		{
			// Only actions whose handler covers a range of pages (IsInProblem true) take this
			// path. An unknown action gives null, which the null-coalescing turns into false.
			if (!(Factory.FirstOrDefault(c => c.IsMyName(act))?.IsInProblem() ?? false)) return false;

			Match mch = ExAmRGX.Match(cbk.GetLineString(cprm.CurPg, 0));
			if (!mch.Success) return false;

			// Converts the range action into its single-page counterpart, for example
			// SetGuideLineOfFixedNumberInProblem to SetGuideLineOfFixedNumberInPage.
			CCalvifenEditAction cg = Factory.First(c => c.IsMyName(act)).ToOnlyInPage();

			// The DramenixFactory handler is given the single-page Factory handler to use. If no
			// entry's name equals the matched text, false is returned and SetGuideLine falls back
			// to the normal handler.
			return DramenixFactory.FirstOrDefault(c=> c.IsMyName(mch.Value))?.SetGuideLine(Factory.First(c => c.IsMyName(cg)), cbk, cprm, pgn) ?? false;
		}

		private Regex ExAmRGX = new Regex(@"(\]\*B\\|L!0\\)");

		/// <summary>
		/// Searched in order by FirstOrDefault and First, so entry 0 is also the fallback for
		/// unmatched actions.
		/// </summary>
		private CGuideLine_Base[] Factory = new CGuideLine_Base[] {
			new CGuideLineOnlyInPage(),
			new CGuideLineOfFixedLineNumbersInPage(),
			new CGuideLineOfFixedLineNumbersInProblem(),
			new CGuideLineOfItemsInPage(),
			new CGuideLineOfItemsInProblem(),
			new CGuideLineOfItemsLineNumberInPage(),
			new CGuideLineOfItemsLineNumberInProblem(),
			new CGuideLineOfItemsAndNumberInPage(),
			new CGuideLineOfItemsAndNumberInProblem(),
			new CGuideLineOfItemsAndNotesInPage(),
			new CGuideLineOfItemsAndNotesInProblem(),
			new CGuideLineOfItemsAndNumberAndNotesInPage(),
			new CGuideLineOfItemsAndNumberAndNotesInProblem(),
			new CGuideLineOfItemsOnFrameInPage(),
			new CGuideLineBackFaceOfFixedLineNumbersInPage(),
			new CGuideLineBackFaceOfFixedLineNumbersInProblem(),
			new CGuideLineBackFaceOfCenterInPage(),
			new CGuideLineBackFaceOfCenterInProblem(),
			new CGuideLineOfEikenInPage()
		};
		/// <summary>
		/// Handlers selected by the text matched from ExAmRGX rather than by an edit action.
		/// </summary>
		private CGuideLineInZenvilia[] DramenixFactory = new CGuideLineInZenvilia[] {
			new CGuideLineInZenvilia_Sekaishi()
		};
	}


	/// <summary>
	/// 下線、横線のテンプレートベースです。
	/// </summary>
	internal abstract class CGuideLine_Base
	{
		/// <summary>
		/// 下線、横線についての編集工程
		/// </summary>
		internal abstract CCalvifenEditAction MyName { get; }
		/// <summary>
		/// ページ編集向けの名称
		/// </summary>
		/// <returns>該当の下線、横線についてのページ編集向けの工程名称</returns>
		internal abstract CCalvifenEditAction ToOnlyInPage();
		/// <summary>
		/// 問題範囲を対象にするか
		/// </summary>
		internal abstract bool IsInProblem();
		/// <summary>
		/// 下線、横線についての編集工程を指定のクラスに基づき実行します。
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cprm">編集情報の引数クラス</param>
		/// <param name="pgn">【true】条件付で、該当対象ページにページ番号の付与を行います。</param>
		/// <param name="wdsp">【"既存文字"</param>
		/// <returns>処理のステータス（true:実行、false:不実行）</returns>
		internal abstract bool SetGuideLine(CBook cbk, CCalvifenPram cprm,bool pgn = true,int wdsp = 5);

		/// <summary>
		/// 該当の下線、横線についての編集工程が、本クラスに対応する動作定義かを判断します。
		/// </summary>
		/// <param name="act">判断したい下線、横線についての編集工程</param>
		/// <returns>本クラスに対応する動作定義か</returns>
		internal bool IsMyName(CCalvifenEditAction act)
		{
			// Plain equality on the action value, so each handler answers to exactly one action.
			if (this.MyName != act) return false;
			return true;
		}

		/// <summary>
		/// Returns the index of the first line at or after CurLn that matches the pattern, or -1.
		/// The search also ends at the first null or empty line, so a match after a blank line is
		/// not found.
		/// </summary>
		protected int ExistOpenFrame(CBook cbk, CCalvifenPram cpr)
		{
			if (cbk.MaxPage() < cpr.CurPg) return -1;
			// Whole-line match: at least four leading whitespace characters, '6', ten or more '3',
			// then '4', with optional trailing whitespace.
			Regex rgx = new Regex("^\\s{4,}63{10,}4\\s*$");
			CPage pge = cbk.NthPage(cpr.CurPg);
			int i = cpr.CurLn - 1;
			string s;
			bool ret = false;
			// i starts one below CurLn, so the pre-increment reads CurLn first.
			while (!string.IsNullOrEmpty(s = pge.GetLineString(i += 1)))
			{
				if (ret = rgx.Match(s).Success) break;
			}
			if (!ret) return -1;
			return i;
		}
		/// <summary>
		/// Same scan as ExistOpenFrame, with a different closing-line pattern;
		/// CGuideLineOfItemsOnFrameInPage uses the two results as the bounds of the frame.
		/// </summary>
		protected int ExistCloseFrame(CBook cbk, CCalvifenPram cpr)
		{
			if (cbk.MaxPage() < cpr.CurPg) return -1;
			// Whole-line match: at least four leading whitespace characters, 'H', ten or more '3',
			// then 'J', with optional trailing whitespace.
			Regex rgx = new Regex("^\\s{4,}H3{10,}J\\s*$");
			CPage pge = cbk.NthPage(cpr.CurPg);
			int i = cpr.CurLn - 1;
			string s;
			bool ret = false;
			while (!string.IsNullOrEmpty(s = pge.GetLineString(i += 1)))
			{
				if (ret = rgx.Match(s).Success) break;
			}
			if (!ret) return -1;
			return i;
		}

		/// <summary>
		/// ページ内に記載されているテキスト文書のインデントの最小数を返却
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cpr">編集情報の引数クラス</param>
		/// <returns>テキスト文書のインデントの最小数</returns>
		protected int MinimumOfTopSpacesInPage(CBook cbk, CCalvifenPram cpr)
		{
			if (cbk.MaxPage() < cpr.CurPg) return -1;
			return cbk.NthPage(cpr.CurPg).GetLineStringEnumerable().Skip(1).Select(s => s.TakeWhile(c => c == ' ').Count()).Min();
		}

		/// <summary>
		/// 該当箇所の該当桁の文字を指定の文字で置き換えます（対象行範囲）
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cpr">編集情報の引数クラス</param>
		/// <param name="clno">対象が始まる行</param>
		/// <param name="clnc">対象が終わる行</param>
		/// <param name="ch">文字</param>
		/// <param name="wdsp">"既存文字"</param>
		/// <returns>処理のステータス（true:置換実行、false:不実行）</returns>
		protected bool SetCharForGuideLine(CBook cbk, CCalvifenPram cpr, int clno, int clnc, char ch = 'L', int wdsp = 5)
		{
			// Column 0 and the last column are refused, so a neighbour exists on each side of
			// CurCl.
			if (cpr.CurCl < 1 || cpr.CurCl > (cpr.Cell - 1)) return false;
			if (clno < 0 || clnc < 0) return false;
			// Needs at least two rows; clno equal to clnc is rejected.
			if (clno >= clnc) return false;
			// The check runs on a clone, so any change it makes to the parameters does not reach
			// cpr.
			if (!CheckingInsertGuideline(cbk, cpr.Clone(), clno, clnc, wdsp)) return false;
			CPage pge = cbk.NthPage(cpr.CurPg);
			int row = clno-1;
			List<char> lst;
			// Writes ch at CurCl on every row from clno through clnc inclusive, stopping early if
			// a row does not exist (GetLineList returns null).
			while ((lst = cbk.GetLineList(cpr.CurPg, row += 1)) != null)
			{
				lst[cpr.CurCl] = ch;
				// GetLineList returns a list that must be written back with SetLineList for the
				// page to change.
				pge.SetLineList(row, lst);
				if (row == clnc) break;
			}
			return true;
		}

		/// <summary>
		/// 該当箇所の該当桁の文字を指定の文字で置き換えます
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cpr">編集情報の引数クラス</param>
		/// <param name="ch">文字</param>
		/// <param name="wdsp">"既存文字"</param>
		/// <returns>処理のステータス（true:置換実行、false:不実行）</returns>
		protected bool SetCharForGuideLine(CBook cbk, CCalvifenPram cpr, char ch = 'L', int wdsp = 5)
		{
			// Whole-page form: the same column limits as the range form, but it writes from CurLn
			// down to the last line of the page.
			if (cpr.CurCl<1 || cpr.CurCl > (cpr.Cell - 1)) return false;
			// Runs the check on a clone of cpr, before the start-line clamp below.
			if (!CheckingInsertGuideline(cbk, cpr.Clone(), wdsp)) return false;
			// The clamp here changes the caller's cpr, so later steps in the calling handler see
			// CurLn at least at AutoPage.
			if (cpr.CurLn < cpr.AutoPage) cpr.CurLn = cpr.AutoPage;
			CPage pge = cbk.NthPage(cpr.CurPg);
			int row = cpr.CurLn-1;
			List<char> lst;
			// No end row is given, so the loop stops only when GetLineList returns null past the
			// page's last line.
			while ((lst = cbk.GetLineList(cpr.CurPg, row += 1)) != null)
			{

				lst[cpr.CurCl] = ch;
				pge.SetLineList(row, lst);
			}
			return true;
		}

		/// <summary>
		/// 指定箇所に下線を引くための条件となる文字列の記載状況を確認します。
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cpr">編集情報の引数クラス</param>
		/// <param name="wdsp">下線となる予定の文字を書き換えられるか "既存文字"</param>
		/// <returns>処理のステータス（true:条件ヒット=下線の設置がOK、false:条件非ヒット=設置がNG）</returns>
		private bool CheckingInsertGuideline(CBook cbk, CCalvifenPram cpr, int wdsp = 5)
		{
			// A width of 0 or less turns the check off.
			if (wdsp <= 0) return true;
			if (cpr.CurLn < cpr.AutoPage) cpr.CurCl = cpr.AutoPage;
			int r = cpr.CurLn - 1;
			bool flg = true;
			string s = string.Empty;
			// Reads wdsp characters starting one column left of CurCl on each row, from CurLn down
			// to the first row that yields an empty string. Example: CurCl 10 and wdsp 5 check
			// columns 9 to 13.
			while (!string.IsNullOrEmpty(s = cbk.GetLineString(cpr.CurPg, r += 1, cpr.CurCl - 1, wdsp)))
			{
				// Every slice must be all whitespace and a full wdsp long. A slice shortened by
				// the end of a row also fails.
				if (!string.IsNullOrWhiteSpace(s) || s.Length != wdsp)
				{ flg = false; break; }
			}
			return flg;
		}

		/// <summary>
		/// 指定箇所に下線を引くための条件となる文字列の記載状況を確認します。
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cpr">編集情報の引数クラス</param>
		/// <param name="wdsp">下線となる予定の文字を書き換えられるか "既存文字"</param>
		/// <returns>処理のステータス（true:条件ヒット=下線の設置がOK、false:条件非ヒット=設置がNG）</returns>
		private bool CheckingInsertGuideline(CBook cbk, CCalvifenPram cpr, int clno, int clnc,int wdsp = 5)
		{
			// Range form of the check: same slice and rules, from clno through clnc.
			if (wdsp <= 0) return true;
			if (cpr.CurLn < cpr.AutoPage) cpr.CurCl = cpr.AutoPage;
			int r = clno - 1;
			bool flg = true;
			string s = string.Empty;
			while (!string.IsNullOrEmpty(s = cbk.GetLineString(cpr.CurPg, r += 1, cpr.CurCl - 1, wdsp)))
			{
				// The row after clnc is read before this test stops the loop, but it is never
				// judged.
				if (r > clnc) break;
				if (!string.IsNullOrWhiteSpace(s) || s.Length != wdsp)
				{ flg = false; break; }
			}
			return flg;
		}

		/// <summary>
		/// 該当箇所の、指定の文字列で置き換えた際に、列が不一致となるいわゆるグループセルでないことを検証する
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cpr">編集情報の引数クラス</param>
		/// <param name="clno">対象が始まる行</param>
		/// <param name="clnc">対象が終わる行</param>
		protected bool SetInterLineForGuideLine(CBook cbk, CCalvifenPram cpr, int clno, int clnc)
		{
			// Adds inter-line marks within clno to clnc. A row gets a mark when its CurCl
			// character is 'L', '_' or '=' with a space on each side, and the row below repeats
			// the same pattern.
			if (cpr.CurCl<1 || cpr.CurCl > (cpr.Cell - 1)) return false;
			if (cpr.CurLn < cpr.AutoPage) cpr.CurCl = cpr.AutoPage;
			CPage pge = cbk.NthPage(cpr.CurPg);
			int row = clno - 1;
			string s = null;
			List<char> lst = new List<char>();
			while ((s = pge.GetLineString(row += 1)) != null)
			{
				if (s[cpr.CurCl] == 'L' || s[cpr.CurCl] == '_' || s[cpr.CurCl] == '=')
				{
					if (s[cpr.CurCl-1] == ' ' && s[cpr.CurCl + 1] == ' ')
					{
						// A missing or empty next line ends the whole scan, not just this row.
						string k = pge.GetLineString(row + 1);
						if(string.IsNullOrEmpty(k)) break;
						if (k[cpr.CurCl] == s[cpr.CurCl]&& k[cpr.CurCl-1] == ' ' && k[cpr.CurCl + 1] == ' ')
						{
							// The end row is not marked itself, because the mark describes the gap
							// to the following row.
							if (row == clnc) break;
							lst.Clear();
							// The mark line starts from the row's existing extended line if there
							// is one; otherwise it starts from Cell spaces, so that indexing at
							// CurCl is valid.
							string v = pge.GetExtendedDotsLine(row);
							if (string.IsNullOrEmpty(v))
								lst.AddRange(Enumerable.Repeat(' ', cpr.Cell));
							else lst.AddRange(v);
							// The guide character is mapped to its inter-line form: 'L' to 'B',
							// '_' to '^', '=' to 'G'.
							switch (s[cpr.CurCl])
							{
								case 'L':lst[cpr.CurCl] = 'B';break;
								case '_':lst[cpr.CurCl] = '^';break;
								case '=':lst[cpr.CurCl] = 'G';break;
							}
							pge.SetInterLine(row, new string(lst.ToArray()));
						}
					}
				}
			}
			// Packs page and line into one number: page 2 with the loop ending at row 20 gives
			// 2*100+19 = 219.
			cpr.IResult = (cpr.CurPg * 100)+(row-1);
			return true;
		}

		/// <summary>
		/// 該当箇所の、指定の文字列で置き換えた際に、列が不一致となるいわゆるグループセルでないことを検証する
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cpr">編集情報の引数クラス</param>
		protected bool SetInterLineForGuideLine(CBook cbk, CCalvifenPram cpr)
		{
			// Whole-page form: same marking rules as the range form, from CurLn until
			// GetLineString returns null or an empty next line is met.
			if (cpr.CurCl < 1 || cpr.CurCl > (cpr.Cell - 1)) return false;
			if (cpr.CurLn < cpr.AutoPage) cpr.CurCl = cpr.AutoPage;
			CPage pge = cbk.NthPage(cpr.CurPg);
			int row = cpr.CurLn - 1;
			string s = null;
			List<char> lst = new List<char>();
			while ((s = pge.GetLineString(row += 1)) != null)
			{
				if (s[cpr.CurCl] == 'L' || s[cpr.CurCl] == '_' || s[cpr.CurCl] == '=')
				{
					if (s[cpr.CurCl - 1] == ' ' && s[cpr.CurCl + 1] == ' ')
					{
						string k = pge.GetLineString(row + 1);
						if(string.IsNullOrEmpty(k)) break;
						if (k[cpr.CurCl] == s[cpr.CurCl] && k[cpr.CurCl-1] == ' ' && k[cpr.CurCl + 1] == ' ')
						{
							lst.Clear();
							string v = pge.GetExtendedDotsLine(row);
							if (string.IsNullOrEmpty(v))
								lst.AddRange(Enumerable.Repeat(' ', cpr.Cell));
							else lst.AddRange(v);
							switch (s[cpr.CurCl])
							{
								case 'L': lst[cpr.CurCl] = 'B'; break;
								case '_': lst[cpr.CurCl] = '^'; break;
								case '=': lst[cpr.CurCl] = 'G'; break;
							}
							pge.SetInterLine(row, new string(lst.ToArray()));
						}
					}
				}
			}
			// row is the first index that returned null, or the row whose next line was empty, so
			// row-1 points at the last row checked before it.
			cpr.IResult = (cpr.CurPg * 100) + (row - 1);
			return true;
		}
		/// <summary>
		/// 該当ページにページ番号を打刻します。
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cprm">編集情報の引数クラス</param>
		/// <returns>処理のステータス</returns>
		protected bool PlusPageNumber(CBook cbk, CCalvifenPram cprm)
		{
			string s = cbk.GetLineString(cprm.CurPg, 0);
			int p = s.LastIndexOf('#');
			if (p > 0)
			{
				// t is everything from the last '#' to the end, with trailing spaces removed.
				string t = s.Substring(p).TrimEnd(' ');
				List<char> lst = new List<char>();
				// Keeps the text left of CurCl-1, inserts ";P" followed by t, then resumes the
				// original line after as many characters as were placed. The line's length is
				// kept, while the characters under the insertion are overwritten.
				lst.AddRange(s.Take(cprm.CurCl - 1));
				lst.AddRange(";P");
				lst.AddRange(t);
				lst.AddRange(s.Skip(lst.Count()));
				cbk.SetLineString(cprm.CurPg, 0, new string(lst.ToArray()), 0);
			}
			return true;
		}
		/// <summary>
		/// 指定された数値を基に、点字数符を返します。
		/// </summary>
		/// <param name="n">数値</param>
		/// <returns>点字数符</returns>
		internal string NumberToNabccNumber(int n)
		{
			List<char> lst = new List<char>();
			// Pads to two digits, so 5 becomes "05", while 123 stays "123".
			string s = $"{n:D2}";
			lst.Add('#');
			// Each digit maps by character arithmetic: '0' to 'J', '1' to 'A' (49+16=65) up to '9'
			// to 'I'. So 5 gives "#JE" and 10 gives "#AJ".
			lst.AddRange(s.Select(d => d == '0' ? 'J' : (char)(d + 16)));
			return new string(lst.ToArray());
		}
		/// <summary>
		/// 下線、押さえなどに対応する記号などが記載されているかを判別し、該当文字列で、上書きをするかしないかを判断を行います
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cprm">編集情報の引数クラス</param>
		/// <param name="ln">検索ページ開始行番号</param>
		/// <returns>処理のステータス</returns>
		protected bool SetNoteNumberOnGuideline(CBook cbk,CCalvifenPram cprm,int ln)
		{
			string s = string.Empty;
			// ln is pre-incremented, so scanning starts on the row after ln and ends at the first
			// null or empty line.
			while (!string.IsNullOrEmpty(s = cbk.GetLineString(cprm.CurPg, ln += 1)))
			{
				Match mch = NoteNumber_Rgx.Match(s);
				if (mch.Success)
				{
					// Leading spaces of the match are dropped; the rest is written at CurCl-1 with
					// length t.Length-1.
					string t = new string(mch.Value.SkipWhile(d => d == ' ').ToArray());
					if (t.Length > 0) cbk.SetLineString(cprm.CurPg, ln, t, cprm.CurCl - 1, t.Length-1);
				}
			}
			return true;
		}

		/// <summary>
		/// 中下線、裏面点字用の下線を打刻します
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cpr">編集情報の引数クラス</param>
		/// <param name="ch">文字</param>
		/// <param name="wdsp">"既存文字"</param>
		protected bool SetBackFaceLine(CBook cbk, CCalvifenPram cpr, char ch = 'L', int wdsp = 2)
		{
			// CurCl must be at least 2, because the back-face handlers write their two-character
			// numbers at CurCl-2.
			if (cpr.CurCl < 2 || cpr.CurCl > (cpr.Cell - 1)) return false;
			// The check looks at wdsp columns starting at CurCl itself, unlike
			// CheckingInsertGuideline, and runs on a clone.
			if (!CheckingInsertBackfaceLine(cbk, cpr.Clone(), wdsp)) return false;
			if (cpr.CurLn < cpr.AutoPage) cpr.CurCl = cpr.AutoPage;
			// Editing happens on a copy of the page, which is written back with CopyPage only at
			// the end.
			CPage pge = cbk.ClonePage(cpr.CurPg);
			// Passes the guide character to the page editor as an option code: 1 for 'L' or any
			// other character, 2 for '_', 3 for '='.
			int opt = 1;
			if (ch == '_') opt = 2;
			if (ch == '=') opt = 3;
			// The starting page and line form the minimum result; the editor's result replaces it
			// only if it is larger.
			cpr.IResult = (cpr.CurPg * 100)+(cpr.CurLn);
			CCalvifenPram cp = cpr.Clone();
			pge = new CEditInPageOnly_BackFace_VerticalLineFromCursor().ActionInPage(pge, cp, opt);
			if (cpr.IResult < cp.IResult) cpr.IResult = cp.IResult;
			cbk.CopyPage(cpr.CurPg, pge);
			return true;
		}

		/// <summary>
		/// 指定箇所に中下線 または 裏面点字用の下線を引くための条件となる文字列の記載状況を確認します。
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cpr">編集情報の引数クラス</param>
		/// <param name="wdsp">下線となる予定の文字を書き換えられるか "既存文字"</param>
		/// <returns>処理のステータス（true:条件ヒット=下線の設置がOK、false:条件非ヒット=設置がNG）</returns>
		private bool CheckingInsertBackfaceLine(CBook cbk, CCalvifenPram cpr, int wdsp = 2)
		{
			// A width of 0 or less turns the check off; otherwise every slice from CurLn down must
			// be full-width whitespace.
			if (wdsp <= 0) return true;
			if (cpr.CurLn < cpr.AutoPage) cpr.CurCl = cpr.AutoPage;
			int r = cpr.CurLn - 1;
			bool flg = true;
			string s = string.Empty;
			while (!string.IsNullOrEmpty(s = cbk.GetLineString(cpr.CurPg, r += 1, cpr.CurCl, wdsp)))
			{
				if (!string.IsNullOrWhiteSpace(s) || s.Length != wdsp)
				{ flg = false; break; }
			}
			return flg;
		}

		/// <summary>
		/// Decides where the multi-page handlers stop, from the first lines of consecutive pages
		/// and from the next page's text.
		/// </summary>
		protected CCheckStopping Stops = new CCheckStopping();
		/// <summary>
		/// Used by the back-face center and frame handlers to pick out rows carrying symbol text
		/// next to a line; the second group in each match is removed before writing.
		/// </summary>
		protected Regex SymbolsRgx = new Regex(@"(7#[A-J]{1,3}4{0,1}7|#[A-J]{1,3}4{0,1}|7;,{0,2}[A-Z]{1,5}4{0,1}7|;,{0,2}[A-Z]{1,5}4{0,1}|7\S{1,2}4{0,1}7|\s.4)(_X{2,}L|[;""]\-{1,2}.)");
		protected Regex ParagraphSignsRgx = new Regex(@"\s{3,}[7\-]{0,1}(#[A-J]{1,2}|;,{0,2}[A-Z]{1,4})4{0,1}[7\-]{0,1}\s{2}");
		protected Regex NoteNumber_Rgx = new Regex(@"\s{2,};(?:#[A-J]+)?2\S");
		protected Regex PLRgx = new Regex(@"\s{2};P#[A-J]{1,2}\s(\\O\s){0,1};L#[A-J]{1,2}");
	}



	/// <summary>
	/// 該当ページの番号などの名称に番号を打刻します。
	/// </summary>
	internal class CGuideLineOfFixedLineNumbersInPage : CGuideLine_Base
	{

		/// <summary>
		/// 下線、横線についての編集工程
		/// </summary>
		internal override CCalvifenEditAction MyName { get { return CCalvifenEditAction.SetGuideLineOfFixedNumberInPage; } }
		/// <summary>
		/// ページ編集向けの名称
		/// </summary>
		/// <returns>該当の下線、横線についてのページ編集向けの工程名称</returns>
		internal override CCalvifenEditAction ToOnlyInPage()
		{
			return MyName;
		}
		/// <summary>
		/// 問題範囲を対象にするか
		/// </summary>
		internal override bool IsInProblem() { return false; }
		/// <summary>
		/// 下線、横線についての編集工程を指定のクラスに基づき実行します。
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cprm">編集情報の引数クラス</param>
		/// <param name="pgn">【true】条件付で、該当対象ページにページ番号の付与を行います。</param>
		/// <returns>処理のステータス（true:実行、false:不実行）</returns>
		internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
		{
			// The width of 5 requires five blank columns, starting one left of CurCl, on every row
			// before anything is drawn.
			if (!SetCharForGuideLine(cbk, cprm, 'L', 5)) return false;
			// Starts at the first multiple of 5 at or after CurLn, and never before 5: CurLn 3
			// starts at 5, CurLn 7 starts at 10. It then numbers every fifth line.
			for (int i = (((cprm.CurLn < (5)) ? (5) : cprm.CurLn) + 4) / 5 * 5; i < cbk.NthPage(cprm.CurPg).MaxLine(); i += 5)
			{
				string s = NumberToNabccNumber(i);
				// The three-character number ('#' plus two digits) starts at CurCl-1, so its
				// middle character lands on the guide-line column.
				cbk.SetLineString(cprm.CurPg, i, s, cprm.CurCl - 1, s.Length);
			}
			SetInterLineForGuideLine(cbk, cprm);
			// The page number is added only when drawing began at the page's first editable line.
			if (pgn && cprm.CurLn == cprm.AutoPage) PlusPageNumber(cbk, cprm);
			return true;
		}

	}



	/// <summary>
	/// 対象問題内で、該当ページの番号などの名称に番号を打刻します。
	/// </summary>
	internal class CGuideLineOfFixedLineNumbersInProblem : CGuideLine_Base
	{
		/// <summary>
		/// 下線、横線についての編集工程
		/// </summary>
		internal override CCalvifenEditAction MyName { get { return CCalvifenEditAction.SetGuideLineOfFixedNumberInProblem; } }
		/// <summary>
		/// ページ編集向けの名称
		/// </summary>
		/// <returns>該当の下線、横線についてのページ編集向けの工程名称</returns>
		internal override CCalvifenEditAction ToOnlyInPage()
		{
			// Maps back to the single-page action, which CheckZenvilia uses to look up the page
			// handler.
			return CCalvifenEditAction.SetGuideLineOfFixedNumberInPage;
		}
		/// <summary>
		/// 問題範囲を対象にするか
		/// </summary>
		internal override bool IsInProblem() { return true; }

		/// <summary>
		/// 下線、横線についての編集工程を指定のクラスに基づき実行します。
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cprm">編集情報の引数クラス</param>
		/// <param name="pgn">【true】条件付で、該当対象ページにページ番号の付与を行います。</param>
		/// <returns>処理のステータス（true:実行、false:不実行）</returns>
		internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
		{
			// One page handler is reused for each page; each page gets its own parameter clone, so
			// page edits never move the caller's CurPg or CurLn.
			var cDot = new CGuideLineOfFixedLineNumbersInPage();
			int i = cprm.CurPg - 1;
			cprm.IResult = (cprm.CurPg * 100) + cprm.CurLn;
			while ((i += 1) <= cbk.MaxPage())
			{
				CCalvifenPram cp = cprm.Clone(); cp.CurPg = i;
				// Only the first page starts at the caller's line; later pages start at AutoPage.
				if (i > cprm.CurPg) cp.CurLn = cprm.AutoPage;
				if (!cDot.SetGuideLine(cbk, cp, pgn)) break;
				// Keeps the largest page and line result across all pages drawn.
				if (cprm.IResult < cp.IResult) cprm.IResult = cp.IResult;
				// Stops after the last page, when the first lines of this page and the next do not
				// pass CheckPageLine, or when the next page's first text line between LM and RM is
				// a stop.
				if (i == cbk.MaxPage() || !Stops.CheckPageLine(cbk.GetLineString(i, 0), cbk.GetLineString(i + 1, 0)) ||
					Stops.StopAction(cbk.GetLineString(i + 1, cp.AutoPage, cp.LM, cp.RM - cp.LM), cp.KindOfEditBook)) break;
			}
			return true;
		}

	}



	/// <summary>
	/// 該当ページの裏面点字用に番号を打刻します。
	/// </summary>
	internal class CGuideLineBackFaceOfFixedLineNumbersInPage : CGuideLine_Base
	{
		/// <summary>
		/// 下線、横線についての編集工程
		/// </summary>
		internal override CCalvifenEditAction MyName { get { return CCalvifenEditAction.SetGuideLineBackFaceOfFixedNumberInPage; } }
		/// <summary>
		/// ページ編集向けの名称
		/// </summary>
		/// <returns>該当の下線、横線についてのページ編集向けの工程名称</returns>
		internal override CCalvifenEditAction ToOnlyInPage()
		{
			return MyName;
		}
		/// <summary>
		/// 問題範囲を対象にするか
		/// </summary>
		internal override bool IsInProblem() { return false; }
		/// <summary>
		/// 下線、横線についての編集工程を指定のクラスに基づき実行します。
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cprm">編集情報の引数クラス</param>
		/// <param name="pgn">【true】条件付で、該当対象ページにページ番号の付与を行います。</param>
		/// <returns>処理のステータス（true:実行、false:不実行）</returns>
		internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
		{
			// Draws the back-face line with '_' and a two-column check, whatever wdsp is passed.
			if (!SetBackFaceLine(cbk, cprm, '_', 2)) return false;
			for (int i = (((cprm.CurLn < (5)) ? (5) : cprm.CurLn) + 4) / 5 * 5; i < cbk.NthPage(cprm.CurPg).MaxLine(); i += 5)
			{
				string s = NumberToNabccNumber(i).Substring(1);
				cbk.SetLineString(cprm.CurPg, i, s, cprm.CurCl - 2, s.Length);
			}
			return true;
		}

	}



	/// <summary>
	/// 対象問題内で、該当ページの裏面点字用に番号を打刻します。
	/// </summary>
	internal class CGuideLineBackFaceOfFixedLineNumbersInProblem : CGuideLine_Base
	{
		/// <summary>
		/// 下線、横線についての編集工程
		/// </summary>
		internal override CCalvifenEditAction MyName { get { return CCalvifenEditAction.SetGuideLineBackFaceOfFixedNumberInProblem; } }
		/// <summary>
		/// ページ編集向けの名称
		/// </summary>
		/// <returns>該当の下線、横線についてのページ編集向けの工程名称</returns>
		internal override CCalvifenEditAction ToOnlyInPage()
		{
			return CCalvifenEditAction.SetGuideLineBackFaceOfFixedNumberInPage;
		}
		/// <summary>
		/// 問題範囲を対象にするか
		/// </summary>
		internal override bool IsInProblem() { return true; }

		/// <summary>
		/// 下線、横線についての編集工程を指定のクラスに基づき実行します。
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cprm">編集情報の引数クラス</param>
		/// <param name="pgn">【true】条件付で、該当対象ページにページ番号の付与を行います。</param>
		/// <returns>処理のステータス（true:実行、false:不実行）</returns>
		internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
		{
			// Same page walk as CGuideLineOfFixedLineNumbersInProblem, driving the back-face
			// numbering handler.
			var cDot = new CGuideLineBackFaceOfFixedLineNumbersInPage();
			int i = cprm.CurPg - 1;
			cprm.IResult = (cprm.CurPg * 100) + cprm.CurLn;
			while ((i += 1) <= cbk.MaxPage())
			{
				CCalvifenPram cp = cprm.Clone(); cp.CurPg = i;
				if (i > cprm.CurPg) cp.CurLn = cprm.AutoPage;
				if (!cDot.SetGuideLine(cbk, cp, pgn)) break;
				if (cprm.IResult < cp.IResult) cprm.IResult = cp.IResult;
				if (i == cbk.MaxPage() || !Stops.CheckPageLine(cbk.GetLineString(i, 0), cbk.GetLineString(i + 1, 0)) ||
					Stops.StopAction(cbk.GetLineString(i + 1, cp.AutoPage, cp.LM, cp.RM - cp.LM), cp.KindOfEditBook)) break;
			}
			return true;
		}
	}



	/// <summary>
	/// 該当ページの 中下線、裏面点字用の下線を打刻します
	/// </summary>
	internal class CGuideLineBackFaceOfCenterInPage : CGuideLine_Base
	{
		/// <summary>
		/// 下線、横線についての編集工程
		/// </summary>
		internal override CCalvifenEditAction MyName { get { return CCalvifenEditAction.SetGuideLineBackFaceOfCenterInPage; } }
		/// <summary>
		/// ページ編集向けの名称
		/// </summary>
		/// <returns>該当の下線、横線についてのページ編集向けの工程名称</returns>
		internal override CCalvifenEditAction ToOnlyInPage()
		{
			return MyName;
		}
		/// <summary>
		/// 問題範囲を対象にするか
		/// </summary>
		internal override bool IsInProblem() { return false; }
		/// <summary>
		/// 下線、横線についての編集工程を指定のクラスに基づき実行します。
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cprm">編集情報の引数クラス</param>
		/// <param name="pgn">【true】条件付で、該当対象ページにページ番号の付与を行います。</param>
		/// <returns>処理のステータス（true:実行、false:不実行）</returns>
		internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
		{
			// Same back-face line as the fixed-number version; only the rows that receive numbers
			// differ.
			if (!SetBackFaceLine(cbk, cprm, '_', 2)) return false;
			int i = cprm.CurLn - 1;
			string s = null;
			while ((s = cbk.GetLineString(cprm.CurPg, i += 1)) != null)
			{
				// A stop line ends numbering even if later rows would match.
				if (Stops.StopAction(s, cprm.KindOfEditBook)) break;
				// Only rows containing symbol text matching SymbolsRgx get their row number.
				if (SymbolsRgx.Match(s).Success)
				{
					string s1 = NumberToNabccNumber(i).Substring(1);
					cbk.SetLineString(cprm.CurPg, i, s1, cprm.CurCl - 2, s1.Length);
				}
			}
			return true;
		}

	}



	/// <summary>
	/// 該当ページの裏面点字用に番号を打刻します。
	/// </summary>
	internal class CGuideLineBackFaceOfCenterInProblem : CGuideLine_Base
	{
		/// <summary>
		/// 下線、横線についての編集工程
		/// </summary>
		internal override CCalvifenEditAction MyName { get { return CCalvifenEditAction.SetGuideLineBackFaceOfCenterInProblem; } }
		/// <summary>
		/// ページ編集向けの名称
		/// </summary>
		/// <returns>該当の下線、横線についてのページ編集向けの工程名称</returns>
		internal override CCalvifenEditAction ToOnlyInPage()
		{
			return CCalvifenEditAction.SetGuideLineBackFaceOfCenterInPage;
		}
		/// <summary>
		/// 問題範囲を対象にするか
		/// </summary>
		internal override bool IsInProblem() { return true; }
		/// <summary>
		/// 下線、横線についての編集工程を指定のクラスに基づき実行します。
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cprm">編集情報の引数クラス</param>
		/// <param name="pgn">【true】条件付で、該当対象ページにページ番号の付与を行います。</param>
		/// <returns>処理のステータス（true:実行、false:不実行）</returns>
		internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
		{
			// Same page walk as the other range handlers, driving
			// CGuideLineBackFaceOfCenterInPage.
			var cDot = new CGuideLineBackFaceOfCenterInPage();
			int i = cprm.CurPg - 1;
			cprm.IResult = (cprm.CurPg * 100) + cprm.CurLn;
			while ((i += 1) <= cbk.MaxPage())
			{
				CCalvifenPram cp = cprm.Clone(); cp.CurPg = i;
				if (i > cprm.CurPg) cp.CurLn = cprm.AutoPage;
				if (!cDot.SetGuideLine(cbk, cp, pgn)) break;
				if (cprm.IResult < cp.IResult) cprm.IResult = cp.IResult;
				if (i == cbk.MaxPage() || !Stops.CheckPageLine(cbk.GetLineString(i, 0), cbk.GetLineString(i + 1, 0)) ||
					Stops.StopAction(cbk.GetLineString(i + 1, cp.AutoPage, cp.LM, cp.RM - cp.LM), cp.KindOfEditBook)) break;
			}
			return true;
		}

	}



	/// <summary>
	/// 該当ページの枠囲み文章の開始から終了までの格子線を横線を敷きます
	/// </summary>
	internal class CGuideLineOfItemsOnFrameInPage : CGuideLine_Base
	{
		/// <summary>
		/// 下線、横線についての編集工程
		/// </summary>
		internal override CCalvifenEditAction MyName { get { return CCalvifenEditAction.SetGuideLineOfItemsOnFrameInPage; } }
		/// <summary>
		/// ページ編集向けの名称
		/// </summary>
		/// <returns>該当の下線、横線についてのページ編集向けの工程名称</returns>
		internal override CCalvifenEditAction ToOnlyInPage()
		{
			return MyName;
		}
		/// <summary>
		/// 問題範囲を対象にするか
		/// </summary>
		internal override bool IsInProblem() { return false; }
		/// <summary>
		/// 下線、横線についての編集工程を指定のクラスに基づき実行します。
		/// </summary>
		/// <param name="cbk">編集対象の冊子クラス</param>
		/// <param name="cprm">編集情報の引数クラス</param>
		/// <param name="pgn">【true】条件付で、該当対象ページにページ番号の付与を行います。</param>
		/// <returns>処理のステータス（true:実行、false:不実行）</returns>
		internal override bool SetGuideLine(CBook cbk, CCalvifenPram cprm, bool pgn = true, int wdsp = 5)
		{
			// Both frame lines are searched from CurLn, so a frame that begins above the start
			// line is not found.
			int topPX = ExistOpenFrame(cbk, cprm);
			int fotPX = ExistCloseFrame(cbk, cprm);
			if (topPX < 0 || fotPX < 0) return false;
			if (topPX >= fotPX) return false;
			// Draws 'L' only from the opening frame line through the closing one.
			if (!SetCharForGuideLine(cbk, cprm, topPX, fotPX, 'L', 5)) return false;
			int i = topPX - 1;
			string s = null;
			while ((s = cbk.GetLineString(cprm.CurPg, i += 1)) != null)
			{
				if (i > fotPX) break;
				string s1 = "";
				// Builds the text to write from every symbol match on the row: each match
				// contributes the part before its last "_XX", ";-" or "\"-" marker, and a marker
				// at position 0 adds nothing.
				foreach (Match mch in SymbolsRgx.Matches(s).OfType<Match>())
				{
					// Before each match is appended, a trailing '4' and then a trailing '7' are
					// cut from what was already collected, so only the last piece keeps those
					// characters.
					if (s1.LastOrDefault() == '4') s1 = s1.Substring(0, s1.Length - 1);
					if (s1.LastOrDefault() == '7') s1 = s1.Substring(0, s1.Length - 1);
					int p = -1;
					if ((p = mch.Value.LastIndexOf("_XX")) > 0)
					{ s1 += mch.Value.Substring(0, p); }
					else if ((p = mch.Value.LastIndexOf(";-")) > 0)
					{ s1 += mch.Value.Substring(0, p); }
					else if ((p = mch.Value.LastIndexOf("\"-")) > 0)
					{ s1 += mch.Value.Substring(0, p); }
				}
				if (s1.Length > 0)
					cbk.SetLineString(cprm.CurPg, i, s1, cprm.CurCl - 1, s1.Length);
			}
			// Inter-line marks stay within the frame bounds.
			SetInterLineForGuideLine(cbk, cprm,topPX,fotPX);
			// Adds the page number only when the frame opens on the page's first editable line.
			if (pgn && topPX == cprm.AutoPage) PlusPageNumber(cbk, cprm);
			return true;
		}
	}
}
