/*
 * Rebuilds a run of generated columns in the first field layout of the attached XamDataGrid, one
 * column per index of a collection on each row's data item. Once on attach, and again each time
 * DynamicFieldCount changes, UpdateDynamicFields removes every field whose name contains
 * DynamicFieldName and inserts DynamicFieldCount new fields just before the last remaining field.
 * Each new field binds one-way to DynamicFieldCollectionPath[i] and uses DynamicFieldCellStyle.
 * Changing the label, name, path or style alone does not rebuild; their values are read at the
 * next rebuild.
 */
namespace PRIVARA.Behaviors.ScenarioManager
{
    using Infragistics.Windows.DataPresenter;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Interactivity;

    /// <summary>
    /// The behavior allows dynamically add/remove fields for each qualifier
    /// </summary>
    public class QualifierDynamicFieldBehavior : Behavior<XamDataGrid>
    {
        /// <summary>
        /// Number of columns to generate; the default of 0 adds none, and each change triggers a
        /// rebuild.
        /// </summary>
        public static readonly DependencyProperty DynamicFieldCountProperty = DependencyProperty.Register(
            nameof(DynamicFieldCount),
            typeof(int),
            typeof(QualifierDynamicFieldBehavior),
            new PropertyMetadata(0, OnDynamicFieldCountChanged));

        /// <summary>
        /// Label used only for the column at index 0; later columns derive their label from
        /// DynamicFieldName.
        /// </summary>
        public static readonly DependencyProperty PrimaryDynamicFieldLabelProperty = DependencyProperty.Register(
            nameof(PrimaryDynamicFieldLabel),
            typeof(string),
            typeof(QualifierDynamicFieldBehavior),
            new PropertyMetadata(null));

        /// <summary>
        /// Base name for the generated columns; during a rebuild it is also matched as a substring,
        /// so any other field whose name contains it is removed too.
        /// </summary>
        public static readonly DependencyProperty DynamicFieldNameProperty = DependencyProperty.Register(
            nameof(DynamicFieldName),
            typeof(string),
            typeof(QualifierDynamicFieldBehavior),
            new PropertyMetadata(null));

        /// <summary>
        /// Path to an indexed collection on each record's data item; column i binds to this path
        /// followed by [i].
        /// </summary>
        public static readonly DependencyProperty DynamicFieldCollectionPathProperty = DependencyProperty.Register(
            nameof(DynamicFieldCollectionPath),
            typeof(string),
            typeof(QualifierDynamicFieldBehavior),
            new PropertyMetadata(null));

        public static readonly DependencyProperty DynamicFieldCellStyleProperty = DependencyProperty.Register(
            nameof(DynamicFieldCellStyle),
            typeof(Style),
            typeof(QualifierDynamicFieldBehavior),
            new PropertyMetadata(null));

        /// <summary>
        /// Can fire before the behavior is attached; UpdateDynamicFields then returns early and the
        /// count is applied later by OnAttached.
        /// </summary>
        private static void OnDynamicFieldCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is QualifierDynamicFieldBehavior behavior))
            {
                return;
            }

            behavior.UpdateDynamicFields();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Builds the columns for a count already set before the grid was attached.
            UpdateDynamicFields();
        }

        public int DynamicFieldCount
        {
            get => (int)GetValue(DynamicFieldCountProperty);
            set => SetValue(DynamicFieldCountProperty, value);
        }

        public string PrimaryDynamicFieldLabel
        {
            get => (string)GetValue(PrimaryDynamicFieldLabelProperty);
            set => SetValue(PrimaryDynamicFieldLabelProperty, value);
        }

        public string DynamicFieldName
        {
            get => (string)GetValue(DynamicFieldNameProperty);
            set => SetValue(DynamicFieldNameProperty, value);
        }

        public string DynamicFieldCollectionPath
        {
            get => (string)GetValue(DynamicFieldCollectionPathProperty);
            set => SetValue(DynamicFieldCollectionPathProperty, value);
        }

        public Style DynamicFieldCellStyle
        {
            get => (Style)GetValue(DynamicFieldCellStyleProperty);
            set => SetValue(DynamicFieldCellStyleProperty, value);
        }

        private void UpdateDynamicFields()
        {
            if (AssociatedObject == null)
            {
                return;
            }

            // Only the first field layout is rebuilt; with no layouts yet, nothing happens.
            var fieldLayout = AssociatedObject.FieldLayouts.FirstOrDefault();
            if (fieldLayout == null)
            {
                return;
            }

            var fields = fieldLayout.Fields;
            // The matches are copied with ToList before removal, so the Fields collection is not
            // changed while it is being enumerated.
            foreach (var toRemove in fields.Where(field => field.Name.Contains(DynamicFieldName)).ToList())
            {
                fields.Remove(toRemove);
            }

            var count = DynamicFieldCount;
            // Example: fields A, B, Last with a count of 2 become A, B, Q, Last after i = 0, then
            // A, B, Q, Q1, Last after i = 1. This needs at least one field left after removal.
            for (var i = 0; i < count; i++)
            {
                var field = CreateQualifierField(i);
                SetFieldNameAndLabel(field, i);

                // Insert second to last
                fields.Insert(fields.Count - 1, field);
            }
        }

        /// <summary>
        /// Example with DynamicFieldName "Qualifier": i = 0 gives name "Qualifier" and the primary
        /// label; i = 2 gives name "Qualifier2" and label "Qualifier 2".
        /// </summary>
        private void SetFieldNameAndLabel(Field field, int i)
        {
            if (field == null)
            {
                return;
            }

            if (i == 0)
            {
                field.Name = DynamicFieldName;
                field.Label = PrimaryDynamicFieldLabel;
            }
            else
            {
                field.Name = $"{DynamicFieldName}{i}";
                field.Label = $"{DynamicFieldName} {i}";
            }
        }

        /// <summary>
        /// The one-way alternate binding makes the cell show the element at index i without writing
        /// back to the collection; the width is fixed at 140 pixels.
        /// </summary>
        private Field CreateQualifierField(int i)
        {
            return new Field
            {
                BindingType = BindingType.UseAlternateBinding,
                AlternateBinding = new Binding
                {
                    // Bind to qualifier property of the View Model
                    Path = new PropertyPath($"{DynamicFieldCollectionPath}[{i}]"),
                    Mode = BindingMode.OneWay
                },
                Settings = new FieldSettings
                {
                    CellValuePresenterStyle = DynamicFieldCellStyle,
                    Width = new FieldLength(140, FieldLengthUnitType.Pixel)
                }
            };
        }
    }
}
