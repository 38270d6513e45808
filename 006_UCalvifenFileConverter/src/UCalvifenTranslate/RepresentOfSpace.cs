namespace UCalvifenTranslate
{
    public enum RepresentOfSpace
    {
        /// <summary>
        /// start = -1 puts Normal at 0; the real members 0 to 2 lie strictly between start and end.
        /// </summary>
        start = -1,
        Normal, // 通常のスペースで処理する場合
        SquareInLeft, // J5'　□ができる場合
        SquareInLine, // J5"　□ができる場合
        end
    };
}
