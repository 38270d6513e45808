/*
 * Routes a line-delete request to one strategy in Factory. The first entry whose IsMyName accepts
 * the action runs. When no entry accepts it, the first entry, the plain in-page delete, runs
 * instead. IsAvailable reports whether any strategy really claims the action.
 */
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
    /// <summary>
    /// 行削除を行います。 Deletes lines.
    /// </summary>
    public class CDeleteLine
    {
        #region Fields

        private CDeleteLine_Base[] Factory = new CDeleteLine_Base[]
        {
            new CDeleteLineInPage(),
            new CDeleteLineToNoteInBookStopToBottomspace(),
            new CDeleteLineToNoteInPage(),
            new CDeleteLineToNoteWithoutLastInPage(),
            new CDeleteLineToNoteInBook(),
            new CDeleteLineToNoteInBook_LastspaceLinesInPage(),
            new CDeleteLineToNoteInPageForBackspace(),
        };

        #endregion Fields

        #region Methods

        public bool DeleteLine(CCalvifenEditAction act, CBook cbk, CCalvifenPram cprm)
        {
            // The fallback is Factory.First(), so moving another entry to the front changes what
            // unclaimed actions do.
            return (Factory.FirstOrDefault(c => c.IsMyName(act)) ?? Factory.First()).DeleteLine(cbk, cprm);
        }

        public bool IsAvailable(CCalvifenEditAction act)
        {
            return Factory.Any(c => c.IsMyName(act));
        }

        #endregion Methods
    }
}
