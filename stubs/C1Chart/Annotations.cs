// Stand-in for the ComponentOne FlexChart annotation layer (namespace C1.WPF.Chart.Annotation):
// annotations are plain objects holding position, style and content in the layer's collection.
using System.Collections.ObjectModel;
using System.Windows;
using C1.Chart.Annotation;

namespace C1.WPF.Chart.Annotation
{
    public abstract class AnnotationBase : IAnnotationBase
    {
        public AnnotationAttachment Attachment { get; set; }
        public AnnotationPosition Position { get; set; }
        public Point Location { get; set; }
        public ChartStyle Style { get; set; }
        public bool IsVisible { get; set; } = true;
        public int SeriesIndex { get; set; } = -1;
    }

    public class Text : AnnotationBase
    {
        public string Content { get; set; }
    }

    public class Template : AnnotationBase
    {
        public DataTemplate AnnoTemplate { get; set; }
    }

    public class AnnotationLayer
    {
        public ObservableCollection<IAnnotationBase> Annotations { get; } = new ObservableCollection<IAnnotationBase>();
    }
}
