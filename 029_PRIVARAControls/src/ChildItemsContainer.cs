/*
 * Item container that records a tab number and counts the UIElement items DesignTime.CanBeTabbed
 * accepts.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using PRIVARA.Behaviors;
using PRIVARA.Constants;
using PRIVARA.Converters;
using PRIVARA.Core;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    public class ChildItemsContainer : ItemsContainer
    {
        public int TabNumber { get; set; }

        /// <summary>
        /// Non-UIElement items are skipped; recounted on every read.
        /// </summary>
        public int NumberOfTabbedControls => Items.OfType<UIElement>().Where(DesignTime.CanBeTabbed).Count();
    }
}
