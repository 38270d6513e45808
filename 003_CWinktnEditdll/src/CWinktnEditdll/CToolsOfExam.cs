/*
 * Routes an exam-editing action to the handler whose name matches it and returns the page to use
 * afterward. IChar on the parameters is set to 'p' before any dispatch, and an unknown action
 * keeps the incoming page.
 */
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
    internal class CToolsOfExam
    {
        internal CPage ActionInExam(CCalvifenEditAction act, CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true)
        {
            cpr.IChar = 'p';

            CToolsOfExam_Base ck = Factory.FirstOrDefault(c => c.IsMyName(act));
            if (ck == null) return cpg;

            // A null from the handler means no new page, so the current page is returned.
            return ck.ActionInExam(cbk, cpg, cpr, bsw) ?? cpg;
        }

        CToolsOfExam_Base[] Factory = new CToolsOfExam_Base[]
        {
            new CToolsOfExam_SetPageLineFromTop(),
            new CToolsOfExam_SetPageLineFromTopOrBottom(),
            new CToolsOfExam_GetContentFromUnderline(),
            new CToolsOfExam_ChangeLineFromBottomToTop(),
            new CToolsOfExam_EBAEToUEBOneLine(),
            new CToolsOfExam_EBAEToUEBToSpaceLine(),
            new CToolsOfExam_EBAEToUEBInPage(),
            new CToolsOfExam_EBAEToUEBInBook(),
            new CToolsOfExam_ContractUEBOneLine(),
            new CToolsOfExam_ContractToUEBInPage(),
            new CToolsOfExam_ContractUEBInBook(),
            new CToolsOfExam_ContractUEBToSpaceLine(),
            new CToolsOfExam_MakeNotesList(),
            new CToolsOfExam_MakeNotesListOld(),
            new CToolsOfExam_MakeNotesListAfterWord(),
            new CToolsOfExam_MoveNotesToBelowInPage(),
            new CToolsOfExam_SetLineNumberWithLOnGuideline(),
            new CToolsOfExam_SetLineNumberOnGuideline(),
            new CToolsOfExam_ShiftForGuidelineInBook(),
        };
    }
}
