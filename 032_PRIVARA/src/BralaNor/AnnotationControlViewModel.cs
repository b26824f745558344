namespace BralaNor
{
    using System.Windows;
    using System.Windows.Media;

    using PRIVARA.ViewModels;

    /// <summary>
    /// Bindings shared by the note annotations of a FlexChart: the chart, the annotation placed
    /// on it, the saved note data and the look worked out from that data.
    /// </summary>
    public class AnnotationControlViewModel : NotifiableDataViewModel
    {
        // Width of the small pointer paths of the standard theme (see AnnotationControl.xaml).
        private const double PointerSize = 8d;

        private double _fontSize;
        private double _minHeight;
        private bool _isHighlighted;

        public AnnotationControlViewModel(FlexChartControl flexChart, AnnotationData data)
        {
            FlexChartControl = flexChart;
            Data = data;
        }

        /// <summary>
        /// Gets the chart that shows the note.
        /// </summary>
        public FlexChartControl FlexChartControl { get; }

        /// <summary>
        /// Gets the saved note data.
        /// </summary>
        public AnnotationData Data { get; }

        /// <summary>
        /// Gets or sets the chart annotation holding the note.
        /// </summary>
        public C1.WPF.Chart.Annotation.Template Annotation { get; set; }

        /// <summary>
        /// Gets or sets the product the note is linked to, null for a note placed on the graph.
        /// </summary>
        public IGraphProductViewModel SelectedProduct { get; set; }

        public string NoteText
        {
            get => Data.Text;
            set
            {
                Data.Text = value;
                OnPropertyChanged(nameof(NoteText));
            }
        }

        public System.DateTime? XAxisDate => Data.XAxisDate;

        public virtual double FontSize
        {
            get => _fontSize;
            set
            {
                _fontSize = value;
                OnFontSizeChanged();
            }
        }

        public FontWeight FontWeight => Data.IsBold ? FontWeights.Bold : FontWeights.Normal;

        public FontStyle FontStyle => Data.IsItalic ? FontStyles.Italic : FontStyles.Normal;

        /// <summary>
        /// Gets or sets the set width; NaN when the note sizes itself to its text.
        /// </summary>
        public double Width
        {
            get => Data.Width ?? double.NaN;
            set
            {
                Data.Width = double.IsNaN(value) ? null : value;
                OnPropertyChanged(nameof(Width));
            }
        }

        /// <summary>
        /// Gets or sets the set height; NaN when the note sizes itself to its text.
        /// </summary>
        public double Height
        {
            get => Data.Height ?? double.NaN;
            set
            {
                Data.Height = double.IsNaN(value) ? null : value;
                OnPropertyChanged(nameof(Height));
            }
        }

        public double MinHeight
        {
            get => _minHeight;
            set
            {
                _minHeight = value;
                OnPropertyChanged(nameof(MinHeight));
            }
        }

        public bool IsHighlighted
        {
            get => _isHighlighted;
            set
            {
                _isHighlighted = value;
                OnPropertyChanged(nameof(IsHighlighted));
            }
        }

        public TextAlignment Alignment => Data.Alignment;

        public AnnotationDataPointer Pointer => Data.Pointer;

        public GraphNoteThemeEnum Theme
        {
            get
            {
                switch (Data.Theme)
                {
                    case AnnotationDataTheme.NotePad:
                        return GraphNoteThemeEnum.NotePad;
                    case AnnotationDataTheme.ThreeDim:
                        return GraphNoteThemeEnum.ThreeDim;
                    default:
                        return GraphNoteThemeEnum.Standard;
                }
            }
        }

        public Brush TextBrush { get; private set; }

        public Brush BackgroundBrush { get; private set; }

        public Brush BorderBrush { get; private set; }

        /// <summary>
        /// Gets the room taken outside the border by the pointer.
        /// </summary>
        public Thickness OuterPointerMargin { get; private set; }

        /// <summary>
        /// Gets the border drawn around the text.
        /// </summary>
        public Thickness InnerBorderMargin { get; private set; }

        /// <summary>
        /// Gets the space between the border and the text.
        /// </summary>
        public Thickness PaddingThickness { get; private set; }

        /// <summary>
        /// Copies the saved note data into the bound properties.
        /// </summary>
        public void AssignDataToControl()
        {
            if (Data == null)
            {
                return;
            }

            _fontSize = Data.FontSize;
            TextBrush = new SolidColorBrush(Data.TextColor);
            BackgroundBrush = Data.Theme == AnnotationDataTheme.TextOnly ? Brushes.Transparent : new SolidColorBrush(Data.BackgroundColor);
            BorderBrush = new SolidColorBrush(Data.BorderColor);

            double border = Data.Theme == AnnotationDataTheme.TextOnly ? 0d : (double)Data.Border;
            InnerBorderMargin = new Thickness(border);
            PaddingThickness = new Thickness(Data.Padding);

            switch (Data.Pointer)
            {
                case AnnotationDataPointer.Left:
                    OuterPointerMargin = new Thickness(PointerSize, 0, 0, 0);
                    break;
                case AnnotationDataPointer.Right:
                    OuterPointerMargin = new Thickness(0, 0, PointerSize, 0);
                    break;
                case AnnotationDataPointer.Top:
                case AnnotationDataPointer.TopLeft:
                case AnnotationDataPointer.TopRight:
                    OuterPointerMargin = new Thickness(0, PointerSize, 0, 0);
                    break;
                case AnnotationDataPointer.Bottom:
                case AnnotationDataPointer.BottomLeft:
                case AnnotationDataPointer.BottomRight:
                    OuterPointerMargin = new Thickness(0, 0, 0, PointerSize);
                    break;
                default:
                    OuterPointerMargin = new Thickness(0);
                    break;
            }

            // null refreshes every binding
            OnPropertyChanged(null);
        }

        /// <summary>
        /// Keeps the note at least as tall as its set height (or two text lines) while its text
        /// is edited.
        /// </summary>
        public void OverrideMinHeight()
        {
            MinHeight = Data.Height ?? FontSize * 2;
        }

        /// <summary>
        /// Ends the edit-time minimum height; a note with a set height keeps the height it took.
        /// </summary>
        public void ResetOverrideMinHeight(double actualHeight)
        {
            MinHeight = 0;

            if (Data.Height != null && actualHeight > 0)
            {
                Height = actualHeight;
            }
        }

        protected void OnFontSizeChanged()
        {
            OnPropertyChanged(nameof(FontSize));
        }
    }
}
