using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Controls
{
    /// <summary>
    /// A custom window editor for getting the name of the new database during a restore process.
    /// </summary>
    public partial class UcDatabaseManagerRestoreDBPrompt : UserControl
    {
        /// <summary>
        /// Class Constructor.
        /// </summary> 
        public UcDatabaseManagerRestoreDBPrompt()
        {
            // The new database name is entered in NameTextBox, which has no code-behind handling
            // of its own.
            this.InitializeComponent();
        }
    }
}
