/*
 * Two currency choices numbered 1 and 2; the default of zero matches neither member.
 */
namespace PRIVARA.Common
{
    public enum CorpCurrencyEnum
    {
        UsDollar = 1,
        CanadianDollar = 2,
    }
}
