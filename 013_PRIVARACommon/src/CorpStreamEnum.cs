/*
 * Ten stream kinds numbered 0 to 9 in order, with Base_Value as the zero default.
 */
namespace PRIVARA.Common
{
    public enum CorpStreamEnum
    {
        Base_Value = 0,
        Shrunk_Volume = 1,
        Revenue = 2,
        Op_Cost = 3,
        Trans_Cost = 4,
        Other_Cost = 5,
        Well_Cost = 6,
        Fixed_Cost = 7,
        State_Tax = 8,
        Local_Tax = 9,
    }
}
