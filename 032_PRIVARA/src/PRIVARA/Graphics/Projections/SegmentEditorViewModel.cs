using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics.Projections
{
    /// <summary>
    /// Editor of a parametric segment (rates, decline, b factor, dates). Each edit goes to the
    /// segment and, unless IgnoreSolveFors is set, the end rate of an Arps or linear-time segment is
    /// solved again from the other values (not when the end rate itself was entered). Declines are
    /// held nominal; DeclineType only says how the view shows them.
    /// </summary>
    public class SegmentEditorViewModel : SegmentEditorBaseViewModel
    {
        private DeclineCurveType _declineType = DeclineCurveType.Nominal;
        private bool _constDeclineLockIsChecked;

        public SegmentEditorViewModel(SegmentViewModel segment) : base(segment)
        {
        }

        public override ProjectionSegmentEditorType EditorType => ProjectionSegmentEditorType.Default;

        protected override void OnInitialize()
        {
            if (Segment != null && Segment.DeclineType != DeclineDisplayFormatEnum.None)
                _declineType = (DeclineCurveType)(int)Segment.DeclineType;
            _constDeclineLockIsChecked = GraphManager.ForecastDeclineMode;
            UpdateScaledValues();
        }

        #region Values

        public double QiValue
        {
            get => Segment?.BegQ ?? 0.0;
            set => Edit(() => Segment.BegQ = value, nameof(QiValue));
        }

        public double QfValue
        {
            get => Segment?.EndQ ?? 0.0;
            set => Edit(() => Segment.EndQ = value, nameof(QfValue));
        }

        /// <summary>
        /// The nominal decline.
        /// </summary>
        public double DeclineValue
        {
            get => Segment?.Decline ?? 0.0;
            set => Edit(() => Segment.Decline = value, nameof(DeclineValue));
        }

        public double BFactorValue
        {
            get => Segment?.BFactor ?? 0.0;
            set => Edit(() => Segment.BFactor = value, nameof(BFactorValue));
        }

        /// <summary>
        /// The decline in the DeclineType shown; an entry is turned back into the nominal decline.
        /// </summary>
        public string DeclineString
        {
            get
            {
                if (Segment == null)
                    return string.Empty;
                var decline = Segment.Decline;
                switch (DeclineType)
                {
                    case DeclineCurveType.TangentEffective:
                        decline = GraphUtil.ConvertNominalToTanEffectiveDecline(decline);
                        break;
                    case DeclineCurveType.SecantEffective:
                        decline = GraphUtil.ConvertNominalToSecantDecline(decline, Segment.BFactor);
                        break;
                }
                return decline.ToString("g8");
            }
            set
            {
                var decline = ParseDouble(value);
                if (decline == null)
                    return;
                Edit(() =>
                {
                    var nominal = decline.Value;
                    switch (DeclineType)
                    {
                        case DeclineCurveType.TangentEffective:
                            nominal = GraphUtil.ConvertTanEffectiveToNominalDecline(nominal);
                            break;
                        case DeclineCurveType.SecantEffective:
                            ParametricFunctions.SecEffToNom(decline.Value, Segment.BFactor, ref nominal);
                            break;
                    }
                    Segment.Decline = nominal;
                }, nameof(DeclineString));
            }
        }

        public string DeclineMinString
        {
            get => Segment?.MinDecline.ToString("g8") ?? string.Empty;
            set
            {
                var minDecline = ParseDouble(value);
                if (minDecline != null)
                    Edit(() => Segment.MinDecline = minDecline.Value, nameof(DeclineMinString));
            }
        }

        public double BegCum
        {
            get => Segment?.BegCum ?? 0.0;
            set => Edit(() => Segment.SetSegmentCums(value, Segment.EndCum), nameof(BegCum));
        }

        public double EndCum
        {
            get => Segment?.EndCum ?? 0.0;
            set => Edit(() => Segment.SetSegmentCums(Segment.BegCum, value), nameof(EndCum));
        }

        public DateTime BegDate
        {
            get => Segment?.SegmentDate ?? CurrentUser.DefaultDate;
            set => Edit(() => Segment.SetSegmentDates(value, Segment.SegmentEnd), nameof(BegDate));
        }

        public DateTime EndDate
        {
            get => Segment?.SegmentEnd ?? CurrentUser.DefaultDate;
            set => Edit(() => Segment.SetSegmentDates(Segment.SegmentDate, value), nameof(EndDate));
        }

        /// <summary>
        /// The date the decline reaches its minimum.
        /// </summary>
        public DateTime DeclineMinDate => Segment?.DMinDate ?? CurrentUser.DefaultDate;

        /// <summary>
        /// The segment's length in years; an entry moves its end date.
        /// </summary>
        public double NumberOfYears
        {
            get
            {
                if (Segment == null || !GraphUtil.DateIsValid(Segment.SegmentEnd) || !GraphUtil.DateIsValid(Segment.SegmentDate))
                    return 0.0;
                return Segment.SegmentEnd.Subtract(Segment.SegmentDate).TotalDays / GlobalConst.DAYS_PER_YEAR;
            }
            set => Edit(() => Segment.SetSegmentDates(Segment.SegmentDate, Segment.SegmentDate.AddDays(value * GlobalConst.DAYS_PER_YEAR)), nameof(NumberOfYears));
        }

        /// <summary>
        /// The segment's volume in the active product's plotted units.
        /// </summary>
        public double ScaledVolume
        {
            get
            {
                if (Segment == null)
                    return 0.0;
                return Segment.Volume * VolumeFactor;
            }
        }

        /// <summary>
        /// The editor's volume (ScaledVolume); an entry is kept, unscaled, as the segment's volume.
        /// </summary>
        public double VolumeValue
        {
            get => ScaledVolume;
            set => Edit(() => UpdateSegmentVolume(value / VolumeFactor), nameof(VolumeValue));
        }

        private double VolumeFactor
        {
            get
            {
                var product = Segment.GraphProduct ?? GraphManager.ActiveProduct;
                return product == null || Utils.NumberEqualsZero(product.YConversionFactor) ? 1.0 : product.YConversionFactor;
            }
        }

        #endregion

        #region Editor state

        /// <summary>
        /// While set, an edit does not solve the end rate again.
        /// </summary>
        public bool IgnoreSolveFors { get; set; }

        /// <summary>
        /// How the view shows the decline. A change is kept on the segment record.
        /// </summary>
        public DeclineCurveType DeclineType
        {
            get => _declineType;
            set
            {
                if (_declineType == value)
                    return;
                _declineType = value;
                if (Segment?.Segment != null && value != DeclineCurveType.Unknown)
                {
                    Segment.Segment.DeclineType = (DeclineDisplayFormatEnum)(int)value;
                    SaveChanges(nameof(DeclineType), false);
                }
                OnPropertyChanged(nameof(DeclineType));
                OnPropertyChanged(nameof(DeclineValue));
                OnPropertyChanged(nameof(DeclineString));
            }
        }

        /// <summary>
        /// The decline type when a beta-bend drag began.
        /// </summary>
        public DeclineCurveType MouseDownDeclineCurveType { get; set; } = DeclineCurveType.Unknown;

        /// <summary>
        /// The constant-decline lock, which is the graphs' forecast decline mode.
        /// </summary>
        public bool ConstDeclineLockIsChecked
        {
            get => _constDeclineLockIsChecked;
            set
            {
                _constDeclineLockIsChecked = value;
                GraphManager.ForecastDeclineMode = value;
                OnPropertyChanged(nameof(ConstDeclineLockIsChecked));
            }
        }

        /// <summary>
        /// The decline type choice applies to Arps segments and is hidden in walk mode.
        /// </summary>
        public bool DeclineListIsVisible => Segment != null && Segment.SegmentType == Projection_TypesEnum.Proj_ARPS && GraphManager.GraphMode != GraphModeEnum.Walk;

        /// <summary>
        /// The active graph's beta-bend text with its hot key.
        /// </summary>
        public string BetaBendLabel
        {
            get
            {
                var graph = GraphManager.ActiveGraph;
                return graph == null ? string.Empty : string.Format("{0} ({1})", graph.BetaBendText, graph.BetaBendHotKey);
            }
        }

        #endregion

        #region Notifications

        public void OnBetaBendLabelChanged() => OnPropertyChanged(nameof(BetaBendLabel));

        public void OnDeclineValueChanged()
        {
            OnPropertyChanged(nameof(DeclineValue));
            OnPropertyChanged(nameof(DeclineString));
        }

        public void UpdateDeclineListVisibility() => OnPropertyChanged(nameof(DeclineListIsVisible));

        public void UpdateDeclineMinDate() => OnPropertyChanged(nameof(DeclineMinDate));

        public void UpdateVolumeScale()
        {
            OnPropertyChanged(nameof(ScaledVolume));
            OnPropertyChanged(nameof(VolumeValue));
        }

        /// <summary>
        /// Works out the segment's volume again and shows it.
        /// </summary>
        public void UpdateVolumes()
        {
            if (Segment == null)
                return;
            Segment.CalculateTimeSegmentVolume(true, out _);
            OnPropertyChanged(nameof(ScaledVolume));
            OnPropertyChanged(nameof(VolumeValue));
        }

        public override void UpdateSegmentVolume(double volume)
        {
            base.UpdateSegmentVolume(volume);
            OnPropertyChanged(nameof(ScaledVolume));
            OnPropertyChanged(nameof(VolumeValue));
        }

        public override void UpdateScaledValues()
        {
            OnPropertyChanged(nameof(QiValue));
            OnPropertyChanged(nameof(QfValue));
            OnPropertyChanged(nameof(DeclineValue));
            OnPropertyChanged(nameof(BFactorValue));
            OnPropertyChanged(nameof(BegDate));
            OnPropertyChanged(nameof(EndDate));
            OnPropertyChanged(nameof(ScaledVolume));
            OnPropertyChanged(nameof(DeclineString));
            OnPropertyChanged(nameof(DeclineMinString));
            OnPropertyChanged(nameof(BegCum));
            OnPropertyChanged(nameof(EndCum));
            OnPropertyChanged(nameof(NumberOfYears));
            OnPropertyChanged(nameof(VolumeValue));
        }

        #endregion

        /// <summary>
        /// Pastes "qi, decline, b factor, qf" from the first row, one value per field from
        /// startIndex on (0 = qi). Returns the field indices written, or null when none was.
        /// </summary>
        public override List<int> PasteValues(List<string[]> data, int? startIndex)
        {
            if (Segment == null || data == null || data.Count == 0 || data[0] == null)
                return null;

            var updated = new List<int>();
            var field = startIndex ?? 0;
            var wasUpdating = UpdatingSegment;
            UpdatingSegment = true;
            try
            {
                foreach (var text in data[0])
                {
                    var value = ParseDouble(text);
                    if (value != null)
                    {
                        switch (field)
                        {
                            case 0: QiValue = value.Value; break;
                            case 1: DeclineValue = value.Value; break;
                            case 2: BFactorValue = value.Value; break;
                            case 3: QfValue = value.Value; break;
                            default: continue;
                        }
                        updated.Add(field);
                    }
                    field++;
                }
            }
            finally
            {
                UpdatingSegment = wasUpdating;
            }

            if (updated.Count == 0)
                return null;
            SaveChanges();
            return updated;
        }

        private void Edit(Action change, string propertyName)
        {
            if (Segment == null)
                return;
            change();
            if (!IgnoreSolveFors && propertyName != nameof(QfValue))
                SolveEndRate();
            UpdateScaledValues();
            SaveChanges(propertyName);
        }

        /// <summary>
        /// The end rate from the start rate, decline (and b factor) over the segment's dates, when
        /// the segment solves for its end rate (or names nothing to solve for).
        /// </summary>
        private void SolveEndRate()
        {
            var solveFor = (SolveForEnum)Segment.SolveFor;
            if (solveFor != SolveForEnum.Default && (solveFor & SolveForEnum.Qf) == 0)
                return;
            if (!GraphUtil.DateIsValid(Segment.SegmentDate) || !GraphUtil.DateIsValid(Segment.SegmentEnd))
                return;
            double rate = 0.0;
            bool solved;
            switch (Segment.SegmentType)
            {
                case Projection_TypesEnum.Proj_ARPS:
                    solved = ParametricFunctions.GetArpsQt(Segment.SegmentEnd, Segment.SegmentDate, Segment.BegQ, Segment.Decline, Segment.BFactor, Segment.MinDecline, ref rate);
                    break;
                case Projection_TypesEnum.Proj_LinTim:
                    solved = ParametricFunctions.GetLinTimQt(Segment.SegmentEnd, Segment.SegmentDate, Segment.BegQ, Segment.Decline, ref rate);
                    break;
                default:
                    return;
            }
            if (solved && rate >= 0)
                Segment.EndQ = rate;
        }
    }
}
