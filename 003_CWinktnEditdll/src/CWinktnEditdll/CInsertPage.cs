/*
 * Routes a page-insert request to the first strategy in Factory whose IsMyName accepts the action.
 * Unclaimed actions go to the first entry, CInsertPageOnAutoMode. IsAvailable reports whether any
 * strategy really claims the action, so callers can tell a match from that fallback.
 */
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
    /// <summary>
    /// 頁挿入を行います。 Inserts page.
    /// </summary>
    public class CInsertPage
    {
        #region Fields

        private CInsertPage_Base[] Factory = new CInsertPage_Base[]
        {
            new CInsertPageOnAutoMode(),
            new CInsertPageFullPage(),
            new CInsertPageFromAutoPage(),
            new CInsertPageFromPreviousPageInfo(),
        };

        #endregion Fields

        #region Methods

        public bool InsertPage(CCalvifenEditAction act, CBook cbk, CCalvifenPram cprm)
        {
            return (Factory.FirstOrDefault(c => c.IsMyName(act)) ?? Factory.First()).InsertPage(cbk, cprm);
        }

        public bool IsAvailable(CCalvifenEditAction act)
        {
            return Factory.Any(c => c.IsMyName(act));
        }

        #endregion Methods
    }
}
