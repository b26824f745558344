/*
 * Lays out a header grid like the fixed-width manager, except that configuration.VariableField
 * gets a star column that stretches into the space left by the other columns. For that field,
 * width changes only raise the column's minimum, so it keeps stretching. Every other field's width
 * is copied into its column as pixels. The grid's minimum width sums splitters and fixed fields,
 * and drag resizing works only on absolute widths.
 */
using Infragistics.Windows.DataPresenter;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Controls.ExternalHeaderControl
{
    public class ExtendedLayoutManager : HeaderLayoutManager
    {
        protected override void SetHeaderWidth(WorkingHeaderConfiguration configuration, Field field, ColumnDefinition column)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // The variable field stretches to fill leftover space. Its absolute width, when it has
            // one, becomes the floor; otherwise MinimumHeaderWidth is the floor.
            if (field.Equals(configuration.VariableField))
            {
                column.Width = new GridLength(1, GridUnitType.Star);

                column.MinWidth =
                    field.Width.HasValue && field.Width.Value.IsAbsolute ?
                    field.Width.Value.Value :
                    configuration.MinimumHeaderWidth;
            }
            else if (field.Width.HasValue)
            {
                column.Width = new GridLength(field.Width.Value.Value);

                column.MinWidth =
                    field.Settings.CellMinWidth > 0 ?
                    field.Settings.CellMinWidth :
                    configuration.MinimumHeaderWidth;
            }
        }

        protected override void FieldWidthChanged(Field field, string propertyName)
        {
            if (field == null)
            {
                return;
            }
            double width = 0;

            // CellWidthPropertyName uses the resolved cell width and FieldWidthPropertyName the
            // declared width; other names keep 0.
            switch (propertyName)
            {
                case CellWidthPropertyName:
                    width = field.CellWidthResolved;
                    break;
                case FieldWidthPropertyName:
                    width = field.Width.HasValue ? field.Width.Value.Value : 0;
                    break;
            }

            // The column is found in the working configuration's grid, not in one passed in.
            ColumnDefinition column = GetFieldColumn(WorkingConfiguration.HeaderContentGrid, field);

            // Setting Width on the variable field's column would replace its star sizing, so only
            // MinWidth changes.
            if (field.Equals(WorkingConfiguration.VariableField))
            {
                column.MinWidth = width;
            }
            else
            {
                column.Width = new GridLength(width);
            }
        }

        protected override void SetHeaderContentMinWidth(WorkingHeaderConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // Every grid child must be a ContentPresenter, or Cast throws.
            double headerContentMinWidth = configuration.HeaderContentGrid.Children.Cast<ContentPresenter>().Sum(presenter =>
            {
                if (presenter.Name == NearFixedFieldSplitterKey || presenter.Name == FarFixedFieldSplitterKey)
                {
                    return configuration.FixedFieldSplitterWidth;
                }
                else
                {
                    Field field = presenter.Content as Field;

                    if (field == null)
                    {
                        return 0;
                    }

                    // A far-edge fixed field that is the last field adds its resolved width.
                    if (field.FixedLocation == FixedFieldLocation.FixedToFarEdge && field.Equals(configuration.LastField))
                    {
                        return field.CellWidthResolved;
                    }

                    // Scrolling fields add 0, and any other fixed field adds its resolved width;
                    // fixed widths of 80 and 60 plus two 4-pixel splitters give a MinWidth of 148.
                    if (field.FixedLocation == FixedFieldLocation.Scrolling)
                    {
                        return 0;
                    }

                    return field.CellWidthResolved;
                }
            });

            configuration.HeaderContentGrid.MinWidth = headerContentMinWidth;
        }

        protected override void ResizeField(ResizeInfo info, double xDelta)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            if (Math.Abs(xDelta) < Double.Epsilon)
            {
                return;
            }

            if (!info.Field.Width.HasValue || !info.Field.Width.Value.IsAbsolute)
            {
                return;
            }

            // The new width is the width at drag start plus the delta, and a result below
            // MinimumFieldWidth is ignored, not clamped.
            double newWidth = info.OriginalFieldWidth + xDelta;

            if (newWidth < info.MinimumFieldWidth)
            {
                return;
            }

            info.Field.Width = new FieldLength(newWidth);
        }
    }
}
