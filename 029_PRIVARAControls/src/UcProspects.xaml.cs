/*
 * Code-behind for a view bound to the shared ProspectsViewModel that also manages its own
 * scrolling. Outside design mode, the constructor registers a Scenario_Changed handler with a
 * local event object, binds and initializes the view model, and builds the Day and Month
 * granularity choices. A scenario change raises PropertyChanged for IsLinkedVisibility, whose
 * getter reads the current case again. When the control loads inside a UcProjectManager, it
 * disables the scrollbars of the surrounding UcEditForm. Its own OverrideScroller then handles
 * overflow, and UpdateScrollableLayout recomputes that on load and on every size change. Dispose
 * clears the DataContext and releases the event object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Controls
{
    public partial class UcProspects : FormBuilderClass, INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With CallerMemberName, a call from inside a property passes that property's name;
        /// OnScenarioChanged passes the name explicitly because it is not the property itself.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// use delegate member and one real function for EVENT consistency.
        /// </summary>
        private readonly Func<object, PhdEventArgs<string>, bool> _onScenarioChanged;

        // ============================================================================
        // pattern for event handling
        ///   <summary>Local Event Class.  All local event functions are called from this class.  Localizes where event functions are sent. </summary>
        private localEventCl _lclEvent;


        // ------------------------------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        public UcProspects()
        {
            InitializeComponent();
            // In design mode the constructor stops here, so no event is registered, no DataContext
            // is set, and _lclEvent stays null, which Dispose allows for.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            // ---------------------------------------------------------
            // This code is required for the Event Scheme...
            _onScenarioChanged = OnScenarioChanged;
            _lclEvent = new localEventCl();
            // The handler is registered under the key "Scenario_Changed"; when that event is
            // raised, the call reaches OnScenarioChanged through the stored delegate.
            _lclEvent.addEventItem("Scenario_Changed", _onScenarioChanged);


            // Every UcProspects shares the singleton view model, and Initialize runs again each
            // time one is constructed.
            DataContext = PRIVARA.ViewModels.ProspectsViewModel.Instance;
            ViewModels.ProspectsViewModel.Instance.Initialize();
            // Each entry pairs the integer value of a ProspectGranularity member with the label
            // shown to the user.
            Granularity = new List<GranularityDisplay>
            {
                new GranularityDisplay{ Value = (int)ViewModels.ProspectGranularity.Day, Label = "Days"},
                new GranularityDisplay{ Value = (int)ViewModels.ProspectGranularity.Month, Label = "Months"}
            };
        }


        // ----------------------------------------------------------------------------
        // EVENT: Functions tied to events
        private bool OnScenarioChanged(object sender, PhdEventArgs<string> ea)
        {
            // This only raises the notification; the binding then reads IsLinkedVisibility, which
            // asks the current case for its state again.
            OnPropertyChanged(nameof(IsLinkedVisibility));
            return false;
        }


        /// <summary>
        /// Nothing is cached; each read asks CurrentCaseClass whether the scenario is linked,
        /// Visible if so and Collapsed otherwise.
        /// </summary>
        public Visibility IsLinkedVisibility =>
            CurrentCaseClass.CurrentCaseClassInstance.IsLinkedScenario() ? Visibility.Visible : Visibility.Collapsed;


        public List<GranularityDisplay> Granularity { get; set; }

        /// <summary>
        /// Because _lclEvent is set to null after disposal, a second call skips the event disposal.
        /// </summary>
        public override void Dispose()
        {
            DataContext = null;
            if (_lclEvent != null)
            {
                _lclEvent.Dispose();
                _lclEvent = null;
            }
        }


        private void OnProspectsLoaded(object sender, RoutedEventArgs e)
        {
            // -- Determine if this UserControl is being displayed in a Project Manager window, or some other window
            if (this.GetParentObject() is not UcProjectManager)
            {
                // In any other parent the method returns before UpdateScrollableLayout, so the
                // layout is only updated by later size changes.
                return;
            }

            // -- Set owning window to external scrollbar mode
            UcEditForm editForm = this.TryFindParent<UcEditForm>();
            // The expected structure is a UcEditForm ancestor whose Content is a Grid whose first
            // child is a ScrollViewer; if any link is missing, the outer form is left as it is.
            if (editForm == null)
                return;

            if (editForm.Content is not Grid grid || grid.Children.Count == 0)
                return;

            if (grid.Children[0] is ScrollViewer scroller)
            {
                // With scrolling disabled, the outer viewer measures its content to the viewport
                // size, so this control gets a finite size and its own OverrideScroller can decide
                // when to scroll.
                scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                scroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;

                if (scroller.Content is FrameworkElement root)
                {
                    // Clearing the explicit and minimum sizes lets the outer content stretch to
                    // the viewer instead of keeping a fixed size.
                    root.ClearValue(WidthProperty);
                    root.ClearValue(HeightProperty);
                    root.ClearValue(MinWidthProperty);
                    root.ClearValue(MinHeightProperty);
                    root.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
                    root.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
                }
            }

            UpdateScrollableLayout();
        }

        private void OnProspectsSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateScrollableLayout();
        }


        private void OnOptionsGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateScrollableLayout();
        }


        /// <summary>
        /// The needed height is the options height plus the button row height plus the minimum
        /// height of the data grid row. For example, with values of 300, 40 and 200 the total is
        /// 540: if OverrideScroller is 500 high, the vertical scrollbar becomes Auto and LayoutRoot
        /// is fixed at 540 so the content can scroll; if it is 600 high, the scrollbar is disabled
        /// and the height returns to NaN so the content fills the space.
        /// </summary>
        private void UpdateScrollableLayout()
        {
            double optionsHeight = OptionsGrid.ActualHeight;
            double buttonHeight = ButtonRow.ActualHeight;
            double minGraphHeight = DataGridRow.MinHeight;
            double height = optionsHeight + buttonHeight + minGraphHeight;
            if (OverrideScroller.ActualHeight < height)
            {
                // The state is written only when it differs from the target, whether the
                // visibility is not Auto yet or the height is unset or different.
                if (OverrideScroller.VerticalScrollBarVisibility != ScrollBarVisibility.Auto ||
                    double.IsNaN(LayoutRoot.Height) || Utils.NumberNotEquals(LayoutRoot.Height, height))
                {
                    OverrideScroller.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    LayoutRoot.Height = height;
                }
            }
            else if (OverrideScroller.VerticalScrollBarVisibility != ScrollBarVisibility.Disabled ||
                     !double.IsNaN(LayoutRoot.Height))
            {
                OverrideScroller.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                LayoutRoot.Height = double.NaN;
            }

            // The width threshold is the options width plus 6, the same 4 + 1 + 1 used below. For
            // example, options 700 wide and a scroller 690 wide gives 690 < 706, so horizontal
            // scrolling turns on and LayoutRoot.Width becomes 706.
            if (OverrideScroller.ActualWidth < OptionsGrid.ActualWidth + 6)
            {
                const double width = 4 + 1 + 1;
                if (OverrideScroller.HorizontalScrollBarVisibility != ScrollBarVisibility.Auto ||
                    double.IsNaN(LayoutRoot.Width) || Utils.NumberNotEquals(LayoutRoot.Width, LayoutRoot.MinWidth))
                {
                    OverrideScroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    LayoutRoot.Width = OptionsGrid.ActualWidth + width;
                }
            }
            else if (OverrideScroller.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled ||
                     !double.IsNaN(LayoutRoot.Width))
            {
                // Width NaN returns LayoutRoot to automatic sizing once the options fit.
                OverrideScroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                LayoutRoot.Width = double.NaN;
            }
        }


        /// <summary>
        /// If the ComboBox drop down is opening, then add a new AutomationId to the Popup.
        /// That AutomationId will be used in the CodedUI test by the UITest.GetChildAutomationElement method.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProjectComboBox_DropDownOpened(object sender, EventArgs e)
        {
            // Senders other than a ComboBox are ignored, and if the template has no element named
            // "Popup", nothing is set.
            if (sender is not ComboBox comboBox) return;
            // get the defined automation control.
            if ((comboBox.Template.FindName("Popup", comboBox) as System.Windows.Controls.Primitives.Popup) is
                { } popup)
            {
                popup.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, "Prospectmenu2");
            }
        }
    }
}
