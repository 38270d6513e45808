/*
 * Dispatches an edit action to whichever of the two arrangers in Factory accepts it first; with no
 * match, ArrangeEiken_Nothing runs and returns false.
 */
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
    class CArrangeZenviliaFormatExtraPlus
    {
        private ArrangeEiken_Base[] Factory = new ArrangeEiken_Base[] {
            new ArrangeZenvilia_Kokugo_ArrangeChoices(),
            new ArrangeZenvilia_Kokugo_MovingProblem()
            };

        public bool ArrangeZenviliaFormat(CCalvifenEditAction act, CBook cbk, CCalvifenPram cpr)
        {
            ArrangeEiken_Base obj =
                Factory.FirstOrDefault(f => f.IsMyName(act)) ?? new ArrangeEiken_Nothing();
            return obj.MyAction(cbk, cpr);
        }

        /// <summary>
        /// True only for actions one of the two arrangers accepts.
        /// </summary>
        internal bool IsAvailable(CCalvifenEditAction act)
        {
            return Factory.Any(c => c.IsMyName(act));
        }
    }
}
