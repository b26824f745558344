using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PhdSql.Tables;
using PRIVARA.ViewModels;

namespace PRIVARA.Graphics.Projections
{
    /// <summary>
    /// Editor of a scheduled-volume segment: one value per month from the segment's start. The
    /// segment ends one month after its last scheduled month.
    /// </summary>
    public class ScheduledSegmentEditorViewModel : SegmentEditorBaseViewModel
    {
        public ScheduledSegmentEditorViewModel(SegmentViewModel segment) : base(segment)
        {
            ProjSchedInsertCommand = new DelegateCommand(InsertScheduledMonth, () => Segment != null);
            ProjSchedDeleteCommand = new DelegateCommand(DeleteScheduledMonths, () => Segment != null && SchedSegments.Count > 1);
        }

        public override ProjectionSegmentEditorType EditorType => ProjectionSegmentEditorType.ProjSegment;

        /// <summary>
        /// The segment's scheduled months (empty without a segment).
        /// </summary>
        public ObservableCollection<ScheduledSegmentViewModel> SchedSegments => Segment?.ScheduledSegmentList ?? new ObservableCollection<ScheduledSegmentViewModel>();

        /// <summary>
        /// The rows selected in the grid; the delete command removes these, or the last month when
        /// none is selected.
        /// </summary>
        public IList<object> SelectedSchedSegs { get; set; }

        public DelegateCommand ProjSchedInsertCommand { get; }

        public DelegateCommand ProjSchedDeleteCommand { get; }

        protected override void OnInitialize()
        {
            OnPropertyChanged(nameof(SchedSegments));
        }

        public override void UpdateScaledValues()
        {
            foreach (var item in SchedSegments)
                item.UpdateScaledProductValue();
        }

        /// <summary>
        /// Adds a month after the last one, repeating its value.
        /// </summary>
        private void InsertScheduledMonth()
        {
            var last = SchedSegments.LastOrDefault();
            var data = new GraphSchedSegmentInfoStruc();
            data.Clear();
            data.MonthOffset = last == null ? 0 : last.MonthOffset + 1;
            data.ProdDate = last == null ? Segment.SegmentDate : last.ProductDate.AddMonths(1);
            data.ProductValue = last?.ProductValue ?? 0.0;
            data.Status = RecordStatus.Insert;
            Segment.AddScheduledSegment(data);
            UpdateSegmentEnd();
            SaveChanges(nameof(SchedSegments));
        }

        private void DeleteScheduledMonths()
        {
            var toDelete = SelectedSchedSegs?.OfType<ScheduledSegmentViewModel>().ToList();
            if (toDelete == null || toDelete.Count == 0)
                toDelete = new List<ScheduledSegmentViewModel> { SchedSegments.Last() };
            // At least one month stays.
            foreach (var item in toDelete.Take(SchedSegments.Count - 1))
                Segment.DeleteScheduledSegment(item);
            UpdateSegmentEnd();
            SaveChanges(nameof(SchedSegments));
        }

        /// <summary>
        /// Pastes the values of the first column of each row into the months from startIndex on,
        /// adding months past the end. Returns the indices of the months written, or null when
        /// nothing was pasted.
        /// </summary>
        public override List<int> PasteValues(List<string[]> data, int? startIndex)
        {
            if (Segment == null || data == null || data.Count == 0)
                return null;

            var updated = new List<int>();
            var index = startIndex ?? 0;
            var wasUpdating = UpdatingSegment;
            UpdatingSegment = true;
            try
            {
                foreach (var row in data)
                {
                    var value = row != null && row.Length > 0 ? ParseDouble(row[row.Length - 1]) : null;
                    if (value == null)
                        continue;
                    while (index >= SchedSegments.Count)
                        InsertScheduledMonth();
                    SchedSegments[index].ScaledProductValue = value.Value;
                    updated.Add(index);
                    index++;
                }
            }
            finally
            {
                UpdatingSegment = wasUpdating;
            }

            if (updated.Count == 0)
                return null;
            UpdateSegmentEnd();
            SaveChanges(nameof(SchedSegments));
            return updated;
        }

        private void UpdateSegmentEnd()
        {
            var last = SchedSegments.LastOrDefault();
            if (last != null)
                Segment.SetSegmentDates(Segment.SegmentDate, last.ProductDate.AddMonths(1));
        }
    }
}
