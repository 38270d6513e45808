/*
 * Chooses a contraction converter by level: Contract returns the result of the first Factory entry
 * whose IsMyName accepts the level, or of the last entry when none does. The two overloads differ
 * only in argument order, and the second defaults to ContractLevel.Seven.
 */
using System.Linq;

namespace UCalvifenTranslate
{
    public class CContractUEB
    {
        /// <summary>
        /// 文字列を指定された縮約レベルで短縮させる。
        /// 該当するレベルが無いときは最後の変換器を使う。
        /// </summary>
        /// <param name="s">
        /// 文字列
        /// </param>
        /// <param name="level">
        /// 縮約レベル
        /// </param>
        /// <returns>
        /// 縮約された文字列
        /// </returns>
        public string Contract(ContractLevel level, string s)
        {
            CContractUEB_Base c = Factory.FirstOrDefault(c1 => c1.IsMyName(level)) ?? Factory.Last();
            return c.Contract(s);
        }
        public string Contract(string s, ContractLevel level=ContractLevel.Seven)
        {
            CContractUEB_Base c = Factory.FirstOrDefault(c1 => c1.IsMyName(level)) ?? Factory.Last();
            return c.Contract(s);
        }

        /// <summary>
        /// Array order matters, because the first match wins and the last entry is the fallback.
        /// </summary>
        private CContractUEB_Base[] Factory =
        {
            new CContractUEB_LevelOne(),
            new CContractUEB_LevelTwo(),
            new CContractUEB_LevelThree(),
            new CContractUEB_LevelFour(),
            new CContractUEB_LevelFive(),
            new CContractUEB_LevelSix(),
            new CContractUEB_LevelSeven(),
            new CContractUEB_LevelZero()
        };
    }
}
