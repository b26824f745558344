/*
 * Wraps one filter condition (a FilterFieldsStruc) for editing. The constructor first resolves the
 * column's data type, then BuildViewModel fills the operator and value lists from the shared
 * C_ListSelections instance and selects the entries that match the model. Setting SelectedOperator
 * writes the parsed operator to the model and turns editing off for some operator keys, which
 * clears the value. Value stores dates as en-US text, shows them in the current culture, and
 * replaces blank editable input with a default for the type. Changes reach the model and call
 * SetDirty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using PRIVARA.PhdSql.CaseList;

namespace PRIVARA.ViewModels.SortFilter.Editing
{
	public class FilterFieldViewModel : FilterAttributeViewModel
	{
		/// <summary>
		/// BuildViewModel appends one "n" for each decimal place of the column to form Mask.
		/// </summary>
		private const string NumberMask = "-nnnnnnnnnnnnnnnnnnnn.";
		public const string NumericParam = "Numeric";
		public const string NumericSpinParam = "NumericSpin";
		public const string DateTimeParam = "DateTime";
		public const string ComboBoxParam = "ComboBox";
		public const string TextBoxParam = "TextBox";

		private readonly C_ListSelections _selectionData;

		private ObservableCollection<KeyValuePair<int, string>> _operators;
		private ObservableCollection<KeyValuePair<int, string>> _valueList;
		private KeyValuePair<int, string> _selectedOperator;
		private KeyValuePair<int, string> _selectedValue;

		private int _alternateIndex;
		private bool _isEditable;
		/// <summary>
		/// Guards UpdateForOperatorChange against re-entry while it assigns Value.
		/// </summary>
		private bool _updatingOperator;
		private bool _isBottom;
		private bool _isTop;
		private bool _isSingle;
		private string _mask;
		/// <summary>
		/// The value as loaded; the Value getter parses with the current culture while the model
		/// still holds exactly this text, and with en-US once it has changed.
		/// </summary>
		private readonly string _loadedFilterValue;

		public FilterFieldViewModel(FilterFieldsStruc model, C_ListColumnsStruc sourceColumn, bool isIdCode)
		{
			if (model == null) throw new ArgumentNullException("model");
			if (sourceColumn == null) throw new ArgumentNullException("sourceColumn");

			Model = model;
			// Captured before BuildViewModel can rewrite the model's value.
			_loadedFilterValue = model.FilterValue;
			SetSourceColumnProperties(sourceColumn, isIdCode);
			// Must be true before BuildViewModel so that blank values get a default; the operator
			// selected there may turn it off again.
			IsEditable = true;

			// Assigned before BuildViewModel, which reads the operator and value lists from it.
			_selectionData = C_ListSelections.Instance;
			BuildViewModel();
		}

		private void SetSourceColumnProperties(C_ListColumnsStruc sourceColumn, bool isIdCode)
		{
			SourceColumn = sourceColumn;
			IsIdCode = isIdCode;
			// Starts from the column's SourceId. For ID code columns, the first corporate ID code
			// whose UnfilteredLabel equals the column label overrides it to text, date or number.
			// Other type labels, no match or a null WorkList keep SourceId.
			FieldDataType = SourceColumn.SourceId;

			if (IsIdCode && 
				CorpIdCodesViewModel.Instance.WorkList != null)
			{
				var corpIdCode = CorpIdCodesViewModel.Instance.WorkList.FirstOrDefault(c => c.UnfilteredLabel == SourceColumn.Label);

				if (corpIdCode != null)
				{
					switch (corpIdCode.TypeLabel)
					{
						case ("String"):
							FieldDataType = FilterSourceEnum.TextField;
							break;
						case ("Date"):
							FieldDataType = FilterSourceEnum.DateField;
							break;
						case ("Number"):
							FieldDataType = FilterSourceEnum.NumberField;
							break;
					}
				}
			}
		}

		public FilterFieldsStruc Model { get; private set; }
		public C_ListColumnsStruc SourceColumn { get; private set; }

		public string Label
		{
			get { return SourceColumn.Label; }
		}

		public int ValueType
		{
			get { return (int)FieldDataType; }
		}

		/// <summary>
		/// Date values set here are stored in en-US form; a value as it was loaded is in the current
		/// culture's short form. Both are shown in the current culture. A value that does
		/// not parse past the user's default date is retried with fixed day-first and month-first
		/// formats; if it is still unparsed and empty, it is replaced with the current time in
		/// en-US form, and the getter returns that value.
		/// </summary>
		public string Value
		{
			get
			{
				if (FieldDataType == FilterSourceEnum.DateField)
				{
					if (Model.FilterValue != null)
					{
						// TryParse overwrites this with DateTime.MinValue on failure, so only a
						// parsed date later than the user's default date counts as success.
						DateTime inputDateTime = Common.CurrentUser.DefaultDate;
						DateTime.TryParse(Model.FilterValue, Model.FilterValue == _loadedFilterValue ? CultureInfo.CurrentCulture : new CultureInfo("en-US"), DateTimeStyles.None, out inputDateTime);
						if (inputDateTime > Common.CurrentUser.DefaultDate)
						{
							return inputDateTime.ToString(CultureInfo.CurrentCulture);
						}
						else
						{
							var inputValue = Model.FilterValue;
							string[] formats = {
  "dd/MM/yyyy", "MM/dd/yyyy", "MM/dd/yyyy hh:mm:ss tt", "dd/MM/yyyy hh:mm:ss tt", "M/d/yyyy hh:mm:ss tt" };
							if (DateTime.TryParseExact(inputValue, formats, CultureInfo.InvariantCulture,
								DateTimeStyles.None, out inputDateTime))
							{
								return inputDateTime.ToString(CultureInfo.CurrentCulture);
							}
							// Reached only for a non-null value, so only an empty string is
							// replaced. Unparsed text is returned as it is, and the replacement is
							// written to the model without SetDirty or a notification.
							if (String.IsNullOrEmpty(Model.FilterValue))
							{
								Model.FilterValue = DateTime.Now.ToString(new CultureInfo("en-US"));
							}
						}
					}
				}

				return Model.FilterValue;
			}
			set
			{
				// The comparison is against the raw stored text, before any normalisation.
				if (Model.FilterValue == value)
					return;

				// Blank input becomes the type default only while editable. For example, a blank
				// number field stores "0", while a non-editable field keeps the empty string.
				if (String.IsNullOrWhiteSpace(value) && IsEditable)
				{
					value = GetEmptyValueEquivalent();
				}
				if (FieldDataType == FilterSourceEnum.DateField && value != null)
				{
					DateTime inputDateTime = Common.CurrentUser.DefaultDate;
					// Parsed in the current culture but stored in en-US month-first form, so the
					// stored text doesn't depend on the user's culture.
					DateTime.TryParse(value, out inputDateTime);
					if (inputDateTime > Common.CurrentUser.DefaultDate)
					{
						value = inputDateTime.ToString(new CultureInfo("en-US"));
					}
					else
					{
						var inputValue = value;
						string[] formats = {
  "dd/MM/yyyy", "MM/dd/yyyy", "MM/dd/yyyy hh:mm:ss tt", "dd/MM/yyyy hh:mm:ss tt", "M/d/yyyy hh:mm:ss tt" };
						// If neither parse succeeds, the text is stored unchanged.
						if (DateTime.TryParseExact(inputValue, formats, CultureInfo.InvariantCulture,
							DateTimeStyles.None, out inputDateTime))
						{
							value = inputDateTime.ToString(new CultureInfo("en-US"));
						}
					}
				}

				Model.FilterValue = value;
				SetDirty();
				OnPropertyChanged("Value");
			}
		}

		public ObservableCollection<KeyValuePair<int, string>> ValueList
		{
			get { return _valueList; }
			set
			{
				_valueList = value;
				OnPropertyChanged("ValueList");
			}
		}

		public KeyValuePair<int, string> SelectedValue
		{
			get { return _selectedValue; }
			set
			{
				_selectedValue = value;
				// A "True" label is stored as "1", and any other label as its own text.
				Value = value.Value.ToString(CultureInfo.InvariantCulture) == "True"
							? "1"
							: value.Value.ToString(CultureInfo.InvariantCulture);
				OnPropertyChanged("SelectedValue");
				// Flagged dirty even when Value's setter returned early because the text was
				// unchanged.
				IsDirty = true;
			}
		}

		public ObservableCollection<KeyValuePair<int, string>> Operators
		{
			get { return _operators; }
			set
			{
				_operators = value;
				OnPropertyChanged("Operators");
			}
		}

		public KeyValuePair<int, string> SelectedOperator
		{
			get { return _selectedOperator; }
			set
			{
				// Enum.Parse on the key's digits yields that numeric value even if it names no
				// defined member.
				var filterOperator = GetFilterOperator(value);

				_selectedOperator = value;
				// The model and the notification change only when the operator differs.
				// UpdateForOperatorChange runs every time, so editability stays in step with the
				// selection.
				if (Model.FilterOperator != filterOperator)
				{
					Model.FilterOperator = filterOperator;
					SetDirty();
					OnPropertyChanged("SelectedOperator");
				}

				UpdateForOperatorChange();
			}
		}

		public string Mask
		{
			get { return _mask; }
			set
			{
				if (_mask == value) return;

				_mask = value;
				OnPropertyChanged("Mask");
			}
		}

		public int AlternateIndex
		{
			get { return _alternateIndex; }
			set
			{
				if (_alternateIndex == value) return;

				_alternateIndex = value;
				OnPropertyChanged("AlternateIndex");
			}
		}

		public bool IsTop
		{
			get { return _isTop; }
			set
			{
				if (_isTop == value) return;

				_isTop = value;
				OnPropertyChanged("IsTop");
			}
		}

		public bool IsBottom
		{
			get { return _isBottom; }
			set
			{
				if (_isBottom == value) return;

				_isBottom = value;
				OnPropertyChanged("IsBottom");
			}
		}

		public bool IsSingle
		{
			get { return _isSingle; }
			set
			{
				if (_isSingle == value) return;

				_isSingle = value;
				OnPropertyChanged("IsSingle");
			}
		}

		public bool IsEditable
		{
			get { return _isEditable; }
			set
			{
				_isEditable = value;
				OnPropertyChanged("IsEditable");
			}
		}

		public bool IsIdCode { get; private set; }
		public FilterSourceEnum FieldDataType { get; private set; }

		private void BuildViewModel()
		{
			// Empty collections are created first, so bindings never see null even if the method
			// returns early.
			Operators = new ObservableCollection<KeyValuePair<int, string>>();
			ValueList = new ObservableCollection<KeyValuePair<int, string>>();
			if (Model == null || SourceColumn == null) return;

			int numberOfDecimalPlaces = SourceColumn.DecimalPlaces;
			var decimals = new StringBuilder();

			for (int i = 0; i < numberOfDecimalPlaces; i++)
			{
				decimals.Append("n");
			}
			// For example, a column with 2 decimal places gives NumberMask followed by "nn".
			Mask = NumberMask + decimals;

			var operatorsList = GetOperatorsList();

			if (operatorsList != null)
			{
				IEnumerable<KeyValuePair<int, string>> operators = operatorsList.Select(option => new KeyValuePair<int, string>(option.OperId, option.Label));
				Operators = new ObservableCollection<KeyValuePair<int, string>>(operators);

				var matchingOperator = Operators.FirstOrDefault(op => op.Key == (int)Model.FilterOperator);

				// A default KeyValuePair has a null Value, so a model operator missing from the
				// list falls back to the first operator. This expects the list to hold at least
				// one entry.
				SelectedOperator = String.IsNullOrWhiteSpace(matchingOperator.Value) ? Operators[0] : matchingOperator;
			}

			// ID code columns never get a value list.
			var valueList = IsIdCode ? null : _selectionData.getSourceList(FieldDataType);

			if (valueList == null || valueList.Count == 0)
			{

				// A bookmark boolean gets a single "True" entry, selected so that the model stores
				// "1".
				if (FieldDataType == FilterSourceEnum.boolBookmarkOper)
				{
					var valuePair = new KeyValuePair<int, string>(1, "True");
					SelectedValue = valuePair;
					ValueList.Add(valuePair);
				}
				else
				{
					// Reading Value can itself fill an empty date with the current time.
					if (String.IsNullOrWhiteSpace(Value) && IsEditable)
						Value = GetEmptyValueEquivalent();
				}
			}
			else
			{
				IEnumerable<KeyValuePair<int, string>> valueOptions = valueList.Select(valueOption => new KeyValuePair<int, string>(valueOption.OperId, valueOption.Label));
				ValueList = new ObservableCollection<KeyValuePair<int, string>>(valueOptions);

				var matchingValue = ValueList.FirstOrDefault(value => value.Value == Model.FilterValue);

				// As with operators, an unmatched model value falls back to the first list entry.
				SelectedValue = String.IsNullOrWhiteSpace(matchingValue.Value) ? ValueList[0] : matchingValue;
			}
		}

		private string GetEmptyValueEquivalent()
		{
			switch (FieldDataType)
			{
				case (FilterSourceEnum.NumberField):
				case (FilterSourceEnum.Percent):
					return "0";
				case (FilterSourceEnum.DateField):
					// Produced in the current culture; the Value setter then reparses it and
					// stores it in en-US form.
					return DateTime.Now.ToString(CultureInfo.CurrentCulture);
				default:
					return string.Empty;
			}
		}

		private void UpdateForOperatorChange()
		{
			if (_updatingOperator) return;
			_updatingOperator = true;
			// Operator keys 14, 16, 24 and 25 make the value non-editable.
			IsEditable = !(SelectedOperator.Key == 14
								|| SelectedOperator.Key == 16
								|| SelectedOperator.Key == 24
								|| SelectedOperator.Key == 25);
			// Because IsEditable is now false, the Value setter keeps the empty string instead of
			// putting back a default.
			if (!IsEditable) Value = String.Empty;
			_updatingOperator = false;
		}

		private List<C_ListOperStruc> GetOperatorsList()
		{
			// A text field whose column operator isn't String uses the column's own list for
			// FilterType, and the string list otherwise.
			if (FieldDataType == FilterSourceEnum.TextField && SourceColumn.OperatorId != FilterOperatorEnum.String)
			{
				return SourceColumn.OperatorId == FilterOperatorEnum.FilterType
							? _selectionData.getOperatorList(SourceColumn.OperatorId)
							: _selectionData.StringOperList;
			}

			// always use the overriding value

			var operList = _selectionData.getOperatorList(SourceColumn.OperatorId);

			// When the column's operator has no list, one is chosen by data type: numeric for
			// numbers, percents and dates, the bookmark/boolean list for booleans, and the string
			// list otherwise.
			if (operList == null || !operList.Any())
			{
				operList = FieldDataType == FilterSourceEnum.NumberField
							|| FieldDataType == FilterSourceEnum.Percent
							|| FieldDataType == FilterSourceEnum.DateField
							|| FieldDataType == FilterSourceEnum.NumberField
										? _selectionData.NumericOperList
										: FieldDataType == FilterSourceEnum.boolBookmarkOper || FieldDataType == FilterSourceEnum.Boolean
												? _selectionData.BookmarkBooleanOperList
												: _selectionData.StringOperList;
			}

			return operList;
		}

		public CompareOperatorEnum GetFilterOperator(KeyValuePair<int, string> valuePair)
		{
			// The key is turned into invariant digits and parsed back into the enum.
			return (CompareOperatorEnum)Enum.Parse(typeof(CompareOperatorEnum), valuePair.Key.ToString(CultureInfo.InvariantCulture));
		}
	}
}
