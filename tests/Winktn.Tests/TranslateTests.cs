/*
 * Tests the braille-to-text translator end to end: each case builds parameters from a setting
 * name, translates one or more lines of ASCII braille and compares the joined output with the
 * expected text. Cases cover Japanese with embedded foreign passages, mathematics, chemistry,
 * information notation, the EBAE and UEB English settings, German and the automatic setting.
 */
using System.Collections.Generic;
using UCalvifenTranslate;
using Xunit;

namespace Winktn.Tests
{
    public class TranslateTests
    {
        /// <summary>
        /// Builds new parameters and a new translator on every call and joins the returned
        /// characters into one string.
        /// </summary>
        private static string Translate(string setting, params string[] lines)
        {
            var tpr = new CTranslateToKanaParameters(setting);
            return new string(new CTranslateBrailleToKana().Translate(tpr, new List<string>(lines)).ToArray());
        }

        /// <summary>
        /// Each row gives the setting name, one line of braille and the expected output.
        /// </summary>
        [Theory]
        [InlineData("日本語とUEB", "Q0\"\\", "てんじ")]
        [InlineData("日本語と数学", "#A5#B33#C", "１＋２＝３")]
        [InlineData("化学", ",H#B,O", "Ｈ２Ｏ")]
        [InlineData("情報小文字", "ABC", "abc")]
        [InlineData("情報大文字", "ABC", "ABC")]
        [InlineData("英語EBAE二級", ",! CAT4", "The cat.")]
        [InlineData("英語UEB一級", ",,HELLO1 ,JOHN6 #AB4C \"<8X0\">", "HELLO, John! 12.3 (“x”)")]
        [InlineData("英語UEB二級", ",Y C D X4", "You can do it.")]
        [InlineData("ドイツ語", ".GR\\!E .M>D?EN6 #CEJ #J0 ..UNO", "Grüße Mädchen! 350 % UNO")]
        public void TranslatesLine(string setting, string line, string expected)
        {
            Assert.Equal(expected, Translate(setting, line));
        }

        /// <summary>
        /// Rows open a foreign passage inside Japanese text and expect kana again after the closing
        /// sign; the second row also expects spaces between the kana words as full-width spaces.
        /// </summary>
        [Theory]
        [InlineData("日本語とUEB", "8,Y C D X0Q0\"\\", "You can do itてんじ")]
        [InlineData("日本語とEBAE", "8,! CAT40Q0\"\\ Q0 Q0\"\\", "The cat.てんじ　てん　てんじ")]
        [InlineData("日本語とドイツ語", "8.GUTEN .TAG0Q0\"\\", "Guten Tagてんじ")]
        public void ForeignPassageReturnsToKanaAtClosingSign(string setting, string line, string expected)
        {
            Assert.Equal(expected, Translate(setting, line));
        }

        [Fact]
        public void AutoModeReadsEnglishAfterEnglishLines()
        {
            // Two lines in automatic mode; the expected text is only the English reading of the
            // second line.
            Assert.Equal("You can do it.", Translate("自動", "FB\"[", ",Y C D X4"));
        }

        // Exclamation mark before a space, EBAE opening quote after a space, a left arrow of two cells,
        // UEB "in" after a hyphen; in chemistry plus, minus, a left-right arrow block, a blank, a double bond and a Greek unit letter;
        // a blank _X…XL prints one box for each X cell in the math, kana, EBAE and ASCII translators too.
        [Theory]
        [InlineData("日本語とUEB", "Q0\"\\6 Q0\"\\", "てんじ！　てんじ")]
        [InlineData("英語EBAE二級", ",! CAT 8HI0", "The cat “hi”")]
        [InlineData("数学", "#A [33 #B", "１ ← ２")]
        [InlineData("英語UEB二級", "/&-9", "stand-in")]
        [InlineData("化学", ",H#B 5 ,O", "Ｈ２ ＋ Ｏ")]
        [InlineData("化学", ",H#B 9 ,O", "Ｈ２ － Ｏ")]
        [InlineData("日本語と化学", "#B,H#B 5 ,O#B [3O #B,H#B,O", "２Ｈ２　＋　Ｏ２ ←→　２Ｈ２Ｏ")]
        [InlineData("化学", ",H#B _XXXL", "Ｈ２ □□□")]
        [InlineData("数学", "#A _XXXL", "１ □□□")]
        [InlineData("日本語とUEB", "Q0\"\\ _XXL", "てんじ　□□")]
        [InlineData("英語EBAE二級", "CAT _XXL", "cat □□")]
        [InlineData("情報小文字", "AB _XXL", "ab □□")]
        [InlineData("情報小文字", "_XXXABCXXXL", "□□□あいう□□□")]
        [InlineData("化学", "CH#B^CH#B", "ＣＨ２＝ＣＨ２")]
        [InlineData("化学", "\"7.MG71", "〈\u00b5g〉")]
        public void TranslatesSignsWhole(string setting, string line, string expected)
        {
            Assert.Equal(expected, Translate(setting, line));
        }
        /// <summary>
        /// Compares TranslateAuto on a new translator with the list form of Translate under the
        /// automatic setting, expecting the same text.
        /// </summary>
        [Fact]
        public void TranslateAutoMatchesListTranslateOnAFreshTranslator()
        {
            var lines = new List<string> { ",Y C D X4" };
            var auto = new CTranslateBrailleToKana().TranslateAuto(new CTranslateToKanaParameters("自動"), lines);
            Assert.Equal(Translate("自動", lines.ToArray()), new string(auto.ToArray()));
        }
    }
}
