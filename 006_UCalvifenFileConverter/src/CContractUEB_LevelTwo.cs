/*
 * Contracts level-two text word by word, joining the pieces with no separator. Non-words from
 * Parse are copied unchanged, and a word whose level-One contraction is Perfect takes that result.
 * Any other word goes through the level-two step's Contract with its status ignored.
 */
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
  internal class CContractUEB_LevelTwo : CContractUEB_Base
    {
        internal override bool IsMyName(ContractLevel level)
        {
            if (level != ContractLevel.Two)
                return false;
            return true;
        }

        internal override string Contract(string bs)
        {
            // Null or blank input is returned as is, before Parse is reached.
            if (string.IsNullOrWhiteSpace(bs))
                return bs;

            var cb = GetContract(ContractLevel.Two);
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
                if (r.Item1 == UEBResult.Perfect)
                    rr.Add(r.Item2);
                else
                    rr.Add(cb.Contract(s).Item2);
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
