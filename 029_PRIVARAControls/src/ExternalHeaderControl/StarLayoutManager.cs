using Infragistics.Windows.DataPresenter;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Controls.ExternalHeaderControl
{
    /// <summary>
    /// Layout of a grid with star-width fields: each star field's header takes its share of the
    /// space left by the fixed-width fields, which keep their defined widths.
    /// </summary>
    public class StarLayoutManager : ExtendedLayoutManager
    {
        protected override void SetHeaderWidth(WorkingHeaderConfiguration configuration, Field field, ColumnDefinition column)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            if (field.Width.HasValue && field.Width.Value.IsStar)
            {
                column.Width = new GridLength(field.Width.Value.Value, GridUnitType.Star);

                column.MinWidth =
                    field.Settings.CellMinWidth > 0 ?
                    field.Settings.CellMinWidth :
                    configuration.MinimumHeaderWidth;
            }
            else
            {
                base.SetHeaderWidth(configuration, field, column);
            }
        }

        protected override void FieldWidthChanged(Field field, string propertyName)
        {
            // A star field's header stretches with the grid, so only fixed-width fields follow.
            if (field == null || (field.Width.HasValue && field.Width.Value.IsStar))
            {
                return;
            }

            base.FieldWidthChanged(field, propertyName);
        }
    }
}
