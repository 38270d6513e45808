/*
 * Dispatches only the TEAP line-moving action to ArrangeTeap_MovingLines; any other action falls
 * back to ArrangeEiken_Nothing and returns false.
 */
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
    public class CArrengeTeapFormatExtraPlus
    {
        private ArrangeEiken_Base[] Factory = new ArrangeEiken_Base[] {
            new ArrangeTeap_MovingLines()
            };

        public bool ArrangeTeapFormat(CCalvifenEditAction act, CBook cbk, CCalvifenPram cpr)
        {
            ArrangeEiken_Base obj =
                Factory.FirstOrDefault(f => f.IsMyName(act)) ?? new ArrangeEiken_Nothing();
            return obj.MyAction(cbk, cpr);
        }

        internal bool IsAvailable(CCalvifenEditAction act)
        {
            return Factory.Any(c => c.IsMyName(act));
        }
    }
}
