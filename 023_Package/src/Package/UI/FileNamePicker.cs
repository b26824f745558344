/*
 * Asks the user for a SQL script with an open-file dialog and returns the chosen path, or the
 * previous value when the dialog is cancelled or closed.
 */
using Microsoft.Win32;

namespace Package.UI
{
    public class FileNamePicker : IFileNamePicker
    {
        public string PickFileName(string previousFileName)
        {
            var pickFileDialogue = new OpenFileDialog{Title = "Open SQL Script"};

            var dialogResult = pickFileDialogue.ShowDialog();
            // ShowDialog returns a nullable bool that is true only when the user confirms a file.
            if (dialogResult.HasValue && dialogResult.Value)
                return pickFileDialogue.FileName;
            return previousFileName;
        }
    }
}
