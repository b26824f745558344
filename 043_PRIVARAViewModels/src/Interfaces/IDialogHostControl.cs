/*
 * Wraps a dialog window for view models. Data context, title, close-button visibility and resizing
 * are set through properties. ShowDialog returns a nullable result. Loaded, Closing and Closed
 * events report the window's lifetime, and CloseButtonPressed reports whether the close button was
 * used.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace PRIVARA.ViewModels.Interfaces
{
    public interface IDialogHostControl
    {
        event EventHandler Closed;
        event RoutedEventHandler Loaded;
        event CancelEventHandler Closing;
        object DataContext { get; set; }
        Boolean IsResizable { get; set; }
        String Title { get; set; }
        Visibility CloseButtonVisibility { get; set; }
        Boolean CloseButtonPressed { get; }
        Boolean IsVisible { get; }
        object GetContent();
        string AutomationId { get; set; }
        void Close();
        bool? ShowDialog();
    }
}
