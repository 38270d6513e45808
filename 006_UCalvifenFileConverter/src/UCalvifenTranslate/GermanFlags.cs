namespace UCalvifenTranslate
{
    ///////////////////////////////
    // ドイツ語のための記号設定部分
    // 外字処理や，段付けの部分なども
    // 若干扱う．
    ///////////////////////////////
    internal enum GermanFlag
    {
        /// <summary>
        /// GerFlag_SmallChar is 0, so an unset flag reads as small character, not GerFlag_None.
        /// </summary>
        GerFlag_SmallChar,      // 小文字ａ～ｚ
        GerFlag_Space,          // 空欄
        GerFlag_OneKigou,       // 1マス符号
        GerFlag_Kigou6,         // 例外6マス符号
        GerFlag_Apostoro,       // アポストロフィー
        GerFlag_Number,         // 数符処理部分
        GerFlag_Dash,           // ダッシュ
        GerFlag_PerpendicularLine,    // 垂直線
        GerFlag_Percent,        // パーセント
        GerFlag_Permill,        // パーミル
        GerFlag_Slash,          // スラッシュ
        GerFlag_TopHaifun,      // 点訳の始まりのハイフン
        GerFlag_Capital,        // 大文字ラインの処理
        GerFlag_DoubleCapital,  // 大文字符号で右側二重横線処理
        GerFlag_WordCapital,    // 大文字単語で下側二重横線処理
        GerFlag_Normal,         // 通常処理行
        /// <summary>
        /// GerFlag_Blank and GerFlag_Space are separate values, so a switch must handle each on its
        /// own.
        /// </summary>
        GerFlag_Blank,          // 空欄
        GerFlag_Error,          // エラー
        GerFlag_None,           // 何もない
    };
}
