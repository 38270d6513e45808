/*
 * Contracts each piece that Parse returns by table lookup and joins the pieces, upper-casing the
 * joined text. Contract first tries a whole-piece match against Words_5. On a hit the piece
 * becomes the Contra5 entry at the same index and is reported Perfect. Only when that fails does
 * it look for the first Words_5_Eing entry occurring inside the piece and splice in its
 * Contra5_Eing counterpart, reported as Success. A piece that matches neither table comes back
 * unchanged with Failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
  internal class CBrlUeb_FullToGradeII_FifthStep : CBrlUeb_FullToGradeII_Base
    {

        #region Members

        //Step.10
        string[] Words_5        = new string[] { "ACROSS" ,"ALMOST","ALREADY","ALWAYS","ALTHOUGH","ALTOGETHER","IMMEDIATE","NECESSARY","NEITHER","PERHAPS","MYSELF","YOURSELF","HIMSELF","HERSELF","ITSELF","ONESELF","THYSELF","OURSELVES","YOURSELVES","THEMSELVES"};
        /// <summary>
        /// Paired with Words_5 by index, so both arrays must keep the same order and length (20
        /// each); adding a word to one without the other shifts every later mapping.
        /// </summary>
        string[] Contra5        = new string[] { "ACR"    ,"ALM"   ,"ALR"    ,"ALW"   ,"AL?"     ,"ALT"       ,"IMM"       ,"NEC"      ,"NEI"     ,"P]H"    ,"MYF"   ,"YRF"    ,"HMF"    ,"H]F"    ,"XF"    ,"\"OF"    ,"?YF"    ,"\\RVS"    ,"YRVS"     ,"!MVS"  };
        /// <summary>
        /// Searched in array order, and only the first entry found anywhere in the piece is used,
        /// so an earlier entry wins over a later one that also occurs; Contra5_Eing pairs with it
        /// by index.
        /// </summary>
        string[] Words_5_Eing   = new string[] { "CONCEIVE","CONCEIVING","DECEIVE","DECEIVING","DECLARE","DECLARING","PERCEIVE","PERCEIVING","RECEIVE","RECEIVING","REJOICE","REJOICING","READACROSS","ABOVEBOARD","ABOVEGROUND","ABOVEMENTION","IMMEDIATE","NECESSARY","PERHAPS","YOURSELF"};
        string[] Contra5_Eing   = new string[] { "3CV"     ,"3CVG"      ,"DCV"    ,"DCVG"      ,"DCL"    ,"DCLG"      ,"P]CV"    ,"P]CVG"     ,"RCV"    ,"RCVG"      ,"RJC"    ,"RJCG"      ,"READACR"   ,"ABVBO>D"   ,"ABVGR.D"   ,"ABVM5;N"   ,"IMM"     ,"NEC"      ,"P]H"    ,"YRF"      };

        #endregion

        internal override bool IsMyName(ContractLevel Level)
        {
            if (Level != ContractLevel.Five)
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
            return new string(x.ToArray()).ToUpper(); //Diff: For final Output.
        }

        public List<string> Contract(List<string> Rlst)
        {
            var rr = new List<string>();
            foreach (var x in Rlst)
            {
                // Only the contracted string is kept; the status of each piece is dropped.
                rr.Add(Contract(x).Item2);
            }
            return rr;
        }

        public override System.Tuple<UEBResult, string> Contract(string st)
        {
            var r = ContractPerfectly(st);
            if (r.Item1 == UEBResult.Perfect)
                return r;

            r = ContractSubString(st);
            if (r.Item1 == UEBResult.Success)
                return r;
            //ここでは、完全一致の場合で完成しているかもしれないので、これ以上することはない。
            return System.Tuple.Create(UEBResult.Failure, st);
        }


        private System.Tuple<UEBResult, string> ContractPerfectly(string s)
        {
            var K = Words_5;
            var k = Contra5;
            var bf = false;

            foreach (var item in K.Select((x, n) => new { x, n }))
            {
                // SequenceEqual compares character by character with exact equality, so a
                // lower-case piece never matches these upper-case words.
                if ( bf = s.SequenceEqual(item.x))
                {
                    s = k.Skip(item.n).FirstOrDefault();
                    break;
                }
            }

            return System.Tuple.Create(bf ? UEBResult.Perfect : UEBResult.Failure, s);
        }

        private System.Tuple<UEBResult, string> ContractSubString(string s)
        {
            var K = Words_5_Eing;
            var k = Contra5_Eing;
            var bf = false;

            foreach (var item in K.Select((x, n) => new { x, n }))
            {
                // Example: "RECEIVED" first matches RECEIVE at index 0, so the piece becomes "" +
                // "RCV" + "D" = "RCVD"; only this one occurrence is replaced before the loop
                // breaks.
                var sf = s.IndexOf(item.x);
                if (sf >= 0)
                {
                    var t = new List<char>();
                    t.AddRange(s.Take(sf));
                    t.AddRange(k.Skip(item.n).FirstOrDefault());
                    t.AddRange(s.Skip(sf + item.x.Length));

                    s = new string(t.ToArray());
                    bf = true;
                    break;
                }
            }

            return System.Tuple.Create(bf ? UEBResult.Success : UEBResult.Failure, s);
        }
    }
}
