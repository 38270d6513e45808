/*
 * Expands contracted UEB braille, written in ASCII braille characters, into uncontracted
 * upper-case text, with the depth of expansion set by a mode from 1 to 7. GradeIIToIInUEB first
 * has ParseForUEBGradeI cut the input into tokens whose first character is a tag naming their
 * kind, such as JpnSigns runs, spaces, hyphen boundaries, bracket, number and apostrophe signs,
 * lone 8 or 0 signs, under-strings, leading indicators, trailing digit runs and plain text.
 * ToGradeI then converts each token using the tags of its left and right neighbours, which decide
 * whether it is copied, fully expanded by Detract or only partly expanded by DetractPartially.
 * Every expansion pass returns an empty list when it does not apply, so the cascades simply try
 * the next pass. The tables are parallel: a contraction at index i expands to the English word at
 * index i of a list the constructor prepares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UCalvifenTranslate
{
    /// <summary>
    /// The instance carries state between calls, because each GradeIIToIInUEB call overwrites
    /// contraction_mode and some lookups read that field.
    /// </summary>
    class CTranslateGradeIItoGradeIinUEB
    {
        /// <summary>
        /// Single-character whole-word contractions. The character at index i expands to
        /// Words_1[i], and both tables hold 34 entries, so 'B' gives BUT, 'K' gives KNOWLEDGE and
        /// '&amp;' gives AND.
        /// </summary>
        string Contractions_1s = "BCDEFGHJKLMNPQRSTUVWXYZ&=(!)*%?:\\/";
        /// <summary>
        /// Filled by the constructor with Words_1 upper-cased. All EngWords_* lists follow this
        /// pattern and must stay index-aligned with their contraction table.
        /// </summary>
        List<string> EngWords_1 = new List<string>();
        string[] Words_1 = new string[] { "but", "can", "do", "every", "from", "go", "have", "just", "knowledge", "like", "more", "not", "people", "quite", "rather", "so", "that", "us", "very", "will", "it", "you", "as", "and", "for", "of", "the", "with", "child", "shall", "this", "which", "out", "still" };
        /// <summary>
        /// Second characters after a double-quote prefix. Index i gives Words_2_5[i], so double
        /// quote plus D is DAY and double quote plus ! is THERE.
        /// </summary>
        string Contractions_2_5s = "DEFHKLMNOPQRSTUWY*:\\?!";
        List<string> EngWords_2_5 = new List<string>();
        string[] Words_2_5 = new string[] { "DAY", "EVER", "FATHER", "HERE", "KNOW", "LORD", "MOTHER", "NAME", "ONE", "PART", "QUESTION", "RIGHT", "SOME", "TIME", "UNDER", "WORK", "YOUNG", "CHARACTER", "WHERE", "OUGHT", "THROUGH", "THERE" };
        /// <summary>
        /// Second characters after a '^' prefix: ^U gives UPON and ^! gives THESE.
        /// </summary>
        string Contractions_2_45s = "UW:?!";
        List<string> EngWords_2_45 = new List<string>();
        string[] Words_2_45 = new string[] { "UPON", "WORD", "WHOSE", "THOSE", "THESE" };
        /// <summary>
        /// Second characters after a '_' prefix: _C gives CANNOT, _W gives WORLD and _! gives
        /// THEIR.
        /// </summary>
        string Contractions_2_456s = "CHMSW!";
        List<string> EngWords_2_456 = new List<string>();
        string[] Words_2_456 = new string[] { "CANNOT", "HAD", "MANY", "SPIRIT", "WORLD", "THEIR" };
        /// <summary>
        /// Characters that Third_Any_Detract expands wherever they stand in a token: &amp; gives
        /// AND, ! gives THE, / gives ST, 5 gives EN and 9 gives IN.
        /// </summary>
        string Contractions_3_Anys = "&=(!)*<%?:$]\\[/>59";
        List<string> EngWords_3_Any = new List<string>();
        string[] Words_3_Any = new string[] { "AND", "FOR", "OF", "THE", "WITH", "CH", "GH", "SH", "TH", "WH", "ED", "ER", "OU", "OW", "ST", "AR", "EN", "IN" };
        /// <summary>
        /// Letters after a '.' that Third_NotTop_Detract expands through Words_3_NotTop46, for
        /// example .S gives LESS. Letters after a ';' use Contractions_3_NotTop56s instead, for
        /// example ;N gives TION and ;S gives NESS.
        /// </summary>
        string Contractions_3_NotTop46s = "DENST";
        string Contractions_3_NotTop56s = "EGLNSTY";
        List<string> EngWords_3_NotTop46 = new List<string>();
        string[] Words_3_NotTop46 = new string[] { "OUND", "ANCE", "SION", "LESS", "OUNT" };
        List<string> EngWords_3_NotTop56 = new List<string>();
        string[] Words_3_NotTop56 = new string[] { "ENCE", "ONG", "FUL", "TION", "NESS", "MENT", "ITY" };
        /// <summary>
        /// Two-character contractions that Fourth_Detract matches only as a whole token, for
        /// example AB gives ABOUT.
        /// </summary>
        List<string> Contractions_4_TopTwo = new List<string>() { "AB", "AC", "AF", "AG", "AL", "2C", "2F", "2H", "2N", "2L", "2S", "2T", "2Y", "BL", "EI", "FR" };
        List<string> EngWords_4_TopTwo = new List<string>();
        List<string> Words_4_Toptwo = new List<string>() { "about", "according", "after", "again", "also", "because", "before", "behind", "beneath", "below", "beside", "between", "beyond", "blind", "either", "friend"  };
        /// <summary>
        /// Whole-token contractions of two or three characters, each paired by index with
        /// Words_4_Frame: CD gives COULD and GRT gives GREAT.
        /// </summary>
        List<string> Contractions_4_Frame = new List<string>() { "*N", "CD", "F/", "GD", "HM", "XS", "LR", "LL", "M*", "M/", "PD", "QK", "SD", "%D", "S*", "TD", "TM", "TN", "WD", "YR", "ABV", "AFN", "AFW", "AG/", "BRL", "GRT", "TGR", "YRS" };
        List<string> EngWords_4_Frame = new List<string>();
        List<string> Words_4_Frame = new List<string>() { "children", "could", "first", "good", "him", "its", "letter", "little", "much", "must", "paid", "quick", "said", "should", "such", "today", "tomorrow", "tonight", "would", "your", "above", "afternoon", "afterward", "against", "braille", "great", "together", "yours" };
        List<string> EngWords_4_TopTwoWord = new List<string>();
        string[] Words_4_TopTwoWord = new string[] { "ABOUTFAC", "ABOUTTURN", "ACCORDINGLY", "AFTERBATTL", "AFTERBREAKFAST", "AFTERBURN", "AFTERCAR", "AFTERCLAP", "AFTERCOFFEE", "AFTERDAMP", "AFTERDARK", "AFTERDECK", "AFTERDINNER", "AFTERFLOW", "AFTERGAME", "AFTERGLOW", "AFTERGUARD", "AFTERHATCH", "AFTERHOUR", "AFTERLIFE", "AFTERLIGHT", "AFTERLIVE", "AFTERLUNCH", "AFTERMARKET", "AFTERMATCH", "AFTERMATH", "AFTERMEET", "AFTERMIDDAY", "AFTERMIDNIGHT", "AFTERMOST", "AFTERPAIN", "AFTERPART", "AFTERPIECE", "AFTERPLAY", "AFTERSAL", "AFTERSCHOOL", "AFTERSENSATION", "AFTERSHAV", "AFTERSHOCK", "AFTERSHOW", "AFTERSUPPER", "AFTERTAST", "AFTERTAX", "AFTERTEA", "AFTERTHEATER", "AFTERTHEATRE", "AFTERTHOUGHT", "AFTERTIME", "AFTERTREAT", "AFTERWORD", "AFTERWORK", "AFTERWORLD", "BEFOREHAND", "BEHINDHAND", "BELOWDECK", "BELOWGROUND", "BELOWMENTION", "BENEATHDECK", "BENEATHGROUND", "BETWEENDECK", "BETWEENTIME", "BETWEENWHILE", "BLINDFISH", "BLINDFOLD", "BLINDLY", "BLINDMAN", "BLINDMEN", "BLINDNESS", "BLINDSID", "BLINDSIGHT", "BLINDSTORIES", "BLINDSTORY", "BLINDWORM", "COULDA", "COULDEST", "COULDST", "COULDN", "FIRSTAID", "FIRSTBORN", "FIRSTCLASS", "FIRSTDAY", "FIRSTFRUIT", "FIRSTGENERATION", "FIRSTHAND", "FIRSTLING", "FIRSTLY", "FIRSTNESS", "FIRSTNIGHT", "FIRSTRAT", "FIRSTSTRING", "FRIENDS", "FRIENDLESS", "FRIENDLI", "FRIENDLY", "FRIENDS", "FRIENDSHIP", "GOODAFTERNOON", "GOODBY", "GOODDAY", "GOODER", "GOODEST", "GOODEVENING", "GOODFELLOW", "GOODHEART", "GOODHUMOR", "GOODHUMOUR", "GOODIE", "GOODISH", "GOODLI", "GOODLOOK", "GOODLY", "GOODMAN", "GOODMEN", "GOODMORNING", "GOODNATUR", "GOODNESS", "GOODNIGHT", "GOODSIZ", "GOODTEMP", "GOODTIME", "GOODUN", "GOODWIFE", "GOODWILL", "GOODY", "GOODWIVES", "GOODYEAR", "HIMBO", "HIMBOES", "HIMS", "LETTERBOMB", "LETTERBOX", "LETTERBODIES", "LETTERBODY", "LETTERED", "LETTERER", "LETTERFORM", "LETTERHEAD", "LETTERING", "LETTERMAN", "LETTERMEN", "LETTEROPENER", "LETTERPERFECT", "LETTERPRESS", "LETTERQUALITY", "LETTERS", "LETTERSPAC", "LETTERTEXT", "LITTLED", "LITTLENECK", "LITTLENESS", "LITTLEST", "MUCHLY", "MUCHNESS", "MUSTA", "MUSTARD", "MUSTIER", "MUSTIEST", "MUSTILY", "MUSTINESS", "MUSTY", "QUICKDRAW", "QUICKEN", "QUICKER", "QUICKEST", "QUICKFIR", "QUICKFIRING", "QUICKFREEZ", "QUICKFROZEN", "QUICKIE", "QUICKISH", "QUICKLIME", "QUICKLY", "QUICKNESS", "QUICKSAND", "QUICKSET", "QUICKSILVER", "QUICKSNAP", "QUICKSTEP", "QUICKTEMPER", "QUICKTIME", "QUICKWIT", "QUICKY", "SAIDEST", "SAIDST", "SHOULDA", "SHOULDEST", "SHOULDST", "SHOULDN", "SUCHLIKE", "WOULDA", "WOULDEST", "WOULDST", "WOULDN", "AFTERNOONTEA", "BRAILLED", "BRAILLEWRIT", "BRAILLEY", "GREATAUNT", "GREATBATCH", "GREATCIRCLE", "GREATCOAT", "GREATEN", "GREATER", "GREATEST", "GREATGRANDAUNT", "GREATGRANDCHILD", "GREATGRANDCHILDREN", "GREATGRANDDAD", "GREATGRANDDAUGHT", "GREATGRANDFATHER", "GREATGRANDMA", "GREATGRANDMOTHER", "GREATGRANDNEPHEW", "GREATGRANDNIECE", "GREATGRANDPA", "GREATGRANDPARENT", "GREATGRANDSON", "GREATGRANDUNCLE", "GREATHEART", "GREATLY", "GREATNEPHEW", "GREATNESS", "GREATNIECE", "GREATSWORD", "GREATUNCLE", "TOGETHERNESS" };
        /// <summary>
        /// Prefixes that Fourth_TopTwoWord_Detract tries in array order, each paired by index with
        /// Words_4_TopTwoWord. For example, QK5 is paired with QUICKEN and GDY with GOODY.
        /// </summary>
        string[] Contraction_4_TopTwoWord = new string[] { "ABFAC", "ABTURN", "ACLY", "AFBATTL", "AFBR1KFA/", "AFBURN", "AFC>", "AFCLAP", "AFC(FEE", "AFDAMP", "AFD>K", "AFDECK", "AFD9N]", "AFFL[", "AFGAME", "AFGL[", "AFGU>D", "AFHAT*", "AFH\\R", "AFLIFE", "AFLI<T", "AFLIVE", "AFLUN*", "AFM>KET", "AFMAT*", "AFMA?", "AFMEET", "AFMID\"D", "AFMIDNI<T", "AFMO/", "AFPA9", "AF\"P", "AFPIECE", "AFPLAY", "AFSAL", "AFS*OOL", "AFS5SA;N", "AF%AV", "AF%OCK", "AF%[", "AFSUPP]", "AFTA/", "AFTAX", "AFTEA", "AF!AT]", "AF!ATRE", "AF?\"\\", "AF\"T", "AFTREAT", "AF^W", "AF\"W", "AF_W", "2FH&", "2HH&", "2LDECK", "2LGR.D", "2LM5;N", "2NDECK", "2NGR.D", "2TDECK", "2T\"T", "2T:ILE", "BLFI%", "BLFOLD", "BLLY", "BLMAN", "BLM5", "BL;S", "BLSID", "BLSI<T", "BL/ORIES", "BL/ORY", "BLWORM", "CDA", "CDE/", "CD/", "CDN", "F/AID", "F/BORN", "F/CLASS", "F/\"D", "F/FRUIT", "F/G5]A;N", "F/H&", "F/L+", "F/LY", "F/;S", "F/NI<T", "F/RAT", "F//R+", "FRS", "FR.S", "FRLI", "FRLY", "FRS", "FR%IP", "GDAFN", "GDBY", "GD\"D", "GD]", "GDE/", "GDEV5+", "GDFELL[", "GDHE>T", "GDHUMOR", "GDHUM\\R", "GDIE", "GDI%", "GDLI", "GDLOOK", "GDLY", "GDMAN", "GDM5", "GDMORN+", "GDNATUR", "GD;S", "GDNI<T", "GDSIZ", "GDTEMP", "GD\"T", "GDUN", "GDWIFE", "GDWILL", "GDY", "GDWIVES", "GDYE>", "HMBO", "HMBOES", "HMS", "LRBOMB", "LRBOX", "LRBODIES", "LRBODY", "LR$", "LR]", "LR=M", "LRHEAD", "LR+", "LRMAN", "LRM5", "LROP5]", "LRP]FECT", "LRPRESS", "LRQUAL;Y", "LRS", "LRSPAC", "LRTEXT", "LLD", "LLNECK", "LL;S", "LL/", "M*LY", "M*;S", "M/A", "M/>D", "M/I]", "M/IE/", "M/ILY", "M/I;S", "M/Y", "QKDRAW", "QK5", "QK]", "QKE/", "QKFIR", "QKFIR+", "QKFREEZ", "QKFROZ5", "QKIE", "QKI%", "QKLIME", "QKLY", "QK;S", "QKS&", "QKSET", "QKSILV]", "QKSNAP", "QK/EP", "QKTEMP]", "QK\"T", "QKWIT", "QKY", "SDE/", "SD/", "%DA", "%DE/", "%D/", "%DN", "S*LIKE", "WDA", "WDE/", "WD/", "WDN", "AFNTEA", "BRLD", "BRLWRIT", "BRLY", "GRTAUNT", "GRTBAT*", "GRTCIRCLE", "GRTCOAT", "GRT5", "GRT]", "GRTE/", "GRTGR&AUNT", "GRTGR&*ILD", "GRTGR&*N", "GRTGR&DAD", "GRTGR&DAU<T", "GRTGR&\"F", "GRTGR&MA", "GRTGR&\"M", "GRTGR&NEPHEW", "GRTGR&NIECE", "GRTGR&PA", "GRTGR&P>5T", "GRTGR&SON", "GRTGR&UNCLE", "GRTHE>T", "GRTLY", "GRTNEPHEW", "GRT;S", "GRTNIECE", "GRTS^W", "GRTUNCLE", "TGR;S" };
        List<string> EngWords_4_LastTwoWords = new List<string>();
        string[] Words_4_LastTwoWords = new string[] { "EASTABOUT", "GADABOUT", "HEREABOUT", "KNOCKABOUT", "LAYABOUT", "NORTHABOUT", "RIGHTABOUT", "ROUNDABOUT", "ROUSTABOUT", "RUNABOUT", "WALKABOUT", "WESTABOUT", "WHEREABOUT", "HEREINABOUT", "UNACCORDING", "HEREAFTER", "HEREINAFTER", "MORNINGAFTER", "THEREAFTER", "THEREINAFTER", "WHEREAFTER", "WHEREINAFTER", "HEREAGAIN", "HEREINAGAIN", "THEREAGAIN", "THEREINAGAIN", "WHEREAGAIN", "WHEREINAGAIN", "HEREAGAINST", "THEREAGAINST", "WHEREAGAINST", "COLORBLIND", "COLOURBLIND", "DEAFBLIND", "PURBLIND", "SNOWBLIND", "UNBLIND", "BRAINCHILDREN", "FOSTERCHILDREN", "GODCHILDREN", "GRANDCHILDREN", "GREATGRANDCHILDREN", "LOVECHILDREN", "SCHOOLCHILDREN", "STEPCHILDREN", "FEETFIRST", "HEADFIRST", "TAILFIRST", "BOYFRIEND", "DEFRIEND", "GALFRIEND", "GENTLEMANFRIEND", "GENTLEMENFRIEND", "GIRLFRIEND", "GUYFRIEND", "LADYFRIEND", "LADiesFRIEND", "MANFRIEND", "MENFRIEND", "PENFRIEND", "SCHOOLFRIEND", "UNFRIEND", "WOMANFRIEND", "WOMENFRIEND", "FEELGOOD", "SCATTERGOOD", "SUPERGOOD", "BLOODLETTER", "CHAINLETTER", "HATELETTER", "LOVELETTER", "NEWSLETTER", "RELETTER", "UNLETTER", "FORAMUCH", "INASMUCH", "INSOMUCH", "OVERMUCH", "HIGHLYPAID", "ILLPAID", "LOWLYPAID", "OVERPAID", "POORLYPAID", "POSTPAID", "PREPAID", "REPAID", "UNDERPAID", "UNPAID", "WELLPAID", "DOUBLEQUICK", "SUPERQUICK", "UNQUICK", "AFORESAID", "FORESAID", "GAINSAID", "MISSAID", "NONESUCH", "NONSUCH", "SOMESUCH", "TWOULD" };
        /// <summary>
        /// Prefixes for Fourth_LastTwoWord_Detract, paired by index with Words_4_LastTwoWords: UNAC
        /// gives UNACCORDING and RUNAB gives RUNABOUT.
        /// </summary>
        string[] Contractions_4_LastTwoWords = new string[] { "EA/AB", "GADAB", "\"HAB", "KNOCKAB", "LAYAB", "NOR?AB", "\"RAB", "R.DAB", "R\\/AB", "RUNAB", "WALKAB", "WE/AB", "\":AB", "\"H9AB", "UNAC", "\"HAF", "\"H9AF", "MORN+AF", "\"!AF", "\"!9AF", "\":AF", "\":9AF", "\"HAG", "\"H9AG", "\"!AG", "\"!9AG", "\":AG", "\":9AG", "\"HAG/", "\"!AG/", "\":AG/", "COLORBL", "COL\\RBL", "D1FBL", "PURBL", "SN[BL", "UNBL", "BRA9*N", "FO/]*N", "GOD*N", "GR&*N", "GRTGR&*N", "LOVE*N", "S*OOL*N", "/EP*N", "FEETF/", "HEADF/", "TAILF/", "BOYFR", "DEFR", "GALFR", "G5TLEMANFR", "G5TLEM5FR", "GIRLFR", "GUYFR", "LADYFR", "LADIESFR", "MANFR", "M5FR", "P5FR", "S*OOLFR", "UNFR", "WOMANFR", "WOM5FR", "FEELGD", "SCATT]GD", "SUP]GD", "BLOODLR", "*A9LR", "HATELR", "LOVELR", "NEWSLR", "RELR", "UNLR", "=AM*", "9ASM*", "9SOM*", "OV]M*", "HI<LYPD", "ILLPD", "L[LYPD", "OV]PD", "POORLYPD", "PO/PD", "PREPD", "REPD", "\"UPD", "UNPD", "WELLPD", "D\\BLEQK", "SUP]QK", "UNQK", "A=ESD", "=ESD", "GA9SD", "MISSD", "N\"OS*", "NONS*", "\"SS*", "TWD"  };
        /// <summary>
        /// Exact whole tokens for Fifth_CompletelyDetract, for example ALM gives ALMOST. IMM and
        /// IMMLY can both be listed because matching is by equality and not by prefix.
        /// </summary>
        List<string> Contractions_5_TopThree = new List<string>() { "ACR", "ALM", "ALR", "ALW", "AL?", "ALT", "IMM", "IMMLY", "NEC", "NEI", "P]H" };
        List<string> EngWords_5_TopThree = new List<string>();
        List<string> Words_5_TopThree = new List<string>() { "across", "almost", "already", "always", "although", "altogether", "immediate", "immediately", "necessary", "neither", "perhaps" };
        /// <summary>
        /// Exact tokens for the self and selves words, for example MYF gives MYSELF.
        /// </summary>
        List<string> Contractions_5_Self = new List<string>() { "MYF", "YRF", "HMF", "H]F", "XF", "\"OF", "?YF", "\\RVS", "YRVS", "!MVS" };
        List<string> EngWords_5_Self = new List<string>();
        string[] Words_5_Self = new string[] { "MYSELF", "YOURSELF", "HIMSELF", "HERSELF", "ITSELF", "ONESELF", "THYSELF", "OURSELVES", "YOURSELVES", "THEMSELVES" };
        /// <summary>
        /// Exact tokens whose inflected forms are listed one by one, for example RCVG gives
        /// RECEIVING, at index 19 in both tables.
        /// </summary>
        List<string> Contractions_5_Eing = new List<string>() { "3CV", "3CVD", "3CVS", "3CVG", "DCV", "DCVD", "DCVS", "DCVG", "DCL", "DCLD", "DCLS", "DCLG", "P]CV", "P]CVD", "P]CVS", "P]CVG", "RCV", "RCVD", "RCVS", "RCVG", "RJC", "RJCD", "RJCS", "RJCG" };
        List<string> EngWords_5_Eing = new List<string>();
        string[] Words_5_Eing = new string[] { "CONCEIVE", "CONCEIVED", "CONCEIVES", "CONCEIVING", "DECEIVE", "DECEIVED", "DECEIVES", "DECEIVING", "DECLARE", "DECLARED", "DECLARES", "DECLARING", "PERCEIVE", "PERCEIVED", "PERCEIVES", "PERCEIVING", "RECEIVE", "RECEIVED", "RECEIVES", "RECEIVING", "REJOICE", "REJOiCED", "REJOICES", "REJOICING" };
        /// <summary>
        /// Holds the English words that the constructor turns into EngWords_5_TopThreeWords.
        /// Words_5_TopThreeWords, below, holds the braille prefixes that are matched, and index i
        /// of each array pairs with index i of the other (33 entries each).
        /// </summary>
        string[] Contractions_5_TopThreeWords = new string[] { "READACROSS", "ABOVEBOARD", "ABOVEGROUND", "ABOVEMENTION", "IMMEDIATELY", "IMMEDIATENESS", "UNNECESSARY", "PERHAPSES", "YOURSELFER", "PERCEIVE", "PERCEIVING", "RECEIVE", "RECEIVING", "UNDECEIVE", "UNDECEIVING", "DECLARE", "DECLARING", "UNDECLARE", "UNDECLARING", "APPERCEIVE", "APPERCEIVING", "MISPERCEIVE", "MISPERCEIVING", "UNPERCEIVE", "UNPERCEIVING", "UNRECEIVE", "UNRECEIVING", "PRECEIVE", "PRECEIVING", "REJOICE", "REJOICING", "UNREJOICE", "UNREJOICING" };
        List<string> EngWords_5_TopThreeWords = new List<string>();
        string[] Words_5_TopThreeWords = new string[] { "READACR", "ABVBO>D", "ABVGR.D", "ABVM5;N", "IMMLY", "IMM;S", "UNNEC", "P]HES", "YRF]", "P]CV", "P]CVG", "RCV", "RCVG", "UNDCV", "UNDCVG", "DCL", "DCLG", "UNDCL", "UNDCLG", "APP]CV", "APP]CVG", "MISP]CV", "MISP]CVG", "UNP]CV", "UNP]CVG", "UNRCV", "UNRCVG", "PRCV", "PRCVG", "RJC", "RJCG", "UNRJC", "UNRJCG" };
        /// <summary>
        /// One-character whole tokens for Sixth_Detract: 2 gives BE, 7 gives WERE, 8 gives HIS, 0
        /// gives WAS, 5 gives ENOUGH and 9 gives IN.
        /// </summary>
        string Contractions_6_Lower_s = "278059";
        List<string> EngWords_6_Lower = new List<string>();
        string[] Words_6_Lower = new string[] { "BE", "WERE", "HIS", "WAS", "ENOUGH", "IN" };
        /// <summary>
        /// Seventh_Detract uses these only at the first counted position of a token: 2 gives BE, 3
        /// gives CON and 4 gives DIS.
        /// </summary>
        string Contractions_7_TopLower_s = "234";
        List<string> EngWords_7_TopLower = new List<string>();
        string[] Words_7_TopLower = new string[] { "BE", "CON", "DIS" };
        /// <summary>
        /// Seventh_Detract uses these at later positions, except the last: 1 gives EA, 2 gives BB,
        /// 3 gives CC, 6 gives FF and 7 gives GG.
        /// </summary>
        string Contractions_7_InnerLower = "12367";
        List<string> EngWords_7_InnerLower = new List<string>();
        string[] Words_7_InnerLower = new string[] { "EA", "BB", "CC", "FF", "GG" };
        /// <summary>
        /// These are checked only when contraction_mode is 7, and before Contraction_4_TopTwoWord,
        /// for example LRH1D gives LETTERHEAD.
        /// </summary>
        string[] Contractions_7_4_Words = new string[] { "AFBR1KFA/", "AFTR1T", "LRH1D", "H1DF/" };
        List<string> EngWords_7_4_Words = new List<string>();
        string[] Words_7_4_Words = new string[] { "AFTERBREAKFAST", "AFTERTREAT", "LETTERHEAD", "HEADFIRST" };
        /// <summary>
        /// Checked only in mode 7, and before Words_5_TopThreeWords: R1DACR gives READACROSS.
        /// </summary>
        string[] Contractions_7_5_Words = new string[] { "R1DACR" };
        List<string> EngWords_7_5_Words = new List<string>();
        string[] Words_7_5_Words = new string[] { "READACROSS" };
        /// <summary>
        /// The expansion of '+' in Third_NotTop_Detract. The constructor wraps it in U_O and U_C
        /// only when unl is true.
        /// </summary>
        string Word_Ing = "ING";
        /// <summary>
        /// Each GradeIIToIInUEB call overwrites this field. Fourth_TopTwoWord_Detract and
        /// Fifth_TopThreeWord_Detract read it rather than the mode argument of Detract, so a direct
        /// call to the public Detract still uses the mode of the last GradeIIToIInUEB call, which
        /// is 7 before any call.
        /// </summary>
        int contraction_mode = 7;
        /// <summary>
        /// The character set for IsUEBUnderString. A piece made only of these characters, with '^'
        /// allowed only before 8 or 0, is tagged 'l'.
        /// </summary>
        string UEBUnderChars = "1234567890,;'\"^";
        /// <summary>
        /// PreParse_JpnSigns cuts out any run matching this before any other split. Such a run is
        /// tagged 'j' and copied unchanged, so later splitting never breaks it apart.
        /// </summary>
        Regex JpnSigns = new Regex("((7#[A-J]{1,3}4{0,1}7|#[A-J]{1,3}4{0,1}|7[;,]{1,2}[A-Z]{1,3}4{0,1}7|[;,]{1,2}[A-Z]{1,3}4{0,1}|7[A-Z\\*<%\\$\\[:\\\\\\?\\]]{1}4{0,1}7)(;--|_X{2,}L)|--2)");
        /// <summary>
        /// Matches a whitespace run, a comma-hyphen pair with an optional double quote in front, or
        /// a single hyphen. Every alternative consumes at least one character, so the parse loop
        /// always moves forward.
        /// </summary>
        Regex FirstUEB = new Regex("(?:\\s+|\"?,-|(?=[^\\.@\"])-)");
        /// <summary>
        /// Matches an 8 or 0 with an optional ^, double quote, comma or ; in front, a two-character
        /// sign ending in &lt; or &gt;, a # followed by number characters, or an apostrophe with an
        /// optional prefix. Each alternative consumes at least one character.
        /// </summary>
        Regex SecondUEB = new Regex("(?:[\\^\",;]?[80]|[@\\._\"][<>]|#[A-J14/(\"7)]+|[@\\^\\.,;]?')");
        /// <summary>
        /// Anchored at the start of the piece. It matches either one or more pairs of '.', '^', '_'
        /// or '@' followed by 1, 2 or 7, with an optional comma after them, or a run of commas.
        /// </summary>
        Regex UEBShotaiShijiFu = new Regex("^(([\\.\\^_@][127])+,?|,+)");
        /// <summary>
        /// Matches a run of 1, 2, 3, 4 or 6 at the very end of the piece.
        /// </summary>
        Regex UEBKutouFu = new Regex("[12346]+$");
        /// <summary>
        /// When the constructor's unl is true, markers are put around every expanded word: a
        /// backspace character followed by o for U_O, or by c for U_C.
        /// </summary>
        string U_O = "\b" + "o";
        string U_C = "\b" + "c";

        /// <summary>
        /// Builds every EngWords_* list from its word table in upper case, so index i still pairs
        /// with contraction i. With unl true each word becomes U_O + word + U_C. With unl false the
        /// bare word is used and Word_Ing stays ING.
        /// </summary>
        public CTranslateGradeIItoGradeIinUEB(bool unl = true)
        {
            if (unl)
            {
                EngWords_1.AddRange(Words_1.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_2_5.AddRange(Words_2_5.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_2_45.AddRange(Words_2_45.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_2_456.AddRange(Words_2_456.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_3_Any.AddRange(Words_3_Any.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_4_TopTwo.AddRange(Words_4_Toptwo.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_4_Frame.AddRange(Words_4_Frame.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_5_TopThree.AddRange(Words_5_TopThree.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_3_NotTop46.AddRange(Words_3_NotTop46.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_3_NotTop56.AddRange(Words_3_NotTop56.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_4_TopTwoWord.AddRange(Words_4_TopTwoWord.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_4_LastTwoWords.AddRange(Words_4_LastTwoWords.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_5_Self.AddRange(Words_5_Self.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_5_Eing.AddRange(Words_5_Eing.Select(s => U_O + s.ToUpper() + U_C));
                // The English words for this list come from Contractions_5_TopThreeWords, while
                // the braille side is Words_5_TopThreeWords.
                EngWords_5_TopThreeWords.AddRange(Contractions_5_TopThreeWords.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_6_Lower.AddRange(Words_6_Lower.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_7_TopLower.AddRange(Words_7_TopLower.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_7_InnerLower.AddRange(Words_7_InnerLower.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_7_4_Words.AddRange(Words_7_4_Words.Select(s => U_O + s.ToUpper() + U_C));
                EngWords_7_5_Words.AddRange(Words_7_5_Words.Select(s => U_O + s.ToUpper() + U_C));
                Word_Ing = U_O + "ING" + U_C;
            }
            else
            {
                EngWords_1.AddRange(Words_1.Select(s =>s.ToUpper()));
                EngWords_2_5.AddRange(Words_2_5.Select(s => s.ToUpper()));
                EngWords_2_45.AddRange(Words_2_45.Select(s => s.ToUpper()));
                EngWords_2_456.AddRange(Words_2_456.Select(s => s.ToUpper()));
                EngWords_3_Any.AddRange(Words_3_Any.Select(s => s.ToUpper()));
                EngWords_4_TopTwo.AddRange(Words_4_Toptwo.Select(s => s.ToUpper()));
                EngWords_4_Frame.AddRange(Words_4_Frame.Select(s => s.ToUpper()));
                EngWords_5_TopThree.AddRange(Words_5_TopThree.Select(s => s.ToUpper()));
                EngWords_3_NotTop46.AddRange(Words_3_NotTop46.Select(s => s.ToUpper()));
                EngWords_3_NotTop56.AddRange(Words_3_NotTop56.Select(s => s.ToUpper()));
                EngWords_4_TopTwoWord.AddRange(Words_4_TopTwoWord.Select(s => s.ToUpper()));
                EngWords_4_LastTwoWords.AddRange(Words_4_LastTwoWords.Select(s => s.ToUpper()));
                EngWords_5_Self.AddRange(Words_5_Self.Select(s => s.ToUpper()));
                EngWords_5_Eing.AddRange(Words_5_Eing.Select(s => s.ToUpper()));
                EngWords_5_TopThreeWords.AddRange(Contractions_5_TopThreeWords.Select(s => s.ToUpper()));
                EngWords_6_Lower.AddRange(Words_6_Lower.Select(s => s.ToUpper()));
                EngWords_7_TopLower.AddRange(Words_7_TopLower.Select(s => s.ToUpper()));
                EngWords_7_InnerLower.AddRange(Words_7_InnerLower.Select(s => s.ToUpper()));
                EngWords_7_4_Words.AddRange(Words_7_4_Words.Select(s => s.ToUpper()));
                EngWords_7_5_Words.AddRange(Words_7_5_Words.Select(s => s.ToUpper()));
            }
        }

        /// <summary>
        /// A mode outside 1 to 7 becomes 7 and is stored before any lookup. Tokens are visited with
        /// a three-token window: l is the previous token (empty for the first), r is the current
        /// one, and rr is the next (empty for the last). ToGradeI therefore sees a '\0' tag at
        /// either end. A null or empty input yields no tokens and returns an empty string.
        /// </summary>
        public string GradeIIToIInUEB(string s, int mode)
        {
            if (mode < 1 || mode > 7)
            {
                mode = 7;
            }
            // The mode is stored on the instance, not only passed along, because the mode-7-only
            // prefix lists are checked through this field.
            contraction_mode = mode;
            List<char> cl = new List<char>();
            string l = string.Empty;
            string r = string.Empty;
            string rr = string.Empty;
            List<string> sl = ParseForUEBGradeI(s);
            int cnt = sl.Count() - 1;
            foreach (var xw in sl.Select((t, i) => new { t, i }))
            {
                // Shift the window: the token converted in the last step becomes the left
                // neighbour.
                l = r;
                r = xw.t;
                if (xw.i < cnt)
                {
                    rr = sl[xw.i + 1];
                }
                else
                {
                    rr = string.Empty;
                }
                // ToGradeI returns only the converted characters of r. l and rr supply context and
                // are converted on their own turns.
                cl.AddRange(ToGradeI(l, r, rr));
            }
            return new string(cl.ToArray());
        }

        /// <summary>
        /// Returns the tokens, each with a one-character tag in front. The JpnSigns pass runs
        /// first, then the remaining 'e' pieces are cut at spaces and hyphens. Every piece still
        /// tagged 'e' after that is cut again by SecondParse_Bracket, while 'b', 'j' and 's' tokens
        /// are final.
        /// </summary>
        public List<string> ParseForUEBGradeI(string s)
        {
            List<string> jpr = new List<string>();
            if (string.IsNullOrEmpty(s)) return jpr;
            List<string> ssl = PreParse_JpnSigns(s);
            foreach (string ss in ssl)
            {
                // PreParse_JpnSigns yields only 'j' and 'e' tags.
                if (ss.FirstOrDefault() == 'j')
                {
                    jpr.Add(ss);
                }
                else
                {
                    // Strip the 'e' tag before splitting, because FirstParse_SpacesAndBoundary
                    // adds new tags.
                    jpr.AddRange(FirstParse_SpacesAndBoundary(new string(ss.Skip(1).ToArray())));
                }
            }
            List<string> ubl = new List<string>();
            foreach (string s1 in jpr)
            {
                switch (s1.FirstOrDefault())
                {
                    case 'b':
                    case 'j':
                    case 's':
                        ubl.Add(s1);
                        break;
                    // Only 'e' pieces get here. Their tag is stripped, and SecondParse_Bracket
                    // returns tags such as '1', 'l', 'o', 'c', '8', '0', 'p', 'f', 't' or 'e'.
                    default:
                        ubl.AddRange(SecondParse_Bracket(new string(s1.Skip(1).ToArray())));
                        break;
                }
            }
            return ubl;
        }

        /// <summary>
        /// Converts token sm. For the neighbours sl and sr only the tag is read, except in the 8/0
        /// and 'l' cases, which also inspect the left token's text. Most tags are copied without
        /// their tag character.
        /// </summary>
        private List<char> ToGradeI(string sl, string sm, string sr)
        {
            List<char> cl = new List<char>();
            var fl = sl.FirstOrDefault();
            var fm = sm.FirstOrDefault();
            var fr = sr.FirstOrDefault();
            switch (fm)
            {
                case 'b':
                case 'c':
                case 'f':
                case 'j':
                case 'n':
                case 'o':
                case 'p':
                case 's':
                case 't':
                case '1':
                    cl.AddRange(sm.Skip(1));
                    break;
                // Text right after a 'p' or 'n' token, such as letters following a number or
                // apostrophe sign, gets DetractPartially. Any other text gets the full Detract
                // cascade.
                case 'e':
                    if (fl=='p'|| fl == 'n')
                    {
                        cl.AddRange(DetractPartially(sm.Skip(1).ToList(), contraction_mode));
                    }
                    else
                    {
                        cl.AddRange(Detract(sm.Skip(1).ToList(), contraction_mode));
                    }
                    break;
                // A lone 8 or 0 sign is expanded only when it stands as a word. The left tag must
                // be none, 's', 'l', 'f', 'o' or 'c', the right tag none, 's', 'o' or 'c', and a
                // left 'l' token may hold only commas. Example: " ,8 " gives s, 8 (text ,8) and s,
                // so the comma is kept and Detract on 8 yields HIS in modes 6 and 7, while in
                // modes 1 to 5 the 8 comes back unchanged.
                case '0':
                case '8':
                    if (!(fl == 's' || fl == 'l' || fl == 'f' || fl == '\0' || fl == 'o' || fl == 'c'))
                    {
                        cl.AddRange(sm.Skip(1));
                    }
                    else if(!(fr == 's' || fr == '\0' || fr == 'o' || fr == 'c'))
                    {
                        cl.AddRange(sm.Skip(1));
                    }
                    else
                    {
                        // If a left 'l' token has anything besides commas after its tag, the sign
                        // is copied instead.
                        if (fl == 'l' && sl.Skip(1).SkipWhile(d => d == ',').FirstOrDefault() != '\0')
                        {
                            cl.AddRange(sm.Skip(1));
                        }
                        else
                        {
                            // Leading commas are copied as they are, and only the rest goes to
                            // Detract.
                            cl.AddRange(sm.Skip(1).TakeWhile(d => d == ','));
                            cl.AddRange(Detract(sm.Skip(1).SkipWhile(d => d == ',').ToList(), contraction_mode));
                        }
                    }
                    break;
                case 'l':
                    // The first non-comma character of an under-string decides the case. A 2, 5,
                    // 7, 8, 9 or 0 may be expanded, and anything else is copied.
                    var fmc = sm.Skip(1).SkipWhile(d => d == ',').FirstOrDefault();
                    switch (fmc)
                    {
                        case '2':
                        case '5':
                        case '7':
                        case '8':
                        case '9':
                        case '0':
                            // Between word boundaries the token is expanded like a word. For
                            // example, a 7 between spaces gives WERE in modes 6 and 7 through
                            // Sixth_Detract.
                            if ((fl == 's' || fl == 'o'|| fl == 'c' || fl == 'f' || fl == '\0') && (fr == 's' || fr == 'c' || fr == 'o' || fr == '\0'))
                            {
                                cl.AddRange(sm.Skip(1).TakeWhile(d => d == ','));
                                cl.AddRange(Detract(sm.Skip(1).SkipWhile(d => d == ',').ToList(), contraction_mode));
                                break;
                            }
                            // A 5 or 9 after a non-space token is still expanded when the left
                            // token's text is not an under-string. That text is taken after the
                            // left token's last space, or after its tag if it has no space. In
                            // ".>9'" the 9 lies between a 'c' token and a 'p' token, and ".>"
                            // fails the test, so the 9 becomes IN in modes 3 to 7.
                            if (fmc == '5' || fmc == '9')
                            {
                                if (fl != 's' && fl != '\0')
                                {
                                    var ho = sl.LastIndexOf(' ');
                                    ho = ho < 0 ? 1 : ho + 1;
                                    if (!IsUEBUnderString(new string(sl.Skip(ho).ToArray())))
                                    {
                                        cl.AddRange(sm.Skip(1).TakeWhile(d => d == ','));
                                        cl.AddRange(Detract(sm.Skip(1).SkipWhile(d => d == ',').ToList(), contraction_mode));
                                        break;
                                    }
                                }
                            }
                            // Otherwise the under-string is copied without its tag.
                            cl.AddRange(sm.Skip(1));
                            break;
                        default:
                            cl.AddRange(sm.Skip(1));
                            break;
                    }
                    break;
                default:
                    // A tag that matches none of the cases above is copied together with its tag
                    // character.
                    cl.AddRange(sm);
                    break;
            }
            return cl;
        }

        /// <summary>
        /// Returns true when every character is in UEBUnderChars, except that a '^' before the last
        /// position must be followed by 8 or 0. For example, "^8," passes, "^2" fails and a
        /// trailing '^' passes. An empty string has nothing to reject and returns true.
        /// </summary>
        private bool IsUEBUnderString(string s)
        {
            foreach (var ich in s.Select((c, i) => new { c, i }))
            {
                if (ich.c == '^' && ich.i < s.Length - 1)
                {
                    if (s[ich.i + 1] == '8' || s[ich.i + 1] == '0')
                    {
                        continue;
                    }
                    return false;
                }
                if (UEBUnderChars.IndexOf(ich.c) < 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Cuts s into alternating pieces: text before each JpnSigns match tagged 'e', the match
        /// itself tagged 'j', and any tail after the last match tagged 'e'. Each pass searches the
        /// remaining substring, so match offsets are relative to it.
        /// </summary>
        private List<string> PreParse_JpnSigns(string s)
        {
            List<string> cxl = new List<string>();
            if (string.IsNullOrEmpty(s)) return cxl;
            var ss = s;
            do
            {
                List<char> ccl = new List<char>();
                Match m = JpnSigns.Match(ss);
                if (!m.Success)
                {
                    ccl.Add('e');
                    ccl.AddRange(ss);
                    cxl.Add(new string(ccl.ToArray()));
                    break;
                }
                if (m.Index > 0)
                {
                    ccl.Add('e');
                    ccl.AddRange(ss.Take(m.Index));
                    cxl.Add(new string(ccl.ToArray()));
                    ccl = new List<char>();
                }
                ccl.Add('j');
                ccl.AddRange(m.Value);
                cxl.Add(new string(ccl.ToArray()));
                // The loop stops once nothing is left, so a string ending in a match adds no empty
                // 'e' piece.
                var o = m.Index + m.Value.Length;
                if (o > ss.Length)
                {
                    break;
                }
                ss = ss.Substring(o);
            } while (ss.Length > 0);
            return cxl;
        }

        /// <summary>
        /// Uses the same cutting scheme with FirstUEB. Text pieces are tagged 'e', and separators
        /// are tagged 'b' when they end in a hyphen and 's' otherwise. For example, "AB CD" gives
        /// eAB, then 's' followed by the space, then eCD.
        /// </summary>
        private List<string> FirstParse_SpacesAndBoundary(string s)
        {
            List<string> cxl = new List<string>();
            if (string.IsNullOrEmpty(s)) return cxl;
            var ss = s;
            do
            {
                List<char> ccl = new List<char>();
                Match m = FirstUEB.Match(ss);
                if (!m.Success)
                {
                    ccl.Add('e');
                    ccl.AddRange(ss);
                    cxl.Add(new string(ccl.ToArray()));
                    break;
                }
                if (m.Index > 0)
                {
                    ccl.Add('e');
                    ccl.AddRange(ss.Take(m.Index));
                    cxl.Add(new string(ccl.ToArray()));
                    ccl = new List<char>();
                }
                if (m.Value.LastOrDefault() == '-')
                {
                    ccl.Add('b');
                }
                else
                {
                    ccl.Add('s');
                }
                ccl.AddRange(m.Value);
                cxl.Add(new string(ccl.ToArray()));
                var o = m.Index + m.Value.Length;
                if (o > ss.Length)
                {
                    break;
                }
                ss = ss.Substring(o);
            } while (ss.Length > 0);
            return cxl;
        }

        /// <summary>
        /// Cuts an 'e' piece at SecondUEB matches. Text between matches is tagged '1' if it starts
        /// with ';', 'l' if IsUEBUnderString holds, and otherwise goes to ThirdParse_ShijiKutoFu.
        /// The ';' test comes first because ';' is also an under character.
        /// </summary>
        private List<string> SecondParse_Bracket(string s)
        {
            List<string> cxl = new List<string>();
            if (string.IsNullOrEmpty(s)) return cxl;
            var ss = s;
            do
            {
                List<char> ccl = new List<char>();
                Match m = SecondUEB.Match(ss);
                if (!m.Success)
                {
                    // With no further match, the rest of the piece is classified once and the loop
                    // ends.
                    if (ss.FirstOrDefault() == ';')
                    {
                        ccl.Add('1');
                        ccl.AddRange(ss);
                        cxl.Add(new string(ccl.ToArray()));
                        break;
                    }
                    if (IsUEBUnderString(ss))
                    {
                        ccl.Add('l');
                        ccl.AddRange(ss);
                        cxl.Add(new string(ccl.ToArray()));
                        break;
                    }
                    cxl.AddRange(ThirdParse_ShijiKutoFu(ss));
                    break;
                }
                if (m.Index > 0)
                {
                    string sp = new string(ss.Take(m.Index).ToArray());
                    if (sp.FirstOrDefault() == ';')
                    {
                        ccl.Add('1');
                        ccl.AddRange(sp);
                        cxl.Add(new string(ccl.ToArray()));
                        ccl = new List<char>();
                    }
                    else if (IsUEBUnderString(sp))
                    {
                        ccl.Add('l');
                        ccl.AddRange(sp);
                        cxl.Add(new string(ccl.ToArray()));
                        ccl = new List<char>();
                    }
                    else
                    {
                        cxl.AddRange(ThirdParse_ShijiKutoFu(sp));
                    }
                }
                // A match is tagged by its last character: < gives 'o', > gives 'c', and 8 and 0
                // keep themselves. Number runs and apostrophe signs fall to 'p', which later makes
                // the following text use DetractPartially.
                switch (m.Value.LastOrDefault())
                {
                    case '<':
                        ccl.Add('o');
                        break;
                    case '>':
                        ccl.Add('c');
                        break;
                    case '8':
                        ccl.Add('8');
                        break;
                    case '0':
                        ccl.Add('0');
                        break;
                    case '#':
                        ccl.Add('n');
                        break;
                    default:
                        ccl.Add('p');
                        break;
                }
                ccl.AddRange(m.Value);
                cxl.Add(new string(ccl.ToArray()));
                var o = m.Index + m.Value.Length;
                if (o > ss.Length)
                {
                    break;
                }
                ss = ss.Substring(o);
            } while (ss.Length > 0);
            return cxl;
        }

        /// <summary>
        /// Splits a piece into up to three tokens: a leading indicator run tagged 'f', the middle
        /// text, and a trailing run of 1, 2, 3, 4 or 6 tagged 't'. The middle is tagged '1', 'l' or
        /// 'e' by the same tests SecondParse_Bracket uses. For example, ",,HOUSE4" gives f with
        /// ",,", then eHOUSE, then t with "4".
        /// </summary>
        private List<string> ThirdParse_ShijiKutoFu(string s)
        {
            List<string> cxl = new List<string>();
            if (string.IsNullOrEmpty(s)) return cxl;
            var ss = s;
            List<char> ccl = new List<char>();
            Match m = UEBShotaiShijiFu.Match(ss);
            if (m.Success)
            {
                if(m.Index > 0)
                {
                    string sp = new string(ss.Take(m.Index).ToArray());
                    if (sp.FirstOrDefault() == ';')
                    {
                        ccl.Add('1');
                        ccl.AddRange(sp);
                    }
                    else if (IsUEBUnderString(sp))
                    {
                        ccl.Add('l');
                        ccl.AddRange(sp);
                    }
                    else
                    {
                        ccl.Add('e');
                        ccl.AddRange(sp);
                    }
                    cxl.Add(new string(ccl.ToArray()));
                    ccl = new List<char>();
                }
                ccl.Add('f');
                ccl.AddRange(m.Value);
                cxl.Add(new string(ccl.ToArray()));
                ccl = new List<char>();

                var o = m.Index + m.Value.Length;
                // Continue with what follows the indicator. If nothing is left, only the 'f' token
                // is returned.
                ss = new string(ss.Skip(o).ToArray());
                if(string.IsNullOrEmpty(ss))
                {
                    return cxl;
                }
            }
            m = UEBKutouFu.Match(ss);
            if (m.Success )
            {
                if (m.Index > 0)
                {
                    string sp = new string(ss.Take(m.Index).ToArray());
                    if (sp.FirstOrDefault() == ';')
                    {
                        ccl.Add('1');
                        ccl.AddRange(sp);
                    }
                    else if (IsUEBUnderString(sp))
                    {
                        ccl.Add('l');
                        ccl.AddRange(sp);
                    }
                    else
                    {
                        ccl.Add('e');
                        ccl.AddRange(sp);
                    }
                    cxl.Add(new string(ccl.ToArray()));
                    ccl = new List<char>();
                }
                ccl.Add('t');
                ccl.AddRange(m.Value);
                cxl.Add(new string(ccl.ToArray()));
            }
            else
            {
                ccl.Add('e');
                ccl.AddRange(ss);
                cxl.Add(new string(ccl.ToArray()));
            }
            return cxl;
        }

        /// <summary>
        /// The first non-empty result wins. Higher modes add passes in this order: First_Detract,
        /// Second_CompletelyDetract, Sixth_Detract, Fifth_Detract, Fourth_Detract, and finally the
        /// in-token passes Second_PartiallyDetract and Third_Detract. Mode 1 copies whatever
        /// First_Detract misses, and mode 2 falls back only to Second_Detract. Example: QK5S in
        /// mode 7 is caught by Fourth_Detract as QUICKENS, while mode 3 skips that pass and
        /// Third_Any_Detract gives QKENS.
        /// </summary>
        public List<char> Detract(List<char> lcw, int mode)
        {
            List<char> lc = new List<char>();
            switch (mode)
            {
                case 1:
                    if ((lc = First_Detract(lcw)).Count() <= 0)
                    {
                        lc.AddRange(lcw);
                    }
                    break;
                case 2:
                    if ((lc = First_Detract(lcw)).Count() <= 0)
                    {
                        lc = Second_Detract(lcw);
                    }
                    break;
                case 3:
                    if ((lc = First_Detract(lcw)).Count() <= 0)
                    {
                        if ((lc = Second_CompletelyDetract(lcw)).Count() <= 0)
                        {
                            lc = Third_Detract(Second_PartiallyDetract(lcw), true);
                        }
                    }
                    break;
                case 4:
                    if ((lc = First_Detract(lcw)).Count() <= 0)
                    {
                        if ((lc = Second_CompletelyDetract(lcw)).Count() <= 0)
                        {
                            if ((lc = Fourth_Detract(lcw)).Count() <= 0)
                            {
                                lc = Third_Detract(Second_PartiallyDetract(lcw), true);
                            }
                        }
                    }
                    break;
                case 5:
                    if ((lc = First_Detract(lcw)).Count() <= 0)
                    {
                        if ((lc = Second_CompletelyDetract(lcw)).Count() <= 0)
                        {
                            if ((lc = Fifth_Detract(lcw)).Count() <= 0)
                            {
                                if ((lc = Fourth_Detract(lcw)).Count() <= 0)
                                {
                                    lc = Third_Detract(Second_PartiallyDetract(lcw), true);
                                }
                            }
                        }
                    }
                    break;
                case 6:
                    if ((lc = First_Detract(lcw)).Count() <= 0)
                    {
                        if ((lc = Second_CompletelyDetract(lcw)).Count() <= 0)
                        {
                            if ((lc = Sixth_Detract(lcw)).Count() <= 0)
                            {
                                if ((lc = Fifth_Detract(lcw)).Count() <= 0)
                                {
                                    if ((lc = Fourth_Detract(lcw)).Count() <= 0)
                                    {
                                        lc = Third_Detract(Second_PartiallyDetract(lcw), true);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case 7:
                    if ((lc = First_Detract(lcw)).Count() <= 0)
                    {
                        if ((lc = Second_CompletelyDetract(lcw)).Count() <= 0)
                        {
                            if ((lc = Sixth_Detract(lcw)).Count() <= 0)
                            {
                                if ((lc = Fifth_Detract(lcw)).Count() <= 0)
                                {
                                    if ((lc = Fourth_Detract(lcw)).Count() <= 0)
                                    {
                                        // Only mode 7 adds Seventh_Detract, and only on this
                                        // fallback path, so whole-word results from the earlier
                                        // passes never go through it.
                                        lc = Seventh_Detract(Third_Detract(Second_PartiallyDetract(lcw), true));
                                    }
                                }
                            }
                        }
                    }
                    break;
                // Reached only when this public method is called directly with a mode outside 1 to
                // 7, and the token is then copied unchanged.
                default:
                    lc.AddRange(lcw);
                    break;
            }
            return lc;
        }

        /// <summary>
        /// In modes 3 to 7 only the in-token passes run, so the whole-token tables are never tried.
        /// In mode 2, Second_Detract still tries Second_CompletelyDetract first, and mode 1 copies
        /// the token.
        /// </summary>
        public List<char> DetractPartially(List<char> lcw, int mode)
        {
            List<char> lc = new List<char>();
            switch (mode)
            {
                case 1:
                    lc.AddRange(lcw);
                    break;
                case 2:
                    lc = Second_Detract(lcw);
                    break;
                case 3:
                case 4:
                case 5:
                case 6:
                    lc = Third_Detract(Second_PartiallyDetract(lcw), true);
                    break;
                case 7:
                    lc = Seventh_Detract(Third_Detract(Second_PartiallyDetract(lcw), true));
                    break;
                default:
                    lc.AddRange(lcw);
                    break;
            }
            return lc;
        }

        /// <summary>
        /// Only a one-character token qualifies. A longer or empty list, or an unmapped character,
        /// gives an empty list, which lets the cascade move on.
        /// </summary>
        private List<char> First_Detract(List<char> lcw)
        {
            List<char> lc = new List<char>();
            if (lcw.Count() != 1) return lc;
            var i = Contractions_1s.IndexOf(lcw.FirstOrDefault());
            if (i >= 0)
            {
                lc.AddRange(EngWords_1[i]);
            }
            return lc;
        }

        /// <summary>
        /// Only an exact two-character token, made of a '"', '^' or '_' prefix and a mapped second
        /// character, expands, so _W gives WORLD. Any other shape returns an empty list.
        /// </summary>
        private List<char> Second_CompletelyDetract(List<char> lcw)
        {
            List<char> lc = new List<char>();
            if (lcw.Count() != 2) return lc;
            var i = 0;
            var c = lcw.Skip(1).FirstOrDefault();
            switch (lcw.FirstOrDefault())
            {
                case '"':
                    if ((i = Contractions_2_5s.IndexOf(c)) >= 0)
                    {
                        lc.AddRange(EngWords_2_5[i]);
                    }
                    break;
                case '^':
                    if ((i = Contractions_2_45s.IndexOf(c)) >= 0)
                    {
                        lc.AddRange(EngWords_2_45[i]);
                    }
                    break;
                case '_':
                    if ((i = Contractions_2_456s.IndexOf(c)) >= 0)
                    {
                        lc.AddRange(EngWords_2_456[i]);
                    }
                    break;
            }
            return lc;
        }

        /// <summary>
        /// Scans for prefix pairs anywhere in the token. A '"', '^' or '_' is held back by setting
        /// prv_f to 5, 45 or 456, and the next character is looked up in the matching table. An
        /// unmapped pair is written back as both characters, and a prefix in the last position is
        /// kept. Example: a double quote, D, then S gives DAY then S, which is DAYS.
        /// </summary>
        private List<char> Second_PartiallyDetract(List<char> lcw)
        {
            List<char> lc = new List<char>();
            int idx = 0;
            int prv_f = 0;
            var cnt = lcw.Count() - 1;
            foreach (var ich in lcw.Select((c, i) => new { c, i }))
            {
                switch(prv_f)
                {
                    case 5:
                        if ((idx = Contractions_2_5s.IndexOf(ich.c)) >= 0)
                        {
                            lc.AddRange(EngWords_2_5[idx]);
                        }
                        else
                        {
                            // When the pair is unmapped, the second character is written as it is
                            // and never starts a new pair, even if it is itself a prefix.
                            lc.Add('"');
                            lc.Add(ich.c);
                        }
                        prv_f = 0;
                        break;
                    case 45:
                        if ((idx = Contractions_2_45s.IndexOf(ich.c)) >= 0)
                        {
                            lc.AddRange(EngWords_2_45[idx]);
                        }
                        else
                        {
                            lc.Add('^');
                            lc.Add(ich.c);
                        }
                        prv_f = 0;
                        break;
                    case 456:
                        if ((idx = Contractions_2_456s.IndexOf(ich.c)) >= 0)
                        {
                            lc.AddRange(EngWords_2_456[idx]);
                        }
                        else
                        {
                            lc.Add('_');
                            lc.Add(ich.c);
                        }
                        prv_f = 0;
                        break;
                    default:
                        if (ich.c == '"')
                        {
                            prv_f = 5;
                        }
                        else if (ich.c == '^')
                        {
                            prv_f = 45;
                        }
                        else if (ich.c == '_')
                        {
                            prv_f = 456;
                        }
                        else
                        {
                            prv_f = 0;
                        }
                        if (prv_f == 0)
                        {
                            lc.Add(ich.c);
                        }
                        else if (ich.i == cnt)
                        {
                            lc.Add(ich.c);
                        }
                        break;
                }
            }
            return lc;
        }

        /// <summary>
        /// Tries a whole two-character word first, then in-token pairs.
        /// </summary>
        private List<char> Second_Detract(List<char> lcw)
        {
            var lc = Second_CompletelyDetract(lcw);
            if(lc.Count() < 1)
            {
                lc = Second_PartiallyDetract(lcw);
            }
            return lc;
        }

        /// <summary>
        /// Expands '.' and ';' part-word signs and '+' inside a token. With fsw true the token
        /// starts a word, so a '+' in the first position is kept, while with fsw false, as for the
        /// remainder after a prefix word, it also becomes ING. Examples: NA;N gives NATION, HOPE.S
        /// gives HOPELESS, and S+ gives SING.
        /// </summary>
        private List<char> Third_NotTop_Detract(List<char> lcw,bool fsw)
        {
            List<char> lc = new List<char>();
            int idx = 0;
            int prv_f = 0;
            var cnt = lcw.Count() - 1;
            foreach (var ich in lcw.Select((c, i) => new { c, i }))
            {
                switch (prv_f)
                {
                    case 46:
                        if ((idx = Contractions_3_NotTop46s.IndexOf(ich.c)) >= 0)
                        {
                            lc.AddRange(EngWords_3_NotTop46[idx]);
                        }
                        else
                        {
                            lc.Add('.');
                            lc.Add(ich.c);
                        }
                        prv_f = 0;
                        break;
                    case 56:
                        if ((idx = Contractions_3_NotTop56s.IndexOf(ich.c)) >= 0)
                        {
                            lc.AddRange(EngWords_3_NotTop56[idx]);
                        }
                        else
                        {
                            lc.Add(';');
                            lc.Add(ich.c);
                        }
                        prv_f = 0;
                        break;
                    default:
                        // The '+' test comes before the last-position test, so a trailing '+'
                        // still becomes ING.
                        if(ich.c == '+')
                        {
                            if (ich.i > 0 || !fsw)
                            {
                                lc.AddRange(Word_Ing);
                            }
                            else
                            {
                                lc.Add(ich.c);
                            }
                            prv_f = 0;
                        }
                        else if (ich.i == cnt)
                        {
                            lc.Add(ich.c);
                        }
                        else
                        {
                            if (ich.c == ';')
                            {
                                prv_f = 56;
                            }
                            else if (ich.c == '.')
                            {
                                prv_f = 46;
                            }
                            else
                            {
                                lc.Add(ich.c);
                            }
                        }
                        break;
                }
            }
            return lc;
        }

        /// <summary>
        /// Replaces each mapped character anywhere in the token. An '@' or '^' protects the next
        /// character, and '_' protects a following '/', so those pairs pass through unchanged. For
        /// example, /OP gives STOP, while ^/ stays ^/.
        /// </summary>
        private List<char> Third_Any_Detract(List<char> lcw)
        {
            List<char> lc = new List<char>();
            int idx = 0;
            int escape_count = 0;
            foreach (var ich in lcw.Select((c, i) => new { c, i }))
            {
                if(escape_count>0)
                {
                    lc.Add(ich.c);
                    --escape_count;
                }
                else if(ich.c =='_' && lcw.Skip(ich.i + 1).FirstOrDefault() == '/')
                {
                    lc.Add(ich.c);
                    escape_count = 1;
                }
                else if (ich.c == '@' || ich.c == '^')
                {
                    lc.Add(ich.c);
                    escape_count = 1;
                }
                else if ((idx = Contractions_3_Anys.IndexOf(ich.c)) >= 0)
                {
                    lc.AddRange(EngWords_3_Any[idx]);
                }
                else
                {
                    lc.Add(ich.c);
                }
            }
            return lc;
        }
        /// <summary>
        /// With fsw false the token first goes through Second_PartiallyDetract, which callers
        /// passing true have already done. The '.'/';'/'+' pass and then the any-position pass each
        /// replace the input only when their result is not empty, so an empty token comes back
        /// empty.
        /// </summary>
        private List<char> Third_Detract(List<char> lcw, bool fsw)
        {
            if (!fsw)
            {
                lcw = Second_PartiallyDetract(lcw);
            }
            List<char> lc;
            if ((lc = Third_NotTop_Detract(lcw, fsw)).Count() >0)
            {
                lcw = lc;
            }
            if ((lc = Third_Any_Detract(lcw)).Count() > 0)
            {
                lcw = lc;
            }
            return lcw;
        }

        /// <summary>
        /// Prefix lookup: the first entry that equals the start of the token supplies its English
        /// word, checking the mode-7 list first and then Contraction_4_TopTwoWord in array order.
        /// Any remainder is expanded by Third_Detract with fsw false. The first hit wins even when
        /// a longer entry comes later. For example, GDYE&gt; matches GDY and gives GOODY, and the
        /// remainder E&gt; expands to EAR, giving GOODYEAR.
        /// </summary>
        private List<char> Fourth_TopTwoWord_Detract(List<char> lcw)
        {
            List<char> lc = new List<char>();
            if (contraction_mode== 7)
            {
                foreach (var xc in Contractions_7_4_Words.Select((s, i) => new { s, i }))
                {
                    // Take returns fewer characters when the token is shorter, so a short token
                    // can never match a longer entry.
                    if (lcw.Take(xc.s.Length).SequenceEqual(xc.s))
                    {
                        lc.AddRange(EngWords_7_4_Words[xc.i]);
                        // A token that is exactly the prefix leaves no remainder to expand.
                        if (lcw.Count() <= xc.s.Length) break;
                        lc.AddRange(Third_Detract(lcw.Skip(xc.s.Length).ToList(), false));
                        break;
                    }
                }
            }
            if(lc.Count() > 0)
            {
                return lc;
            }

            foreach (var xc in Contraction_4_TopTwoWord.Select((s, i) => new { s, i }))
            {
                if (lcw.Take(xc.s.Length).SequenceEqual(xc.s))
                {
                    lc.AddRange(EngWords_4_TopTwoWord[xc.i]);
                    if (lcw.Count() <= xc.s.Length) break;
                    lc.AddRange(Third_Detract(lcw.Skip(xc.s.Length).ToList(),false));
                    break;
                }
            }
            return lc;
        }

        /// <summary>
        /// Uses the same prefix scheme over Contractions_4_LastTwoWords. For example, RUNABS gives
        /// RUNABOUT, and the remainder S is passed through Third_Detract.
        /// </summary>
        private List<char> Fourth_LastTwoWord_Detract(List<char> lcw)
        {
            List<char> lc = new List<char>();
            foreach (var xc in Contractions_4_LastTwoWords.Select((s, i) => new { s, i }))
            {
                if (lcw.Take(xc.s.Length).SequenceEqual(xc.s))
                {
                    lc.AddRange(EngWords_4_LastTwoWords[xc.i]);
                    if (lcw.Count() <= xc.s.Length) break;
                    lc.AddRange(Third_Detract(lcw.Skip(xc.s.Length).ToList(), false));
                    break;
                }
            }
            return lc;
        }

        /// <summary>
        /// Exact whole-token tables are tried first (Frame, then TopTwo), then the prefix tables
        /// (TopTwoWord, then LastTwoWord). For example, CD alone gives COULD, while CDN is found
        /// only by the prefix table as COULDN.
        /// </summary>
        private List<char> Fourth_Detract(List<char> lcw)
        {
            List<char> lc = new List<char>();
            foreach (var xc in Contractions_4_Frame.Select((s,i) => new { s,i}))
            {
                if (lcw.SequenceEqual(xc.s))
                {
                    lc.AddRange(EngWords_4_Frame[xc.i]);
                    break;
                }
            }
            if(lc.Count()==0)
            {
                foreach (var xc in Contractions_4_TopTwo.Select((s, i) => new { s, i }))
                {
                    if (lcw.SequenceEqual(xc.s))
                    {
                        lc.AddRange(EngWords_4_TopTwo[xc.i]);
                        break;
                    }
                }
            }
            if (lc.Count() == 0)
            {
                lc = Fourth_TopTwoWord_Detract(lcw);
            }
            if (lc.Count() == 0)
            {
                lc = Fourth_LastTwoWord_Detract(lcw);
            }
            return lc;
        }

        /// <summary>
        /// Exact matches only, checked in the order TopThree, Self, Eing: ALM gives ALMOST, MYF
        /// gives MYSELF and RCVG gives RECEIVING.
        /// </summary>
        private List<char> Fifth_CompletelyDetract(List<char> lcw)
        {
            List<char> lc = new List<char>();
            foreach (var xc in Contractions_5_TopThree.Select((s, i) => new { s, i }))
            {
                if (lcw.SequenceEqual(xc.s))
                {
                    lc.AddRange(EngWords_5_TopThree[xc.i]);
                    break;
                }
            }
            if (lc.Count() == 0)
            {
                foreach (var xc in Contractions_5_Self.Select((s, i) => new { s, i }))
                {
                    if (lcw.SequenceEqual(xc.s))
                    {
                        lc.AddRange(EngWords_5_Self[xc.i]);
                        break;
                    }
                }
            }
            if (lc.Count() == 0)
            {
                foreach (var xc in Contractions_5_Eing.Select((s, i) => new { s, i }))
                {
                    if (lcw.SequenceEqual(xc.s))
                    {
                        lc.AddRange(EngWords_5_Eing[xc.i]);
                        break;
                    }
                }
            }
            return lc;
        }

        /// <summary>
        /// Works like Fourth_TopTwoWord_Detract, except that the braille prefixes in
        /// Words_5_TopThreeWords are tried longest first. The original index travels with each
        /// entry through the sort, so it still selects the right English word. For example, UNDCVG
        /// is tried before UNDCV, giving UNDECEIVING rather than UNDECEIVE followed by G.
        /// </summary>
        private List<char> Fifth_TopThreeWord_Detract(List<char> lcw)
        {
            List<char> lc = new List<char>();
            if (contraction_mode == 7)
            {
                foreach (var xc in Contractions_7_5_Words.Select((s, i) => new { s, i }))
                {
                    if (lcw.Take(xc.s.Length).SequenceEqual(xc.s))
                    {
                        lc.AddRange(EngWords_7_5_Words[xc.i]);
                        if (lcw.Count() <= xc.s.Length) break;
                        lc.AddRange(Third_Detract(lcw.Skip(xc.s.Length).ToList(), false));
                        break;
                    }
                }
            }
            if (lc.Count() > 0)
            {
                return lc;
            }
            foreach (var xc in Words_5_TopThreeWords.Select((s, i) => new { s, i }).OrderByDescending(x => x.s.Length))
            {
                if (lcw.Take(xc.s.Length).SequenceEqual(xc.s))
                {
                    lc.AddRange(EngWords_5_TopThreeWords[xc.i]);
                    if (lcw.Count() <= xc.s.Length) break;
                    lc.AddRange(Third_Detract(lcw.Skip(xc.s.Length).ToList(), false));
                    break;
                }
            }
            return lc;
        }

        /// <summary>
        /// Exact whole words first, then prefix words with a remainder.
        /// </summary>
        private List<char> Fifth_Detract(List<char> lcw)
        {
            List<char> lc = new List<char>();
            lc = Fifth_CompletelyDetract(lcw);
            if (lc.Count() == 0)
            {
                lc = Fifth_TopThreeWord_Detract(lcw);
            }
            return lc;
        }

        /// <summary>
        /// One-character tokens only, for example 0 gives WAS and 5 gives ENOUGH. Digits inside
        /// longer tokens are left to Third_Any_Detract or Seventh_Detract.
        /// </summary>
        private List<char> Sixth_Detract(List<char> lcw)
        {
            List<char> lc = new List<char>();
            if (lcw.Count() != 1) return lc;
            var i = Contractions_6_Lower_s.IndexOf(lcw.FirstOrDefault());
            if (i >= 0)
            {
                lc.AddRange(EngWords_6_Lower[i]);
            }
            return lc;
        }

        /// <summary>
        /// The final mode-7 pass over already expanded characters. A '.', '^' or '_' is held in
        /// prv_c and written unchanged together with the next character. Outside such pairs, the
        /// first counted character is looked up in the top table and later ones in the inner table.
        /// For example, R1D gives R, EA, D, which is READ, and 4CUSS gives DISCUSS.
        /// </summary>
        private List<char> Seventh_Detract(List<char> lcw)
        {
            List<char> lc = new List<char>();
            var cnt = lcw.Count() - 1;
            // An empty list returns at once.
            if (cnt < 0) return lc;
            var prv_f = 0;
            var prv_c = '\0';
            int idx = 0;
            foreach (var ich in lcw.Select((c, i) => new { c, i }))
            {
                switch(ich.c)
                {
                    case '.':
                    case '^':
                    case '_':
                        // A held indicator is flushed unchanged when another indicator arrives,
                        // and the new one is held in its place.
                        if (prv_c != '\0')
                        {
                            lc.Add(prv_c);
                        }
                        prv_c = ich.c;
                        continue;
                    default:
                        // Characters written as part of an indicator pair do not advance prv_f, so
                        // the next character after a leading pair is still looked up in the top
                        // table.
                        if (prv_c != '\0')
                        {
                            lc.Add(prv_c);
                            lc.Add(ich.c);
                            prv_c = '\0';
                            continue;
                        }
                        // The final character is never expanded, so a token ending in 1, 2 or 3
                        // keeps that digit.
                        if (ich.i == cnt)
                        {
                            lc.Add(ich.c);
                            continue;
                        }
                        if (prv_f == 0)
                        {
                            if ((idx = Contractions_7_TopLower_s.IndexOf(ich.c)) >= 0)
                            {
                                lc.AddRange(EngWords_7_TopLower[idx]);
                            }
                            else
                            {
                                lc.Add(ich.c);
                            }
                            prv_f++;
                            prv_c = '\0';
                            continue;
                        }
                        if ((idx = Contractions_7_InnerLower.IndexOf(ich.c)) >= 0)
                        {
                            lc.AddRange(EngWords_7_InnerLower[idx]);
                        }
                        else
                        {
                            lc.Add(ich.c);
                        }
                        prv_c = '\0';
                        prv_f++;
                        continue;
                }
            }
            return lc;
        }
    }
}
