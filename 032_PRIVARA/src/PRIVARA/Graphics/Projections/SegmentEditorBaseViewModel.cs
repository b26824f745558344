using System;
using System.Collections.Generic;
using System.ComponentModel;
using Infragistics.Windows.Editors;
using PRIVARA.Common;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.ViewModels;

namespace PRIVARA.Graphics.Projections
{
    /// <summary>
    /// What the segment, scheduled-volume and deck editors share: the edited segment, the
    /// initialisation and the save of an edit. An edit is saved to the segment's product and all
    /// graphs unless saves are suspended (UpdatingSegment) or the editor is still initialising.
    /// </summary>
    public abstract class SegmentEditorBaseViewModel : NotifiableDataViewModel, ISegmentEditor
    {
        private bool _hasChanges;

        protected SegmentEditorBaseViewModel(SegmentViewModel segment)
        {
            InitializeSegmentData(segment);
        }

        public SegmentViewModel Segment { get; private set; }

        public abstract ProjectionSegmentEditorType EditorType { get; }

        public bool IsInitialized { get; private set; }

        public bool UpdatingSegment { get; set; }

        public bool RemoveInputError { get; set; }

        public bool HasChanges => _hasChanges || (Segment != null && Segment.IsDirty);

        public ProjectionBasisEnum ProjectionBasis => Segment?.ForecastProduct?.ProjectionBasis ?? ProjectionBasisEnum.None;

        public Action<int, bool> InputErrorCallback { get; set; }

        public PropertyChangedEventHandler LinkDatePropertyChangedEventHandler { get; protected set; }

        public Func<object, ValueEditor, bool> ValidateQiHandler { get; protected set; }

        public Func<object, ValueEditor, bool> ValidateQfHandler { get; protected set; }

        public void InitializeSegmentData(SegmentViewModel segment)
        {
            if (IsInitialized)
                ClearSegmentData();

            IsInitialized = false;
            Segment = segment;
            OnInitialize();
            IsInitialized = true;
            OnPropertyChanged(nameof(Segment));
        }

        public virtual void ClearSegmentData()
        {
            Segment = null;
            _hasChanges = false;
        }

        /// <summary>
        /// Saves the segment (to the product and all graphs) when there is one and saves are on.
        /// </summary>
        public virtual void SaveChanges(string propertyName = null, bool recalculate = true)
        {
            if (Segment == null)
                return;
            _hasChanges = true;
            if (UpdatingSegment || !IsInitialized)
                return;

            GraphManager.IsDirty = true;
            Segment.Save(SegmentViewModel.SaveOptions.AllGraphs, true);
            _hasChanges = false;
        }

        public virtual void OnGraphModified()
        {
            UpdateScaledValues();
        }

        public abstract void UpdateScaledValues();

        /// <summary>
        /// Re-reads the link date: the segment's start follows the product's projection start.
        /// </summary>
        public virtual void SyncLinkDateWithDal()
        {
            UpdateLinkedDate();
        }

        public virtual void UpdateLinkedDate()
        {
            var linkDate = Segment?.ForecastProduct?.ProjectionStartDate;
            if (Segment == null || linkDate == null || Segment.SegmentIndex != 0 || !GraphUtil.DateIsValid(linkDate.LinkDate))
                return;
            if (GraphUtil.DateNotEquals(Segment.SegmentDate, linkDate.LinkDate))
                Segment.SetStartDate(linkDate.LinkDate);
        }

        public virtual void OnEurFlagChanged()
        {
        }

        public virtual void ValidateCheckFields()
        {
        }

        public virtual void UpdateSegmentVolume(double volume)
        {
            if (Segment != null)
                Segment.Volume = volume;
        }

        public abstract List<int> PasteValues(List<string[]> data, int? startIndex);

        protected abstract void OnInitialize();

        /// <summary>
        /// The number in a pasted cell, or null when it holds none.
        /// </summary>
        protected static double? ParseDouble(string text)
        {
            return double.TryParse(text?.Trim(), out var value) ? value : null;
        }
    }
}
