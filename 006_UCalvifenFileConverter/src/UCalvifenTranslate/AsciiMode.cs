/*
 * Names three character classes, Lower, Upper and Number, valued 0 to 2 in order.
 */
namespace UCalvifenTranslate
{
    public enum AsciiMode
    {
        Lower,
        Upper,
        Number,
    }
}
