/*
 * Implements IGraphNoteControl as a note that cannot be edited. It exposes no edit box or border,
 * and its edit and highlight methods do nothing. Only IsHighlighted stores a value. ViewModel is
 * null whenever DataContext is not a GraphNoteControlViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace BralaNor
{
    /// <summary>
    /// Watermark Control
    /// </summary>
    public partial class WatermarkControl : UserControl, IGraphNoteControl
    {

        #region Constructor

        public WatermarkControl()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>Note View Model</summary>
        public GraphNoteControlViewModel ViewModel { get => DataContext as GraphNoteControlViewModel; }

        public TextBox EditTextElement { get => null; }

        public Border MainBorderElement { get => null; }

        public bool IsEditable { get => false; }

        /// <summary>
        /// The setter throws away its value, so this property always reads false.
        /// </summary>
        public bool IsInEditMode { get => false; set { } }

        public bool IsHighlighted { get; set; }

        public void HighlightNoteOnMouseAction(bool highlightNote)
        {
            
        }
        public void EditNote()
        {

        }
        public void EnterEditMode()
        {

        }
        public void AcceptEdit()
        {

        }
    }
}
