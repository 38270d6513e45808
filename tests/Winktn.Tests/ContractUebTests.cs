/*
 * Checks CContractUEB's contraction at each ContractLevel against CTranslateGradeIItoGradeIinUEB,
 * which expands at a numeric level. Together they show what each level adds, that a leading ';'
 * blocks contraction, and that the contracted forms expand back to the word. A single case checks
 * EBAE grade II expansion.
 */
using UCalvifenTranslate;
using Xunit;

namespace Winktn.Tests
{
    public class ContractUebTests
    {
        /// <summary>
        /// Each row uses a contraction that first applies at that level, and level None leaves the
        /// word unchanged.
        /// </summary>
        [Theory]
        [InlineData(ContractLevel.None, "THE", "THE")]
        [InlineData(ContractLevel.One, "THE", "!")]
        [InlineData(ContractLevel.Two, "ONE", "\"O")]
        [InlineData(ContractLevel.Three, "STATION", "/A;N")]
        [InlineData(ContractLevel.Four, "ACCORDING", "AC")]
        [InlineData(ContractLevel.Five, "ALREADY", "ALR")]
        [InlineData(ContractLevel.Six, "HIS", "8")]
        [InlineData(ContractLevel.Seven, "BECOME", "2COME")]
        public void ContractsEachLevel(ContractLevel level, string word, string expected)
        {
            Assert.Equal(expected, new CContractUEB().Contract(level, word));
        }

        [Theory]
        [InlineData(ContractLevel.Six)]
        [InlineData(ContractLevel.Seven)]
        public void LetterSignKeepsWordUncontracted(ContractLevel level)
        {
            Assert.Equal(";HIS", new CContractUEB().Contract(level, ";HIS"));
        }

        // ALTHOUGH and ALTOGETHER keep their own short forms, BEST spells out its BE at level 7; each expands back to the word.
        [Theory]
        [InlineData(ContractLevel.Five, 5, "ALTHOUGH", "AL?")]
        [InlineData(ContractLevel.Five, 5, "ALTOGETHER", "ALT")]
        [InlineData(ContractLevel.Seven, 7, "BEST", "BE/")]
        public void ContractsAndExpandsBack(ContractLevel level, int n, string word, string expected)
        {
            var brl = new CContractUEB().Contract(level, word);
            Assert.Equal(expected, brl);
            // Each row's numeric level matches its ContractLevel, so expansion reads the braille
            // at the same level that produced it.
            Assert.Equal(word, new CTranslateGradeIItoGradeIinUEB(false).GradeIIToIInUEB(brl, n));
        }

        [Fact]
        public void LevelThreeKeepsStepTwoResult()
        {
            // At level 3 the level 2 forms of SOME and TIME stay in place.
            Assert.Equal("\"S\"T", new CContractUEB().Contract(ContractLevel.Three, "SOMETIME"));
        }

        /// <summary>
        /// For example, ",Y C D X4" at level 7 expands Y, C, D and X to YOU, CAN, DO and IT, and
        /// keeps the capital and period cells.
        /// </summary>
        [Theory]
        [InlineData("SOME\"T", 2, "SOMETIME")]
        [InlineData(",Y C D X4", 7, ",YOU CAN DO IT4")]
        [InlineData("GRTGR&\"F", 4, "GREATGRANDFATHER")]
        [InlineData("LADYFR", 4, "LADYFRIEND")]
        [InlineData("LADIESFR", 4, "LADIESFRIEND")]
        [InlineData("P]HES", 5, "PERHAPSES")]
        [InlineData("YRF]", 5, "YOURSELFER")]
        [InlineData("UNP]CV", 5, "UNPERCEIVE")]
        [InlineData("UNP]CVG", 5, "UNPERCEIVING")]
        public void ExpandsUebGradeTwo(string brl, int level, string expected)
        {
            Assert.Equal(expected, new CTranslateGradeIItoGradeIinUEB(false).GradeIIToIInUEB(brl, level));
        }

        [Fact]
        public void ExpandsEbaeGradeTwo()
        {
            // "!" expands to THE while the capital cell ',' in front of it is kept.
            Assert.Equal(",THE CAT4", new string(new CTranslateGradeIItoGradeIinEBAE(false).GradeIIToGradeI(",! CAT4").ToArray()));
        }

        // AFTERNOON wins over AFTER; a prefix cell before a letter outside its contraction table is kept, not dropped.
        [Fact]
        public void ContractsAndExpandsWithoutLosingCells()
        {
            Assert.Equal("AFNS", new CContractUEB().Contract(ContractLevel.Four, "AFTERNOONS"));
            var ebae = new CTranslateGradeIItoGradeIinEBAE(false);
            Assert.Equal("A.CAT", new string(ebae.GradeIIToGradeI("A.CAT").ToArray()));
            Assert.Equal("_A", new string(ebae.GradeIIToGradeI("_A").ToArray()));
        }
    }
}
