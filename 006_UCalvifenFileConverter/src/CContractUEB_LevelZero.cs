/*
 * Accepts the enum's default value in IsMyName and translates non-blank text with the step
 * registered for ContractLevel.None; blank or null input is returned unchanged.
 */
namespace UCalvifenTranslate
{
  internal class CContractUEB_LevelZero : CContractUEB_Base
    {
        internal override bool IsMyName(ContractLevel level)
        {
            if (level != default(ContractLevel))
                return false;
            return true;
        }

        internal override string Contract(string bs)
        {
            if (string.IsNullOrWhiteSpace(bs))
                return bs;
            return GetContract(ContractLevel.None).TranslateToGradeII(bs);
        }
    }
}
