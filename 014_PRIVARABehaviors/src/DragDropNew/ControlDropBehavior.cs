/*
 * Drop-target behavior for a templated Control. On first entry, the base class resolves the
 * control's view model, command and indicator elements. DragEnter then packs the dragged data and
 * the target object into a DropCommandParameterNew and decides between Move and None. DragOver
 * picks Above, Below or Over from where the pointer sits in the element, shows that template
 * indicator, hides the previous one and nudges the inner ScrollViewer near the edges. Drop stamps
 * the chosen location on the same parameter and runs the command, and a DataContext change on the
 * control clears the cached view model and command.
 */
using Infragistics.DragDrop;
using Infragistics.Windows;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Editors;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.DragDropNew
{
    public class ControlDropBehavior : DropBehaviorBase
    {
        /// <summary>
        /// Built once in DragEnter and reused by Drop, so the command receives the data captured at
        /// entry plus the location from the last DragOver.
        /// </summary>
        protected DropCommandParameterNew Parameter;

        /// <summary>
        /// Set by ConfigureDropIndicator on each DragOver; it keeps its previous value when no
        /// location is possible at the pointer.
        /// </summary>
        protected DropLocation CurrentIndicatorPosition;

        /// <summary>
        /// Locations the view model's validator allowed at DragEnter; ConfigureDropIndicator
        /// intersects the DropLocation flags with it, and Drop resets it to None.
        /// </summary>
        private DropLocation _validDropLocation;

        /// <summary>
        /// Indicator shown by the latest DragOver; it is collapsed on leave, cancel, end and drop.
        /// </summary>
        private UIElement _currentIndicator;

        /// <summary>
        /// Indicator from the previous DragOver, compared with the current one so that switching
        /// from, say, Above to Over hides the old element.
        /// </summary>
        private UIElement _lastIndicator;

        private Control _targetControl;

        /// <summary>
        /// The setter moves the DataContextChanged subscription from the old control to the new
        /// one, so only the current control can reset the cached view model; assigning the same
        /// control does nothing.
        /// </summary>
        protected Control TargetControl
        {
            get
            {
                return _targetControl;
            }
            set
            {
                if (_targetControl == value)
                {
                    return;
                }
                if (_targetControl != null)
                {
                    _targetControl.DataContextChanged -= OnTargetControlDataContextChanged;
                }
                _targetControl = value;
                if (_targetControl != null)
                {
                    _targetControl.DataContextChanged += OnTargetControlDataContextChanged;
                }
            }
        }

        /// <summary>
        /// Name of a ScrollViewer that GetScrollProvider looks for, first among the target
        /// control's ancestors and then among its descendants; a blank name means no scroll
        /// provider.
        /// </summary>
        public string AssociatedScrollViewerName { get; set; }

        protected override void OnDetaching()
        {
            // Setting null here also unsubscribes from the control's DataContextChanged.
            TargetControl = null;
            DropDataContext = null;
            Command = null;
            base.OnDetaching();
        }

        /// <summary>
        /// The indicator lookups run from OnEnter after GetDataContext has set TargetControl;
        /// FindName searches the control's applied template, and the base class replaces a null
        /// result with a placeholder element.
        /// </summary>
        protected override FrameworkElement GetOverIndicator()
        {
            return TargetControl.Template.FindName(OverDropIndicatorName, TargetControl) as FrameworkElement;
        }

        protected override FrameworkElement GetAboveIndicator()
        {
            return TargetControl.Template.FindName(AboveDropIndicatorName, TargetControl) as FrameworkElement;
        }

        protected override FrameworkElement GetBelowIndicator()
        {
            return TargetControl.Template.FindName(BelowDropIndicatorName, TargetControl) as FrameworkElement;
        }

        protected virtual object GetTargetObject()
        {
            // Virtual for derived classes which override to use 
            // if the TargetControl DataContext is not the object we're wanting to pass to the command
            return TargetControl.DataContext;
        }

        protected override object GetDataContext()
        {
            // Assigning TargetControl here is a side effect that the indicator lookups and every
            // drag handler rely on; when the host is not a Control this returns null, and the base
            // class repeats setup on the next entry.
            TargetControl = AssociatedObject.AssociatedObject as Control;
            if (TargetControl == null)
            {
                return null;
            }
            return TargetControl.DataContext;
        }

        protected override void DragEnter(DragDropCancelEventArgs e)
        {
            // The control itself travels as Arguments next to the dragged data and the target
            // object.
            Parameter = new DropCommandParameterNew
            {
                Data = e.Data,
                TargetObject = GetTargetObject(),
                Arguments = TargetControl
            };

            // Check drop location validator
            if (ValidateDropLocationsInViewModel && LocationValidator != null)
            {
                // When the view model validates locations, the validator's answer alone decides
                // the operation and CanExecute is skipped; a result of Above | Below gives Move,
                // and None gives None.
                _validDropLocation = LocationValidator.GetValidLocations(Parameter);
                e.OperationType = _validDropLocation == DropLocation.None ? OperationType.None : OperationType.Move;
                return;
            }

            // Then check if command can execute
            if (Command != null && ValidateDropInViewModel)
            {
                // Reached only when location validation is off or no validator was found; if
                // ValidateDropInViewModel is also false, the incoming operation type is left
                // unchanged.
                e.OperationType = Command.CanExecute(Parameter) ? OperationType.Move : OperationType.None;
            }
        }

        protected override void DragOver(DragDropMoveEventArgs e)
        {
            // We've already determined valid location or canexecute was false
            // so get out
            if ((ValidateDropInViewModel || ValidateDropLocationsInViewModel) && e.OperationType == OperationType.None)
            {
                return;
            }

            // Don't show indicators when scrolling
            if (Scrolling)
            {
                // Only the Over indicator is hidden here; a showing Above or Below indicator stays
                // until the next non-scrolling DragOver or a leave.
                CollapseElement(OverIndicator);
                return;
            }

            var element = AssociatedObject.AssociatedObject as FrameworkElement;

            // May return null when no location is allowed at the pointer; the previously shown
            // indicator is still collapsed below.
            _currentIndicator = ConfigureDropIndicator(element, e);
            if (_currentIndicator != null)
            {
                _currentIndicator.Visibility = Visibility.Visible;
            }

            // If the drop indicator changed, then collapse the old one
            if (_currentIndicator != _lastIndicator && _lastIndicator != null)
            {
                _lastIndicator.Visibility = Visibility.Collapsed;
            }

            _lastIndicator = _currentIndicator;

            if (TargetControl != null)
            {
                var viewer = Infragistics.Windows.Utilities.GetDescendantFromType(TargetControl, typeof(ScrollViewer), false) as ScrollViewer;

                var position = e.GetPosition(TargetControl);

                if (viewer != null)
                {
                    // Each DragOver moves the first ScrollViewer inside the control by 2 units.
                    // With an ActualHeight of 300, a pointer at Y 30 scrolls up and one at Y 295
                    // (past 290) scrolls down.
                    if (position.Y < 50)
                    {
                        viewer.ScrollToVerticalOffset(viewer.VerticalOffset - 2);
                    }
                    if (position.Y > TargetControl.ActualHeight - 10)
                    {
                        viewer.ScrollToVerticalOffset(viewer.VerticalOffset + 2);
                    }
                }
            }
        }

        protected override void DragLeave(DragDropEventArgs e)
        {
            // Resetting to None marks the pointer as outside this target.
            e.OperationType = OperationType.None;
            CollapseElement(_currentIndicator);
        }

        protected override void DragCancel(DragDropEventArgs e)
        {
            CollapseElement(_currentIndicator);
        }

        protected override void DragEnd(DragDropEventArgs e)
        {
            CollapseElement(_currentIndicator);
        }

        protected override void Drop(DropEventArgs e)
        {
            // We've already determined valid location or canexecute was false
            // so don't execute the command and get out
            if ((ValidateDropInViewModel || ValidateDropLocationsInViewModel) && e.OperationType == OperationType.None)
            {
                return;
            }

            // The collapse happens before the early-return checks pass only for droppable
            // operations; a None operation returns above with its indicator left to DragLeave or
            // DragEnd.
            CollapseElement(_currentIndicator);
            // The location comes from the last DragOver, not from the drop point itself.
            Parameter.Location = CurrentIndicatorPosition;

            // Cleared so a validator result cannot carry into the next drag; DragEnter sets it
            // again.
            _validDropLocation = DropLocation.None;

            if (Command != null)
            {
                // Execute is called without a second CanExecute check; that check happened in
                // DragEnter, and only when ValidateDropInViewModel is on.
                Command.Execute(Parameter);
            }
        }

        public override IDragScrollProvider GetScrollProvider()
        {
            if (string.IsNullOrWhiteSpace(AssociatedScrollViewerName))
            {
                return null;
            }

            // Ancestors are searched first, so an enclosing viewer with this name is chosen over
            // one of the same name inside the template.
            var result = TargetControl.GetAncestorByName(AssociatedScrollViewerName) as ScrollViewer;

            if (result == null)
            {
                result = TargetControl.GetDescendantByName(AssociatedScrollViewerName) as ScrollViewer;
            }

            if (result != null)
            {
                return new ScrollViewerDragScrollProvider(result);
            }

            return null;
        }

        private void OnTargetControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clearing DropDataContext makes DataContextInitialized false, so the next OnEnter
            // looks up the command and validator again on the new data context.
            DropDataContext = null;
            Command = null;
        }

        /// <summary>
        /// Configures the indicator and returns the desired one to show.
        /// Should set all properties it deems necessary
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="e">The <see cref="DragDropMoveEventArgs" /> instance containing the event data.</param>
        /// <returns></returns>
        protected virtual UIElement ConfigureDropIndicator(FrameworkElement element, DragDropMoveEventArgs e)
        {
            // DropLocation flags say which indicators the control supports; when the validator is
            // used, its flags narrow them further.
            var abovePossible = DropLocation.HasFlag(DropLocation.Above);
            var belowPossible = DropLocation.HasFlag(DropLocation.Below);
            var overPossible = DropLocation.HasFlag(DropLocation.Over);

            if (ValidateDropLocationsInViewModel && LocationValidator != null)
            {
                abovePossible = abovePossible && _validDropLocation.HasFlag(DropLocation.Above);
                belowPossible = belowPossible && _validDropLocation.HasFlag(DropLocation.Below);
                overPossible = overPossible && _validDropLocation.HasFlag(DropLocation.Over);
            }

            FrameworkElement visibleIndicator = null;

            var position = e.GetPosition(element);
            // Indicator coordinates are relative to TargetControl, so the element's origin is
            // translated into that space.
            var elementTransform = element.TranslatePoint(new Point(), TargetControl);

            // The top and bottom thirds of the element select Above and Below. A height of 30
            // gives a band of about 10, so Y 8 is a top drop, Y 25 (at least 20) is a bottom drop,
            // and Y 15 is neither.
            var ablrHeight = AblrWithOnTopPercentage * element.ActualHeight;

            var topDrop = position.Y <= ablrHeight;
            var bottomDrop = position.Y >= element.ActualHeight - ablrHeight;

            // The checks give Above priority, then Below, then Over; a pointer in the top band
            // with Above not allowed falls through to Over when Over is allowed.
            if (topDrop && abovePossible)
            {
                // Drop above
                visibleIndicator = AboveIndicator;
                if (visibleIndicator != null)
                {
                    // Placed 2 units above the element's top edge; Canvas.Top takes effect only
                    // when the indicator's parent is a Canvas.
                    Canvas.SetTop(visibleIndicator, elementTransform.Y - 2);
                }
                CurrentIndicatorPosition = DropLocation.Above;
            }
            else if (bottomDrop && belowPossible)
            {
                visibleIndicator = BelowIndicator;
                if (visibleIndicator != null)
                {
                    Canvas.SetTop(visibleIndicator, elementTransform.Y + element.ActualHeight - 2);
                }
                CurrentIndicatorPosition = DropLocation.Below;
            }
            else if (overPossible)
            {
                visibleIndicator = OverIndicator;
                if (visibleIndicator != null)
                {
                    // The Over indicator spans the full element height.
                    visibleIndicator.Height = element.ActualHeight;
                    Canvas.SetTop(visibleIndicator, elementTransform.Y);
                }
                CurrentIndicatorPosition = DropLocation.Over;
            }

            if (visibleIndicator == null)
            {
                return null;
            }

            // Every chosen indicator takes the element's left edge and width.
            Canvas.SetLeft(visibleIndicator, elementTransform.X);
            visibleIndicator.Width = element.ActualWidth;

            return visibleIndicator;
        }
    }
}
