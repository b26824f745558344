/*
 * Backs the autofit options dialog: it loads the saved autofit settings into bindable properties
 * and writes them back when the user applies. The constructor builds the option lists and
 * commands, sets dialog defaults, and then loads the first stored record, falling back to fixed
 * defaults when none can be read. Apply checks each value against its range, saves only when
 * something differs from the stored record, and closes with Yes. Any other close result restores
 * the fields from the stored record through the dialog-closed callback. Loading, saving and
 * resetting all share the same stored record object.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.Graphics.AutofitOptions
{
    public class AutofitOptionsViewModel : DialogViewModel
    {
        #region Constructor

        public AutofitOptionsViewModel()
        {
            BuildDataToFitOptions();
            BuildYesNoOptions();

            // Apply is enabled only while CanApplyChanges passes, that is, while every numeric
            // field is within its range.
            ApplyCommand = new DelegateCommand(ApplyChanges, CanApplyChanges);
            CancelCommand = new DelegateCommand(CancelChanges);

            // Sets the title, fixed width and a Cancel result, and registers the reset callback.
            ApplyDialogDefaults();

            LoadData();
        }

        #endregion

        #region Events Handling

        /// <summary>
        /// Bounds are inclusive and each is checked on its own: Dm from 0 to 100, each b-factor
        /// from 0 to 5, and years past EOP from 0 to 200.
        /// </summary>
        private bool CanApplyChanges()
        {
            var isValid = Dm >= 0 && Dm <= 100
                                  && MinBFactor >= 0 && MinBFactor <= 5
                                  && MaxBFactor >= 0 && MaxBFactor <= 5
                                  && MaxYearsPastEOP >= 0 && MaxYearsPastEOP <= 200;

            return isValid;
        }

        private void CancelChanges()
        {
            DialogResult = PrivaraDialogResults.Cancel;
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        private void ApplyChanges()
        {
            // The ranges are checked again here so a direct call cannot save out-of-range values.
            if (!CanApplyChanges())
                return;

            // SaveData logs its errors and does not rethrow them, so the dialog still closes with
            // Yes.
            SaveData();

            DialogResult = PrivaraDialogResults.Yes;
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        #endregion

        #region Commands

        public DelegateCommand ApplyCommand { get; }

        public DelegateCommand CancelCommand { get; }

        #endregion

        #region Shared Options

        /// <summary>
        /// Each setter returns early on an equal value so no notification is raised; the double
        /// properties compare exactly.
        /// </summary>
        public DataToFitEnum SelectedDataToFitOption
        {
            get { return _selectedDataToFitOption; }
            set
            {
                if (_selectedDataToFitOption == value)
                    return;

                _selectedDataToFitOption = value;
                OnPropertyChanged("SelectedDataToFitOption");
            }
        }

        public bool OverlapHistory
        {
            get { return _overlapHistory; }
            set
            {
                if (_overlapHistory == value)
                    return;

                _overlapHistory = value;
                OnPropertyChanged("OverlapHistory");
            }
        }

        public bool AllowIncliningForecast
        {
            get { return _allowIncliningForecast; }
            set
            {
                if (_allowIncliningForecast == value)
                    return;

                _allowIncliningForecast = value;
                OnPropertyChanged("AllowIncliningForecast");
            }
        }

        public double Dm
        {
            get { return _dm; }
            set
            {
                if (_dm == value)
                    return;

                _dm = value;
                OnPropertyChanged("Dm");
            }
        }

        public double MinBFactor
        {
            get { return _minBFactor; }
            set
            {
                if (_minBFactor == value)
                    return;

                _minBFactor = value;
                OnPropertyChanged("MinBFactor");
            }
        }

        public double MaxBFactor
        {
            get { return _maxBFactor; }
            set
            {
                if (_maxBFactor == value)
                    return;

                _maxBFactor = value;
                OnPropertyChanged("MaxBFactor");
            }
        }

        public int MaxYearsPastEOP
        {
            get { return _maxYearsPastEOP; }
            set
            {
                if (_maxYearsPastEOP == value)
                    return;

                _maxYearsPastEOP = value;
                OnPropertyChanged("MaxYearsPastEOP");
            }
        }

        public Dictionary<DataToFitEnum, string> DataToFitOptions { get; private set; }
        public List<string> YesNoOptions { get; private set; }

        private void BuildDataToFitOptions()
        {
            DataToFitOptions = new Dictionary<DataToFitEnum, string>();
            // Adds one entry per enum value, keyed by the value and labelled with its description
            // text.
            foreach (DataToFitEnum value in DataToFitEnum.GetValues(typeof(DataToFitEnum)))
                DataToFitOptions.Add(value, value.GetDescription());
        }

        private void BuildYesNoOptions()
        {
            YesNoOptions = new List<string>();
            YesNoOptions.Add("Yes");
            YesNoOptions.Add("No");
        }

        #endregion

        #region Persistence

        private void LoadData()
        {
            var readSuccessful = false;
            try
            {
                _autofitData = new AutofitValues();
                // Only the first record read is used. A null or empty list, or an exception,
                // leaves readSuccessful false, and the defaults are applied.
                var retList = _autofitData.ReadAutofitValues();
                if (retList != null && retList.Count > 0)
                {
                    _savedData = retList[0];

                    // The record keeps a single flag, so a true flag loads as MostRecentTrend and
                    // a false one as AllData.
                    SelectedDataToFitOption = _savedData.DataToFitMostRecentTrend
                        ? DataToFitEnum.MostRecentTrend
                        : DataToFitEnum.AllData;

                    OverlapHistory = _savedData.OverlapHistory;
                    AllowIncliningForecast = _savedData.AllowIncliningForecast;
                    Dm = _savedData.Dm;
                    MinBFactor = _savedData.MinBFactor;
                    MaxBFactor = _savedData.MaxBFactor;
                    MaxYearsPastEOP = _savedData.MaxYearsPastEop;
                    readSuccessful = true;
                }
            }
            catch 
            {
                readSuccessful = false; // Leave as false.
            }

            if (!readSuccessful)
                ApplyDefaults();
        }

        /// <summary>
        /// Called when the dialog closes without Yes, and restores the last loaded or saved values.
        /// If no record exists yet, it falls back to the defaults.
        /// </summary>
        private void ResetData()
        {
            if (_savedData == null)
            {
                ApplyDefaults();
                return;
            }

            SelectedDataToFitOption = _savedData.DataToFitMostRecentTrend
                ? DataToFitEnum.MostRecentTrend
                : DataToFitEnum.AllData;

            OverlapHistory = _savedData.OverlapHistory;
            AllowIncliningForecast = _savedData.AllowIncliningForecast;
            Dm = _savedData.Dm;
            MinBFactor = _savedData.MinBFactor;
            MaxBFactor = _savedData.MaxBFactor;
            MaxYearsPastEOP = _savedData.MaxYearsPastEop;
        }

        /// <summary>
        /// Compares each field with the stored record and copies it in when it differs; doubles are
        /// compared through Utils.NumberNotEquals. A new record is always written with Insert
        /// status. An existing record is written with Change status only when at least one field
        /// differed, and otherwise is not written.
        /// </summary>
        private void SaveData()
        {
            try
            {
                if (_autofitData == null)
                    _autofitData = new AutofitValues();

                var saveAsNew = false;
                if (_savedData == null)
                {
                    // The new record becomes _savedData, so later saves and resets work from it.
                    _savedData = new AutofitValuesStruc();
                    saveAsNew = true;
                }

                var anyChanges = false;

                // Any option other than MostRecentTrend is stored as false.
                var dataToFit = SelectedDataToFitOption == DataToFitEnum.MostRecentTrend;
                if (_savedData.DataToFitMostRecentTrend != dataToFit)
                {
                    _savedData.DataToFitMostRecentTrend = dataToFit;
                    anyChanges = true;
                }

                if (_savedData.OverlapHistory != this.OverlapHistory)
                {
                    _savedData.OverlapHistory = this.OverlapHistory;
                    anyChanges = true;
                }

                if (_savedData.AllowIncliningForecast != this.AllowIncliningForecast)
                {
                    _savedData.AllowIncliningForecast = this.AllowIncliningForecast;
                    anyChanges = true;
                }

                if (Utils.NumberNotEquals(_savedData.Dm, this.Dm))
                {
                    _savedData.Dm = this.Dm;
                    anyChanges = true;
                }

                if (Utils.NumberNotEquals(_savedData.MinBFactor, this.MinBFactor))
                {
                    _savedData.MinBFactor = this.MinBFactor;
                    anyChanges = true;
                }

                if (Utils.NumberNotEquals(_savedData.MaxBFactor, this.MaxBFactor))
                {
                    _savedData.MaxBFactor = this.MaxBFactor;
                    anyChanges = true;
                }

                if (_savedData.MaxYearsPastEop != this.MaxYearsPastEOP)
                {
                    _savedData.MaxYearsPastEop = this.MaxYearsPastEOP;
                    anyChanges = true;
                }

                if (saveAsNew)
                    anyChanges = true;

                if (anyChanges)
                {
                    _savedData.Status = saveAsNew ? RecordStatus.Insert : RecordStatus.Change;
                    // _savedData was already updated in place above, so ResetData restores these
                    // values even if the write throws.
                    _autofitData.WriteAutofitValues(_savedData);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged here and are not passed on to the caller.
                GraphManager.LogError(ex);
            }
        }

        /// <summary>
        /// Also used when reading fails or no record exists yet; every value here falls inside the
        /// CanApplyChanges ranges.
        /// </summary>
        private void ApplyDefaults()
        {
            SelectedDataToFitOption = DataToFitEnum.MostRecentTrend;
            OverlapHistory = true;
            AllowIncliningForecast = false;
            Dm = 5;
            MinBFactor = 0;
            MaxBFactor = 3;
            MaxYearsPastEOP = 50;
        }

        private void ApplyDialogDefaults()
        {
            DialogTitle = PRIVARA.Resources.Properties.UIResources.GraphAutofitDialogTitle;
            CanResize = false;
            DefaultHeight = double.NaN;
            DefaultWidth = 404;
            // Starting at Cancel means that closing the dialog any way other than Apply triggers a
            // reset.
            DialogResult = PrivaraDialogResults.Cancel;
            OnDialogClosed = ResetOnDialogClosed;
        }

        /// <summary>
        /// Any result other than Yes, including Cancel, discards unsaved edits.
        /// </summary>
        private void ResetOnDialogClosed(PrivaraDialogResults result)
        {
            if (result != PrivaraDialogResults.Yes)
                ResetData();
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Created on the first load or save and then reused for writing.
        /// </summary>
        private AutofitValues _autofitData;
        /// <summary>
        /// The last record loaded or written; null until one is read or first saved.
        /// </summary>
        private AutofitValuesStruc _savedData;

        private DataToFitEnum _selectedDataToFitOption;
        private bool _overlapHistory;
        private bool _allowIncliningForecast;
        private double _dm;
        private double _minBFactor;
        private double _maxBFactor;
        private int _maxYearsPastEOP;

        #endregion Private Fields
    }
}
