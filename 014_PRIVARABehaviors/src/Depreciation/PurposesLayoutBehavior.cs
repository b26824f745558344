/*
 * Builds and maintains the columns of a XamDataGrid from a pair made of purpose configurations and
 * a DataView of rows. The layout has two fixed near-edge columns for the cash template and
 * investment category. Each purpose then adds a header field spanning two columns above a tangible
 * and an intangible field, and a narrow fixed far-edge unbound column comes last. UpdateDataSource
 * clears the grid, builds the layout, applies grouping and only then assigns the DataView; it does
 * nothing until the grid is loaded, so the Loaded handler repeats it. Later additions to and
 * removals from the configuration collection arrive through a CollectionMonitor and insert or
 * delete the matching fields, while IsGrouped toggles a group-by sort on the cash template column
 * and hides that column.
 */
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.ViewModels.Depreciation;

namespace PRIVARA.Behaviors.Depreciation
{
    public class PurposesLayoutBehavior : Behavior<XamDataGrid>
    {
        /// <summary>
        /// Its CollectionChanged event is wired to MetadataCollectionChanged in the constructor,
        /// and its Collection is set to the configuration list in UpdateDataSource.
        /// </summary>
        private readonly CollectionMonitor<ObservableCollection<PurposeConfigurationViewModel>> _purposeConfigMonitor;
        private PurposeConfigurationViewModel _addedConfig;

        #region Metadata + DataView Collection Attached Property

        /// <summary>
        /// Item1 holds the purpose configurations that decide the columns and Item2 the rows. Any
        /// new value rebuilds the grid through UpdateDataSource, which ignores it until the grid is
        /// loaded.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register(
                "DataSource",
                typeof(Tuple<ObservableCollection<PurposeConfigurationViewModel>, DataView>),
                typeof(PurposesLayoutBehavior),
                new PropertyMetadata(null, OnDataSourceChanged));

        public PurposesLayoutBehavior()
        {
            this._purposeConfigMonitor = new CollectionMonitor<ObservableCollection<PurposeConfigurationViewModel>>();
            this._purposeConfigMonitor.CollectionChanged += this.MetadataCollectionChanged;
        }

        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PurposesLayoutBehavior behavior))
            {
                return;
            }

            behavior.UpdateDataSource(e.NewValue as Tuple<ObservableCollection<PurposeConfigurationViewModel>, DataView>);
        }

        public Tuple<ObservableCollection<PurposeConfigurationViewModel>, DataView> DataSource
        {
            get { return (Tuple<ObservableCollection<PurposeConfigurationViewModel>, DataView>)this.GetValue(DataSourceProperty); }
            set { this.SetValue(DataSourceProperty, value); }
        }

        #endregion Metadata + DataView Collection Attached Property

        #region DeleteCellStyle

        public static readonly DependencyProperty DeleteCellStyleProperty =
            DependencyProperty.Register("DeleteCellStyle", typeof(Style), typeof(PurposesLayoutBehavior), new PropertyMetadata(null));

        public Style DeleteCellStyle
        {
            get { return (Style)this.GetValue(DeleteCellStyleProperty); }
            set { this.SetValue(DeleteCellStyleProperty, value); }
        }

        #endregion DeleteCellStyle

        #region AddPurposeLabelPresenterStyle

        public static readonly DependencyProperty AddPurposeLabelPresenterStyleProperty =
            DependencyProperty.Register("AddPurposeLabelPresenterStyle", typeof(Style), typeof(PurposesLayoutBehavior), new PropertyMetadata(null));

        public Style AddPurposeLabelPresenterStyle
        {
            get { return (Style)this.GetValue(AddPurposeLabelPresenterStyleProperty); }
            set { this.SetValue(AddPurposeLabelPresenterStyleProperty, value); }
        }

        #endregion AddPurposeLabelPresenterStyle

        #region FieldLayoutKey

        /// <summary>
        /// Key given to the built FieldLayout; UpdateGrouping does nothing while it is null or
        /// blank or no layout carries it.
        /// </summary>
        public static readonly DependencyProperty FieldLayoutKeyProperty =
            DependencyProperty.Register("FieldLayoutKey", typeof(string), typeof(PurposesLayoutBehavior), new PropertyMetadata(null));

        public string FieldLayoutKey
        {
            get { return (string)this.GetValue(FieldLayoutKeyProperty); }
            set { this.SetValue(FieldLayoutKeyProperty, value); }
        }

        #endregion FieldLayoutKey

        #region IsGrouped

        /// <summary>
        /// A change reapplies grouping at once; the current value is also applied each time the
        /// data source is rebuilt.
        /// </summary>
        public static readonly DependencyProperty IsGroupedProperty =
            DependencyProperty.Register("IsGrouped", typeof(bool), typeof(PurposesLayoutBehavior), new PropertyMetadata(false, OnIsGroupedChanged));

        private static void OnIsGroupedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PurposesLayoutBehavior behavior))
            {
                return;
            }

            behavior.UpdateGrouping();
        }

        public bool IsGrouped
        {
            get { return (bool)this.GetValue(IsGroupedProperty); }
            set { this.SetValue(IsGroupedProperty, value); }
        }

        #endregion IsGrouped

        #region PurposeLabelPresenterStyle

        public static readonly DependencyProperty PurposeLabelPresenterStyleProperty =
            DependencyProperty.Register("PurposeLabelPresenterStyle", typeof(Style), typeof(PurposesLayoutBehavior), new PropertyMetadata(null));

        public Style PurposeLabelPresenterStyle
        {
            get { return (Style)this.GetValue(PurposeLabelPresenterStyleProperty); }
            set { this.SetValue(PurposeLabelPresenterStyleProperty, value); }
        }

        #endregion PurposeLabelPresenterStyle

        #region CashTemplateColumnName

        public static readonly DependencyProperty CashTemplateColumnNameProperty =
            DependencyProperty.Register("CashTemplateColumnName", typeof(string), typeof(PurposesLayoutBehavior), new PropertyMetadata(null));

        public string CashTemplateColumnName
        {
            get { return (string)this.GetValue(CashTemplateColumnNameProperty); }
            set { this.SetValue(CashTemplateColumnNameProperty, value); }
        }

        #endregion CashTemplateColumnName

        #region InvestmentCategoryColumnName

        public static readonly DependencyProperty InvestmentCategoryColumnNameProperty =
            DependencyProperty.Register("InvestmentCategoryColumnName", typeof(string), typeof(PurposesLayoutBehavior), new PropertyMetadata(null));

        public string InvestmentCategoryColumnName
        {
            get { return (string)this.GetValue(InvestmentCategoryColumnNameProperty); }
            set { this.SetValue(InvestmentCategoryColumnNameProperty, value); }
        }

        #endregion InvestmentCategoryColumnName

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.Loaded += this.OnAssociatedObjectLoaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.Loaded -= this.OnAssociatedObjectLoaded;
        }

        /// <summary>
        /// Replays the current DataSource, because values set before the grid was loaded were
        /// ignored by UpdateDataSource.
        /// </summary>
        private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            this.UpdateDataSource(this.DataSource);
        }

        /// <summary>
        /// Adds fields for added configurations and removes fields for removed ones; other actions
        /// such as Reset or Replace leave the layout unchanged. It works on the grid's first field
        /// layout, the only one AddGridLayout adds.
        /// </summary>
        private void MetadataCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var fieldLayout = this.AssociatedObject.FieldLayouts[0];
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (PurposeConfigurationViewModel newConfig in e.NewItems)
                {
                    this.AddGridColumn(fieldLayout, newConfig);
                    this._addedConfig = newConfig;

                    // For each added configuration a handler is attached to the flat grid panel's
                    // SizeChanged; GridPanelSizeChanged only detaches it again on the panel's next
                    // size change.
                    if (this.AssociatedObject.ScrollInfo is GridViewPanelFlat panel)
                    {
                        panel.SizeChanged += this.GridPanelSizeChanged;
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (PurposeConfigurationViewModel removedConfig in e.OldItems)
                {
                    this.DeleteGridColumn(fieldLayout, removedConfig);
                }
            }
        }

        private void GridPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.AssociatedObject.ScrollInfo is GridViewPanelFlat panel)
            {
                panel.SizeChanged -= this.GridPanelSizeChanged;
            }
        }

        private void UpdateDataSource(Tuple<ObservableCollection<PurposeConfigurationViewModel>, DataView> newDataSource)
        {
            if ((this.AssociatedObject == null) || !this.AssociatedObject.IsLoaded)
            {
                return;
            }

            // The DataSource is cleared before anything else, so the grid holds no rows while its
            // layouts are replaced. A null tuple, or one with either item null, leaves the grid
            // empty.
            this.AssociatedObject.DataSource = null;
            if ((newDataSource == null) || (newDataSource.Item1 == null) || (newDataSource.Item2 == null))
            {
                return;
            }

            if (newDataSource.Item1 != null)
            {
                this._purposeConfigMonitor.Collection = newDataSource.Item1;
            }

            // Layout and grouping are set up before the DataView is assigned, so the rows arrive
            // in a grid that already has the new fields and sort.
            this.AddGridLayout(newDataSource.Item1);
            this.UpdateGrouping();

            this.AssociatedObject.DataSource = newDataSource.Item2;
        }

        /// <summary>
        /// Replaces all field layouts with one new layout. Example with two purposes: the template
        /// field sits at column 0 and the investment field at column 1, followed by the purposes'
        /// six fields. The far-edge field gets Column equal to the count of fields added before it,
        /// here 2 + 3 × 2 = 8.
        /// </summary>
        private void AddGridLayout(IEnumerable<PurposeConfigurationViewModel> metadata)
        {
            this.AssociatedObject.FieldLayouts.Clear();
            this.AssociatedObject.FieldLayoutSettings.AutoFitMode = AutoFitMode.Always;

            // AutoArrangeCells.Never has the grid place each field by its own Column, Row, RowSpan
            // and ColumnSpan, which the code below sets explicitly.
            var fieldLayout = new FieldLayout()
            {
                Key = this.FieldLayoutKey,
                Settings =
                {
                    AutoArrangeCells = AutoArrangeCells.Never,
                    AutoFitMode = AutoFitMode.Always
                }
            };

            // Both fixed columns span two rows, so they sit beside both the purpose header row and
            // the tangible and intangible row below it.
            var templateField = new Field(this.CashTemplateColumnName)
            {
                Column = 0,
                RowSpan = 2,
                Width = new FieldLength(100),
                Label = Resources.Properties.UIResources.DepreciationPurposesCashTemplateColumnLabel,
                FixedLocation = FixedFieldLocation.FixedToNearEdge,
                Settings = { CellMinWidth = 80 }
            };
            var investingField = new Field(this.InvestmentCategoryColumnName)
            {
                Column = 1,
                RowSpan = 2,
                Width = new FieldLength(100),
                Label = Resources.Properties.UIResources.DepreciationPurposesInvestmentColumnLabel,
                FixedLocation = FixedFieldLocation.FixedToNearEdge,
                Settings = { CellMinWidth = 80 }
            };

            fieldLayout.Fields.Add(templateField);
            fieldLayout.Fields.Add(investingField);


            this.AddGridColumns(fieldLayout, metadata);

            // Unbound 26-pixel column pinned to the far edge. It takes its cells from
            // DeleteCellStyle and its header from AddPurposeLabelPresenterStyle, cannot be
            // resized, and clicking its label does nothing.
            var addField = new Field { BindingType = BindingType.UnboundDataValue, FixedLocation = FixedFieldLocation.FixedToFarEdge };
            addField.Column = fieldLayout.Fields.Count;
            addField.RowSpan = 2;
            addField.AllowResize = false;
            addField.Width = new FieldLength(26);
            addField.Settings.CellMinWidth = 26;
            addField.Settings.CellMaxWidth = 26;
            addField.Settings.AllowResize = false;
            addField.Settings.CellValuePresenterStyle = this.DeleteCellStyle;
            addField.Settings.LabelClickAction = LabelClickAction.Nothing;
            addField.Settings.LabelPresenterStyle = this.AddPurposeLabelPresenterStyle;
            addField.Tag = "HideFieldOnLock";

            // Outside single-user mode the column is Hidden rather than Collapsed.
            if (!CurrentUserClass.Instance.InSingleUser)
            {
                addField.Visibility = System.Windows.Visibility.Hidden;
            }

            fieldLayout.Fields.Add(addField);

            this.AssociatedObject.FieldLayouts.Add(fieldLayout);
        }

        private void AddGridColumns(FieldLayout fieldLayout, IEnumerable<PurposeConfigurationViewModel> metadata)
        {
            if ((fieldLayout == null) || (metadata == null))
            {
                return;
            }

            foreach (var config in metadata)
            {
                this.AddGridColumn(fieldLayout, config);
            }
        }

        /// <summary>
        /// Inserts three fields for one configuration right after the last field whose BindingType
        /// is neither UnboundDataValue nor Unknown. Purpose headers and the far-edge field are
        /// UnboundDataValue, so they are never chosen as that anchor. startPosition serves both as
        /// the collection index to insert at and as the grid column: the header takes row 0 from
        /// startPosition across two columns, with tangible below it at startPosition and intangible
        /// at startPosition + 1.
        /// </summary>
        private void AddGridColumn(FieldLayout fieldLayout, PurposeConfigurationViewModel config)
        {
            if ((fieldLayout == null) || (config == null))
            {
                return;
            }

            var lastPurposeField = fieldLayout.Fields.LastOrDefault(field => ((field.BindingType != BindingType.UnboundDataValue) && (field.BindingType != BindingType.Unknown)));
            var startPosition = fieldLayout.Fields.IndexOf(lastPurposeField) + 1;

            // Purpose field
            var purposeField = new Field { BindingType = BindingType.UnboundDataValue };
            // The header field is named after PurposeLabel, and DeleteGridColumn finds it by that
            // name.
            purposeField.Label = config.PurposeLabel;
            purposeField.Name = config.PurposeLabel;
            purposeField.Column = startPosition;
            purposeField.Width = new FieldLength(180);
            purposeField.ColumnSpan = 2;
            purposeField.Settings.CellMaxHeight = 0;
            purposeField.Settings.CellMinWidth = 50;
            purposeField.Settings.LabelClickAction = LabelClickAction.Nothing;
            purposeField.Settings.LabelTextAlignment = System.Windows.TextAlignment.Center;
            purposeField.Settings.DataItemUpdateTrigger = DataItemUpdateTrigger.OnCellValueChange;
            purposeField.Settings.LabelHeight = 29.0;
            
            if (this.PurposeLabelPresenterStyle != null)
            {
                purposeField.Settings.LabelPresenterStyle = this.PurposeLabelPresenterStyle;
            }

            // Tangible Field
            var tangibleField = new Field
            {
                Name = config.TangibleColumnName,
                Label = PRIVARA.ViewModels.Depreciation.PurposeConfigurationViewModel.TangibleLabel,
                Column = startPosition,
                Row = 1,
                Width = new FieldLength(90),
                Settings = { CellMinWidth = 25 }
            };

            // Intangible Field
            var intangibleField = new Field
            {
                Name = config.IntangibleColumnName,
                Label = PRIVARA.ViewModels.Depreciation.PurposeConfigurationViewModel.IntangibleLabel,
                Column = startPosition + 1,
                Row = 1,
                Width = new FieldLength(90),
                Settings = { CellMinWidth = 25 }
            };


            // Inserting in reverse at one index leaves the order header, tangible, intangible;
            // with startPosition 2 they end up at indexes 2, 3 and 4.
            fieldLayout.Fields.Insert(startPosition, intangibleField);
            fieldLayout.Fields.Insert(startPosition, tangibleField);
            fieldLayout.Fields.Insert(startPosition, purposeField);
        }

        /// <summary>
        /// Removes the three fields of one configuration, looked up by the purpose label and the
        /// two column names.
        /// </summary>
        private void DeleteGridColumn(FieldLayout layout, PurposeConfigurationViewModel config)
        {
            if ((layout == null) || (config == null))
            {
                return;
            }
            
            var fieldsToDelete = new List<int>();
            fieldsToDelete.Add(layout.Fields.IndexOf(config.PurposeLabel));
            fieldsToDelete.Add(layout.Fields.IndexOf(config.IntangibleColumnName));
            fieldsToDelete.Add(layout.Fields.IndexOf(config.TangibleColumnName));

            // Removing the highest index first keeps the lower indexes valid: fields found at 2, 4
            // and 3 are removed as 4, 3, 2. A name missing from the layout gives -1 and is
            // skipped.
            foreach (var index in fieldsToDelete.OrderByDescending(index => index))
            {
                if (index != -1)
                {
                    layout.Fields.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Returns without change unless the grid is loaded, a layout has FieldLayoutKey as its
        /// key, and that layout has a field named CashTemplateColumnName.
        /// </summary>
        private void UpdateGrouping()
        {
            if ((this.AssociatedObject == null) || 
                (!this.AssociatedObject.IsLoaded) || 
                (string.IsNullOrWhiteSpace(this.FieldLayoutKey)))
            {
                return;
            }

            if (this.AssociatedObject.FieldLayouts.All(layout => layout.Key.ToString() != this.FieldLayoutKey))
            {
                return;
            }

            var fieldLayout = this.AssociatedObject.FieldLayouts[this.FieldLayoutKey];
            if (fieldLayout.Fields.All(fld => (fld.Name != this.CashTemplateColumnName)))
            {
                return;
            }

            var cashTemplateField = fieldLayout.Fields[this.CashTemplateColumnName];
            var cashTemplateSortField = fieldLayout.SortedFields.FirstOrDefault(sort => (sort.FieldName == this.CashTemplateColumnName));

            // When grouped, a sort already found on the cash template column is removed and a
            // fresh ascending group-by sort on it is added. When not grouped, that sort is removed
            // and other sorts are left alone.
            if (this.IsGrouped)
            {
                if (cashTemplateSortField != null)
                {
                    fieldLayout.SortedFields.Remove(cashTemplateSortField);
                }

                cashTemplateSortField = new FieldSortDescription(this.CashTemplateColumnName, ListSortDirection.Ascending, true);
                fieldLayout.SortedFields.Add(cashTemplateSortField);
            }
            else if (cashTemplateSortField != null)
            {
                fieldLayout.SortedFields.Remove(cashTemplateSortField);
            }

            // The visibility change is queued on the dispatcher, so it runs after this method
            // returns and reads IsGrouped at that time. A grouped grid collapses the cash template
            // column; otherwise the column is shown.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                cashTemplateField.Visibility = this.IsGrouped == true ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }));
        }
    }
}
