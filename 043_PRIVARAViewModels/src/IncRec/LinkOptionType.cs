/*
 * Names three link option kinds with explicit values 0, 1 and 2.
 */
namespace PRIVARA.ViewModels.IncRec
{
    public enum LinkOptionType
    {
        Static = 0,
        Stream = 1,
        Template = 2,
    }
}
