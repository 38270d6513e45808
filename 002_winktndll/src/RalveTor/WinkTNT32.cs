/*
 * Declares data types with no behaviour: three int-backed enums and two public-field structs, one
 * holding x and y, one holding two integer lists.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace RalveTor {
	public enum CLineMode : int {
		LimeNormalLine = 0,
		LineUpperOneDotLine = 1,
		LineMiddleOneDotLine = 2,
		LineLowerOneDotLine = 3,
		LineUpperTwoDotsLine = 4,
		LineLowerTwoDotsLine = 5
	}

	/// <summary>
	/// A default EdelCurve leaves both lists null, so assign them before adding points.
	/// </summary>
	public struct EdelCurve {
		public int Dot;
		public int XMin;
		public int YMin;
		public List<int> XPointList;
		public List<int> YPointList;
		public int Flag;
	}

	public struct EdelPoint {
		public int x;
		public int y;
	}

	public enum EditMode : int {
		Edit_OverWordWrapWrite = 0,
		Edit_InsertWordWrapWrite = 1,
		Edit_OverWriteInLine = 2,
		Edit_InsertWriteInLine = 3,
		Edit_None = 4
	}

	public enum PageMode : int {
		/// <summary>
		/// Numbering starts at 1, so the default value 0 names no member.
		/// </summary>
		Page_Normal = 1,
		Page_Table = 2,
		Page_Double = 3,
		Page_Normal_Double = 4,
		Page_Table_Double = 5,
		Page_None = 6
	}
}
