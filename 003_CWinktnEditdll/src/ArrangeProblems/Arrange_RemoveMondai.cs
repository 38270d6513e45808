/*
 * Checks only the first line read from each page, starting at AutoPage. If it contains PMondai,
 * six characters at index 4 are removed and six spaces are appended so the length stays the same.
 * Changed pages are copied back.
 */
namespace CWinktnEditdll
{
	using RalveTor;
	using System.Linq;

	/// <summary>
	/// 問題番号削除
	/// </summary>
	/// <seealso cref="CWinktnEditdll.ArrangeEiken_Base" />
	internal class Arrange_RemoveMondai : ArrangeEiken_Base
	{
		private string PMondai = "    )0\"OB #";

		internal override bool IsMyName(CCalvifenEditAction act)
		{
			return act == CCalvifenEditAction.Reformat_RemoveMondai;
		}

		internal override bool MyAction(CBook cbk, CCalvifenPram cpr)
		{
			cpr.IResult = 0;
			if (cbk.MaxPage() < 1)
			{
				return false;
			}
			CCalvifenPram ckp = cpr.Clone();
			ckp.CurCl = 0;
			ckp.LM = 0;
			ckp.RM = ckp.Cell;
			ckp.CurPg = 0;
			int max = cbk.MaxPage();
			while (++ckp.CurPg <= max)
			{
				var work = false;
				CPage cpg = cbk.ClonePage(ckp.CurPg);
				string tmp = string.Empty;
				ckp.CurLn = ckp.AutoPage - 1;
				// This is an if, not a while, so exactly one line per page is examined.
				if (!string.IsNullOrEmpty(tmp = cpg.GetLineString(++ckp.CurLn)))
				{
					if (tmp.Contains(PMondai))
					{
						work = true;
						// The cut is at fixed index 4 wherever PMondai occurs. With PMondai at the
						// line start, its four spaces stay and the six characters after them are
						// removed, leaving '#' at index 4.
						tmp = tmp.Remove(4, 6) + "      ";
						cpg.SetLineString(ckp.CurLn, tmp);
					}
				}
				if (work)
				{
					cbk.CopyPage(ckp.CurPg, cpg);
				}
			}
			return true;
		}
	}
}
