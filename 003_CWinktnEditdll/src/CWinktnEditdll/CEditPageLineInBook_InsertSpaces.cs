/*
 * Inserts cxn spaces at the cursor column in row 0 of each page from CurPg onward, until
 * GetLineString returns null. It first writes cpg into the book at CurPg. A bad page, or a cursor
 * column outside 0 to Cell - 1, returns cpg unchanged. Otherwise a fresh clone of the current page
 * comes back. With cxn left at its default of 0, no spaces are asked for.
 */
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
    /// <summary>
    /// This class InsertSpaces from cursol to end.
    /// </summary>
    internal class CEditPageLineInBook_InsertSpaces : CEditPageLineInBook_Base
    {
        #region Methods

        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.InsertSpacesInPageLines)
            {
                return false;
            }

            return true;
        }

        internal override CPage ActionInPageLines(CBook cbk, CPage cpg, CCalvifenPram cpr, int cxn = 0)
        {
            if (cpr.CurPg < 1 || cpr.CurPg > cbk.MaxPage())
            {
                return cpg;
            }

            if (cpr.CurCl < 0 || cpr.CurCl >= cpr.Cell)
            {
                return cpg;
            }

            cbk.CopyPage(cpr.CurPg, cpg);

            var prm = cpr.Clone();

            string linestring = null;

            while ((linestring = cbk.GetLineString(prm.CurPg, 0)) != null)
            {
                cbk.SetLineString(prm.CurPg++, 0, InsertSpaces(linestring, prm.CurCl, cxn));
            }

            return cbk.ClonePage(cpr.CurPg);
        }

        #endregion Methods
    }
}
