/*
 * Holds one instance of each step class and hands out the first whose IsMyName accepts a level;
 * subclasses claim a level through IsMyName and build Contract on GetContract.
 */
using System.Linq;

namespace UCalvifenTranslate
{
  internal abstract class CContractUEB_Base
    {
        private CBrlUeb_FullToGradeII_Base[] Factory = new CBrlUeb_FullToGradeII_Base[] {
            new CBrlUeb_FullToGradeII_FirstStep(),
            new CBrlUeb_FullToGradeII_SecondStep(),
            new CBrlUeb_FullToGradeII_ThirdStep(),
            new CBrlUeb_FullToGradeII_FourthStep(),
            new CBrlUeb_FullToGradeII_FifthStep(),
            new CBrlUeb_FullToGradeII_SixthStep(),
            new CBrlUeb_FullToGradeII_SeventhStep(),
            new CBrlUeb_FullToGradeII_None()
        };

        internal abstract bool IsMyName(ContractLevel level);

        internal abstract string Contract(string bs);

        protected CBrlUeb_FullToGradeII_Base GetContract(ContractLevel level)
        {
            // Returns null when no step accepts the level; array order decides between steps that
            // accept the same level.
            return Factory.FirstOrDefault(c => c.IsMyName(level));
        }
    }
}
