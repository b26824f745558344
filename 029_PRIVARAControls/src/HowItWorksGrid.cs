/*
 * Tags elements anywhere in the app with help text or props and keeps them in static tables
 * grouped by name, which every instance of this grid shares. Setting the HiwText attached property
 * builds default props and calls Add, which records the props, the item info and the group
 * membership. When the view model's HiwVisibility becomes null, the grid shows its overlay and
 * ShowHowItWorks adorns each element of the group whose name equals HiwName. Any non-null value,
 * the overlay's button, or unloading removes those adorners through RemoveAll. That works only
 * because showing caches each group's adorner layer under its name.
 */
using Infragistics.Windows.DataPresenter;
using static Infragistics.Windows.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    public class HowItWorksGrid : Grid
    {
        public static readonly DependencyProperty HiwNameProperty;
        public static readonly DependencyProperty HiwTextProperty;
        public static readonly DependencyProperty HiwPropsProperty;
        /// <summary>
        /// Static field initializers run before this body, so the null initializers on the fields
        /// below don't undo these allocations.
        /// </summary>
        static HowItWorksGrid()
        {
            _hiwObjects = new Dictionary<string, List<DependencyObject>>();
            _hiwProperties = new Dictionary<DependencyObject, HowItWorksProperties>();
            _hiwItemInfo = new Dictionary<DependencyObject, HowItWorksItemInfo>();
            _adornerInfo = new Dictionary<AdornerLayer, List<HowItWorksAdorner>>();
            _adornerLayerLookup = new Dictionary<string, AdornerLayer>();
            HiwNameProperty = DependencyProperty.Register("HiwName", typeof(string), typeof(HowItWorksGrid));
            // HiwText defaults to an empty string, so setting "" raises no change callback; each
            // real change re-registers the element through Add with fresh default props.
            HiwTextProperty = DependencyProperty.RegisterAttached("HiwText", typeof(string), typeof(HowItWorksGrid), new UIPropertyMetadata("", new PropertyChangedCallback(HiwTextChangeHandler)));
            HiwPropsProperty = DependencyProperty.RegisterAttached("HiwProps", typeof(HowItWorksProperties), typeof(HowItWorksGrid), new UIPropertyMetadata(null, new PropertyChangedCallback(HiwPropsChangeHandler)));
        }
        public HowItWorksGrid()
        {
            // Setup waits for Loaded because it reads DataContext and adds a child, and Unloaded
            // undoes the subscription and the adorners.
            Loaded += new RoutedEventHandler(HowItWorksGrid_Loaded);
            Unloaded += new RoutedEventHandler(HowItWorksGrid_Unloaded);
        }
        private void HowItWorksGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            RemoveAll();
            if (_hiwOverlayGrid != null)
            {
                IHowItWorks iHIW = DataContext as IHowItWorks;
                if (iHIW != null)
                {
                    // A non-null HiwVisibility is the hidden state in
                    // HowItWorksGrid_PropertyChanged, so a fresh object leaves the view model
                    // marked hidden.
                    iHIW.HiwVisibility = new object();
                    _hiwOverlayGrid.Visibility = Visibility.Collapsed;
                }
            }
            // This pairs with the subscription in HowItWorksGrid_Loaded; the overlay stays a child
            // of this grid and is reused on the next load.
            INotifyPropertyChanged inpc = DataContext as INotifyPropertyChanged;
            if (inpc != null)
            {
                inpc.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(HowItWorksGrid_PropertyChanged);
            }
        }
        private void HowItWorksGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // The dictionary is used only to fetch the overlay, and only while this instance has
            // none yet.
            ResourceDictionary resDict = new ResourceDictionary();
            resDict.Source = new Uri("/PRIVARA.Controls;component/Assets/HowItWorksResources.xaml", UriKind.RelativeOrAbsolute);
            INotifyPropertyChanged inpc = DataContext as INotifyPropertyChanged;
            if (inpc != null)
            {
                // The handler is removed before it is added, so a reload keeps a single subscription.
                inpc.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(HowItWorksGrid_PropertyChanged);
                inpc.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(HowItWorksGrid_PropertyChanged);
            }
            // The overlay is created once per instance; on later loads it is still a child and is
            // left as it is.
            if (_hiwOverlayGrid == null)
            {
                _hiwOverlayGrid = resDict["HiwOverlayGrid"] as Grid;
                if (_hiwOverlayGrid != null)
                {
                    _hiwOverlayGrid.Visibility = Visibility.Collapsed;
                    this.Children.Add(_hiwOverlayGrid);
                    // The overlay is expected to hold a StackPanel as its first child with the
                    // close button second inside it; if either is missing, the overlay stays added
                    // but gets no click handler and keeps its own alignment.
                    StackPanel overlayStackPanel = VisualTreeHelper.GetChild(_hiwOverlayGrid, 0) as StackPanel;
                    if (overlayStackPanel == null) return;
                    Button overlayButton = VisualTreeHelper.GetChild(overlayStackPanel, 1) as Button;
                    if (overlayButton == null) return;
                    overlayButton.Click += new RoutedEventHandler(HiwOverlayButton_Click);
                    overlayStackPanel.HorizontalAlignment = CloseButtonHorizontalAlignment;
                    overlayStackPanel.VerticalAlignment = CloseButtonVerticalAlignment;

                }
            }
        }

        private void HiwOverlayButton_Click(object sender, RoutedEventArgs e)
        {
            // This hides the adorners and overlay without changing the view model's HiwVisibility.
            RemoveAll();
            _hiwOverlayGrid.Visibility = Visibility.Collapsed;
        }
        public void RemoveAll()
        {
            // The layer is known only after ShowHowItWorksHandler has adorned something for this
            // HiwName, so before the first show, or with a null HiwName, nothing is removed.
            var name = HiwName;
            AdornerLayer adl = null;
            if (name != null && _adornerLayerLookup.ContainsKey(name))
            {
                adl = _adornerLayerLookup[name];
            }
            if (adl != null)
            {
                foreach (HowItWorksAdorner hiwAdorner in _adornerInfo[adl])
                {
                    adl.Remove(hiwAdorner);
                }
            }
        }
        /// <summary>
        /// These are read only in HowItWorksGrid_Loaded when the overlay is first built, so they
        /// must be set before the first load.
        /// </summary>
        public HorizontalAlignment CloseButtonHorizontalAlignment { get; set; }
        public VerticalAlignment CloseButtonVerticalAlignment { get; set; }
        private Grid _hiwOverlayGrid = null;
        /// <summary>
        /// Maps each group name to the elements tagged for it, and ShowHowItWorks walks one such
        /// list.
        /// </summary>
        static Dictionary<string, List<DependencyObject>> _hiwObjects = null;
        /// <summary>
        /// Holds the latest props per element, because Add overwrites the entry on each call.
        /// </summary>
        static Dictionary<DependencyObject, HowItWorksProperties> _hiwProperties = null;
        /// <summary>
        /// Holds container and host info per element, with no entry for elements whose selector is
        /// NotAnItem.
        /// </summary>
        static Dictionary<DependencyObject, HowItWorksItemInfo> _hiwItemInfo = null;
        /// <summary>
        /// Lists the adorners placed on each adorner layer so RemoveAll can take them off again.
        /// </summary>
        static Dictionary<AdornerLayer, List<HowItWorksAdorner>> _adornerInfo = null;
        /// <summary>
        /// Maps each HiwName to the adorner layer its host used on the last show.
        /// </summary>
        static Dictionary<string, AdornerLayer> _adornerLayerLookup = null;
        public string HiwName
        {
            get { return (string)GetValue(HiwNameProperty); }
            set { SetValue(HiwNameProperty, value); }
        }
        public static void SetHiwText(DependencyObject element, string value)
        {
            element.SetValue(HiwTextProperty, value);
        }
        public static string GetHiwText(DependencyObject element)
        {
            return (string)element.GetValue(HiwTextProperty);
        }
        /// <summary>
        /// Text-only tagging gets fixed defaults: group "default", stem direction Right, position
        /// Bottom, ratio 0.5. Because groups are matched against HiwName, these elements are shown
        /// only under a host whose HiwName is "default".
        /// </summary>
        public static void HiwTextChangeHandler(DependencyObject dob, DependencyPropertyChangedEventArgs e)
        {
            HowItWorksProperties hiwProps = new HowItWorksProperties();
            hiwProps.GroupName = "default";
            hiwProps.Text = (string)e.NewValue;
            hiwProps.StemDirection = HowItWorksDirections.Right;
            hiwProps.StemPosition = HowItWorksPositions.Bottom;
            hiwProps.StemRatioRightOrDown = .5;
            
            Add(dob, hiwProps);
        }

        public static void SetHiwProps(DependencyObject element, HowItWorksProperties value)
        {
            element.SetValue(HiwPropsProperty, value);
        }

        public static HowItWorksProperties GetHiwProps(DependencyObject element)
        {
            return (HowItWorksProperties)element.GetValue(HiwPropsProperty);
        }
        public static void HiwPropsChangeHandler(DependencyObject dob,
                                DependencyPropertyChangedEventArgs e)
        {
       
        }

        /// <summary>
        /// Just wraps the repetetive work of adding registering new entry in the class-global lists
        /// </summary>
        /// <param name="element">UI element that carries the"HiWProperties" attached property</param>
        /// <param name="props">HiW-specific properties for the UI elementt, passed in to AttachedProperty as a parameter</param>
        public static void Add(DependencyObject element, HowItWorksProperties props)
        {
            // A null props leaves the element unregistered.
            if (props == null) return;
            _hiwProperties[element] = props;
            // An element whose selector is NotAnItem stays unregistered and is shown with no item info.
            if (props.ItemSelector != HowItWorksItemSelectors.NotAnItem)
            {
                RegisterItemInfo(element, props);
            }
            var name = props.GroupName;

            // When no group matches, FirstOrDefault yields a default pair whose Value is null,
            // which is how a missing group is detected and then created.
            KeyValuePair<string, List<DependencyObject>> keyDobList = _hiwObjects.FirstOrDefault(g => g.Key.Equals(name));
            List<DependencyObject> dobList;
            if (keyDobList.Value == null)
            {
                dobList = new List<DependencyObject>();
                _hiwObjects.Add(name, dobList);
            }
            else
            {
                dobList = keyDobList.Value;
            }
            // Calling Add again for the same element and group only updates its props and never
            // lists the element twice.
            if (!dobList.Contains(element))
                dobList.Add(element);
        }
        /// <summary>
        /// Finds the item container and items host around the element by walking ancestors
        /// according to ItemItemsHostType. For any other host type, or when no matching ancestor
        /// exists, only Element is set. The new entry replaces any earlier one for the element.
        /// </summary>
        public static void RegisterItemInfo(DependencyObject element, HowItWorksProperties props)
        {
            HowItWorksItemInfo hiwii = new HowItWorksItemInfo();
            hiwii.Element = element;
            if (props.ItemItemsHostType == HowItWorksItemsHostTypes.XamDataGrid)
            {
                DataRecordPresenter drp = GetAncestorFromType(element, typeof(Infragistics.Windows.DataPresenter.DataRecordPresenter), false) as DataRecordPresenter;

                if (drp != null)
                {

                    // For a data grid, the container is the DataRecord behind the presenter, not
                    // the presenter itself.
                    hiwii.ItemContainer = drp.DataRecord;
                    XamDataGrid xdg = GetAncestorFromType(drp, typeof(XamDataGrid), false) as XamDataGrid;
                    hiwii.ItemItemsHost = xdg;
                }
            }

            if (props.ItemItemsHostType == HowItWorksItemsHostTypes.TreeView)
            {
                // "Element" variable is the UI element that's got the attached properties
                TreeViewItem tvi = GetAncestorFromType(element, typeof(TreeViewItem), false) as TreeViewItem;
                if (tvi != null)
                {
                    // For a tree item, the host is a StackPanel ancestor of the TreeViewItem, not
                    // the TreeView.
                    StackPanel pnl = GetAncestorFromType(tvi, typeof(StackPanel), false) as StackPanel;

                    hiwii.ItemItemsHost = pnl;
                    hiwii.ItemContainer = tvi;
                }
            }


            _hiwItemInfo[element] = hiwii;

        }

        public static void SpecialHandlingForItem(DependencyObject element, HowItWorksProperties props)
        {
        }
        private void HowItWorksGrid_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Here a null HiwVisibility means show and any other value means hide; other property
            // names are ignored.
            if (e.PropertyName == "HiwVisibility")
            {
                var iHIW = DataContext as IHowItWorks;
                if (iHIW != null)
                {
                    if (iHIW.HiwVisibility == null)
                    {
                        _hiwOverlayGrid.Visibility = Visibility.Visible;
                        // Only the group whose name equals this grid's HiwName is adorned.
                        ShowHowItWorks(HiwName);
                    }
                    else
                    {
                        RemoveAll();
                        _hiwOverlayGrid.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
 
        /// <summary>
        /// Being static, this reaches tagged elements under every host, and ShowHowItWorksHandler
        /// then keeps only those whose own host has the matching HiwName.
        /// </summary>
        public static void ShowHowItWorks(string name)
        {
            foreach (var kv in _hiwObjects)
            {
                if (kv.Key.Equals(name))
                {
                    foreach (DependencyObject dob in kv.Value)
                    {
                        ShowHowItWorksHandler(dob, name);
                    }
                }
            }
        }

        /// <summary>
        /// This takes an item that had its HowItWorks properties attached, and add the adorner graphic to it.
        /// </summary>
        /// <param name="dobToBeAdorned">UI element got the attached properties</param>
        /// <param name="hiwName">Name of the HiW group for this application, e.g. Payout, Projections, etc.</param>
        public static void ShowHowItWorksHandler(DependencyObject dobToBeAdorned, string hiwName)
        {
            UIElement elemUI = dobToBeAdorned as UIElement;
            // Tagged objects that are not UIElements cannot carry an adorner and are skipped.
            if (elemUI == null) return;
            // Every element in a group list went through Add, which stores its props first, so
            // this lookup finds them; item info may be absent and is passed on as null.
            HowItWorksProperties hiwProps = _hiwProperties[dobToBeAdorned];
            HowItWorksItemInfo hiwItemInfo;
            _hiwItemInfo.TryGetValue(dobToBeAdorned, out hiwItemInfo);

            var hiwHost = GetAncestorFromType(dobToBeAdorned, typeof(HowItWorksGrid), false) as HowItWorksGrid;
            // the HIW attached properties have been registered for any element
            if (hiwHost != null && hiwHost.HiwName == hiwName)
                // but if someone else has registered a different kind of hiw, we don't want to touch that
            {
                // The layer comes from the host grid, so all adorners for the group land on the
                // host's layer, which is cached under the group name for RemoveAll.
                AdornerLayer adl = AdornerLayer.GetAdornerLayer(hiwHost);
                if (adl != null)
                {
                    _adornerLayerLookup[hiwHost.HiwName] = adl;
                    HowItWorksAdorner hiwAdorner = new HowItWorksAdorner(elemUI, hiwProps, hiwItemInfo);
                    if (!_adornerInfo.ContainsKey(adl))
                    {
                        _adornerInfo[adl] = new List<HowItWorksAdorner>();
                    }
                    _adornerInfo[adl].Add(hiwAdorner);
                    adl.Add(hiwAdorner);
                }
            }
        }


  

    }
}
