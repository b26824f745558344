/*
 * Edits the shared corporate reserve category list in a grid. Two routed commands, bound in the
 * constructor, add a blank category or flag the selected one. Changes stay in the shared view
 * model's work list until the Add button calls Save.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    ///     Interaction logic for ucCorpRsvCategory.xaml
    /// </summary>
    public partial class ucRsvCategory : UserControl, IFormBuilderComponent
    {
        /// <summary>
        /// Static so the markup can refer to them; the CommandBindings added in the constructor run
        /// their handlers when the command is raised from within this control.
        /// </summary>
        public static RoutedUICommand InsertItems = new RoutedUICommand("Insert", "InsertItems", typeof(ucRsvCategory));
        public static RoutedUICommand DeleteItems = new RoutedUICommand("Delete", "DeleteItems", typeof(ucRsvCategory));

        public ucRsvCategory()
        {
            MinWidth = 300;
            MinHeight = 250;

            InitializeComponent();
            CommandBindings.Add(new CommandBinding(InsertItems, InsertExecuted));
            CommandBindings.Add(new CommandBinding(DeleteItems, DeleteExecuted));

            // The view model is a singleton, so its work list and any unsaved edits are shared by
            // every instance of the control.
            DataContext = CorpRsvCategoryViewModel.Instance;
        }

        public void Dispose()
        {
        }

        public void OnFormDeactivated()
        {
        }

        /// <summary>
        /// Adds a new category to the shared list; the Add button's save writes it.
        /// </summary>
        private void InsertExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The table singleton supplies both the key and the sort position for the new row.
            var table = CorpRsvCategoryClass.CorpRsvCategoryClassInstance;
            CorpRsvCategoryViewModel.Instance.WorkList.Add((CorpRsvCategoryCl)new CorpRsvCategoryStruc
            {
                // The id is taken from the sequence generator and the sort number from the table
                // before any save, so the new row already has a key and a place in the ordering.
                RsvCategoryId = table.seqGenerator.NextValue,
                Label = string.Empty,
                Abbr = string.Empty,
                RsvCatSortNumber = table.getNextSortNumber(),
                Status = RecordStatus.Insert
            });
        }

        /// <summary>
        /// Marks the selected category for deletion, which the Add button's save writes; a category
        /// not yet saved only leaves the list.
        /// </summary>
        private void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Does nothing when no row is selected or the selected item is not a category.
            if (!(CurrencyList.SelectedDataItem is CorpRsvCategoryCl category)) return;
            if (category.Dirty == RecordStatus.Insert)
                CorpRsvCategoryViewModel.Instance.WorkList.Remove(category);
            else
                category.Dirty = RecordStatus.Delete;
        }

        private void AddClick(object sender, RoutedEventArgs e)
        {
            // Despite the handler's name, this adds no row; it saves the whole shared list,
            // including rows added or flagged through the commands.
            CorpRsvCategoryViewModel.Instance.Save();
        }
    }
}
