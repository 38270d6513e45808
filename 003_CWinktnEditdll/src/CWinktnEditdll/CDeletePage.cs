/*
 * Routes a page-delete request to the first strategy in Factory whose IsMyName accepts the action.
 * When no entry accepts it, the first entry, CDeletePageOnAutoMode, runs instead. IsAvailable
 * tells callers whether any entry really claims the action.
 */
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
    /// <summary>
    /// 頁削除を行います。 Deletes page.
    /// </summary>
    public class CDeletePage
    {
        #region Fields

        private CDeletePage_Base[] Factory = new CDeletePage_Base[]
        {
            new CDeletePageOnAutoMode(),
            new CDeletePageFullPage(),
            new CDeletePageFromAutoPage(),
        };

        #endregion Fields

        #region Methods

        public bool DeletePage(CCalvifenEditAction act, CBook cbk, CCalvifenPram cprm)
        {
            return (Factory.FirstOrDefault(c => c.IsMyName(act)) ?? Factory.First()).DeletePage(cbk, cprm);
        }

        public bool IsAvailable(CCalvifenEditAction act)
        {
            return Factory.Any(c => c.IsMyName(act));
        }

        #endregion Methods
    }
}
