/*
 * Performs level-two contraction: IsMyName accepts only ContractLevel.Two, and TranslateToGradeII
 * runs Parse and contracts every segment separately. Each segment first gets '|' written into the
 * words of Words_Unused. It then passes through the prefix-5, prefix-45 and prefix-456 word lists
 * in that order, each pass taking the output of the one before, and finally loses its '|' marks. A
 * contracted word becomes a prefix character plus the letter at the same index in the matching
 * contraction string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
    /// <summary>
    /// Ueb_点字へ点訳,グレードII相当レベルのフルを点字へ変換する変換手続
    /// </summary>
    internal class CBrlUeb_FullToGradeII_SecondStep : CBrlUeb_FullToGradeII_Base
    {
        #region

        /// <summary>
        /// この反応に関連づいたレベルですか。
        /// </summary>
        /// <param name="Level">
        /// レベル
        /// </param>
        /// <returns>
        /// 関連づけされているならtrue,違うならfalse.
        /// </returns>
        internal override bool IsMyName(ContractLevel Level)
        {
            if (Level == ContractLevel.Two) return true;
            else return false;
        }

        /// <summary>
        /// グレードIIにする
        /// </summary>
        /// <param name="bs">
        /// フル相当の点字
        /// </param>
        /// <returns>
        /// 元の表示記号を含んでいてもおｋなグレードII
        /// </returns>
        public override string TranslateToGradeII(string bs)
        {
            // Segments are contracted one by one and joined; the flags returned by Contract are
            // not used here.
            List<char> ls = new List<char>();
            foreach (var wd in Contract(Parse(bs)))
            {
                ls.AddRange(wd);
            }
            return new string(ls.ToArray());
        }

        /// <summary>
        /// Ueb契約 第二段階まで実施
        /// </summary>
        /// <param name="Rlst"></param>
        /// <returns></returns>
        public List<string> Contract(List<string> Rlst)
        {
            List<string> ls = new List<string>();
            foreach (var wd in Rlst)
            {
                ls.Add(Contract(wd).Item2);
            }
            return ls;
        }

        /// <summary>
        /// 短縮を使わない単語に縛りを付けてから第二段階の短縮を行い,縛りを外す。
        /// </summary>
        /// <param name="s">文字列。点字らしいがグレードIに変換されたもの</param>
        /// <returns>変換を行なったかの情報とグレードII相当の文字列</returns>
        public override Tuple<UEBResult, string> Contract(string s)
        {
            // Words_Unused and Contra_Restricted pair by index. The '|' breaks the listed
            // spellings so the passes cannot find a word inside them: "SEVERE" becomes "SEV|ERE",
            // and "EVER" no longer matches.
            string stt = RestrictContraction(s, Words_Unused, Contra_Restricted);

            bool zantei = false;
            Tuple<UEBResult, string> Rslt;

            // zantei is set only when a pass returns Perfect, meaning the whole segment equalled a
            // listed word. Replacements inside a longer segment return Success and leave it false,
            // so such a segment is returned as Failure even though its text changed.
            Rslt = Contract(stt, 5);
            if (Rslt.Item1 == UEBResult.Perfect)
            {
                zantei = true;
            }
            Rslt = Contract(Rslt.Item2, 45);
            if (Rslt.Item1 == UEBResult.Perfect)
            {
                zantei = true;
            }
            Rslt = Contract(Rslt.Item2, 456);
            if (Rslt.Item1 == UEBResult.Perfect)
            {
                zantei = true;
            }

            // The '|' marks are removed only after all three passes.
            stt = DeleteRestriction(Rslt.Item2);
            return Tuple.Create<UEBResult, string>(
                    (zantei) ? UEBResult.Perfect : UEBResult.Failure,
                    stt);
        }

        // 第二段階の各前置点(5, 45, 456)による短縮
        private Tuple<UEBResult, string> Contract(string s, int step)
        {
            string[] wdist = null;
            string contra = null;
            // ueyomi is the prefix written before each contraction letter: '"' for 5, '^' for 45
            // and '_' for 456. Any other step returns Failure with s unchanged.
            var ueyomi = '\0';
            switch (step)
            {
                case 5:
                    wdist = Words_2_5;
                    contra = Contra2_5;
                    ueyomi = '\"';
                    break;
                case 45:
                    wdist = Words_2_45;
                    contra = Contra2_45;
                    ueyomi = '^';
                    break;
                case 456:
                    wdist = Words_2_456;
                    contra = Contra2_456;
                    ueyomi = '_';
                    break;
            }
            if (wdist == null)
            {
                return Tuple.Create<UEBResult, string>(
                        UEBResult.Failure,
                        s);
            }
            bool zantei = false;

            List<char> lst = new List<char>();
            var lss = wdist.Select((x, n) => new { x = x, n = n });
            foreach (var ls in lss)
            {
                // A segment equal to a listed word is replaced whole, so DAY gives the two
                // characters '"D', and the substring search is skipped.
                if(s.SequenceEqual(ls.x))
                {
                    lst.Clear();
                    lst.Add(ueyomi);
                    lst.Add(contra.Skip(ls.n).FirstOrDefault());
                    zantei=true;
                    break;
                }
            }
            if (zantei)
                return Tuple.Create(UEBResult.Perfect, new string(lst.ToArray()));
            
            // Otherwise every occurrence of every word is replaced in list order, and each search
            // sees the earlier replacements. SOMEDAY first turns into SOME"D through DAY, then
            // into "S"D through SOME.
            foreach (var ls in lss)
            {
                int n = s.IndexOf(ls.x);
                // Every listed word has at least three letters and its replacement has two, so
                // each round of this loop shortens s and the loop ends.
                while (n >= 0)
                {
                    lst.Clear();
                    lst.AddRange(s.Take(n));
                    lst.Add(ueyomi);
                    lst.Add(contra.Skip(ls.n).FirstOrDefault());
                    lst.AddRange(s.Skip(n + ls.x.Length));
                    s = new string(lst.ToArray());
                    zantei = true;
                    n = s.IndexOf(ls.x);
                }
            }
            return Tuple.Create<UEBResult, string>(
                    (zantei) ? UEBResult.Success : UEBResult.Failure,
                    s);
        }
        // 短縮来語句5
        private string[] Words_2_5 = new string[]
        {
            "DAY","EVER","FATHER","WHERE","KNOW","LORD","MOTHER","NAME","ONE","PART",
            "QUESTION","RIGHT","SOME","TIME","UNDER","WORK","YOUNG",
            "CHARACTER","THERE","OUGHT","THROUGH","HERE"
        };
        // 短縮記号
        private string Contra2_5 = "DEF:KLMNOPQRSTUWY*!\\?H";

        // 短縮来語句4.5
        private string[] Words_2_45 = new string[]
        {
            "UPON","WORD","WHOSE","THOSE","THESE"
        };
        // 短縮記号
        private string Contra2_45 = "UW:?!";

        // 短縮来語句4.5.6
        private string[] Words_2_456 = new string[]
        {
            "CANNOT","HAD","MANY","SPIRIT","WORLD","THEIR"
        };
        // 短縮記号
        private string Contra2_456 = "CHMSW!";

        /// <summary>
        /// 単語での、未使用「単語」「縛り」のリスト
        /// </summary>
        private string[] Words_Unused = new string[]
        {
            "SEVERE","REVERSE","EEVER","IEVER","BLOSSOME","SOMERSAULT","GASOMETER",
            "SENTIMET","TIMET","HERER","HEREN","HERED","ENAMEL","VIETNAME","IMOTHERAP",
            "LORDANE","PHONETIC","PIONEER","INDONESIA","OONE","ONED","ONEN","ONER",
            "AUNDER","OUNDER","UNDERIV","THESES","COUPON","SHADOW","WHADDAYA",
        };
        /// <summary>
        /// 単語での、禁止単語での特定記号
        /// </summary>
        private string[] Contra_Restricted = new string[]
        {
            "SEV|ERE","REV|ERSE","EEV|ER","IEV|ER","BLOSSO|ME","SO|MERSAULT","GASOM|ETER",
            "SENTI|MET","TI|MET","HER|ER","HER|EN","HER|ED","ENA|MEL","VIETNA|ME","IM|OTHERAP",
            "L|ORDANE","PHO|NETIC","PIO|NEER","INDO|NESIA","OO|NE","O|NED","O|NEN","O|NER",
            "AUN|DER","OUN|DER","UN|DERIV","THE|SES","COU|PON","SHA|DOW","WH|ADDAYA",
        };
        #endregion        
    }
}
