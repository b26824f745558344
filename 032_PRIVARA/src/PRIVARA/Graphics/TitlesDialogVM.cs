/*
 * Backs the dialog where a user fills six title slots for the top or bottom title area of a graph.
 * SetTitlesData and SetUserControl come before Loaded, which copies that area's slots (token id,
 * label flag, category, id-code id) and free text into private arrays, builds and filters a
 * searchable token list, and resolves each slot's label. Drops and clear clicks edit the arrays,
 * and the OK command writes them back through SaveToDAL, runs the parent's save command, and
 * closes the popup or window. The free-text box is shown only while a slot holds the free-text
 * token.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Utilities;

namespace PRIVARA.Graphics {
    using PRIVARA.Graphics.Properties;

	/// <summary>
	/// One instance is handed out by TitlesDialogViewModelInstance, so its fields carry over
	/// between openings, and Loaded reloads the slots from the titles data each time.
	/// </summary>
	[SuppressMessage("Microsoft.Performance", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
	public class TitlesDialogVM : PRIVARA.ViewModels.NotifiableDataViewModel, IDataErrorInfo {

		#region Private Member Variables
		/// <summary>
		/// Set by SetUserControl; Loaded, GridResize and Close read it without a null check, so it
		/// must be set before any of them.
		/// </summary>
		private TitlesDialogUC _parentUserControl;
		/// <summary>
		/// Chooses the half of the titles data that Loaded reads and SaveToDAL writes; a value that
		/// is neither TopTitles nor BottomTitles leaves both halves untouched.
		/// </summary>
		private TitlesLocationEnum _titlesLocation;
		/// <summary>
		/// When this is null, Loaded closes the dialog with false and ClearButtonAction does
		/// nothing.
		/// </summary>
		private GraphLevelTitlesDataCls _graphLevelTitlesDataCls;
		/// <summary>
		/// The token list is kept between openings and rebuilt by BuildChoiceList only under its
		/// rebuild conditions.
		/// </summary>
		private PRIVARA.ViewModels.SortableObservableCollection<TitleLineCl> _choiceList;
		private int _choiceListBuiltforCaseId = 0;
		/// <summary>
		/// Supplies the current graph id for id-code lookups and the save command that SaveToDAL
		/// runs; SaveToDAL uses it without a null check.
		/// </summary>
		public GraphTitlesViewModel parentVm;

		private bool _freeTextEnable = false;
		private const Visibility _freeTextHidden = Visibility.Hidden;
		private const int FreeTextId = 20; //Value for open text in TitleToken ID enum
		#endregion

		#region Commands
		public OkCommandCls OkCommand { get; set; }
		public ClearButtonCommandCls ClearButtonCommand { get; set; }
		#endregion

		#region Data Binding Properties
		/// <summary>
		/// Caps the height of the choice list; Loaded sets it from the list's rendered height and
		/// GridResize sets it from the main grid.
		/// </summary>
		private double _maxChoiceListHeight = 300;
		public double MaxChoiceListHeight { get { return _maxChoiceListHeight; } }

		private double _textBoxWidth = 150;
		public double TextBoxWidth { get { return _textBoxWidth; } }

		/// <summary>
		/// Holds the show-label flag for each slot, indexed 0 to 5 like the slot arrays below.
		/// </summary>
		private LabelFlagIndexerCls _labelFlag = new LabelFlagIndexerCls();
		public LabelFlagIndexerCls ShowLabel {
			get { return _labelFlag; }
			set {
				_labelFlag = value;
			}
		}

		/// <summary>
		/// Holds the display label shown in each of the six title boxes.
		/// </summary>
		private LabelIndexerCls _labelIndexerCls = new LabelIndexerCls();
		public LabelIndexerCls LabelIndexer {
			get { return _labelIndexerCls; }
			set {
				_labelIndexerCls = value;
			}
		}

		/// <summary>
		/// Maps the flag to a Visibility: setting Visible stores true, Hidden or Collapsed stores
		/// false, and the getter returns only Visible or Hidden.
		/// </summary>
		public Visibility FreeTextEnabled {
			get {
				if (_freeTextEnable) {
					return Visibility.Visible;
				} else {
					return Visibility.Hidden;
				}
			}
			set {
				_freeTextEnable = value == Visibility.Visible ? true : false;
				OnPropertyChanged("FreeTextEnabled");
			}
		}

		private string _freeText = string.Empty;
		public string FreeText {
			get {
				return _freeText;
			}
			// Notifies even when the value is unchanged, so that the binding refreshes either way.
			set {
				if (_freeText != value) {
					_freeText = value;
				}
				OnPropertyChanged("FreeText");
			}
		}

		#endregion

		public TitlesDialogVM() {
			OkCommand = new OkCommandCls(this);
			ClearButtonCommand = new ClearButtonCommandCls(this);
		}

		private readonly static object stopLock = new object();
		/// <summary>
		/// Marked volatile so that the double-checked lock below publishes a fully built instance
		/// to other threads.
		/// </summary>
		private static volatile TitlesDialogVM _vm;

		public static TitlesDialogVM TitlesDialogViewModelInstance {
			get {
				if (_vm == null) {
					lock (stopLock) {
						if (_vm == null) {
							_vm = new TitlesDialogVM();
						}
					}
				}

				return _vm;
			}
		}

		public void SetTitlesData(TitlesLocationEnum titlesLocation, GraphLevelTitlesDataCls graphLevelTitlesDataCls) {
			_titlesLocation = titlesLocation;
			_graphLevelTitlesDataCls = graphLevelTitlesDataCls;
		}

		public void SetUserControl(TitlesDialogUC parentUserControl) {
			_parentUserControl = parentUserControl;
		}

		/// <summary>
		/// The three arrays are kept in step by slot index: token id, id-code id (used by IDCodes
		/// slots), and category.
		/// </summary>
		private int[] _titlesId = new int[6];
		private int[] _idCodeId = new int[6];
		private TitlesCategoryEnum[] _categoryId = new TitlesCategoryEnum[6]; //IDCodes, Regular
		/// <summary>
		/// Needs SetTitlesData and SetUserControl to have run first; Close also relies on the user
		/// control.
		/// </summary>
		public void Loaded() {
			if (_graphLevelTitlesDataCls == null) {
				Close(false);
				return;
			}
			// The list's current rendered height becomes the first height cap.
			_maxChoiceListHeight = _parentUserControl.ChoiceList.ActualHeight;

			//Get Data
			if (_titlesLocation == TitlesLocationEnum.TopTitles) {
				_freeText = _graphLevelTitlesDataCls.TitlesTopFreeText;
				for (int idx = 0; idx < 6; idx++) {
					_titlesId[idx] = _graphLevelTitlesDataCls.TitlesTop[idx];
					_labelFlag[idx] = _graphLevelTitlesDataCls.TitlesTopLabelFlag[idx];
					_categoryId[idx] = _graphLevelTitlesDataCls.TitlesTopCategory[idx];
					_idCodeId[idx] = _graphLevelTitlesDataCls.TitlesTopCorpIdCodes[idx];
				}
			}
			if (_titlesLocation == TitlesLocationEnum.BottomTitles) {
				_freeText = _graphLevelTitlesDataCls.TitlesBottomFreeText;
				for (int idx = 0; idx < 6; idx++) {
					_titlesId[idx] = _graphLevelTitlesDataCls.TitlesBottom[idx];
					_categoryId[idx] = _graphLevelTitlesDataCls.TitlesBottomCategory[idx];
					_labelFlag[idx] = _graphLevelTitlesDataCls.TitlesBottomLabelFlag[idx];
					_idCodeId[idx] = _graphLevelTitlesDataCls.TitlesBottomCorpIdCodes[idx];
				}
			}
			// The list must exist before the filter is attached below; BuildChoiceList may reuse
			// the cached list.
			BuildChoiceList();
			//Preventing Exception in XamDataGrid:
			_parentUserControl.ChoiceList.DataSource = null; 
			using (_choiceList.CollectionView.DeferRefresh()) { // lock Filter, apply after AttachCollection (otherwise DataPresenterException: View not attached when attempting to configure Filter)
				_choiceList.CollectionView.Filter = TokenFilter;
			}
			// The view is reattached only after the filter is set inside the deferred refresh.
			_parentUserControl.ChoiceList.DataSource = _choiceList.CollectionView;

			string temp;
			for (int idx = 0; idx < 6; idx++) {
				// IDCodes slots are resolved by their id-code id and all other slots by token id.
				// A slot whose id is 0 or less, or whose label cannot be found, is cleared.
				if (!GetLabelString(_categoryId[idx] == TitlesCategoryEnum.IDCodes ? _idCodeId[idx] : _titlesId[idx], _categoryId[idx], out temp)) {
					ClearButtonAction(idx);//does NOTify changed for the LabelIndexer array ...
				}
				// After a failed lookup temp is the empty string, which matches the empty label
				// that ClearButtonAction set.
				_labelIndexerCls[idx] = temp;
			}
			EnableDisableFreeText();
			// _freeText and _maxChoiceListHeight were assigned above without notification; an
			// empty property name, once it reaches PropertyChanged, tells WPF bindings that every
			// property changed.
			OnPropertyChanged(string.Empty);
		}
		public void GridResize() {
			// The cap is 5 less than the main grid's height, so a grid 405 high gives a cap of
			// 400.
			_maxChoiceListHeight = _parentUserControl.MainGrid.ActualHeight - 5;
			OnPropertyChanged("MaxChoiceListHeight");
		}
		/// <summary>
		/// Sorts by group label, then by token label, using culture-sensitive string.Compare, so a
		/// null label sorts first.
		/// </summary>
		class TitleLineComparer : IComparer<TitleLineCl> {

			#region IComparer<TitleLineCl> Members

			public int Compare(TitleLineCl x, TitleLineCl y) {
				int rt = string.Compare(x.GroupLabel, y.GroupLabel);
				if (rt == 0) {
					rt = string.Compare(x.TokenLabel, y.TokenLabel);
				}
				return rt;
			}

			#endregion
		}

		/// <summary>
		/// Rebuilds only when the list is missing, empty, or its stored case id differs from
		/// GraphManager.CurrentCaseId. Regular tokens come from the enum, id codes come from the
		/// case, and the whole list is sorted. The method always returns true.
		/// </summary>
		private bool BuildChoiceList() {
			if (_choiceList == null || _choiceList.Count == 0 || _choiceListBuiltforCaseId != GraphManager.CurrentCaseId) {
				_choiceList = new PRIVARA.ViewModels.SortableObservableCollection<TitleLineCl>();
				TitleLineCl titleLineCl;
				string titleLabel = string.Empty;
				string grp_Label = string.Empty;
				TitleGrpEnum titleGroup = TitleGrpEnum.GenInfo;

				//BUILD REGULAR LISTT
				foreach (GraphTitleCodeEnum graphTitleCode in Enum.GetValues(typeof(GraphTitleCodeEnum))) {
					if (GetRegularLabel((int)graphTitleCode, ref titleLabel, ref grp_Label, ref titleGroup)) {
						titleLineCl = new TitleLineCl();
						titleLineCl.TokenId = (int)graphTitleCode;
						titleLineCl.TokenLabel = titleLabel;
						titleLineCl.GroupId = titleGroup;
						titleLineCl.IdCodeId = 0;
						titleLineCl.GroupLabel = grp_Label;
						// Turns the display group into the stored category. The groups that
						// GetRegularLabel assigns (GenInfo, Projection, Reserves, Economics) all
						// fall to Regular here.
						switch (titleGroup) {
							case TitleGrpEnum.IdCodes:
								titleLineCl.CategoryId = TitlesCategoryEnum.IDCodes;
								break;
							case TitleGrpEnum.Fluids:
								titleLineCl.CategoryId = TitlesCategoryEnum.Fluids;
								break;
							case TitleGrpEnum.Volumetrics:
								titleLineCl.CategoryId = TitlesCategoryEnum.Volumetrics;
								break;
							default://Default is Genaral Info
								titleLineCl.CategoryId = TitlesCategoryEnum.Regular;
								break;
						}
						_choiceList.Add(titleLineCl);
					}
				}
				//BUILD IDCODE LIST
				phdBaseListCl<PRIVARA.PhdSql.Tables.CaseIdCodeEntryStruc> allIdcodes = null;
				// A failed id-code lookup drops only the id-code entries; the regular tokens
				// already added stay in the list.
				try {
					// Graph id 0 is passed when there is no parent or no current graph.
					int graphId = 0;
					if (parentVm != null && parentVm.CurrentGraph != null) {
						graphId = parentVm.CurrentGraph.GraphId;
					}
					allIdcodes = GraphManager.CurrentCaseData.GetTitlesIdCodes(graphId);
				} catch { allIdcodes = null; }
				if (allIdcodes != null) {
					PRIVARA.PhdSql.Tables.CaseIdCodeEntryStruc ccCaseIdCode = default(PhdSql.Tables.CaseIdCodeEntryStruc);
					for (int idx = 0; idx < allIdcodes.Count; idx++) {
						ccCaseIdCode = allIdcodes[idx];

						titleLineCl = new TitleLineCl();
						// Every id-code entry shares the CaseIdCode token, and entries are told
						// apart by IdCodeId.
						titleLineCl.TokenId = (int)GraphTitleCodeEnum.CaseIdCode;
						titleLineCl.TokenLabel = ccCaseIdCode.CorpIdCodeLabel;
						titleLineCl.GroupId = TitleGrpEnum.IdCodes;
						titleLineCl.IdCodeId = ccCaseIdCode.CorpIdCodeId;
						titleLineCl.GroupLabel = Resources.TitleLabelGroupIdCodes;
						titleLineCl.CategoryId = TitlesCategoryEnum.IDCodes;
						_choiceList.Add(titleLineCl);
					}
				}

				// Sorting groups the entries under their group labels, so id codes land wherever
				// their group label sorts.
				_choiceList.Sort(new TitleLineComparer());
			}
			return true;
		}
		/// <summary>
		/// An id of 0 or less means an empty slot and returns false with an empty label. IDCodes
		/// slots go to GetIdCodeLabel and every other category goes to GetRegularLabel.
		/// </summary>
		private bool GetLabelString(int titleId, TitlesCategoryEnum categoryId, out string titleLabel) {
			bool rt = false;
			titleLabel = string.Empty;
			string group_Label = string.Empty;
			TitleGrpEnum titleGroup = 0;
			if (titleId <= 0) {
				return false;
			}
			if (categoryId == TitlesCategoryEnum.IDCodes) {//IDCODES
				rt = GetIdCodeLabel(titleId, out titleLabel);
			} else { //REGULAR
				rt = GetRegularLabel(titleId, ref titleLabel, ref group_Label, ref titleGroup);
			}
			return rt;
		}

		/// <summary>
		/// Looks up corpIdCodeId in the graph's id codes with the list's BinarySearch, using a
		/// probe struct that has only CorpIdCodeId set, so the search depends on the list's order.
		/// A lookup that finds nothing, or throws, returns false with an empty label.
		/// </summary>
		private bool GetIdCodeLabel(int corpIdCodeId, out string idCodeLabel) {
			bool rt = false;
			idCodeLabel = string.Empty;
			phdBaseListCl<PRIVARA.PhdSql.Tables.CaseIdCodeEntryStruc> needle = null;
			PRIVARA.PhdSql.Tables.CaseIdCodeEntryStruc ccCaseIdCode = default(PhdSql.Tables.CaseIdCodeEntryStruc);
			ccCaseIdCode.CorpIdCodeId = corpIdCodeId; //THIS IS THE REAL reason that we save CaseIdCode to the CaseTitles table
			try {
				int graphId = 0;
				if (parentVm != null && parentVm.CurrentGraph != null) {
					graphId = parentVm.CurrentGraph.GraphId;
				}
				needle = GraphManager.CurrentCaseData.GetTitlesIdCodes(graphId);
				// A negative index means no matching entry was found.
				int indx = needle.BinarySearch(ccCaseIdCode);
				if (indx < 0) {//Item Not found
					return rt;
				}
				ccCaseIdCode = needle[indx];
			} catch { return rt; }
			// The label is copied only when the found entry's id equals the requested id.
			if (ccCaseIdCode.CorpIdCodeId == corpIdCodeId) {
				idCodeLabel = ccCaseIdCode.CorpIdCodeLabel;
			}
			return true;
		}
		
		/// <summary>
		/// Maps a token code to its resource label and group, then maps the group to its group
		/// label. All outputs are reset first, so a code that the first switch does not list keeps
		/// an empty label and the General Info group. The method returns false only when the group
		/// is missing from the second switch.
		/// </summary>
		private bool GetRegularLabel(int titleCode, ref string titleStr, ref string group_Str, ref TitleGrpEnum groupId) {
			bool rt = true;
			titleStr = string.Empty;
			group_Str = string.Empty;
			groupId = TitleGrpEnum.GenInfo;
			switch (titleCode) {
				case (int)GraphTitleCodeEnum.CaseName:
					titleStr = Resources.TitleLabelCaseName;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.OperatorName:
					titleStr = Resources.TitleLabelOperator;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.CountyState:
					titleStr = Resources.TitleLabelCountyState;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.CaseMajorPhaseProductName:
					titleStr = Resources.TitleLabelCaseMajorPhase;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.MajorPhaseProduct:
					titleStr = Resources.TitleLabelMajorPhase;
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.FieldName:
					titleStr = Resources.TitleLabelField;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.ReservoirName:
					titleStr = Resources.TitleLabelReservoir;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.MajPhaseProjCum:
					// Both projected-cum labels share one template, with "%1" replaced by the
					// major or minor phase label.
					titleStr = Resources.TitleLabelProjectedCum.Replace("%1", Resources.TitleLabelMajorPhase);
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.MinorPhaseProjCum:
					titleStr = Resources.TitleLabelProjectedCum.Replace("%1", Resources.TitleLabelMinorPhase);
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.InitialDeclineMajorPhase:
					titleStr = Resources.TitleLabelInitDeclMajor;
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.InitialDeclineMinorPhase:
					titleStr = Resources.TitleLabelInitDeclMinor;
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.MajPhaseQi:
					titleStr = Resources.TitleLabelQiInitMajor;
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.MinorPhaseQi:
					titleStr = Resources.TitleLabelQiInitMinor;
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.MajPhaseEcoEur:
					titleStr = Resources.TitleLabelEurMajor;
					groupId = TitleGrpEnum.Reserves;
					break;
				case (int)GraphTitleCodeEnum.MinorPhaseEcoEur:
					titleStr = Resources.TitleLabelEurMinor;
					groupId = TitleGrpEnum.Reserves;
					break;
				case (int)GraphTitleCodeEnum.RsvClass:
					titleStr = Resources.TitleLabelClass;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.PDPCat:
					titleStr = Resources.TitleLabelCategory;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.WellName:
					titleStr = Resources.TitleLabelWell;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.PrintDate:
					titleStr = Resources.TitleLabelPrintDate;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.ProjectDescr:
					titleStr = Resources.TitleLabelProjectDescr;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.FreeText:
					titleStr = Resources.TitleLabelFreeText;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.MinorPhaseBFactor:
					titleStr = Resources.TitleLabelBFactMinor;
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.MajPhaseBFactor:
					titleStr = Resources.TitleLabelBFactMajor;
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.MajPhaseReserves:
					titleStr = Resources.TitleLabelReserveMajor;
					groupId = TitleGrpEnum.Reserves;
					break;
				case (int)GraphTitleCodeEnum.MinorPhaseReserves:
					titleStr = Resources.TitleLabelReserveMinor;
					groupId = TitleGrpEnum.Reserves;
					break;
				case (int)GraphTitleCodeEnum.WorkingInterest:
					titleStr = Resources.TitleLabelWorkingInterest;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.RevenueInterest:
					titleStr = Resources.TitleLabelRevenueInterest;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.QualifierName:
					titleStr = Resources.TitleLabelQualifier;
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.DiscValue:
					titleStr = Resources.TitleLabelDiscValue;
					groupId = TitleGrpEnum.Economics;
					break;
				case (int)GraphTitleCodeEnum.NonDiscValue:
					titleStr = Resources.TitleLabelNonDiscValue;
					groupId = TitleGrpEnum.Economics;
					break;
				case (int)GraphTitleCodeEnum.DiscountRate:
					titleStr = Resources.TitleLabelDiscRate;
					groupId = TitleGrpEnum.Economics;
					break;
				case (int)GraphTitleCodeEnum.WaterEOPCum:
					titleStr = Resources.TitleLabelHistCumWater;
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.WaterAsOfCum:
					titleStr = Resources.TitleLabelProjCumWater;
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.MajPhaseEOPCum:
					titleStr = Resources.TitleLabelHistCumMaj;
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.MinorPhaseEOPCum:
					titleStr = Resources.TitleLabelHistCumMinor;
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.ProductionCategory:
					titleStr = Resources.TitleLabelRsvClassCat;
					groupId = TitleGrpEnum.Reserves;
					break;
				case (int)GraphTitleCodeEnum.WellType:
					titleStr = Resources.TitleLabelWellType;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.Perfs:
					titleStr = Resources.TitleLabelPerfs;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.TotalDepth:
					titleStr = Resources.TitleLabelTotalDepth;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.CaseType:
					titleStr = Resources.TitleLabelCaseType;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.InternalRateOfReturn:
					titleStr = Resources.TitleLabelIROR;
					groupId = TitleGrpEnum.Economics;
					break;
				case (int)GraphTitleCodeEnum.DiscountedROI:
					titleStr = Resources.TitleLabelROI;
					groupId = TitleGrpEnum.Economics;
					break;
				case (int)GraphTitleCodeEnum.UndiscountedROI:
					titleStr = Resources.TitleLabelROIND;
					groupId = TitleGrpEnum.Economics;
					break;
				case (int)GraphTitleCodeEnum.YearsToPayout:
					titleStr = Resources.TitleLabelYearsToPayout;
					groupId = TitleGrpEnum.Economics;
					break;
				case (int)GraphTitleCodeEnum.MajPhaseAsOfDateQi:
					titleStr = Resources.TitleLabelCaseEffQiMaj;
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.MajPhaseDecl:
					titleStr = Resources.TitleLabelCaseEffDeclMaj;
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.MinorPhaseAsOfDateQi:
					titleStr = Resources.TitleLabelCaseEffQiMinor;
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.MinorPhaseDecl:
					titleStr = Resources.TitleLabelCaseEffDeclMinor;
					groupId = TitleGrpEnum.Projection;
					break;
				case (int)GraphTitleCodeEnum.LifeRemYears:
					titleStr = Resources.TitleLabelEcoLifeRem;
					groupId = TitleGrpEnum.Economics;
					break;
				case (int)GraphTitleCodeEnum.MajPhaseSOP:
					titleStr = Resources.TitleLabelSOP;
					groupId = TitleGrpEnum.Reserves;
					break;
				case (int)GraphTitleCodeEnum.MajPhaseEOP:
					titleStr = Resources.TitleLabelEOP;
					groupId = TitleGrpEnum.Reserves;
					break;
				case (int)GraphTitleCodeEnum.County:
					titleStr = Resources.TitleLabelCounty;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.State:
					titleStr = Resources.TitleLabelState;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.Country:
					titleStr = Resources.TitleLabelCountry;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.Location:
					titleStr = Resources.TitleLabelLocation;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.GasGatherer:
					titleStr = Resources.TitleLabelGasGather;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.OilGatherer:
					titleStr = Resources.TitleLabelOilGather;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.DataSource:
					titleStr = Resources.TitleLabelDataSource;
					groupId = TitleGrpEnum.GenInfo;
					break;
				case (int)GraphTitleCodeEnum.LifeTotalYears:
					titleStr = Resources.TitleLabelEcoLifeTot;
					groupId = TitleGrpEnum.Economics;
					break;
				case (int)GraphTitleCodeEnum.ECLDate:
					titleStr = Resources.TitleLabelEclDate;
					groupId = TitleGrpEnum.Economics;
					break;
				default:
					break;
			}
			// Fills the group label that the choice list sorts and filters by.
			switch (groupId) {
				case TitleGrpEnum.Economics:
					group_Str = Resources.TitleLabelGroupEconomics;
					break;
				case TitleGrpEnum.Fluids:
					group_Str = Resources.TitleLabelGroupFluids;
					break;
				case TitleGrpEnum.GenInfo:
					group_Str = Resources.TitleLabelGroupGeneral_Info;
					break;
				case TitleGrpEnum.IdCodes:
					group_Str = Resources.TitleLabelGroupIdCodes;
					break;
				case TitleGrpEnum.Projection:
					group_Str = Resources.TitleLabelGroupProjection;
					break;
				case TitleGrpEnum.Reserves:
					group_Str = Resources.TitleLabelGroupReserves;
					break;
				case TitleGrpEnum.Volumetrics:
					group_Str = Resources.TitleLabelGroupVolumetrics;
					break;
				default:
					rt = false;
					break;
			}
			return rt;

		}

		/// <summary>
		/// Writes the six slots and the free text back to the selected half, then runs the parent's
		/// save command. A slot with no token has its label flag cleared first, so id 0 with flag
		/// true is saved with flag false.
		/// </summary>
		public void SaveToDAL() {//Saves data and signals graphs to REmake ... 
			if (_titlesLocation == TitlesLocationEnum.TopTitles) {
				_graphLevelTitlesDataCls.TitlesTopFreeText = _freeText;
				for (int idx = 0; idx < 6; idx++) {
					if (_titlesId[idx] == 0 && _labelFlag[idx] == true) {
						_labelFlag[idx] = false;
					}
					_graphLevelTitlesDataCls.TitlesTop[idx] = _titlesId[idx];
					_graphLevelTitlesDataCls.TitlesTopLabelFlag[idx] = _labelFlag[idx];
					_graphLevelTitlesDataCls.TitlesTopCorpIdCodes[idx] = _idCodeId[idx];
					_graphLevelTitlesDataCls.TitlesTopCategory[idx] = _categoryId[idx];
				}
			}
			if (_titlesLocation == TitlesLocationEnum.BottomTitles) {
				_graphLevelTitlesDataCls.TitlesBottomFreeText = _freeText;
				for (int idx = 0; idx < 6; idx++) {
					if (_titlesId[idx] == 0 && _labelFlag[idx] == true) {
						_labelFlag[idx] = false;
					}
					_graphLevelTitlesDataCls.TitlesBottomLabelFlag[idx] = _labelFlag[idx];
					_graphLevelTitlesDataCls.TitlesBottom[idx] = _titlesId[idx];
					_graphLevelTitlesDataCls.TitlesBottomCorpIdCodes[idx] = _idCodeId[idx];
					_graphLevelTitlesDataCls.TitlesBottomCategory[idx] = _categoryId[idx];
				}
			}

			parentVm.SaveCommand.Execute(null);
		}

		/// <summary>
		/// A popup host is simply closed. Otherwise the nearest ancestor Window gets the dialog
		/// result and closes, and if there is no window nothing happens.
		/// </summary>
		public void Close(bool dialogResult) {
			if (_parentUserControl.Parent is Popup) {
				((Popup)(_parentUserControl.Parent)).IsOpen = false;
			} else {
				Window window = _parentUserControl.GetAncestorByType<Window>();
				if (window != null) {
					window.DialogResult = dialogResult;
					window.Close();
				}
			}
		}

		/// <summary>
		/// Resets one slot to empty with the Regular category. idx must be 0 to 5: the clear
		/// command checks this, and Loaded passes only 0 to 5.
		/// </summary>
		public void ClearButtonAction(int idx) {
			if (_graphLevelTitlesDataCls == null) {
				return;
			}
			_titlesId[idx] = 0;
			_labelFlag[idx] = false;
			_idCodeId[idx] = 0;
			_categoryId[idx] = TitlesCategoryEnum.Regular;
			LabelIndexer[idx] = string.Empty;
			// Checked again so that the free-text box hides once the last free-text slot is
			// cleared.
			EnableDisableFreeText();
		}

		/// <summary>
		/// Scans all six slots. Hiding the box also empties FreeText, so the typed text is lost as
		/// soon as no slot uses the free-text token.
		/// </summary>
		private void EnableDisableFreeText() {
			bool freeText = false;
			for (int idx = 0; idx < 6; idx++) {
				if (_titlesId[idx] == FreeTextId) {
					freeText = true;
				}
			}
			if (!freeText) {
				FreeText = string.Empty;
				FreeTextEnabled = System.Windows.Visibility.Hidden;
			} else {
				FreeTextEnabled = System.Windows.Visibility.Visible;
			}
		}

		/// <summary>
		/// Fills slot idx from a dropped token and leaves that slot's show-label flag as it was.
		/// </summary>
		public void TakeDrop(int idx, ref TitleLineCl tlc) {
			_titlesId[idx] = tlc.TokenId;
			_categoryId[idx] = tlc.CategoryId;
			_idCodeId[idx] = tlc.IdCodeId;

			LabelIndexer[idx] = tlc.TokenLabel;
			EnableDisableFreeText();
		}
		#region IDataErrorInfo Members
		/// <summary>
		/// Error store for IDataErrorInfo; while it has entries, CanExecute of the OK command
		/// returns false.
		/// </summary>
		Dictionary<string, string> UIErrorList = new Dictionary<string, string>(20);
		public int GetErrorCount() {
			return UIErrorList.Count;
		}
		public bool HasError(ref string columnName) {
			if (UIErrorList.ContainsKey(columnName)) {
				return true;
			}
			return false;
		}
		private void RemoveError(ref string columnName) {
			if (UIErrorList.ContainsKey(columnName)) {
				UIErrorList.Remove(columnName);
			}
		}
		private void AddError(ref string columnName, ref string errorstr) {
			UIErrorList.Add(columnName, errorstr);
		}

		public string Error {
			get { return string.Empty; }
		}

		/// <summary>
		/// Each validation query for a column removes that column's stored error and reports no
		/// error.
		/// </summary>
		public string this[string columnName] {
			get {
				RemoveError(ref columnName);
				return null;
			}
		}

		#endregion
		#region Command Classes
		/// <summary>
		/// CanExecute is false while the view model holds stored errors. Execute saves before it
		/// closes with true, so the data is written even if the dialog is hosted in a popup.
		/// </summary>
		public class OkCommandCls : ICommand {
			private TitlesDialogVM _vm;
			public OkCommandCls(TitlesDialogVM vm) {
				_vm = vm;
			}

			public bool CanExecute(object parameter) {
				if (_vm.GetErrorCount() > 0) {
					return false;
				}
				return true;
			}

			/// <summary>
			/// CanExecute is queried again whenever WPF's CommandManager raises RequerySuggested.
			/// </summary>
			public event EventHandler CanExecuteChanged {
				add {
					CommandManager.RequerySuggested += value;
				}
				remove {
					CommandManager.RequerySuggested -= value;
				}
			}

			public void Execute(object parameter) {
				_vm.SaveToDAL();
				_vm.Close(true);
			}
		}
		public class ClearButtonCommandCls : ICommand {
			private TitlesDialogVM _vm;
			public ClearButtonCommandCls(TitlesDialogVM vm) {
				_vm = vm;
			}

			public bool CanExecute(object parameter) {
				return true;
			}

			public event EventHandler CanExecuteChanged {
				add {
					CommandManager.RequerySuggested += value;
				}
				remove {
					CommandManager.RequerySuggested -= value;
				}
			}

			/// <summary>
			/// The parameter is a slot index given as a string: "2" clears slot 2, while text that
			/// is not a number, or a number outside 0 to 5, does nothing.
			/// </summary>
			public void Execute(object parameter) {
				int idx;
				if (Int32.TryParse((string)parameter, out idx)) {
					if (idx >= 0 && idx < 6) {
						_vm.ClearButtonAction(idx);
					}
				}
			}
		}
		#endregion

		#region Filtering
		private string _filterString;
		/// <summary>
		/// Refreshing the view runs TokenFilter again for every item; _choiceList must already
		/// exist, which happens only after Loaded has built it.
		/// </summary>
		public string FilterString {
			get { return _filterString; }
			set { 
				_filterString = value;
				OnPropertyChanged("FilterString");
				_choiceList.CollectionView.Refresh();
			}
		}

		/// <summary>
		/// Matches case-insensitively through ToUpper on both the token label and the group label,
		/// so "res" matches any label that contains "RES". An empty filter shows every item.
		/// </summary>
		private bool TokenFilter(object item) {
			TitleLineCl tlc = item as TitleLineCl;
			if (tlc == null) {
				return false; //SHOULD NEVER HAPPEN
			}
			if (string.IsNullOrEmpty(_filterString)) {
				return true;
			}
			if (tlc.TokenLabel.ToUpper().Contains(_filterString.ToUpper())) {
				return true;
			}
			if (tlc.GroupLabel.ToUpper().Contains(_filterString.ToUpper())) { 
				return true;
			}
			return false;
		}
		#endregion
	}
}
