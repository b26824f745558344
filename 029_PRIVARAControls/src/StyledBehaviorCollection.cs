using System.Windows;
using System.Windows.Interactivity;
using JetBrains.Annotations;

namespace PRIVARA.Controls;

/// <summary>
/// List of Behaviors to be applied to the Style
/// </summary>
/// <remarks>
/// If you set a Style on your DataRecordPresenter and add Behaviors to the Style, they are applied to the DataRecordPresenters that use that Style
/// </remarks>
public class StyledBehaviorCollection : FreezableCollection<Behavior>
{
    [UsedImplicitly]
    protected override Freezable CreateInstanceCore()
    {
        // Cloned and frozen copies of a style are built through this factory, so it must return
        // this type to keep the copied behaviors.
        return new StyledBehaviorCollection();
    }
}
