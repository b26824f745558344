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
    /// Defines the size of the symbol points that are drawn
    /// </summary>
    public enum SymbolPointSizeEnum
    {
        /// <summary>
        /// 'Medium'
        /// </summary>
        Medium = 0,

        /// <summary>
        /// 'Micro'
        /// </summary>
        Micro = 3,

        /// <summary>
        /// 'Small'
        /// </summary>
        Small = 1,

        /// <summary>
        /// 'Large'
        /// </summary>
        Large = 2
    }
}
