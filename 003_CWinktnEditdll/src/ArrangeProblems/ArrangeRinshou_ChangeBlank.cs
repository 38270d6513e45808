/*
 * Rewrites blank markers in each non-blank line of every page that contains PreBlank. Every
 * PreBlank becomes Blank, then the single whitespace after '_XXL' is dropped where the lookahead
 * group matches the following text. Pages are edited on a clone and copied back only if a line
 * changed.
 */
namespace CWinktnEditdll
{
	using RalveTor;
	using System.Linq;
	using System.Text.RegularExpressions;

	/// <summary>
	/// 臨床アレンジ　もとになる改行コードを書き換える
	/// </summary>
	/// <seealso cref="CWinktnEditdll.ArrangeEiken_Base" />
	internal class ArrangeRinshou_ChangeBlank : ArrangeEiken_Base
	{
		private string PreBlank = "XXXL";

		private string Blank = "_XXL";

		private string BlankSpc = "_XXL ";

		internal override bool IsMyName(CCalvifenEditAction act)
		{
			return act == CCalvifenEditAction.RinshouReformat_ChangeBlank;
		}

		/// <summary>
		/// 実行
		/// </summary>
		/// <param name="cbk">The CBK.</param>
		/// <param name="cpr">The CPR.</param>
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
				while (!string.IsNullOrEmpty(tmp = cpg.GetLineString(++ckp.CurLn)))
				{
					if (!string.IsNullOrWhiteSpace(tmp))
					{
						// Lines without PreBlank are left untouched, even if they already hold
						// '_XXL ' followed by a lookahead character.
						if (tmp.Contains(PreBlank))
						{
							work = true;
							tmp = tmp.Replace(PreBlank, Blank);
							// The lookahead consumes nothing, so '_XXL S' becomes '_XXLS'. This
							// applies across the whole line, including '_XXL ' sequences that were
							// there before the replacement.
							tmp = Regex.Replace(tmp, @"_XXL\s(?=([9'SLT]|""[\*Q]|K""T))", Blank);
							cpg.SetLineString(ckp.CurLn, tmp);
						}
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
