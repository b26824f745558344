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
    /// Defines the cornet for the titles
    /// </summary>
    public enum TitlesLocationEnum
    {
        /// <summary>
        /// No corner values here; 0 is not a valid location.
        /// </summary>
        TopTitles = 1,
        BottomTitles = 2,
    }
}
