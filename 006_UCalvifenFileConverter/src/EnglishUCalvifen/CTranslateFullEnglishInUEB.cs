using System;
using System.Collections.Generic;
using System.Linq;

namespace UCalvifenTranslate
{
    internal class CTranslateFullEnglishInUEB : CTranslateToKana_Base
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
            return TranslateMode.EnglishGradeI_UEB;
        }

        internal override Tuple<string, List<char>, CTranslateToKanaParameters> TranslateToKana(Tuple<string, List<char>, CTranslateToKanaParameters> tupl)
        {
            var htpr = tupl.Item3.Clone();
            tupl.Item2.AddRange(tupl.Item1 ?? string.Empty);
            htpr.CurrentMode = Myname();
            return Tuple.Create(string.Empty, tupl.Item2, htpr);
        }
    }
}
