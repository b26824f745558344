/*
 * Kinds of id value: string, number, date and static-variable forms.
 */
namespace PRIVARA.ViewModels
{
    public enum e_IdType
    {
        Str,
        Num,
        StatVar,
        GlobStatVar,
        Date,
        StatVarDate,
        GlobStatVarDate
    }
}
