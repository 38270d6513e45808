using System;
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
    internal class CTranslateGradeII : CTranslateToKana_Base
    {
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
            return TranslateMode.EnglishGradeII;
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
            var at = m.Index;
            var e = ForeignEBAeClose.Match(es + " ");
            if (e.Success && (!m.Success || e.Index + 1 < at))
            {
                m = e;
                at = e.Index + 1;
            }
            if (htpr.FromMode == TranslateMode.Japanese && m.Success)
            {
                ys = es.Substring(at + 1);
                es = es.Substring(0, at);
                htpr.ToMode = TranslateMode.Japanese;
            }
            es = new string(new CTranslateGradeIItoGradeIinEBAE(false).GradeIIToGradeI(es).ToArray());
            new CTranslateFullEnglish().TranslateToKana(Tuple.Create(es, tupl.Item2, htpr));
            htpr.CurrentMode = Myname();
            return Tuple.Create(ys, tupl.Item2, htpr);
        }
    }
}
