namespace UCalvifenTranslate
{
    internal class CTranslateGradeIIinUEB : CTranslateFullEnglishInUEB
    {
        internal override TranslateMode Myname()
        {
            return TranslateMode.EnglishGradeII_UEB;
        }

        /// <summary>
        /// Expands contractions at the UEB level in tpr, without underline markers.
        /// </summary>
        protected override string ToGradeI(string es, CTranslateToKanaParameters tpr)
        {
            return new CTranslateGradeIItoGradeIinUEB(false).GradeIIToIInUEB(es, tpr.UEBLevel);
        }
    }
}
