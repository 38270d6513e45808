/*
 * Routes an edit action either to a book-level handler or to the page-only editor, and returns the
 * page to show afterwards. ActionInBook clears IResult and sets IChar to 'p'. When cpr.Scroll is
 * false it sends the action straight to CEditInPageOnly. Otherwise it picks the first Factory
 * entry whose IsMyName accepts the action, and falls back to the page editor when none does. Each
 * handler first gives cbk.CopyPage the number cpr.CurPg and the caller's page, then works on the
 * book, and returns cbk.ClonePage for cpr.CurPg.
 */
using RalveTor;
using System.Linq;

namespace CWinktnEditdll
{
    internal class CEditInBook
    {
        /// <summary>
        /// Order matters because ActionInBook takes the first handler that accepts an action, so an
        /// action accepted by two entries goes to the earlier one.
        /// </summary>
        CEditInBook_Base[] Factory = {
            new CEditInBook_DeleteLine(),
            new CEditInBook_InsertLine(),
            new CEditInBook_DeletePage(),
            new CEditInBook_InsertPage(),
            new CEditInBook_ClearAllExtendedDots(),
            new CEditInBook_GuideLine(),
            new CEditInBook_MoveWordsUpDown(),
            new CEditInBook_ChangeFormatEiken(),
            new CEditInBook_ChangeFormatTeap(),
            new CEditInBook_ChangeFormatZenvilia()
        };

        CEditInPageOnly EditPage = new CEditInPageOnly();

        /// <summary>
        /// bsw goes only to the chosen book handler. The page editor is called without its cxn
        /// argument, so it runs with cxn = 0.
        /// </summary>
        internal CPage ActionInBook(CCalvifenEditAction act, CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true)
        {
            // Clearing IResult here means a handler that never writes it, such as the insert page
            // one, hands 0 back to the caller.
            cpr.IResult = 0;
            cpr.IChar = 'p';

            if (!cpr.Scroll)
            {
                return EditPage.ActionInPage(act, cpg, cpr);
            }

            var x = Factory.FirstOrDefault(c => c.IsMyName(act));
            return x != null ? x.ActionInBook(act, cbk, cpg, cpr, bsw) : EditPage.ActionInPage(act, cpg, cpr);
        }
    }

    abstract class CEditInBook_Base
    {
        internal abstract bool IsMyName(CCalvifenEditAction act);
        internal abstract CPage ActionInBook(CCalvifenEditAction act, CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true);
    }

    class CEditInBook_DeleteLine : CEditInBook_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return new CDeleteLine().IsAvailable(act);
        }

        internal override CPage ActionInBook(CCalvifenEditAction act, CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true)
        {
            // The page that comes back is read from the book by ClonePage after the edit, not
            // taken from cpg.
            cbk.CopyPage(cpr.CurPg, cpg);

            CCalvifenPram c = cpr.Clone();
            new CDeleteLine().DeleteLine(act, cbk, c);
            // The delete works on cpr.Clone(), and only IResult is copied back into cpr.
            cpr.IResult = c.IResult;

            return cbk.ClonePage(cpr.CurPg);
        }
    }

    class CEditInBook_InsertLine : CEditInBook_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return new CInsertLine().IsAvailable(act);
        }

        internal override CPage ActionInBook(CCalvifenEditAction act, CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true)
        {
            cbk.CopyPage(cpr.CurPg, cpg);

            CCalvifenPram c = cpr.Clone();
            new CInsertLine().InsertLine(act, cbk, c);
            cpr.IResult = c.IResult;

            return cbk.ClonePage(cpr.CurPg);
        }
    }

    class CEditInBook_InsertPage : CEditInBook_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return new CInsertPage().IsAvailable(act);
        }

        internal override CPage ActionInBook(CCalvifenEditAction act, CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true)
        {
            cbk.CopyPage(cpr.CurPg, cpg);
            // Nothing is read back from the clone, so IResult stays at the 0 set by the
            // dispatcher.
            new CInsertPage().InsertPage(act, cbk, cpr.Clone());
            return cbk.ClonePage(cpr.CurPg);
        }
    }

    class CEditInBook_DeletePage : CEditInBook_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return new CDeletePage().IsAvailable(act);
        }

        internal override CPage ActionInBook(CCalvifenEditAction act, CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true)
        {
            cbk.CopyPage(cpr.CurPg, cpg);

            new CDeletePage().DeletePage(act, cbk, cpr.Clone());

            // Deleting can leave fewer pages than CurPg. For example, CurPg 5 with MaxPage 4
            // afterwards clamps CurPg to 4, so ClonePage is asked for a page that exists.
            if (cpr.CurPg > cbk.MaxPage())
            {
                cpr.CurPg = cbk.MaxPage();
            }

            return cbk.ClonePage(cpr.CurPg);
        }
    }


    class CEditInBook_ClearAllExtendedDots : CEditInBook_Base
    {
        internal override bool IsMyName(CCalvifenEditAction act)
        {
            bool blRet = false;
            if(act == CCalvifenEditAction.ClearAllExtendedDotsInBook)
            {
                blRet = true;
            }

            return blRet;
        }

        internal override CPage ActionInBook(CCalvifenEditAction act, CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true)
        {
            cbk.CopyPage(cpr.CurPg, cpg);
            // ClearExtendedDots is called on the whole book, not only on CurPg.
            cbk.ClearExtendedDots();

            return cbk.ClonePage(cpr.CurPg);
        }
    }

    class CEditInBook_GuideLine : CEditInBook_Base
    {
        private CGuideLine GuideLine = new CGuideLine();

        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return GuideLine.IsAvailable(act);
        }

        internal override CPage ActionInBook(CCalvifenEditAction act, CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true)
        {
            cbk.CopyPage(cpr.CurPg, cpg);

            CCalvifenPram c = cpr.Clone();
            GuideLine.SetGuideLine(act, cbk, c, bsw);

            // Keeps CurLn from being less than AutoPage. CurLn 1 with AutoPage 2 becomes 2.
            if(cpr.CurLn < cpr.AutoPage)
            {
                cpr.CurLn = cpr.AutoPage;
            }

            cpr.IChar = 'p';

            // IResult keeps the larger of the two values. Coming from the dispatcher, cpr.IResult
            // is 0, so a clone result of 3 is taken and a negative one is dropped.
            if(cpr.IResult < c.IResult)
            {
                cpr.IResult = c.IResult;
            }

            return cbk.ClonePage(cpr.CurPg);
        }
    }

    class CEditInBook_MoveWordsUpDown : CEditInBook_Base
    {
        private CMoveWordsUpDown MoveWords = new CMoveWordsUpDown();

        internal override bool IsMyName(CCalvifenEditAction act)
        {
            return MoveWords.IsAvailable(act);
        }

        internal override CPage ActionInBook(CCalvifenEditAction act, CBook cbk, CPage cpg, CCalvifenPram cpr, bool bsw = true)
        {
            cbk.CopyPage(cpr.CurPg, cpg);

            CCalvifenPram c = cpr.Clone();
            // Move gets the caller's page cpg rather than a page from the book. Only CurCl is
            // copied back from the clone.
            MoveWords.Move(act, cbk, cpg, c, 0);

            cpr.CurCl = c.CurCl;

            return cbk.ClonePage(cpr.CurPg);
        }        
    }
}
