/*
 * Dispatches navigation and search commands for a book. Each command is offered in order to a
 * fixed list of handler objects. The first handler whose IsMyName accepts the action performs the
 * move or search and returns the resulting page. If no handler accepts it, the page passed in
 * comes back unchanged. Movement and search commands sit in separate lists and are reached through
 * separate overloads.
 */
using System.Linq;
using RalveTor;
using UCalvifenTranslate;

namespace CWinktnEditdll
{
    class CJumpInBook
    {
        /// <summary>
        /// Order matters: FirstOrDefault picks the earliest handler that claims an action, so it
        /// wins over any later one claiming the same action.
        /// </summary>
        CJumpInBook_Base[] Factory = new CJumpInBook_Base[]{
            new CJumpInBook_ClearLeftMargin(), new CJumpInBook_ClearRightMargin(),
            new CJumpInBook_SetLeftMargin(), new CJumpInBook_SetRightMargin(),
            new CJumpInBook_CurrentCell(), new CJumpInBook_CurrentLine(), new CJumpInBook_CurrentPage(),
            new CJumpInBook_NextCell(), new CJumpInBook_PreviousCell(),
            new CJumpInBook_NextLine(), new CJumpInBook_PreviousLine(),
            new CJumpInBook_NextPage(), new CJumpInBook_PreviousPage(),
            new CJumpInBook_EndOfCurrentLine(), new CJumpInBook_TopOrLastPage(),
            new CJumpInBook_TopPage(), new CJumpInBook_LastPage(),
            new CJumpInBook_JumpInStack(), new CJumpInBook_TopOrLastLineInPage(),
            new CJumpInBook_NextProblemPage(), new CJumpInBook_PrevProblemPage(),
            new CJumpInBook_JumpFromPageLine(), new CJumpInBook_ToDoublePage(),
            new CJumpInBook_ToSinglePage(), new CJumpInBook_CurrentPageFromBook(),
            new CJumpInBook_CurrentPageToBook(), new CJumpInBook_ToPageLineOfChangeContent(),
            new CJumpInBook_NextWord(), new CJumpInBook_PreviousWord()
        };

        /// <summary>
        /// These handlers are reached only through the overload that takes a search word.
        /// </summary>
        CJumpInBook_Base[] SearchFactory = new CJumpInBook_Base[]{
            new CJumpInBook_SearchForwardInPage(), new CJumpInBook_SearchBackwardInPage(),
            new CJumpInBook_SearchForwardInBook(), new CJumpInBook_SearchBackwardInBook(),
            new CJumpInBook_SearchReplaceWord(), new CJumpInBook_SearchReplaceWordInPage(),
            new CJumpInBook_SearchForwardInBookHowMany(),new CJumpInBook_SearchReplaceWordInBook(),
            new CJumpInBook_SearchBackwardInBookHowMany(), new CJumpInBook_SearchReplaceWordBackwardInBook(),
            new CJumpInBook_SearchReplaceWordBackwardInPage()
        };
        internal RalveTor.CPage ActionInJump(CCalvifenEditAction act, RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr,int jn=0)
        {
            // jn goes unchanged to the chosen handler and defaults to 0.
            return Factory.FirstOrDefault(c => c.IsMyName(act))?.JumpInBook(cbk, cpg, cpr,jn) ?? cpg;
        }
        internal RalveTor.CPage ActionInJump(CCalvifenEditAction act, RalveTor.CBook cbk, RalveTor.CPage cpg, CCalvifenPram cpr, string swd)
        {
            // The search fields are reset before dispatch, so they are cleared even when no
            // handler matches and cpg is returned as is.
            cpr.IResult = 0;
            cpr.IChar = 's';
            cpr.NResult = 0;
            return SearchFactory.FirstOrDefault(c => c.IsMyName(act))?.SearchWord(cbk, cpg, cpr, swd) ?? cpg;
        }
    }
}
