/*
 * Loads a braille book from the first argument, or starts an empty CBook(32, 22, 1), then edits it
 * from standard input. Each input line is either a position command or text to insert. After each
 * input line, every line of the current page is printed with its translation. If there is a second
 * argument, the edited book is saved there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveTor;
using CWinktnEditdll;
using UCalvifenTranslate;

namespace KootaKun8
{
	class Program
	{
		static int Main(string[] args)
		{
			CBook book = (args.Length > 0) ? new CShelf().LoadBrailleFile(args[0]) : new CBook(32, 22, 1);
			if (book == null)
			{
				Console.Error.WriteLine("cannot read " + args[0]);
				return 1;
			}
			CEditBook edit = new CEditBook(book);
			CTranslateBrailleToKana trans = new CTranslateBrailleToKana();
			string s;
			while ((s = Console.ReadLine()) != null)
			{
				string[] w = s.Split(' ');
				int n = 0;
				CCalvifenEditAction act;
				// A line is a command only if its first word names a CCalvifenEditAction and it
				// has at most one more word, which must parse as an integer. For example,
				// "CurrentPage 3" is a command, while "CurrentPage x" is inserted as text.
				if (Enum.IsDefined(typeof(CCalvifenEditAction), w[0]) && Enum.TryParse(w[0], out act) && (w.Length == 1 || (w.Length == 2 && int.TryParse(w[1], out n))))
				{
					edit.SetPosition(act, n);
				}
				else
				{
					edit.EditLine(s);
					// After the text, 13 (the ASCII carriage-return code) is passed as a separate
					// edit.
					edit.EditLine(13);
				}
				int pg = edit.Position(CCalvifenEditAction.CurrentPage);
				trans.Book = edit.Book;
				trans.CurrentPage = pg;
				trans.CurrentEditPage = edit.EditPg;
				CTranslateToKanaParameters tpr = new CTranslateToKanaParameters("自動");
				List<string> lines = new List<string>();
				// The list grows by one line each pass, so each translation gets every line from 0
				// up to ln.
				for (int ln = 0; ln < edit.MaxPageLine(pg); ln++)
				{
					lines.Add(edit.EditPg.GetBrlLine(ln));
					Console.WriteLine(edit.GetLineStringForScreen(pg * 100 + ln) + "\t" + new string(trans.Translate(tpr, lines).ToArray()));
				}
			}
			if (args.Length > 1)
			{
				new CShelf().SaveBrailleFile(edit.BookForSave, args[1]);
			}
			return 0;
		}
	}
}
