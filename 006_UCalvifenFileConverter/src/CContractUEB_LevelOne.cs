/*
 * Handles level One: null, empty or whitespace-only input is returned as is, and any other text
 * goes through the level-One step's TranslateToGradeII.
 */
namespace UCalvifenTranslate
{
  internal class CContractUEB_LevelOne : CContractUEB_Base
    {
        internal override bool IsMyName(ContractLevel level)
        {
            if (level != ContractLevel.One)
                return false;
            return true;
        }

        internal override string Contract(string bs)
        {
            if (string.IsNullOrWhiteSpace(bs))
                return bs;
            return GetContract(ContractLevel.One).TranslateToGradeII(bs);
        }
    }
}
