/*
 * Holds the observable collections a query builder works over: chosen tables, the columns they
 * contribute, the columns picked for output, relations and field records. Handlers wired in the
 * constructor keep Columns in step with Tables and mirror membership in SelectedColumns onto each
 * column's IsSelected flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using VisualQueryBuilder.Entities;

namespace VisualQueryBuilder.Managers
{
    public class DataSourcesManager
    {
        private ObservableCollection<TableEntity> _tables;
        private ObservableCollection<ColumnEntity> _selectedColumns;
        private ObservableCollection<ColumnEntity> _columns;
        private ObservableCollection<Relation> _relation;
        private ObservableCollection<BuilderFieldRecord> _queryFieldRecords;

        public DataSourcesManager()
        {
            _tables = new ObservableCollection<TableEntity>();
            _columns = new ObservableCollection<ColumnEntity>();
            _selectedColumns = new ObservableCollection<ColumnEntity>();
            _relation = new ObservableCollection<Relation>();
            _queryFieldRecords = new ObservableCollection<BuilderFieldRecord>();
            // Only Add and Remove are handled; Clear raises Reset, which leaves Columns and
            // SelectedColumns as they are.
            _tables.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    // Instead of using OldItems, every column is rechecked against the remaining
                    // tables; with tables A and B, removing A drops A's columns from Columns and
                    // SelectedColumns while B's stay.
                    Columns.ToList().ForEach(c =>
                    {
                        if (_tables.Where(t => t.Columns.Contains(c)).Count() == 0)
                        {
                            _columns.Remove(c);
                            // Removing from SelectedColumns also fires its handler, which clears
                            // IsSelected on that column.
                            if (_selectedColumns.Contains(c))
                                _selectedColumns.Remove(c);
                        }
                    });
                }
                else if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    try
                    {
                        // Every column of each added table is appended, so adding the same table
                        // twice lists its columns twice.
                        foreach (var item in e.NewItems)
                        {
                            foreach (var col in (item as TableEntity).Columns)
                            {
                                Columns.Add(col);
                            }
                        }

                    }
                    catch (Exception)
                    {
                        
                    }
                }
            };
            _selectedColumns.CollectionChanged += (s, e) =>
            {
                // ObservableCollection raises one event per Add or Remove, so reading only index 0
                // covers each change.
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    (e.OldItems[0] as ColumnEntity).IsSelected = false;
                }
                else if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    (e.NewItems[0] as ColumnEntity).IsSelected = true;
                }
            };          
        }

        #region Accessors

        /// <summary>
        /// These setters swap in a new collection without the constructor's handlers, so syncing
        /// applies only to the original instances.
        /// </summary>
        public ObservableCollection<TableEntity> Tables
        {
            get { return _tables; }
            set { _tables = value; }
        }

        public ObservableCollection<ColumnEntity> SelectedColumns
        {
            get { return _selectedColumns; }
            set { _selectedColumns = value; }
        }

        public ObservableCollection<ColumnEntity> Columns
        {
            get { return _columns; }
            set { _columns = value; }
        }


        public ObservableCollection<Relation> Relations
        {
            get { return _relation; }
            set { _relation = value; }
        }

        public ObservableCollection<BuilderFieldRecord> QueryFieldRecords
        {
            get { return _queryFieldRecords; }
            set { _queryFieldRecords = value; }
        }

        #endregion

    }
}
