/*
 * Tests the report view models: reordering batch report items by drag and drop, and removing items
 * from SortableObservableCollection. The batch dialog is built without its constructor, and only
 * the lists that the group and its items touch are set by reflection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Rpt.BatchPrint;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Reports;
using PRIVARA.ViewModels.ViewModels;
using Xunit;

namespace PHDWin.Tests
{
    public class ReportsViewModelTests
    {
        [Fact]
        public void BatchReportItem_DroppedAfterOrBeforeAnotherItem_LandsOnThatSideOfIt()
        {
            // The dialog is built by Update from the database; here its lists are set directly.
            var dialog = (MultiBatchReportsViewModel)FormatterServices.GetUninitializedObject(typeof(MultiBatchReportsViewModel));
            // The group list is written through its backing field by name.
            typeof(MultiBatchReportsViewModel).GetField("<BatchReportGroups>k__BackingField", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(dialog, new ObservableCollection<BatchReportGroup>());
            foreach (var name in new[] { "Scenarios", "Sorts", "Filters" })
                typeof(MultiBatchReportsViewModel).GetProperty(name).SetValue(dialog, new List<supportStruc>());
            typeof(MultiBatchReportsViewModel).GetProperty("ReportOptions").SetValue(dialog, new List<OptionViewModel>());
            var batch = new BatchReportGroup(dialog, 1, "Batch", null);
            // Item ids are 0, -1, -2 and -3, in list order.
            var items = Enumerable.Range(0, 4).Select(i => new BatchReportDataItem(batch, -i)).ToList();
            items.ForEach(batch.Children.Add);

            // Item 0 is dropped below item 2: it leaves the front and lands after -2, so 0, -1,
            // -2, -3 becomes -1, -2, 0, -3.
            items[0].DragDropReorderCommand.Execute(new DropCommandParameterNew { Data = items[0], TargetObject = items[2], Location = DropLocation.Below });
            Assert.Equal(new[] { -1, -2, 0, -3 }, batch.Children.Select(c => c.Id));

            // Item -3 is then dropped above -1, which is now first, so -3 moves to the front.
            items[3].DragDropReorderCommand.Execute(new DropCommandParameterNew { Data = items[3], TargetObject = items[1], Location = DropLocation.Above });
            Assert.Equal(new[] { -3, -1, -2, 0 }, batch.Children.Select(c => c.Id));
        }

        [Fact]
        public void SortableObservableCollection_RemovesItemsThatRaiseNoPropertyChanged()
        {
            // Strings raise no PropertyChanged. Removing by value and then by index must leave
            // only the third label.
            var labels = new SortableObservableCollection<string> { "Proved", "Probable", "Possible" };

            labels.Remove("Proved");
            labels.RemoveAt(0);

            Assert.Equal(new[] { "Possible" }, labels);
        }
    }
}
