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
            var m = ForeignLangClose.Match(es);
            var at = m.Success ? m.Index : -1;
            var e = ForeignEBAeClose.Match(es + " ");
            if (e.Success && (at < 0 || e.Index + 1 < at))
            {
                at = e.Index + 1;
            }
            var ys = HandBackToJapanese(ref es, at, htpr);
            es = new string(new CTranslateGradeIItoGradeIinEBAE(false).GradeIIToGradeI(es).ToArray());
            // The tuple this returns is dropped, so only what it adds to tupl.Item2 reaches the
            // caller, and the mode is set on htpr here.
            new CTranslateFullEnglish().TranslateToKana(Tuple.Create(es, tupl.Item2, htpr));
            htpr.CurrentMode = Myname();
            return Tuple.Create(ys, tupl.Item2, htpr);
        }
    }
}
