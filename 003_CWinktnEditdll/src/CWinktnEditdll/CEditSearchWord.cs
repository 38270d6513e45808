/*
 * Handles editing only while KindOfEdit is CalvifenSearchWord, and returns cpg untouched in any
 * other mode. Edits are held to rows 0 and 1 by clamping CurLn. EditChar picks the first
 * character-edit strategy that matches Autopage_EditMode and the character. CalvifenAction first
 * runs a matching jump, which may replace cpg, then a matching in-page action on the result. A
 * null from any strategy keeps the page it was given.
 */
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
    internal class CEditSearchWord
    {
        #region Fields

        private CEditBrlLine_Base[] EditFactory = new CEditBrlLine_Base[]
        {
            new CEditBrlLineOverWriteInLine(),
            new CEditBrlLineOverWriteInLine_Back(),
            new CEditBrlLineInsertWriteInLine(),
            new CEditBrlLineInsertWriteInLine_Back(),
        };

        private CEditInPageOnly_Base[] ActionFactory = new CEditInPageOnly_Base[]
        {
            new CEditInPageOnly_ClearLineFromCursorToEnd(),
            new CEditInPageOnly_ClearLineFromTopToCursor(),
            new CEditInPageOnly_DeleteCharInLine(),
            new CEditInPageOnly_InsertCharInLine(),
        };

        private CJumpInBook_Base[] JumpFactory = new CJumpInBook_Base[]
        {
            new CJumpInBook_NextCell(),
            new CJumpInBook_PreviousCell(),
            new CJumpInBook_NextLine(),
            new CJumpInBook_PreviousLine(),
        };

        #endregion Fields

        #region Methods

        internal CPage EditChar(CBook cbk, CPage cpg, CCalvifenPram cpr, char cx)
        {
            if (cpr.KindOfEdit != CKTNKindOfEdit.CalvifenSearchWord)
            {
                return cpg;
            }

            // Example: CurLn -1 becomes 0 and CurLn 4 becomes 1. cpr changes even when no strategy
            // matches.
            if (cpr.CurLn < 0)
            {
                cpr.CurLn = 0;
            }

            if (cpr.CurLn > 1)
            {
                cpr.CurLn = 1;
            }

            var act = EditFactory.FirstOrDefault(d => d.IsMyName(cpr.Autopage_EditMode, cx));

            if (act != null)
            {
                return act.EditChar(cbk, cpg, cpr, cx) ?? cpg;
            }

            return cpg;
        }

        internal CPage CalvifenAction(CCalvifenEditAction act, CBook cbk, CPage cpg, CCalvifenPram cpr)
        {
            if (cpr.KindOfEdit != CKTNKindOfEdit.CalvifenSearchWord)
            {
                return cpg;
            }

            var jumpact = JumpFactory.FirstOrDefault(d => d.IsMyName(act));

            if (jumpact != null)
            {
                cpg = jumpact.JumpInBook(cbk, cpg, cpr) ?? cpg;
            }

            // The clamp follows the jump, so a jump that moves past row 1 is pulled back before
            // the edit runs.
            if (cpr.CurLn < 0)
            {
                cpr.CurLn = 0;
            }

            if (cpr.CurLn > 1)
            {
                cpr.CurLn = 1;
            }

            // An action claimed by both a jump entry and an edit entry runs both, jump first.
            var editact = ActionFactory.FirstOrDefault(d => d.IsMyName(act));

            if (editact != null)
            {
                return editact.ActionInPage(cpg, cpr) ?? cpg;
            }

            return cpg;
        }

        #endregion Methods
    }
}
