/*
 * Routes a line-insert request to the first strategy in Factory whose IsMyName accepts the action.
 * The first entry, CInsertLineInPage, takes any action no entry claims. IsAvailable lets callers
 * tell a real match from that fallback.
 */
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
    /// <summary>
    /// 行挿入を行います。 Inserts lines.
    /// </summary>
    public class CInsertLine
    {
        #region Fields

        private CInsertLine_Base[] Factory = new CInsertLine_Base[]
        {
            new CInsertLineInPage(),
            new CInsertLineToNoteInPage(),
            new CInsertLineToNoteWithoutLastLineInPage(),
            new CInsertLineToNoteInBook(),
            new CInsertLineFromCursorToNoteInBook(),
        };

        #endregion Fields

        #region Methods

        public bool InsertLine(CCalvifenEditAction act, CBook cbk, CCalvifenPram cprm)
        {
            return (Factory.FirstOrDefault(c => c.IsMyName(act)) ?? Factory.First()).InsertLine(cbk, cprm);
        }

        public bool IsAvailable(CCalvifenEditAction act)
        {
            return Factory.Any(c => c.IsMyName(act));
        }

        #endregion Methods
    }
}
