/*
 * Handles ZenviliaReformat_Choices by walking every line of every page from AutoPage. A line
 * matching RgxKokuChoiceNumber opens a choice and records an indent width in top. Later lines with
 * no leading space are indented through InsertSpacesOnTop. A blank line, or an already indented
 * line, closes the choice.
 */
using System.Linq;
using System.Text.RegularExpressions;
using RalveTor;

namespace CWinktnEditdll
{
    class ArrangeZenvilia_Kokugo_ArrangeChoices : ArrangeEiken_Base
    {
        /// <summary>
        /// Two whitespace, '#', one or two letters A–J, '4', two whitespace, then a non-space.
        /// </summary>
        private Regex RgxKokuChoiceNumber =
           new Regex(@"^\s{2}#[A-J]{1,2}4\s{2}\S");

        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ZenviliaReformat_Choices) { return false; }
            return true;
        }

        internal override bool MyAction(CBook cbk, CCalvifenPram cpr)
        {
            cpr.IResult = 3;
            if (cbk.MaxPage() < 1) { return false; }

            CCalvifenPram pr = cpr.Clone();
            pr.EditMode = EditMode.Edit_InsertWordWrapWrite;
            pr.KindOfEditBook = CKindOfEditBook.IPA;
            pr.ClearNextLinePosition(0);
            pr.CurCl = 0;
            pr.LM = 0;
            pr.RM = pr.Cell;
            int state = 0;
            pr.CurPg = 0;
            int top = 2;

            while (++pr.CurPg <= cbk.MaxPage())
            {
                CPage cpg = cbk.ClonePage(pr.CurPg);
                string line = string.Empty;
                pr.CurLn = pr.AutoPage - 1;
                while (!string.IsNullOrEmpty(line = cpg.GetLineString(++pr.CurLn)))
                {
                    if (string.IsNullOrWhiteSpace(line)) { state = 0; continue; }

                    if (RgxKokuChoiceNumber.Match(line).Success)
                    {
                        state = 1;
                        // Example: in "  #A4  text" the "4  " is at index 4, so top is 5; in "
                        // #AB4  text" it is 6.
                        top = line.IndexOf("4  ") + 1;
                        continue;
                    }
                    
                    int cn = line.TakeWhile(d => d == ' ').Count();
                    if (state == 1 && cn == 0)
                    {
                        // The helper indents this line and any unindented lines directly after it;
                        // the page is re-cloned because the book changed.
                        InsertSpacesOnTop(cbk, pr, top);
                        cpg = cbk.ClonePage(pr.CurPg);
                        continue;
                    }
                    state = 0;
                }
            }
            return true;
        }
    }
}
