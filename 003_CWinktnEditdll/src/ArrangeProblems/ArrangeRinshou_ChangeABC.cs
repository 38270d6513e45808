/*
 * Rewrites two line shapes in every non-blank line of every page, working on a cloned page. For
 * Rgx8abc lines, the character after the two leading spaces becomes ';'. For Rgxabc lines, a ';'
 * is put before the mark and before each of the first two ',X' items. Pages are copied back only
 * when changed.
 */
namespace CWinktnEditdll
{
	using RalveTor;
	using System.Text.RegularExpressions;

	/// <summary>
	/// 臨床検査技師 ＡＢＣの先頭1文字目のスペースを「＜」に書き換える
	/// </summary>

	/// <seealso cref="CWinktnEditdll.ArrangeEiken_Base" />
	internal class ArrangeRinshou_ChangeABC : ArrangeEiken_Base
	{
		private Regex Rgx8abc = new Regex(@"^\s\s8[A-E]4\s\s");

		private Regex Rgxabc = new Regex(@"^\s\s[A-E]4\s\s(,[A-E]\s+){2}");

		internal override bool IsMyName(CCalvifenEditAction act)
		{
			return act == CCalvifenEditAction.RinshouReformat_ChangeABC;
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
						if (Rgx8abc.Match(tmp).Success)
						{
							work = true;
							// Index 2 is the character right after the two leading spaces, so '
							// 8B4  …' becomes '  ;B4  …' with its length unchanged.
							tmp = tmp.Remove(2, 1);
							tmp = tmp.Insert(2, ";");
							cpg.SetLineString(ckp.CurLn, tmp);
						}
						// The test runs on the possibly rewritten tmp; a line changed above has
						// ';' at index 2 and so no longer fits Rgxabc.
						if (Rgxabc.Match(tmp).Success)
						{
							work = true;
							// For example, '  B4  ,A   ,C' becomes '  ;B4  ;,A ;,C', so the gap
							// between the two items shrinks to one space.
							tmp = Regex.Replace(tmp, @"^\s\s([A-E]4)\s\s(,[A-E])\s+(,[A-E])", "  ;$1  ;$2 ;$3");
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
