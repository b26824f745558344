/*
 * Hosts the cut-off settings of the current case, with a drop-down button offering one menu item
 * per cut-off product. The constructor builds the menu first, then, outside the designer, binds to
 * the current-case singleton, subscribes to "Case_Changed" and applies the incremental lock.
 * Whenever the case changes, the control is disabled while the eco options follow the incremental
 * base case, with a tooltip saying so. Dispose drops the binding and the subscription objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels;

// ReSharper disable once CheckNamespace

namespace PRIVARA.Controls;

/// <summary>
/// Interaction logic for UcEcoCutOffs.xaml
/// </summary>
public partial class UcEcoCutOffs : FormBuilderClass
{
    #region Fields =================================================================================================
    /// <summary>
    /// Filled by CreateCommands; each item runs the case's AddCutOffCommand with its own product as
    /// the parameter.
    /// </summary>
    [UsedImplicitly] public List<MenuItem> Commands;
    #endregion

    #region Constructor  ============================================================================================= 

    /// <summary>
    /// Default Constructor used by the XamlParser.
    /// </summary>
    public UcEcoCutOffs()
    {
        InitializeComponent();
        // Runs before the design-mode check, so the menu is built in the designer too; it is built
        // only once here, and later case changes do not rebuild it.
        CreateCommands();

        foreach (var mi in Commands)
        {
            DropButton.AddMenuItem(mi);
        }

        if (DesignerProperties.GetIsInDesignMode(this))
        {
            return;
        }

        _lclEvent = new localEventCl();
        _onCaseChanging = OnCaseChanging;
        _lclEvent.addEventItem("Case_Changed", _onCaseChanging);

        DataContext = CurrentCaseCl.Instance;
        CheckForIncrementalDisable();
    }

    #endregion

    #region Private Methods =========================================================================================

    /// <summary> 
    /// Create the Commands that will be used in the DropDownButton.
    /// </summary>
    private void CreateCommands()
    {
        Commands = new List<MenuItem>();
        if (CurrentCaseCl.Instance.CutOffProducts == null)
        {
            return;
        }

        foreach (var cutOffProduct in CurrentCaseCl.Instance.CutOffProducts)
        {
            // Products with a CorpProductId of 0 get no menu item.
            if (cutOffProduct.CorpProductId == 0) continue;
            Commands.Add(new MenuItem
            {
                Header = cutOffProduct.Label,
                Command = CurrentCaseCl.Instance.AddCutOffCommand,
                CommandParameter = cutOffProduct
            });
        }
    }

    #endregion

    #region IDisposable ============================================================================================== 

    private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
    private localEventCl _lclEvent;

    public override void Dispose()
    {
        DataContext = null;
        // Null-conditional because in the designer the constructor returns before the event object
        // is created.
        _lclEvent?.Dispose();
        _onCaseChanging = null;
        _lclEvent = null;
    }
    #endregion IDisposable

    #region Private Methods ========================================================================================== 

    private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
    {
        CheckForIncrementalDisable();
        return false;
    }

    private void CheckForIncrementalDisable()
    {
        IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.EcoOptionsIsIncremental;
        // Cleared on every check so the locked message does not remain once the control is enabled
        // again.
        ClearValue(ToolTipProperty);
        if (IsEnabled) return;

        ToolTip = "Eco Options are linked to the incremental base case.";
        // Needed because WPF hides tooltips on disabled elements by default.
        SetValue(ToolTipService.ShowOnDisabledProperty, true);
    }
    #endregion Private Methods
}
