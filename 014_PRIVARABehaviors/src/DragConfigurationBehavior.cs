/*
 * Sets up Infragistics drag and drop for an element. On attach it builds a DragSource from the
 * behaviour's dependency properties and registers it on the element. It also makes DropTarget
 * accept the same drag channel, creating a DropTarget there if none exists. When the target
 * implements IIgDropTarget, the drag source's events are forwarded to it until detaching. When
 * AdjustTemplateToCursor is on, the named container inside the drag popup is shifted by its own
 * size once the popup opens. Most properties are read only once, at attach; only IsDraggable is
 * pushed into the live drag source afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using Infragistics.DragDrop;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;

namespace PRIVARA.Behaviors
{
    public class DragConfigurationBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Defaults to true. Changes made after attachment are copied into the existing DragSource
        /// by OnIsDraggableChanged.
        /// </summary>
        public static DependencyProperty IsDraggableProperty = DependencyProperty.Register("IsDraggable", typeof(bool),
            typeof(DragConfigurationBehavior), new PropertyMetadata(true, OnIsDraggableChanged));

        /// <summary>
        /// The same string is added to the source's DragChannels and to the target's DropChannels,
        /// which links the two.
        /// </summary>
        public static DependencyProperty DragChannelProperty = DependencyProperty.Register("DragChannel", typeof(string),
            typeof(DragConfigurationBehavior));

        public static DependencyProperty MultiSelectEnabledProperty = DependencyProperty.Register("MultiSelectEnabled",
            typeof(bool), typeof(DragConfigurationBehavior), new PropertyMetadata(false));

        /// <summary>
        /// The element that receives drops. If it implements IMultiSelect and MultiSelectEnabled is
        /// true, its SelectedItems also become the dragged data.
        /// </summary>
        public static DependencyProperty DropTargetProperty = DependencyProperty.Register("DropTarget",
            typeof(DependencyObject), typeof(DragConfigurationBehavior));

        public static DependencyProperty MoveCursorTemplateProperty = DependencyProperty.Register("MoveCursorTemplate",
            typeof(DataTemplate), typeof(DragConfigurationBehavior));

        public static DependencyProperty DragTemplateProperty = DependencyProperty.Register("DragTemplate",
            typeof(DataTemplate), typeof(DragConfigurationBehavior));

        public static DependencyProperty DropNotAllowedCursorTemplateProperty =
            DependencyProperty.Register("DropNotAllowedCursorTemplate", typeof(DataTemplate),
                typeof(DragConfigurationBehavior));

        /// <summary>
        /// Looked up by FindName inside the DragTemplate instance after the popup opens. Null turns
        /// off the cursor adjustment.
        /// </summary>
        public static DependencyProperty DragTemplateContainerNameProperty = DependencyProperty.Register(
            "DragTemplateContainerName", typeof(string), typeof(DragConfigurationBehavior));

        public static DependencyProperty AdjustTemplateToCursorProperty = DependencyProperty.Register(
            "AdjustTemplateToCursor", typeof(bool), typeof(DragConfigurationBehavior));

        /// <summary>
        /// Set in DragPopupOpened to the container found during the most recent drag.
        /// </summary>
        private FrameworkElement _templateContainer;

        private Infragistics.DragDrop.DragSource _dragSource;

        private static void OnIsDraggableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DragConfigurationBehavior behavior))
            {
                return;
            }

            // Before OnAttached there is no drag source, so the value is taken from IsDraggable
            // when the source is built.
            if (behavior._dragSource == null)
            {
                return;
            }

            behavior._dragSource.IsDraggable = (bool) e.NewValue;
        }

        public bool IsDraggable
        {
            get => (bool) GetValue(IsDraggableProperty);
            set => SetValue(IsDraggableProperty, value);
        }

        public string DragChannel
        {
            get => (string) GetValue(DragChannelProperty);
            set => SetValue(DragChannelProperty, value);
        }

        public bool MultiSelectEnabled
        {
            get => (bool) GetValue(MultiSelectEnabledProperty);
            set => SetValue(MultiSelectEnabledProperty, value);
        }

        public DependencyObject DropTarget
        {
            get => (DependencyObject) GetValue(DropTargetProperty);
            set => SetValue(DropTargetProperty, value);
        }

        public DataTemplate MoveCursorTemplate
        {
            get => (DataTemplate) GetValue(MoveCursorTemplateProperty);
            set => SetValue(MoveCursorTemplateProperty, value);
        }

        public DataTemplate DragTemplate
        {
            get => (DataTemplate) GetValue(DragTemplateProperty);
            set => SetValue(DragTemplateProperty, value);
        }

        public DataTemplate DropNotAllowedCursorTemplate
        {
            get => (DataTemplate) GetValue(DropNotAllowedCursorTemplateProperty);
            set => SetValue(DropNotAllowedCursorTemplateProperty, value);
        }

        public string DragTemplateContainerName
        {
            get => (string) GetValue(DragTemplateContainerNameProperty);
            set => SetValue(DragTemplateContainerNameProperty, value);
        }

        public bool AdjustTemplateToCursor
        {
            get => (bool) GetValue(AdjustTemplateToCursorProperty);
            set => SetValue(AdjustTemplateToCursorProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Built from the current property values. Later changes to these, other than
            // IsDraggable, do not reach it. DragChannels holds exactly one entry, which is null if
            // DragChannel is unset.
            this._dragSource = new Infragistics.DragDrop.DragSource
            {
                IsDraggable = IsDraggable,
                MoveCursorTemplate = MoveCursorTemplate,
                DropNotAllowedCursorTemplate = DropNotAllowedCursorTemplate,
                DragTemplate = DragTemplate,
                DragChannels = new ObservableCollection<string> {DragChannel}
            };

            // The dragged data is chosen once here. DataContext is read at attach time, so a later
            // DataContext change does not replace the dragged object.
            if (DropTarget is IMultiSelect && MultiSelectEnabled)
            {
                _dragSource.DataObject = ((IMultiSelect)DropTarget).SelectedItems;
            }
            else
            {
                _dragSource.DataObject = AssociatedObject.DataContext;
            }

            _dragSource.DragStart += DragStart;

            DragDropManager.SetDragSource(AssociatedObject, this._dragSource);

            // This must come after _dragSource is created, because ConfigureTarget returns early
            // for a null drag source and would then skip wiring the IIgDropTarget handlers.
            ConfigureTarget(DropTarget);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            _dragSource.DragStart -= DragStart;
            // Only the forwarding handlers are removed. The channel and any DropTarget added by
            // ConfigureTarget stay on the target, and the drag source stays registered on the
            // element.
            ResetConfiguration(DropTarget);
        }

        private void DragStart(object sender, DragDropStartEventArgs e)
        {
            // Both the flag and a container name are required; otherwise the popup is left as the
            // template draws it.
            if (!AdjustTemplateToCursor || DragTemplateContainerName == null)
            {
                return;
            }

            //The drag popup opens up after the the drag start event so we need to subscribe
            // to the opened event if we want to work with the content of the popup after it is opened.
            (DragDropManager.DragPopup as Popup).Opened += DragPopupOpened;
        }

        private void DragPopupOpened(object sender, EventArgs e)
        {
            // Runs once per drag: the handler removes itself below, and the next DragStart adds it
            // again.
            if (!(sender is Popup popup))
            {
                return;
            }

            //unsubscribe
            popup.Opened -= DragPopupOpened;

            // The first ContentPresenter under the popup's content is taken as the host of
            // DragTemplate, so FindName resolves the name within that template instance.
            var presenter = PHDWinWPFHelper.FindVisualChild<ContentPresenter>(popup.Child);
            if (presenter == null)
            {
                return;
            }

            this._templateContainer =
                DragTemplate.FindName(DragTemplateContainerName, presenter) as FrameworkElement;

            if (this._templateContainer == null)
            {
                return;
            }

            // Pushes the container right and down by its own measured size. For example, an 80×20
            // container gets Margin (80,20,0,0).
            double left = this._templateContainer.ActualWidth;
            double top = this._templateContainer.ActualHeight;

            this._templateContainer.Margin = new Thickness(left, top, 0, 0);
        }

        private void ConfigureTarget(DependencyObject target)
        {
            if (target == null)
            {
                return;
            }

            // An existing DropTarget is reused, so several behaviours pointing at one target add
            // their channels to the same DropChannels list. The Contains check keeps each channel
            // in that list only once.
            var dropTarget = DragDropManager.GetDropTarget(target);

            if (dropTarget == null)
            {
                dropTarget = new DropTarget
                {
                    IsDropTarget = true,
                    DropChannels = new ObservableCollection<string>()
                };
                DragDropManager.SetDropTarget(target, dropTarget);
            }

            if (dropTarget != null && !dropTarget.DropChannels.Contains(DragChannel))
            {
                dropTarget.DropChannels.Add(DragChannel);
            }

            // Targets that do not implement IIgDropTarget only get the channel. Event forwarding
            // is for IIgDropTarget only.
            if (!(target is IIgDropTarget dropTargetListner))
            {
                return;
            }

            if (this._dragSource == null)
            {
                return;
            }

            // From here on, the target's handlers receive every event raised by this element's
            // drag source.
            this._dragSource.DragStart += dropTargetListner.DragStart;
            this._dragSource.DragOver += dropTargetListner.DragOver;
            this._dragSource.DragLeave += dropTargetListner.DragLeave;
            this._dragSource.DragEnter += dropTargetListner.DragEnter;
            this._dragSource.DragEnd += dropTargetListner.DragEnd;
            this._dragSource.Drop += dropTargetListner.Drop;
        }

        /// <summary>
        /// Mirrors the handler wiring at the end of ConfigureTarget and removes the same six
        /// handlers.
        /// </summary>
        private void ResetConfiguration(DependencyObject target)
        {
            if (target == null)
            {
                return;
            }

            if (!(target is IIgDropTarget dropTargetListner))
            {
                return;
            }

            if (this._dragSource == null)
            {
                return;
            }

            this._dragSource.DragStart -= dropTargetListner.DragStart;
            this._dragSource.DragOver -= dropTargetListner.DragOver;
            this._dragSource.DragLeave -= dropTargetListner.DragLeave;
            this._dragSource.DragEnter -= dropTargetListner.DragEnter;
            this._dragSource.DragEnd -= dropTargetListner.DragEnd;
            this._dragSource.Drop -= dropTargetListner.Drop;
        }
    }

}
