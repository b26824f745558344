using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Graphics.Projections
{
    /// <summary>
    /// A check field of a segment editor (Qi, Qf, decline, volume, end date, ...) that can be
    /// dragged onto another to swap which value is solved; Id names the field.
    /// </summary>
    public class ProjectionCheckField : CheckBox
    {
        public static readonly DependencyProperty IdProperty =
            DependencyProperty.Register(nameof(Id), typeof(CheckFldEnum), typeof(ProjectionCheckField), new PropertyMetadata(CheckFldEnum.QiIC));

        public CheckFldEnum Id
        {
            get => (CheckFldEnum)GetValue(IdProperty);
            set => SetValue(IdProperty, value);
        }
    }
}
