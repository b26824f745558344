/*
 * Hosts a WPF query builder that connects to a database, loads its metadata on a background
 * worker, shows it in a tree and turns the columns picked on a designer canvas into SQL text in
 * the editor. A connection starts in OpenConnection, reached from the Loaded event unless
 * SuppressLoginOnLoad is set, or from SetConnectionInfo through the StatusOfConnection setter. The
 * worker's DoWork picks the database by connection type, and its completion handler fills the tree
 * and raises the status to MadeDbConnection, which applies pending query metadata before ParseSQL
 * runs. Column changes go through ColumnsCollection, which keeps the field records of DSManager
 * slot 0 in step with the selected columns and then regenerates SQL. The static Connection and the
 * LoadingIsInProgress flag are shared by every instance of the control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.DesignerItems;
using VisualQueryBuilder.Interfaces;
using VisualQueryBuilder.Managers;
using VisualQueryBuilder.Model;
using SyntaxHighlightBox;

namespace VisualQueryBuilder.Windows
{
    /// <summary>
    /// Interaction logic for UcVisualQueryBuilder.xaml
    /// </summary>
    public partial class UcVisualQueryBuilder : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Created in DoWork from the connection model through DataManager.GetDataManager and
        /// replaced on every metadata load.
        /// </summary>
        public IDataManager _dataManager;
        /// <summary>
        /// Last query text built by QueryBuilder; while SQL is being parsed or loaded it is not
        /// rebuilt, so GenerateSelect reformats the previous text instead.
        /// </summary>
        public string SqlOut;
        public VisualQueryBuilder.Entities.EntityModel DbmCurrentTable = null;
        public string CharLength;
        public bool bSync = false;
        public bool bOnDrop = false;
        public int DesignerCount = 0;

        /// <summary>
        /// Shared by every instance: SetConnectionInfo copies fields into it, OpenConnection
        /// replaces it before starting the worker, and the completion handler reads it to set Tag.
        /// </summary>
        public static VisualQueryBuilder.Model.ConnectionModel Connection = null;

        /// <summary>
        /// The shown methods use only slot 0; the array elements are not created here, so slot 0
        /// must be assigned before the reset or column methods run.
        /// </summary>
        public DataSourcesManager[] DSManager = new DataSourcesManager[100];
        private readonly WorkspaceManager _workspaceManager = new WorkspaceManager();

        public string SelTable = string.Empty;
        public string PivotSql = string.Empty;
        /// <summary>
        /// Starts at 0; the CurrentPage setter only accepts values from 1 to PageCount.
        /// </summary>
        private int _currentPage = 0;
        /// <summary>
        /// While true, TablesCollectionChanged does nothing and GenerateSelect and GenerateMake
        /// keep the existing SqlOut.
        /// </summary>
        private bool _isCurrentlyParsingSql = false;
        public bool _queryIsInProgress = false;

        // Flags the status of an external connection to be made
        private StatusOfConnectViaExternalInfo _status = StatusOfConnectViaExternalInfo.NotConnectingExternally;

        Dictionary<string, ColumnEntity> _originalColumns = new Dictionary<string, ColumnEntity>();
        Dictionary<string, TableEntity> _originalTables = new Dictionary<string, TableEntity>();

        public List<TableEntity> ListDeletedTables = new List<TableEntity>();
        public List<TableEntity> ListAdddedTables = new List<TableEntity>();

        public List<ColumnEntity> ListAddedColumns = new List<ColumnEntity>();
        public List<ColumnEntity> ListDeletedColumns = new List<ColumnEntity>();

        /// <summary>
        /// Slot 0 is hidden by TablesCollectionChanged when the query has tables and shown again
        /// when it has none.
        /// </summary>
        private TextBlock[] _tb_drag = new TextBlock[100];
        private TextBlock[] _tb_link = new TextBlock[100];
        private string[] _SelectedFielsHeader = new string[100];
        public string CurrentConnectorAlias = string.Empty;
        public string CurrentConnectorTableName = string.Empty;

        private bool _isQueryVisible = true;
        /// <summary>
        /// Backs CurrentData and PageCount; both workspace resets clear it in place and raise the
        /// change themselves, since the instance stays the same.
        /// </summary>
        public DataTable _currentData = new DataTable();
        /// <summary>
        /// Read once from application settings when the control is built; the PageSize setter
        /// changes only this instance.
        /// </summary>
        private int _pageSize = Properties.Settings.Default.ResultsGridPageSize;

        /// <summary>
        /// Fetches database metadata off the UI thread; OpenConnection will not start it again
        /// while it is busy.
        /// </summary>
        BackgroundWorker DbMetadataBackgroundWorker = new BackgroundWorker();
        /// <summary>
        /// Set when a metadata load completes and cleared by ResetWorkspace; CurrentDataBase reads
        /// its Name, so it needs a loaded database.
        /// </summary>
        public DataBaseEntity _currentDataBase = null;

        public UcVisualQueryBuilder()
        {
            // Must run before CommonConstructorProcesses, which uses named elements such as
            // tabControl, row_sql_editor, queryText and QueryGrid.
            this.InitializeComponent();
            CommonConstructorProcesses();
        }

        #region Constructors

        /// <summary>
        /// Any exception is logged and swallowed here, so the control can end up partly wired
        /// without an error being shown.
        /// </summary>
        private void CommonConstructorProcesses()
        {
            try
            {
                // Check to see if this is running in Visual Studio Design
                if (DesignerProperties.GetIsInDesignMode(this))
                    return;

                // In design mode the method returned above, so no DataContext, global reference or
                // handlers are set and the designer shows only the layout.
                this.DataContext = new ViewModelDBModeler();

                // The global reference points at the most recently built instance; the
                // StatusOfConnection setter invalidates this reference.
                GlobalAccess.MainUserInterface = this;

                // VQB_Loaded opens a connection when the control loads, unless SuppressLoginOnLoad
                // is set.
                this.Loaded += VQB_Loaded;

                // Tabs item added, closed and selected tab changed handles.
                tabControl.TabItemAdded += this.tabControl_TabItemAdded;
                tabControl.TabItemClosed += this.tabControl_TabItemClosed;
                tabControl.SelectionChanged += this.tabControl_SelectionChanged;

                // Adjust the minimum height for the query pane to collapse the pane to the top heading text 
                row_sql_editor.MinHeight = 50;
                // The query pane starts at 150 pixels and can shrink to the 50-pixel minimum set
                // above.
                row_sql_editor.Height = new GridLength(150);

                // The builder and output commands are defined on DesignerCanvas but handled by
                // this control.
                this.CommandBindings.Add(
                  new CommandBinding(VisualQueryBuilder.DesignerItems.DesignerCanvas.SwitchBuilder, SwitchBuilder_Executed, SwitchBuilder_CanExecuted));

                this.CommandBindings.Add(
                  new CommandBinding(VisualQueryBuilder.DesignerItems.DesignerCanvas.SwitchOutput, SwitchOutput_Executed, SwitchOutput_CanExecuted));

                // DoWork runs on a pool thread, while RunWorkerCompleted is raised on the thread
                // that started the worker, here the UI thread, so only the completion handler
                // touches controls.
                DbMetadataBackgroundWorker.DoWork += new DoWorkEventHandler(DbMetadataBackgroundWorker_DoWork);
                DbMetadataBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DbMetadataBackgroundWorker_RunWorkerCompleted);

                this.KeyDown += new KeyEventHandler(MainWindow_KeyDown);

                // Grouping starts checked; GenerateSelect passes this IsChecked value to
                // BuildQuerySelect.
                groupRecords.IsChecked = true;

                queryText.CurrentHighlighter = HighlighterManager.Instance.Highlighters["VHDL"];

                UserControl userControl = CreateQueryControl();
                QueryGrid.Children.Add(userControl);

                // ParentWindow stays null until SetParentWindow; the layout pass in
                // StatusOfConnection runs only when it is a ContentControl.
                this.ParentWindow = null;
            }
            catch (Exception Ex)
            {
                LogManager.Write(Ex, TraceEventType.Error);
            }
        }

        #endregion

        // Set the connection info if a connection model is provided.
        public void SetConnectionInfo(VisualQueryBuilder.Model.ConnectionModel connectionDataModel, bool openTheConnection=false)
        {
            // Check to see if the connection model is provided
            // If so, then pass it on
            if (Connection == null)
                Connection = new VisualQueryBuilder.Model.ConnectionModel();

            // Fields are copied into the shared Connection rather than replacing the reference, so
            // code already holding Connection sees the new values; a null argument leaves it
            // unchanged, or empty if it did not exist.
            if (connectionDataModel != null)
            {
                Connection.ConnectionType = connectionDataModel.ConnectionType;
                Connection.DataSource = connectionDataModel.DataSource;
                Connection.InitialCatalog = connectionDataModel.InitialCatalog;
                Connection.IntegratedSecurity = connectionDataModel.IntegratedSecurity;
                Connection.PersistSecurityInfo = connectionDataModel.PersistSecurityInfo;
                Connection.Login = connectionDataModel.Login;
                Connection.Schema = connectionDataModel.Schema;
                Connection.Password = connectionDataModel.Password;
                Connection.Sys = connectionDataModel.Sys;
                Connection.DSN = connectionDataModel.DSN;
                // Setting this status calls OpenConnection(Connection) at once, which connects on
                // the calling thread and then starts the metadata worker.
                if (openTheConnection) StatusOfConnection = StatusOfConnectViaExternalInfo.SetDbConnectionInfo;
            }
        }

        
        /// <summary>
        /// Takes the metadata from the first canvas in _dc only, even when several tabs exist.
        /// </summary>
        public string GetTestVqbMetadata()
        {
            string vqbMetadata = string.Empty;
            vqbMetadata = _dc.First<DesignerCanvas>().GetTestVqbMetadata();
            return vqbMetadata;
        }

        #region Properties

        /// <summary>
        /// Values outside 1..PageCount are ignored without a change notification; for example with
        /// 25 rows and a page size of 10, PageCount is 3, so setting 0 or 4 keeps the old page.
        /// </summary>
        public int CurrentPage
        {
            get { return this._currentPage; }
            set
            {
                if ((value > 0) && (value <= this.PageCount))
                {
                    this._currentPage = value;
                }
            }
        }

        // static bool does not work with data binding, proper way is to use new property of non static type
        // but still static for convinience in adding functionality
        public static bool LoadingIsInProgress
        {
            // Backed by a static field with no change notification; while true, ColumnsCollection
            // returns at once and GenerateSelect and GenerateMake keep the old SqlOut.
            get { return loadingIsInProgress; }
            set
            {
                loadingIsInProgress = value;
            }
        }

        /// <summary>
        /// Raises PropertyChanged so bindings on the query pane's visibility update.
        /// </summary>
        public bool IsQueryVisible
        {
            get { return this._isQueryVisible; }
            set
            {
                this._isQueryVisible = value;
                this.OnPropertyChanged("IsQueryVisible");
            }
        }

        public DataTable CurrentData
        {
            get { return this._currentData; }
            set
            {
                this._currentData = value;
                this.OnPropertyChanged("CurrentData");
            }
        }

        /// <summary>
        /// Requires a loaded database, because it reads Name from _currentDataBase, which is null
        /// before the first load and after ResetWorkspace.
        /// </summary>
        public string CurrentDataBase
        {
            get { return _currentDataBase.Name; }
        }

        public int PageCount
        {
            // Rows divided by page size, rounded up: 25 rows at 10 per page gives 2.5, then 3;
            // with no rows it gives 0, and the CurrentPage setter then accepts no value.
            get { return (int)Math.Ceiling((double)this._currentData.Rows.Count / this.PageSize); }
        }

        public int PageSize
        {
            get { return this._pageSize; }
            set
            {
                this._pageSize = value;
                this.OnPropertyChanged("PageSize");
            }
        }

        private object ParentWindow { get; set; }

        /// <summary>
        /// Stored by SetQueryMetadataInfo, applied to the first canvas when the status reaches
        /// MadeDbConnection, and emptied once SetQueryMetadata is reached.
        /// </summary>
        private string QueryMetadata { get; set; }

        public void SetQueryMetadataInfo(string metadata)
        {
            QueryMetadata = metadata;
        }

        /// <summary>
        /// Dependency property; when true the Loaded handler does not connect, so a host can supply
        /// the connection through SetConnectionInfo.
        /// </summary>
        public bool SuppressLoginOnLoad
        {
            get { return (bool)GetValue(SuppressLoginOnLoadProperty); }
            set { SetValue(SuppressLoginOnLoadProperty, value); }
        }

        /// <summary>
        /// Property to check the status of the datawork in the canvas
        /// </summary>
        public StatusOfConnectViaExternalInfo StatusOfConnection
        {
            get
            {
                return _status;
            }
            set
            {
                // The requested value is acted on first and stored only afterwards, and only if it
                // ranks above the current status, so the status never moves back.
                switch (value)
                {
                    case StatusOfConnectViaExternalInfo.SetDbConnectionInfo:
                        // Connects with the shared Connection and starts the metadata worker.
                        OpenConnection(Connection);
                        break;
                    // Raised by the metadata completion handler; the check below keeps stored
                    // metadata from being applied again once SetQueryMetadata has been reached.
                    case StatusOfConnectViaExternalInfo.MadeDbConnection:
                        // If the Query Metadata has not been set yet then the Query Builder can be setup
                        if (_status < StatusOfConnectViaExternalInfo.SetQueryMetadata)
                            _dc.First<DesignerCanvas>().SetQueryMetadataFromString(QueryMetadata);
                        break;
                    case StatusOfConnectViaExternalInfo.SetQueryMetadata:
                        //After Query Metadata has been set - everything is loaded...so refresh
                        QueryMetadata = String.Empty;
                        // Everything is loaded, so the global control and the host are redrawn to
                        // show the filled canvas.
                        GlobalAccess.MainUserInterface.InvalidateVisual();
                        if (ParentWindow != null && ParentWindow is ContentControl)
                        {
                            ContentControl control = ParentWindow as ContentControl;

                            // Measures and arranges the host at its current actual size, then
                            // UpdateLayout forces the layout pass to finish now.
                            Size viewSize = new Size(control.ActualWidth, control.ActualHeight);
                            control.Measure(viewSize);
                            control.Arrange(new Rect(viewSize));
                            control.InvalidateVisual();
                            control.UpdateLayout();
                        }
                        // Moves straight to Loaded; the check below overwrites this only if
                        // SetQueryMetadata ranks above Loaded.
                        _status = StatusOfConnectViaExternalInfo.Loaded;
                        break;
                    case StatusOfConnectViaExternalInfo.Loaded:
                        // Do nothing
                        break;
                }
                // Now reset the value if the new value is higher
                if (value > _status)
                    _status = value;
            }
        }

        #endregion

        #region DB Metadata BackgroundWorker Events

        /// <summary>
        /// Runs on the worker thread, so it touches no controls; any exception thrown here reaches
        /// the completion handler as e.Error.
        /// </summary>
        private void DbMetadataBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ConnectionModel connectionDataModel = (ConnectionModel)e.Argument;

            // Assigned on the worker thread and read later from the UI thread.
            _dataManager = DataManager.GetDataManager(connectionDataModel);

            DataBaseEntity currentDataBase = null;

            if (connectionDataModel.ConnectionType == ConnectionType.Oracle)
            {
                // Oracle uses the upper-cased login as the database name, for example "abc"
                // becomes "ABC"; SQL Server and MySQL use the initial catalog and DSN uses the
                // login.
                currentDataBase = _dataManager.GetDataBase(connectionDataModel.Login.ToUpper());
            }
            else if ((connectionDataModel.ConnectionType == ConnectionType.SqlServer) || (connectionDataModel.ConnectionType == ConnectionType.SqlServerDBList))
            {
                currentDataBase = _dataManager.GetDataBase(connectionDataModel.InitialCatalog);
            }
            else if (connectionDataModel.ConnectionType == ConnectionType.DSN)
            {
                currentDataBase = _dataManager.GetDataBase(connectionDataModel.Login);
            }
            else if (connectionDataModel.ConnectionType == ConnectionType.MySQL)
            {
                currentDataBase = _dataManager.GetDataBase(connectionDataModel.InitialCatalog);
            }

            // Connection types not matched above leave the result null.
            e.Result = currentDataBase;
        }

        private void DbMetadataBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On failure the wait cursor and busy indicator are reset and a message is shown; the
            // status is not raised, so no metadata is applied and no SQL is parsed.
            if (e.Error != null)
            {
                LogManager.Write(e.Error, TraceEventType.Error);
                this.Cursor = Cursors.Arrow;
                this.busy_indicator.Visibility = Visibility.Collapsed;
                MessageBox.Show("Could not load the database metadata... \n\n" + e.Error.Message, "Failed to Load", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // A null result is still wrapped in a one-element array, so the tree always has
            // exactly one root item.
            _currentDataBase = (DataBaseEntity)e.Result;

            dataBaseExplorer.ItemsSource = new DataBaseEntity[] { _currentDataBase };
            // ContainerFromItem returns null if the tree has not generated containers yet, and the
            // root then stays collapsed.
            TreeViewItem dataBaseNode = dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(dataBaseExplorer.Items[0]) as TreeViewItem;
            if (dataBaseNode != null)
            {
                dataBaseNode.IsExpanded = true;
            }
            string nav = string.Empty;
            // Tag is set per connection type, each only when the tested field is non-empty;
            // otherwise Tag keeps its previous value, except for unlisted types, which clear it.
            if (Connection.ConnectionType == ConnectionType.Oracle)
            {
                if (!String.IsNullOrEmpty(Connection.DataSource))
                {
                    this.Tag = Connection.Login.ToUpper();
                    nav += " (" + Connection.Login.ToUpper() + ")";
                }
            }
            else if (Connection.ConnectionType == ConnectionType.SqlServer || Connection.ConnectionType == ConnectionType.SqlServerDBList)
            {
                if (!String.IsNullOrEmpty(Connection.InitialCatalog))
                {
                    this.Tag = Connection.InitialCatalog;
                    nav += " (" + Connection.InitialCatalog.ToUpper() + ")";
                }
            }
            else if (Connection.ConnectionType == ConnectionType.DSN)
            {
                if (!String.IsNullOrEmpty(Connection.DataSource))
                {
                    this.Tag = Connection.DataSource;
                    nav += " (" + Connection.DataSource.ToUpper() + ")";
                }
            }
            else if (Connection.ConnectionType == ConnectionType.MySQL)
            {
                if (!String.IsNullOrEmpty(Connection.DataSource))
                {
                    this.Tag = Connection.InitialCatalog;
                    nav += " (" + Connection.InitialCatalog.ToUpper() + ")";
                }
            }
            else
            {
                this.Tag = null;
                nav += " (null)";
            }
            this.Cursor = Cursors.Arrow;
            this.busy_indicator.Visibility = Visibility.Collapsed;

            // Raising the status applies any pending query metadata to the first canvas before
            // ParseSQL runs.
            StatusOfConnection = StatusOfConnectViaExternalInfo.MadeDbConnection;

            ParseSQL();
        }
        #endregion

        /// <summary>
        /// The stored parent is used only by the layout pass in StatusOfConnection, and only if it
        /// is a ContentControl.
        /// </summary>
        public void SetParentWindow(object parent)
        {
            ParentWindow = parent;
        }

        /// <summary>
        /// This method exposes the SQL Query to the native control.
        /// </summary>
        public string ExposeSqlQuery()
        {
            // Returns an empty string when the editor element does not exist.
            string sqlQuery = string.Empty;

            if (queryText != null)
                sqlQuery = queryText.Text;

            return sqlQuery;
        }

        /// <summary>
        /// This method exposes the SQL Metadata
        /// </summary>
        public string ExposeSqlMetadata()
        {
            string sqlMetadataString = string.Empty;

            // Reads the metadata from the first canvas in _dc only.
            sqlMetadataString = _dc.First<DesignerCanvas>().GetQueryMetadataAsString();

            return sqlMetadataString;
        }

        #region event / draw events / drop events

        void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete routes ApplicationCommands.Delete to the first canvas in _dc.
            if (e.Key == Key.Delete)
            {
                ApplicationCommands.Delete.Execute(null, _dc.First<DesignerCanvas>());
            }
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {

        }

        #endregion

        /// <summary>
        /// Forgets the loaded database and clears the tree, slot 0 query state, connectors, canvas
        /// and results, then switches back to the builder view; the shared Connection is kept.
        /// </summary>
        public void ResetWorkspace()
        {
            int thisIndex = 0;
            if (thisIndex == -1)
                return;

            // After this, CurrentDataBase cannot be read until another metadata load completes.
            _currentDataBase = null;
            this.dataBaseExplorer.ItemsSource = null;

            // Remove Condition frame after a table has been delete (drag out).
            resetToSelectType();

            this.DSManager[thisIndex].Relations.Clear();
            this.DSManager[thisIndex].SelectedColumns.Clear();
            this.DSManager[thisIndex].Tables.Clear();
            this.DSManager[thisIndex].QueryFieldRecords.Clear();
            this.DSManager[thisIndex].Columns.Clear();
            ConnectionsX.Clear();
            ConnectionsY.Clear();
            Connectors[thisIndex].Clear();
            _dc.First<DesignerCanvas>().Children.Clear();
            _dc.First<DesignerCanvas>().SelectionService.ClearSelection();
            _dc.First<DesignerCanvas>().UpdateZIndex();
            _dc.First<DesignerCanvas>().UpdateLayout();
            dg_queryResults.ItemsSource = null;
            // Clear removes the rows and Reset also drops columns and constraints, so the next
            // result can have a different schema; the change is raised by hand because the
            // instance is unchanged.
            _currentData.Clear();
            _currentData.Reset();
            this.OnPropertyChanged("CurrentData");
            // Passes null event arguments, so SwitchBuilder_Executed must accept them.
            SwitchBuilder_Executed(this, null);
        }

        /// <summary>
        /// Unlike ResetWorkspace, keeps the loaded database and rebinds it to the tree, clears
        /// query state, regenerates SQL, then replaces every tab with one fresh canvas and restarts
        /// the canvas count at zero.
        /// </summary>
        public void CleanWorkspace()
        {
            int thisIndex = 0;
            if (thisIndex == -1)
                return;

            // If no database is loaded the tree shows a single null item.
            dataBaseExplorer.ItemsSource = new DataBaseEntity[] { _currentDataBase };
            TreeViewItem dataBaseNode = dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(dataBaseExplorer.Items[0]) as TreeViewItem;
            if (dataBaseNode != null)
            {
                dataBaseNode.IsExpanded = true;
            }
            Connectors[thisIndex].Clear();
            this.DSManager[thisIndex].SelectedColumns.Clear();
            this.DSManager[thisIndex].Relations.Clear();
            this.DSManager[thisIndex].Tables.Clear();
            this.DSManager[thisIndex].QueryFieldRecords.Clear();
            this.DSManager[thisIndex].Columns.Clear();
            ConnectionsX.Clear();
            ConnectionsY.Clear();
            Connectors[thisIndex].Clear();
            _dc.First<DesignerCanvas>().Children.Clear();
            _dc.First<DesignerCanvas>().SelectionService.ClearSelection();
            _dc.First<DesignerCanvas>().UpdateZIndex();
            _dc.First<DesignerCanvas>().UpdateLayout();
            dg_queryResults.ItemsSource = null;
            _currentData.Clear();
            _currentData.Reset();
            this.OnPropertyChanged("CurrentData");
            SwitchBuilder_Executed(this, null);

            // Loading is cleared first so GenerateSQL runs against the now-empty state.
            LoadingIsInProgress = false;
            GenerateSQL();

            // Just like it is done when starting the app or clicking "Graphical"
            tabControl.Items.Clear();
            // Reset the Design Canvas count to zero
            DesignerCount = 0;
            // Add a new Tab item canvas with a new identical DesignerCanvas
            tabControlItem_Add(true);
        }

        /// <summary>
        /// Ignored while SQL is being parsed; otherwise column records are synced first, then SQL
        /// is generated if tables remain, or the drag hint is shown and the editor emptied if none
        /// do.
        /// </summary>
        void TablesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            int thisIndex = 0;
            if (thisIndex == -1)
                return;

            if (_isCurrentlyParsingSql)
                return;

            ColumnsCollectionChanged(sender, e);

            if (this.DSManager[thisIndex].Tables.Count > 0)
            {
                this._tb_drag[thisIndex].Visibility = Visibility.Collapsed;
                this.GenerateSQL();
                return;
            }

            this._tb_drag[thisIndex].Visibility = Visibility.Visible;
            this.queryText.Text = string.Empty;
        }

        /// <summary>
        /// When Connection is null, OpenConnection shows the connection dialog instead.
        /// </summary>
        private void VQB_Loaded(object sender, RoutedEventArgs e)
        {
            if (!SuppressLoginOnLoad)
            {
                OpenConnection(Connection);
            }
        }

        #region NavigationChrome events
        /// <summary>
        /// Returns null when the dialog is cancelled; on OK it sets the wait cursor and busy
        /// indicator, which the worker's completion handler resets.
        /// </summary>
        private VisualQueryBuilder.Model.ConnectionModel ShowConnectionDialog()
        {
            VisualQueryBuilder.Model.ConnectionModel connectionModel = null;

            VisualQueryBuilder.ConnectionDlg dlg = new VisualQueryBuilder.ConnectionDlg();

            Nullable<bool> result = dlg.ShowDialog();
            if (result.HasValue && result.Value)
            {
                this.Cursor = Cursors.Wait;
                this.busy_indicator.Visibility = Visibility.Visible;
                connectionModel = dlg.ConnectionModel;
            }
            return connectionModel;
        }

        /// <summary>
        /// A supplied model is opened on the calling thread, and on failure a message is shown and
        /// the model dropped, so nothing more happens; without a model the dialog is shown.
        /// </summary>
        private void OpenConnection(VisualQueryBuilder.Model.ConnectionModel connectionModel = null)
        {
            if (connectionModel != null)
                try
                {
                    connectionModel.OpenConnection();
                }
                catch (System.Exception exception)
                {
                    MessageBox.Show("Could not connect to the database... \n\n" + exception.Message, "Failed to Connect", MessageBoxButton.OK, MessageBoxImage.Error);
                    connectionModel = null;
                }
            else
                connectionModel = ShowConnectionDialog();

            // The request is dropped, with Connection unchanged, when no model resulted or a
            // metadata load is still running.
            if (connectionModel != null && !DbMetadataBackgroundWorker.IsBusy)
            {
                // Replaced before the worker starts so the completion handler reads this model.
                Connection = connectionModel;

                // added to use background worker to allow busy indicator to be used properly
                DbMetadataBackgroundWorker.RunWorkerAsync(connectionModel);
            }
        }


        /// <summary>
        /// Same as ResetWorkspace; the shared Connection is not cleared.
        /// </summary>
        private void CloseConnection()
        {
            this.ResetWorkspace();
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Reconciles the field records of slot 0 with its selected columns by a key of full table
        /// name, column name and alias, then rebuilds the WHERE field list and regenerates SQL.
        /// </summary>
        public void ColumnsCollection()
        {
            // While loading, the whole reconciliation is skipped.
            if (LoadingIsInProgress)
                return;
            int currIndex = 0;
            if (currIndex == -1)
                return;

            // Add new Column
            this.DSManager[currIndex].SelectedColumns.ToList().ForEach(col =>
            {
                string fullColName = col.Table.FullName + "." + col.Name;
                string unalyzeColNmae = col.Name;
                string tableAlias = col.Table.TableAlias;

                // A record is added only if no record's FieldName plus TableAlias matches; a
                // column Id on table s.t with alias a gives the key "s.t.Ida", and new records
                // output the column without grouping or ordering.
                if (this.DSManager[currIndex].QueryFieldRecords.Where(r => r.FieldName + r.TableAlias == fullColName + tableAlias).Count() == 0)
                {
                    VisualQueryBuilder.Entities.BuilderFieldRecord currField = new VisualQueryBuilder.Entities.BuilderFieldRecord
                    {
                        ColName = unalyzeColNmae,
                        FieldExpression = fullColName,
                        Output = true,
                        Output_GroupBy = false,
                        OrderByEnumVal = VisualQueryBuilder.Enums.OrderByEnumeration.None,
                        ClauseType = VisualQueryBuilder.Enums.ClauseType.Where,
                        TableAlias = tableAlias,
                        Output_Show = true
                    };

                    this.DSManager[currIndex].QueryFieldRecords.Add(currField);
                }
            });

            // Remove Columns
            this.DSManager[currIndex].QueryFieldRecords.ToList().ForEach(fr =>
            {
                // Iterates over a ToList copy, so removing records from QueryFieldRecords inside
                // the loop is allowed; records whose key no longer matches a selected column are
                // removed.
                if (this.DSManager[currIndex].SelectedColumns.Where(c => (c.Table.FullName + "." + c.Name + c.Table.TableAlias) == (fr.FieldName + fr.TableAlias)).Count() == 0)
                    this.DSManager[currIndex].QueryFieldRecords.Remove(fr);
            });

            // Build the Combox_WhereField_Source List
            var wheres = new List<string> { string.Empty };
            // The list starts with one empty entry, then adds one quoted name per column not
            // containing "*": schema s, table t and column c give "s"."t"."c", and alias x gives
            // "x"."c" with quotes stripped from the alias.
            foreach (var table in this.DSManager[currIndex].Tables)
            {
                foreach (var col in table.Columns)
                {
                    if (!col.Name.Contains("*"))
                    {
                        if (string.IsNullOrEmpty(table.TableAlias))
                        { wheres.Add("\"" + table.TableSchema + "\".\"" + table.Name + "\".\"" + col.Name + "\""); }
                        else
                        { wheres.Add("\"" + table.TableAlias.Replace("\"", "") + "\".\"" + col.Name + "\""); }
                    }
                }
            }
            // The WHERE field combo box is repopulated before SQL is regenerated.
            Combox_WhereField.ItemsSource = wheres;
            this.GenerateSQL();
        }

        private void ColumnsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ColumnsCollection();
        }

        /// <summary>
        /// Reformats built SQL: splits off the tail, moves JOIN lines after the select lines
        /// without indentation, strips file prefixes and the DSN login, unquotes "*" and writes the
        /// result to the editor; if nothing remains the editor is left unchanged.
        /// </summary>
        private void GenerateSQLFooter(string sqlOut)
        {
            string outs = null;
            List<string> listFrom = new List<string>();
            List<string> listSelects = new List<string>();

            // Only the first keyword found, in the order WHERE, GROUP BY, ORDER BY, splits the
            // text, so a query with both WHERE and ORDER BY keeps ORDER BY inside the WHERE tail.
            if (sqlOut.Contains(" WHERE "))
            {
                outs = sqlOut.Substring(sqlOut.IndexOf(" WHERE "));
                sqlOut = sqlOut.Substring(0, sqlOut.IndexOf(" WHERE "));
            }
            else if (sqlOut.Contains("GROUP BY "))
            {
                outs = sqlOut.Substring(sqlOut.IndexOf(" GROUP BY "));
                sqlOut = sqlOut.Substring(0, sqlOut.IndexOf("GROUP BY "));
            }
            else if (sqlOut.Contains("ORDER BY "))
            {
                outs = sqlOut.Substring(sqlOut.IndexOf(" ORDER BY "));
                sqlOut = sqlOut.Substring(0, sqlOut.IndexOf("ORDER BY "));
            }

            // With whitespace removed, text starting with SELECTFROM has an empty select list, so
            // a star is inserted.
            if (Regex.Replace(sqlOut, @"\s", "").IndexOf("SELECTFROM") == 0)
            {
                // Add star to SQL statement if no items
                sqlOut = "SELECT \n  * \n" + "FROM " + sqlOut.Substring(17);
            }

            // Lines containing " JOIN " are collected separately, with " AND JOIN " turned into "
            // AND ".
            string[] lines = sqlOut.Split('\n');
            foreach (string line in lines)
            {
                if (line.Contains(" JOIN "))
                {
                    // No indentation on the from statements
                    listFrom.Add((line.Replace(" AND JOIN ", " AND ")));
                }
                else
                {
                    listSelects.Add(line);
                }
            }

            sqlOut = null;
            string lineOut;
            foreach (string select in listSelects)
            {
                // Keeps only the text after the first ".TXT.", indented two spaces: a line "
                // x.TXT.name" becomes "  name".
                if (select.Contains(".TXT."))
                {
                    // Strip the file prefix of .TXT input files
                    lineOut = "  " + select.Substring(select.IndexOf(".TXT.") + 5);
                }
                else if (select.Contains(".CSV."))
                {
                    // Strip the file prefix of .CSV input files
                    lineOut = "  " + select.Substring(select.IndexOf(".CSV.") + 5);
                }
                else
                {
                    lineOut = select;
                }
                sqlOut += lineOut + "\n";
            }
            // Split always returns at least one element, so sqlOut is non-null here; text made
            // only of whitespace sets it to null instead.
            if (!string.IsNullOrEmpty(sqlOut.Trim()))
            {
                // Add one space to the start of the line
                sqlOut = " " + sqlOut.Trim();
                // No indentation on the from clause
                foreach (string from in listFrom)
                {
                    sqlOut += "\n" + from;
                }
                // A null tail from the split above appends nothing.
                sqlOut += "\n" + outs;
                // Remove DSN prefix for SQL file and the Query Builder
                if (Connection.ConnectionType == ConnectionType.DSN)
                {
                    // For DSN connections every occurrence of the login followed by a dot is
                    // removed.
                    sqlOut = sqlOut.Replace(Connection.Login + ".", "");
                }
            }
            else
            {
                sqlOut = null;
            }

            // A quoted star is turned back into a bare star before the text reaches the editor.
            if (sqlOut != null)
                queryText.Text = sqlOut.Replace("\"*\"", "*");

            return;
        }

        /// <summary>
        /// Builds the SELECT through QueryBuilder unless parsing or loading is in progress, then
        /// formats it; any exception is swallowed and the editor keeps its previous text.
        /// </summary>
        private void GenerateSelect()
        {
            try
            {
                int currIndex = 0;
                if (currIndex == -1)
                    return;

                if (!_isCurrentlyParsingSql && !LoadingIsInProgress)
                    this.SqlOut = QueryBuilder.BuildQuerySelect(this.DSManager[currIndex], this.DSManager[currIndex].QueryFieldRecords, this.groupRecords.IsChecked.Value);

                // If SqlOut is still null, GenerateSQLFooter throws and the empty catch leaves the
                // editor unchanged.
                this.GenerateSQLFooter(SqlOut);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Passes the current editor text and the chosen table to BuildQueryMake and writes the
        /// result to the editor without footer formatting; during parsing or loading the old SqlOut
        /// is written back.
        /// </summary>
        private void GenerateMake(string selTable)
        {
            try
            {
                int currIndex = 0;
                if (currIndex == -1)
                    return;

                if (!_isCurrentlyParsingSql && !LoadingIsInProgress)
                    this.SqlOut = QueryBuilder.BuildQueryMake(this.DSManager[currIndex], this.DSManager[currIndex].QueryFieldRecords, queryText.Text, selTable);

                queryText.Text = this.SqlOut;
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region PropertyChanged Notifier
        /// <summary>
        /// The handler is copied to a local before the null check so an unsubscribe between the
        /// check and the call cannot lead to a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
