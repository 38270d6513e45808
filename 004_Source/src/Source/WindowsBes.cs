/*
 * Claims file names with a .bes extension in any letter case; everything else comes from
 * CWinBes_Base.
 */
using System;

namespace KootaKun8
{
	class CWindowsBes : CWinBes_Base
	{
		internal override bool IsMyName(string fn)
		{
			if (System.IO.Path.GetExtension(fn).ToLower() != ".bes") return false;
			
			return true;
		}

	}
}
