/*
 * Three interest kinds numbered 0 to 2, with Gross as the zero default.
 */
namespace PRIVARA.Common
{
    public enum CF_Interest_TypeEnum
    {
        Gross = 0,
        WI = 1,
        Net = 2,
    }
}
