/*
 * Two passes adjust dialogue speaker lines, both working on clones of cpr. SpeakerABC finds lines
 * matching RgxConversationABC. Where the mark starts with a comma, it writes ';' at column 2,
 * stores the page, and indents following unindented lines by 6. SpeakerOthers runs second, so it
 * reads the book as SpeakerABC left it. It applies the same 6-space indenting after lines matched
 * by RgxSmallProblemNumberOrNoPeriod, leaving RgxConversation lines alone.
 */
namespace CWinktnEditdll
{
	using RalveTor;
	using System.Linq;
	using System.Text.RegularExpressions;
	/// <summary>
	/// 対話文の話し手の拡張
	/// </summary>
	/// <seealso cref="CWinktnEditdll.ArrangeEiken_Base" />
	internal class ArrangeEiken_Conversation_ABC : ArrangeEiken_Base
	{
		/// <summary>
		/// Matches two spaces, then either ',A' or ';,' with a letter B to Z, then '3', whitespace
		/// and a non-space character; only the ',A' form lacks the leading ';'.
		/// </summary>
		private Regex RgxConversationABC = new Regex(@"^\s{2}(?:,A|;,[B-Z])3\s\S");

		/// <summary>
		/// Matches any speaker line: two spaces, a comma, then text up to '3' followed by
		/// whitespace and text.
		/// </summary>
		private Regex RgxConversation = new Regex(@"^\s{2},.+?3\s\S");

		internal override bool IsMyName(CCalvifenEditAction act)
		{
			if (act != CCalvifenEditAction.EikenReformat_Speaker)
			{
				return false;
			}
			return true;
		}

		internal override bool MyAction(CBook cbk, CCalvifenPram cpr)
		{
			cpr.IResult = 0;
			if (cbk.MaxPage() < 1)
			{
				return false;
			}
			SpeakerABC(cbk, cpr);
			SpeakerOthers(cbk, cpr);
			return true;
		}

		/// <summary>
		/// スピーカーのA,Bの書き換え
		/// </summary>
		/// <param name="cbk">The CBK.</param>
		/// <param name="cpr">The CPR.</param>
		private bool SpeakerABC(CBook cbk, CCalvifenPram cpr)
		{
			CCalvifenPram ckp = cpr.Clone();
			ckp.EditMode = EditMode.Edit_InsertWordWrapWrite;
			ckp.KindOfEditBook = CKindOfEditBook.Eiken;
			ckp.Scroll = true;
			ckp.ClearNextLinePosition(0);
			ckp.CurCl = 0;
			ckp.LM = 0;
			ckp.RM = ckp.Cell;
			int norm = 0;
			ckp.CurPg = 0;
			while (++ckp.CurPg <= cbk.MaxPage())
			{
				CPage cpg = cbk.ClonePage(ckp.CurPg);
				string tmp = string.Empty;
				ckp.CurLn = ckp.AutoPage - 1;
				while (!string.IsNullOrEmpty(tmp = cpg.GetLineString(++ckp.CurLn)))
				{
					if (string.IsNullOrWhiteSpace(tmp))
					{
						norm = 0;
						continue;
					}
					else
					{
						var match = this.RgxConversationABC.Match(tmp);
						if (match.Success)
						{
							// match.Value starts with two spaces, so its first non-space character
							// is ',' only for the ',A' form; the ';,' form is left as it is.
							if (match.Value.FirstOrDefault(d => d != ' ') == ',')
							{
								ckp.CurCl = 2;
								cpg = InsWrite.EditChar(cbk, cpg, ckp, ';', 0);
								// EditChar returns the edited page, and it is stored at once so
								// that later InsertSpacesOnTop calls work on the updated book.
								cbk.CopyPage(ckp.CurPg, cpg);
							}
							norm = 1;
							continue;
						}
					}
					var spc = tmp.TakeWhile(d => d == ' ').Count();
					// Inside a run, an unindented line gets 6 spaces, and the page is cloned again
					// so the next read sees the change.
					if (spc == 0 && norm == 1)
					{
						InsertSpacesOnTop(cbk, ckp, 6, 0);
						cpg = cbk.ClonePage(ckp.CurPg);
						continue;
					}
					// Only a line already indented by exactly 6 keeps the run going; any other
					// indent ends it.
					if (spc != 6 || norm != 1)
					{
						norm = 0;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// スピーカーの A,Bを除くスペースの修正
		/// </summary>
		/// <param name="cbk">The CBK.</param>

		/// <param name="cpr">The CPR.</param>

		private bool SpeakerOthers(CBook cbk, CCalvifenPram cpr)
		{
			CCalvifenPram ckp = cpr.Clone();
			ckp.EditMode = EditMode.Edit_InsertWordWrapWrite;
			ckp.KindOfEditBook = CKindOfEditBook.Eiken;
			ckp.Scroll = true;
			ckp.ClearNextLinePosition(0);
			ckp.CurCl = 0;
			ckp.LM = 0;
			ckp.RM = ckp.Cell;
			int norm = 0;
			ckp.CurPg = 0;
			while (++ckp.CurPg <= cbk.MaxPage())
			{
				CPage cpg = cbk.ClonePage(ckp.CurPg);
				string tmp = string.Empty;
				ckp.CurLn = ckp.AutoPage - 1;
				while (!string.IsNullOrEmpty(tmp = cpg.GetLineString(++ckp.CurLn)))
				{
					if (string.IsNullOrWhiteSpace(tmp))
					{
						norm = 0;
						continue;
					}
					else
					{
						var match = this.RgxSmallProblemNumberOrNoPeriod.Match(tmp);
						if (match.Success)
						{
							norm = 1;
							continue;
						}
					}
					// Speaker lines inside a run neither end it nor get indented.
					if (RgxConversation.Match(tmp).Success)
					{
						continue;
					}
					var spc = tmp.TakeWhile(d => d == ' ').Count();
					if (spc == 0 && norm == 1)
					{
						InsertSpacesOnTop(cbk, ckp, 6, 0);
						cpg = cbk.ClonePage(ckp.CurPg);
						continue;
					}
					if (spc != 6 || norm != 1)
					{
						norm = 0;
					}
				}
			}
			return true;
		}
}
}
