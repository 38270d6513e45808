/*
 * Reads braille cells written as ASCII characters and turns them into chemistry notation:
 * full-width atom letters and digits, bonds, arrows, plus and minus signs, units in angle brackets
 * and boxes for blanks. TranslateToKana walks the string position by position, lets CheckingChars
 * classify the cell there, appends the matching output and moves past any extra cells that sign
 * used. Text inside a unit goes through TranslateInUnit, which repeats that loop with
 * CheckingUnitChars. GetChemicalStringLength and CheckChemicalModule separately measure how much
 * of a string starting with ';' or '#' forms a valid expression, one space-separated block at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
	internal class CTranslateChemistry : CTranslateToKana_Base
	{ 
		#region 変数
		/// <summary>変換パラメータ</summary>
		CTranslateToKanaParameters htpr;

		/// <summary>化学数式フォント使用時、原子番号に使われる英字</summary>
		string AtomicFirstChars = "ABCDEFGHIJKLMNOPQRSTUVWXZ";

		/// <summary>化学数式、記号を判断するときに使用する若頭文字</summary>
		string BrlChars_Numbers = "ABCDEFGHIJ1";
		/// <summary>数字を変換するときに使用する文字</summary>
		string[] ChemChars_Numbers = new string[] { "１", "２", "３", "４", "５", "６", "７", "８", "９", "０", "．" };

		/// <summary>化学数式、記号を判断するときに使用する母流文字</summary>
		string BrlChars_OneChar = "8590^*<%:&Y";
		/// <summary>記号を変換するときに使用する文字</summary>
		string[] ChemChars_OneChar = new string[] { "（", "＋", "－", "）", "＾", "＊", "＾２", "＾３", "＾（－１）", "［", "］" };

		/// <summary>化学単位中の数字として認識される字のリスト</summary>
		string UnitChars_Numbers = "1234567890.";
		/// <summary>化学単位中のギリシア大文字として認識される文字のリスト</summary>
		string BrlUnit_Large = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		/// <summary>化学単位として認識される文字のリスト</summary>
		string BrlUnitChars_OneChar = "ABCDEFGHIJKLMNOPQRSTUVWXYZ8590,/^*<%:'";

		/// <summary>化学単位文字の変換に使う文字のリスト</summary>
		string[] ChemUnitChars_OneChar = new string[] { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r", "s", "t", "u", "v", "w", "x", "y", "z",
			"(", "+", "-", ")", ".", "/", "^", "*", "^2", "^3", "^(-1)", "."};

		/// <summary>化学式構成原子として認識される文字のリスト</summary>
		string BrlMoleculeChars = "ABCDEFGHIJKLMNOPQRSTUVWXZ1234567890<>@^_";
		/// <summary>化学式構成原子の変換に使う文字のリスト</summary>
		string ChemMoleculeChars = "ＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＺ1234567890()ヷ＝≡";

		/// <summary>化学中のギリシア文字大文字として認識される文字のリスト</summary>
		string BrlChar_Greek = "ABGDEZ:?IKLMNXOPRSTUF&YW3";

		/// <summary>化学単位として認識される文字の変換に使う文字のリスト(小文字ギリシア)</summary>
		string[] MthChar_SmallGreek = new string[] { "α", "β", "γ", "δ", "ε", "ζ", "η", "θ", "ι", "κ", "λ", "µ", "ν", "ξ", "ο", "π", "ρ", "σ", "τ", "υ", "φ", "χ", "ψ", "ω", "￣" };
		/// <summary>化学単位として認識される文字の変換に使う文字のリスト(大文字ギリシア)</summary>
		string[] MthChar_LargeGreek = new string[] { "Α", "Β", "Γ", "Δ", "Ε", "Ζ", "Η", "Θ", "Ι", "Κ", "Λ", "Μ", "Ν", "Ξ", "Ο", "Π", "Ρ", "Σ", "Τ", "Υ", "Φ", "Χ", "Ψ", "Ω", "≠" };

		/// <summary>エラーで渡される記号</summary>
		string CError = "C.";

		/// <summary>化学数式、記号を変換するときに使用する文字</summary>
		string CElectron = "e";
		/// <summary>
		/// Output strings appended for the arrow, equal, blank, plus, minus and line-continuation
		/// signs; a run blank adds one Blank per X cell, while the one-cell form adds BlankOne.
		/// </summary>
		string RightArrow = "→";
		string LeftArrow = "←";
		string RightLeftArrow = "←→";
		string CEqual = "＝";
		string Blank = "□";
		string BlankOne = "■";
		string CPlus = "＋";
		string CMinus = "－";
		string ContinueSign = "↓";
		/// <summary>化学単位等、単位を使用する表現の開始時に使用する文字</summary>
		string UnitOpen = "〈";
		/// <summary>化学単位等、単位を使用する表現の終了時に使用する文字</summary>
		string UnitClose = "〉";
		/// <summary>化学単位等、単位を使用する表現で使われるパーセント記号</summary>
		string Percent = "%";

		CTranslateMath Math = new CTranslateMath();

		/// <summary>化学数式中の文字として認識される文字のリスト</summary>
		string cBrlChemicalChars = ";#ABCDEFGHIJKLMNOPQRSTUVWXYZ1234567890,'@^_<>&*%.[(/)\"";
		/// <summary>化学数式の塊中で化学式構成原子として認識される文字のリスト</summary>
		string cBrlMoleculeChars = "ABCDEFGHIJKLMNOPQRSTUVWXZ<@^_1234567890>'";
		/// <summary>化学数式の塊中で化学単位として認識される文字のリスト</summary>
		string cBrlUnitChars_OneChar = "ABCDEFGHIJKLMNOPQRSTUVWXYZ8590,/^*<%:'#;";
		/// <summary>二番目の塊が一文字のときに許される文字</summary>
		string BlockOne = "5";

		#endregion

		#region 各種判定
		internal override bool IsMyName(TranslateMode tm)
		{
			return tm == Myname();
		}

		internal override TranslateMode Myname()
		{
			return TranslateMode.Chemistry;
		}

		#region 判定メソッド
		/// <summary>
		/// 最初の文字で判断して処理形態を決める
		/// </summary>
		/// <param name="ms">処理中の文字列</param>
		/// <param name="mn">その文字のString.Chars(?)</param>
		/// <returns>ChemicalFlags</returns>
		ChemicalFlag CheckingChars(string ms, int mn)
		{
			// An empty or null string ends the caller's loop at once, as does any position past
			// the end, because Skip then yields the '\0' default that the first case maps to None.
			if (string.IsNullOrEmpty(ms))
			{
				return ChemicalFlag.None;
			}

			// A character that no case below accepts stays Error, which TranslateToKana prints as
			// the error mark followed by that character.
			ChemicalFlag flag = ChemicalFlag.Error;
			// ch and cn are the current and next characters; reading them through Skip and
			// FirstOrDefault gives '\0' instead of an exception when the position is at or beyond
			// the end.
			char ch = ms.Skip(mn).FirstOrDefault();
			// The base class's extended-dots test takes precedence over every case below.
			if (CheckWithExtendedDots(ch))
			{
				return ChemicalFlag.ExtendedDots;
			}
			char cn = ms.Skip(mn + 1).FirstOrDefault();

			switch (ms.Skip(mn).FirstOrDefault())
			{
				case (char)0:
					flag = ChemicalFlag.None;
					break;
				// ';' followed by 'E' is the electron; otherwise it is skipped only at the start
				// of the string or after a space, and anywhere else stays Error.
				case ';':
					if (cn == 'E')
					{
						flag = ChemicalFlag.Electron;
						break;
					}
					if (mn == 0)
					{
						flag = ChemicalFlag.Skip;
						break;
					}
					if (ms.Skip(mn - 1).FirstOrDefault() == ' ')
					{
						flag = ChemicalFlag.Skip;
						break;
					}
					break;
				case ' ':
					flag = ChemicalFlag.Space;
					break;
				// Number needs one of the ten letters A to J after '#'; the '1' at index 10 of
				// BrlChars_Numbers is refused here, so a number can't begin with the decimal
				// point.
				case '#':
					int i = BrlChars_Numbers.IndexOf(cn);
					flag = (i >= 0 && i < 10) ? ChemicalFlag.Number : ChemicalFlag.Error;
					break;
				// "_XL" is tested first so that a single X gives the one-cell blank; a run such as
				// "_XXXL" gives Blank, and '_' before an atom letter is the triple bond.
				case '_':
					if (ms.Skip(mn).Take(3).SequenceEqual("_XL"))
					{
						flag = ChemicalFlag.BlankOne;
						break;
					}
					if (cn == 'X')
					{
						if (ms.Skip(mn + 1).SkipWhile(c => c == 'X').FirstOrDefault() == 'L')
						{
							flag = ChemicalFlag.Blank;
							break;
						}
					}
					if (AtomicFirstChars.Contains(cn))
						flag = ChemicalFlag.ThreeBond;
					break;
				case '@':
					if (AtomicFirstChars.Contains(cn))
						flag = ChemicalFlag.OneBond;
					break;
				case '^':
					if (AtomicFirstChars.Contains(cn))
						flag = ChemicalFlag.TwoBond;
					else
						flag = ChemicalFlag.OneChar;
					break;
				// ',' at the end or followed only by spaces continues the formula on the next
				// line; before an atom letter it is skipped so the letter is read as a Molecule on
				// the next pass, e.g. ",H" gives Skip then Molecule.
				case ',':
					if (cn == (char)0)
					{
						flag = ChemicalFlag.ContinuedSign;
						break;
					}
					if (ms.Skip(mn + 1).All(c => c == ' '))
					{
						flag = ChemicalFlag.ContinuedSign;
						break;
					}
					if (AtomicFirstChars.Contains(cn))
					{
						flag = ChemicalFlag.Skip;
						break;
					}
					break;
				// An apostrophe is accepted only before '5' or '9' and is skipped, so the next
				// pass reads that cell as a OneChar sign, since it no longer follows a space.
				case '\'':
					flag = (cn == '5' || cn == '9') ? ChemicalFlag.Skip : ChemicalFlag.Error;
					break;
				case '3':
					// The equal sign "33" and right arrow "3O" are recognised only at the start or
					// after a space; a '3' anywhere else, or before another character, stays
					// Error.
					if (mn <= 0 || ms.Skip(mn - 1).FirstOrDefault() == ' ')
					{
						if (cn == '3')
							flag = ChemicalFlag.Equal;
						else if (cn == 'O')
							flag = ChemicalFlag.RightArrow;
					}
					break;
				case '[':
					// Likewise "[3O" is the two-way arrow and "[3" the left arrow, only at the
					// start or after a space; "[3O" is tested first because it also begins with
					// "[3".
					if (mn <= 0 || ms.Skip(mn - 1).FirstOrDefault() == ' ')
					{
						if (ms.Skip(mn).Take(3).SequenceEqual("[3O"))
						{
							flag = ChemicalFlag.RightLeftArrow;
						}
						else if (cn == '3')
						{
							flag = ChemicalFlag.LeftArrow;
						}
						else
						{
							flag = ChemicalFlag.Error;
						}
					}
					break;
				// At the start or after a space '9' and '5' are the freestanding minus and plus of
				// an equation, as in ",H#B 9 ,O"; inside a word they fall back to OneChar and
				// print through ChemChars_OneChar.
				case '9':
					if (mn <= 0 || ms.Skip(mn - 1).FirstOrDefault() == ' ')
					{
						flag = ChemicalFlag.Minus;
						break;
					}
					flag = ChemicalFlag.OneChar;
					break;
				case '5':
					if (mn <= 0 || ms.Skip(mn - 1).FirstOrDefault() == ' ')
					{
						flag = ChemicalFlag.Plus;
						break;
					}
					flag = ChemicalFlag.OneChar;
					break;
				case '7':		// 数学割線にも使われているが、ここでは扱わない
					// '7' followed by '1' closes a unit; any other '7' opens a Japanese passage
					// that runs to the next '7'.
					flag = (cn == '1') ? ChemicalFlag.UnitClose : ChemicalFlag.Japanese;
					break;
				default:
					// Atom letters exclude 'Y', so a bare 'Y' reaches BrlChars_OneChar and maps to
					// the closing square bracket.
					if (AtomicFirstChars.Contains(ch))
					{
						flag = ChemicalFlag.Molecule;
					}
					else if (BrlChars_OneChar.Contains(ch))
					{
						flag = ChemicalFlag.OneChar;
					}
					break;
				case '"':
					if (cn == '7')
					{
						if (ms.Skip(mn + 2).FirstOrDefault() != (char)0)
						{
							// "\"7" with more text after it opens a unit; if "71" occurs past the
							// position right after the '7' the unit is complete, otherwise it is
							// read as unclosed and ends at the next space. Example: "\"7.MG71" has
							// "71" at 5, greater than 2, so UnitPerfect.
							flag = (ms.IndexOf("71", mn + 2) > mn + 2) ? ChemicalFlag.UnitPerfect : ChemicalFlag.UnitUnperfect;
						}
						else
						{
							flag = ChemicalFlag.UnitOpen;
						}
					}
					break;
				case '(':
					// '(' with a ')' anywhere later in the string hands the remainder to the
					// mathematics translator as a fraction.
					if (ms.IndexOf(')', mn) > 0)
					{
						flag = ChemicalFlag.MathFraction;
					}
					break;
			}
			return flag;
		}

		/// <summary>
		/// 化学数式中の文字列の長さを判定
		/// </summary>
		/// <param name="cs">文字列</param>
		/// <param name="tch">ブロック判定に使うブロック区切り文字</param>
		/// <returns>数式と判定された長さ</returns>
		internal int GetChemicalStringLength(string cs, char tch = ' ')
		{
			// Only strings beginning with ';' or '#' can start a chemical expression; anything
			// else, including null, measures 0.
			char bk = cs == null ? (char)0 : cs.FirstOrDefault();
			if ((bk != ';') && (bk != '#'))
			{
				return 0;
			}

			int blk = -1;
			int i = 0;
			// A double space ends the expression, so only the text before it is measured; the
			// first character is never a space here, so testing the index against 0 misses no
			// match.
			if ((i = cs.IndexOf("  ")) > 0)
				cs = cs.Substring(0, i);
			i = 0;
			// Each space-separated block is checked with its block number; the first failing block
			// stops the count, and every accepted block after the first adds one for the space
			// before it. Example: "#A 5 #B" gives 2, then 1+1, then 1+2, for 7; "#A 55" stops at
			// the second block and gives 2.
			foreach (string s in cs.Split(' '))
			{
				int j = CheckChemicalModule(s, ++blk);
				if (j <= 0)
				{
					break;
				}
				if (blk > 0)
				{
					i++;
				}
				i += j;
			}

			return i;
		}

		/// <summary>
		/// 化学数式の塊がどの区間に入るか判定
		/// </summary>
		/// <param name="cs">処理中の文字列</param>
		/// <param name="blk">化学数式の塊中の何番目か</param>
		/// <returns></returns>
		int CheckChemicalModule(string cs, int blk)
		{
			// Returns the block's full length when every character passes its rule, and 0 as soon
			// as one fails, so a block is accepted or refused whole.
			if (string.IsNullOrWhiteSpace(cs))
				return 0;

			bool flag = true;
			int cn = -1;
			char ch = cs.FirstOrDefault();
			// A one-character second block is allowed only when it is '5', the freestanding plus
			// in "#B 5 ...".
			if ((blk == 1) && (cs.Length == 1) && !BlockOne.Contains(ch))
				return 0;

			// cn is the scan position; cases that consume several characters move cn to the last
			// one they used, and the loop ends on the '\0' read past the end.
			while ((char)0 != (ch = cs.Skip(++cn).FirstOrDefault()))
			{
				flag = true;
				char cb = (cn == 0) ? (char)0 : cs.Skip(cn - 1).FirstOrDefault();
				char c1 = cs.Skip(cn + 1).FirstOrDefault();
				char c2 = cs.Skip(cn + 2).FirstOrDefault();
				switch (ch)
				{
					// In the first block ';' may open the block only before 'E' or ','; elsewhere
					// it is allowed only between a number letter A to J and 'E', and a ';' opening
					// any later block fails.
					case ';':
						if (cn > 0)
						{
							if ((cb < 'A') || (cb > 'J') || (c1 != 'E'))
								flag = false;
						}
						else if (blk > 0)
							flag = false;
						else
						{
							if ((c1 != 'E') && (c1 != ','))
								flag = false;
						}
						break;
					case ',':
						// After ',' the next character must be one of the letters at the front of
						// cBrlMoleculeChars, which line up with the letters before '1' in
						// BrlMoleculeChars; the rest of the block must then be molecule
						// characters, and if so cn jumps to the end and the block passes. A
						// trailing ',' passes alone.
						if (c1 != (char)0)
						{
							if (!cBrlMoleculeChars.Contains(c1))
								flag = false;
							else if (cBrlMoleculeChars.IndexOf(c1) >= BrlMoleculeChars.IndexOf('1'))
								flag = false;
							else
							{
								flag = cs.Skip(++cn).All(d => cBrlMoleculeChars.Contains(d));
								if (flag)
									cn = cs.Length;
							}
						}
						break;
					case '#':
						if (!BrlChars_Numbers.Contains(c1))
						{
							flag = false;
						}
						else
						{
							// Skips the run of number letters and decimal points after '#',
							// leaving cn on the last one.
							while (BrlChars_Numbers.Contains(cs.Skip(++cn + 1).FirstOrDefault())) // "#" を飛ばした後の判定
							{
							}
						}
						break;
					case 'E':
						// 'E' must end the block as "E'5" or "E'9", the electron with its charge.
						if (!(cs.Skip(cn).Take(3).SequenceEqual("E'5") ||
							cs.Skip(cn).Take(3).SequenceEqual("E'9")) ||
							(cs.Skip(cn + 3).FirstOrDefault() != 0))
						{
							flag = false;
						}
						break;
					case '\'':
						// An apostrophe must lead one or more '5' or '9' cells, which are skipped
						// together.
						if ((c1 == '5') || (c1 == '9'))
						{
							do
							{ }
							while (((cs.Skip(++cn + 1).FirstOrDefault()) == '5') || ((cs.Skip(cn + 1).FirstOrDefault()) == '9'));
						}
						else
							flag = false;
						break;
					case '5':
					case '9':
						// '5' or '9' inside a block is allowed only last or right before '#'.
						if (c1 == (char)0 || c1 == '#')
						{
							break;
						}
						flag = false;
						break;
					case '7':
						// '7' needs a later '7' in the same block and the scan jumps to it, so a
						// Japanese passage can't span blocks.
						if (c1 == (char)0)
						{
							flag = false;
						}
						else
						{
							if (cs.IndexOf('7', cn + 1) < 0)
								flag = false;
							else
								cn = cs.IndexOf('7', cn + 1);
						}
						break;
					case '"':
						// A unit opening "\"7" needs at least one character after it and a "71"
						// further on; the scan jumps to that '1'.
						if ((c1 == '7') && (c2 != (char)0))
						{
							if (cs.IndexOf("71", cn + 2) < 0)
								flag = false;
							else
								cn = cs.IndexOf("71", cn + 2) + 1;
						}
						else
							flag = false;
						break;
					case '3':
						// "33" or "3O" must make up the rest of the block.
						if (cs.Skip(cn).Take(2).SequenceEqual("33") ||
							cs.Skip(cn).Take(2).SequenceEqual("3O"))
						{
							if ((cs.Skip(cn += 2).FirstOrDefault()) != 0)
								flag = false;
						}
						else
						{
							flag = false;
						}
						break;
					case '[':
						// "[3O" or "[3" must end the block, with the longer form tried first.
						if (cs.Skip(cn).Take(3).SequenceEqual("[3O"))
						{
							if (cs.Skip(cn += 3).FirstOrDefault() != 0)
								flag = false;
						}
						else if (cs.Skip(cn).Take(2).SequenceEqual("[3"))
						{
							if (cs.Skip(cn += 2).FirstOrDefault() != 0)
								flag = false;
						}
						else
							flag = false;
						break;
					case '(':
						// '(' needs a later ')' in the block and the scan jumps to it.
						if (cs.IndexOf(')', cn) < 0)
						{
							flag = false;
						}
						else
						{
							cn = cs.IndexOf(')', cn);
						}
						break;
					default:
						// At the first position a molecule character must be a letter, so a digit
						// or bond sign can't open a block; other first characters pass here, while
						// later ones must belong to cBrlChemicalChars.
						if (cb == (char)0)
						{
							if (cBrlMoleculeChars.Contains(ch))
							{
								if (cBrlMoleculeChars.IndexOf(ch) >= BrlMoleculeChars.IndexOf('1'))
									flag = false;
							}
						}
						else
						{
							flag = cBrlChemicalChars.Contains(ch);
						}
						break;
				}
				if (!flag)
				{
					break;
				}
			}

			if (!flag)
				return 0;

			return cs.Length;
		}
		#endregion

		#endregion


		#region 変換メソッド

		#region 化学数式の変換
		/// <summary>
		/// カナ変換の主力部
		/// 化学数式の場合・・・ここ　単位・・・TranslateInUnit 
		/// </summary>
		/// <param name="tupl">readOnlyText, Chars, parameters</param>
		internal override Tuple<string, List<char>, CTranslateToKanaParameters> TranslateToKana(Tuple<string, List<char>, CTranslateToKanaParameters> tupl)
		{
			// cs is the braille to read; cn collects any remainder that must go to another
			// translator and becomes the first item of the result, staying empty when the whole
			// string was read here.
			string cs = tupl.Item1;
			string cn = string.Empty;
			// htpr is the working parameter set returned to the caller, carrying any mode change
			// made below.
			htpr = tupl.Item3.Clone();
			List<char> cc = new List<char>();
			// Empty input is returned as given, with nothing appended.
			if (string.IsNullOrEmpty(cs))
			{
				return tupl;
			}

			ChemicalFlag flag;
			int i = -1;
			// i is pre-incremented, so each pass starts on the character after the last one a case
			// consumed; cases using several cells advance i to the last cell used, and Skip falls
			// to the default case and adds nothing.
			while ((flag = CheckingChars(cs, ++i)) != ChemicalFlag.None)
			{
				char j;
				int k;

				switch (flag)
				{
					case ChemicalFlag.Space:
						cc.Add(' ');
						break;
					case ChemicalFlag.ExtendedDots:
						cc.AddRange(CharWithExtendedDots);
						break;
					case ChemicalFlag.Electron:
						// Steps over the 'E' of ";E".
						i++;
						cc.AddRange(CElectron);
						break;
					case ChemicalFlag.Number:
						// i sits on '#'; each following number letter maps by its index in
						// BrlChars_Numbers to a full-width digit, and '1' to the full-width point,
						// so "#A1E" gives "１．５".
						while (BrlChars_Numbers.Contains(j = cs.Skip(i + 1).FirstOrDefault())) // "#" を飛ばした後の判定
						{
							cc.AddRange(ChemChars_Numbers.Skip(BrlChars_Numbers.IndexOf(j)).FirstOrDefault());
							i++;
						}
						break;
					case ChemicalFlag.Molecule:
						// 原子名
						j = cs.Skip(i).FirstOrDefault();
						// The first letter maps by its index in BrlMoleculeChars to the same index
						// in ChemMoleculeChars; following letters, digits and bracket or bond
						// cells continue the formula without a capital sign, so "CH" gives "ＣＨ".
						cc.Add(ChemMoleculeChars.Skip(BrlMoleculeChars.IndexOf(j)).FirstOrDefault());
						while (BrlMoleculeChars.Contains(j = cs.Skip(i + 1).FirstOrDefault()))
						{
							i++;
							cc.Add(ChemMoleculeChars.Skip(BrlMoleculeChars.IndexOf(j)).FirstOrDefault());
						}
						break;
					case ChemicalFlag.Ion:
						// 含電荷表示
						cc.Add('^');
						j = cs.Skip(++i).FirstOrDefault();
						cc.Add((j == '5') ? '+' : '-');
						while (cs.Skip(i + 1).FirstOrDefault() == j)
						{
							i++;
							cc.Add((j == '5') ? '+' : '-');
						}
						break;
					// "33", "3O" and "[3" use two cells and "[3O" three, hence the steps of one
					// and two.
					case ChemicalFlag.Equal:
						i++;
						cc.AddRange(CEqual);
						break;
					case ChemicalFlag.RightArrow:
						i++;
						cc.AddRange(RightArrow);
						break;
					case ChemicalFlag.LeftArrow:
						i++;
						cc.AddRange(LeftArrow);
						break;
					case ChemicalFlag.RightLeftArrow:
						i += 2;
						cc.AddRange(RightLeftArrow);
						break;
					case ChemicalFlag.Plus:
						cc.AddRange(CPlus);
						break;
					case ChemicalFlag.Minus:
						cc.AddRange(CMinus);
						break;
					// Keeps the next line in chemistry mode and steps over one cell after the ',';
					// the remaining spaces print as spaces.
					case ChemicalFlag.ContinuedSign:
						// 化学式中の改行
						cc.AddRange(ContinueSign);
						htpr.ToMode = TranslateMode.Chemistry;
						i++;
						break;
					case ChemicalFlag.MathFraction:
						// 分数は数学の変換へ
						cn = new string(cs.Skip(i).ToArray());
						htpr.ToMode = TranslateMode.Mathematics;
						htpr.OptionMode = TranslateMode.Mathematics_FractionOnly;
						i = cs.Length;
						break;
					case ChemicalFlag.Japanese:
						#region 日本語表現の翻訳"7～7"
						// 日本語は再帰で
						CTranslateToKanaParameters htmp = htpr.Clone();
						htmp.ToMode = TranslateMode.Japanese;
						// The text between this '7' and the next is read by the hiragana
						// translator with a Japanese-mode copy of the parameters and cc as its
						// output list; then i moves to the closing '7', or past the end when there
						// is none.
						var snpp = Tuple.Create(new string(cs.Skip(i + 1).TakeWhile(c => c != '7').ToArray()), cc, htmp);
						CTranslateHiragana jp = new CTranslateHiragana();
						jp.TranslateToKana(snpp);
						do
						{
							j = (i += 1) >= cs.Length ? (char)0 : cs[i];
						}
						while ((j != '7') && (j != (char)0));
						break;
						#endregion
					case ChemicalFlag.OneChar:
						// その他記号
						j = cs.Skip(i).FirstOrDefault();
						// Uses the same index in BrlChars_OneChar and ChemChars_OneChar, e.g. '<'
						// gives "＾２".
						cc.AddRange(ChemChars_OneChar.Skip(BrlChars_OneChar.IndexOf(j)).FirstOrDefault());
						break;
					case ChemicalFlag.UnitOpen:
						// 化学単位等、単位が使われる場合の前置き記号
						i++;
						cc.AddRange(UnitOpen);
						break;
					case ChemicalFlag.UnitPerfect:
						// 化学単位等、単位が使われる場合の専用前置き記号
						i++;
						cc.AddRange(UnitOpen);
						// k is the start of the closing "71"; the cells between "\"7" and k are
						// read as a unit.
						k = cs.IndexOf("71", i + 1);
						cc.AddRange(TranslateInUnit(new string(cs.Skip(i + 1).Take(k - i - 1).ToArray())));
						// In unit-only option mode the unit closes here, the modes return to the
						// current mode with no option, and the text after "71" goes back in cn;
						// otherwise i stops just before k so the next pass reads "71" as
						// UnitClose. Example: "\"7.MG71" gives k 5, the unit ".MG" gives "µg", i
						// becomes 4 and the close adds "〉".
						if (htpr.OptionMode == TranslateMode.Chemistry_UnitOnly)
						{
							cc.AddRange(UnitClose);
							htpr.ToMode = htpr.CurrentMode;
							htpr.OptionMode = TranslateMode.None;
							cn = new string(cs.Skip(k + 2).ToArray());
							i = cs.Length;
						}
						else
						{
							i = k - 1;
						}
						break;
					case ChemicalFlag.UnitUnperfect:
						// 不揃いな閉じ記号を使用されてしまう場合の補正位置検出
						i++;
						cc.AddRange(UnitOpen);
						// With no closing "71" the unit runs to the next space, and i moves to the
						// last character before it without adding a close sign.
						cc.AddRange(TranslateInUnit(new string(cs.Skip(i + 1).TakeWhile(c => (c != ' ')).ToArray())));
						j = cs.Skip(i + 1).FirstOrDefault();
						while ((j != ' ') && (j != (char)0))
						{
							j = cs.Skip((i += 1) + 1).FirstOrDefault();
						}
						break;
					case ChemicalFlag.UnitClose:
						// 化学単位等、単位が使われる場合の後書き記号
						i++;
						cc.AddRange(UnitClose);
						break;
					case ChemicalFlag.Error:
						// The error mark is followed by the character that failed, so the output
						// shows which cell was not understood.
						cc.AddRange(CError);
						cc.AddRange(String.Format("{0}", cs.Skip(i).FirstOrDefault()));
						break;
					case ChemicalFlag.Blank:
						// 空欄
						while (cs.Skip(++i).FirstOrDefault() == 'X')
						{
							cc.AddRange(Blank);
						}
						break;
					case ChemicalFlag.BlankOne:
						// 一文字空欄
						i += 2;
						cc.AddRange(BlankOne);
						break;
					case ChemicalFlag.OneBond:
					case ChemicalFlag.TwoBond:
					case ChemicalFlag.ThreeBond:
						// 結合記号
						cc.Add(ChemMoleculeChars.Skip(BrlMoleculeChars.IndexOf(cs.Skip(i).FirstOrDefault())).FirstOrDefault());
						break;
					default:
						break;
				}
			}
			// Marks chemistry as the current mode, appends all output to the caller's list and
			// returns the remainder, that list and the working parameters.
			htpr.CurrentMode = Myname();
			tupl.Item2.AddRange(cc);
			return Tuple.Create(cn, tupl.Item2, htpr);
		}
		#endregion

		#region 単位の変換
		/// <summary>
		/// 単位中の文字を判定
		/// </summary>
		/// <param name="ms">処理中の化学単位</param>
		/// <param name="mn">判定する文字の位置</param>
		/// <returns>ChemicalFlags</returns>
		ChemicalFlag CheckingUnitChars(string ms, int mn)
		{
			if (string.IsNullOrEmpty(ms))
			{
				return ChemicalFlag.None;
			}

			// Works like CheckingChars but for the text inside a unit; characters no case accepts
			// stay Error.
			ChemicalFlag flag = ChemicalFlag.Error;
			char ch = ms.Skip(mn).FirstOrDefault();
			char cn = ms.Skip(mn+1).FirstOrDefault();
			switch (ms.Skip(mn).FirstOrDefault())
			{
				case (char)0:
					flag = ChemicalFlag.None;
					break;
				case '#':
					int i = BrlChars_Numbers.IndexOf(cn);
					flag = (i >= 0 && i < 10) ? ChemicalFlag.Number : ChemicalFlag.Error;
					break;
				// ',' before a letter is a capital letter, '.' before a letter of BrlChar_Greek a
				// Greek letter, and ";P" a percent sign.
				case ',':
					if (BrlUnit_Large.Contains(cn))
						flag = ChemicalFlag.UnitLarge;
					break;
				case '.':
					if (BrlChar_Greek.Contains(cn))
						flag = ChemicalFlag.UnitGreek;
					break;
				// Any '7' in a unit starts a Japanese passage, which TranslateInUnit skips without
				// output.
				case '7':
					flag = ChemicalFlag.Japanese;
					break;
				case ';':
					if (cn == 'P')
						flag = ChemicalFlag.UnitPercent;
					break;
				default:
					// Other letters and signs in BrlUnitChars_OneChar map one to one through
					// ChemUnitChars_OneChar.
					if (BrlUnitChars_OneChar.Contains(ch))
						flag = ChemicalFlag.Unit;
					break;
			}
			return flag;
		}


		/// <summary>
		/// 単位の変換
		/// 化学式中の単位をカナ列に変換
		/// </summary>
		/// <param name="cs">単位の文字列</param>
		/// <returns>char.List</returns>
		List<char> TranslateInUnit(string cs, int tn = 0)
		{
			// Returns only the characters of the unit itself; the caller adds the angle brackets.
			List<char> cc = new List<char>();
			if (string.IsNullOrEmpty(cs))
			{
				return cc;
			}

			ChemicalFlag flag;
			int i = -1;
			while ((flag = CheckingUnitChars(cs, ++i)) != ChemicalFlag.None)
			{
				char j;
				switch (flag)
				{
					case ChemicalFlag.Number:
						while (BrlChars_Numbers.Contains(j = cs.Skip(i + 1).FirstOrDefault())) // "#" を飛ばした後の判定
						{
							// Number letters give ASCII digits here, unlike the full-width digits
							// of formulas, and '1' gives '.'.
							cc.Add(UnitChars_Numbers[BrlChars_Numbers.IndexOf(j)]);
							i++;
						}
						break;
					case ChemicalFlag.UnitLarge:
						// 大文字
						j = cs.Skip(++i).FirstOrDefault();
						// The capital letter stays the same letter, found at its own index in
						// BrlUnit_Large.
						cc.Add(BrlUnit_Large.Skip(BrlUnit_Large.IndexOf(j)).FirstOrDefault());
						break;
					case ChemicalFlag.UnitPercent:
						i++;
						cc.AddRange(Percent);
						break;
					case ChemicalFlag.Unit:
						// その他記号
						cc.AddRange(ChemUnitChars_OneChar.Skip(BrlUnitChars_OneChar.IndexOf(cs.Skip(i).FirstOrDefault())).FirstOrDefault());
						break;
					case ChemicalFlag.Japanese:
						do
						{
							j = (i += 1) >= cs.Length ? (char)0 : cs[i];
						}
						while ((j != '7') && (j != (char)0));
						break;
					case ChemicalFlag.UnitGreek:
						// ギリシャ文字
						cc.AddRange(MthChar_SmallGreek.Skip(BrlChar_Greek.IndexOf(cs.Skip(++i).FirstOrDefault())).FirstOrDefault());
						break;
					case ChemicalFlag.Error:
						// Unlike the formula reader, the error mark here is not followed by the
						// failing character.
						cc.AddRange(CError);
						break;
					default:
						break;
				}
			}
			return cc;
		} 
		#endregion

		#endregion
	}
}
