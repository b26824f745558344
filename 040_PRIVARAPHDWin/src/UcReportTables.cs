using System;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Reports;

namespace PRIVARA.PHDWin
{
    /// <summary>
    /// The report tables dialog: the report output tables, read when the dialog opens and saved
    /// with its Save button.
    /// </summary>
    public class UcReportTables : UserControl
    {
        private static UcReportTables _instance;
        private readonly ReportTablesData _data = new ReportTablesData();
        private readonly DataGrid _tables = new DataGrid { AutoGenerateColumns = true, CanUserAddRows = true, Margin = new Thickness(0, 0, 0, 6) };

        private UcReportTables()
        {
            var save = new Button { Content = "Save", Width = 75, HorizontalAlignment = HorizontalAlignment.Right };
            save.Click += (s, e) => Save();
            var panel = new DockPanel { Margin = new Thickness(6) };
            DockPanel.SetDock(save, Dock.Bottom);
            panel.Children.Add(save);
            panel.Children.Add(_tables);
            Content = panel;
            Loaded += (s, e) => Reload();
        }

        public static UcReportTables Instance => _instance ?? (_instance = new UcReportTables());

        private void Reload()
        {
            try
            {
                _tables.ItemsSource = _data.GetReportTables();
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        private void Save()
        {
            try
            {
                _data.SaveReportTables();
                Reload();
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }
    }
}
