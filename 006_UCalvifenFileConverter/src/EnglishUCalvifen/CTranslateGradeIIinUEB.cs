using System;
using System.Collections.Generic;

namespace UCalvifenTranslate
{
    internal class CTranslateGradeIIinUEB : CTranslateToKana_Base
    {
        private CTranslateFullEnglishInUEB GradeI = new CTranslateFullEnglishInUEB();

        internal override bool IsMyName(TranslateMode tm)
        {
            if (tm != Myname())
            {
                return false;
            }
            return true;
        }

        internal override TranslateMode Myname()
        {
            return TranslateMode.EnglishGradeII_UEB;
        }

        internal override Tuple<string, List<char>, CTranslateToKanaParameters> TranslateToKana(Tuple<string, List<char>, CTranslateToKanaParameters> tupl)
        {
            if (String.IsNullOrEmpty(tupl.Item1))
            {
                return tupl;
            }
            var htpr = tupl.Item3.Clone();
            var es = tupl.Item1;
            var ys = string.Empty;
            var m = ForeignLangClose.Match(es);
            if (htpr.FromMode == TranslateMode.Japanese && m.Success)
            {
                ys = es.Substring(m.Index + 1);
                es = es.Substring(0, m.Index);
                htpr.ToMode = TranslateMode.Japanese;
            }
            es = new CTranslateGradeIItoGradeIinUEB(false).GradeIIToIInUEB(es, htpr.UEBLevel);
            tupl.Item2.AddRange(GradeI.GradeIToText(es));
            htpr.CurrentMode = Myname();
            return Tuple.Create(ys, tupl.Item2, htpr);
        }
    }
}
