/*
 * Replaces every PreBlank with Blank in each non-blank line of every page. Edits go to a cloned
 * page, which CopyPage writes back only if at least one line changed.
 */
namespace CWinktnEditdll
{
	using RalveTor;
	using System.Linq;

	/// <summary>
	/// 英検ブランクアレンジ
	/// </summary>

	/// <seealso cref="CWinktnEditdll.ArrangeEiken_Base" />
	internal class ArrangeEiken_ChangeBlank : ArrangeEiken_Base
	{
		private string PreBlank = "XXXX";

		private string Blank = "_XXL";

		internal override bool IsMyName(CCalvifenEditAction act)
		{
			return act == CCalvifenEditAction.EikenReformat_ChangeBlank;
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
				// Lines are read from AutoPage until GetLineString returns null or empty, which
				// ends that page.
				while (!string.IsNullOrEmpty(tmp = cpg.GetLineString(++ckp.CurLn)))
				{
					if (!string.IsNullOrWhiteSpace(tmp))
					{
						if (tmp.Contains(PreBlank))
						{
							work = true;
							tmp = tmp.Replace(PreBlank, Blank);
							cpg.SetLineString(ckp.CurLn, tmp);
						}
					}
				}
				// Pages with no replacement are never written back.
				if (work)
				{
					cbk.CopyPage(ckp.CurPg, cpg);
				}
			}
			return true;
		}
	}
}
