using Infragistics.Windows.Editors;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.Graphics;
using EcoIface;
using System.Windows;
using PRIVARA.Graphics.ViewModels;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Defines roles for ProductDATA data
    /// </summary>
    public enum ProdRoleEnum
    {
        /// <summary>
        /// Historical Data
        /// </summary>
        history = 1,
        /// <summary>
        /// Daily prod data
        /// </summary>
        daily = 2,
        /// <summary>
        /// Projections
        /// </summary>
        projection = 3
            
    }
    /// <summary>
    /// Controls how/if graph axis display will be an partially zoomed
    /// Values are associated with Graph_YDeltaModeId
    /// </summary>
    // all codes must be also defined in GraphyAxisMode Table
    public enum YAxisScalingMode
    {
        /// <summary>
        /// The sentinel -999 lies outside the range of real delta mode ids, so it can be told apart
        /// from them.
        /// </summary>
        AutoScale = -999,
    };

}
