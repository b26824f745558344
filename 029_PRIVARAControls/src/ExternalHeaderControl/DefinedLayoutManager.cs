/*
 * Sizes the columns of a header grid to fixed pixel widths taken from data presenter fields, by
 * overriding hooks of the base layout manager. SetHeaderWidth gives a column its first width and
 * minimum. FieldWidthChanged copies later width changes into the column that GetFieldColumn finds
 * in the working configuration's grid. SetHeaderContentMinWidth sets the grid's minimum width to
 * the fixed fields plus the splitters. ResizeField turns a horizontal drag delta into a new
 * absolute field width.
 */
using Infragistics.Windows.DataPresenter;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PRIVARA.Controls.ExternalHeaderControl
{
    public class DefinedLayoutManager : HeaderLayoutManager
    {
        protected override void SetHeaderWidth(WorkingHeaderConfiguration configuration, Field field, ColumnDefinition column)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // A field without a width gets a zero-pixel column; otherwise the numeric part of its
            // FieldLength is used as pixels.
            double width = field.Width.HasValue ? field.Width.Value.Value : 0;

            column.Width = new GridLength(width);

            // Example: a CellMinWidth of 40 gives MinWidth 40, while 0 or a negative value falls
            // back to MinimumHeaderWidth.
            column.MinWidth =
                field.Settings.CellMinWidth > 0 ?
                field.Settings.CellMinWidth :
                configuration.MinimumHeaderWidth;
        }

        protected override void FieldWidthChanged(Field field, string propertyName)
        {
            if (field == null)
            {
                return;
            }
            double width = 0;

            // Any other property name leaves width at 0.
            switch (propertyName)
            {
                case CellWidthPropertyName:
                    width = field.CellWidthResolved;
                    break;
                case FieldWidthPropertyName:
                    width = field.Width.HasValue ? field.Width.Value.Value : 0;
                    break;
            }

            ColumnDefinition column = GetFieldColumn(WorkingConfiguration.HeaderContentGrid, field);

            column.Width = new GridLength(width);
        }

        protected override void SetHeaderContentMinWidth(WorkingHeaderConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // Cast requires every child of the grid to be a ContentPresenter and throws
            // InvalidCastException otherwise.
            double headerContentMinWidth = configuration.HeaderContentGrid.Children.Cast<ContentPresenter>().Sum(presenter =>
            {
                // Each splitter presenter adds the configured splitter width.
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

                    // Only fields fixed to an edge count, because scrolling fields can shrink out
                    // of view; two fixed fields of 100 and 50 plus one 4-pixel splitter give a
                    // MinWidth of 154.
                    if (field.FixedLocation != FixedFieldLocation.Scrolling)
                    {
                        return field.CellWidthResolved;
                    }
                    else
                    {
                        return 0;
                    }
                }
            });

            configuration.HeaderContentGrid.MinWidth = headerContentMinWidth;
        }

        protected override void ResizeField(ResizeInfo info, double xDelta)
        {
            if(info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            // A zero or near-zero delta changes nothing.
            if(Math.Abs(xDelta) < Double.Epsilon)
            {
                return;
            }

            // Star and auto widths are left alone; only absolute pixel widths are resized.
            if (!info.Field.Width.HasValue || !info.Field.Width.Value.IsAbsolute)
            {
                return;
            }

            // The delta is added to the width captured at drag start rather than to the current
            // Width, so each call sets the width outright; an original 120 and a delta of -30 give
            // 90.
            double newWidth = info.OriginalFieldWidth + xDelta;

            // A result below the minimum is rejected rather than clamped: with a minimum of 50,
            // 120 and -80 give 40, so the width stays unchanged.
            if (newWidth < info.MinimumFieldWidth)
            {
                return;
            }

            info.Field.Width = new FieldLength(newWidth);
        }
    }
}
