/*
 * Contracts a braille string at level five. The level-five contract splits the string into pieces.
 * Non-word pieces are copied unchanged, and each word goes down a chain of contractors that stops
 * at the first Perfect result. The pieces are then joined back in their original order.
 */
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
    internal class CContractUEB_LevelFive : CContractUEB_Base
    {
        internal override bool IsMyName(ContractLevel level)
        {
            if (level != ContractLevel.Five) return false;
            return true;
        }

        internal override string Contract(string bs)
        {
            // Null, empty or whitespace-only input is returned as it is, before any contractor is
            // fetched.
            if (string.IsNullOrWhiteSpace(bs))
            {
                return bs;
            }
            var lvl = GetContract(ContractLevel.Five);
            var kara = lvl.Parse(bs);
            List<string> Bs_strings = new List<string>();

            foreach (var s in kara)
            {
                if (!lvl.IsWord(s))
                {
                    Bs_strings.Add(s);
                }
                else
                {
                    // Order of attempts: level one on the raw word, then level five. After that,
                    // levels four, two and three each receive the previous stage's Item2, not the
                    // original word.
                    var t = GetContract(ContractLevel.One).Contract(s);
                    if (t.Item1 == UEBResult.Perfect)
                    {
                        Bs_strings.Add(t.Item2);
                        continue;
                    }
                    t = lvl.Contract(s);

                    if (t.Item1 == UEBResult.Perfect)
                    {
                        Bs_strings.Add(t.Item2);
                        continue;
                    }
                    t = GetContract(ContractLevel.Four).Contract(t.Item2);
                    if (t.Item1 == UEBResult.Perfect)
                    {
                        Bs_strings.Add(t.Item2);
                        continue;
                    }
                    t = GetContract(ContractLevel.Two).Contract(t.Item2);
                    if (t.Item1 == UEBResult.Perfect)
                    {
                        Bs_strings.Add(t.Item2);
                        continue;
                    }
                    // Level three is the last stage, and its output is kept whether or not it is
                    // Perfect.
                    Bs_strings.Add(GetContract(ContractLevel.Three).Contract(t.Item2).Item2);
                }

            }

            var rtn = new List<char>();
            foreach (var s in Bs_strings)
            {
                rtn.AddRange(s);
            }
            return new string(rtn.ToArray());
        }
    }
}
