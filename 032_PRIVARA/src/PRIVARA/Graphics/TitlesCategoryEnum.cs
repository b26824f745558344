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
    /// Defines title category. Even if stored as string, please make sure to update GraphCaseTitlesStack.cs if changes here
    /// </summary>
    public enum TitlesCategoryEnum
    {
        /// <summary>
        /// Stored as its name string, so renaming a member breaks saved data even though the order
        /// does not matter.
        /// </summary>
        Regular,
        IDCodes,
        Fluids,
        Volumetrics
    }
}
