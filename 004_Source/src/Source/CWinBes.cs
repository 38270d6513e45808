/*
 * Picks the first handler, CWindowsBes before CDosBet, whose IsMyName accepts the file name. It
 * keeps that handler only if Load succeeds, and otherwise WinBes is null.
 */
using System.Linq;

namespace KootaKun8
{
	public class CWinBes
	{
		public CWinBes_Base WinBes { get; private set; }
		private CWinBes_Base[] Factory = { new CWindowsBes(), new CDosBet() };

		public CWinBes(string fn)
		{
			WinBes = Factory.FirstOrDefault(c => c.IsMyName(fn));
			if (WinBes != null && !WinBes.Load(fn))
			{
				WinBes = null;
			}
		}
	}
}
