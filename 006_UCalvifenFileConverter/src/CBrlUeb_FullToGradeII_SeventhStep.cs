/*
 * Contracts each parsed piece in two passes and joins the upper-cased results. Contract hands
 * Words_Unused and its index-paired Contra_Restricted forms to RestrictContraction. Each form has
 * a '|' inside a letter group the passes search for, such as "E|AR", so that group cannot match
 * while the bar is there. It then runs the inner pass (step 1) and the prefix pass (step 0) and
 * strips the marks with DeleteRestriction. The status is Perfect if either pass replaced
 * something.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
  internal class CBrlUeb_FullToGradeII_SeventhStep : CBrlUeb_FullToGradeII_Base
    {

        #region Members

        //Step.?
        string[]  Words7_Top      = new string[] { "BE" ,"CON","DIS"};
        string[]  Contra7_Top     = new string[] { "2"  ,"3"   ,"4"};
        string[]  Words7_Inner    = new string[] { "EA"  ,"BB","CC","FF","GG"};
        string[]  Contra7_Inner   = new string[] { "1"   ,"2", "3", "6", "7"};

        string[] Words_Unused = new string[] {
            "BE/",
            "BEN",
            "BERAT",
            "DISH",
            "DISPIRIT",
            "CONE",
            "EAR",
            "CCH",
            "OFF",
            "FFORT",
            "FFUL",
            "ING",
            "ANCEA",
            "ENCEA"
        };

        string[] Contra_Restricted = new string[] {
            "B|E/",
            "B|EN",
            "B|ERAT",
            "DI|SH",
            "DI|SPIRIT",
            "C|One",
            "E|AR",
            "C|CH",
            "OF|F",
            "F|FORT",
            "F|FUL",
            "I|NG",
            "ANCE|A",
            "ENCE|A"
        };

        #endregion

        internal override bool IsMyName(ContractLevel Level)
        {
            // Answers for both Seven and Full.
            if (Level != ContractLevel.Seven && Level != ContractLevel.Full)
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


        public override System.Tuple<UEBResult, string> Contract(string s)
        {
            var ss = RestrictContraction(s, Words_Unused, Contra_Restricted);
            var bf = false;

            // The inner pass runs before the prefix pass, so a pair it replaces can break a
            // prefix: "BEAT" becomes "B1T" here and then no longer starts with BE.
            var r = Contract(ss, 1);
            if (r.Item1 == UEBResult.Perfect) { bf = true; }

            if ((r = Contract(r.Item2, 0)).Item1 == UEBResult.Perfect) { bf = true; }

            ss = DeleteRestriction(r.Item2);
            return System.Tuple.Create(bf ? UEBResult.Perfect : UEBResult.Failure, ss);
        }


        private System.Tuple<UEBResult, string> Contract(string s, int step)
        {
            string[] K = null;
            string[] k = null;
            switch (step)
            {
                case 0:
                    K = Words7_Top;
                    k = Contra7_Top;
                    break;

                case 1:
                    K = Words7_Inner;
                    k = Contra7_Inner;
                    break;
            }

            if (K == null)
            {
                return System.Tuple.Create(UEBResult.Failure, s);
            }

            var sl = new List<char>();
            var bf = false;

            foreach (var x in K.Select((x, n) => new { x, n }))
            {
                var i = s.IndexOf(x.x);

                // A prefix is replaced only at index 0 and only if letters follow it: "CONTAIN"
                // becomes "3TAIN", while the bare word "CON" is left as it is.
                if (i == 0 && step == 0 && s.Length > x.x.Length)
                {
                    sl.Clear();
                    sl.AddRange(k.Skip(x.n).FirstOrDefault());
                    sl.AddRange(s.Skip(x.x.Length));
                    s = new string(sl.ToArray());
                    bf = true;
                    break;
                }

                // Only the first occurrence of each pair is examined. It is replaced when it
                // neither starts the word nor ends it, e.g. "DIFFER" has FF at 2 and becomes
                // "DI6ER". The fixed offset i + 2 relies on every Words7_Inner entry being two
                // letters long. There is no break, so later pairs are still tried on the already
                // shortened string.
                if (i >= 1 && step == 1 && s.Length > i + 2)
                {
                    sl.Clear();
                    sl.AddRange(s.Take(i));
                    sl.AddRange(k.Skip(x.n).FirstOrDefault());
                    sl.AddRange(s.Skip(i + 2));
                    s = new string(sl.ToArray());
                    bf = true;
                }
            }

            return System.Tuple.Create(bf ? UEBResult.Perfect : UEBResult.Failure, s);
        }

    }
}
