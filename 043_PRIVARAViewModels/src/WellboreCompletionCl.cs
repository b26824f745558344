using System;
using System.Collections.Generic;
using System.ComponentModel;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One wellbore completion of the current case: wraps a WellboreCompletionStruc held in the
    /// case's wellbore completion list.
    /// </summary>
    public class WellboreCompletionCl : PhdBaseCl<WellboreCompletionCl>
    {
        private readonly WellboreCompletionStruc _workStruc;
        private bool _useCollapsedTemplate = true;

        /// <summary>The loader for the screen's list; it holds no record of its own.</summary>
        public WellboreCompletionCl(WellboreCompletionViewModel parent) : this(parent, new WellboreCompletionStruc()) { }

        public WellboreCompletionCl(WellboreCompletionViewModel parent, WellboreCompletionStruc struc)
        {
            Parent = parent;
            _workStruc = struc;
        }

        public static explicit operator WellboreCompletionStruc(WellboreCompletionCl x) => x._workStruc;

        public WellboreCompletionViewModel Parent { get; private set; }

        public override RecordStatus Dirty
        {
            get { return _workStruc.Status; }
            set { _workStruc.Status = value; RaisePropertyChanged("Dirty"); }
        }

        /// <summary>Whether the list shows this record in its one-line form.</summary>
        public bool UseCollapsedTemplate
        {
            get { return _useCollapsedTemplate; }
            set { _useCollapsedTemplate = value; RaisePropertyChanged("UseCollapsedTemplate"); }
        }

        /// <summary>The current validation errors, by property name.</summary>
        public Dictionary<string, string> Errors { get; } = new Dictionary<string, string>();

        public int CompletionId
        {
            get { return _workStruc.CompletionId; }
            set { if (Equals(_workStruc.CompletionId, value)) return; _workStruc.CompletionId = value; Changed("CompletionId"); }
        }

        public string CompletionApi
        {
            get { return _workStruc.CompletionApi; }
            set { if (Equals(_workStruc.CompletionApi, value)) return; _workStruc.CompletionApi = value; Changed("CompletionApi"); }
        }

        public int LowerPerf
        {
            get { return _workStruc.LowerPerf; }
            set { if (Equals(_workStruc.LowerPerf, value)) return; _workStruc.LowerPerf = value; Changed("LowerPerf"); }
        }

        public int UpperPerf
        {
            get { return _workStruc.UpperPerf; }
            set { if (Equals(_workStruc.UpperPerf, value)) return; _workStruc.UpperPerf = value; Changed("UpperPerf"); }
        }

        public double TubingDiameter
        {
            get { return _workStruc.TubingDiameter; }
            set { if (Equals(_workStruc.TubingDiameter, value)) return; _workStruc.TubingDiameter = value; Changed("TubingDiameter"); }
        }

        public double FracProppant
        {
            get { return _workStruc.FracProppant; }
            set { if (Equals(_workStruc.FracProppant, value)) return; _workStruc.FracProppant = value; Changed("FracProppant"); }
        }

        public DateTime CompletionDate
        {
            get { return _workStruc.CompletionDate; }
            set { if (Equals(_workStruc.CompletionDate, value)) return; _workStruc.CompletionDate = value; Changed("CompletionDate"); }
        }

        public double ReservoirPressure
        {
            get { return _workStruc.ReservoirPressure; }
            set { if (Equals(_workStruc.ReservoirPressure, value)) return; _workStruc.ReservoirPressure = value; Changed("ReservoirPressure"); }
        }

        public double ReservoirTemperature
        {
            get { return _workStruc.ReservoirTemperature; }
            set { if (Equals(_workStruc.ReservoirTemperature, value)) return; _workStruc.ReservoirTemperature = value; Changed("ReservoirTemperature"); }
        }

        public int WellboreId
        {
            get { return _workStruc.WellboreId; }
            set { if (Equals(_workStruc.WellboreId, value)) return; _workStruc.WellboreId = value; Changed("WellboreId"); }
        }

        public string WellNumber
        {
            get { return _workStruc.WellNumber; }
            set { if (Equals(_workStruc.WellNumber, value)) return; _workStruc.WellNumber = value; Changed("WellNumber"); }
        }

        public string OriginalPermit
        {
            get { return _workStruc.OriginalPermit; }
            set { if (Equals(_workStruc.OriginalPermit, value)) return; _workStruc.OriginalPermit = value; Changed("OriginalPermit"); }
        }

        public string WellboreApi
        {
            get { return _workStruc.WellboreApi; }
            set { if (Equals(_workStruc.WellboreApi, value)) return; _workStruc.WellboreApi = value; Changed("WellboreApi"); }
        }

        public WellboreStatusEnum WellStatus
        {
            get { return _workStruc.WellStatus; }
            set { if (Equals(_workStruc.WellStatus, value)) return; _workStruc.WellStatus = value; Changed("WellStatus"); }
        }

        public DateTime SpudDate
        {
            get { return _workStruc.SpudDate; }
            set { if (Equals(_workStruc.SpudDate, value)) return; _workStruc.SpudDate = value; Changed("SpudDate"); }
        }

        public DateTime PluggedDate
        {
            get { return _workStruc.PluggedDate; }
            set { if (Equals(_workStruc.PluggedDate, value)) return; _workStruc.PluggedDate = value; Changed("PluggedDate"); }
        }

        public double MTD
        {
            get { return _workStruc.MTD; }
            set { if (Equals(_workStruc.MTD, value)) return; _workStruc.MTD = value; Changed("MTD"); }
        }

        public WellboreDatumEnum MTDDatum
        {
            get { return _workStruc.MTDDatum; }
            set { if (Equals(_workStruc.MTDDatum, value)) return; _workStruc.MTDDatum = value; Changed("MTDDatum"); }
        }

        public double TVD
        {
            get { return _workStruc.TVD; }
            set { if (Equals(_workStruc.TVD, value)) return; _workStruc.TVD = value; Changed("TVD"); }
        }

        public WellboreDatumEnum TVDDatum
        {
            get { return _workStruc.TVDDatum; }
            set { if (Equals(_workStruc.TVDDatum, value)) return; _workStruc.TVDDatum = value; Changed("TVDDatum"); }
        }

        public double PBMTD
        {
            get { return _workStruc.PBMTD; }
            set { if (Equals(_workStruc.PBMTD, value)) return; _workStruc.PBMTD = value; Changed("PBMTD"); }
        }

        public WellboreDatumEnum PBMTDDatum
        {
            get { return _workStruc.PBMTDDatum; }
            set { if (Equals(_workStruc.PBMTDDatum, value)) return; _workStruc.PBMTDDatum = value; Changed("PBMTDDatum"); }
        }

        public double PBTVD
        {
            get { return _workStruc.PBTVD; }
            set { if (Equals(_workStruc.PBTVD, value)) return; _workStruc.PBTVD = value; Changed("PBTVD"); }
        }

        public WellboreDatumEnum PBTVDDatum
        {
            get { return _workStruc.PBTVDDatum; }
            set { if (Equals(_workStruc.PBTVDDatum, value)) return; _workStruc.PBTVDDatum = value; Changed("PBTVDDatum"); }
        }

        public double LateralLength
        {
            get { return _workStruc.LateralLength; }
            set { if (Equals(_workStruc.LateralLength, value)) return; _workStruc.LateralLength = value; Changed("LateralLength"); }
        }

        public WellHoleDirectionEnum HoleDirection
        {
            get { return _workStruc.HoleDirection; }
            set { if (Equals(_workStruc.HoleDirection, value)) return; _workStruc.HoleDirection = value; Changed("HoleDirection"); }
        }

        public double KBElevation
        {
            get { return _workStruc.KBElevation; }
            set { if (Equals(_workStruc.KBElevation, value)) return; _workStruc.KBElevation = value; Changed("KBElevation"); }
        }

        public double GroundElevation
        {
            get { return _workStruc.GroundElevation; }
            set { if (Equals(_workStruc.GroundElevation, value)) return; _workStruc.GroundElevation = value; Changed("GroundElevation"); }
        }

        public double SurfaceHoleLatitude
        {
            get { return _workStruc.SurfaceHoleLatitude; }
            set { if (Equals(_workStruc.SurfaceHoleLatitude, value)) return; _workStruc.SurfaceHoleLatitude = value; Changed("SurfaceHoleLatitude"); }
        }

        public double SurfaceHoleLongitude
        {
            get { return _workStruc.SurfaceHoleLongitude; }
            set { if (Equals(_workStruc.SurfaceHoleLongitude, value)) return; _workStruc.SurfaceHoleLongitude = value; Changed("SurfaceHoleLongitude"); }
        }

        public double BottomHoleLatitude
        {
            get { return _workStruc.BottomHoleLatitude; }
            set { if (Equals(_workStruc.BottomHoleLatitude, value)) return; _workStruc.BottomHoleLatitude = value; Changed("BottomHoleLatitude"); }
        }

        public double BottomHoleLongitude
        {
            get { return _workStruc.BottomHoleLongitude; }
            set { if (Equals(_workStruc.BottomHoleLongitude, value)) return; _workStruc.BottomHoleLongitude = value; Changed("BottomHoleLongitude"); }
        }

        public string LongLatDatum
        {
            get { return _workStruc.LongLatDatum; }
            set { if (Equals(_workStruc.LongLatDatum, value)) return; _workStruc.LongLatDatum = value; Changed("LongLatDatum"); }
        }

        /// <summary>
        /// Fills the list with the current case's completions, without marking anything changed.
        /// </summary>
        public void LoadList(SortableObservableCollection<WellboreCompletionCl> list)
        {
            IncrementLoading();
            try
            {
                foreach (var struc in CurrentCaseClass.CurrentCaseClassInstance.WellBoreCompletionsList)
                {
                    list.Add(new WellboreCompletionCl(Parent, struc));
                }
            }
            finally
            {
                DecrementLoading();
            }
        }

        private void Changed(string propertyName)
        {
            if (Loading == 0 && Dirty == RecordStatus.Clean)
            {
                Dirty = RecordStatus.Change;
                // The screen and the current case are told, so the close prompt shows and the case
                // saves the edit.
                Parent.Dirty = RecordStatus.Change;
                CurrentCaseCl.Instance.ListChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            RaisePropertyChanged(propertyName);
        }
    }
}
