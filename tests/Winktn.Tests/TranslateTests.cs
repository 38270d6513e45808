using System.Collections.Generic;
using UCalvifenTranslate;
using Xunit;

namespace Winktn.Tests
{
    public class TranslateTests
    {
        private static string Translate(string setting, params string[] lines)
        {
            var tpr = new CTranslateToKanaParameters(setting);
            return new string(new CTranslateBrailleToKana().Translate(tpr, new List<string>(lines)).ToArray());
        }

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
            Assert.Equal("You can do it.", Translate("自動", "FB\"[", ",Y C D X4"));
        }
    }
}
