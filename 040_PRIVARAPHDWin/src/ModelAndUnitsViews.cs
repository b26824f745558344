using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.PHDWin
{
    /// <summary>
    /// Picks a file and runs an action on it; the base of the model import and export dialogs.
    /// </summary>
    public abstract class ModelFileDialogBase : UserControl
    {
        protected readonly TextBox PathBox = new TextBox { Margin = new Thickness(0, 0, 4, 0) };
        protected readonly StackPanel Panel = new StackPanel { Margin = new Thickness(6) };

        /// <summary>
        /// actionCaption labels the run button, so each derived dialog names its own action.
        /// </summary>
        protected ModelFileDialogBase(string actionCaption)
        {
            var browse = new Button { Content = "Browse...", Width = 75 };
            browse.Click += (s, e) => Browse();
            var fileRow = new DockPanel { Margin = new Thickness(0, 0, 0, 6) };
            DockPanel.SetDock(browse, Dock.Right);
            fileRow.Children.Add(browse);
            // Added last so the DockPanel fills the remaining width with the path box, while
            // Browse stays docked on the right.
            fileRow.Children.Add(PathBox);
            var run = new Button { Content = actionCaption, Width = 75, HorizontalAlignment = HorizontalAlignment.Right };
            run.Click += (s, e) => Run();
            Panel.Children.Add(new TextBlock { Text = "File" });
            Panel.Children.Add(fileRow);
            Panel.Children.Add(run);
            Content = Panel;
        }

        protected abstract FileDialog CreateFileDialog();

        protected abstract void RunOn(string path);

        private void Browse()
        {
            var dialog = CreateFileDialog();
            // Seeds the dialog with the typed path. A cancelled dialog leaves the box unchanged.
            dialog.FileName = PathBox.Text;
            if (dialog.ShowDialog() == true) PathBox.Text = dialog.FileName;
        }

        private void Run()
        {
            // A blank or whitespace-only path does nothing and shows no message.
            if (string.IsNullOrWhiteSpace(PathBox.Text)) return;
            try
            {
                RunOn(PathBox.Text);
            }
            catch (Exception ex)
            {
                // Any failure in RunOn is logged rather than thrown out of the click handler, so
                // the dialog stays open.
                LogCl.Instance.GuiLogError(ex);
            }
        }
    }

    /// <summary>
    /// Exports a cash flow model (the given one, else the one picked) to a file.
    /// </summary>
    public class UcFiscalExp : ModelFileDialogBase
    {
        private readonly ComboBox _models = new ComboBox { DisplayMemberPath = "Label", Margin = new Thickness(0, 0, 0, 6) };

        public UcFiscalExp() : base("Export")
        {
            _models.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(FiscalModelsClassViewModel.ChildModels)) { Source = FiscalModelsClassViewModel.Instance });
            // Inserted at the top, ahead of the file row and button that the base constructor
            // already added.
            Panel.Children.Insert(0, new TextBlock { Text = "Model" });
            Panel.Children.Insert(1, _models);
        }

        public FiscalModelsCl Model
        {
            get => _models.SelectedItem as FiscalModelsCl;
            set
            {
                // ItemsSource is cleared before Items is used, since WPF forbids editing Items
                // while ItemsSource is set. This also replaces the binding to ChildModels, so the
                // picker then offers only the given model.
                _models.ItemsSource = null;
                _models.Items.Clear();
                _models.Items.Add(value);
                _models.SelectedIndex = 0;
            }
        }

        protected override FileDialog CreateFileDialog() => new SaveFileDialog();

        protected override void RunOn(string path)
        {
            // With no model selected, nothing is exported and nothing is reported.
            if (Model != null) Export.ExportModel(Model, path);
        }
    }

    /// <summary>
    /// Imports cash flow models from a file exported by UcFiscalExp.
    /// </summary>
    public class UcFiscalImp : ModelFileDialogBase
    {
        public UcFiscalImp() : base("Import")
        {
        }

        protected override FileDialog CreateFileDialog() => new OpenFileDialog { CheckFileExists = true };

        protected override void RunOn(string path)
        {
            Import.ImportTemplate(path);
            // Refreshes the shared model lists so the imported models appear in pickers bound to
            // ChildModels.
            FiscalModelsClassViewModel.Instance.ResetLists();
        }
    }

    /// <summary>
    /// The company's units, edited in a grid and saved with Save.
    /// </summary>
    public class ucCorpUnits : UserControl
    {
        public ucCorpUnits()
        {
            var vm = CorpUnitViewModel.Instance;
            var grid = new DataGrid { AutoGenerateColumns = true, Margin = new Thickness(0, 0, 0, 6), ItemsSource = vm.WorkList };
            var save = new Button { Content = "Save", Width = 75, HorizontalAlignment = HorizontalAlignment.Right };
            // Grid edits change WorkList directly. They are written only when Save is clicked.
            save.Click += (s, e) => vm.Save();
            var panel = new DockPanel { Margin = new Thickness(6) };
            DockPanel.SetDock(save, Dock.Bottom);
            panel.Children.Add(save);
            panel.Children.Add(grid);
            Content = panel;
        }
    }
}
