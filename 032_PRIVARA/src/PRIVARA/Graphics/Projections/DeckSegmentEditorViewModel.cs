using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics.Projections
{
    /// <summary>
    /// Editor of a deck segment: steps of a value held for a number of months, one after the other
    /// from the segment's start. The segment ends where the last step ends.
    /// </summary>
    public class DeckSegmentEditorViewModel : SegmentEditorBaseViewModel
    {
        public DeckSegmentEditorViewModel(SegmentViewModel segment) : base(segment)
        {
            InsertDeckItemCommand = new DelegateCommand(InsertDeckItem, () => Segment != null);
            DeleteDeckItemCommand = new DelegateCommand(DeleteDeckItems, () => Segment != null && Segment.DeckProjectionList.Count > 1);
        }

        public override ProjectionSegmentEditorType EditorType => ProjectionSegmentEditorType.DeckSegment;

        /// <summary>
        /// The rows selected in the grid; the delete command removes these (or the selected deck
        /// of the segment when none is), the insert command adds before the first of them.
        /// </summary>
        public IList<object> SelectedDeckSegs { get; set; }

        public DelegateCommand InsertDeckItemCommand { get; }

        public DelegateCommand DeleteDeckItemCommand { get; }

        protected override void OnInitialize()
        {
        }

        public override void UpdateScaledValues()
        {
            if (Segment == null)
                return;
            foreach (var deck in Segment.DeckProjectionList)
                deck.UpdateScaledDeckValue();
        }

        /// <summary>
        /// The date a new step would start at: the end of the last step, or the segment's start.
        /// </summary>
        public DateTime GetUpdatedEndDate()
        {
            if (Segment == null)
                return CurrentUser.DefaultDate;
            var last = Segment.DeckProjectionList.LastOrDefault();
            return last?.EndDate ?? Segment.SegmentDate;
        }

        /// <summary>
        /// The segment was moved to a new start on the graph: the steps follow it and the
        /// segment's end is re-derived from them.
        /// </summary>
        public void ResetSegmentStartDate(DateTime startDate)
        {
            if (Segment == null || !GraphUtil.DateIsValid(startDate))
                return;
            Segment.SetSegmentDates(startDate, GetEndDate(startDate));
        }

        public override List<int> PasteValues(List<string[]> data, int? startIndex)
        {
            if (Segment == null || data == null || data.Count == 0)
                return null;

            // A row is "months, value" or just "value"; months below 1 are ignored.
            var updated = new List<int>();
            var index = startIndex ?? 0;
            var wasUpdating = UpdatingSegment;
            UpdatingSegment = true;
            try
            {
                foreach (var row in data)
                {
                    if (row == null || row.Length == 0)
                        continue;
                    var value = ParseDouble(row[row.Length - 1]);
                    if (value == null)
                        continue;
                    while (index >= Segment.DeckProjectionList.Count)
                        AddDeckItem(Segment.DeckProjectionList.Count, 1, 0.0);
                    var deck = Segment.DeckProjectionList[index];
                    deck.DeckValue = ToStoredValue(value.Value, deck.StartDate);
                    var months = row.Length > 1 ? ParseDouble(row[row.Length - 2]) : null;
                    if (months != null && months.Value >= 1)
                        deck.MonthOffset = (int)months.Value;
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
            SaveChanges();
            return updated;
        }

        private void InsertDeckItem()
        {
            var selected = SelectedDeckSegs?.OfType<DeckSegmentViewModel>().FirstOrDefault();
            var index = selected?.DeckIndex ?? Segment.DeckProjectionList.Count;
            var last = Segment.DeckProjectionList.LastOrDefault();
            AddDeckItem(index, 1, (selected ?? last)?.DeckValue ?? 0.0);
            UpdateSegmentEnd();
            SaveChanges();
        }

        private void DeleteDeckItems()
        {
            var toDelete = SelectedDeckSegs?.OfType<DeckSegmentViewModel>().ToList();
            if (toDelete == null || toDelete.Count == 0)
                toDelete = Segment.SelectedDeck != null ? new List<DeckSegmentViewModel> { Segment.SelectedDeck } : new List<DeckSegmentViewModel> { Segment.DeckProjectionList.Last() };
            // At least one step stays.
            foreach (var deck in toDelete.Take(Segment.DeckProjectionList.Count - 1))
            {
                if (Segment.SelectedDeck == deck)
                    Segment.SelectedDeck = null;
                deck.Data.Status = RecordStatus.Delete;
                // Found by reference: new steps all share the id -1 that their equality compares.
                var dataList = Segment.Segment.DeckProjectionList;
                var dataIndex = dataList?.FindIndex(d => ReferenceEquals(d, deck.Data)) ?? -1;
                if (dataIndex >= 0)
                    dataList.RemoveAt(dataIndex);
                Segment.DeckProjectionList.Remove(deck);
            }
            foreach (var deck in Segment.DeckProjectionList)
                deck.OnSegmentDateChanged();
            UpdateSegmentEnd();
            SaveChanges();
        }

        private void AddDeckItem(int index, int months, double value)
        {
            var data = new GraphSegmentDeckStruc();
            data.Clear();
            data.MonthOffset = months;
            data.DeckValue = value;
            data.Status = RecordStatus.Insert;
            var segmentData = Segment.Segment;
            if (segmentData.DeckProjectionList == null)
                segmentData.DeckProjectionList = new phdBaseListCl<GraphSegmentDeckStruc>();
            index = Math.Max(0, Math.Min(index, Segment.DeckProjectionList.Count));
            segmentData.DeckProjectionList.Insert(index, data);
            Segment.DeckProjectionList.Insert(index, new DeckSegmentViewModel(data, Segment, index));
            for (int i = 0; i < segmentData.DeckProjectionList.Count; i++)
                segmentData.DeckProjectionList[i].Segment = i;
            foreach (var deck in Segment.DeckProjectionList)
                deck.OnSegmentDateChanged();
        }

        private DateTime GetEndDate(DateTime startDate)
        {
            var months = Segment.DeckProjectionList.Sum(d => d.MonthOffset);
            return startDate.AddMonths(months);
        }

        private void UpdateSegmentEnd()
        {
            if (Segment.DeckProjectionList.Count > 0)
                Segment.SetSegmentDates(Segment.SegmentDate, GetEndDate(Segment.SegmentDate));
        }

        /// <summary>
        /// The inverse of DeckSegmentViewModel.ScaledDeckValue: a plotted value back to the stored one.
        /// </summary>
        private static double ToStoredValue(double value, DateTime date)
        {
            var product = GraphManager.ActiveProduct;
            if (product != null && product.DayFactor == DayFactorEnum.plotDaily)
                value *= GraphManager.ActiveGraph != null ? GraphManager.ActiveGraph.GetDays(product, date) : GlobalConst.DAYS_PER_MONTH;
            if (product != null && !Utils.NumberEqualsZero(product.YConversionFactor))
                value /= product.YConversionFactor;
            return value;
        }
    }
}
