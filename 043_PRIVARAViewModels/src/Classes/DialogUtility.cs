using System;
using PRIVARA.Core;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.Classes
{
    public class DialogUtility
    {
        /// <summary>
        /// Shows an error message with an OK button.
        /// </summary>
        public void ShowError(string message)
        {
            DialogService.Instance.ShowMessage(message, UIResources.DialogErrorTitle, false, null, null, PrivaraMessageBoxModes.Error);
        }
    }
}
