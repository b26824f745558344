using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;
using PRIVARA.PhdSql.Tables.Users;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Status bar popup listing the other users logged in to the current database.
    /// </summary>
    public class UcChat : UserControl
    {
        private readonly ListBox _users = new ListBox { MinHeight = 60 };
        private Popup _parentPopup;

        public UcChat()
        {
            Width = 240;
            var close = new Button { Content = "Close", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(4) };
            close.Click += (s, e) => { if (_parentPopup != null) _parentPopup.IsOpen = false; };
            var panel = new DockPanel { Background = SystemColors.ControlBrush };
            var header = new TextBlock { Text = "Active users", FontWeight = FontWeights.Bold, Margin = new Thickness(4) };
            DockPanel.SetDock(header, Dock.Top);
            DockPanel.SetDock(close, Dock.Bottom);
            panel.Children.Add(header);
            panel.Children.Add(close);
            panel.Children.Add(_users);
            Content = panel;
        }

        /// <summary>
        /// The popup that shows this control; Close shuts it.
        /// </summary>
        public void SetParentPopup(Popup popup)
        {
            _parentPopup = popup;
        }

        /// <summary>
        /// Reads the users now logged in to the database (the current user left out).
        /// </summary>
        public void GetActiveUsers()
        {
            try
            {
                _users.ItemsSource = new LoggedInUser().getLoggedInUsers().Select(u => u.UserName).ToList();
            }
            catch (Exception ex)
            {
                _users.ItemsSource = null;
                LogCl.Instance.GuiLogError(ex);
            }
        }
    }
}
