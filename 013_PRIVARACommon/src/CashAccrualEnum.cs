/*
 * Two accrual timing choices numbered 1 and 2; the default of zero matches neither member.
 */
namespace PRIVARA.Common
{
    public enum CashAccrualEnum
    {
        Mid_Month = 1,
        End_of_Month = 2,
    }
}
