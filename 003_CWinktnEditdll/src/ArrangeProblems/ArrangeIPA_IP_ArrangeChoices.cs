/*
 * For every page, finds choice lines matched by RgxIPChoices and computes a continuation indent
 * from each one. Following unindented lines get that many spaces through InsertSpacesOnTop. A
 * blank line or a line with a different indent ends the run.
 */
using RalveTor;
using System.Linq;
using System.Text.RegularExpressions;
namespace CWinktnEditdll
{
	/// <summary>
	/// IPAとIP　選択肢のスペース　(A選択肢からスペースを削除する）
	/// </summary>
	internal class ArrangeIPA_IP_ArrangeChoices : ArrangeEiken_Base
	{
		private Regex RgxIPChoices = new Regex(@"^\s\s([;#]?[ABCFDEI\*<%\$\[:\\\?\]W]4|7[;#][A-J]7)\s\s\S");

		internal override bool IsMyName(CCalvifenEditAction act)
		{
			return act == CCalvifenEditAction.IPa_ReformatChoices;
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
			int yousu = 2;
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
					if (RgxIPChoices.Match(tmp).Success)
					{
						norm = 1;
						// The indent is the leading spaces plus the length of the first space-free
						// run. For example, '  A4  text' gives 2 + 2 = 4.
						yousu = tmp.TakeWhile(d => d == ' ').Count() + tmp.SkipWhile(d => d == ' ').TakeWhile(d => d != ' ').Count();
						continue;
					}
					var spc = tmp.TakeWhile(d => d == ' ').Count();
					if (norm == 1)
					{
						if (spc == 0)
						{
							// InsertSpacesOnTop edits the book directly, so the page is cloned
							// again before reading on.
							InsertSpacesOnTop(cbk, ckp, yousu, 0);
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
