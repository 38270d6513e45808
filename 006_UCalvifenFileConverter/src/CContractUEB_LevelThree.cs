/*
 * Contracts level-three text word by word, joining the results with no separator. Pieces that
 * IsWord rejects pass through unchanged. Each word tries the level-One contraction, then level
 * Two, and reaches the level-three step only if neither is Perfect.
 */
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
  internal class CContractUEB_LevelThree : CContractUEB_Base
    {
        internal override bool IsMyName(ContractLevel level)
        {
            if (level != ContractLevel.Three)
                return false;
            return true;
        }

        internal override string Contract(string bs)
        {
            if (string.IsNullOrWhiteSpace(bs))
                return bs;

            var cb = GetContract(ContractLevel.Three);
            var words = cb.Parse(bs);
            var rr = new List<string>();

            foreach (var s in words)
            {
                if (!cb.IsWord(s))
                {
                    rr.Add(s);
                    continue;
                }

                var r = GetContract(ContractLevel.One).Contract(s);
                // In the last branch the level-three step receives the level-Two result string
                // rather than the original word.
                if (r.Item1 == UEBResult.Perfect)
                    rr.Add(r.Item2);
                else if ((r = GetContract(ContractLevel.Two).Contract(s)).Item1 == UEBResult.Perfect)
                    rr.Add(r.Item2);
                else
                    rr.Add(cb.Contract(r.Item2).Item2);
            }

            var x = new List<char>();
            foreach (var s in rr)
            {
                x.AddRange(s);
            }
            return new string(x.ToArray());
        }
    }
}
