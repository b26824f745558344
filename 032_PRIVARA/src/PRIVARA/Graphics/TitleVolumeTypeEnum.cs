using PRIVARA.Common;

using Infragistics.Windows.Editors;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using EcoIface;
using System.Windows;
using PRIVARA.Graphics.ViewModels;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Defines the values related to the VolumeType property
    /// </summary>
    public enum TitleVolumeTypeEnum
    {
        /// <summary>
        /// Starts at 1, so a default of 0 matches no volume type.
        /// </summary>
        AsOfCum = 1,
        RemToEcoEur = 2,
        EconomicEur = 3,
        EOPCum = 4,
    }
}
