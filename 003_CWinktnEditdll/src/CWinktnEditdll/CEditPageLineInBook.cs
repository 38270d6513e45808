/*
 * Four edits that rewrite row 0 of each page, starting from a page taken from cpr, until
 * GetLineString returns null. Each first checks the page and cursor column and returns cpg
 * untouched when either is out of range. It then writes cpg into the book at CurPg so the loop
 * sees the caller's current edits, and returns a fresh clone of that page. The two clear edits
 * pass a cloned parameter set through SetReversePageFromL before looping and report the last page
 * written as page * 100. The two shift edits start at CurPg and leave IResult alone.
 */
using RalveTor;

namespace CWinktnEditdll
{
    internal class CEditPageLineInBook_ClearFromCursorToEnd : CEditPageLineInBook_Base
    {
        #region Methods

        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ClearFromCursorToEndInPageLines)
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

            if (cpr.CurCl < cpr.LM || cpr.CurCl >= cpr.RM)
            {
                return cpg;
            }

            // The cursor must also lie before Cell, besides falling inside LM to RM - 1.
            if (cpr.CurCl >= cpr.Cell)
            {
                return cpg;
            }

            cbk.CopyPage(cpr.CurPg, cpg);

            var prm = cpr.Clone();

            SetReversePageFromL(cbk, prm);

            string linestring = null;

            while ((linestring = cbk.GetLineString(prm.CurPg, 0)) != null)
            {
                // Replaces RM - CurCl cells from the cursor: with RM 32 and CurCl 10, cells 10 to
                // 31.
                cbk.SetLineString(prm.CurPg++, 0, ReplaceSpaces(linestring, prm.CurCl, prm.RM - prm.CurCl));
            }
            
            // prm.CurPg ends one past the last page written, so with pages 3 to 7 processed
            // IResult is 700.
            cpr.IResult = (prm.CurPg - 1) * 100;

            return cbk.ClonePage(cpr.CurPg);
        }

        #endregion Methods
    }

    internal class CEditPageLineInBook_ClearFromTopToCursor : CEditPageLineInBook_Base
    {
        #region Methods

        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ClearFromTopToCursorInPagelines)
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

            if (cpr.CurCl < cpr.LM || cpr.CurCl >= cpr.RM)
            {
                return cpg;
            }

            cbk.CopyPage(cpr.CurPg, cpg);

            var prm = cpr.Clone();

            SetReversePageFromL(cbk, prm);

            string linestring = null;

            while ((linestring = cbk.GetLineString(prm.CurPg, 0)) != null)
            {
                // Replaces CurCl - LM + 1 cells starting at LM, so the cursor cell is included:
                // with LM 2 and CurCl 10, nine cells, 2 to 10.
                cbk.SetLineString(prm.CurPg++, 0, ReplaceSpaces(linestring, prm.LM, prm.CurCl - prm.LM + 1));
            }

            cpr.IResult = (prm.CurPg - 1) * 100;

            return cbk.ClonePage(cpr.CurPg);
        }

        #endregion Methods
    }

    internal class CEditPageLineInBook_ShiftLeftFromCursorToEnd : CEditPageLineInBook_Base
    {
        #region Methods

        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ShiftLeftFromCursorToEndInPageLines)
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

            // CurCl must run from 1 to Cell - 2, so column 0 and the last two columns are
            // rejected.
            if (cpr.CurCl < 1 || cpr.CurCl >= cpr.Cell - 1)
            {
                return cpg;
            }

            cbk.CopyPage(cpr.CurPg, cpg);

            var prm = cpr.Clone();

            string linestring = null;

            while ((linestring = cbk.GetLineString(prm.CurPg, 0)) != null)
            {
                // As many spaces go in at Cell - CurCl as characters come off the front: with Cell
                // 32 and CurCl 5, five characters are removed from position 0 and five spaces are
                // inserted at 27.
                cbk.SetLineString(prm.CurPg++, 0, InsertSpaces(DeleteChars(linestring, 0, prm.CurCl), prm.Cell - prm.CurCl, prm.CurCl));
            }

            return cbk.ClonePage(cpr.CurPg);
        }

        #endregion Methods
    }

    internal class CEditPageLineInBook_ShiftRightFromCursorToEnd : CEditPageLineInBook_Base
    {
        #region Methods

        internal override bool IsMyName(CCalvifenEditAction act)
        {
            if (act != CCalvifenEditAction.ShiftRightFromCursorInPage)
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

            if (cpr.CurCl < 1 || cpr.CurCl >= cpr.Cell - 1)
            {
                return cpg;
            }

            cbk.CopyPage(cpr.CurPg, cpg);

            var prm = cpr.Clone();

            string linestring = null;

            while ((linestring = cbk.GetLineString(prm.CurPg, 0)) != null)
            {
                // Inserts Cell - CurCl spaces at position 0: with Cell 32 and CurCl 5, that is 27
                // spaces.
                cbk.SetLineString(prm.CurPg++, 0, InsertSpaces(linestring, 0, prm.Cell - prm.CurCl));
            }

            return cbk.ClonePage(cpr.CurPg);
        }

        #endregion Methods
    }
}
