/*
 * Contracts braille at level seven, and also serves ContractLevel.Full. The level-seven contract
 * splits the input, and non-word pieces are copied unchanged. Each word is first checked against
 * the previous piece (before) and the next piece (after). Depending on that check, it is copied
 * unchanged, contracted with level None, or contracted with level six. It then continues through
 * levels five, four, two and three, with level seven as the last resort. All pieces are joined in
 * order.
 */
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
    internal class CContractUEB_LevelSeven : CContractUEB_Base
    {
        internal override bool IsMyName(ContractLevel level)
        {
            // Full requests are also handled here.
            if (level != ContractLevel.Seven && level != ContractLevel.Full) return false;
            return true;
        }
        internal override string Contract(string bs)
        {
            if (string.IsNullOrWhiteSpace(bs))
            {
                return bs;
            }
            var lvl = GetContract(ContractLevel.Seven);
            var kara = lvl.Parse(bs);
            List<string> Bs_strings = new List<string>();

            int counter = -1;
            string before = string.Empty;
            string after = string.Empty;
            foreach (var s in kara)
            {
                // counter is bumped for every piece, including those that leave through continue,
                // so after is always the following piece. At the last piece, Skip finds nothing
                // and after is null.
                after = kara.Skip((counter = counter + 1) + 1).FirstOrDefault();
                if (!lvl.IsWord(s))
                {
                    Bs_strings.Add(s);
                }
                else
                {
                    // A word whose preceding piece ends in the LetterLetter indicator is copied
                    // without any contraction.
                    if (lvl.LastIndicateSignInString(before) == IndicateSign.LetterLetter)
                    {
                        Bs_strings.Add(s);
                        continue;
                    }
                    var t = GetContract(ContractLevel.One).Contract(s);
                    if (t.Item1 == UEBResult.Perfect)
                    {
                        Bs_strings.Add(t.Item2);
                        continue;
                    }
                    // When a neighbouring piece passes BackwardKutouFu or ForwardKutouFu, level
                    // six is skipped and level None is used. A non-Perfect result still goes on to
                    // level five with its output.
                    if (lvl.BackwardKutouFu(before))
                    {
                        //Systemsをsystemと読みK75(Full) 
                        t = GetContract(ContractLevel.None).Contract(s);
                    }
                    else if (lvl.ForwardKutouFu(after))
                    {
                        //SORRYをS75ORRY(Full)
                        t = GetContract(ContractLevel.None).Contract(s);
                    }
                    else
                    {
                        // In the normal case level six is tried first, and a Perfect result ends
                        // the word here.
                        t = GetContract(ContractLevel.Six).Contract(s);
                        if (t.Item1 == UEBResult.Perfect)
                        {
                            Bs_strings.Add(t.Item2);
                            continue;
                        }
                    }
                    if (t.Item1 == UEBResult.Perfect)
                    {
                        Bs_strings.Add(t.Item2);
                        continue;
                    }
                    // From here on, each stage contracts the previous stage's Item2.
                    t = GetContract(ContractLevel.Five).Contract(t.Item2);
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
                    // If level three is still not Perfect, the level-seven contract is applied to
                    // its output, and that result is kept regardless.
                    t = GetContract(ContractLevel.Three).Contract(t.Item2);

                    if (t.Item1 == UEBResult.Perfect)
                    {
                        Bs_strings.Add(t.Item2);
                    }
                    else
                    {
                        Bs_strings.Add(lvl.Contract(t.Item2).Item2);
                    }
                }
                // Only non-word pieces and words that run to the end of the chain reach this line.
                // Every continue above skips it, so before keeps the last such piece.
                before = s;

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
