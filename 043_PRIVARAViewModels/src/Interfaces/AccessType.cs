/*
 * Three access choices, Public, Private and All, valued 0 to 2.
 */
namespace PRIVARA.ViewModels.Interfaces
{
    public enum AccessType
    {
        Public = 0,
        Private = 1,
        All = 2
    }
}
