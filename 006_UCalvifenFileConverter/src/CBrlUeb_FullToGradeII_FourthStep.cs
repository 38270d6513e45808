/*
 * Rewrites words into contracted forms for contraction level four, using paired tables of full
 * words and their contractions. TranslateToGradeII splits the input with the inherited Parse,
 * passes each piece through Contract, then joins the pieces and uppercases the result. Contract
 * first looks for a whole-piece match in the TopTwo table and then in the Frame table. Failing
 * both, it runs prefix, suffix and inner substring replacement in that order, and each step works
 * on the previous step's output.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
  internal class CBrlUeb_FullToGradeII_FourthStep : CBrlUeb_FullToGradeII_Base
    {

        #region Members
        /// <summary>
        /// Each Words array is paired by position with the Contra array on the next line, so both
        /// must keep the same length and order; for example, index 5 maps BECAUSE to 2C. Matching
        /// is case-sensitive against these uppercase entries.
        /// </summary>
        string[] Words_4_TopTwo     = new string[] { "ABOUT","ACCORDING","AFTER","AGAIN","ALSO","BECAUSE","BEFORE","BEHIND","BENEATH","BELOW","BESIDE","BETWEEN","BEYOND","BLIND","EITHER","FRIEND"}; 
        string[] Contra4_TopTwo     = new string[] { "AB"   ,"AC"       ,"AF"   ,"AG"   ,"AL"  ,"2C"     ,"2F"    ,"2H"    ,"2N"     ,"2L"   ,"2S"   ,"2T"     ,"2Y"    ,"BL"   ,"EI"    ,"FR"}; 
        string[] Words4_Frame       = new string[] { "CHILDREN","COULD","FIRST","GOOD","HIM","ITS","LETTER","LITTLE","MUCH","MUST","PAID","QUICK","SAID","SHOULD","SUCH","TODAY","TOMORROW","TONIGHT","WOULD","YOUR","ABOVE","AFTERNOON","AFTERWARD","AGAINST","BRAILLE","GREAT","TOGETHER"}; 
        string[] Contra4_Frame      = new string[] { "*N"     ,"CD"   ,"F/"   ,"GD"  ,"HM" ,"XS"  ,"LR"    ,"LL"    ,"M*"  ,"M/"  ,"PD"  ,"QK"   ,"SD"  ,"%D"    ,"S*"   ,"TD"   ,"TM"      ,"TN"     ,"WD"   ,"YR"   ,"ABV"   ,"AFN"      ,"AFW"      ,"AG/"    ,"BRL"    ,"GRT"  ,"TGR"}; 
        string[] Words4_TopWord     = new string[] { "ABOUT","AFTER","BEFORE","BEHIND","BELOW","BENEATH","BETWEEN","COULD","FIRST","GOOD","HIMBO","LITTLE","MUCH","MUST","SAID","SHOULD","SUCH","WOULD","AFTERNOON","BRAILLE","GREAT","TOGETHER"};
        string[] Contra4_TopWord    = new string[] { "AB"   ,"AF"   ,"2F"    ,"2H"  ,"2L"  ,"2N"     ,"2T"     ,"CD"   ,"F/"   ,"GD"  ,"HMBO" ,"LL"    ,"M*"  ,"M/"  ,"SD"  ,"%D"    ,"S*"   ,"WD"   ,"AFN"      ,"BRL"     ,"GRT"  ,"TGR"};
        string[] Words4_LastWord    = new string[] { "ABOUT","AFTER","AGAIN","AGAINST","CHILDREN","FIRST","GOOD","MUCH","PAID","SAID","SUCH","WOULD","AFTERNOON"};
        string[] Contra4_LastWord   = new string[] { "AB"   ,"AF"   ,"AG"   ,"AG/"    ,"*N"      ,"F/"   ,"GD"  ,"M*"  ,"PD"  ,"SD"  ,"S*"  ,"WD"   ,"AFN"     };
        string[] Words4_InnerWord   = new string[] { "ACCORDING","BLIND","FRIEND","LETTER","QUICK" };
        string[] Contra4_InnerWord  = new string[] { "AC"       ,"BL"   ,"FR"    ,"LR"    ,"QK"  };
        #endregion


        /// <summary>
        /// Returns true only for ContractLevel.Four.
        /// </summary>
        internal override bool IsMyName(ContractLevel Level)
        {
            if (Level != ContractLevel.Four)
                return false;
            return true;
        }

        /// <summary>
        /// Uppercasing happens after contraction, so it does not help lowercase pieces match the
        /// tables.
        /// </summary>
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


        /// <summary>
        /// Contracts each piece on its own and keeps only the resulting text, dropping the status
        /// flag, so the output has the same count and order as the input.
        /// </summary>
        public List<string> Contract(List<string> Rlst)
        {
            var rr = new List<string>();
            foreach (var x in Rlst)
            {
                rr.Add(Contract(x).Item2);
            }
            return rr;
        }


        /// <summary>
        /// A whole-piece match returns at once with Perfect and skips the substring steps.
        /// Otherwise the three substring steps chain: "ABOUTFACE" matches no whole word, the Top
        /// step turns it into "ABFACE", Last and Inner find nothing, and the result is Success with
        /// "ABFACE". Failure means no step changed the text, so the input comes back unchanged.
        /// </summary>
        public override System.Tuple<UEBResult, string> Contract(string st)
        {
            var bf = false;
            
            // TopTwo is checked before Frame, so a word listed in both would take its TopTwo
            // contraction.
            if (ContractPerfectly(st, "TopTwo").Item1 == UEBResult.Perfect)
                return ContractPerfectly(st, "TopTwo");

            if (ContractPerfectly(st, "Frame").Item1 == UEBResult.Perfect)
                return ContractPerfectly(st, "Frame");

            var r = ContractSubString(st, "Top");
            if (r.Item1 == UEBResult.Success) { bf = true; }

            r = ContractSubString(r.Item2, "Last");
            if (r.Item1 == UEBResult.Success) { bf = true; }

            r = ContractSubString(r.Item2, "Inner");
            if (r.Item1 == UEBResult.Success) { bf = true; }

            return System.Tuple.Create(bf ? UEBResult.Success : UEBResult.Failure, r.Item2);
        }


        #region ContractMethod

        /// <summary>
        /// 完全一致の短縮
        /// </summary>
        /// <param name="s"></param>
        /// <param name="step"></param>
        /// <returns></returns>
        private System.Tuple<UEBResult, string> ContractPerfectly(string s, string step)
        {
            // X holds the full words and k the contractions of the chosen table; an unknown step
            // name leaves both null and returns Failure with s unchanged.
            string[] X = null;
            string[] k = null;

            switch (step)
            {
                case "TopTwo":
                    X = Words_4_TopTwo;
                    k = Contra4_TopTwo;
                    break;

                case "Frame":
                    X = Words4_Frame;
                    k = Contra4_Frame;
                    break;
            }

            if (X == null)
            {
                return System.Tuple.Create(UEBResult.Failure, s);
            }


            var bf = false;
            // Pairs each word with its index n so the contraction is taken from k at the same
            // position. The first equal entry wins; with no match bf stays false and s is returned
            // as given.
            foreach (var  i in X.Select((x, n) => new { x, n }))
            {
                if (bf = s.SequenceEqual(i.x))
                {
                    s = k.Skip(i.n).FirstOrDefault();
                    break;
                }
            }

 
            return System.Tuple.Create(bf ? UEBResult.Perfect : UEBResult.Failure, s);
        }


        /// <summary>
        /// 部分一致の短縮
        /// </summary>
        /// <param name="s"></param>
        /// <param name="step"></param>
        /// <returns></returns>
        private System.Tuple<UEBResult, string> ContractSubString(string s, string step)
        {
            string[] X = null;
            string[] k = null;

            switch (step)
            {
                case "Top":
                    X = Words4_TopWord;
                    k = Contra4_TopWord;
                    break;

                case "Last":
                    X = Words4_LastWord;
                    k = Contra4_LastWord;
                    break;

                case "Inner":
                    X = Words4_InnerWord;
                    k = Contra4_InnerWord;
                    break;
            }

            if (X == null)
            {
                return System.Tuple.Create(UEBResult.Failure, s);
            }


            var bf = false;
            // Longer words are tried first, so a longer entry beats its own prefix: in the Top
            // step "AFTERNOONS" hits AFTERNOON (9 letters) before AFTER (5) and becomes "AFNS".
            // Equal-length words keep table order.
            foreach (var i in X.Select((x, n) => new { x, n }).OrderByDescending(a => a.x.Length))
            {
                // Only the first occurrence is examined. For Last, a word that also appears
                // earlier in s is skipped; for Inner, a word that starts s is skipped even if it
                // recurs later.
                var sf = s.IndexOf(i.x);

                if (sf >= 0)
                {
                    // Top needs the word at the start, Last needs it to end s exactly, and Inner
                    // accepts it anywhere except the start.
                    if (step == "Top" && sf > 0)
                        continue;
                    if (step == "Last" && s.Length != sf + i.x.Length)
                        continue;
                    if (step == "Inner" && sf == 0)
                        continue;

                    // Joins the text before the match, the contraction, and the text after; in the
                    // Top step "GOODNESS" becomes "GD" + "NESS" = "GDNESS".
                    var t = new List<char>();
                    t.AddRange(s.Take(sf));
                    t.AddRange(k.Skip(i.n).FirstOrDefault());
                    t.AddRange(s.Skip(sf + i.x.Length));

                    s = new string(t.ToArray());
                    bf = true;
                    // At most one replacement is made per step, so a piece gets no more than three
                    // substring contractions across Top, Last and Inner.
                    break;
                }
            }

            return System.Tuple.Create(bf ? UEBResult.Success : UEBResult.Failure, s);
        }

        #endregion
    }
}
