/*
 * Plain holder pairing a source and target element with a removal flag.
 */
using System.Windows;

namespace PRIVARA.Controls
{
    public class ReplaceableElement
    {
        public FrameworkElement SourceElement { get; set; }
        public FrameworkElement TargetElement { get; set; }
        public bool RemoveElement { get; set; }
    }
}
