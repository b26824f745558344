/*
 * Presents an annotation's stored data to an editor: it rescales positions, tracks a text override
 * and lists the layers an annotation can attach to. The constructor and Update both call
 * UpdateLayers, which rebuilds Layers from the shared product list, picks the entry matching the
 * annotation's product id and raises change notifications for every bound property. Choosing a
 * layer through SelectedLayer writes the product id back into Data. UpdateLayers sets the backing
 * field directly, so a rebuild never rewrites that id. Position strings are formatted on demand
 * from the active graph held by GraphManager.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using PRIVARA.ViewModels;
using PRIVARA.Graphics.ViewModels;
using BralaNor.Annotations;

namespace PRIVARA.Graphics.Annotations
{
    /// <summary>
    /// GUI wrapper of the AnnotationData class.
    /// </summary>
    public class AnnotationDataWrapper : NotifiableDataViewModel
    {
        #region Constructor and Public Members

        /// <summary>
        /// Layers must exist before UpdateLayers runs, because that method clears and refills the
        /// collection.
        /// </summary>
        public AnnotationDataWrapper(BralaNor.AnnotationData data, GraphViewModel graph)
        {
            Data = data;
            Graph = graph;
            Layers = new ObservableCollection<AnnotationEditorViewModel.OptionSelectorItem<GraphProductViewModel>>();
            UpdateLayers(Graph);
        }

        public void Update() 
        { 
            // Clearing the override first makes Text report Data.Text again in the notifications
            // that UpdateLayers raises.
            _textOverride = null;
            UpdateLayers(Graph);
        }

        public BralaNor.AnnotationData Data { get; }

        public GraphViewModel Graph { get; }

        public string Text 
        { 
            get 
            {
                if (_textOverride == null)
                    return Data.Text;
                return _textOverride;
            }
            // The new value is compared with the stored text before that text is overwritten. So
            // after a change the override stays set, and TextIsModified remains true until Update
            // runs or the same text is set again.
            set 
            {
                if (value == Data.Text)
                    _textOverride = null;
                else
                    _textOverride = value;
                Data.Text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public bool TextIsModified { get { return _textOverride != null; } }

        /// <summary>
        /// Unlinked positions are stored divided by 100 and shown multiplied by 100: a stored X of
        /// 0.25 reads as 25, and setting 40 stores 0.4. Linked positions pass through unchanged.
        /// </summary>
        public double X
        {
            get 
            {
                if (Data.IsLinkedToProduct)
                    return Data.X;
                return Data.X * 100;
            }
            set
            {
                if (Data.IsLinkedToProduct)
                    Data.X = value;
                else
                    Data.X = value / 100;
                OnPropertyChanged(nameof(X));
            }
        }

        /// <summary>
        /// Y follows the same factor-of-100 rule as X.
        /// </summary>
        public double Y
        {
            get 
            {
                if (Data.IsLinkedToProduct)
                    return Data.Y;
                return Data.Y * 100;
            }
            set
            {
                if (Data.IsLinkedToProduct)
                    Data.Y = value;
                else
                    Data.Y = value / 100;
                OnPropertyChanged(nameof(Y));
            }
        }

        public DateTime? XAxisDate
        {
            get { return Data.XAxisDate; }
            set
            {
                Data.XAxisDate = value;
                OnPropertyChanged(nameof(XAxisDate));
            }
        }

        public string XPositionString { get { return GetXPositionString(); } }

        public string YPositionString { get { return GetYPositionString(); } }

        public ObservableCollection<AnnotationEditorViewModel.OptionSelectorItem<GraphProductViewModel>> Layers { get; }

        /// <summary>
        /// Returns -1 when nothing is selected or the list is empty; IndexOf also gives -1 for an
        /// item no longer in Layers.
        /// </summary>
        public int SelectedIndex
        {
            get 
            {
                if (SelectedLayer == null || !Layers.Any())
                    return -1;
                return Layers.IndexOf(SelectedLayer);
            }
            set 
            {
                if (value >= 0 && value < Layers.Count)
                {
                    OnPropertyChanged(nameof(SelectedLayer));
                    OnPropertyChanged(nameof(SelectedLayerString));
                    OnPropertyChanged(nameof(SelectedIndex));
                }
            }
        }

        public AnnotationEditorViewModel.OptionSelectorItem<GraphProductViewModel> SelectedLayer
        {
            get { return _selectedLayer; }
            // An item with a product sets Data.ProductId, and the entry named "Graph" with no
            // product clears it. Any other item without a product leaves the id as it was. The
            // position properties are announced again so views re-read them after the id changes.
            set
            {
                _selectedLayer = value;
                if (value != null)
                {
                    if (value.DataItem != null)
                        Data.ProductId = value.DataItem.ProductId;
                    else if (value.Name == "Graph")
                        Data.ProductId = null;
                }
                OnPropertyChanged(nameof(SelectedLayer));
                OnPropertyChanged(nameof(SelectedLayerString));
                OnPropertyChanged(nameof(SelectedIndex));
                OnPropertyChanged(nameof(X));
                OnPropertyChanged(nameof(Y));
                OnPropertyChanged(nameof(XAxisDate));
            }
        }

        /// <summary>
        /// Falls back to "Graph", the name of the entry that UpdateLayers always puts first.
        /// </summary>
        public string SelectedLayerString
        {
            get 
            {
                if (SelectedLayer != null)
                    return SelectedLayer.Name;
                return "Graph";
            }
        }

        public string Theme
        {
            get { return BralaNor.AnnotationData.GetThemeName(Data.Theme); }
        }

        public string Pointer
        {
            get { return BralaNor.AnnotationData.GetPointerName(Data.Pointer); }
        }

        #endregion Constructor and Public Members

        #region Private Members

        /// <summary>
        /// This branch covers a linked annotation on an active graph that is not rate-cum. When the
        /// axis style is not DaysOfs, it shows the day count from the graph start: a date ten days
        /// after the start gives "10 Days", and a missing date gives "0". With DaysOfs it shows the
        /// date itself, or an empty string. Otherwise X is printed with no decimals when linked and
        /// with two when not.
        /// </summary>
        private string GetXPositionString()
        {
            if (Data.IsLinkedToProduct && GraphManager.ActiveGraph != null && GraphManager.ActiveGraph.GraphStyle != Common.GraphStyleEnum.rateCum)
            {
                if (GraphManager.ActiveGraph.GraphData.RtAxisStyle != Common.RTXAxisStyleEnum.DaysOfs)
                {
                    if (XAxisDate != null && GraphManager.ActiveGraph.GraphData.GetGraphStartDate(out var graphStart))
                    {
                        var dayOffset = (XAxisDate.Value - graphStart).Days;
                        return dayOffset.ToString("N0") + " Days";
                    }
                    return "0";
                }
                return (XAxisDate.HasValue ? XAxisDate.Value.ToShortDateString() : string.Empty);
            }
            if (Data.IsLinkedToProduct)
                return X.ToString("N0");
            return X.ToString("N2");
        }

        /// <summary>
        /// Linked values print with no decimals and unlinked ones with two, so 12.345 becomes
        /// "12.35".
        /// </summary>
        private string GetYPositionString()
        {
            if (Data.IsLinkedToProduct)
                return Y.ToString("N0");
            return Y.ToString("N2");
        }

        public void UpdateLayers(GraphViewModel graph)
        {
            try
            {
                // The selection is cleared first so no item from the previous list stays selected.
                _selectedLayer = null;
                Layers.Clear();
                // The "Graph" entry always sits at index 0 with no product, so unlinked
                // annotations have something to select.
                Layers.Add(new AnnotationEditorViewModel.OptionSelectorItem<GraphProductViewModel>("Graph", null));
                if (graph != null)
                {
                    // Products come from the shared YAxisAttributesViewModel instance; the graph
                    // argument only decides whether products are listed at all.
                    var products = YAxisAttributesViewModel.Instance.GetGraphProductList();
                    for (var i = 0; i < products.Count; i++)
                    {
                        var product = products[i];
                        var item = new AnnotationEditorViewModel.OptionSelectorItem<GraphProductViewModel>(product.Label, product);
                        Layers.Add(item);
                    }
                }
                // The backing field is set directly so the SelectedLayer setter does not write the
                // product id back. A linked annotation whose product is not in the list ends with
                // no selection, and SelectedIndex then reports -1.
                if (Data.IsLinkedToProduct)
                    _selectedLayer = Layers.FirstOrDefault(f => { return (f.DataItem != null && f.DataItem.ProductId == Data.ProductId); });
                else
                {
                    // For an unlinked annotation this is always the "Graph" entry.
                    if (Layers.Any())
                        _selectedLayer = Layers.First();
                }
                // Every bound property is announced again because the rebuild can change what each
                // of them shows.
                OnPropertyChanged(nameof(Text));
                OnPropertyChanged(nameof(SelectedLayer));
                OnPropertyChanged(nameof(SelectedLayerString));
                OnPropertyChanged(nameof(SelectedIndex));
                OnPropertyChanged(nameof(X));
                OnPropertyChanged(nameof(Y));
                OnPropertyChanged(nameof(XAxisDate));
                OnPropertyChanged(nameof(Theme));
                OnPropertyChanged(nameof(Pointer));
                OnPropertyChanged(nameof(XPositionString));
                OnPropertyChanged(nameof(YPositionString));

            }
            catch
            {
            }
        }

        #endregion Private Members

        #region Data Members

        /// <summary>
        /// Holds text set through Text that differed from the stored text at that moment; null
        /// means the text is unmodified.
        /// </summary>
        private string _textOverride;
        private AnnotationEditorViewModel.OptionSelectorItem<GraphProductViewModel> _selectedLayer;

        #endregion Data Members
    }
}
