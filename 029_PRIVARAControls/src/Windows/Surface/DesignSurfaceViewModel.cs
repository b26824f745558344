using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using PRIVARA.Controls.Windows.Adorners;
using PRIVARA.Controls.Windows.Handlers;
using PRIVARA.Controls.Windows.Interfaces;

namespace PRIVARA.Controls.Windows.Surface
{
    /// <summary>
    /// The form designer's surface: the items container the form's elements are placed on, the
    /// selection, and the mouse handling that moves, resizes and lasso-selects the elements.
    /// </summary>
    public class DesignSurfaceViewModel : IDesignSurfaceViewModel, INotifyPropertyChanged
    {
        private readonly AdornerListener _adornerListener = new AdornerListener();
        private MouseHandler _mouseHandler;
        private UIElement _surface;
        private bool _snapToGridEnabled = true;
        private bool _snapToGridSelected;

        public DesignSurfaceViewModel(DesignerViewModel designer)
        {
            Designer = designer;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DesignerViewModel Designer { get; }

        /// <summary>
        /// The selected elements, the last one selected at the end.
        /// </summary>
        public Collection<DependencyObject> SelectedObjects { get; } = new Collection<DependencyObject>();

        /// <summary>
        /// The element selected last; null without a selection.
        /// </summary>
        public DependencyObject SelectedObject => SelectedObjects.LastOrDefault();

        /// <summary>
        /// The items container of the form; setting it wires the mouse handling to it.
        /// </summary>
        public UIElement Surface
        {
            get { return _surface; }
            set
            {
                if (_surface == value)
                {
                    return;
                }

                if (_surface != null && _mouseHandler != null)
                {
                    _surface.PreviewMouseLeftButtonDown -= _mouseHandler.MouseDown;
                    _surface.PreviewMouseLeftButtonUp -= _mouseHandler.MouseUp;
                    _surface.PreviewMouseMove -= _mouseHandler.MouseMove;
                }

                _surface = value;
                if (_surface != null)
                {
                    _mouseHandler = new MouseHandler(this);
                    _surface.PreviewMouseLeftButtonDown += _mouseHandler.MouseDown;
                    _surface.PreviewMouseLeftButtonUp += _mouseHandler.MouseUp;
                    _surface.PreviewMouseMove += _mouseHandler.MouseMove;
                }

                OnPropertyChanged(nameof(Surface));
            }
        }

        /// <summary>
        /// The elements placed directly on the surface.
        /// </summary>
        public IEnumerable<FrameworkElement> SurfaceElements =>
            (_surface as ItemsControl)?.Items.OfType<FrameworkElement>() ?? Enumerable.Empty<FrameworkElement>();

        public bool SnapToGridEnabled
        {
            get { return _snapToGridEnabled; }
            set { _snapToGridEnabled = value; OnPropertyChanged(nameof(SnapToGridEnabled)); }
        }

        public bool SnapToGridSelected
        {
            get { return _snapToGridSelected; }
            set { _snapToGridSelected = value; OnPropertyChanged(nameof(SnapToGridSelected)); }
        }

        /// <summary>
        /// Set while a resize adorner is dragged.
        /// </summary>
        public bool IsResizing { get; set; }

        /// <summary>
        /// Set while elements are being added, so selection changes don't refresh the property sheet.
        /// </summary>
        public bool Loading { get; set; }

        /// <summary>
        /// The selected element and the containers above it, outermost first, each with its label.
        /// </summary>
        public ObservableCollection<Tuple<string, DependencyObject>> SelectionBreadCrumbList { get; } =
            new ObservableCollection<Tuple<string, DependencyObject>>();

        public void Select(DependencyObject objectToSelect, bool addToExistingSelection)
        {
            if (!addToExistingSelection)
            {
                SelectedObjects.Clear();
            }

            if (objectToSelect != null && objectToSelect != _surface)
            {
                SelectedObjects.Remove(objectToSelect);
                SelectedObjects.Add(objectToSelect);
            }

            OnSelectionChanged();
        }

        public void ClearSelection()
        {
            SelectedObjects.Clear();
            OnSelectionChanged();
        }

        public void SelectAllRootObjects()
        {
            SelectedObjects.Clear();
            foreach (FrameworkElement element in SurfaceElements)
            {
                SelectedObjects.Add(element);
            }
            OnSelectionChanged();
        }

        /// <summary>
        /// Takes the selected, unlocked elements off the form.
        /// </summary>
        public void DeleteSelectedObjects()
        {
            foreach (FrameworkElement element in SelectedObjects.OfType<FrameworkElement>().Where(e => !e.IsLocked()).ToList())
            {
                switch (element.Parent)
                {
                    case Panel panel:
                        panel.Children.Remove(element);
                        break;
                    case ContentControl contentControl:
                        contentControl.Content = null;
                        break;
                    case Decorator decorator:
                        decorator.Child = null;
                        break;
                    default:
                        ItemsControl.ItemsControlFromItemContainer(element)?.Items.Remove(element);
                        (element.Parent as ItemsControl)?.Items.Remove(element);
                        break;
                }
                SelectedObjects.Remove(element);
            }
            OnSelectionChanged();
        }

        /// <summary>
        /// True when the selected elements don't all sit in the same container.
        /// </summary>
        public bool SelectionIsInDifferentContainers()
        {
            return SelectedObjects.OfType<FrameworkElement>().Select(e => e.GetContainerElementFromContentElement()).Distinct().Count() > 1;
        }

        /// <summary>
        /// Gives a newly placed element that takes part in tabbing the next tab number.
        /// </summary>
        public void AddNewTabNumber(DependencyObject element)
        {
            if (element == null || !element.CanBeTabbed())
            {
                return;
            }

            int last = SurfaceElements.Where(e => e != element).Select(e => e.GetTabNumber()).DefaultIfEmpty(0).Max();
            element.SetTabNumber(last + 1);
        }

        public void UpdateSelectionBreadCrumbList()
        {
            SelectionBreadCrumbList.Clear();
            var crumbs = new List<Tuple<string, DependencyObject>>();
            for (DependencyObject current = SelectedObject; current != null && current != _surface;
                 current = System.Windows.Media.VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current))
            {
                if (current == SelectedObject || current.IsEmbeddableContainerElement())
                {
                    string name = (current as FrameworkElement)?.Name;
                    crumbs.Insert(0, Tuple.Create(string.IsNullOrEmpty(name) ? current.GetType().Name : name, current));
                }
            }
            crumbs.ForEach(SelectionBreadCrumbList.Add);
        }

        /// <summary>
        /// Reads a form from its XAML onto a new surface; false when the XAML can't be read.
        /// </summary>
        public bool LoadDesignSurface(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                return false;
            }

            try
            {
                var loaded = XamlReader.Parse(uri) as UIElement;
                if (loaded == null)
                {
                    return false;
                }

                SelectedObjects.Clear();
                Surface = loaded;
                return true;
            }
            catch (XamlParseException)
            {
                return false;
            }
        }

        public void SetNewDesignSurface()
        {
            SelectedObjects.Clear();
            Surface = new ItemsContainer { IsManaged = true, Focusable = true };
        }

        public object FindName(string name)
        {
            return (_surface as FrameworkElement)?.FindName(name);
        }

        private void OnSelectionChanged()
        {
            if (_surface != null)
            {
                _adornerListener.SetAdorners(this);
            }

            if (!Loading)
            {
                UpdateSelectionBreadCrumbList();
                Designer.UpdatePropertiesOnSelectionChanged();
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
