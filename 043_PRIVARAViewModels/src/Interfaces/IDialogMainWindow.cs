/*
 * Handlers a main window supplies for when its light-box stack empties or fills.
 */
using System;

namespace PRIVARA.ViewModels.Interfaces
{
    public interface IDialogMainWindow
    {
        void InstanceLightBoxStackEmpty(object sender, EventArgs e);
        void InstanceLightBoxStackPopulated(object sender, EventArgs e);
    }
}
