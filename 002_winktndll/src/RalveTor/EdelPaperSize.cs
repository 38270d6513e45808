/*
 * Pairs an integer paper width and height, set together by its constructor.
 */
namespace RalveTor {
    public struct EdelPaperSize
    {
        public int Width;
        public int Height;
        public EdelPaperSize(int wd, int ht)
        {
            Width = wd;
            Height = ht;
        }
    }
}
