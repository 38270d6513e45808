/*
 * Dispatches an edit action to the first arranger in Factory whose IsMyName accepts it, and runs
 * its MyAction. With no match, ArrangeEiken_Nothing runs and returns false. Array order decides
 * which arranger wins if two accept the same action.
 */
using System.Linq;
using RalveTor;

namespace CWinktnEditdll
{
    public class CArrangeEikenFormatExtraPlus
    {
        /// <summary>
        /// Built per dispatcher instance, so each new CArrangeEikenFormatExtraPlus makes fresh
        /// arrangers.
        /// </summary>
        private ArrangeEiken_Base[] Factory = new ArrangeEiken_Base[] {
            new ArrangeEiken_ChangeBlank(),
            new ArrangeEiken_ArrangeChoices(),
            new ArrangeEiken_Conversation_ABC(),
            new ArrangeEiken_MovingProblem(),
            new ArrangeEiken_MakingRightSpaces(),
            new ArrangeQUALELIA_MovingProblem(),
            new ArrangeGTEC_ArrangeChoices(),
            new ArrangeGTEC_ChangeFrame(),
            new ArrangeGTEC_MovingProblem(),
            new ArrangeGTEC_ChangeContinuedNumbers(),
            new ArrangeTeap_MovingLines(),
            new ArrangeIPA_IP_ArrangeChoices(),
            new ArrangeIPA_IP_MovingLines(),
            new ArrangeGyousei_ChangeBlank(),
            new ArrangeRinshou_ChangeBlank(),
            new ArrangeRinshou_ChangeABC(),
            new ArrangeRinshou_ArrangeChoices(),
            new Arrange_RemoveMondai(),
            };

        public bool ArrangeEikenFormat(CCalvifenEditAction act, CBook cbk, CCalvifenPram cpr)
        {
            ArrangeEiken_Base obj = Factory.FirstOrDefault(f => f.IsMyName(act))??new ArrangeEiken_Nothing();
            return  obj.MyAction(cbk, cpr);
        }

        /// <summary>
        /// True when some arranger in Factory accepts act.
        /// </summary>
        internal bool IsAvailable(CCalvifenEditAction act)
        {
            return Factory.Any(c => c.IsMyName(act));
        }
    }
}
