/*
 * Returns the drop locations allowed for a given drop command parameter.
 */
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.Interfaces
{
    public interface IDropLocationValidator
    {
        DropLocation GetValidLocations(DropCommandParameterNew parameter);
    }
}
