/*
 * Opens an esa721 braille printer on a serial port, reads a text file of dots into PrintEdelPoint
 * records, and writes the strings that OCR_Edel builds from those dots to the console. It then
 * passes the same points through ArrangePrintEdelPoints.PrintBlock and sends the result to the
 * printer before closing it. The enums list printer models, printer codes, print styles and print
 * types.
 */
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using Dic = System.Collections.Generic.Dictionary<int, char[]>;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace CBrlPrinter
{
	public enum brlprinter { PrinterNone = 0, esa721, esa300, esa300c, esa300x2, esa300x2a, esa919, esa2000l, ten100, PrinterEnd, esa721_32, esa721_40, SubPrinterEnd };
	public enum BrlPrinterCode {
		DoubleSided35 = 10, DoubleSided39, SingleSided18, SingleSided20, SingleSided22, SingleSided24, SingleSided35, SingleSided39,
		SingleSided105, SingleSided117, SingleSidedUnder18, SingleSidedUnder20, SingleSidedUnder22, SingleSidedUnder24, SingleSidedUnder35,
		SingleSidedUnder39, SingleSidedUnder105, SingleSidedUnder117, None
	};

	public enum Style_Print {
		// 単行印字
		Style_OneSide = 0,

		// 右側単行印字
		Style_RightSide = 1,

		// 交互連続印字
		Style_UnderSide = 2,

		// 両側印刷
		Style_DoubleSided = 3,

		Style_None = 4
	};
	public enum Type_Print {
		// 普通
		Normal = 0,

		// 点検印字
		WithExtendedDots = 1,

		// 一文字圧縮
		OneCondense = 2,

		// ２文字圧縮
		TwoCondense = 3,

		// 二重印字
		TwoDouble = 4,

		//  節末枠
		PlusEndOfSection = 5,

		// 節末広枠
		PlusEndOfSectionFull = 6,

		//  巻末枠
		PlusEndOfBook = 7,

		// 巻末広枠
		PlusEndOfBookFull = 8,

		// 閉じた枠
		PlusFrameClosed = 9,

		// 閉じた広枠
		PlusFrameClosedFull = 10,

		// 単行間
		PlusSpaceBetweenLines = 11,

		// 行間
		PlusBetweenLines = 12,

		// ガイド線
		PlusGuideLine = 13,

		// 次頁１行
		PlusOneLineOfNextPage = 14,

		// 結線
		PlusEndLine = 15,

		// 座標
		Coordinates = 16,

		// 座標１次限定	
		Coordinates_FirstQuadrant = 17,

		// 座標１，２次限定
		Coordinates_FirstSecondQuadrant = 18,

		// 座標自由
		Coordinates_Free = 19,

		// 十文字
		Ten24 = 20,

		// 十一文字
		Eleven26 = 21,

		None = 22
	};


	/// <summary>
	/// One dot read from the file: Dot is the kind taken from the line's first character (0, 1 or
	/// 2), and X and Y are its decoded coordinates.
	/// </summary>
	public struct PrintEdelPoint
	{
		public int Dot;
		public int X;
		public int Y;
	}


	internal class Program
	{
		static void Main(string[] args)
		{
			var b = CBrlPrinterFactory.GetBrlPrint(brlprinter.esa721);
			b?.SerialOpen(4, 9600);

			// chemi7
			var lp = GetEdelList(@"e:\testdata\edeldata\chemi7.edl");
			foreach (var s in OCRPaper(lp))
			{
				Console.WriteLine(s);
			}

			var lpp = new ArrangePrintEdelPoints().PrintBlock(lp, -1);
			b.PrintGraphPoints(lpp, 0, 0);

			b?.exit();
		}

		private static string OCR(List<PrintEdelPoint> lp)
		{
			var ocr = new OCR_Edel();

			return string.Empty;
		}
		/// <summary>
		/// Formats each entry of the dictionary from StringFixedLinesInPage as "key value" and
		/// prints the count of UsedPrintEdelPoints from the same OCR_Edel instance.
		/// </summary>
		private static List<string> OCRPaper(List<PrintEdelPoint> lp)
		{
			var ls = new List<string>();
			var ocr = new OCR_Edel();
			var d = ocr.StringFixedLinesInPage(lp);
			foreach(var k in d.Keys) {
				ls.Add(string.Format("{0} {1}", k, d[k]));
			}
			var u = ocr.UsedPrintEdelPoints().Count();
			Console.WriteLine(string.Format("usedP {0} ", u));
			return ls;
		}

		private static List<PrintEdelPoint> GetEdelList(string fs)
		{
			// Returns null rather than an empty list when the file does not exist.
			if (!System.IO.File.Exists(fs)) return null;
			var la = new List<PrintEdelPoint>();
			var ls = System.IO.File.ReadAllLines(fs).ToList();
			foreach (var s in ls)
			{
				var l = s.Length;
				var n = l;
				// A valid line is one kind character followed by groups of four coordinate
				// characters, so its length is 4k+1; any other line is skipped.
				if (l == 0 || n % 4 != 1)
					continue;
				var i = 0;
				int d;
				// The characters '1', '2' and '3' become dot kinds 0, 1 and 2; any other first
				// character skips the line.
				switch (s[i++])
				{
					case '1': d = 0;  break;
					case '2': d = 1; break;
					case '3': d = 2; break;
					default: d = -1; break;
				}
				if (d == -1) continue;
				// Because i starts at 1 and n is 4k+1, the index i+3 never passes the end of the
				// line.
				while (i < n)
				{
					// Each coordinate is two base-26 digits with '@' as zero, so "AB" gives 1*26+2
					// = 28.
					var x = ((s[i] - '@') * 26) + (s[i + 1] - '@');
					var y = ((s[i + 2] - '@') * 26) + (s[i + 3] - '@');
					i += 4;
					var p = new PrintEdelPoint
					{
						Dot = d,
						X = x,
						Y = y
					};
					la.Add(p);
				}
			}
			return la;
		}
	}

}
