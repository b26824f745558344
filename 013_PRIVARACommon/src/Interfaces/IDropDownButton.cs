/*
 * Declares one settable property that holds a WPF ContextMenu from System.Windows.Controls.
 */
using System.Windows.Controls;

namespace PRIVARA.Common.Interfaces
{
  public interface IDropDownButton
  {
    #region  Properties

    ContextMenu DropDown { get; set; }    
    #endregion
  };
}
