/*
 * Dialog for renaming a table alias; it shows the alias without double quotes. OK closes the
 * window and then asks for confirmation, and the public flag _toUpdate records a yes, while the
 * new name stays readable from tb_pages.
 */
using System;
using System.Windows;
using System.Windows.Input;
using VisualQueryBuilder.Controls;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Managers;
using System.Windows.Controls;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Windows;

namespace VisualQueryBuilder
{
    public partial class RenAliasWindow : Window
    {
        // properties
        public bool _toUpdate = false;
        private string _alias, _oldAlias, _table;
        int _currIndex;

        // constructors
        public RenAliasWindow(string alias, string table, int currIndex)
        {            
            _alias = alias;
            _table = table;
            _currIndex = currIndex;
            InitializeComponent();
            // Keeps the alias as passed in, quotes included, next to the edited text.
            _oldAlias = alias;
            if (!string.IsNullOrEmpty(alias))
                this.tb_pages.Text = alias.Replace("\"", "");
            tb_pages.Focus();
        }



        /// <summary>
        /// Escape closes without setting _toUpdate.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
        }
       
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window closes before the question is asked, so the confirmation shows on its
                // own.
                Close();
                if (MessagesManager.Create(MessageType.Ask, "Are you sure you want to update \nthe alias " + _alias + " to \"" + tb_pages.Text + "\" ?"))
                    _toUpdate = true;
            }
            catch
            {
                MessageWindow msgWnd = new MessageWindow(MessageType.Error);
                msgWnd.MessageTextBlock.Text = "The table alias could not be updated";
                msgWnd.ShowDialog();                               
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
