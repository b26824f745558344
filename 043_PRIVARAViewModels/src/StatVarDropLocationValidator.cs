/*
 * Decides where a dragged item may land in a static-variables view: a drop over the target is
 * allowed whenever the parameter, its data and its target object are all present, and refused
 * otherwise.
 */
using System;

using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.ViewModels
{
    public class StatVarDropLocationValidator : IDropLocationValidator
    {
        private readonly MctStaticVariablesViewModel _sortViewModel;

        public StatVarDropLocationValidator(MctStaticVariablesViewModel viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");
            this._sortViewModel = viewModel;
        }

        public DropLocation GetValidLocations(DropCommandParameterNew parameter)
        {
            // The only possible results are None and Over; no other position is ever returned.
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
                return DropLocation.None; // Nothing dropped

            return DropLocation.Over;
        }
    }
}
