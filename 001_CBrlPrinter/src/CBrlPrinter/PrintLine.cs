/*
 * Holds a Line, a ULine and a Width; the constructor sets both strings to null and Width to -1.
 */
namespace CBrlPrinter
{
    public class PrintLine
    {
        public string Line;
        public string ULine;
        public int Width;
        public PrintLine()
        {
            Line = null;
            ULine = null;
            Width = -1;
        }
    }
}
