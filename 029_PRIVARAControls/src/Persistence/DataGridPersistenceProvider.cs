/*
 * Saves and restores pixel widths of resizable fields in an Infragistics XamDataGrid.
 * ReadSettingsFromControl walks every field layout and field. Each visible, resizable, named field
 * with an acceptable width becomes a setting whose property string holds the layout index and key
 * plus the field index and name. ApplySettingsToControl sends those strings back through
 * ReadPropertyNameString to find the field, then writes the width. IsValidWidth filters widths in
 * both directions, and when a grid has no field layouts at attach time, loading waits for the
 * FieldLayoutInitialized event to report a layout with fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.Controls.Persistence
{
    public class DataGridPersistenceProvider : ElementPersistenceProvider
    {
        /// <summary>
        /// Tags that open the layout and field parts of a property string; ReadPropertyNameString
        /// rejects any part whose first token differs.
        /// </summary>
        private const string FieldLayoutId = "FieldLayout";
        private const string FieldId = "Field";

        private static DataGridPersistenceProvider _instance;

        /// <summary>
        /// Created on first access and reused afterwards, so the handler that AttachEvents adds and
        /// DetachEvents removes always has the same target.
        /// </summary>
        public static DataGridPersistenceProvider Instance => _instance ?? (_instance = new DataGridPersistenceProvider());

        public override Type ElementType => typeof(XamDataGrid);

        public override string ElementId => "DataGrid";

        public override void ApplySettingsToControl(DependencyObject element, IEnumerable<PersistenceSettingsStruc> settings)
        {
            if (element is not XamDataGrid dataGrid)
            {
                return;
            }

            // Only settings whose ProviderType matches this provider's ProviderId are applied;
            // other entries in the same sequence are ignored.
            foreach (PersistenceSettingsStruc setting in settings.Where(s => s.ProviderType == ProviderId))
            {
                // Null when the property string is malformed or the indexed layout or field no
                // longer matches its stored key or name; such settings are skipped.
                Field field = ReadPropertyNameString(setting.PropertyInfo, dataGrid);

                if (field != null && field.AllowResizeResolved)
                {
                    // Stored values are normally integers, but a decimal string such as "120.6" is
                    // parsed with the current culture and rounded by Convert.ToInt32 to 121;
                    // values that parse as neither are skipped.
                    if (!int.TryParse(setting.Value, out int width))
                    {
                        if (!double.TryParse(setting.Value, out double dblWidth))
                        {
                            continue;
                        }

                        width = Convert.ToInt32(dblWidth);
                    }

                    int? validWidth = IsValidWidth(field, width);

                    // Star-sized fields keep their proportional width; fields with no width or a
                    // non-star width receive the restored pixel value.
                    if (validWidth.HasValue && (field.Width == null || !field.Width.Value.IsStar))
                    {
                        field.Width = new FieldLength(validWidth.Value, FieldLengthUnitType.Pixel);
                    }
                }
            }
        }

        public override List<PersistenceSettingsStruc> ReadSettingsFromControl(DependencyObject element)
        {
            if (element is not XamDataGrid dataGrid)
            {
                return null;
            }

            List<PersistenceSettingsStruc> settings = new List<PersistenceSettingsStruc>();

            // Any exception while walking the layouts is logged, and the settings gathered up to
            // that point are still returned.
            try
            {
                for (int i = 0; i < dataGrid.FieldLayouts.Count; i++)
                {
                    FieldLayout layout = dataGrid.FieldLayouts[i];

                    for (int j = 0; j < layout.Fields.Count; j++)
                    {
                        Field field = layout.Fields[j];

                        // Only fields the user can resize, that are visible now and that have a
                        // name are saved, so the stored name can be checked again on restore.
                        if (field.AllowResizeResolved && field.VisibilityResolved == Visibility.Visible && !string.IsNullOrEmpty(field.Name))
                        {
                            // CellWidthResolved is the rendered width; IsValidWidth may replace it
                            // with the minimum or reject it.
                            int? validWidth = IsValidWidth(field, field.CellWidthResolved);

                            if (validWidth.HasValue)
                            {
                                // A null layout key is stored as "-", which ReadPropertyNameString
                                // treats as matching any key.
                                string layoutKey = layout.Key == null ? "-" : layout.Key.ToString();
                                string layoutInfo = $"{FieldLayoutId},{i},{layoutKey}";
                                string fieldName = string.IsNullOrEmpty(field.Name) ? "-" : field.Name;
                                string fieldInfo = $"{FieldId},{j},{fieldName}";
                                // Example: layout 0 with no key and field 2 named Amount gives
                                // "FieldLayout,0,-;Field,2,Amount".
                                string propertyInfo = $"{layoutInfo};{fieldInfo}";

                                settings.Add(DataService.CreateSettingsStruc(propertyInfo, validWidth.ToString(), ProviderId));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogMsg(ex.ExceptionInfo(true), false, LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0);
            }

            return settings;
        }

        public override void AttachEvents(DependencyObject element)
        {
            if (element is not XamDataGrid dataGrid)
            {
                return;
            }

            if (PersistenceHelper.DoNotPersistElement(element))
            {
                return;
            }

            // The handler is added only while the grid has no layouts yet; a grid that already has
            // layouts gets no handler here.
            if (!dataGrid.FieldLayouts.Any())
            {
                dataGrid.FieldLayoutInitialized += OnDataGridFieldLayoutInitialized;
            }
        }

        public override void DetachEvents(DependencyObject element)
        {
            if (element is not XamDataGrid dataGrid)
            {
                return;
            }

            // Removing a handler that was never added has no effect, so no check is made first.
            dataGrid.FieldLayoutInitialized -= OnDataGridFieldLayoutInitialized;
        }

        /// <summary>
        /// Returns the width to store or apply, or null when none should be used. NaN or negative
        /// widths are rejected, as are fields whose resolved min and max are equal and finite. The
        /// effective minimum is the field minimum but never below 25. A width above that minimum
        /// and at most 500 is rounded and returned; otherwise Auto or Star fields give null and any
        /// other field gets the minimum. Example: min 40 and width 30 yield 40; width 180.4 yields
        /// 180.
        /// </summary>
        private int? IsValidWidth(Field field, double width)
        {
            try
            {
                if (double.IsNaN(width) || width < 0)
                {
                    return null;
                }

                if (!(double.IsNaN(field.CellMinWidthResolved) || double.IsNaN(field.CellMaxWidthResolved) || double.IsInfinity(field.CellMaxWidthResolved)) && field.CellMinWidthResolved == field.CellMaxWidthResolved)
                {
                    return null;
                }

                int validWidth = Convert.ToInt32(width);
                int minWidth = double.IsNaN(field.CellMinWidthResolved) ? 25 : Math.Max(25, Convert.ToInt32(field.CellMinWidthResolved));

                if (width > minWidth && width <= 500)
                {
                    return validWidth;
                }

                if ((field.Width != null && field.Width.Value.IsAuto) || (field.Width != null && field.Width.Value.IsStar))
                {
                    return null;
                }

                return minWidth;
            }
            catch
            {
                // Any exception, including an overflow in Convert.ToInt32, results in no width.
                return null;
            }
        }

        /// <summary>
        /// Reverses the string built in ReadSettingsFromControl. It needs exactly two ';'-separated
        /// parts, each with three ','-separated tokens that start with the expected tag and carry
        /// an integer index. A key or name containing a comma or semicolon changes these counts, so
        /// such entries never resolve.
        /// </summary>
        private Field ReadPropertyNameString(string propertyName, XamDataGrid dataGrid)
        {
            if (string.IsNullOrEmpty(propertyName) || dataGrid == null || !dataGrid.FieldLayouts.Any())
            {
                return null;
            }

            if (!propertyName.Contains(';'))
            {
                return null;
            }

            string[] partsInfo = propertyName.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            if (partsInfo.Length != 2)
            {
                return null;
            }

            string layoutInfo = partsInfo[0];

            if (!layoutInfo.Contains(','))
            {
                return null;
            }

            string[] layoutParts = layoutInfo.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            if (layoutParts.Length != 3 || layoutParts[0] != FieldLayoutId)
            {
                return null;
            }

            string layoutIndexString = layoutParts[1];
            string layoutKey = layoutParts[2];

            if(!int.TryParse(layoutIndexString, out int layoutIndex))
            {
                return null;
            }

            string fieldInfo = partsInfo[1];

            if (!fieldInfo.Contains(','))
            {
                return null;
            }

            string[] fieldParts = fieldInfo.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            if (fieldParts.Length != 3 || fieldParts[0] != FieldId)
            {
                return null;
            }

            string fieldIndexString = fieldParts[1];
            string fieldName = fieldParts[2];

            if (!int.TryParse(fieldIndexString, out int fieldIndex))
            {
                return null;
            }

            FieldLayout layout = null;

            // An index outside the current layouts leaves layout null, so null is returned below;
            // a stored key other than "-" must equal the layout key's text.
            if (layoutIndex >= 0 && layoutIndex < dataGrid.FieldLayouts.Count)
            {
                layout = dataGrid.FieldLayouts[layoutIndex];

                if (layoutKey != "-")
                {
                    if (layout.Key == null || layout.Key.ToString() != layoutKey)
                    {
                        return null;
                    }
                }
            }

            if (layout == null || !layout.Fields.Any())
            {
                return null;
            }

            Field field = null;

            // An out-of-range field index returns null; a stored name other than "-" must equal
            // the field's name exactly.
            if (fieldIndex >= 0 && fieldIndex < layout.Fields.Count)
            {
                field = layout.Fields[fieldIndex];

                if (fieldName != "-")
                {
                    if (string.IsNullOrEmpty(field.Name) || field.Name != fieldName)
                    {
                        return null;
                    }
                }
            }
                
            return field;
        }

        private void OnDataGridFieldLayoutInitialized(object sender, FieldLayoutInitializedEventArgs e)
        {
            // Layouts without fields are ignored, so loading waits for an initialized layout that
            // has fields; the handler stays attached and can load again for later layouts.
            if (!(sender is XamDataGrid dataGrid) || e.FieldLayout == null || !e.FieldLayout.Fields.Any())
            {
                return;
            }

            PersistenceHelper.LoadPersistenceElement(dataGrid);
        }
    }
}
