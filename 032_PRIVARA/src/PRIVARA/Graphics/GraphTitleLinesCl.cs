/*
 * Wraps one graph title line record in a bindable view model. The record held in _workStruc is the
 * instance's only data state; each property setter writes into it and raises change notifications,
 * and explicit conversions move data between the record, this view model and a picked TitleLineCl.
 * The displayed label is resolved on demand from TitleId and TitleCategory, either by searching
 * the active graph's ID codes or through a large switch that maps title codes to localized
 * resource strings and a group. Validation of TitleOrder feeds a per-field error dictionary and a
 * record-level error, which the explicit IDataErrorInfo members report. Outside this class,
 * instances come only from the conversion operators, since the constructor is private.
 */
using System.ComponentModel;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using System.Windows.Input;
using PRIVARA.PhdSql.Tables.Base;
using System.Linq;
using PRIVARA.ViewModels;
using PRIVARA.Resources.Properties;
using System;
using System.Collections.Generic;
using PRIVARA.Graphics.Properties;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// View model over a single graph title line that is also its own validation source; the
    /// explicit IDataErrorInfo members, not the public Error and indexer, are what callers going
    /// through the interface see.
    /// </summary>
    public class GraphTitleLinesCl : NotifiableDataViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Leaves the wrapped record at its type's default value; each conversion operator replaces
        /// it in an object initializer before any property is touched.
        /// </summary>
        private GraphTitleLinesCl()
        {
            _workStruc = default(GraphTitleLinesStruc);
        }

        #region Properties
        /// <summary>
        /// Plain auto-property that raises no change notification when replaced, so bindings only
        /// pick up a value that was set before they read it.
        /// </summary>
        public ICommand DeleteTitleCommand { get; set; }

        /// <summary>
        /// Read-only label computed on demand from TitleId and TitleCategory through GetLabelstring
        /// and cached in _titleLabel. A non-empty result is reused on every later read. An empty
        /// one is looked up again on the next read; this happens for TitleId 0 or below, for an
        /// unknown code, or when an ID code lookup fails. Setters that raise a TitleLabel
        /// notification do not clear the cache.
        /// </summary>
        public string TitleLabel
        {
            get
            {
                if (string.IsNullOrEmpty(_titleLabel))
                {
                    // The stored category integer is cast to TitlesCategoryEnum; IDCodes routes to
                    // the ID code search and any other value to the title code switch.
                    GetLabelstring(_workStruc.TitleId, (TitlesCategoryEnum)_workStruc.TitleCategory, out _titleLabel);
                }
                return _titleLabel;
            }
        }
        /// <summary>
        /// Pass-through to the record; a line built from a TitleLineCl gets that item's IdCodeId
        /// here whatever its category.
        /// </summary>
        public int CorpIdCodeId
        {
            get { return _workStruc.CorpIdCodeId; }
            set
            {
                _workStruc.CorpIdCodeId = value;
                OnPropertyChanged("CorpIdCodeId");
            }
        }
        /// <summary>
        /// Record key pass-through that raises only its own notification.
        /// </summary>
        public int GraphTitleLinesId
        {
            get { return _workStruc.GraphTitleLinesId; }
            set
            {
                _workStruc.GraphTitleLinesId = value;
                OnPropertyChanged("GraphTitleLinesId");
            }
        }
        /// <summary>
        /// Also raises TitleLabel so bound label text is re-read, although the label itself is
        /// derived from TitleId and TitleCategory, not from this value.
        /// </summary>
        public int GraphTitleId
        {
            get { return _workStruc.GraphTitleId; }
            set
            {
                _workStruc.GraphTitleId = value;
                OnPropertyChanged("GraphTitleId");
                OnPropertyChanged("TitleLabel");
            }
        }
        /// <summary>
        /// Raises TitleLabel too, because the category decides which lookup GetLabelstring uses for
        /// the same TitleId.
        /// </summary>
        public int TitleCategory
        {
            get { return _workStruc.TitleCategory; }
            set
            {
                _workStruc.TitleCategory = value;
                OnPropertyChanged("TitleCategory");
                OnPropertyChanged("TitleLabel");
            }
        }
        /// <summary>
        /// Raises only its own notification. IsFreeText, TitleLabelFlagDisplay and TitleLabel
        /// depend on this value but are not notified here, so TitleChanged can be used to refresh
        /// every binding after a change.
        /// </summary>
        public int TitleId
        {
            get { return _workStruc.TitleId; }
            set
            {
                _workStruc.TitleId = value;
                OnPropertyChanged("TitleId");
            }
        }
        /// <summary>
        /// True when the title id equals FreeTextId (20): TitleId 20 gives true and TitleId 19
        /// gives false.
        /// </summary>
        public bool IsFreeText
        {
            get
            {
                return TitleId == FreeTextId;
            }
        }
        /// <summary>
        /// Raises TitleLabelFlagDisplay as well, since that text is computed from this flag.
        /// </summary>
        public bool TitleLabelFlag
        {
            get { return _workStruc.TitleLabelFlag; }
            set
            {
                _workStruc.TitleLabelFlag = value;
                OnPropertyChanged("TitleLabelFlag");
                OnPropertyChanged("TitleLabelFlagDisplay");
            }
        }
        /// <summary>
        /// Free text titles always show NoLabel regardless of the flag. TitleLabelFlag true with
        /// TitleId 20 gives NoLabel, while the same flag with TitleId 1 gives ShowLabel.
        /// </summary>
        public string TitleLabelFlagDisplay
        {
            get
            {
                if ((!_workStruc.TitleLabelFlag) || IsFreeText)
                {
                    return UIResources.NoLabel;
                }
                return UIResources.ShowLabel;
            }
        }
        /// <summary>
        /// Byte stored as given, with no range check or validation.
        /// </summary>
        public byte TitleLocation
        {
            get { return _workStruc.TitleLocation; }
            set
            {
                _workStruc.TitleLocation = value;
                OnPropertyChanged("TitleLocation");
            }
        }
        /// <summary>
        /// The value is stored before ValidateTitleOrder runs so the check sees the new order.
        /// Validation is told not to raise the field notification because this setter raises
        /// TitleOrder itself right afterwards.
        /// </summary>
        public byte TitleOrder
        {
            get { return _workStruc.TitleOrder; }
            set
            {
                _workStruc.TitleOrder = value;
                ValidateTitleOrder(false);
                OnPropertyChanged("TitleOrder");
            }
        }

        /// <summary>
        /// Flags orders of 6 and above (up to 255 for a byte) by adding a TitleOrder entry to the
        /// error dictionary, and clears that entry for 0 through 5. Example: TitleOrder 6 records
        /// the message and sets the record error. A later TitleOrder 2 removes the entry, and if no
        /// other field has an error the record error is cleared too. Its bound differs from the
        /// public indexer, which also rejects 0.
        /// </summary>
        private void ValidateTitleOrder(bool raiseNotification)
        {
            string errorMessage = null;
            if (_workStruc.TitleOrder >= 6)
            {
                errorMessage = "Too many titles on this side";
            }

            // A null message means remove. SetFieldDataError still raises a full refresh when the
            // record-level error changes, even with raiseNotification false.
            SetFieldDataError("TitleOrder", errorMessage, raiseNotification);
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Declared with new, so it hides any inherited member of the same name instead of
        /// overriding it. It raises TitleLabel and then an empty property name, which by the
        /// INotifyPropertyChanged convention tells bindings that every property may have changed;
        /// the cached label is not reset.
        /// </summary>
        public new void TitleChanged()
        {
            OnPropertyChanged("TitleLabel");
            OnPropertyChanged(string.Empty);
        }
        #endregion
        #region Conversion Methods
        /// <summary>
        /// Takes the given record as the instance's state without raising any notification; a null
        /// record throws InvalidOperationException.
        /// </summary>
        public static explicit operator GraphTitleLinesCl(GraphTitleLinesStruc x)
        {
            if (x == null)
            {
                throw (new InvalidOperationException());
            }
            return new GraphTitleLinesCl() { _workStruc = x };
        }
        /// <summary>
        /// Hands back the wrapped record with every edit made through the properties; a null view
        /// model throws InvalidOperationException instead of yielding a default.
        /// </summary>
        public static explicit operator GraphTitleLinesStruc(GraphTitleLinesCl x)
        {
            if (x == null)
            {
                throw (new InvalidOperationException());
            }
            return x._workStruc;
        }
        /// <summary>
        /// Builds a new title line for insertion from a picked TitleLineCl. The initializer runs in
        /// written order, so _workStruc is created with Status Insert first and the setters after
        /// it write into that record. TitleId takes the ID code for IDCodes and the token
        /// otherwise: IdCodeId 12, TokenId 0 with IDCodes gives TitleId 12, while IdCodeId 0,
        /// TokenId 5 with another category gives TitleId 5. CorpIdCodeId is always IdCodeId, the
        /// label flag starts on, and TitleOrder and TitleLocation are not set here.
        /// </summary>
        public static explicit operator GraphTitleLinesCl(TitleLineCl x)
        {
            if (x == null)
            {
                throw (new InvalidOperationException());
            }
            return new GraphTitleLinesCl()
            {
                _workStruc = new GraphTitleLinesStruc()
                {
                    Status = RecordStatus.Insert
                },
                CorpIdCodeId = x.IdCodeId,
                TitleCategory = (int)x.CategoryId,
                TitleLabelFlag = true,
                TitleId = x.CategoryId == TitlesCategoryEnum.IDCodes ? x.IdCodeId : x.TokenId
            };
        }
        #endregion
        #region Supporting Methods
        /// <summary>
        /// Resolves the label for a title id and category; a titleId of 0 or below yields an empty
        /// string without any lookup. For IDCodes the id is treated as a CorpIdCodeId and searched
        /// in the active graph's codes. Otherwise it is a title code passed to GetRegularLabel,
        /// whose group outputs and return value are discarded.
        /// </summary>
        private void GetLabelstring(int titleId, TitlesCategoryEnum categoryId, out string titleLabel)
        {
            titleLabel = string.Empty;
            if (titleId <= 0)
            {
                return;
            }
            if (categoryId == TitlesCategoryEnum.IDCodes)
            {
                GetIdCodeLabel(titleId, out titleLabel);
            }
            else
            {
                TitleGrpEnum groupId;
                string msg;
                GetRegularLabel(titleId, out titleLabel, out msg, out groupId);
            }
        }
        /// <summary>
        /// Looks up the label of one ID code for the active graph, using graph id 0 when no graph
        /// is active. It returns true with the CorpIdCodeLabel of the first entry whose
        /// CorpIdCodeId matches. It returns false with an empty label when nothing matches or when
        /// anything inside the try block throws, since the empty catch swallows the exception.
        /// </summary>
        private static bool GetIdCodeLabel(int corpIdCodeId, out string idCodeLabel)
        {
            // Set before the try so the out value is assigned on every exit path, including the
            // swallowed exception.
            idCodeLabel = string.Empty;

            try
            {
                int graphId = 0;
                if (GraphManager.ActiveGraph != null)
                {
                    graphId = GraphManager.ActiveGraph.GraphId;
                }

                // CurrentCaseData is used without a null check; if it is null, the resulting
                // exception ends in the empty catch and the method returns false.
                phdBaseListCl<CaseIdCodeEntryStruc> idCodes = GraphManager.CurrentCaseData.GetTitlesIdCodes(graphId);

                // Any confirms a match before First, which would otherwise throw on no match; with
                // duplicate ids the first entry in list order wins.
                if (idCodes.Any(x => x.CorpIdCodeId == corpIdCodeId))
                {
                    CaseIdCodeEntryStruc foo = idCodes.First(x => x.CorpIdCodeId == corpIdCodeId);
                    idCodeLabel = foo.CorpIdCodeLabel;
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Maps a numeric title code to its localized label text and a title group, then the group
        /// to its localized name, returning true when a group name was produced. Codes with a
        /// literal case (7 to 14, 21 to 24, 31 to 34, 37, 44 to 47) return false at once with both
        /// strings empty and the group left as GenInfo. A code matching no case leaves titleStr
        /// empty but still reaches the group switch with GenInfo, so it returns true with the
        /// general info group name.
        /// </summary>
        public static bool GetRegularLabel(int titleCode, out string titleStr, out string groupStr, out TitleGrpEnum groupId)
        {
            // Cleared only by the default branch of the group switch.
            bool showGroupStr = true;
            titleStr = string.Empty;
            groupStr = string.Empty;
            // GenInfo is the fallback group for codes that match no case.
            groupId = TitleGrpEnum.GenInfo;

            // Each enum-based case sets a label resource and one of four groups: GenInfo,
            // Projection, Economics or Reserves.
            switch (titleCode)
            {
                case (int)GraphTitleCodeEnum.CaseName:     // Case Name
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelCaseName;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case (int)GraphTitleCodeEnum.OperatorName:     // Operator
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelOperator;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case (int)GraphTitleCodeEnum.CountyState:     // County,State
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelCountyState;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case (int)GraphTitleCodeEnum.CaseMajorPhaseProductName:     // Case Major Phase
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelCaseMajorPhase;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                // Unlike the case major phase entry above it, this code belongs to the Projection
                // group.
                case (int)GraphTitleCodeEnum.MajorPhaseProduct:     // Projection Major Phase
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelMajorPhase;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.FieldName:     // Field
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelField;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case (int)GraphTitleCodeEnum.ReservoirName:     // Reservoir
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelReservoir;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                // This and the following literal codes through 14 end the method with false, empty
                // strings and no group name.
                case 7:     // Key Group  - feature removed
                    return false;
                case 8:     //KG-SOPStr  - feature removed
                    return false;
                case 9:     //KG-EOPStr  - feature removed
                    return false;
                case 10:     // Btch Start Date  - feature removed
                    return false;
                case 11:     // Batch Recalc Dt  - feature removed
                    return false;
                case 12:    // coretitle2  - feature removed
                    return false;
                case 13:     // coretitle3  - feature removed
                    return false;
                case 14:     // coretitle4  - feature removed
                    return false;
                case (int)GraphTitleCodeEnum.RsvClass:    // Case Class
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelClass;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case (int)GraphTitleCodeEnum.PDPCat:    // Case Category
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelCategory;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case (int)GraphTitleCodeEnum.WellName:    // WellCount
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelWell;
                    groupId = TitleGrpEnum.GenInfo;
                    break;

                case (int)GraphTitleCodeEnum.PrintDate:    // PrintDate
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelPrintDate;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case (int)GraphTitleCodeEnum.ProjectDescr:    // Project Description
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelProjectDescr;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                // Uses the class constant so this case stays in step with IsFreeText and
                // TitleLabelFlagDisplay.
                case GraphTitleLinesCl.FreeTextId:    // FreeText
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelFreeText;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                // Codes 21 to 24 return false in the same way as 7 to 14.
                case 21:    // Fluid Rules
                    return false;
                case 22:    // VolDistribution
                    return false;
                case 23:    // CaseDefSet
                    return false;
                case 24:    // PriceProjSet
                    return false;
                case (int)GraphTitleCodeEnum.WorkingInterest:    // Working Interest
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelWorkingInterest;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case (int)GraphTitleCodeEnum.RevenueInterest:    // Revenue Interest
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelRevenueInterest;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                // Grouped under Projection, although it sits among general info and economics
                // codes.
                case (int)GraphTitleCodeEnum.QualifierName:    // PerfProj Method
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelQualifier;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.DiscValue:    // Disc Value(money)
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelDiscValue;
                    groupId = TitleGrpEnum.Economics;
                    break;
                case (int)GraphTitleCodeEnum.NonDiscValue:    // NonDisc Val(money)
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelNonDiscValue;
                    groupId = TitleGrpEnum.Economics;
                    break;
                case (int)GraphTitleCodeEnum.DiscountRate:    // Disc Rate
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelDiscRate;
                    groupId = TitleGrpEnum.Economics;
                    break;
                // Codes 31 to 34, and 37 and 44 to 47 further down, also exit with false and empty
                // strings.
                case 31:    // WP Yr Bsis
                    return false;
                case 32:    // AFE
                    return false;
                case 33:    // Pricing Case Rule
                    return false;
                case 34:    // Expense Base
                    return false;
                // Reads the TitleLabelRsvClassCat resource and is grouped with Reserves, whereas
                // the RsvClass and PDPCat codes are GenInfo.
                case (int)GraphTitleCodeEnum.ProductionCategory:    // projection class
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelRsvClassCat;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.WellType:    // well type
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelWellType;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case 37:    // coretitle5
                    return false;
                case (int)GraphTitleCodeEnum.TotalDepth:     // total depth
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelTotalDepth;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case (int)GraphTitleCodeEnum.CaseType:    // Case Type
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelCaseType;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case (int)GraphTitleCodeEnum.InternalRateOfReturn:    // IRR
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelIROR;
                    groupId = TitleGrpEnum.Economics;
                    break;
                case (int)GraphTitleCodeEnum.DiscountedROI:    // ROI
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelROI;
                    groupId = TitleGrpEnum.Economics;
                    break;
                case (int)GraphTitleCodeEnum.UndiscountedROI:    // ROIND
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelROIND;
                    groupId = TitleGrpEnum.Economics;
                    break;
                case (int)GraphTitleCodeEnum.YearsToPayout:    // Years to Payout
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelYearsToPayout;
                    groupId = TitleGrpEnum.Economics;
                    break;
                // These four literal codes share the same trailing comment, and all of them return
                // false.
                case 44:    // Orig Price Deck
                    return false;
                case 45:    // Orig Price Deck
                    return false;
                case 46:    // Orig Price Deck
                    return false;
                case 47:    // Orig Price Deck
                    return false;
                case (int)GraphTitleCodeEnum.LifeRemYears:    // Economic Life
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelEcoLifeRem;
                    groupId = TitleGrpEnum.Economics;
                    break;
                case (int)GraphTitleCodeEnum.MajPhaseSOP:     // SOP
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelSOP;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.MajPhaseEOP:     // EOP
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelEOP;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.County:   // county
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelCounty;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case (int)GraphTitleCodeEnum.State:   // state
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelState;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case (int)GraphTitleCodeEnum.Country:   // country
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelCountry;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case (int)GraphTitleCodeEnum.Location:   // location
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelLocation;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case (int)GraphTitleCodeEnum.GasGatherer:   // gas gather
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelGasGather;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case (int)GraphTitleCodeEnum.OilGatherer:   // oil gather
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelOilGather;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case (int)GraphTitleCodeEnum.DataSource:   // data source
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelDataSource;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                // Shares its trailing comment with LifeRemYears but reads the total-life resource
                // instead of the remaining-life one.
                case (int)GraphTitleCodeEnum.LifeTotalYears:    // Economic Life
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelEcoLifeTot;
                    groupId = TitleGrpEnum.Economics;
                    break;
                // RESERVES
                case (int)GraphTitleCodeEnum.GasEcoEUR:    // GAS ECOEUR
                    // Reserve quantities for gas, NGL and oil use resource names equal to their
                    // enum names and all fall in Reserves.
                    titleStr = PRIVARA.Graphics.Properties.Resources.GasEcoEUR;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.GasFirstProdDate:    // GAS FIRST PROD
                    titleStr = PRIVARA.Graphics.Properties.Resources.GasFirstProdDate;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.GasRemReserves:    // GAS REMRES
                    titleStr = PRIVARA.Graphics.Properties.Resources.GasRemReserves;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.GasTechEUR:    // GAS TECHEUR
                    titleStr = PRIVARA.Graphics.Properties.Resources.GasTechEUR;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.NGLEcoEUR:    // NGL ECOEUR
                    titleStr = PRIVARA.Graphics.Properties.Resources.NGLEcoEUR;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.NGLFirstProdDate:    // NGL FIRST PROD
                    titleStr = PRIVARA.Graphics.Properties.Resources.NGLFirstProdDate;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.NGLRemReserves:    // NGL REM
                    titleStr = PRIVARA.Graphics.Properties.Resources.NGLRemReserves;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.NGLTechEUR:    // NGL TECHEUR
                    titleStr = PRIVARA.Graphics.Properties.Resources.NGLTechEUR;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.OilEcoEUR:    // OIL ECOEUR
                    titleStr = PRIVARA.Graphics.Properties.Resources.OilEcoEUR;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.OilFirstProdDate:    // OIL FIRST PROD
                    titleStr = PRIVARA.Graphics.Properties.Resources.OilFirstProdDate;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.OilRemReserves:    // OIL REM
                    titleStr = PRIVARA.Graphics.Properties.Resources.OilRemReserves;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.OilTechEUR:    // OIL TECHEUR
                    titleStr = PRIVARA.Graphics.Properties.Resources.OilTechEUR;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                // projection
                case (int)GraphTitleCodeEnum.GasRptDateDecline:    // GAS DECLINE
                    // Report-date decline, Qi and B factor codes for each fluid all map to
                    // Projection.
                    titleStr = PRIVARA.Graphics.Properties.Resources.GasRptDateDecline;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.GasRptDateQi:    // GAS QI
                    titleStr = PRIVARA.Graphics.Properties.Resources.GasRptDateQi;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.GasRptDateBFactor:    // GAS B
                    titleStr = PRIVARA.Graphics.Properties.Resources.GasRptDateBFactor;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.OilRptDateDecline:    // OIL DECLINE
                    titleStr = PRIVARA.Graphics.Properties.Resources.OilRptDateDecline;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.OilRptDateQi:    // OIL QI
                    titleStr = PRIVARA.Graphics.Properties.Resources.OilRptDateQi;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.OilRptDateBFactor:    // OIL B
                    titleStr = PRIVARA.Graphics.Properties.Resources.OilRptDateBFactor;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.NGLRptDateDecline:    // NGL DECLINE
                    titleStr = PRIVARA.Graphics.Properties.Resources.NGLRptDateDecline;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.NGLRptDateQi:    // NGL QI
                    titleStr = PRIVARA.Graphics.Properties.Resources.NGLRptDateQi;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.NGLRptDateBFactor:    // NGL B
                    titleStr = PRIVARA.Graphics.Properties.Resources.NGLRptDateBFactor;
                    groupId = TitleGrpEnum.Projection;
                    break;
                // ECLDate is the only Economics code in this run of fluid codes.
                case (int)GraphTitleCodeEnum.ECLDate:    // eco date
                    titleStr = PRIVARA.Graphics.Properties.Resources.TitleLabelEclDate;
                    groupId = TitleGrpEnum.Economics;
                    break;
                // Historical cumulative values for all four fluids go to Reserves, while the water
                // decline, Qi and B factor codes after them go to Projection.
                case (int)GraphTitleCodeEnum.GasHistCum:    // GAS HISTCUM
                    titleStr = PRIVARA.Graphics.Properties.Resources.GasHistCum;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.OilHistCum:    // OIL HISTCUM
                    titleStr = PRIVARA.Graphics.Properties.Resources.OilHistCum;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.NGLHistCum:    // NGL HISTCUM
                    titleStr = PRIVARA.Graphics.Properties.Resources.NGLHistCum;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.WaterHistCum:    // WATER HISTCUM
                    titleStr = PRIVARA.Graphics.Properties.Resources.WaterHistCum;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.WaterRptDateBFactor:    // WATER B
                    titleStr = PRIVARA.Graphics.Properties.Resources.WaterRptDateBFactor;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.WaterRptDateDecline:    // WATER DECLINE
                    titleStr = PRIVARA.Graphics.Properties.Resources.WaterRptDateDecline;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.WaterRptDateQi:    // WATER QI
                    titleStr = PRIVARA.Graphics.Properties.Resources.WaterRptDateQi;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.WaterEcoEUR:    // WATER ECO TOTAL
                    titleStr = PRIVARA.Graphics.Properties.Resources.WaterEcoEUR;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.WaterFirstProdDate:    // WATER INITIAL
                    titleStr = PRIVARA.Graphics.Properties.Resources.WaterFirstProdDate;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.WaterRemReserves:    // WATER REMAIN
                    titleStr = PRIVARA.Graphics.Properties.Resources.WaterRemReserves;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.WaterTechEUR:    // WATER TECH EUR
                    titleStr = PRIVARA.Graphics.Properties.Resources.WaterTechEUR;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                // LeaseNRI is GenInfo, unlike the reserve dates around it.
                case (int)GraphTitleCodeEnum.LeaseNRI:    // LEASE NET RI
                    titleStr = PRIVARA.Graphics.Properties.Resources.LeaseNRI;
                    groupId = TitleGrpEnum.GenInfo;
                    break;
                case (int)GraphTitleCodeEnum.MajFirstProdDate:    // Major Production Start
                    titleStr = PRIVARA.Graphics.Properties.Resources.MajFirstProdDate;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.OilHistEndDate:    // Oil Last Production Date
                    titleStr = PRIVARA.Graphics.Properties.Resources.OilHistEndDate;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.GasHistEndDate:    // Gas Last Production Date
                    titleStr = PRIVARA.Graphics.Properties.Resources.GasHistEndDate;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.NGLHistEndDate:    // NGL Last Production Date
                    titleStr = PRIVARA.Graphics.Properties.Resources.NGLHistEndDate;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.WaterHistEndDate:    // Water Last Production Date
                    titleStr = PRIVARA.Graphics.Properties.Resources.WaterHistEndDate;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                // Initial B factor, decline, Qi and forecast method codes for every fluid are
                // Projection. Resource names match the enum names except for the forecast method
                // codes, which use InitForecastMethod.
                case (int)GraphTitleCodeEnum.OilInitialBFactor:    // oil initial b-factor
                    titleStr = PRIVARA.Graphics.Properties.Resources.OilInitialBFactor;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.GasInitialBFactor:    // gas initial b-factor
                    titleStr = PRIVARA.Graphics.Properties.Resources.GasInitialBFactor;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.NGLInitialBFactor:    // ngl initial b-factor
                    titleStr = PRIVARA.Graphics.Properties.Resources.NGLInitialBFactor;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.WaterInitialBFactor:    // water initial b-factor
                    titleStr = PRIVARA.Graphics.Properties.Resources.WaterInitialBFactor;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.OilInitialDecline:    // oil initial decline
                    titleStr = PRIVARA.Graphics.Properties.Resources.OilInitialDecline;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.GasInitialDecline:    // gas initial decline
                    titleStr = PRIVARA.Graphics.Properties.Resources.GasInitialDecline;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.NGLInitialDecline:    // ngl initial decline
                    titleStr = PRIVARA.Graphics.Properties.Resources.NGLInitialDecline;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.WaterInitialDecline:    // water initial decline
                    titleStr = PRIVARA.Graphics.Properties.Resources.WaterInitialDecline;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.OilInitialQi:    // oil initial qi
                    titleStr = PRIVARA.Graphics.Properties.Resources.OilInitialQi;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.GasInitialQi:    // gas initial qi
                    titleStr = PRIVARA.Graphics.Properties.Resources.GasInitialQi;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.NGLInitialQi:    // ngl initial qi
                    titleStr = PRIVARA.Graphics.Properties.Resources.NGLInitialQi;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.WaterInitialQi:    // water initial qi
                    titleStr = PRIVARA.Graphics.Properties.Resources.WaterInitialQi;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.OilInitialForecastMethod:    // oil init method
                    titleStr = PRIVARA.Graphics.Properties.Resources.OilInitForecastMethod;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.GasInitialForecastMethod:    // gas init method
                    titleStr = PRIVARA.Graphics.Properties.Resources.GasInitForecastMethod;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.NGLInitialForecastMethod:    // ngl init method
                    titleStr = PRIVARA.Graphics.Properties.Resources.NGLInitForecastMethod;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.WaterInitialForecastMethod:    // water init method
                    titleStr = PRIVARA.Graphics.Properties.Resources.WaterInitForecastMethod;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.OilRptDateForecastMethod:    // oil method
                    titleStr = PRIVARA.Graphics.Properties.Resources.OilRptDateForecastMethod;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.GasRptDateForecastMethod:    // gas method
                    titleStr = PRIVARA.Graphics.Properties.Resources.GasRptDateForecastMethod;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.NGLRptDateForecastMethod:    // ngl method
                    titleStr = PRIVARA.Graphics.Properties.Resources.NGLRptDateForecastMethod;
                    groupId = TitleGrpEnum.Projection;
                    break;
                case (int)GraphTitleCodeEnum.WaterRptDateForecastMethod:    // water method
                    titleStr = PRIVARA.Graphics.Properties.Resources.WaterRptDateForecastMethod;
                    groupId = TitleGrpEnum.Projection;
                    break;
                // Report-date cumulative values return to the Reserves group.
                case (int)GraphTitleCodeEnum.OilRptDateCum:    // oil cum
                    titleStr = PRIVARA.Graphics.Properties.Resources.OilRptDateCum;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.GasRptDateCum:    // gas cum
                    titleStr = PRIVARA.Graphics.Properties.Resources.GasRptDateCum;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.NGLRptDateCum:    // ngl cum
                    titleStr = PRIVARA.Graphics.Properties.Resources.NGLRptDateCum;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.WaterRptDateCum:    // water cum
                    titleStr = PRIVARA.Graphics.Properties.Resources.WaterRptDateCum;
                    groupId = TitleGrpEnum.Reserves;
                    break;
                case (int)GraphTitleCodeEnum.MajorPhaseVariance:    // Major Phase Variance
                    titleStr = PRIVARA.Graphics.Properties.Resources.MajorPhaseVariance;
                    groupId = TitleGrpEnum.Reserves;
                    break;
            }

            // Translates the chosen group into its localized name; a group with no case here
            // leaves groupStr empty and makes the method return false.
            switch (groupId)
            {
                case TitleGrpEnum.Economics:
                    groupStr = PRIVARA.Graphics.Properties.Resources.TitleLabelGroupEconomics;
                    break;
                case TitleGrpEnum.Fluids:
                    groupStr = PRIVARA.Graphics.Properties.Resources.TitleLabelGroupFluids;
                    break;
                case TitleGrpEnum.GenInfo:
                    groupStr = PRIVARA.Graphics.Properties.Resources.TitleLabelGroupGeneral_Info;
                    break;
                case TitleGrpEnum.IdCodes:
                    groupStr = PRIVARA.Graphics.Properties.Resources.TitleLabelGroupIdCodes;
                    break;
                case TitleGrpEnum.Projection:
                    groupStr = PRIVARA.Graphics.Properties.Resources.TitleLabelGroupProjection;
                    break;
                case TitleGrpEnum.Reserves:
                    groupStr = PRIVARA.Graphics.Properties.Resources.TitleLabelGroupReserves;
                    break;
                case TitleGrpEnum.Volumetrics:
                    groupStr = PRIVARA.Graphics.Properties.Resources.TitleLabelGroupVolumetrics;
                    break;
                default:
                    showGroupStr = false;
                    break;
            }
            return showGroupStr;
        }
        #endregion

        /// <summary>
        /// The struct wrapped/ encapsultated by this view model.
        /// </summary>
        private GraphTitleLinesStruc _workStruc;
        /// <summary>
        /// Title code for free text entries, shared by IsFreeText and the matching case in
        /// GetRegularLabel, so changing it changes both.
        /// </summary>
        public const int FreeTextId = 20;

        #region Data Error Processing
        // Supports custom validation through IDataErrorInfo
        private readonly Dictionary<string, string> _dataErrors = new Dictionary<string, string>();
        /// <summary>
        /// Cache behind TitleLabel; null or empty means the label has not been resolved yet.
        /// </summary>
        private string _titleLabel;
        /// <summary>
        /// Record-level error message: the last non-empty field error that was set, or null once
        /// every field error has been removed.
        /// </summary>
        private string _dataError;

        /// <summary>
        /// The public Error always returns an empty string; callers going through IDataErrorInfo
        /// get the explicit member below, which returns _dataError.
        /// </summary>
        public string Error
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Reached only through a GraphTitleLinesCl reference, since IDataErrorInfo callers get the
        /// explicit indexer that reads _dataErrors. It computes its result on each call without the
        /// stored errors. TitleOrder 0, or 6 and up, gives the message; 1 to 5 gives an empty
        /// string, as does any other column name.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;

                if (columnName == "TitleOrder")
                {
                    if ((TitleOrder <= 0) || (TitleOrder > 5))
                    {
                        result = "Only 3 titles are allowed per side";
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Number of fields with a stored error, not counting a record-level message.
        /// </summary>
        public int GetErrorCount()
        {
            return this._dataErrors.Count;
        }
        /// <summary>
        /// True when columnName has an entry in _dataErrors; the ref argument is only read.
        /// </summary>
        public bool HasError(ref string columnName)
        {
            return _dataErrors.ContainsKey(columnName);
        }
        #region IDataErrorInfo Members
        /// <summary>
        /// Returns null, not an empty string, for a field without an entry, because TryGetValue
        /// leaves the out value at its default.
        /// </summary>
        public string GetFieldDataError(string fieldName)
        {
            _dataErrors.TryGetValue(fieldName, out string error);
            return error;
        }
        public string GetRecordDataError()
        {
            return _dataError;
        }
        /// <summary>
        /// True when a record-level message is non-empty or at least one field has an entry.
        /// </summary>
        public bool HasDataError()
        {
            return (!string.IsNullOrEmpty(_dataError)) || ((_dataErrors != null) && (_dataErrors.Count > 0));
        }

        /// <summary>
        /// A null or empty error removes the field's entry (nothing happens if it is absent) and,
        /// once no entries remain, clears the record error. A non-empty error stores or replaces
        /// the entry and becomes the record error. The record error is always updated with
        /// notification on, so raiseNotification only controls the extra notification for
        /// fieldName. Example: set A to x, then B to y, then clear B; A still holds x and the
        /// record error stays y until A is also cleared.
        /// </summary>
        public void SetFieldDataError(string fieldName, string error, bool raiseNotification)
        {
            if (string.IsNullOrEmpty(error))
            {
                _dataErrors.Remove(fieldName);
                // Clearing one field while others still have errors leaves the record error
                // unchanged.
                if (_dataErrors.Count == 0)
                {
                    SetRecordDataError(null, true);
                }
            }
            else
            {
                _dataErrors[fieldName] = error;
                SetRecordDataError(error, true);
            }
            if (raiseNotification)
            {
                OnPropertyChanged(fieldName);
            }
        }
        /// <summary>
        /// Changes and notifies only when the message differs, so setting the same error again
        /// raises nothing. The empty property name asks bindings to refresh every property.
        /// </summary>
        public void SetRecordDataError(string error, bool raiseNotification)
        {
            if (_dataError != error)
            {
                _dataError = error;
                if (raiseNotification)
                {
                    OnPropertyChanged("");
                }
            }
        }

        #region private proxy members for.

        /// <summary>
        /// Get any validation error for the object as a whole.
        /// Typically the object's implementation of IDataErrorInfo would return 
        /// its value when requested. 
        /// </summary>
        string IDataErrorInfo.Error
        {
            // Null when no record error is set.
            get { return this._dataError; }
        }

        /// <summary>
        /// See IDataErrorInfo.this
        /// </summary>
        string IDataErrorInfo.this[string fieldName]
        {
            // Delegates to GetFieldDataError, so interface callers see the errors stored through
            // SetFieldDataError, such as the TitleOrder entry from ValidateTitleOrder, and null
            // for every other field.
            get { return this.GetFieldDataError(fieldName); }
        }
        #endregion
        #endregion
        #endregion
    }
}
