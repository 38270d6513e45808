/*
 * Keeps a file header as a list of characters, 512 spaces by default. Fields sit at fixed offsets:
 * a 40-character comment at 460, a four-digit page at 504, a two-digit cell at 508 and a two-digit
 * line at 510. Each setter writes its digits and then returns the getter's reading of them.
 * GetHeader runs the setters and returns the whole header.
 */
using RalveTor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace KootaKun8
{
	public class CNabFile
	{
		private List<char> header = new List<char>();

		/// <summary>
		/// No padding is added, so the setters need the text to be at least 512 characters long
		/// after trailing newlines are trimmed.
		/// </summary>
		public CNabFile(string hd)
		{
			header.Clear();
			header.AddRange(hd.TrimEnd('\n'));
		}
		public CNabFile()
		{
			header.Clear();
			foreach (var c in Enumerable.Range(0, 512))
			{
				header.Add(' ');
			}
		}

		public string GetHeader(int cl, int ln)
		{
			this.cell(cl);
			this.line(ln);

			return new string(header.ToArray());
		}

		public string GetHeader(int cl, int ln, int pg)
		{
			this.cell(cl);
			this.line(ln);
			this.page(pg);

			return new string(header.ToArray());
		}

		public int cell()
		{
			string sHd = new string(header.ToArray());
			int tmp;
			// cell() and line() count from the header's end, so they hit the setters' offsets only
			// when the header is 512 characters long; an unparsable field gives 0.
			int.TryParse(sHd.Substring(sHd.Length - 4, 2),out tmp);
			return tmp;
		}

		public int line()
		{
			string sHd = new string(header.ToArray());
			int tmp;
			int.TryParse(sHd.Substring(sHd.Length - 2, 2), out tmp);
			return tmp;
		}

		public int page()
		{
			// Leading zeros are skipped, so "0000" becomes an empty string, which fails to parse
			// and gives 0.
			string sPg = new string(header.Skip(504).Take(4).SkipWhile(c => c == '0').ToArray());
			int pg = 0;
			if (int.TryParse(sPg, out pg))
			{
				return pg;
			}
			else
			{
				return 0;
			}
		}


		public int cell(int cl)
		{
			// Only the first two characters are copied: 7 becomes "07", but 123 becomes "12".
			string sCl = cl.ToString("00");
			for (int i = 0; i < 2; i++)
			{
				header[508 + i] = sCl[i];
			}

			return cell();
		}

		public int line(int cl)
		{
			string sLine = cl.ToString("00");
			for (int i = 0; i < 2; i++)
			{
				this.header[510 + i] = sLine[i];
			}
			return line();
		}

		public int page(int cl)
		{
			// Spaces from padding turn into zeros: 42 becomes "  42", which is stored as "0042".
			string sPage = cl.ToString().PadLeft(4);
			for (int i = 0; i < 4; i++)
			{
				if (sPage[i] == ' ')
				{
					header[504 + i] = '0';
				}
				else
				{
					header[504 + i] = sPage[i];
				}
			}
			return page();
		}


		public string Comment()
		{
			return new string(header.Skip(460).Take(40).ToArray());
		}

		public string Comment(string cs)
		{
			// Copies at most 40 characters; with a shorter string, the remaining old characters
			// stay in place.
			for (int i = 0; i < 40 && i < cs.Length; i++)
			{
				header[460 + i] = cs[i];
			}
			return Comment();
		}
	}
}
