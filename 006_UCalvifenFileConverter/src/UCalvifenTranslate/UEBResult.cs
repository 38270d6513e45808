/*
 * Three outcomes in order: Failure is 0, which is also the default value, then Success, then
 * Perfect.
 */
namespace UCalvifenTranslate
{
    internal enum UEBResult
    {
        Failure,
        Success,
        Perfect, // 完全English2
    };
}
