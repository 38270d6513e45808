/*
 * For every page, finds choice lines matched by RgxChoiceNumber and indents the unindented lines
 * that follow each one so they line up under it. The choice line sets the target indent, and a
 * blank line or a line with some other indent ends the run. The spaces are added through
 * InsertSpacesOnTop, which edits the book itself.
 */
namespace CWinktnEditdll
{
	using RalveTor;
	using System.Linq;
	using System.Text.RegularExpressions;

	/// <summary>
	/// 英検　選択肢のスペース　(A選択肢からスペースを削除する）
	/// </summary>
	/// <seealso cref="CWinktnEditdll.ArrangeEiken_Base" />
	internal class ArrangeEiken_ArrangeChoices : ArrangeEiken_Base
	{

		internal override bool IsMyName(CCalvifenEditAction act)
		{
			return act == CCalvifenEditAction.EikenReformat_Choices;
		}

		internal override bool MyAction(CBook cbk, CCalvifenPram cpr)
		{
			cpr.IResult = 0;
			if (cbk.MaxPage() < 1)
			{
				return false;
			}
			CCalvifenPram ckp = cpr.Clone();
			ckp.EditMode = EditMode.Edit_InsertWordWrapWrite;
			ckp.KindOfEditBook = CKindOfEditBook.Eiken;
			ckp.ClearNextLinePosition(0);
			ckp.CurCl = 0;
			ckp.LM = 0;
			ckp.RM = ckp.Cell;
			int norm = 0;
			// The target indent is the choice line's leading spaces plus 3, so a choice line with
			// 2 leading spaces gives 5; it is recomputed at every choice line.
			int yousu = 4;
			ckp.CurPg = 0;
			while (++ckp.CurPg <= cbk.MaxPage())
			{
				CPage cpg = cbk.ClonePage(ckp.CurPg);
				string tmp = string.Empty;
				ckp.CurLn = ckp.AutoPage - 1;
				// Reading starts at AutoPage and stops at the first null or empty line; a
				// whitespace-only line is not empty, so it only ends the run.
				while (!string.IsNullOrEmpty(tmp = cpg.GetLineString(++ckp.CurLn)))
				{
					if (string.IsNullOrWhiteSpace(tmp))
					{
						norm = 0;
						continue;
					}
					if (RgxChoiceNumber.Match(tmp).Success)
					{
						norm = 1;
						yousu = tmp.TakeWhile(d => d == ' ').Count() + 3;
						continue;
					}
					var spc = tmp.TakeWhile(d => d == ' ').Count();
					if (norm == 1)
					{
						if (spc == 0)
						{
							InsertSpacesOnTop(cbk, ckp, yousu, 0);
							// The cloned page is out of date after the insertion, so it is cloned
							// again before the next line is read.
							cpg = cbk.ClonePage(ckp.CurPg);
							continue;
						}
						if (spc != yousu)
						{
							norm = 0;
						}
					}
				}
			}
			return true;
		}

	}
}
