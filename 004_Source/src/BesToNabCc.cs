/*
 * Holds a line string fixed at construction, plus CR and FF flags that can change later.
 */
namespace KootaKun8
{
	class BesLine
	{
		internal string Line { get; private set; }
		internal bool CR { get; set; }
		internal bool FF { get; set; }

		internal BesLine(string ln, bool cr)
		{
			Line = ln;
			CR = cr;
		}
	}
}
