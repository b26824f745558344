using System.Windows.Controls;

namespace VisualQueryBuilder
{
    /// <summary>
    /// Busy indicator shown while a connection is being opened.
    /// </summary>
    public class Progress : ProgressBar
    {
        public Progress()
        {
            IsIndeterminate = true;
            Width = 150;
            Height = 16;
        }
    }
}
