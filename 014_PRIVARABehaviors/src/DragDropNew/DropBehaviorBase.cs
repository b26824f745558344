/*
 * Abstract base for drop-target behaviors attached to an Infragistics DropTarget; its public On*
 * methods forward drag events to abstract hooks that derived classes implement. Setup is lazy. The
 * first OnEnter without a cached data context asks the subclass for that context, reads the drop
 * command and, when enabled, a location validator from it by reflection using configurable
 * property names, and then fetches an indicator element for each flagged DropLocation. The cache
 * lasts until DropDataContext is cleared, so later entries skip these lookups. Indicator
 * placement, validation and command execution are left to subclasses through the protected fields.
 */
using Infragistics.DragDrop;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.Behaviors.DragDropNew
{
    public abstract class DropBehaviorBase : Behavior<DropTarget>
    {
        /// <summary>
        /// Defaults to false. When it is switched on, DropLocationValidatorName must name a
        /// property, because Type.GetProperty rejects a null name.
        /// </summary>
        public static readonly DependencyProperty ValidateDropLocationsInViewModelProperty = DependencyProperty.Register("ValidateDropLocationsInViewModel", typeof(bool), typeof(DropBehaviorBase), new PropertyMetadata(false));

        public static readonly DependencyProperty DropLocationValidatorNameProperty = DependencyProperty.Register("DropLocationValidatorName", typeof(string), typeof(DropBehaviorBase), new PropertyMetadata(null));

        public static readonly DependencyProperty AutoScrollProperty = DependencyProperty.Register("AutoScroll", typeof(bool), typeof(DragBehaviorBase), new PropertyMetadata(false));

        /// <summary>
        /// A flags value. The default None means OnEnter loads no indicators.
        /// </summary>
        public static readonly DependencyProperty DropLocationProperty = DependencyProperty.Register("DropLocation", typeof(DropLocation), typeof(DropBehaviorBase), new PropertyMetadata(DropLocation.None));

        public static readonly DependencyProperty AboveDropIndicatorNameProperty = DependencyProperty.Register("AboveDropIndicatorName", typeof(string), typeof(DropBehaviorBase), new PropertyMetadata(null));

        public static readonly DependencyProperty BelowDropIndicatorNameProperty = DependencyProperty.Register("BelowDropIndicatorName", typeof(string), typeof(DropBehaviorBase), new PropertyMetadata(null));

        public static readonly DependencyProperty OverDropIndicatorNameProperty = DependencyProperty.Register("OverDropIndicatorName", typeof(string), typeof(DropBehaviorBase), new PropertyMetadata(null));

        public static readonly DependencyProperty LeftDropIndicatorNameProperty = DependencyProperty.Register("LeftDropIndicatorName", typeof(string), typeof(DropBehaviorBase), new PropertyMetadata(null));

        public static readonly DependencyProperty RightDropIndicatorNameProperty = DependencyProperty.Register("RightDropIndicatorName", typeof(string), typeof(DropBehaviorBase), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true, so DragEnter asks the command's CanExecute unless location validation
        /// has already decided.
        /// </summary>
        public static readonly DependencyProperty ValidateDropInViewModelProperty = DependencyProperty.Register("ValidateDropInViewModel", typeof(bool), typeof(DropBehaviorBase), new PropertyMetadata(true));

        /// <summary>
        /// Name of the public property on the data context that holds the drop ICommand; GetCommand
        /// reads it by reflection.
        /// </summary>
        public static readonly DependencyProperty DropCommandNameProperty = DependencyProperty.Register("DropCommandName", typeof(string), typeof(DropBehaviorBase), new PropertyMetadata("DropRecordsCommand"));

        private const string DefaultCommandName = "DropRecordsCommand";

        /// <summary>
        /// One third of the element height, used as the size of the top and bottom bands that
        /// select Above or Below.
        /// </summary>
        protected const double AblrWithOnTopPercentage = 0.3333333;

        protected const double AblrPercentage = 0.5;

        protected const string UnableToLocateOverIndicator = "Unable to locate over drop indicator in control template.";

        protected const string OverIndicatorNameNotSpecified = "If DropLocation includes over, OverIndicatorName must be specified.";

        protected const string UnableToLocateAboveIndicator = "Unable to locate above drop indicator in control template.";

        protected const string AboveIndicatorNameNotSpecified = "If DropLocation includes above, OverIndicatorName must be specified.";

        protected const string UnableToLocateBelowIndicator = "Unable to locate below drop indicator in control template.";

        protected const string BelowIndicatorNameNotSpecified = "If DropLocation includes below, OverIndicatorName must be specified.";

        protected const string UnableToLocateLeftIndicator = "Unable to locate left drop indicator in control template.";

        protected const string LeftIndicatorNameNotSpecified = "If DropLocation includes left, OverIndicatorName must be specified.";

        protected const string UnableToLocateRightIndicator = "Unable to locate right drop indicator in control template.";

        protected const string RightIndicatorNameNotSpecified = "If DropLocation includes right, OverIndicatorName must be specified.";

        /// <summary>
        /// Filled by GetCommand; it stays null when the data context has no matching property or
        /// the property's value is not an ICommand.
        /// </summary>
        protected ICommand Command;

        /// <summary>
        /// Filled by GetDropLocationValidator, and only when ValidateDropLocationsInViewModel is on
        /// at first entry.
        /// </summary>
        protected IDropLocationValidator LocationValidator;

        /// <summary>
        /// The indicator fields are set in GetDropIndicators only for locations present in
        /// DropLocation that have a non-blank indicator name; the others stay null.
        /// </summary>
        protected FrameworkElement AboveIndicator;

        protected FrameworkElement BelowIndicator;

        protected FrameworkElement OverIndicator;

        protected FrameworkElement LeftIndicator;

        protected FrameworkElement RightIndicator;

        /// <summary>
        /// Cached view model of the drop target; null means setup has not run or has been reset.
        /// </summary>
        protected object DropDataContext;

        /// <summary>
        /// Because this tests only DropDataContext, a null result from GetDataContext makes every
        /// OnEnter repeat the whole setup.
        /// </summary>
        protected bool DataContextInitialized => DropDataContext != null;

        public bool ValidateDropLocationsInViewModel
        {
            get
            {
                return (bool)GetValue(ValidateDropLocationsInViewModelProperty);
            }
            set
            {
                SetValue(ValidateDropLocationsInViewModelProperty, value);
            }
        }

        public string DropLocationValidatorName
        {
            get
            {
                return (string)GetValue(DropLocationValidatorNameProperty);
            }
            set
            {
                SetValue(DropLocationValidatorNameProperty, value);
            }
        }

        public bool AutoScroll
        {
            get
            {
                return (bool)GetValue(AutoScrollProperty);
            }
            set
            {
                SetValue(AutoScrollProperty, value);
            }
        }

        public DropLocation DropLocation
        {
            get
            {
                return (DropLocation)GetValue(DropLocationProperty);
            }
            set
            {
                SetValue(DropLocationProperty, value);
            }
        }

        public string AboveDropIndicatorName
        {
            get
            {
                return (string)GetValue(AboveDropIndicatorNameProperty);
            }
            set
            {
                SetValue(AboveDropIndicatorNameProperty, value);
            }
        }

        public string BelowDropIndicatorName
        {
            get
            {
                return (string)GetValue(BelowDropIndicatorNameProperty);
            }
            set
            {
                SetValue(BelowDropIndicatorNameProperty, value);
            }
        }

        public string OverDropIndicatorName
        {
            get
            {
                return (string)GetValue(OverDropIndicatorNameProperty);
            }
            set
            {
                SetValue(OverDropIndicatorNameProperty, value);
            }
        }

        public string LeftDropIndicatorName
        {
            get
            {
                return (string)GetValue(LeftDropIndicatorNameProperty);
            }
            set
            {
                SetValue(LeftDropIndicatorNameProperty, value);
            }
        }

        public string RightDropIndicatorName
        {
            get
            {
                return (string)GetValue(RightDropIndicatorNameProperty);
            }
            set
            {
                SetValue(RightDropIndicatorNameProperty, value);
            }
        }

        public bool ValidateDropInViewModel
        {
            get
            {
                return (bool)GetValue(ValidateDropInViewModelProperty);
            }
            set
            {
                SetValue(ValidateDropInViewModelProperty, value);
            }
        }

        public string DropCommandName
        {
            get
            {
                return (string)GetValue(DropCommandNameProperty);
            }
            set
            {
                SetValue(DropCommandNameProperty, value);
            }
        }

        /// <summary>
        /// Set from outside; while it is true, the derived DragOver hides the Over indicator.
        /// </summary>
        public bool Scrolling { get; set; }

        public void OnEnter(DragDropCancelEventArgs e)
        {
            if (!DataContextInitialized)
            {
                // GetDataContext runs first because GetCommand and GetDropLocationValidator read
                // DropDataContext, and subclass indicator lookups may depend on state it sets,
                // such as ControlDropBehavior's TargetControl.
                DropDataContext = GetDataContext();
                GetCommand();
                if (ValidateDropLocationsInViewModel)
                {
                    GetDropLocationValidator();
                }

                if (DropLocation != DropLocation.None)
                {
                    GetDropIndicators();
                }
            }

            // DragEnter runs on every entry, whether or not setup ran.
            DragEnter(e);
        }

        /// <summary>
        /// The remaining On* methods forward to their hooks and keep no state of their own.
        /// </summary>
        public void OnOver(DragDropMoveEventArgs e)
        {
            DragOver(e);
        }

        public void OnLeave(DragDropEventArgs e)
        {
            DragLeave(e);
        }

        public void OnCancel(DragDropEventArgs e)
        {
            DragCancel(e);
        }

        public void OnDragEnd(DragDropEventArgs e)
        {
            DragEnd(e);
        }

        public void OnDrop(DropEventArgs e)
        {
            Drop(e);
        }

        protected abstract object GetDataContext();

        protected abstract void DragEnter(DragDropCancelEventArgs e);

        protected abstract void DragOver(DragDropMoveEventArgs e);

        protected abstract void DragLeave(DragDropEventArgs e);

        protected abstract void DragCancel(DragDropEventArgs e);

        protected abstract void DragEnd(DragDropEventArgs e);

        protected abstract void Drop(DropEventArgs e);

        /// <summary>
        /// The default lookups return a fresh, empty element, so a subclass that does not override
        /// a location still gets a non-null placeholder that sits in no visual tree.
        /// </summary>
        protected virtual FrameworkElement GetAboveIndicator()
        {
            return new FrameworkElement();
        }

        protected virtual FrameworkElement GetBelowIndicator()
        {
            return new FrameworkElement();
        }

        protected virtual FrameworkElement GetLeftIndicator()
        {
            return new FrameworkElement();
        }

        protected virtual FrameworkElement GetRightIndicator()
        {
            return new FrameworkElement();
        }

        protected virtual FrameworkElement GetOverIndicator()
        {
            return new FrameworkElement();
        }

        /// <summary>
        /// Accepts null, and changes only Visible elements, so a Hidden element stays Hidden.
        /// </summary>
        protected void CollapseElement(UIElement element)
        {
            if (element != null && element.Visibility == Visibility.Visible)
            {
                element.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns a scroll provider used while dragging over this target, or null when none
        /// applies.
        /// </summary>
        public abstract IDragScrollProvider GetScrollProvider();

        private void GetDropIndicators()
        {
            if (DropLocation.HasFlag(DropLocation.Above) && !string.IsNullOrWhiteSpace(AboveDropIndicatorName))
            {
                // The ?? fallback keeps each flagged, named indicator non-null even when the
                // lookup finds nothing. For example, DropLocation Above | Over with only
                // OverDropIndicatorName set gives an Over indicator and leaves AboveIndicator
                // null.
                AboveIndicator = GetAboveIndicator() ?? new FrameworkElement();
            }

            if (DropLocation.HasFlag(DropLocation.Below) && !string.IsNullOrWhiteSpace(BelowDropIndicatorName))
            {
                BelowIndicator = GetBelowIndicator() ?? new FrameworkElement();
            }

            if (DropLocation.HasFlag(DropLocation.Over) && !string.IsNullOrWhiteSpace(OverDropIndicatorName))
            {
                OverIndicator = GetOverIndicator() ?? new FrameworkElement();
            }

            if (DropLocation.HasFlag(DropLocation.Left) && !string.IsNullOrWhiteSpace(LeftDropIndicatorName))
            {
                LeftIndicator = GetLeftIndicator() ?? new FrameworkElement();
            }

            if (DropLocation.HasFlag(DropLocation.Right) && !string.IsNullOrWhiteSpace(RightDropIndicatorName))
            {
                RightIndicator = GetRightIndicator() ?? new FrameworkElement();
            }
        }

        private void GetCommand()
        {
            if (DropDataContext == null)
            {
                return;
            }

            // GetProperty finds only a public property with exactly this name; a missing property
            // leaves Command as it was.
            var dropCommandNameProperty = DropDataContext.GetType().GetProperty(DropCommandName);
            if (dropCommandNameProperty == null)
            {
                return;
            }

            // Try to get ICommand
            var command = dropCommandNameProperty.GetValue(DropDataContext, null) as ICommand;
            
            // A value that is not an ICommand, including null, also leaves Command unchanged.
            if (command != null)
            {
                Command = command;
            }
        }

        private void GetDropLocationValidator()
        {
            if (DropDataContext == null)
            {
                return;
            }

            // As with the command, a missing property or a value that does not implement
            // IDropLocationValidator leaves LocationValidator unchanged.
            var dropLocationValidatorProperty = DropDataContext.GetType().GetProperty(DropLocationValidatorName);
            if (dropLocationValidatorProperty == null)
            {
                return;
            }

            var dropLocationValidator = dropLocationValidatorProperty.GetValue(DropDataContext, null) as IDropLocationValidator;
            if (dropLocationValidator != null)
            {
                LocationValidator = dropLocationValidator;
            }
        }
    }
}
