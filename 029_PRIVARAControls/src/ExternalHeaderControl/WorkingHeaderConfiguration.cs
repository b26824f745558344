using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Controls.ExternalHeaderControl
{
    /// <summary>
    /// The values an external header is laid out from, taken at one time: its parts, the grid and
    /// field layout it heads, and the layout's fields grouped by where they are fixed.
    /// </summary>
    public class WorkingHeaderConfiguration
    {
        public Grid HeaderContentGrid { get; set; }
        public ScrollViewer HeaderScrollViewer { get; set; }
        public ContentPresenter LeftSpacer { get; set; }
        public DataPresenterBase DataPresenter { get; set; }
        public double LeftIndentation { get; set; }
        public double FixedFieldSplitterWidth { get; set; }
        public DataTemplate FixedFieldSplitterTemplate { get; set; }
        public DataTemplate HeaderTemplate { get; set; }
        public double MinimumHeaderWidth { get; set; }
        public double ResizeHandleWidth { get; set; }

        public FieldLayout FieldLayout { get; set; }
        public List<Field> OrderedFixedNearFields { get; set; } = new List<Field>();
        public List<Field> OrderedScrollableFields { get; set; } = new List<Field>();
        public List<Field> OrderedFixedFarFields { get; set; } = new List<Field>();
        /// <summary>The last field shown.</summary>
        public Field LastField { get; set; }
        /// <summary>The one field whose width follows the grid's; null when every width is fixed.</summary>
        public Field VariableField { get; set; }
    }
}
