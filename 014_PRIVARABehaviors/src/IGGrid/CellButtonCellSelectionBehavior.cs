/*
 * Binds the attached button's Visibility to three flags of the nearest enclosing
 * CellValuePresenter: whether its record is under the mouse, whether its record is selected and
 * whether the cell itself is selected. A multi-value converter merges the three flags into one
 * Visibility. The binding is built once in the constructor and applied when the behavior attaches.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Converters;

namespace PRIVARA.Behaviors.IGGrid
{
  public class CellButtonCellSelectionBehavior : Behavior<Button>
  {
    private readonly BindingBase _hoverBinding;

    public CellButtonCellSelectionBehavior()
    {
      var converter = new MultiBoolToVisibilityConverter { ConverterMode = MultiMode.One };
      var multiBinding = new MultiBinding { Converter = converter };

      multiBinding.Bindings.Add(new Binding(nameof(CellValuePresenter.IsMouseOverRecord))
      {
        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(CellValuePresenter) }
      });

      multiBinding.Bindings.Add(new Binding(nameof(CellValuePresenter.IsRecordSelected))
      {
        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(CellValuePresenter) }
      });

      multiBinding.Bindings.Add(new Binding(nameof(CellValuePresenter.IsSelected))
      {
        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(CellValuePresenter) }
      });

      _hoverBinding = multiBinding;
    }

    protected override void OnAttached()
    {
      base.OnAttached();

      // Each source uses a FindAncestor lookup, so the binding resolves only when the button sits
      // inside a CellValuePresenter's visual tree.
      AssociatedObject.SetBinding(UIElement.VisibilityProperty, _hoverBinding);
    }
  }
}
