/*
 * Holds the mode settings that steer braille-to-text conversion and carries them from one line to
 * the next. A mode name given to the constructor sets the base mode and the current mode. It also
 * sets the sub-modes used for Japanese, English and computer text, and the starting source and
 * target modes. Converters read ToMode to choose which of them handles the text, and they may
 * change it as they go. Copy and Clone let a converter work on a snapshot and write the result
 * back. Only a FromMode of Japanese lets HandBackToJapanese return embedded foreign text to
 * Japanese.
 */
namespace UCalvifenTranslate
{
    /// <summary>
    /// CTranslateToKanaParameters は、点字から日本語への変換の設定を保持するクラスです。
    /// </summary>
    public class CTranslateToKanaParameters
    {
        /// <summary>
        /// 基本モード、点訳者が点訳する際に選択する。
        /// </summary>
        public TranslateMode BaseMode { get; set; } = TranslateMode.Japanese;

        /// <summary>現在の点訳モード</summary>
        public TranslateMode CurrentMode { get; set; } = TranslateMode.Japanese;

        /// <summary>日本語の点訳モード</summary>
        public TranslateMode JapaneseMode { get; set; } = TranslateMode.NonMathematics;

        /// <summary>英語の点訳モード</summary>
        public TranslateMode EnglishMode { get; set; } = TranslateMode.EnglishGradeII_UEB;

        /// <summary>英語のUEB級数</summary>
        public int UEBLevel { get; set; } = 7;

        /// <summary>情報処理の点訳モード</summary>
        public TranslateMode ComputerMode { get; set; } = TranslateMode.ComputerJisLower;

        /// <summary>情報処理、数学の点訳モード</summary>
        public TranslateMode AutoMode { get; set; } = TranslateMode.Japanese;

        /// <summary>逆変換前点訳モード</summary>
        public TranslateMode LastMode { get; set; } = TranslateMode.JapaneseEnglish;

        /// <summary>逆変換元モード</summary>
        public TranslateMode FromMode { get; set; }
        /// <summary>逆変換先モード</summary>
        public TranslateMode ToMode { get; set; }

        /// <summary>逆変換の際の立体コピー時の記号の書式</summary>
        public RepresentOfSpace SpaceType { get; set; }

        /// <summary>逆変換の補正モード</summary>
        public TranslateMode OptionMode { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CTranslateToKanaParameters()
        {

        }

        /// <summary>
        /// コンストラクタ(モード名指定)
        /// </summary>
        /// <param name="tname">モード名</param>
        public CTranslateToKanaParameters(string tname)
        {
            // ToMode starts at None, but every branch below, the default included, sets it again
            // and sets FromMode to the same value.
            ToMode = TranslateMode.None;
            // Most modes accept a Japanese name and some also accept an English alias. Any unknown
            // name, null included, gets the same settings as "自動".
            switch (tname)
            {
                // Automatic mode: BaseMode and CurrentMode are both Auto_Mode, while conversion
                // starts with Japanese as source and target.
                case "自動":
                    BaseMode = TranslateMode.Auto_Mode;
                    CurrentMode = TranslateMode.Auto_Mode;
                    JapaneseMode = TranslateMode.NonMathematics;
                    EnglishMode = TranslateMode.EnglishGradeII_UEB;
                    ComputerMode = TranslateMode.ComputerJisLower;
                    ToMode = FromMode = TranslateMode.Japanese;
                    break;
                // Mixed Japanese modes keep CurrentMode and the target at Japanese and differ only
                // in the base mode and sub-modes they set. Here English text uses UEB grade II.
                case "JapaneseUEB":
                case "日本語とUEB":
                    BaseMode = TranslateMode.JapaneseEnglish;
                    CurrentMode = TranslateMode.Japanese;
                    JapaneseMode = TranslateMode.NonMathematics;
                    EnglishMode = TranslateMode.EnglishGradeII_UEB;
                    ComputerMode = TranslateMode.ComputerJisLower;
                    ToMode = FromMode = TranslateMode.Japanese;
                    break;

                // Same as the UEB mix, except that English text uses EnglishGradeII.
                case "日本語とEBAE":
                    BaseMode = TranslateMode.JapaneseEnglish;
                    CurrentMode = TranslateMode.Japanese;
                    JapaneseMode = TranslateMode.NonMathematics;
                    EnglishMode = TranslateMode.EnglishGradeII;
                    ComputerMode = TranslateMode.ComputerJisLower;
                    ToMode = FromMode = TranslateMode.Japanese;
                    break;

                // The Mathematics sub-mode set here is what an umbrella Mathematics target is
                // mapped to during conversion.
                case "JapaneseMathematics":
                case "日本語と数学":
                    BaseMode = TranslateMode.JapaneseMathematics;
                    CurrentMode = TranslateMode.Japanese;
                    JapaneseMode = TranslateMode.Mathematics;
                    EnglishMode = TranslateMode.EnglishGradeII_UEB;
                    ComputerMode = TranslateMode.ComputerJisLower;
                    ToMode = FromMode = TranslateMode.Japanese;
                    break;

                // Uses BaseMode JapaneseComputer, which makes the converter pass the book to its
                // checker. The Japanese sub-mode is Mathematics here as well.
                case "日本語と情報処理":
                    BaseMode = TranslateMode.JapaneseComputer;
                    CurrentMode = TranslateMode.Japanese;
                    JapaneseMode = TranslateMode.Mathematics;
                    EnglishMode = TranslateMode.EnglishGradeII_UEB;
                    ComputerMode = TranslateMode.ComputerJisLower;
                    ToMode = FromMode = TranslateMode.Japanese;
                    break;

                // Single-language modes use the concrete mode itself as both source and target, so
                // HandBackToJapanese never switches these lines back to Japanese.
                case "英語UEB二級":
                    BaseMode = TranslateMode.English;
                    CurrentMode = TranslateMode.English;
                    JapaneseMode = TranslateMode.NonMathematics;
                    EnglishMode = TranslateMode.EnglishGradeII_UEB;
                    ComputerMode = TranslateMode.ComputerJisLower;
                    ToMode = FromMode = TranslateMode.EnglishGradeII_UEB;
                    break;

                case "英語UEB一級":
                    BaseMode = TranslateMode.English;
                    CurrentMode = TranslateMode.English;
                    JapaneseMode = TranslateMode.NonMathematics;
                    EnglishMode = TranslateMode.EnglishGradeI_UEB;
                    ComputerMode = TranslateMode.ComputerJisLower;
                    ToMode = FromMode = TranslateMode.EnglishGradeI_UEB;
                    break;

                case "英語EBAE二級":
                    BaseMode = TranslateMode.English;
                    CurrentMode = TranslateMode.English;
                    JapaneseMode = TranslateMode.NonMathematics;
                    EnglishMode = TranslateMode.EnglishGradeII;
                    ComputerMode = TranslateMode.ComputerJisLower;
                    ToMode = FromMode = TranslateMode.EnglishGradeII;
                    break;

                // The two JIS settings differ only in ComputerMode and the target, lower or upper.
                case "JisLower":
                case "情報小文字":
                    BaseMode = TranslateMode.Computer;
                    CurrentMode = TranslateMode.Computer;
                    JapaneseMode = TranslateMode.Mathematics;
                    EnglishMode = TranslateMode.EnglishGradeII_UEB;
                    ComputerMode = TranslateMode.ComputerJisLower;
                    ToMode = FromMode = TranslateMode.ComputerJisLower;
                    break;

                case "JisUpper":
                case "情報大文字":
                    BaseMode = TranslateMode.Computer;
                    CurrentMode = TranslateMode.Computer;
                    JapaneseMode = TranslateMode.Mathematics;
                    EnglishMode = TranslateMode.EnglishGradeII_UEB;
                    ComputerMode = TranslateMode.ComputerJisUpper;
                    ToMode = FromMode = TranslateMode.ComputerJisUpper;
                    break;
                // With both ToMode and JapaneseMode set to Mathematics, the umbrella mapping
                // leaves the target unchanged.
                case "Mathematics":
                case "数学":
                    BaseMode = TranslateMode.Mathematics;
                    CurrentMode = TranslateMode.Mathematics;
                    JapaneseMode = TranslateMode.Mathematics;
                    EnglishMode = TranslateMode.EnglishGradeII_UEB;
                    ComputerMode = TranslateMode.ComputerJisLower;
                    ToMode = FromMode = TranslateMode.Mathematics;
                    break;

                // BaseMode JapaneseMathematics with a Chemistry sub-mode: the mathematics checker
                // is used, and a Mathematics target is mapped to Chemistry.
                case "日本語と化学":
                    BaseMode = TranslateMode.JapaneseMathematics;
                    CurrentMode = TranslateMode.Japanese;
                    JapaneseMode = TranslateMode.Chemistry;
                    EnglishMode = TranslateMode.EnglishGradeII_UEB;
                    ComputerMode = TranslateMode.ComputerJisLower;
                    ToMode = FromMode = TranslateMode.Japanese;
                    break;

                case "Chemistry":
                case "化学":
                    BaseMode = TranslateMode.Chemistry;
                    CurrentMode = TranslateMode.Chemistry;
                    JapaneseMode = TranslateMode.Chemistry;
                    EnglishMode = TranslateMode.EnglishGradeII_UEB;
                    ComputerMode = TranslateMode.ComputerJisLower;
                    ToMode = FromMode = TranslateMode.Chemistry;
                    break;

                // German is carried in EnglishMode, so an English target is mapped to German8.
                case "日本語とドイツ語":
                    BaseMode = TranslateMode.JapaneseEnglish;
                    CurrentMode = TranslateMode.Japanese;
                    JapaneseMode = TranslateMode.NonMathematics;
                    EnglishMode = TranslateMode.German8;
                    ComputerMode = TranslateMode.ComputerJisLower;
                    ToMode = FromMode = TranslateMode.Japanese;
                    break;

                case "ドイツ語":
                    BaseMode = TranslateMode.English;
                    CurrentMode = TranslateMode.English;
                    JapaneseMode = TranslateMode.NonMathematics;
                    EnglishMode = TranslateMode.German8;
                    ComputerMode = TranslateMode.ComputerJisLower;
                    ToMode = FromMode = TranslateMode.German8;
                    break;

                // The fallback mirrors "自動" exactly.
                default:
                    BaseMode = TranslateMode.Auto_Mode;
                    CurrentMode = TranslateMode.Auto_Mode;
                    JapaneseMode = TranslateMode.NonMathematics;
                    EnglishMode = TranslateMode.EnglishGradeII_UEB;
                    ComputerMode = TranslateMode.ComputerJisLower;
                    ToMode = FromMode = TranslateMode.Japanese;
                    break;
            }
            // These three are reset to None, unlike in the parameterless constructor, which leaves
            // LastMode at JapaneseEnglish and AutoMode at Japanese. UEBLevel keeps its initial
            // value of 7 and SpaceType its default.
            LastMode = TranslateMode.None;
            OptionMode = TranslateMode.None;
            AutoMode = TranslateMode.None;
        }

        /// <summary>
        /// 引数で指定した変換オブジェクトを コピーする。
        /// </summary>
        /// <param name="pr">逆変換オブジェクト</param>
        public void Copy(CTranslateToKanaParameters pr)
        {
            // Copies each of the twelve properties one by one, so the receiver fully mirrors pr.
            // The converter uses this to write a finished line's state back into the caller's
            // object.
            this.BaseMode = pr.BaseMode;
            this.CurrentMode = pr.CurrentMode;
            this.JapaneseMode = pr.JapaneseMode;
            this.EnglishMode = pr.EnglishMode;
            this.ComputerMode = pr.ComputerMode;
            this.FromMode = pr.FromMode;
            this.ToMode = pr.ToMode;
            this.AutoMode = pr.AutoMode;
            this.LastMode = pr.LastMode;
            this.UEBLevel = pr.UEBLevel;
            this.SpaceType = pr.SpaceType;
            this.OptionMode = pr.OptionMode;
        }

        /// <summary>
        /// 逆変換オブジェクトの複製を作る。
        /// </summary>
        /// <returns>逆変換オブジェクト</returns>
        public CTranslateToKanaParameters Clone()
        {
            // Starts from the defaults, but Copy overwrites every one of them, so no default
            // survives into the clone. The base Translate takes such a snapshot before it changes
            // any mode.
            CTranslateToKanaParameters c = new CTranslateToKanaParameters();
            c.Copy(this);
            return c;
        }
    }
}
