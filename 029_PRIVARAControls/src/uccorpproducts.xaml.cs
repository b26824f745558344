/*
 * Lets the user start dragging a corporate product out of a list box. On mouse down, the handler
 * hit-tests the pressed point and climbs the visual tree until it reaches an element the list's
 * item generator maps to a data item. It then starts a move drag that carries that item under the
 * "CorpProduct" format. The control binds to the shared product view model singleton, except in
 * the designer.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for Corporate Products UserControl.
    /// </summary>
    public partial class ucCorpProducts : UserControl, IFormBuilderComponent
    {
        // Local Variables:
        private ListBox dragSource = null;
        //************************************************
        //----------------------------------------- Creator
        //************************************************
        public ucCorpProducts()
        {
            // Only the XAML tree is built in the designer; the early return keeps the view-model
            // singleton from being created there.
            this.InitializeComponent();
            //Don't do anything below, when the control is in designmode!!
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            this.DataContext = CorpProductViewModel.Instance;
        }

        public void Dispose()
        {
            //Do Nothing.
        }

        public void OnFormDeactivated()
        {
            // Do Nothing.
        }
        //*****************************************************
        //------------------------------------------ Functions
        //*****************************************************
        private static object GetObjectDataFromPoint(ListBox source, Point point)
        {
            // The hit element is usually a text block or border inside the item template, not the
            // item container itself.
            UIElement element = source.InputHitTest(point) as UIElement;
            if (element != null)
            {
                object data = DependencyProperty.UnsetValue;

                // Each pass asks the generator whether the current element is an item container,
                // and moves one level up if it is not.
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.ItemFromContainer(element);

                    if (data == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.GetParent(element) as UIElement;

                        // Reaching the list box itself means the point was on the list's chrome or
                        // empty area, not on an item.
                        if (element == source)
                            return null;
                    }
                }

                if (data != DependencyProperty.UnsetValue)
                    return data;
            }

            return null;
        }
        //********************************************************
        //------------------------------------------ Event Handlers
        //********************************************************
        private void _mouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            // Remembers which list the drag began in before the drag starts.
            ListBox parent = (ListBox)sender;
            this.dragSource = parent;
            UIElement dataContainer;
            // Only the data item is used here; the container that the out parameter returns is
            // ignored.
            object data = ucCorpProducts.GetObjectDataFromPoint(parent, e.GetPosition(parent), out dataContainer);
            if (data != null)
            {
                DataObject dataObject = new DataObject("CorpProduct", data);
                // DoDragDrop blocks until the drop or cancel, and the item is offered with the
                // move effect only.
                DragDrop.DoDragDrop(parent, dataObject, DragDropEffects.Move);
            }
        }

        private void _dragOverHandler(object sender, DragEventArgs e)
        {
            //Do Nothing
        }

        private void _sourceDrop(object sender, DragEventArgs e)
        {
            //Do Nothing
        }

        /// <summary>
        /// Hit-tests like the overload above, but also returns the item container that matched.
        /// Unlike that overload, it compares the element with the list box on every pass, not only
        /// after moving up.
        /// </summary>
        private static object GetObjectDataFromPoint(ListBox source, Point point, out UIElement dataContainer)
        {
            dataContainer = null;
            UIElement element = source.InputHitTest(point) as UIElement;
            if (element != null)
            {
                object data = DependencyProperty.UnsetValue;
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.ItemFromContainer(element);
                    if (data == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.GetParent(element) as UIElement;
                    }
                    if (element == source)
                    {
                        return null;
                    }
                }
                if (data != DependencyProperty.UnsetValue)
                {
                    // The element that mapped to an item is its container, such as a ListBoxItem.
                    dataContainer = element;
                    return data;
                }
            }
            return null;
        }
        private void ContentGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }        
        #region IFormBuilderComponent Implement
        /// <summary>
        /// Forwards the interface's template to the control's own Template property.
        /// </summary>
        ControlTemplate IFormBuilderComponent.Template { get => Template; set => Template = value; }
        #endregion IFormBuilderComponent Implement
    }
}
