/*
 * Chooses translation modes for the text being converted by inspecting a list of lines: the first
 * line selects a subject handler, and the lines after it decide the modes. CheckSubjectAuto tries
 * a fixed list of CheckSubject_Base handlers in order, using the first one whose marker strings
 * occur in the first line. The chosen handler writes CurrentMode, ToMode, FromMode and related
 * fields into the parameter object and returns it with a flag. The shared helpers reverse the
 * middle lines so that a left-to-right regex finds the marker nearest the end of the text first.
 * Book and page state is static on the base, so SetBook must run before SetPage. The three
 * CheckSubjectJapanese* classes keep their own copies of that state and map results onto
 * ComputerMode, EnglishMode and FromMode values already held in the parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RalveTor;

namespace UCalvifenTranslate {
  /// <summary>日本語の頁での判定</summary>
  public class CheckSubjectAuto : CheckSubject {
    /// <summary>
    /// 日本語の算数・数学か和文かを判定する
    /// マニュアル中の日本語上にある英語での比較をはじめに行うため、行頭にある条件のみの判定とする
    /// </summary>
    public Tuple<bool, CTranslateToKanaParameters> GetTranslateMode(List<string> ls, CTranslateToKanaParameters tpr) {
      // Handlers are tried in array order and the first accepting one wins, so a first line
      // holding both a Japanese and an English marker goes to CheckJapanese. CheckNoSubject
      // accepts every list, so FirstOrDefault never yields null here.
      return Factory.FirstOrDefault(t => t.MyAction(ls)).ToMode(ls, tpr);
    }
    public void SetBook(CBook cbk, int curpg, CPage Editpg) {
      // Book, CurrentPage and CurrentEditPage are static on CheckSubject_Base, so storing them
      // through the first handler makes them visible to every handler at once.
      Factory.First().SetBook(cbk, curpg, Editpg);
    }
    public void SetPage(int curpg, CPage Editpg) {
      // Only the page values change; Book keeps whatever SetBook stored last.
      Factory.First().SetPage(curpg, Editpg);
    }

    /// <summary>
    /// Order matters: the specific subjects come before the catch-all CheckNoSubject, which must
    /// stay last or it would shadow the others.
    /// </summary>
    private CheckSubject_Base[] Factory = {
      new CheckJapanese(),        // 和文
      new CheckEnglish(),         // 和文英文
      new CheckMathematics(),     // 和文算数数学
      new CheckChemistry(),       // 和文化学
      new CheckNoSubject(),       // 他 その他の条件
    };
  }
  /// <summary>
  /// 教科べースク
  /// </summary>
  public abstract class CheckSubject_Base {
    /// <summary>和文頁を判定するための文字列配列</summary>
    protected string[] Lang;
    /// <summary>定義された動作かどうか(class で判定)</summary>
    internal abstract bool MyAction(List<string> ls);
    /// <summary>翻訳方向を求める</summary>
    internal abstract Tuple<bool, CTranslateToKanaParameters> ToMode(List<string> ls, CTranslateToKanaParameters tpr);

    /// <summary>保持したデータをセットする</summary>
    /// <param name="cbk">ワープロ本文Book</param>
    /// <param name="curpg">現在参照しているページ</param>
    /// <param name="Editpg">現在編集しているページ</param>
    internal void SetBook(CBook cbk, int curpg, CPage Editpg) {
      // These are static members, so the values are shared by all subclasses and all instances
      // rather than held per handler.
      Book = cbk;
      CurrentPage = curpg;
      CurrentEditPage = Editpg;
    }
    // ワープロ本文Book
    protected static CBook Book { get; set; }
    /// <summary>現在参照しているページ</summary>
    protected static int CurrentPage { get; set; }
    /// <summary>編集中のページ</summary>
    protected static CPage CurrentEditPage;
    /// <summary>編集ページのみ。ページ数が変わったとき</summary>
    internal void SetPage(int curpg, CPage Editpg) {
      CurrentPage = curpg;
      CurrentEditPage = Editpg;
    }

    protected bool FromPageLine(List<string> ls) {
      // Only the first line is tested, and an empty list is rejected before indexing.
      return ls.Count() >= 1 && FromPageLine(ls[0]);
    }
    protected bool FromPageLine(string s) {
      // This is a substring test, so a marker anywhere in the line counts, not just at its start.
      return Lang.Any(t => s.Contains(t));
    }

    /// <summary>行からモードを決める</summary>
    internal virtual TranslateMode FromOneLine(List<string> ls) { return TranslateMode.None; }
    /// <summary>
    /// The base returns None; CheckEnglish is the only override.
    /// </summary>
    internal virtual TranslateMode FromOneLine(string s) { return TranslateMode.None; }
    /// <summary>
    /// 最終行の前行までの文字列を反転して返す
    /// </summary>
    protected string ReverseString(List<string> ls) {
      var count = ls.Count();
      // With fewer than three lines there is nothing between the first and last line, so null is
      // returned; InEnglish and InComputer treat null as no match.
      if (count <= 2) { return null; }
      var buf = new List<Char>();
      buf.Add(' ');
      foreach (var l in ls.Skip(1).Take(count - 2)) {
        buf.AddRange(l);
        buf.Add(' ');
      }
      return new string(buf.ToArray().Reverse().ToArray());
    }
    /// <summary>
    /// 最終行の前行までの文字列を参照し和文中の算数・数学、数学のモードを決める
    /// </summary>
    protected Tuple<TranslateMode, TranslateMode> JapaneseNonMathLastMode(List<string> ls) {
      if (ls.Count() <= 2) { return Tuple.Create(TranslateMode.Japanese, TranslateMode.Japanese); }
      var rs = ReverseString(ls);
      // In reversed text, '8' followed by c corresponds to c followed by '8' in forward text, and
      // the first match is the pair nearest the end.
      var m = RgxJpnNonMath.Match(rs);
      if (!m.Success) { return Tuple.Create(TranslateMode.Japanese, TranslateMode.Japanese); }

      string comp = string.Empty;
      TranslateMode to = TranslateMode.Japanese;
      TranslateMode from = TranslateMode.Japanese;

      // Keeps the reversed text up to and including the matched '8', which is everything from that
      // '8' to the end in forward order, so the comp checks look only after the marker.
      rs = rs.Substring(0, m.Index + 1);
      // The switch is keyed on the second character of the match. Whitespace other than a plain
      // space matches the regex but hits no case, which leaves Japanese/Japanese.
      switch (m.Value.LastOrDefault()) {
        case '7':
          comp = "70";
          // "70" in reversed text is "07" forward; if no such pair follows the marker, the mode
          // switches to English.
          if (rs.IndexOf(comp) < 0) { from = TranslateMode.Japanese; to = TranslateMode.English; }
          break;
        case '-':
          comp = "-0";
          if (rs.IndexOf(comp) < 0) { from = TranslateMode.Japanese; to = TranslateMode.English; }
          break;
        case ' ':
          comp = " 0";
          if (rs.IndexOf(comp) < 0) { from = TranslateMode.Japanese; to = TranslateMode.English; }
          break;
        case ',':
          comp = "0,";
          if (rs.IndexOf(comp) < 0) { from = TranslateMode.Japanese; to = TranslateMode.Computer; }
          break;
        case '_':
          // "9_" が鍵括弧、記号の場合があるのでその処理
          comp = "0_";
          // Unlike the other cases, the '_' case yields a mode either way; only the direction
          // depends on whether "0_" is present.
          if (rs.IndexOf(comp) < 0) { from = TranslateMode.Computer; to = TranslateMode.Japanese; }
          else { from = TranslateMode.Japanese; to = TranslateMode.Computer; }
          break;
      }
      return Tuple.Create(from, to);
    }
    /// <summary> 逆さまにした日本語文中で英語モードかどうかを調べる </summary>
    protected bool InEnglish(string rs) {
      if (String.IsNullOrEmpty(rs)) { return false; }
      var m = RgxJpnEngOpen.Match(rs);
      if (!m.Success) { return false; }
      // Reverses the kept prefix back, giving forward text that starts at the matched '8' and runs
      // to the end.
      var s = new string(rs.Substring(0, m.Index + 1).ToArray().Reverse().ToArray());
      // A bracketed-number pattern right at the '8', or a closing pattern anywhere after it, means
      // the English passage is not open.
      if (RgxNumberWithBracket.Match(s).Success) { return false; }
      if (RgxJpnEngClose.Match(s).Success) { return false; }
      return true;
    }
    /// <summary> 逆さまにした日本語文中でコンピュータモードかどうかを調べる </summary>
    protected Tuple<TranslateMode, TranslateMode> InComputer(string rs) {
      if (String.IsNullOrEmpty(rs)) { return Tuple.Create(TranslateMode.None, TranslateMode.None); }
      var m = RgxJpnComputer.Match(rs);
      if (!m.Success) { return Tuple.Create(TranslateMode.None, TranslateMode.None); }
      // The '8' itself is excluded here, so s is the forward text after it. ",0" and "_0" are
      // therefore checked in forward order.
      var s = new string(rs.Substring(0, m.Index).ToArray().Reverse().ToArray());
      TranslateMode from = TranslateMode.None;
      TranslateMode to = TranslateMode.None;
      // The regex admits only ',' or '_' after the '8', so every successful match sets Item1 to
      // Japanese or Computer, never None.
      switch (m.Value.LastOrDefault()) {
        case ',':
          //  ",0" を含んでいたら日本語モードに戻す
          if (s.Contains(",0")) { from = TranslateMode.Japanese; to = TranslateMode.Japanese; }
          else { from = TranslateMode.Japanese; to = TranslateMode.Computer; }
          break;
        case '_':
          // "9_" が鍵括弧、記号の場合があるのでその処理
          if (s.Contains("_0")) { from = TranslateMode.Japanese; to = TranslateMode.Computer; }
          else { from = TranslateMode.Computer; to = TranslateMode.Japanese; }
          break;
      }
      return Tuple.Create(from, to);
    }
    /// <summary>
    /// CheckEnglish uses this to skip a leading indent token; the backreference \1 requires the
    /// same optional '7' before and after the token.
    /// </summary>
    protected Regex RgxIndent = new Regex("(?:^|^\\s{2,})(7{0,1})(?:#[A-J]{1,4}|;,{0,2}[A-Z]{1,7}|[^\\s^7^4]4)4{0,1}\\1\\s{2}");
    private Regex RgxJpnComputer = new Regex("8[,_]");
    private Regex RgxJpnEngOpen = new Regex("8(?=[\\s\\-7])");
    private Regex RgxJpnEngClose = new Regex("\\S0(?:[\\s\\-7])");
    private Regex RgxNumberWithBracket = new Regex("^8#[A-J]{1,3}(?:/#[A-J]{1,3}){0,1}0(?:#{0,1}(?:[\\s1]|$)){0,1}");
    private Regex RgxJpnNonMath = new Regex("8[\\s\\-7,_]");
  }

  // Action 行の頭
  public class CheckMathematics : CheckSubject_Base {
    public CheckMathematics() {
      Lang = new string[] {
        "?3\"*%",
        "\"XNH",
        "?3#A",
        "?3#B",
        "?3#C",
        "?3;,A",
        "?3;,B",
        "?3;,C",
        "?3;,I",
        "?3;,,II",
        "?3;,,III"
      };
    }
    internal override bool MyAction(List<string> ls) {
      return FromPageLine(ls);
    }
    internal override Tuple<bool, CTranslateToKanaParameters> ToMode(List<string> ls, CTranslateToKanaParameters tpr) {
      var count = ls.Count();
      if (count >= 3) {
        // The predicate form gives the last non-space character, or '\0' for an empty or all-space
        // line. With four lines, ls[2] is checked.
        if (ls[count - 2].LastOrDefault(d => d != ' ') == ',') {
          tpr.CurrentMode = TranslateMode.Japanese;
          tpr.ToMode = TranslateMode.Mathematics;
          tpr.JapaneseMode = TranslateMode.Mathematics;
          tpr.FromMode = TranslateMode.Japanese;
          return Tuple.Create(true, tpr);
        }
      }
      // Otherwise only JapaneseMode records the subject, ToMode stays Japanese, and the flag is
      // false.
      tpr.CurrentMode = TranslateMode.Japanese;
      tpr.ToMode = TranslateMode.Japanese;
      tpr.JapaneseMode = TranslateMode.Mathematics;
      tpr.FromMode = TranslateMode.Japanese;
      return Tuple.Create(false, tpr);
    }
  }
  // Action 行の頭
  public class CheckChemistry : CheckSubject_Base {
    public CheckChemistry() {
      Lang = new string[] {
        "*\"*%",
      };
    }
    internal override bool MyAction(List<string> ls) {
      return FromPageLine(ls);
    }
    internal override Tuple<bool, CTranslateToKanaParameters> ToMode(List<string> ls, CTranslateToKanaParameters tpr) {
      var count = ls.Count();
      if (count >= 3) {
        // This follows the same rule as CheckMathematics, with Chemistry in place of Mathematics.
        if (ls[count - 2].LastOrDefault(d => d != ' ') == ',') {
          tpr.CurrentMode = TranslateMode.Japanese;
          tpr.ToMode = TranslateMode.Chemistry;
          tpr.JapaneseMode = TranslateMode.Chemistry;
          tpr.FromMode = TranslateMode.Japanese;
          return Tuple.Create(true, tpr);
        }
      }
      tpr.CurrentMode = TranslateMode.Japanese;
      tpr.ToMode = TranslateMode.Japanese;
      tpr.JapaneseMode = TranslateMode.Chemistry;
      tpr.FromMode = TranslateMode.Japanese;
      return Tuple.Create(false, tpr);
    }
  }
  // Action 
  public class CheckEnglish : CheckSubject_Base {
    public CheckEnglish() {
      // 英文、ラベル文が二文字になるとすると条件を変更しなければならない。
      Lang = new string[] {
        "FB\"[",    // 英文
        "FB@!3",
        "[@YFB",
        "H?L0\"%",
        "EB@R0\"%",
        "H3^R0\"%",
        "READ",
        "R1D",
        "LISTEN",
        "LI/5",
        "WRIT",
      };
    }
    internal override bool MyAction(List<string> ls) {
      return FromPageLine(ls);
    }
    internal override Tuple<bool, CTranslateToKanaParameters> ToMode(List<string> ls, CTranslateToKanaParameters tpr) {
      // With one line or none, English is chosen directly; this is the only path on which this
      // handler returns false.
      if (ls.Count() <= 1) {
        tpr.CurrentMode = 
          tpr.ToMode = TranslateMode.English;
        tpr.JapaneseMode = TranslateMode.NonMathematics;
        tpr.FromMode = TranslateMode.Japanese;
        return Tuple.Create(false, tpr);
      }
      // Scans from the last line back toward the second line and takes the first line that
      // classifies.
      var efl = FromOneLine(ls);
      if (efl == TranslateMode.English) {
        // The chained assignment sets CurrentMode, ToMode and EnglishMode to the same UEB mode.
        tpr.CurrentMode =
          tpr.ToMode =
          tpr.EnglishMode = TranslateMode.EnglishGradeII_UEB;
        tpr.JapaneseMode = TranslateMode.NonMathematics;
        tpr.FromMode = TranslateMode.Japanese;
      } else {
        tpr.CurrentMode =
          tpr.ToMode = TranslateMode.English;
        tpr.JapaneseMode = TranslateMode.NonMathematics;
        tpr.FromMode = TranslateMode.Japanese;
      }
      return Tuple.Create(true, tpr);
    }
    /// <summary>最終行から前の行へ遡り、英語の行を探す</summary>
    /// <param name="ls">現在の行</param>
    /// <returns>英語モード、日本語モード</returns>
    internal override TranslateMode FromOneLine(List<string> ls) {
      var t = TranslateMode.None;
      var i = ls.Count();
      while (--i > 0) {
        if ((t = FromOneLine(ls[i])) != TranslateMode.None) { break; }
      }
      return t;
    }
    /// <summary>一行一行の探す</summary>
    /// <param name="s">問題の行</param>
    /// <returns>英語モード、日本語モード</returns>
    internal override TranslateMode FromOneLine(string s) {

      // 行始めにインデントをスキップ
      var m = RgxIndent.Match(s);
      if (m.Success) {
        // Drops everything up to the end of the indent match. A line that is nothing but the
        // indent token counts as Japanese.
        s = new string(s.Skip(m.Index + m.Value.Length).ToArray());
        if (String.IsNullOrWhiteSpace(s)) { return TranslateMode.Japanese; }
      }

      // 先頭にスペースがあるかどうかの判定
      var indent = s.TakeWhile(d => d == ' ').Count();
      // 行始めの空白を取り除く
      s = s.Trim(' ');
      // A single character left after an indent token is taken as English.
      if (s.Length == 1 && m.Success) { return TranslateMode.English; }
      // 例外処理。コンマから始まるのは英語らしい
      if (s.FirstOrDefault() == ',') {
        // A leading comma means English unless the next character is in JpnSixthDot, and even then
        // a space as the third character means English. ",U " gives English, while ",UA" falls
        // through. For a lone ",", Skip(1) yields '\0', so the result is English. This runs before
        // the Japanese regex, so these lines never reach it.
        if (!JpnSixthDot.Contains(s.Skip(1).FirstOrDefault())) { return TranslateMode.English; }
        if (s.Skip(2).FirstOrDefault() == ' ') { return TranslateMode.English; }
      }

      // The Japanese patterns take precedence over the English first-character and word tests that
      // follow.
      if (RgxJpnBeforeEng.Match(s).Success) { return TranslateMode.Japanese; }
      if (s.FirstOrDefault() == ',') {
        if (!JpnSixthDot.Contains(s.Skip(1).FirstOrDefault())) { return TranslateMode.English; }
        if (s.Skip(2).FirstOrDefault() == ' ') { return TranslateMode.English; }
      }
      char f = s.FirstOrDefault();
      // For an empty string, FirstOrDefault gives '\0', which is not in EngTopChar.
      if (EngTopChar.Contains(f)) { return TranslateMode.English; }

      if (RgxEngWord.Match(s).Success) { return TranslateMode.English; }
      // None tells the list overload to move on to the previous line.
      return TranslateMode.None;
    }
    private Regex RgxJpnBeforeEng = new Regex("(?:(4|;,{0,2}[A-Z]+)\\s[SLT9'](\\s|$)|\\s{2,}|(^|[7\\-])8|;(\\s\\S|$)|\"1\\s)");
    private Regex RgxEngWord = new Regex("(?:^[;,]\\S+?3\\s\\S|^(\\S\\s|[93245])|\\s\\S(\\s|$)|[1824]\\s\\S|\\s[23459]|\\S[629]\\S|_[HMS!<>]|\\S[;\\.][NTSE<>]|\"[DEFHKLMPS>]|5[^UVX&!])");
    private string JpnSixthDot = "UVX&!";
    private string EngTopChar = "39542";

  }
  // Action
  public class CheckJapanese : CheckSubject_Base {
    public CheckJapanese() {
      // 和文、ラベル文が二文字になるとすると条件を変更しなければならない。
      Lang = new string[] {
        "[%\"[",    // 和文
        "[Q0",
        "[\"X0",
        "\"$0\"OB\"X0",
        "]*B\\",
        "L!0\\",
        "H0H",
        "]B$B",
        "]B\"\\",
        "$B\":B",
        "\"$0@:",
        "@:*B"
      };
    }

    internal override bool MyAction(List<string> ls) {
      return FromPageLine(ls);
    }

    internal override Tuple<bool, CTranslateToKanaParameters> ToMode(List<string> ls, CTranslateToKanaParameters tpr) {
      var count = ls.Count();

      // CurrentMode is left as passed in, and this handler always returns true.
      tpr.ToMode = TranslateMode.Japanese;
      tpr.JapaneseMode = TranslateMode.NonMathematics;
      tpr.FromMode = TranslateMode.Japanese;
      return Tuple.Create(true, tpr);
    }
  }
  // Action
  public class CheckNoSubject : CheckSubject_Base {
    public CheckNoSubject() {
      // Lang is never consulted here because MyAction accepts everything.
      Lang = new string[] {  " ", " " };
    }
    internal override bool MyAction(List<string> ls) {
      return true;
    }
    internal override Tuple<bool, CTranslateToKanaParameters> ToMode(List<string> ls, CTranslateToKanaParameters tpr) {
      // Fewer than two lines: plain Japanese is used and true is returned.
      if (ls.Count() < 2) {
        tpr.FromMode = TranslateMode.Japanese;
        tpr.ToMode = TranslateMode.Japanese;
        tpr.JapaneseMode = TranslateMode.NonMathematics;
        tpr.CurrentMode = TranslateMode.Japanese;
        return Tuple.Create(true, tpr);
      }
      // Item1 becomes the current mode and Item2 the target. With exactly two lines, both are
      // Japanese.
      var tmode = JapaneseNonMathLastMode(ls);
      tpr.ToMode = tmode.Item2;
      tpr.CurrentMode = tmode.Item1;
      tpr.JapaneseMode = TranslateMode.NonMathematics;
      tpr.FromMode = TranslateMode.Japanese;
      return Tuple.Create(false, tpr);
    }

  }

  /// <summary>
  /// Inherits CheckNoSubject only for the reversed-text helpers. The private fields hide the static
  /// base members, so SetBook here does not affect the CheckSubjectAuto handlers.
  /// </summary>
  public class CheckSubjectJapaneseEnglish : CheckNoSubject, CheckSubject {
    private CBook Book;
    private int CurrentPage;
    private CPage CurrentEditPage;

    /* 日本語を判定する */
    public Tuple<bool, CTranslateToKanaParameters> GetTranslateMode(List<string> ls, CTranslateToKanaParameters tpr) {
      var count = ls.Count();
      // A single line returns tpr untouched with true.
      if (count == 1) { return Tuple.Create(true, tpr); }
      if (count > 2) {
        // 行を逆さまにする
        var t = ReverseString(ls);
        // English is tested before computer here; CheckSubjectJapaneseComputer uses the opposite
        // order.
        if (InEnglish(t)) {
          tpr.ToMode = tpr.EnglishMode;
          tpr.CurrentMode = tpr.FromMode;
          return Tuple.Create(true, tpr);
        } else {
          var tm = InComputer(t);
          if (tm.Item1 != TranslateMode.None) {
            // Computer maps to tpr.ComputerMode and anything else maps to FromMode, so the result
            // only reuses modes already configured in tpr.
            tpr.CurrentMode = (tm.Item1 == TranslateMode.Computer) ? tpr.ComputerMode : tpr.FromMode;
            tpr.ToMode = (tm.Item2 == TranslateMode.Computer) ? tpr.ComputerMode : tpr.FromMode;
            return Tuple.Create(true, tpr);
          }
        }
      }
      // For two lines, an empty list or no marker, the mode stays at FromMode and false is
      // returned.
      tpr.ToMode = tpr.FromMode;
      tpr.CurrentMode = tpr.FromMode;
      return Tuple.Create(false, tpr);
    }

    public void SetBook(CBook cbk, int curpg, CPage Editpg) {
      Book = cbk;
      CurrentPage = curpg;
      CurrentEditPage = Editpg;
    }
    public void SetPage(int curpg, CPage Editpg) {
      CurrentPage = curpg;
      CurrentEditPage = Editpg;
    }
  }

  public class CheckSubjectJapaneseComputer : CheckNoSubject, CheckSubject {
    /// <summary>
    /// Set by InComputerFrame and read immediately afterwards in the same GetTranslateMode call.
    /// </summary>
    private bool CloseFrame;

    private CBook Book;
    private int CurrentPage;
    private CPage CurrentEditPage;

    /* 日本語を判定する */
    public Tuple<bool, CTranslateToKanaParameters> GetTranslateMode(List<string> ls, CTranslateToKanaParameters tpr) {
      var count = ls.Count();
      if (count == 1) { return Tuple.Create(true, tpr); }
      // Two lines leave nothing in between to inspect, so only earlier pages decide; CloseFrame is
      // not consulted on this path.
      if (count == 2 && InComputerFrameInBook()) {
        tpr.CurrentMode = tpr.ComputerMode;
        tpr.ToMode = tpr.ComputerMode;
        return Tuple.Create(true, tpr);
      }
      if (count > 2) {
        // A frame opened in the current lines wins. A close seen in them blocks the fallback to
        // earlier pages, because that earlier frame is treated as ended.
        if (InComputerFrame(ls)) {
          tpr.CurrentMode = tpr.ComputerMode;
          tpr.ToMode = tpr.ComputerMode;
          return Tuple.Create(true, tpr);
        } else if (!CloseFrame && InComputerFrameInBook()) {
          tpr.CurrentMode = tpr.ComputerMode;
          tpr.ToMode = tpr.ComputerMode;
          return Tuple.Create(true, tpr);
        }

        // Computer markers are checked before English ones.
        var t = ReverseString(ls);
        var tm = InComputer(t);
        if (tm.Item1 != TranslateMode.None) {
          tpr.CurrentMode = (tm.Item1 == TranslateMode.Computer) ? tpr.ComputerMode : tpr.FromMode;
          tpr.ToMode = (tm.Item2 == TranslateMode.Computer) ? tpr.ComputerMode : tpr.FromMode;
          return Tuple.Create(true, tpr);
        }
        if (InEnglish(t)) {
          tpr.ToMode = tpr.EnglishMode;
          tpr.CurrentMode = tpr.FromMode;
          return Tuple.Create(true, tpr);
        }
      }
      tpr.ToMode = tpr.FromMode;
      tpr.CurrentMode = tpr.FromMode;
      return Tuple.Create(false, tpr);
    }

    protected bool InComputerFrame(List<string> ls) {
      // CloseFrame is reset on each call, so it reflects only these lines.
      CloseFrame = false;
      var tru = false;
      foreach (var l in ls.Skip(1).Take(ls.Count() - 2)) {
        char f = l.FirstOrDefault();
        // An open line starts with '6', ends with '4' and has only '3' in between, e.g. "6334";
        // "64" also qualifies. A close line has the same shape with 'H' and 'J'. Scanning runs
        // forward, so the last marker seen decides the result.
        if (f == '6' && l.LastOrDefault() == '4') {
          if (!l.Skip(1).Take(l.Count() - 2).Any(d => d != '3')) { tru = true; }
        }
        if (f == 'H' && l.LastOrDefault() == 'J') {
          if (!l.Skip(1).Take(l.Count() - 2).Any(d => d != '3')) { tru = false; CloseFrame = true; }
        }
      }
      return tru;
    }
    protected bool InComputerFrameInBook() {
      var tru = false;
      if (Book == null) { return tru; }
      // With no book, or on page 1 or earlier, there are no earlier pages to search.
      if (CurrentPage <= 1) { return tru; }
      var flg = -1;
      // Walks pages CurrentPage-1 down to 1 and lines Book.Line-1 down to 1, so the current page
      // and index 0 are never read. For CurrentPage 3, page 2 is read and then page 1.
      for (var page = CurrentPage; --page > 0;) {
        for (var line = Book.Line; --line > 0;) {
          var s = Book.GetLineString(page, line);
          char f = s.FirstOrDefault();
          if (f == '6' && s.LastOrDefault() == '4') {
            // The nearest marker before the current page decides. flg breaks the outer loop, and
            // with no marker the result is false.
            if (!s.Skip(1).Take(s.Length - 2).Any(d => d != '3')) { flg = 1; tru = true; break; }
          }
          if (f == 'H' && s.LastOrDefault() == 'J') {
            if (!s.Skip(1).Take(s.Length - 2).Any(d => d != '3')) { flg = 1; tru = false; break; }
          }
        }
        if (flg > 0) { break; }
      }
      return tru;
    }
    public void SetBook(CBook cbk, int curpg, CPage Editpg) {
      Book = cbk;
      CurrentPage = curpg;
      CurrentEditPage = Editpg;
    }
    public void SetPage(int curpg, CPage Editpg) {
      CurrentPage = curpg;
      CurrentEditPage = Editpg;
    }
  }
  public class CheckSubjectJapaneseMathematics : CheckNoSubject, CheckSubject {

    private CBook Book;
    private int CurrentPage;
    private CPage CurrentEditPage;

    /* 日本語を判定する */
    public Tuple<bool, CTranslateToKanaParameters> GetTranslateMode(List<string> ls, CTranslateToKanaParameters tpr) {
      var count = ls.Count();
      if (count == 1) { return Tuple.Create(true, tpr); }
      if (count > 2) {
        // Same trailing-comma rule as CheckMathematics, but the target comes from tpr.JapaneseMode
        // instead of a fixed subject.
        if (ls[count - 2].LastOrDefault(d => d != ' ') == ',') {
          tpr.CurrentMode = tpr.FromMode;
          tpr.ToMode = tpr.JapaneseMode;
          return Tuple.Create(true, tpr);
        }
      }
      // Without a trailing comma both modes fall back to FromMode and false is returned.
      tpr.CurrentMode = tpr.FromMode;
      tpr.ToMode = tpr.FromMode;
      return Tuple.Create(false, tpr);
    }

    public void SetBook(CBook cbk, int curpg, CPage Editpg) {
      // Stores into this instance's private fields only.
      Book = cbk;
      CurrentPage = curpg;
      CurrentEditPage = Editpg;
    }
    public void SetPage(int curpg, CPage Editpg) {
      CurrentPage = curpg;
      CurrentEditPage = Editpg;
    }

  }
}
