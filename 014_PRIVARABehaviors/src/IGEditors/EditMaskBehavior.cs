/*
 * Shows one mask while the masked editor is idle and a different mask while it is being edited. On
 * Loaded, the editor's current Mask is saved as the display mask, or a numeric default is used if
 * none was set. Entering edit mode swaps in EditMask when it has text. Leaving edit mode writes
 * the saved display mask back.
 */
using System.Windows;
using System.Windows.Interactivity;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Editors.Events;

namespace PRIVARA.Behaviors.IGEditors;

/// <summary>
/// Behavior that swaps the edit mask for the provided mask for inline reoccurring edit masks
/// </summary>
public class EditMaskBehavior : Behavior<XamMaskedEditor>
{
    /// <summary>
    /// Display mask used when the editor has no Mask of its own at the time it loads.
    /// </summary>
    private const string DefaultNumericMask = "{double:-9.2}";
    /// <summary>
    /// Set only in OnEditorLoaded and restored on every EditModeEnded, so it must be captured
    /// before the first edit ends.
    /// </summary>
    private string _displayMask;

    public static readonly DependencyProperty EditMaskProperty =
        DependencyProperty.Register(nameof(EditMask), typeof(string), typeof(EditMaskBehavior), new PropertyMetadata(null));

    public string EditMask
    {
        get => (string)GetValue(EditMaskProperty);
        set => SetValue(EditMaskProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.Loaded += OnEditorLoaded;
        AssociatedObject.EditModeStarted += OnEditorEditModeStarted; ;
        AssociatedObject.EditModeEnded += OnEditorEditModeEnded;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.Loaded -= OnEditorLoaded;
        AssociatedObject.EditModeStarted -= OnEditorEditModeStarted;
        AssociatedObject.EditModeEnded -= OnEditorEditModeEnded;
    }

    private void OnEditorLoaded(object sender, RoutedEventArgs e)
    {
        // Read at Loaded, so any Mask set in markup or style is already on the editor and becomes
        // the idle mask.
        _displayMask = AssociatedObject.Mask;

        // default to numeric
        if (string.IsNullOrWhiteSpace(_displayMask))
        {
            _displayMask = DefaultNumericMask;
            AssociatedObject.Mask = _displayMask;
        }
    }

    private void OnEditorEditModeStarted(object sender, EditModeStartedEventArgs e)
    {
        // A blank EditMask leaves the display mask in place while editing, and the later restore
        // just reassigns the same value.
        if (string.IsNullOrWhiteSpace(EditMask))
        {
            return;
        }

        AssociatedObject.Mask = EditMask;
    }

    private void OnEditorEditModeEnded(object sender, EditModeEndedEventArgs e)
    {
        AssociatedObject.Mask = _displayMask;
    }
}
