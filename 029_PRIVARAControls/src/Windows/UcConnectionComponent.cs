/*
 * Lays out labelled fields for server, database, Windows authentication, user name and password in
 * a two-column grid, bound through DataContext to one connection-data object. Initialize must run
 * before any field exists, and DeInitialize lets go of the data, the combo and the grid. Opening
 * the database drop-down reads the database names on a worker thread through ReadDatabaseNames,
 * then refreshes the combo's items binding on the UI thread. The password box is not bound, so its
 * changes are copied into the connection data by hand while one is held.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.ManageDatabase;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Controls.Windows
{
    /// <summary>
    /// The server, database and login fields of a database connection, bound to its connection data.
    /// </summary>
    public class UcConnectionComponent : UserControl
    {
        /// <summary>
        /// Set by Initialize and cleared by DeInitialize; the password handler checks it, so typing
        /// after DeInitialize writes nothing.
        /// </summary>
        private MsConnectData _connectData;
        private ComboBox _databaseCombo;

        /// <summary>
        /// The kind of server the fields connect to.
        /// </summary>
        public ConnectionType ConnectionType { get; private set; }

        /// <summary>
        /// The databases found on the server.
        /// </summary>
        public IList DatabaseList => _databaseCombo?.Items;

        /// <summary>
        /// Lets go of the connection data and the fields.
        /// </summary>
        public void DeInitialize()
        {
            _connectData = null;
            _databaseCombo = null;
            DataContext = null;
            Content = null;
        }

        /// <summary>
        /// Each call builds a new grid and replaces Content, and every binding path below resolves
        /// against connectData through DataContext.
        /// </summary>
        public void Initialize(MsConnectData connectData, ConnectionType connectionType)
        {
            _connectData = connectData;
            ConnectionType = connectionType;
            DataContext = connectData;

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());

            AddRow(grid, "Server:", BoundTextBox(nameof(MsConnectData.SrvLabel)));
            _databaseCombo = new ComboBox { IsEditable = true, DisplayMemberPath = "Name" };
            _databaseCombo.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("DataBases"));
            _databaseCombo.DropDownOpened += (s, e) =>
            {
                // The combo is captured when the drop-down opens, so the later dispatch still
                // reaches it even if DeInitialize has cleared _databaseCombo by then.
                var combo = _databaseCombo;
                // The read runs on the captured connectData parameter, not on _connectData, and
                // UpdateTarget makes the combo read the DataBases binding again once the names are
                // in.
                Task.Run(() =>
                {
                    ReadDatabaseNames(connectData);
                    combo.Dispatcher.BeginInvoke(new Action(() => combo.GetBindingExpression(ItemsControl.ItemsSourceProperty)?.UpdateTarget()));
                });
            };
            // The combo is editable, so a typed name that is not in the list still reaches
            // DataBaseLabel, on each keystroke.
            _databaseCombo.SetBinding(ComboBox.TextProperty, new Binding(nameof(MsConnectData.DataBaseLabel)) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            AddRow(grid, "Database:", _databaseCombo);

            var integrated = new CheckBox { Content = "Windows authentication" };
            integrated.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(MsConnectData.IntegratedSecurity)));
            AddRow(grid, string.Empty, integrated);

            var userName = BoundTextBox(nameof(MsConnectData.UserName));
            // The field is enabled only while IntegratedSecurity is false.
            userName.SetBinding(IsEnabledProperty, new Binding(nameof(MsConnectData.IntegratedSecurity)) { Converter = new InverseBoolean() });
            AddRow(grid, "User name:", userName);

            // PasswordBox.Password is not a dependency property and cannot be bound, so it is
            // seeded once from PassW and written back on each change.
            var password = new PasswordBox { Password = connectData?.PassW ?? string.Empty };
            password.SetBinding(IsEnabledProperty, new Binding(nameof(MsConnectData.IntegratedSecurity)) { Converter = new InverseBoolean() });
            password.PasswordChanged += (s, e) =>
            {
                if (_connectData != null)
                {
                    _connectData.PassW = password.Password;
                }
            };
            AddRow(grid, "Password:", password);

            Content = grid;
        }

        /// <summary>
        /// Reads the names of the program's databases on the connection's server, with its sign-in,
        /// into the connection's SelectedServer, and returns that server.
        /// </summary>
        public static PhdServerCl ReadDatabaseNames(MsConnectData connectData)
        {
            var server = connectData.SelectedServer;
            var names = new srvNameVersion();
            if (connectData.IntegratedSecurity)
            {
                names.readDatabaseNames(server, true);
            }
            else
            {
                // With SQL sign-in, the user name and password are trimmed before they are used.
                names.readDatabaseNames(server, connectData.UserName.Trim(), connectData.PassW.Trim(), true);
            }
            return server;
        }

        private static TextBox BoundTextBox(string path)
        {
            var box = new TextBox();
            box.SetBinding(TextBox.TextProperty, new Binding(path) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            return box;
        }

        private static void AddRow(Grid grid, string label, FrameworkElement field)
        {
            // The new row's index is the row count before the add. For example, after two rows the
            // label and field go to row 2: the label in the auto-width column 0 and the field in
            // column 1.
            int row = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var text = new TextBlock { Text = label, Margin = new Thickness(0, 0, 8, 4), VerticalAlignment = VerticalAlignment.Center };
            Grid.SetRow(text, row);
            field.Margin = new Thickness(0, 0, 0, 4);
            Grid.SetRow(field, row);
            Grid.SetColumn(field, 1);
            grid.Children.Add(text);
            grid.Children.Add(field);
        }

        private sealed class InverseBoolean : IValueConverter
        {
            /// <summary>
            /// Both directions negate the value: true gives false, false gives true, and null or a
            /// non-bool gives true.
            /// </summary>
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => !(value is bool b && b);

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) => !(value is bool b && b);
        }
    }
}
