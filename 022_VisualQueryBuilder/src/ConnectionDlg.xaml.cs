/*
 * A WPF dialog that collects connection settings for Oracle, SQL Server or MySQL on the DBMS tab,
 * or for an ODBC data source name on the DSN tab. On load it makes sure the Query-Objects folders
 * exist under the user's Documents folder, loads saved connections from Connections.xml through a
 * ConnectionsManager, and fills the controls from the last connection. ApplyConnectionData copies
 * the controls into ConnectionModel. Connecting, testing and listing databases then run
 * OpenConnection on background threads and send every control change back to the UI thread through
 * Dispatcher.Invoke. A successful connect stores the connection, saves the file unless it is a
 * DSN, and closes the dialog with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using System.Security.Principal;

using PRIVARA.Common;
using PRIVARA.Constants;
using ConnectionType = VisualQueryBuilder.Enums.ConnectionType;

using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Interfaces;
using VisualQueryBuilder.Managers;
using VisualQueryBuilder.Model;

using Microsoft.Win32;

namespace VisualQueryBuilder
{
  public partial class ConnectionDlg : Window
  {
    /// <summary>
    /// Type whose saved entries feed the server and login lists. It is set by LoadConnectionData
    /// and by the three DBMS radio handlers.
    /// </summary>
    private ConnectionType            _currentType;
    /// <summary>
    /// Saved connections narrowed by type, and usually also by server. cbLogin_SelectionChanged
    /// searches this list again, so it must match what cbLogin currently shows.
    /// </summary>
    private List<ConnectionModel>     _availableConnections = new List<ConnectionModel>();
    private ConnectionsManager  _connectionsManager = new ConnectionsManager();
    /// <summary>
    /// Root folder for all stored files; the paths below are built by appending backslash-separated
    /// parts to it.
    /// </summary>
    private string                lpath=Environment.GetFolderPath(Environment.SpecialFolder.Personal);

    /// <summary>
    /// Filled from the controls by ApplyConnectionData, and created there when null. After a
    /// successful connect it holds the opened connection.
    /// </summary>
    public ConnectionModel ConnectionModel { get; set; } = null;

    /// <summary>
    /// The authentication radio handlers are attached here, so they already fire while
    /// LoadConnectionData sets those buttons. The DBMS radio handlers are attached only at the end
    /// of the Loaded handler.
    /// </summary>
    public ConnectionDlg()
    {
      InitializeComponent();

      Loaded += ConnectionDlg_Loaded;

      rbAuthWindows.Checked += (o, e) => SetWindowState();
      rbAuthNative.Checked  += (o, e) => SetWindowState();
    }

    private void SetWindowState()
    {
      // With Windows authentication the login, password and save-password controls are all
      // disabled; with native authentication they are all enabled.
      chbSavePass.IsEnabled = pbPass.IsEnabled = cbLogin.IsEnabled = !rbAuthWindows.IsChecked.Value;

      if (rbAuthWindows.IsChecked.Value)
      {
        // Shows the current Windows identity, which includes the domain part, and drops any typed
        // or saved password.
        cbLogin.Text              = WindowsIdentity.GetCurrent().Name;
        pbPass.Password           = string.Empty;
        chbSavePass.IsChecked     = false;
      }
      else
        cbLogin.Text              = string.Empty;
    }

    private void ConnectionDlg_Loaded(object sender, RoutedEventArgs e)
    {
      // Sizes the window to fit its content panel plus 40 pixels, which is possible only once
      // layout has run, hence in Loaded.
      Height = LayoutStack.ActualHeight + 40;

      if (!Directory.Exists(lpath + "\\Query-Objects"))
            {
                // CreateDirectory also creates missing parent folders; the Metadata check below
                // then finds its parent in place.
                Directory.CreateDirectory(lpath+"\\Query-Objects");
            }

      if (!Directory.Exists(lpath + "\\Query-Objects\\Metadata"))
            {
                Directory.CreateDirectory(lpath+"\\Query-Objects\\Metadata");
            }

      if (!File.Exists(lpath + "\\Query-Objects\\Connections.xml"))
        {
        // With no file the manager keeps an empty list; the file is written later by Save after
        // the first successful non-DSN connect.
        LogManager.Write("Connections file not found, will be created...\n",TraceEventType.Warning); 
      }
      else
      {
        try
        {
          _connectionsManager.Load(lpath + "\\Query-Objects\\Connections.xml");
        }
        catch (Exception exc)
        {
          // A damaged file is reported but does not stop the dialog; whatever the manager holds is
          // used below.
          MessagesManager.Create(MessageType.Error, "Cannot load Connections.xml file.", exc);
        }
      }

      // When there is no last connection, no fields are loaded and _currentType keeps its default
      // value.
      ConnectionModel = _connectionsManager.LastConnection;
      if (ConnectionModel != null) LoadConnectionData(ConnectionModel);

      // Fills the server list with distinct server names saved for the current type.
      _availableConnections = _connectionsManager.Connections.Where(cm => cm.ConnectionType == _currentType).ToList();
    
      if (_availableConnections.Count > 0)
        cbServerName.ItemsSource = _availableConnections.Select(cm => cm.DataSource).Distinct();

      // Login choices are narrowed to the server shown in the server box after LoadConnectionData
      // ran.
      _availableConnections = _connectionsManager.Connections.Where(cm => (cm.DataSource == cbServerName.Text) && (cm.ConnectionType == _currentType)).ToList();

      if (_availableConnections.Count > 0)
        cbLogin.ItemsSource = _availableConnections.OrderBy(c => c.Login);

      // The editable text box inside the ComboBox exists only after its template is applied, which
      // has happened by the time Loaded fires.
      var tb = cbServerName.Template.FindName("PART_EditableTextBox", cbServerName) as TextBox;
      if (tb != null) tb.TextChanged += SetBtnConnectEnabledState;

      var dbTb = cbDatabase.Template.FindName("PART_EditableTextBox", cbDatabase) as TextBox;
      if (dbTb != null) dbTb.TextChanged += SetBtnConnectEnabledState;

      SetBtnConnectEnabledState(sender, e);

      // These handlers are attached after the saved values are loaded. If they were attached
      // earlier, the IsChecked changes in LoadConnectionData would fire them and replace the
      // loaded server and database text.
      rbOracle.Checked    += rbOracle_Checked;
      rbSqlServer.Checked += rbSqlServer_Checked;
      rbMySQL.Checked     += rbMySQL_Checked;
    }

    //************************************************************************
    ///<summary>
    ///Load all saved connection data from xml
    ///</summary>
    //************************************************************************
    private void LoadConnectionData(ConnectionModel model)
    {
      if(model == null) throw new ArgumentNullException("model");

      // Recorded before the radio buttons change, because their handlers are not attached yet
      // during the Loaded call.
      _currentType = model.ConnectionType;

      switch (model.ConnectionType)
      {
        case ConnectionType.Oracle:
        {
          rbOracle.IsChecked        = true;
          rbAuthNative.IsChecked    = true;
          cb_OraConnType.IsEnabled  = true;
          gbDataBase.Header         = "Oracle Settings";
          gbLabel.Visibility        = Visibility.Hidden;
          cbDatabase.Visibility     = Visibility.Hidden;
          cbShowSchema.Visibility   = Visibility.Visible;
          break;
        }
        case ConnectionType.SqlServer:
        {
          rbSqlServer.IsChecked     = true;
          // Windows authentication set here can be reversed by the IntegratedSecurity value
          // applied below.
          rbAuthWindows.IsChecked   = true;
          cb_OraConnType.SelectedItem = cb_OraConnType.Items.GetItemAt(0);
          break;
        }
        case ConnectionType.MySQL:
        {
          rbMySQL.IsChecked         = true;
          rbAuthNative.IsChecked    = true;
          cb_OraConnType.SelectedItem = cb_OraConnType.Items.GetItemAt(0);
          break;
        }
      }

      cbServerName.Text             = model.DataSource;
      // These two lines decide the authentication mode for every type, overriding the choice made
      // in the switch above.
      rbAuthWindows.IsChecked       = model.IntegratedSecurity;
      rbAuthNative.IsChecked        = !model.IntegratedSecurity;
      chbSavePass.IsChecked         = model.PersistSecurityInfo;
      cbDatabase.Text               = model.InitialCatalog;
      cbLogin.Text                  = model.Login;

      // A non-empty saved schema means the show-schema option was on when the connection was
      // stored.
      if (string.IsNullOrEmpty(model.Schema))
        cbShowSchema.IsChecked      = false;
      else
        cbShowSchema.IsChecked      = true;

      // The password is restored only when the entry was saved with PersistSecurityInfo.
      if (chbSavePass.IsChecked.Value)
        pbPass.Password             = model.Password;
      // Sys holds the list index as text, so "1" selects the second item. Convert.ToInt16 turns a
      // null string into 0, the first item.
      cb_OraConnType.SelectedItem   = cb_OraConnType.Items.GetItemAt(Convert.ToInt16(model.Sys));
      // Environment.UserName has no domain part, unlike the identity name set in SetWindowState.
      if (rbAuthWindows.IsChecked.Value)
        cbLogin.Text                = Environment.UserName;
    }

    //************************************************************************
    ///<summary>
    ///Take the password manually
    ///</summary>
    //************************************************************************
    private void LoadPassword(ConnectionModel model)
    {
      if (model == null) throw new ArgumentNullException("model");

      // Fills the password box from a saved entry whether or not save-password is checked.
      pbPass.Password = model.Password;
    }

    //************************************************************************
    ///<summary>
    ///Apply the data in ConnectionModel
    ///</summary>
    //************************************************************************
    private void ApplyConnectionData()
    {
      if (ConnectionModel == null) ConnectionModel = new ConnectionModel();

      // Only the selected tab's fields are copied; the other tab's values are ignored.
      if (tabItem_DBMS.IsSelected)
      {
        // Type Database Management System
        if (rbSqlServer.IsChecked.Value)
        {
          ConnectionModel.ConnectionType = ConnectionType.SqlServer;
          // SQL Server and MySQL always store Sys as "0", because the Oracle connection-type list
          // is reset to its first item.
          cb_OraConnType.SelectedItem = cb_OraConnType.Items.GetItemAt(0);
        }
        else if (rbOracle.IsChecked.Value)
          ConnectionModel.ConnectionType = ConnectionType.Oracle;
        else if (rbMySQL.IsChecked.Value)
        {
          ConnectionModel.ConnectionType = ConnectionType.MySQL;
          cb_OraConnType.SelectedItem = cb_OraConnType.Items.GetItemAt(0);
        }

        // Type Server Name
        ConnectionModel.DataSource         = cbServerName.Text.ToUpper();
        // Type Authentication
        ConnectionModel.IntegratedSecurity = rbAuthWindows.IsChecked.Value;
        ConnectionModel.PersistSecurityInfo= chbSavePass.IsChecked.Value;
        // Type Login or User   ConnString["User ID"]
        ConnectionModel.Login              = cbLogin.Text;
        // Type Password        ConnString["Password"]
        ConnectionModel.Password           = pbPass.Password;
        // Type Database Name   ConnString["InitialCatalog"]
        ConnectionModel.InitialCatalog     = cbDatabase.Text;
        // Type Oracle Connection Type: index of "NORMAL", "SYSDBA" or "SYSOPER"
        ConnectionModel.Sys                =(cb_OraConnType.SelectedIndex).ToString();

        // Type Schema is show
        if (cbShowSchema.IsChecked == true)
          ConnectionModel.Schema = cbLogin.Text;
        else
          ConnectionModel.Schema = string.Empty;
      }
      else if (tabItem_DSN.IsSelected)
      {
        //Type Data Source Name
        ConnectionModel.ConnectionType = ConnectionType.DSN;
        ConnectionModel.DSN            = tbConnString_DSN.Text;

        // Type Server Name and other
        string dsnText = tbConnString_DSN.Text;
        // Reads the text after the first four characters up to the next semicolon. For
        // "DSN=Sales;UID=u;" the index of ";" is 9, so Substring(4, 5) gives "Sales", stored as
        // "SALES". Text of four characters or fewer gives an empty string.
        int tokenEnd = dsnText.Length > 4 ? dsnText.IndexOf(";", 4) : -1;
        string token = dsnText.Length > 4 ? dsnText.Substring(4, (tokenEnd < 0 ? dsnText.Length : tokenEnd) - 4).Trim() : string.Empty;
        ConnectionModel.DataSource      = token.ToUpper();
        ConnectionModel.InitialCatalog  = token.ToUpper();
        ConnectionModel.Login           = token.ToUpper();
      }
    }

    //************************************************************************
    ///<summary>
    ///Select an available database.
    ///</summary>
    //************************************************************************
    private void cbDatabase_DropDownOpened(object sender, EventArgs e)
    {
      // Opening a connection can take a while, so it runs off the UI thread. Anything that touches
      // controls, including ApplyConnectionData, goes through Dispatcher.Invoke.
      var trd = new Thread(() => 
      {
        try
        {
          //Apply the data in ConnectionModel
          Dispatcher.Invoke(() =>
          {
            //Disable and Enable Button's:
            SwitchButtons();
            // Called with true here; Mouse.OverrideCursor is reset to the arrow directly below on
            // both success and failure.
            MouseManager.SetCursor(true);
            //Enable visibility cursor of pre-loader:
            busy_indicator.Visibility   = System.Windows.Visibility.Visible;
            ApplyConnectionData();
          });

          if (ConnectionModel.ConnectionType == ConnectionType.SqlServer)
          {
            // The SQL Server connection is opened under the SqlServerDBList type, and the type is
            // switched back to SqlServer once the open returns.
            ConnectionModel.ConnectionType = ConnectionType.SqlServerDBList;
            ConnectionModel.OpenConnection();
            ConnectionModel.ConnectionType = ConnectionType.SqlServer;
          }
          else if (ConnectionModel.ConnectionType == ConnectionType.MySQL)
          {
            ConnectionModel.ConnectionType = ConnectionType.MySQL;
            ConnectionModel.OpenConnection();
          }

          // Oracle reaches this point without an OpenConnection call in this method.
          var dataManager = DataManager.GetDataManager(ConnectionModel);
          var dataBaseList = dataManager.GetDataBaseNames();

          Dispatcher.Invoke(() => 
          {
            //Revert to the arrow cursor.
            Mouse.OverrideCursor = Cursors.Arrow;
            //Disable visibility cursor of pre-loader:
            busy_indicator.Visibility = System.Windows.Visibility.Hidden;
            // The database list is set on the UI thread. The next SetBtnConnectEnabledState call
            // clears it again.
            cbDatabase.ItemsSource = dataBaseList
          ;});
        }
        catch (Exception ex)
        {
          Dispatcher.Invoke(() =>
          {
            //force turn off the pre-loader
            busy_indicator.Visibility = System.Windows.Visibility.Hidden;
            //Revert to the arrow cursor.
            Mouse.OverrideCursor = Cursors.Arrow;
            MessagesManager.Create(MessageType.Error, "Connection could not be established.", ex);
            //Enable connect button
            btnConnect.IsEnabled = true;
          });
        }
        finally  //Complete the operation !
        {
            // Pairs with the SwitchButtons call at the start. The first call disables both
            // buttons; this one re-enables only Test, so Connect stays disabled until SetButtons
            // runs again, for example when a database is selected.
            Dispatcher.Invoke(() =>
          {
            SwitchButtons();
          });
        }
      }){ IsBackground = true };
      //Start in Background
      trd.Start();
    }
    //***********************<<< Connection >>>***********************************
    private bool Connect()
    {
      // Runs on a worker thread started by ConnectPressed or btnTestConnection_Click, after
      // ApplyConnectionData has filled ConnectionModel on the UI thread.
      try
      {
        //Apply the busy state
        Dispatcher.Invoke(() =>
        {
          //Disable and Enable Button's:
          SwitchButtons();
          MouseManager.SetCursor(true);
          //Enable visibility cursor of pre-loader:
          busy_indicator.Visibility = System.Windows.Visibility.Visible;
        });

        // Any exception from opening is caught below and turned into a false result plus an error
        // message.
        ConnectionModel.OpenConnection();

        Dispatcher.Invoke(() =>
        {
          //Revert to the arrow cursor.
          Mouse.OverrideCursor = Cursors.Arrow;
          //Disable visibility cursor of pre-loader:
          busy_indicator.Visibility = System.Windows.Visibility.Hidden;
        });

        return true;
      }
      catch (Exception ex)
      {
        Dispatcher.Invoke(() =>
        {
          //force turn off the pre-loader
          busy_indicator.Visibility = System.Windows.Visibility.Hidden;

          //Revert to the arrow cursor.
          Mouse.OverrideCursor = Cursors.Arrow;

          MessagesManager.Create(MessageType.Error, "Connection could not be established.", ex);

          //Enable connect button
          btnConnect.IsEnabled = true;
        });

        // Callers treat false as already reported and do nothing more.
        return false;
      }
      finally
      {
        Dispatcher.Invoke(() =>
        {
          //Disable and Enable Button's:
          SwitchButtons();
        });
      }
    }

    private void ConnectPressed()
    {
      // Validation reads the model, not the controls, so the controls are copied first.
      ApplyConnectionData();

      if (tabItem_DBMS.IsSelected)
      { 
        // Only the DBMS tab is validated; a DSN connection goes straight to connecting.
        if (string.IsNullOrEmpty(ConnectionModel.DataSource))
        {
          MessagesManager.Create(MessageType.Informal, "You must enter the server name");
          return;
        }

        // Both SQL Server and MySQL need a database name; Oracle does not.
        if (ConnectionModel.ConnectionType == ConnectionType.SqlServer && string.IsNullOrEmpty(ConnectionModel.InitialCatalog))
        {
          MessagesManager.Create(MessageType.Informal, "You must enter the database name");
          return;
        }

        if (ConnectionModel.ConnectionType == ConnectionType.MySQL && string.IsNullOrEmpty(ConnectionModel.InitialCatalog))
        {
          MessagesManager.Create(MessageType.Informal, "You must enter the default database name");
          return;
        }

      }
      

      // Runs Connect on a worker thread. The dialog stays open if the connection fails.
      new Thread(() =>
      {
        if (Connect())
        {
          // Only a connection that opened successfully is added, saved and remembered as the last
          // connection.
          _connectionsManager.AddConnection(ConnectionModel);
          
          if (ConnectionModel.ConnectionType != ConnectionType.DSN)
            _connectionsManager.Save(lpath + "\\Query-Objects\\Connections.xml");

          _connectionsManager.LastConnection = ConnectionModel;

          Dispatcher.Invoke(() =>
          {
            // Setting DialogResult to true closes the dialog. The connection is left open in
            // ConnectionModel for the code that showed the dialog.
            DialogResult = true;
            Close();
          });
        }
      }) { IsBackground = true }.Start();
    }

    private void btnConnect_Click(object sender, RoutedEventArgs e)
    {
      ConnectPressed();
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      // Clears any busy cursor still set by a background operation before the dialog closes.
      Mouse.OverrideCursor = Cursors.Arrow;
      DialogResult = false;
    }

    private void btnTestConnection_Click(object sender, RoutedEventArgs e)
    {
      // Uses the same validation as ConnectPressed, but the connection is closed again instead of
      // being saved.
      ApplyConnectionData();

      if (tabItem_DBMS.IsSelected)
      {
        if (string.IsNullOrEmpty(ConnectionModel.DataSource))
        {
          MessagesManager.Create(MessageType.Informal, "You must enter the server name");
          return;
        }

        if (ConnectionModel.ConnectionType == ConnectionType.SqlServer && string.IsNullOrEmpty(ConnectionModel.InitialCatalog))
        {
          MessagesManager.Create(MessageType.Informal, "You must enter the database name");
          return;
        }

        if (ConnectionModel.ConnectionType == ConnectionType.MySQL && string.IsNullOrEmpty(ConnectionModel.InitialCatalog))
        {
          MessagesManager.Create(MessageType.Informal, "You must enter the default database name");
          return;
        }

      }
      

      new Thread(() =>
      {
        if (Connect())
        {
          // A successful test closes the connection at once, so nothing stays open or is stored.
          ConnectionModel.CloseConnection();

          Dispatcher.Invoke(() =>
          {
            MessagesManager.Create(MessageType.Informal, "Connection successfully tested");
            btnConnect.IsEnabled = true;
          });
        }

      }) { IsBackground = true }.Start();
    }

    private void editDataBaseTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
      // Keeps the Connect and Test buttons in step with the database text.
      SetButtons();
    }

    private void cbDatabase_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      SetButtons();
    }

    //************************************************************************
    ///<summary>
    ///Loading Existing MySQL Connection from XML file..
    ///Loading predefined data into the connection window
    ///</summary>
    //************************************************************************
    private void rbMySQL_Checked(object sender, RoutedEventArgs e)
    {
      // MySQL always starts with native authentication and shows the database box.
      rbAuthNative.IsChecked    = true;
      gbDataBase.Header         = "Default Database";
      gbLabel.Visibility        = Visibility.Visible;
      cbDatabase.Visibility     = Visibility.Visible;
      cbShowSchema.Visibility   = Visibility.Hidden;
      _currentType              = ConnectionType.MySQL;

      _availableConnections = _connectionsManager.Connections.Where(cm => cm.ConnectionType == ConnectionType.MySQL).ToList();
      if (_availableConnections.Count > 0)
      {
        cbServerName.ItemsSource    = _availableConnections.Select(cm => cm.DataSource).Distinct();
        // Prefills the server and database from the last saved MySQL entry. The database text is
        // then cleared a few lines below.
        cbServerName.Text           = _availableConnections.Last().DataSource;
        cbDatabase.Text             = _availableConnections.Last().InitialCatalog;
      }

      cbDatabase.IsEnabled      = true;
      cb_OraConnType.IsEnabled  = false;
      cbDatabase.SelectedItem   = null;
      cbDatabase.Text           = string.Empty;
      // Re-evaluates which controls are enabled now that the server text may have changed.
      SetBtnConnectEnabledState(sender, e);
    }

    //************************************************************************
    ///<summary>
    ///Loading Existing Connection from XML file..
    ///Loading predefined data into the connection window
    ///</summary>
    //************************************************************************
    private void rbSqlServer_Checked(object sender, RoutedEventArgs e)
    {
      // SQL Server defaults to Windows authentication. Unlike MySQL, the database text from the
      // last saved entry is kept.
      rbAuthWindows.IsChecked   = true;
      gbDataBase.Header         = "Default Database";
      gbLabel.Visibility        = Visibility.Visible;
      cbDatabase.Visibility     = Visibility.Visible;
      cbShowSchema.Visibility   = Visibility.Hidden;
      _currentType              = ConnectionType.SqlServer;
      cb_OraConnType.SelectedItem = cb_OraConnType.Items.GetItemAt(0);

      _availableConnections     = _connectionsManager.Connections.Where(cm => cm.ConnectionType == ConnectionType.SqlServer).ToList();
      if (_availableConnections.Count > 0)
      {
        cbServerName.ItemsSource    = _availableConnections.Select(cm => cm.DataSource).Distinct();
        cbServerName.Text           = _availableConnections.Last().DataSource;
        cbDatabase.Text             = _availableConnections.Last().InitialCatalog;
      }

      cbDatabase.IsEnabled      =  true;
      
      cb_OraConnType.IsEnabled  = false;
      SetBtnConnectEnabledState(sender, e);
    }

    //************************************************************************
    ///<summary>
    ///Loading Existing Connection from XML file..
    ///Loading predefined data into the connection window
    ///</summary>
    //************************************************************************
    private void rbOracle_Checked(object sender, RoutedEventArgs e)
    {
      // Oracle hides the database box and shows the schema option. Its database text is cleared
      // because SetButtons does not require it.
      rbAuthNative.IsChecked    = true;
      gbDataBase.Header         = "Oracle Settings";
      gbLabel.Visibility        = Visibility.Hidden;
      cbDatabase.Visibility     = Visibility.Hidden;
      cbShowSchema.Visibility   = Visibility.Visible;
      _currentType              = ConnectionType.Oracle;
      cb_OraConnType.SelectedItem = cb_OraConnType.Items.GetItemAt(0);

      _availableConnections     = _connectionsManager.Connections.Where(cm => cm.ConnectionType == ConnectionType.Oracle).ToList();
      if (_availableConnections.Count > 0)
      {
        cbServerName.ItemsSource  = _availableConnections.Select(cm => cm.DataSource).Distinct();
        cbServerName.Text         = _availableConnections.Last().DataSource;
      }

      cbDatabase.IsEnabled      = false;
      // The NORMAL/SYSDBA/SYSOPER selector is enabled only for Oracle.
      cb_OraConnType.IsEnabled  = true;
      cbDatabase.SelectedItem   = null;
      cbDatabase.Text           = string.Empty;
      SetBtnConnectEnabledState(sender, e);
    }
    private void cbServerName_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (cbServerName.SelectedIndex != -1)
      {
        // Login choices become the saved entries for this server and type. The credentials are
        // reset so nothing from another server carries over.
        _availableConnections = _connectionsManager.Connections.Where(cm => (cm.DataSource == cbServerName.SelectedItem.ToString()) && (cm.ConnectionType == _currentType)).ToList();

        cbLogin.ItemsSource       = _availableConnections.OrderBy(c => c.Login);
        cbLogin.Text              = string.Empty;
        pbPass.Password           = string.Empty;
        chbSavePass.IsChecked     = false;
        cbDatabase.SelectedItem   = null;
      }

      // Re-applies the authentication state; with Windows authentication this puts the current
      // identity back into the login box.
      SetWindowState();
    }

    private void cbLogin_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      chbSavePass.IsChecked = false;
      pbPass.Password = string.Empty;

      // Where is deferred, so the lambda that reads e.AddedItems[0] runs only when Count() is
      // called. Because of the && below, that happens only when SelectedIndex is not -1.
      var items = _availableConnections.Where(
        cm => cm.Login == (e.AddedItems[0] as ConnectionModel).Login &&
              cm.DataSource == cbServerName.Text &&
              cm.ConnectionType == _currentType);

      // When several saved entries match, the last one supplies the password.
      if (cbLogin.SelectedIndex != -1 && items.Count() > 0)
        LoadPassword(items.Last());
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape) DialogResult = false;
    }

    /// <summary>
    /// Reads the server text from the ComboBox's inner text box, so typing fires this handler too,
    /// through the TextChanged wiring in Loaded.
    /// </summary>
    private void SetBtnConnectEnabledState(object sender, EventArgs e)
    {
      var tb                    = (cbServerName.Template.FindName("PART_EditableTextBox", cbServerName) as TextBox);


 
        // The && parts bind tighter than ||: the database box is enabled only for SQL Server or
        // MySQL, and only when a server name is entered.
        cbDatabase.IsEnabled    = rbSqlServer.IsChecked.Value && !String.IsNullOrEmpty(tb.Text) || rbMySQL.IsChecked.Value && !String.IsNullOrEmpty(tb.Text);
      
      // Drops a database list fetched for an earlier server, so the next drop-down loads it again.
      cbDatabase.ItemsSource    = null;

      SetButtons();
    }

    private void SetButtons()
    {
      var tb      = (cbServerName.Template.FindName("PART_EditableTextBox", cbServerName) as TextBox);
      var dbTb    = (cbDatabase.Template.FindName("PART_EditableTextBox", cbDatabase) as TextBox);
      // A server name is always required; a database name is required only when SQL Server is
      // selected.
      btnConnect.IsEnabled
                  = btnTestConnection.IsEnabled = !String.IsNullOrEmpty(tb.Text) && (!String.IsNullOrEmpty(dbTb.Text) || !rbSqlServer.IsChecked.Value) && (!rbSqlServer.IsChecked.Value || !rbOracle.IsChecked.Value || !rbMySQL.IsChecked.Value);  
    }

    /// <summary>
    /// Works as a toggle. If Test is enabled, both buttons are disabled; otherwise only Test is
    /// re-enabled. Calls must therefore come in pairs around an operation.
    /// </summary>
    private void SwitchButtons()
    {
      //Disable and Enable Button's:
      if (btnTestConnection.IsEnabled)
      {
        btnConnect.IsEnabled        = false;
        btnTestConnection.IsEnabled = false;
      }
      else
      {
        btnTestConnection.IsEnabled = true;
      }
    }

    private void btn_NewDSN_Click(object sender, RoutedEventArgs e)
    {
      // Open Settings NEW DSN Wizard Windows or ODBCCP32.CPL
      try
      {
        // Tries the ODBC administrator program first and falls back to the control panel applet if
        // that start throws.
        Process.Start(@"ODBCAD32.exe");
      }
      catch
      {
        try
        {
          Process.Start(@"odbccp32.cpl");
        }
        catch (Exception exc)
        {
          MessagesManager.Create(MessageType.Error, exc.ExceptionInfo(true));
        }
      }
    }

    /// <summary>
    /// Each value name under this registry key is a DSN name, so the list is rebuilt every time the
    /// drop-down opens.
    /// </summary>
    private void cb_DSNList_DropDownOpened(object sender, EventArgs e)
    {
      // Show the system Data Source Name List
      // Find subkey Name Registry Key Path System DSN 64-bit
      RegistryKey RegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources");
      // Clear ComboBox items list
      cb_DSNList.Items.Clear();
      // ReadOnly
      if (RegKey != null)
      {
        foreach (String keyName in RegKey.GetValueNames())
          cb_DSNList.Items.Add(keyName);
        // With no DSNs the controls below stay as they were, so the DSN tab's action buttons are
        // not enabled by this handler.
        if (cb_DSNList.Items.Count == 0) return;
        // Set List IndexOf(0 Item)
        cb_DSNList.SelectedItem = cb_DSNList.Items.GetItemAt(0);
        btnTestConnection_DSN.IsEnabled = true;
        btnConnect_DSN.IsEnabled = true;
        chbx_Credentials.IsEnabled = true;
        chbx_EDIT_DSN.IsEnabled = true;
      }
    }

    private void chbx_Credentials_Click(object sender, RoutedEventArgs e)
    {
      // Enable/Disable DSN Credentials !
      if (tbLogin_DSN.IsEnabled = pbPass_DSN.IsEnabled)
      {
        // Turns credentials off: the login and password are disabled and cleared, and the
        // connection string becomes just the DSN part, e.g. "DSN=Sales;".
        tbLogin_DSN.IsEnabled = pbPass_DSN.IsEnabled = false;
        tbLogin_DSN.Clear(); pbPass_DSN.Clear();
        tbConnString_DSN.Text = "DSN=" + cb_DSNList.SelectedItem.ToString() + ";";
      }
      else if (tbLogin_DSN.IsEnabled = !pbPass_DSN.IsEnabled)
      {
        // Turns credentials on and rebuilds the string from the current fields, e.g.
        // "DSN=Sales;UID=u;PWD=p;".
        tbLogin_DSN.IsEnabled = pbPass_DSN.IsEnabled = true;
        tbConnString_DSN.Text = "DSN=" + cb_DSNList.SelectedItem.ToString() + ";UID=" + tbLogin_DSN.Text + ";PWD=" + pbPass_DSN.Password + ";";
      }
    }

    private void chbx_EDIT_DSN_Click(object sender, RoutedEventArgs e)
    {
      // Enable/disable Edit DSN TextBox
      if (tbConnString_DSN.IsEnabled)
      {
        // Turns manual editing of the connection string off, or on in the branch below.
        tbConnString_DSN.IsEnabled = false;
      }
      else if (!tbConnString_DSN.IsEnabled)
      {
        tbConnString_DSN.IsEnabled = true;
      }
    }

    private void cb_DSNList_LostFocus(object sender, RoutedEventArgs e)
    {
      // Items exist only after the drop-down fill, which also selects the first item, so
      // SelectedItem is set when this line runs.
      if (cb_DSNList.Items.Count > 0)
        tbConnString_DSN.Text = "DSN=" + cb_DSNList.SelectedItem.ToString() + ";";
    }

    private void pbPass_DSN_PasswordChanged(object sender, RoutedEventArgs e)
    {
      // While credentials are checked, every password change rebuilds the connection string with
      // the current login and password.
      if (chbx_Credentials.IsChecked == true)
        tbConnString_DSN.Text = "DSN=" + cb_DSNList.SelectedItem.ToString() + ";UID=" + tbLogin_DSN.Text + ";PWD=" + pbPass_DSN.Password + ";";
    }

    private void tbLogin_DSN_TextChanged(object sender, TextChangedEventArgs e)
    {
      // Keeps the UID part of the connection string in step with the typed login while credentials
      // are checked.
      if (chbx_Credentials.IsChecked == true)
        tbConnString_DSN.Text = "DSN=" + cb_DSNList.SelectedItem.ToString() + ";UID=" + tbLogin_DSN.Text + ";PWD=" + pbPass_DSN.Password + ";";
    }
  }
}
