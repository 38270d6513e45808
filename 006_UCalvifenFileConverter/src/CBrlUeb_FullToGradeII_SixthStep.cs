/*
 * Replaces a parsed piece with a one-character contraction only when the whole piece equals a
 * Words_6 entry, then joins all pieces and upper-cases the result; this level does no substring
 * matching.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
  internal class CBrlUeb_FullToGradeII_SixthStep : CBrlUeb_FullToGradeII_Base
    {

        #region Members

        //Step.?
        string[] Words_6 = new string[] { "BE" ,"WERE","HIS","WAS","IN","ENOUGH"};
        /// <summary>
        /// Paired with Words_6 by index; "WERE" maps to "7", while "WERES" matches nothing and
        /// stays as it is.
        /// </summary>
        string[] Contra6 = new string[] { "2"  ,"7"   ,"8"  ,"0"  ,"9" ,"5"     };

        #endregion

        internal override bool IsMyName(ContractLevel Level)
        {
            if (Level != ContractLevel.Six)
                return false;
            return true;
        }


        public override string TranslateToGradeII(string bs)
        {
            var x = new List<char>();
            var bss = Contract(Parse(bs));
            foreach (var s in bss)
            {
                x.AddRange(s);
            }
            return new string(x.ToArray()).ToUpper();
        }


        public List<string> Contract(List<string> Rlst)
        {
            var rr = new List<string>();
            foreach (var x in Rlst)
            {
                rr.Add(Contract(x).Item2);
            }
            return rr;
        }


        public override System.Tuple<UEBResult, string> Contract(string st)
        {
            var r = ContractPerfectly(st);
            if (r.Item1 == UEBResult.Perfect)
                return r;
            // A piece that matches nothing comes back unchanged, flagged Failure.
            return System.Tuple.Create(UEBResult.Failure,st);
        }


        private System.Tuple<UEBResult, string> ContractPerfectly(string s)
        {
            var K = Words_6;
            var k = Contra6;
            var bf = false;

            foreach (var item in K.Select((x, n) => new { x, n }))
            {
                // Exact per-character comparison, so case must match the upper-case table entries.
                if (bf = s.SequenceEqual(item.x))
                {
                    s = k.Skip(item.n).FirstOrDefault();
                    break;
                }
            }

            return System.Tuple.Create(bf ? UEBResult.Perfect : UEBResult.Failure, s);
        }

     

    }
}
