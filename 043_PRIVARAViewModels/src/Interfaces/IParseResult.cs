/*
 * Flags whether parsing produced an error.
 */
namespace PRIVARA.ViewModels.Interfaces
{
    public interface IParseResult
    {
        bool ParseError { get; set; }
    }
}
