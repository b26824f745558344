/*
 * Backs the editor for one action step. It reads the step's list of values, makes the single value
 * the result when there is exactly one, and exposes value, label text, watermark, mask and line
 * count to the view. Setting Value writes back to the step: with several values it picks the
 * matching entry as the result, and for free-entry step types it stores the typed text into that
 * result. Date steps default to today, or to the first day of the current year for ClearMonthly,
 * and get a date mask; other steps get a numeric mask. Refresh reruns initialization after the
 * step's values are reloaded.
 */
using System.Collections.ObjectModel;
using System;
using System.Linq;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.GlobalEditor;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.Utilities;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels.GlobalEditor
{
    public class EditorViewModel : PhdBaseViewModel
    {
        #region Members
        /// <summary>
        /// Numeric mask template; {0} is replaced by the number of decimals, so 2 decimals gives
        /// "{double:-20.2}".
        /// </summary>
        private const string NumberMask = "{double:-20.{0}}";
        private const string PercentMaskSuffix = "%";
        /// <summary>
        /// Line count for multi-line entry steps; every other step type uses 1.
        /// </summary>
        private const int DefaultMultlineLines = 3;
        private readonly GeActionStep _model;
        private readonly string _processFunction;
        private string _value;
        private string _mask;
        private string _text;
        private string _watermarkText;
        private CorpLinkDateCl _linkDateValue;
        private int _lines;
        private ObservableCollection<string> _values;
        private bool _isEnabled;
        private List<GroupTypesEnum> _allowedGroupTypesOnDrop;
        #endregion

        #region Constructors
        /// <summary>
        /// A null step is replaced by a new empty step, so _model is never null after construction.
        /// </summary>
        public EditorViewModel(GeActionStep model, string processFunction)
        {
            _model = model;
            _processFunction = processFunction;

            if (_model == null)
                _model = new GeActionStep();

            InitializeViewModel();
        }
        #endregion

        #region Public Properties
        public ActionStepTypeEnum StepType { get { return _model.ActionStepType; } }
        public bool RequiresPrevious { get { return _model.RequiresPrevious; } }

        public ObservableCollection<string> Values
        {
            get { return _values; }
            set
            {
                _values = value;
                OnPropertyChanged("Values");
            }
        }

        /// <summary>
        /// A value equal to the current one is ignored. Otherwise the value, reformatted as a date
        /// when the mask is a date mask, is stored, pushed into the step's result and announced.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                if (_value == value)
                    return;
                try
                {
                    // Date values are read in the current culture's format, else as US format, and stored
                    // in the current culture's short date form; text that doesn't parse is kept as typed.
                    if ((_mask?.Contains("yyyy") ?? false))
                    {
                        value = (DateTime.TryParse(value, System.Globalization.CultureInfo.CurrentCulture,
                                System.Globalization.DateTimeStyles.None, out var parsedDate)
                                ? parsedDate
                                : DateTime.Parse(value, new System.Globalization.CultureInfo("en-us")))
                            .ToString("d", System.Globalization.CultureInfo.CurrentCulture);
                    }
                }
                catch { }

                _value = value;
                UpdateSelectedModel(value);
                OnPropertyChanged("Value");
            }
        }

        public CorpLinkDateCl LinkDateValue
        {
            get { return _linkDateValue; }
            set
            {
                if (_linkDateValue == value)
                    return;

                _linkDateValue = value;
                OnPropertyChanged("LinkDateValue");
            }
        }

        /// <summary>
        /// Gets or sets the mask.
        /// </summary>
        /// <value>The mask.</value>
        public string Mask
        {
            get { return _mask; }
            set
            {
                if (_mask == value)
                    return;

                // Any mask containing "YY", in any case, is treated as a date mask and converted
                // to the current culture's form; other masks are stored as given. Value looks for
                // "yyyy" in the stored mask, so the converted mask decides whether values get date
                // formatting.
                if (value.ToUpper().Contains("YY"))
                {
                    string updatedMask = string.IsNullOrEmpty(value) ? "mm/dd/yyyy" : value;
                    updatedMask = PHDWinWPFHelper.GetCurrentCultureMask(updatedMask);
                    _mask = updatedMask;
                }
                else
                {
                    _mask = value;
                }
                OnPropertyChanged("Mask");
            }
        }

        public int Lines
        {
            get { return _lines; }
            set
            {
                if (_lines == value)
                    return;

                _lines = value;
                OnPropertyChanged("Lines");
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text == value)
                    return;

                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public string WatermarkText
        {
            get { return _watermarkText; }
            set
            {
                if (_watermarkText == value)
                    return;

                _watermarkText = value;
                OnPropertyChanged("WatermarkText");
            }
        }

        public string FunctionType { get; set; }

        /// <summary>
        /// Created empty on first read and refilled on each initialization; only CopyFromNormCurve
        /// steps accept drops, and only of global editor curves.
        /// </summary>
        public List<GroupTypesEnum> AllowedGroupTypesOnDrop
        {
            get
            {
                if (_allowedGroupTypesOnDrop == null)
                    _allowedGroupTypesOnDrop = new List<GroupTypesEnum>();

                return _allowedGroupTypesOnDrop;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Call after the step's values are reloaded. It rebuilds Values, resets the result and
        /// Value, and reapplies text, mask, lines and enabled state.
        /// </summary>
        public void Refresh()
        {
            InitializeViewModel();
        }
        #endregion

        #region Private Methods
        private void InitializeViewModel()
        {
            Values = new ObservableCollection<string>();
            if (_model == null || _model.StepValue == null)
                return;

            // A single value becomes the step result. With zero or several values, any earlier
            // result is cleared so a choice from a previous load is not kept.
            var count = _model.StepValue.Count;
            if (count == 1)
            {
                _model.StepResult = _model.StepValue[0];
            }
            else if (_model.StepResult != null)
            {
                _model.StepResult = null;
            }
            if (count > 0)
            {
                // A first item holding a link-date structure is shown through LinkDateValue
                // instead of the value list.
                var itemValue = _model.StepValue[0].ItemValue as CorpLinkDateStruc;
                if (count > 0
                    && itemValue != null)
                    LinkDateValue = new CorpLinkDateCl(itemValue);
                else
                {
                    GenerateValues();
                    if (Values.Count == 1)
                        Value = Values[0];
                    else
                        Value = Value == null ? "" : null;
                }
            }
            
            // A date step left empty defaults to today, or to the first day of the current year
            // for ClearMonthly, written in the culture's short date form.
            if (StepType == ActionStepTypeEnum.Date && string.IsNullOrEmpty(Value))
            {
                var today = DateTime.Today;
                if (_processFunction == "ClearMonthly")
                    today = new DateTime(today.Year, 1, 1);
                Value = today.ToString("d", System.Globalization.CultureInfo.CurrentCulture);
            }

            // A numeric step whose FillFunction parses as a number starts with that number,
            // overriding any value set above.
            if (StepType == ActionStepTypeEnum.NumericEntry && !string.IsNullOrEmpty(_model.FillFunction) && double.TryParse(_model.FillFunction, out var fillSigFig))
            {
                Value = fillSigFig.ToString();
            }

            Text = _model.StaticText;
            GenerateMask();
            WatermarkText = _model.watermarkText;
            Lines = StepType == ActionStepTypeEnum.MultiLineEntry ? DefaultMultlineLines : 1;
            // A step that requires the previous one is enabled only once it has values to choose
            // from.
            IsEnabled = !_model.RequiresPrevious || (_model.RequiresPrevious && _model.StepValue.Count > 0);
            AllowedGroupTypesOnDrop.Clear();
            if (_processFunction == "CopyFromNormCurve")
                AllowedGroupTypesOnDrop.Add(GroupTypesEnum.GlobalEditorCurve);
        }

        private void GenerateValues()
        {
            foreach (var item in _model.StepValue)
            {
                Values.Add(item.ItemLabel);
            }
        }

        /// <summary>
        /// With several values, the result becomes the entry whose label matches the text, or null
        /// when none does; with one value, the result set during initialization stays. For types
        /// other than drop list, numeric spin and static text, the text is also stored as the
        /// result's ItemValue.
        /// </summary>
        private void UpdateSelectedModel(string value)
        {
            if (_model.StepValue.Count > 1)
            {
                _model.StepResult = _model.StepValue.FirstOrDefault(
                    step => step.ItemLabel.ToString() == value);
            }

            if (_model.StepResult == null)
                return;

            if (_model.ActionStepType != ActionStepTypeEnum.DropList
                && _model.ActionStepType != ActionStepTypeEnum.NumericSpin
                && _model.ActionStepType != ActionStepTypeEnum.StaticText)
            {
                _model.StepResult.ItemValue = value;
            }
        }

        /// <summary>
        /// Date steps get a month/year mask for ClearMonthly and month/day/year otherwise, which
        /// the Mask setter converts to the culture's form. Other steps use the numeric mask with
        /// zero decimals for fields 3030 and 3031, else the step's DecimalPoints, and percentage
        /// steps add "%". Example: 1 decimal on a percentage step gives "{double:-20.1}%".
        /// </summary>
        private void GenerateMask()
        {
            if (StepType == ActionStepTypeEnum.Date)
            {
                if (_processFunction == "ClearMonthly")
                    Mask = "mm/yyyy";
                else
                    Mask = "mm/dd/yyyy";
            }
            else
            {
                var decimals = _model.OptionFieldId == 3030 || _model.OptionFieldId == 3031 ? 0 : _model.DecimalPoints;

                Mask = NumberMask.Replace("{0}", decimals.ToString(System.Globalization.CultureInfo.InvariantCulture));

                if (StepType == ActionStepTypeEnum.Percentage)
                    Mask += PercentMaskSuffix;
            }
        }
        #endregion
    }
}
