/*
 * Reads a whole file into memory, checks for a "%BET400%" signature and finds where the header
 * ends, then parses fixed header offsets holding ASCII digits into counts and numbers. Load must
 * run first: it sets FileData and HeaderLength, then builds a list of page start offsets, where
 * each page's first two bytes give the distance to the next page. BesBrlInPage walks one page byte
 * by byte, treats some byte values as control codes and turns runs of 0xA0–0xDF into text through
 * the BesToNbc lookup, emitting BesLine entries until a form feed, a 0x1A byte or the Line() count
 * of 254 bytes ends it. Every accessor returns 0 or false when the header is missing or a field
 * doesn't parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace KootaKun8
{
	public abstract class CWinBes_Base
	{
		internal abstract bool IsMyName(string fn);

		protected byte[] FileData { get; private set; }
		protected int HeaderLength { get; private set; }

		/// <summary>
		/// A missing file sets FileData to null, so HeaderLength becomes 0 and the result is false.
		/// </summary>
		internal bool Load(string fn)
		{
			try
			{
				if (File.Exists(fn))
				{
					FileData = File.ReadAllBytes(fn);
				}
				else
				{
					FileData = null;
				}
			}
			catch
			{
				return false;
			}
			// SetPagePosition reads HeaderLength and Page(), so HeaderLength must be set before it
			// runs.
			HeaderLength = this.GetHeaderLength();
			SetPagePosition();

			if (FileData != null)
			{
				return true;
			}
			else
			{
				return false;
			}

		}

		/// <summary>
		/// The result is one past the first 0xFF byte at or after 0x400; for example 0xFF at 0x450
		/// gives 0x451. With no signature, or no 0xFF before the end, pos is 0 or equals Length and
		/// the result is 0.
		/// </summary>
		protected virtual int GetHeaderLength()
		{
			if (this.FileData == null) return 0;
			int pos = 0;

			if (this.FileData.Take(8).Select(c => (char)c).SequenceEqual("%BET400%"))
			{
				pos = 0x0400;
				while (this.FileData.Skip(pos).FirstOrDefault() != 0xFF)
				{
					if (++pos >= this.FileData.Length) break;
				}
			}

			if (pos < this.FileData.Length && pos != 0) return pos + 0x01;

			return 0;
		}

		/// <summary>
		/// Two digits at offset 24, for example "12" gives 12; non-digits, 0 or 1 give 0.
		/// </summary>
		public int Line()
		{
			if (this.HeaderLength == 0) return 0;
			if (this.FileData == null) return 0;

			int pos = 24;
			int len = 2;

			string str = new string(this.FileData.Skip(pos).Take(len).Select(c => (char)c).ToArray());

			int num = 0;
			if (!int.TryParse(str, out num)) return 0;
			if (num <= 1) return 0;


			return num;
		}

		/// <summary>
		/// Two digits at offset 22 minus one, for example "32" gives 31; used as the width of blank
		/// padding lines.
		/// </summary>
		public int Cell()
		{
			if (this.HeaderLength == 0) return 0;
			if (this.FileData == null) return 0;

			int pos = 22;
			int len = 2;

			string str = new string(this.FileData.Skip(pos).Take(len).Select(c => (char)c).ToArray());

			int num = 0;
			if (!int.TryParse(str, out num)) return 0;
			if (num <= 1) return 0;

			return num - 1;
		}

		/// <summary>
		/// Five characters at offset 30, spaces trimmed, plus one: "    4" gives 5. This bounds
		/// valid page numbers and the page table.
		/// </summary>
		public int Page()
		{
			if (this.HeaderLength == 0) return 0;
			if (this.FileData == null) return 0;

			int pos = 30;
			int len = 5;

			string str = new string(this.FileData.Skip(pos).Take(len).Select(c => (char)c).ToArray()).Trim(' ');

			int num = 0;
			if (!int.TryParse(str, out num)) return 0;
			if (num < 0) return 0;

			return num + 1;
		}

		/// <summary>
		/// Digits from offset 8 up to the first '/' byte; Month does the same from offset 13.
		/// </summary>
		public int Year()
		{
			if (this.HeaderLength == 0) return 0;
			if (this.FileData == null) return 0;

			int pos = 8;

			string str = new string(this.FileData.Skip(pos).TakeWhile(c => c != '/').Select(c => (char)c).ToArray());
			int num = 0;
			if (!int.TryParse(str, out num)) return 0;
			if (num <= 0) return 0;
			return num;
		}

		public int Month()
		{
			if (this.HeaderLength == 0) return 0;
			if (this.FileData == null) return 0;

			int pos = 13;

			string str = new string(this.FileData.Skip(pos).TakeWhile(c => c != '/').Select(c => (char)c).ToArray());
			int num = 0;
			if (!int.TryParse(str, out num)) return 0;
			if (num <= 0) return 0;

			return num;
		}

		public int Day()
		{
			if (this.HeaderLength == 0) return 0;
			if (this.FileData == null) return 0;

			int pos = 16;

			string str = new string(this.FileData.Skip(pos).Take(2).Select(c => (char)c).ToArray());
			int num = 0;
			if (!int.TryParse(str, out num)) return 0;
			if (num <= 0) return 0;
			return num;
		}

		/// <summary>
		/// Reads the byte at 0x203; a file shorter than that yields 0 from FirstOrDefault, so the
		/// result is false.
		/// </summary>
		public virtual bool Graphics()
		{
			if (this.HeaderLength == 0) return false;
			if (this.FileData == null) return false;

			int pos = 0x0202 + 1;

			if (this.FileData.Skip(pos).FirstOrDefault() != 0x47)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Each page starts where the previous one began plus the UInt16 stored at its start, for
		/// example start 0x451 holding 0x0100 gives 0x551. The method returns how many starts were
		/// recorded.
		/// </summary>
		protected virtual int SetPagePosition()
		{
			if (this.HeaderLength == 0) return 0;
			if (this.FileData == null) return 0;

			this.PagePositionData.Clear();

			int i = 0;
			int j = HeaderLength;

			while (++i <= this.Page())
			{
				// ToUInt16 needs two bytes, so a truncated file stops the table early instead of
				// throwing.
				if (j + 2 > this.FileData.Length) break;
				this.PagePositionData.Add(j);
				j += BitConverter.ToUInt16(this.FileData, j);
			}
			return PagePositionData.Count();
		}

		/// <summary>
		/// Pages are 1-based; an out-of-range page, or one past a shortened table, gives 0.
		/// </summary>
		protected virtual int PagePosition(int pg)
		{
			if (this.HeaderLength == 0) return 0;
			if (this.FileData == null) return 0;
			if (pg < 1 || pg > this.Page()) return 0;

			return this.PagePositionData.Skip(pg - 1).FirstOrDefault();
		}

		protected virtual int PageDataLength(int pg)
		{
			if (this.HeaderLength == 0) return 0;
			if (this.FileData == null) return 0;
			if (pg < 1 || pg > this.Page()) return 0;

			int start = this.PagePosition(pg);
			if (start == 0) return 0;

			return BitConverter.ToUInt16(this.FileData, start);

		}

		/// <summary>
		/// The byte minus 0xA0 indexes BesToNbc, so 0xA0 maps to its first character; bytes outside
		/// the range give '\0'.
		/// </summary>
		private char BesBrlToNabcc(byte bt)
		{
			if (bt < 0xA0 || bt > 0xDF)
			{
				return '\0';
			}

			return CWinBes_Base.BesToNbc.Skip(bt - 0xA0).FirstOrDefault();
		}

		/// <summary>
		/// One character per byte, so the result's length equals the number of bytes consumed.
		/// </summary>
		protected string BesBrlLine(int pn)
		{
			return new string(this.FileData.Skip(pn).TakeWhile(b => (b >= 0xA0 && b <= 0xDF)).Select(b => BesBrlToNabcc(b)).ToArray());
		}

		private List<int> PagePositionData = new List<int>();
		protected CWinBes_Base() { }

		/// <summary>
		/// The loop pre-increments, so the default 1 starts reading at page offset 2, after the
		/// length bytes.
		/// </summary>
		protected virtual int ReadPosition() { return 1; }

		internal virtual List<BesLine> BesBrlInPage(int pg)
		{
			List<BesLine> BrlInPage = new List<BesLine>();
			if (this.HeaderLength == 0) return BrlInPage;
			if (this.FileData == null) return BrlInPage;
			if (pg < 1 || pg > this.Page()) return BrlInPage;

			int pLine = this.Line();
			int pStart = this.PagePosition(pg);
			int pLength = this.PageDataLength(pg);

			int km = this.ReadPosition();
			int pNum = 0;

			bool pCR = false;

			int tb = 0;

			List<char> ln = new List<char>();

			while (++km < pLength)
			{
				ln.Clear();

				var lbr = string.Empty;
				byte byt = this.FileData.Skip(pStart + km).FirstOrDefault();
				switch (byt)
				{
					// Each 254 counts one line toward Line(); 253 resets that count.
					case 253:
						pNum = 0;
						break;
					case 254:
						// Guarantees a line exists for a later form feed to mark.
						if (BrlInPage.Count() < 1)
						{
							BrlInPage.Add(new BesLine(new string(' ', this.Cell()), false));
						}
						pNum++;
						break;
					case 244:
						if (BrlInPage.Count() >= 1) break;
						BrlInPage.Add(new BesLine(new string(' ', this.Cell()), false));
						break;
					// 245 skips the byte after it.
					case 245:
						km++;
						break;
					case 246:
						// The next byte minus 160 sets an indent that persists for later lines,
						// for example 0xA4 gives 4 spaces; smaller bytes give 0.
						tb = this.FileData.Skip(pStart + ++km).FirstOrDefault() - 160;
						if (tb < 0) tb = 0;
						break;
					case 0x0D:
						// A bare CR still yields a one-space line flagged as ending with CR.
						if (ln.Count() == 0)
						{
							ln.Add(' ');
						}
						BrlInPage.Add(new BesLine(new string(ln.ToArray()), true));

						break;
					case 0x0C:
						break;
					case 0x1A:
						break;

					default:
						// An unrecognised non-braille byte gives an empty run and is skipped.
						lbr = this.BesBrlLine(pStart + km);
						if (lbr.Length == 0) break;
						// Moves km to the last braille byte, then peeks past it; a following CR is
						// consumed and the byte after it peeked, so a form feed or 0x1A right
						// after the CR still ends the page.
						km += lbr.Length - 1;
						byt = this.FileData.Skip(pStart + km + 1).FirstOrDefault();
						if (byt == 0x0D)
						{
							km++;
							byt = this.FileData.Skip(pStart + km + 1).FirstOrDefault();
							pCR = true;
						}
						else
						{
							pCR = false;
						}
						if (tb > 0) ln.AddRange(Enumerable.Repeat(' ', tb));
						ln.AddRange(lbr);

						BrlInPage.Add(new BesLine(new string(ln.ToArray()), pCR));
						
						break;
				}
				// Here byt is either the current byte or the byte peeked after a braille run.
				if (byt == 0x0C)
				{
					if (BrlInPage.Count() < 1) BrlInPage.Add(new BesLine(new string(' ', this.Cell()), false));
					BrlInPage.LastOrDefault().FF = true;
					break;
				}
				if (pNum == pLine 
					||byt == 0x1A)
				{
					break;
				}

			}
			return BrlInPage;
		}

		/// <summary>
		/// Indexed by byte value minus 0xA0 in BesBrlToNabcc.
		/// </summary>
		static protected string BesToNbc = " A1B'K2L@CIF/MSP\"E3H9O6R^DJG>NTQ,*5<-U8V.%[$+X!&;:4\\0Z7(_?W]#Y)=";

	}


}
