/*
 * Describes a graph note control: its view model, its edit text box and main border, its edit and
 * highlight state, and the size, opacity and clip values that layout code reads or sets.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BralaNor
{
    public interface IGraphNoteControl
    {
        GraphNoteControlViewModel ViewModel { get; }
        TextBox EditTextElement { get; }
        Border MainBorderElement { get; }
        bool IsEditable { get; }
        bool IsInEditMode { get; set; }
        bool IsHighlighted { get; set; }
        void HighlightNoteOnMouseAction(bool highlightNote);
        void EditNote();
        void EnterEditMode();
        void AcceptEdit();
        /// <summary>
        /// These members match names on WPF's FrameworkElement and UIElement, so a control deriving
        /// from those types already provides them.
        /// </summary>
        event RoutedEventHandler Loaded;
        Size DesiredSize { get; }
        double ActualWidth { get; }
        double MinWidth { get; }
        double ActualHeight { get; }
        double MinHeight { get; }
        double Opacity { get; set; }
        Geometry Clip { get; set; }
    }
}
