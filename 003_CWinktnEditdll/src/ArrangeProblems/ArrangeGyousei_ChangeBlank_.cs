/*
 * Rewrites blank markers in each non-blank line of every page in three steps. First, PreBlank is
 * plainly replaced by Blank. Second, every RgxPreBlank match is rewritten. Third, on lines
 * matching RgxSelectConbination, one of the two spaces between adjacent choice marks is removed.
 * Edits go to a cloned page, which is copied back only if some line changed.
 */
namespace CWinktnEditdll
{
	using RalveTor;
	using System.Linq;
	using System.Text.RegularExpressions;

	/// <summary>
	/// 行政書士ブランクアレンジ
	/// </summary>

	/// <seealso cref="CWinktnEditdll.ArrangeEiken_Base" />
	internal class ArrangeGyousei_ChangeBlank : ArrangeEiken_Base
	{
		private string PreBlank = ";XXX";

		private string Blank = "_XXL";

		private Regex RgxPreBlank = new Regex("8[A-J]4XXX0");

		private Regex RgxSelectConbination = new Regex("^\\s\\s#[A-J]4\\s\\s[ABCFI\\*]4\\s\\s");

		private Regex RgxForDeleteSpc = new Regex("\\s[ABCFI\\*]4\\s\\s[ABCFI\\*]4");

		internal override bool IsMyName(CCalvifenEditAction act)
		{
			return act == CCalvifenEditAction.GyouseiReformat_ChangeBlank;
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

						Match match = RgxPreBlank.Match(tmp);
						while (match.Success)
						{
							work = true;
							// A match such as '8C4XXX0' becomes ';C4_XXL': a ';', the two
							// characters after the first, then '_XXL'. The line is matched again
							// after each rewrite because the indexes shift.
							tmp = new string(tmp.Take(match.Index).ToArray()) + ";"
								+ new string(match.Value.Skip(1).Take(2).ToArray())
								+ "_XXL"
								+ new string(tmp.Skip(match.Index + match.Value.Length).ToArray());
							cpg.SetLineString(ckp.CurLn, tmp);
							match = RgxPreBlank.Match(tmp);
						}

						if (RgxSelectConbination.Match(tmp).Success)
						{
							while ((match = RgxForDeleteSpc.Match(tmp)).Success)
							{
								work = true;
								// Drops the character at match.Index+3, the first of the two
								// spaces between marks, and appends a space so the length stays
								// the same. For example, ' A4  B4' becomes ' A4 B4'.
								tmp = new string(tmp.Take(match.Index + 3).ToArray())
									+ new string(tmp.Skip(match.Index + 4).ToArray()) + " ";
								cpg.SetLineString(ckp.CurLn, tmp);
							}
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

		/// <summary>
		/// Initializes a new instance of the <see cref="ArrangeGyousei_ChangeBlank"/> class.
		/// </summary>
		public ArrangeGyousei_ChangeBlank()
		{
		}
	}
}
