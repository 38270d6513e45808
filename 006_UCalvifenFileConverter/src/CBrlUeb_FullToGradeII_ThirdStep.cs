/*
 * Contracts words with whole-word signs and letter-group signs. Contract first checks the whole
 * word against Words_3_OneWord and, on a match, returns the Contra3_OneWord sign as Perfect.
 * Otherwise it marks the Words_Unused spellings with their Contra_Restricted forms, whose '|' sits
 * inside a letter group as in "CON|GRESS". It then rewrites groups in a fixed order: the
 * ';'-prefixed endings, the '.'-prefixed endings, ING, and last the general groups, before
 * DeleteRestriction removes the marks. Unlike the other steps, TranslateToGradeII here does not
 * upper-case its output.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
  internal class CBrlUeb_FullToGradeII_ThirdStep : CBrlUeb_FullToGradeII_Base
    {

        #region Members
        string[] Words_3_OneWord = new string[] { "AND","FOR","OF","WITH","THE","IN"};
        /// <summary>
        /// Index-paired with Words_3_OneWord; "IN" maps to itself, so a bare IN is reported Perfect
        /// and skips every group pass.
        /// </summary>
        string[] Contra3_OneWord = new string[] { "&" ,"="  ,"(" ,")"   ,"!"  ,"IN"};
        string[] Words_3_Any     = new string[] { "AND","FOR","OF","WITH","THE","CH","GH","SH","TH","WH","ED","ER","OU","OW","ST","AR","EN","IN" };//続けて使える
        /// <summary>
        /// One character per Words_3_Any entry, matched by index (18 of each), so the string and
        /// the array must be edited together.
        /// </summary>
        string Contra3_Any       = "&=()!*<%?:$]\\[/>59";
        string[] Words_3_46      = new string[] { "OUND","ANCE","SION","LESS","OUNT"};
        /// <summary>
        /// Each character pairs by index with Words_3_46, and the pass writes '.' before it, so
        /// OUND becomes ".D".
        /// </summary>
        string   Contra3_46      = "DENST";
        string[] Words_3_56      = new string[] { "ENCE","ONG","FUL","TION","NESS","MENT","ITY"};
        /// <summary>
        /// Each character pairs by index with Words_3_56, and the pass writes ';' before it, so
        /// ENCE becomes ";E".
        /// </summary>
        string   Contra3_56      = "EGLNSTY";
        string[] Words_3_346     = new string[] { "ING"};
        string   Contra3_346     = "+";

        string[] Words_Unused = new string[] {
            "CONGRESS",
            "MOONGOD",
            "BISUITY",
            "DACOITY",
            "FRUITY",
            "HOITY",
            "TOITY",
            "RABBITY",
            "CITIZENESS",
            "CAPTAINESS",
            "GRASSHOP",
            "BOTTLENE",
            "MISHAND",
            "MISHEAR",
            "MISHIT",
            "SHANGHAI"
        };

        string[] Contra_Restricted = new string[] {
            "CON|GRESS",
            "MOON|GOD",
            "BISUI|TY",
            "DACOI|TY",
            "FRUI|TY",
            "HOI|TY",
            "TOI|TY",
            "RABBI|TY",
            "CITIZEN|ESS",
            "CAPTAIN|ESS",
            "GRASS|HOP",
            "BOTTLE|NE",
            "MIS|HAND",
            "MIS|HEAR",
            "MIS|HIT",
            "SHANG|HAI"
        };
        #endregion


        internal override bool IsMyName(ContractLevel Level)
        {
            if (Level != ContractLevel.Three)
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
            return new string(x.ToArray());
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
            
            var r = Contract(st, 0);
            if (r.Item1 == UEBResult.Perfect)
                return r;

            var s = RestrictContraction(st, Words_Unused, Contra_Restricted);
            var bf = false;

            // Order matters: endings are rewritten before the general groups, so ENCE becomes ";E"
            // before step 1 could take its EN. bf records a Success from any pass, while the
            // string always threads through all four.
            if ((r = Contract(s, 56)).Item1 == UEBResult.Success) { bf = true; }
            if ((r = Contract(r.Item2, 46)).Item1 == UEBResult.Success) { bf = true; }
            if ((r = Contract(r.Item2, 346)).Item1 == UEBResult.Success) { bf = true; }
            if ((r = Contract(r.Item2, 1)).Item1 == UEBResult.Success) { bf = true; }

            s = DeleteRestriction(r.Item2);
            return System.Tuple.Create(bf ? UEBResult.Success : UEBResult.Failure, s);
        }


        #region ContractMethod
        // 注意:　この関数は常に最初にContractで呼ばれること。
        private System.Tuple<UEBResult, string> Contract(string s, int step)
        {
            string[] K     = null;
            string   k     = null;
            string[] Other = Contra3_OneWord;
            char     c     = '\0';

            switch (step)
            {
                // Step.0
                case 0:
                    K = Words_3_OneWord;
                    break;

                // Step.1
                case 1:
                    K = Words_3_Any;
                    k = Contra3_Any;
                    c = '\0';
                    break;

                // Step.2
                case 46:
                    K = Words_3_46;
                    k = Contra3_46;
                    c = '.';
                    break;

                // Step.3
                case 56:
                    K = Words_3_56;
                    k = Contra3_56;
                    c = ';';
                    break;

                // Step.4
                case 346:
                    K = Words_3_346;
                    k = Contra3_346;
                    c = '\0';
                    break;
            }

            if (K == null)
            {
                // Stepは一致するべき文字なしで返った
                return System.Tuple.Create(UEBResult.Failure, s);
            }

            // Step.0ならここで返る。
            if (step == 0)
            {
                foreach (var x in K.Select((x, n) => new { x, n }))
                {
                    if (s.SequenceEqual(x.x))
                    {
                        return System.Tuple.Create(UEBResult.Perfect, Other.Skip(x.n).FirstOrDefault());
                    }
                }

                return System.Tuple.Create(UEBResult.Failure, s);
            }

            var bf = false;
            var sl = new List<char>();

            foreach (var x in K.Select((x, n) => new { x, n }))
            {
                var i = s.IndexOf(x.x);

                // Steps 46, 56 and 346 never rewrite at the first letter, and because the search
                // restarts from the left, a match at index 0 also ends the loop for that group;
                // step 1 may rewrite from index 0.
                while (i >= (step == 1 ? 0 : 1))
                {
                    //Step.1で手前の文字がベースなら特別処理
                    if (step == 1 && i>0 && (RightLetter(s.Skip(i - 1).FirstOrDefault())))
                    {
                        // When RightLetter accepts the preceding character, a '|' goes after the
                        // group's first letter, which hides this occurrence from IndexOf, so it
                        // stays uncontracted and the next search moves to a later one.
                        s = s.Insert(i + 1, "|");
                        i = s.IndexOf(x.x);
                        continue;
                    }

                    sl.Clear();
                    sl.AddRange(s.Take(i));
                    if (c != '\0')
                        sl.Add(c);          //");"のための";"
                    sl.Add(k.Skip(x.n).FirstOrDefault());
                    sl.AddRange(s.Skip(i + x.x.Length));

                    s = new string(sl.ToArray());
                    bf = true;
                    // Searching again after each rewrite replaces every remaining occurrence, e.g.
                    // in step 346 "SINGING" becomes "S+ING" and then "S++".
                    i = s.IndexOf(x.x);
                }
            }

            return System.Tuple.Create(bf ? UEBResult.Success : UEBResult.Failure, s);
        }
       #endregion

    }
}
