/*
 * Nine ordered levels, from None at 0 through Seven at 7 to Full at 8.
 */
namespace UCalvifenTranslate
{
    public enum ContractLevel
    {
        None, One, Two, Three, Four, Five, Six, Seven, Full
    };
}
