/*
 * Code-behind for an eco options control that fills a drop-button menu with one entry for each
 * product that has a non-zero CorpProductId. Every entry runs the shared AddAdjVolumeCommand with
 * its product. At run time the control binds to CurrentCaseCl.Instance and subscribes to
 * "Case_Changed", so the enabled state follows the incremental flag of each new case.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PhdEventArgs = PRIVARA.EventManager.PhdEventArgs<string>;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.Controls
{
    public partial class UcEcoVolumeMultiplier : UserControl, IFormBuilderComponent
    {
        public List<MenuItem> Commands;
        private Func<object, PhdEventArgs, bool> _onCaseChanging;
        private localEventCl _lclEvent;

        public UcEcoVolumeMultiplier()
        {
            InitializeComponent();
            // The menu is built before the design-mode check, so this part also runs in the
            // designer. It is filled once, so later changes to VolumeMultiProducts do not reach
            // the menu.
            CreateCommands();
            foreach (MenuItem cm in Commands)
            {
                DropButton.AddMenuItem(cm);
            }
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            _lclEvent = new localEventCl();
            _onCaseChanging = OnCaseChanging;
            _lclEvent.addEventItem("Case_Changed", _onCaseChanging);
            DataContext = CurrentCaseCl.Instance;
            CheckForIncrementalDisable();
        }

        #region Creation

        private void CreateCommands()
        {
            Commands = new List<MenuItem>();
            // With no product list, Commands stays an empty list, and the loop in the constructor
            // adds nothing.
            if (CurrentCaseCl.Instance.VolumeMultiProducts == null) return;
            foreach (var item in CurrentCaseCl.Instance.VolumeMultiProducts)
            {
                if (item.CorpProductId == 0) continue;
                // Each entry uses the one shared command and tells products apart only by
                // CommandParameter, which is the product object itself.
                Commands.Add(new MenuItem {Header = item.Label, Command = CurrentCaseCl.Instance.AddAdjVolumeCommand, CommandParameter = item});
            }
        }

        #endregion

        #region Disposal

        public void Dispose()
        {
            DataContext = null;
            if (_lclEvent != null)
            {
                _lclEvent.Dispose();
                // The delegate is released only together with a non-null _lclEvent, which is set
                // only outside design mode.
                _onCaseChanging = null;
                _lclEvent = null;
            }
        }

        #endregion

        #region Event Handlers

        private bool OnCaseChanging(object sender, PhdEventArgs ea)
        {
            CheckForIncrementalDisable();

            return false;
        }


        #endregion

        #region Helpers

        private void CheckForIncrementalDisable()
        {
            // While eco options are incremental, the control is disabled, along with its drop
            // button. The tooltip is cleared first so that a re-enabled control shows none.
            IsEnabled = !CurrentCaseClass.CurrentCaseClassInstance.EcoOptionsIsIncremental;
            ClearValue(ToolTipProperty);
            if (IsEnabled) return;
            ToolTip = "Eco Options are linked to the incremental base case.";
            // Lets the tooltip show even though the control is disabled at this point.
            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }

        public void OnFormDeactivated()
        {
        }

        #endregion


        #region IFormBuilderComponent Members

        /// <summary>
        /// Explicit implementation that forwards to Control.Template, so callers working through
        /// IFormBuilderComponent read and set this control's own template.
        /// </summary>
        ControlTemplate IFormBuilderComponent.Template
        {
            get => Template;
            set => Template = value;
        }

        #endregion
    }

    //Misc
    #region ComboOption

    public class ComboOption
    {
        public int Value { get; set; }
        public string Label { get; set; }
    }

    #endregion
}
