/*
 * Exposes a settable list of top-level tree node groups.
 */
using System.Collections.Generic;

namespace PRIVARA.ViewModels
{
    public interface ISearchableViewModel
    {
        IList<TreenodeGroupsViewModel> ToplevelList { get; set; }
    }
}
