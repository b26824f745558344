using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIVARA.Controls;

/// <summary>
/// Interaction logic for PrivaraMessageBox.xaml
/// </summary>
public partial class PrivaraMessageBox
{
    /// <summary>
    /// Pairs with the XAML's Loaded handler, which InitializeComponent wires up; focus only moves
    /// once the control is loaded.
    /// </summary>
    public PrivaraMessageBox()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Loaded can fire before rendering completes, so focusing is posted to the dispatcher queue
    /// instead of done here.
    /// </summary>
    private void OnMessageBoxLoaded(object sender, RoutedEventArgs e)
    {
        // Set keyboard focus to the default button 
        // Wait to the window finishes loading to prevent
        // changing focus before UI has been rendered.
        Dispatcher.BeginInvoke(new System.Action(()=>{ Keyboard.Focus(DefaultButton); }));
    }
}
