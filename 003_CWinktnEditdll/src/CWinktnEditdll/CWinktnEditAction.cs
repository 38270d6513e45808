namespace CWinktnEditdll
{
    /// <summary>
    /// CWinCalvifenEdit アクションの列挙
    /// </summary>
    public enum CCalvifenEditAction
    {
        /// <summary>
        /// The members carry no explicit values, so each one's number is its position: this first
        /// member is 0 and each later member counts up by one. Adding, removing or reordering a
        /// member changes the number of every member after it. Any value kept or compared as an
        /// integer would then name a different action.
        /// </summary>
        CalvifenStart,			//!< 点訳ツール開始
        CellInLine,         //!< 行内の点字セル数セット
        LineInPage,        //!< ページ内の行数セット
        CurrentCell,       //!< カレント点字セル
        CurrentLine,       //!< カレント行
        EndOfCurrentLine,  //!< カレント行末
        CurrentPage,      //!< カレントページ
        CurrentBookCell,  //!< カレント冊子点字セル
        CurrentBookLine,  //!< カレント冊子行
        AutoPage,         //!< 自動ページ編集設定
        AutoEditPlain,    //!< 自動編集設定
        AutoEditExam,     //!< 自動編集設定
        NextPage,         //!< 次ページ
        PrevPage,         //!< 前ページ
        NextPage5,        //!< 5ページ進む
        PrevPage5,        //!< 5ページ戻る
        NextPage10,       //!< 10ページ進む
        PrevPage10,       //!< 10ページ戻る
        NextLine,         //!< 下行
        NextLineToEndOfBook, //!< 冊子の終りまで下行
        PrevLine,         //!< 上行
        NextCell,         //!< 右カーソル
        PrevCell,         //!< 左カーソル
        NextProblemPage,  //!< 次問題へ
        PrevProblemPage,  //!< 前問題へ
        InsertCell,       //!< カーソル位置に空きマスを挿入
        InsertCellInLine, //!< 行内カーソル位置に空きマスを挿入
        InsertCellVarticallyInpage, //!< ページ内で縦に空マスを挿入
        InsertCellsToEndVarticallyOnCursor, //!< カーソルから行末まで、ページ内一文字縦に空きマス挿入
        InsertLine,       //!< 現ページ・カーソル位置に空行を挿入
        InsertLineInPage,    //!< ページ内の行に空行を挿入
        InsertLineInPageWithoutLastLine,    //!< ページ内の行に空行を挿入、行数不変・但し最終行の保存ワードは残さない
        InsertLineInBook,    //!< 冊子内の行に空行を挿入
        InsertLineToNote,  //!< 注記に空行を挿入
        InsertLineToNoteInPage,    //!< 注記に空行を挿入
        InsertLineToNoteInPageWithoutLastLine,    //!< 注記に空行を挿入
        InsertLineToNoteInBook,    //!< 注記を冊子として空行挿入
        InsertLinesFromCursorToNextPage,   //!< カーソルポインタの下からラインを次頁を含めて挿入
        InsertPage,       //!< 現在位置でページ空白挿入
        InsertPageFromPreviousPageInfo, //!< 前ページから現在ページを挿入する
        /// <summary>
        /// InsertPageFromAutoPage and InsertPageOnAutoMode share a description but are separate
        /// values, and a switch over this enum treats them as different actions. The same holds for
        /// DeletePageFromAutoPage and DeletePageOnAutoMode further down.
        /// </summary>
        InsertPageFromAutoPage, //!< ユーザー定義に基づきページを自動挿入する。
        InsertPageOnAutoMode, //!< ユーザー定義に基づきページを自動挿入する。
        DeleteCell,       //!< カーソル位置で空きマスを削除
        DeleteCellVarticallyInPage, //!< ページ内で縦方向にセルを削除する
        DeleteCellInLine, //!< 行内カーソル位置の空きマスを削除
        DeleteTopCell_InsertCellOnCursor, //!< 行頭の一マスを削除してカーソル位置にマスを挿入
        DeleteTopCell_InsertCellVarticallyOnCursor, //!< 行頭の一マスを削除してカーソル位置にマスを縦挿入
        DeletePreviousCellOnCursor, //!< カーソル前の空きマスを削除カーソル位置にマスを挿入
        DeletePreviousCellVarticallyOnCursor, //!< カーソル前の空きマスを削除カーソル位置にマスを縦挿入
        DeleteCellsToTopVarticallyOnCursor, //!< カーソルから行頭まで一キャラ毎に押し上げ挿入する
        DeletePrevCellInLine,   //!< カーソル前の点字セルを削除、載せます
        /// <summary>
        /// A suffix of InLine, InPage, InProblem or InBook gives the span an action covers: a line,
        /// a page, a problem or a book. The descriptions bear this out, as with DeleteLineInPage,
        /// DeleteLineInProblem and DeleteLineInBook.
        /// </summary>
        DeleteLine,       //!< 現在ページ・現在行を削除
        DeleteLineInPage,    //!< ページ内の行を削除
        DeleteLineInPageWithoutLastLine,    //!< ページ内の行を削除。但し ページ最終行は保存ワードのみ残す
        DeleteLineToNoteInPageWithoutLastLine,    //!< 注記を削除　但し ページ最終行は保存ワードのみ残す
        DeleteLineInProblem,    //!< 問題内の行を削除
        DeleteLineInBook,    //!< 冊子内の行を削除
        DeleteLineToNote,  //!< 注記を削除
        DeleteLineToNoteInPage,  //!< 注記ページを削除
        DeleteLineToNoteInProblem,  //!< 注記を問題単位で削除
        DeleteLineToNoteInBook,  //!< 注記冊子を削除
        DeleteLineToNoteInBookStopToBottomSpaceline, //!< 注記冊子をスペクラインなら一行落として削除
        DeleteLastSpaceLinesToNoteInPage,    //!< 注記ページ最終行のスペースラインの連続部分を削除
        DeletePage,       //!< 現在ページを削除
        DeletePageFromAutoPage,     //!< 自動ページ挿入ルールの元に現在ページを削除
        DeletePageOnAutoMode,     //!< 自動ページ挿入ルールの元に現在ページを削除
        DeleteAllEdelInPage,    //!<　ページ内のEdelを全て削除する
        DeleteCurrentEdelInPage,    //!<　カレント行のEdelを削除する
        DeleteAllEdelInBook,    //!<  冊子内のEdelを全て削除する
        ClearLine,        //!< 行内容を消去
        ClearLineFromCursorToEnd, //!< カーソル位置から行末を削除
        ClearLineFromTopToCursor,    //!< 行頭からカーソル位置までを削除
        ClearLineFromCursorToEndInPageLines, //!< カーソル位置から冊子行末まで削除
        ClearLineFromTopToCursorInPageLines,    //!< 行頭からカーソル位置までを削除。連続冊子内
        ClearPage,        //!< ページ内容を消去
        ClearPageFromCursorToEnd,    //!< カーソル位置から連続ページ末まで削除
        ClearPageFromCursorToBottom, //!< カーソル位置から下にスクロール削除 ページの長さは変わらない。
        ClearPageFromCursorLeftToEnd, //!< カーソル位置から左行頭までを削除縦方向行削除
        ClearPageFromCursorRightToEnd, //!< カーソル位置から右行末までを削除縦方向行削除
        ClearMemory,      //!< メモリ内容を消去
        ShiftOneCellToRightOnCursor, //!< カーソルから行末まで、一セルづつ移動挿入
        ShiftRightFromCursorInPage, //!< ページ内カーソル右シフト
        ShiftLeftFromCursorInPage, //!< ページ内カーソル左シフト
        ShiftRightFromCursorToEndInPage, //!< ページ内最終行までカーソル右シフト
        ShiftLeftFromCursorToEndInPage, //!< ページ内最終行までカーソル左シフト
        ShiftRightFromCursorToEndInPageLines, //!< ページ内の連続ページ最終行までカーソル右シフト
        ShiftLeftFromCursorToEndInPageLines, //!< 自ページ内カーソル左シフト
        ShiftForGuidelineInBook,    //!< 誘導線用に書物から行頭を含め整形する
        InsertSpacesInPageLines,    //!< 連続ページ行へ点字セルをN個挿入する
        DeleteCellFromTopToCursor,    //!< 行頭からカーソル位置で空きマスを削除
        DeleteCharsInPageLines,    //!< 点字セルを連続ページ行でN個前詰めに削除する
        SetExtendedDot,    //!< 拡張ドットセット
        SetLeftMargin,    //!< 左マージンセット
        SetRightMargin,    //!< 右マージンセット
        ClearLeftMargin,    //!< 左マージン解除
        ClearRightMargin,    //!< 右マージン解除
        ChangePageLineFromBottomToTop,    //!<  ページ行数を上詰めに変更
        SetGuideLineBackFaceOfFixedNumberInPage, //!< 裏面誘導線付加・固定数値・Pページ単位 load.txt
        SetGuideLineBackFaceOfFixedNumberInProblem, //!< 裏面誘導線付加・固定数値・S問題単位 load.txt
        SetGuideLineBackFaceOfCenterInPage, //!< 裏面誘導線付加・ページ内・ページ単位 load.txt
        SetGuideLineBackFaceOfCenterInProblem, //!< 裏面誘導線付加・ページ内・問題単位 load.txt
        SetGuideLineOfFixedNumberInPage,    //!< ページ単位の固定文字数誘導線セット
        SetGuideLineOfFixedNumberInProblem,    //!< 問題単位の固定文字数誘導線セット
        SetGuideLineOnlyWithP,    //!< 改ページのみの誘導線セット
        SetGuideLineOfLineNumberInProblem,    //!< 行番号誘導線セット（問題内）
        SetGuideLineOfLineNumberInPage, //!< 行番号誘導線セット（ページ内）
        SetGuideLineOfItemsInProblem,    //!< 項目誘導線セット（問題内）
        SetGuideLineOfItemsInPage,    //!< 項目誘導線セット（ページ内）
        SetGuideLineOfItemsOnFrameInPage,    //!< 項目枠内誘導線セット（ページ内）
        /// <summary>
        /// These four share their descriptions with SetGuideLineOfItemsInProblem and
        /// SetGuideLineOfItemsInPage. Only the AndNotes, AndNumber and AndNumberAndNotes parts of
        /// the names tell them apart.
        /// </summary>
        SetGuideLineOfItemsAndNotesInProblem,    //!< 項目誘導線セット（問題内）
        SetGuideLineOfItemsAndNotesInPage,    //!< 項目誘導線セット（ページ内）
        SetGuideLineOfItemsAndNumberInProblem,    //!< 項目誘導線セット（問題内）
        SetGuideLineOfItemsAndNumberInPage,    //!< 項目誘導線セット（ページ内）
        SetGuideLineOfItemsAndNumberAndNotesInProblem, //!< 項目誘導線・行番号セット（問題内）
        SetGuideLineOfItemsAndNumberAndNotesInPage, //!< 項目誘導線・行番号セット（ページ内）
        SetLineNumberWithLOnGuideLine, //!< 行番号を"_L"問題内セット
        SetLineNumberOnGuideLine, //!< 行番号を単純問題内セット
        SetLineNumberWithLInPageOnGuideLine, //!< 行番号を"_L"ページ内セット
        SetLineNumberInPageOnGuideLine, //!< 行番号を単純ページ内セット
        SetGuideLineOfEikenInProblem,    //!< 英検誘導線セット（問題内）
        SetGuideLineOfEikenInPage,    //!< 英検誘導線セット（ページ内）
        ClearExtendedDot,    //!< 上記拡張ドットを解除
        ClearExtendedDotsInLine, //!< 行内連続している拡張ドットを解除
        ClearAllExtendedDotsInPage, //!< ページ内の拡張ドットを解除
        ClearAllExtendedDotsInBook, //!< 冊子内の拡張ドットを解除
        Edit_ReadOnly,   //!< 編集機能は無し
        Edit_ReadWrite,   //!< 読み書き可能
        EditLine_Insert, //!< コーテーションが行にあり書式になっている場合は、挿入しない。新規行なら挿入。
        EditLine_InsertInPage,    //!< ページ内にコーテーションマークがある場合は、ページ内置換する。ない場合は、挿入
        EditLine_InsertInLine,    //!< 行の途中にカーソルあり、行内にクォーテーションがある場合、行内置換する。
        EditLine_OverWrite, //!< 全ての行にカーソル位置入力文字を上書きして、次行にポインターを進める。
        Indent,           //!< インデント
        EditMode,         //!< 現ページを編集モード表示
        PageMode,         //!< 現ページページモード表示
        ToDoublePage,     //!< 見開きページモード表示
        ToSinglePage,     //!< 点字表示
        EdelExistInPage,    //!< Edelの存在を、ページ単位にチェック
        EdelExistInBook,    //!< Edelの存在を、書籍単位にチェック
        EdelClearInPage,    //!< Edel内容消去
        EdelClearInBook,    //!< Edel内容消去
        EdelMoveToLeft,    //!< Edel 左へ移動
        EdelMoveToTop,   //!< Edel 上へ移動
        EdelMoveToRight,    //!< Edel 右へ移動
        EdelMoveToBottom,    //!< Edel 下へ移動
        EdelMoveLeft,      //!< 選択された図形を左に動かす
        EdelMoveUp,    //!< 選択された図形を上に動かす
        EdelMoveRight,    //!< 選択された図形を右に動かす
        EdelMoveDown,    //!< 選択された図形を下に動かす
        /// <summary>
        /// These four have no description. They are values separate from the EdelMoveTo and
        /// EdelMove members above, so handling one of those does not handle these.
        /// </summary>
        EdelMoveUnitToLeft,
        EdelMoveUnitToTop,
        EdelMoveUnitToRight,
        EdelMoveUnitToBottom,
        MakeNotesList,    //!< 誘導線関数化
        MakeNotesListOld,    //!< MakeNotesList 行問題削除実施
        MakeNotesListAfterWord, //!< MakeNotesListの後工程改訂
        MoveNotesToBelowPage,    //!< 注記をページ単位差し下げ
        ReformatNotesList,    //!< 日点協注記付きプリント再フォーマット
        ReformatToNewIndent,    //!< 日点協プリントを改訂注記形式で
        ExtraFormat_ChooseSelects,
        ExtraFormat_ChooseToi,
        ExtraFormat_FormatSelects,
        ExtraFormat_PlusEndLine,
        ExtraFormat_SimpleProblems,
        ExtraFormat_Zenvilia,
        ToUebOneLine,
        ToUebToEndOfPage,
        ToUebToEndOfBook,
        ToUebToSpaceLine,
        ToUebToProblem,
        ContractUEBInOneLine,
        ContractUEBToSpaceLine,
        ContractUEBToEndOfPage,
        ContractUEBToEndOfBook,
        ContractUEBToProblem,
        CallSystemLine,
        PushLine,    //!< 行プッシュ
        PopLine,    //!< 行ポップ
        PopLineAfterInsertLine,//!< 行ポップ
        PushPage, //!< ページプッシュ
        PopPage,    //!< ページポップ
        WordsUpInPreviousLine, //!< 単語のみ、１個上の行の最後に上移動 ただし１ページ目は不可
        WordsDownInNextLine,//!< 単語のみ、下の行の先頭へ移動
        WordsUpFromNextLine,//!< 次行の単語を上げる
        MoveToNextWord,//!< 単語カーソルを次の単語に移動
        MoveToPreviousWord,//!< 単語カーソルを前の単語に移動
        RangeMoveToLeft,//!< 範囲移動左へ
        RangeMoveToRight,//!< 範囲移動右へ
        RangeMoveToUp,//!< 範囲移動上へ
        RangeMoveToDown,//!< 範囲移動下へ
        /// <summary>
        /// Each Revive member undoes the step named in its description. ReviveLine pairs with
        /// PushLine, RevivePage with PushPage, and ReviveLineAfterInsertLine with
        /// PopLineAfterInsertLine. Renaming or removing one side of a pair leaves the other without
        /// its partner.
        /// </summary>
        ReviveLine,    //!< 行プッシュから行削除
        RevivePage,    //!< ページプッシュからページ削除
        ReviveLineAfterInsertLine,    //!< PopLineAfterInsertLineから行削除
        ReviveEditContent,    //!< 編集コンテンツ戻し
        ReviveEditContentBack, //!< リドウで編集コンテンツを戻す
        ReviveEditClear,    //!< 編集履歴削除の戻し
        ReviveEditSetPage,    //!< 編集項目単位の戻し　項目：ページ
        ReviveEditSetBook,    //!< 編集項目単位の戻し　項目：冊子
        ReviveEditHistory, //!< 編集履歴を一段階もどし履歴をnewにスタックに置く
        ReviveHistoryOfHistory, //!< 編集履歴を前に戻す
        TopPageInBook, //!< 冊子の最初ページ表示へ移動　見開きだとおかしくなる。かな点字注意
        LastPageInBook, //!< 冊子の最後ページ表示へ移動　見開きだとおかしい。かな点字注意
        TopOrLastPageInBook, //!< 冊子の最初/最後ページ表示へ移動１文字目で最初、最後文字で最後
        TopLineInPage, //!< ページ内の行の最初へカーソル移動
        LastLineInPage, //!< ページ内の行の最後へカーソル移動
        TopOrLastLineInPage, //!< ページ内の行の最初/最後へカーソル移動
        EditPageToBook, //!< 現ページの編集/点字をis_editで切り替え、冊子表示する
        CurrentPageToEditPage, //!< カレントページを編集図形の新規ページにセットする
        EditPageReverse, //!< {編集ページ削除後}直前のページをカレントページとする
        EditLine_Char, //!< テスト用の文字、or文字列をAscii文字からセットするメソッド作成
        SetVerticalLineLeft, //!< 斜線を左上から右下へセットする
        SetVerticalLineRight, //!< 斜線を右下から左上にセットする
        SetVerticalLineDouble, //!< 斜線を左上から右下へと右下から左上へセットを、Toggleで別々に実行させる
        JumpToProblemPageLine, //!< 冊子内の問題行指定番号へ移動させる
        InputSearchWord, //!< 本日はなにを調べますか？　検索する単語をInputBoxから得て調査するメソッド
        SearchNextPageLinePosition, //!< 次ページ指定　冊子内の指定語の次行へ移動させる indexを返す　位置を調査する
        IsSpaceCell, //!< カレント点字セルが空きマスであれば、trueを返す
        IsSpaceLine, //!< カレント行が空き行であれば、trueを返す　行末まで自動的に見る
        JumpToPageLineInStack, //!< 保管してある冊子のページ行を呼び出す
        JumpToPageLineOfChangeContent, //!< 冊子を拡大/縮小した後、ページ行を抽出してその行を呼び出す
        SetPageLineOfItemFromTop, //!< 上に問題行がある行をカレント行から上にスキャンしキャレットセットする
        SetPageLineOfItemFromTopOrBottom, //!< 上下に問題行がある行をカレント行から1ラインづつスキャンしキャレットセットする
        SetPageLineOfNoteFromTopOrBottom, //!< 上下に注記行がある行をカレント行から1ラインづつスキャンしキャレットセットする
        SetContentFromUnderline, //!< 下線内容を仮の教科書化する。下線は、9点セルまで可能である
        ChangeLineFromBottomToTop, //!< 連続ページのライン数を下詰めから上詰めに変更する
        ToEditTabPosition, //!< タブ位置移動へ
        BackFromEditTabPosition, //!< タブ移動をやめて元にもどす
        ToEditSearchWord, //!< 検索語句を記載したキャレット位置へ移動
        BackFromEditSearchWord, //!< 検索語句記載箇所へ移動をやめて元にもどす
        SearchWordForwardInPage, //!< ページ内で検索ワード順方向検索
        SearchWordBackwardInPage, //!< ページ内で検索ワード逆方向検索
        SearchWordForwardInBook, //!< 冊子内で検索ワード順方向検索
        SearchWordBackwardInBook, //!< 冊子内で検索ワード逆方向検索
        SearchWordForwardInProblem, //!< 問題内で検索ワード充足までキャレット前進
        SearchWordForwardRegexInProblem, //!< 問題内で検索ワード充足までキャレット前進
        SearchWordForwardRegexInPage, //!< ひらがな列を正規表現検索、検索語移動
        SearchWordBackwardRegexInPage, //!< ひらがな列を正規表現検索、検索語移動逆
        SearchWordForwardRegexInBook, //!< 冊子でのひらがな列を正規表現検索、検索語移動
        SearchWordBackwardRegexInBook, //!< 冊子でのひらがな列を正規表現検索、検索語移動逆
        SearchWordToNoteLineInPage, //!< ページ内ひらがな列を正規表現検索、指定語を含む注記行カーソルセット
        SearchWordDeleteWord, //!< 探し言葉を消去する
        SearchWordReplaceWord, //!< 探し言葉を置換する
        SearchWordReplaceWordForwardInPage, //!< ページ内で、検索語を置換して次の検索語を検索,ページ内前へ
        SearchWordReplaceWordForward, //!< 指定語を置換して次の検索語を検索をし、indexを返す、ページ単位、前へ
        SearchWordReplaceWordBackward, //!< 指定語を置換して次の検索語を検索をし、indexを返す、ページ単位、後へ
        SearchWordReplaceWordBackwardInpage, //!< ページ内で、検索語を置換して次の検索語を検索,ページ内後へ
        SearchWordForwardInPageHowMany, //!< 冊子内の行数に１行ごと指定語があるか調べ、あれば数を、なければ-1を返す
        SearchWordBackwardInPageHowMany, //!< 冊子内の行数に１行ごと指定語があるか調べ、あれば数を、なければ-1を返す
        /// <summary>
        /// Unlike their InPage counterparts above, these two have no description of their result.
        /// </summary>
        SearchWordForwardInBookHowMany,
        SearchWordBackwardInBookHowMany,
        ResetPageNumber, //!< 指定したタイプにページ番号を再生成する
        ResetContinuousPage, //!< 連続ページをよみこみ、そのページで存在する項目を設定する。
        ClearFromCursorToEndInPageLines, //!< カレント行のカーソル以下をすべて消去する。連続ページ指定
        CopyFromCursorToEndInPageLines, //!< カーソル位置から冊子行末までコピー
        CopyFromTopToCursorInPageLines, //!< 行頭からカーソル位置までコピー
        ClearFromTopToCursorInPagelines, //!<  行頭からカーソル位置までを削除。連続冊子内
        BackFace_OneChar, //!< 1セル点字のキャレットを裏面につける
        BackFace_OneLine, //!< 1行裏面セットする
        BackFace_CursorRight, //!< 裏面打ち機能を使うが、キャレットは右へ進む。
        BackFace_CursorLeft, //!<  裏面打ち機能を使うが、キャレット位置は左に進む
        BackFace_cursorUP, //!< 裏面打ち機能を使うが、キャレット位置は上に進む
        BackFace_cursorDown, //!< 裏面打ち機能を使うが、キャレット位置は下に進む
        SET_BackFace_VerticalLineFromCursor, //!< 裏面誘導線をキャレット位置からセットする
        BrlDisplay_ChangeStatus, //!< 点検/編集モードを切り替える。
        BrlDisplay_ChangeEditBook, //!< 表示中ページを本来の書物にするかどうか、トグルする
        SetTablePage, //!< 表のページを構成する
        ToNormalPageFromTablePage, //!< 表のページから、通常のページに戻す
        SetLineModeToLineMiddleOneDotLine, //!< ラインモード("L"モード)中ドット
        SetLineModeToLimeNormalLine, //!< ラインモード("L"モード)通常の枠
        Calvifen_StackLinePush, //!< 書物ページ行を呼び出し保管する。リストの最後に積む
        Calvifen_StackLinePop, //!< 書物ページ行を呼び出し保管する。保管されているところから元に戻す。
        Calvifen_NextBook, //!< Ｈ２８のページ数で上限なのを改め、現在表示しているページ＋１
        Calvifen_PrevBook, //!< Ｈ２８のページ数で上限なのを改め、現在表示しているページ−１
        Calvifen_ChangeScreenBrlOrKana, //!< スクリーンの表示を点検から編集モードに変更する。
        EikenReformat_ChangeBlank, //!< 英検の「Ａｔｘｂ、　」を「Ａ）＿＿＿＿」にする。
        EikenReformat_Choices, //!< 英検問題の上下に誘導線を付ける

        EikenReformat_Speaker, //!< 英検問題の上下に誘導線を付ける

        EikenReformat_MovingProblem, //!< 英検問題の上下に誘導線を付ける。ただし、点を２文字インデントして書いた時。

        EikenReformat_MakingSpacesForGuide, //!< 日木点協の教科書の行間にスペースを２行入れる。

        RinshouReformat_ChangeBlank, //!< 臨床英語の括弧のブランクを仕様書にそう。
        RinshouReformat_ChangeABC, //!< ＡＢＣパターンに括弧がされてない物は入れる
        RinshouReformat_Choices, //!< 臨床英語の括弧の位置を変更する
        QUALELIAReformat_Speaker, //!< ＩＢＡの問題で「スピーカー」を検索して、大文字に直し、そこの行の改行と、次行のインデントを消す。
        QUALELIAReformat_MovingProblem, //!< ＩＢＡの問題で問題全体に二つインデントが挿入されていた場合、最後に「選択肢」がる場所を探し、そこから上は問題全体に２つインデントされているので直す。

        GTECReformat_ChangeFrame, //!< ＧＴＥＣ枠囲みが「；（」の上にあるのに、行が一個下にある場合は、枠囲み行を一行上にずらす。
        GTECReformat_Choices, //!< ＧＴＥＣの選択肢の上下に誘導線を付ける

        GTECReformat_MovingProblem, //!< ＧＴＥＣ問題の上下に誘導線を付ける。２：行３３行目に”０１”を探す。次行にあれば次次行に下げる。

        GTECReformat_ChangeContinuedNumbers, //!< ＧＴＥＣの空欄補充問題（５３０、５４２）連続空欄を分離する（(１)（２）から(２)））。

        TEAPReformat_MovingLinesInTopPage, //!< ＴＥＡＰの一行目を見出し行から二行目へ移動する。

        TEAPReformat_DeletingLines, //!< ＴＥＡＰの解答用紙一行目を消去する

        TEAPReformat_ToOnePage, //!< ＴＥＡＰ改訂で、問題ページと、解答誘導線ページを一ページにする。

        ZenviliaReformat_Choices, //!< ベネッセの選択肢の上下に誘導線を付ける
        IPa_ReformatChoices, //!< IPaの選択肢の上下に誘導線を付ける
        IPa_ReformatMoveLines, //!< IPaのテキストが改訂後の問題に掛からないので、行を上に二行づらす。

        GyouseiReformat_ChangeBlank, //!< 行政書士のテキストで、「（　　）」を、「（）」に変換し、右に一セルよせる

        Reformat_RemoveMondai, //!< 問題という文字を削除し、下に保管されている文字列を残す
        /// <summary>
        /// Stays as the last member so that it and CalvifenStart bracket every other action by
        /// number. A new action added below it would fall outside that range.
        /// </summary>
        CalvifenEnd,				//!< 点訳ツール終了

    };

    /// <summary>
    /// Internal, so only this assembly can name these values.
    /// </summary>
    internal enum TypeOfResetPageNumber
    {
        /// <summary>
        /// None is 0, so default(TypeOfResetPageNumber) and an unassigned field of this type both
        /// read as None.
        /// </summary>
        None,
        NormalOrUnder,
        SimpleFromfive,
        ToiFromFive,
        mondaiFromFive
    }
}
