/*
 * Declares the enums and the one delegate used by the case-list code: filter comparison and
 * conjunction operators, sort directions, join types, filter source kinds, and sets of integer
 * positions. Many members carry explicit values and others count on from the member before them.
 * Inserting or reordering a member therefore changes the numbers that every later implicit member
 * receives.
 */
namespace PRIVARA.PhdSql.CaseList {

  public enum economicTabelId{ 
    EconomicTableId = 30,
    EclTableId = 31,
  }

  public enum SortFilter { Both = 0, Sort = 1, Filter = 2 }
  /// <summary>
  /// Implicit members count on from the last explicit one: NotEqual is 1 through is_not at 11,
  /// Is_Before is 19 and Is_On 20. The values 12, 13, 15, 17 and 21 are not assigned.
  /// </summary>
  public enum CompareOperatorEnum { Node = -1, Equal = 0, NotEqual, GreaterThan, LessThan,
                                    GreaterEqual, LessEqual, contains, notContains, beginsWith,
                                    endsWith, is_, is_not, isEmpty = 14, NoValueEntered = 16,
                                    Is_After = 18, Is_Before, Is_On, Is_On_or_After = 22, 
                                    Is_On_or_Before = 23, dateIsEmpty = 24, dateIsNotEmpty = 25}
  public enum FilterConjEnum { None = 0, And = 1, Or = 2 }
  public enum JoinTypes { Inner = 0, leftOuter = 1, rightOuter = 2 }
  public enum PhdSortDirEnum { None = 0, Asc = 1, Desc = 2 }
  /// <summary>
  /// Every member is set explicitly, from 0 for c_ListSortOrderId up to 12 for protection.
  /// </summary>
  internal enum SortOrderPos { c_ListSortOrderId = 0, groupLabel = 1, label = 2, description = 3, spLabel = 4, totalThreshold = 5, subTotalThreshold = 6, 
                                allowSortChange = 7, doNotDelete = 8, headersOn = 9, userId = 10, noSubTotals = 11, protection = 12}
  internal enum SortParametersPos { c_ListParametersId = 0, c_ListSortFieldsId = 1, paramLabel = 2, paramType = 3}
  /// <summary>
  /// Only the first member is set; the rest count up by one, so sortDir is 6, canGroup is 19 and
  /// specialCase is 20.
  /// </summary>
  internal enum SortFieldPos { c_ListSortFieldsId = 0, c_ListSortOrderId, c_ListColumnsId, columnLabel, idCodeId, 
                                sequence, sortDir, level, totals, place, 
                                groupField, doNotDelete, actualListTablesId, actualColumnType, actualSelectColumn,
                                actualSortColumn, joinClause, selectTableAlias, sortTableAlias, canGroup, specialCase}
  internal enum SubTotalPos { c_ListSubTotalId = 0, c_ListSortFieldsId = 1, sequence = 2, c_ListColumnsId = 3, label = 4}
  public enum C_ListColumnGroupsPos { c_ListColumnGroupsId = 0, displayLabel = 1, label = 2, description = 3 }
  /// <summary>
  /// After the two explicit members the count continues, so label is 2 and columnType is 9.
  /// </summary>
  public enum C_ListColumnsPos { c_ListColumnsId = 0, c_ListColumnGroupsId = 1, label, titleColumn, sortColumn, 
                                 filterColumn, c_ListTablesId, columnLabel, columnAlias, columnType }
  /// <summary>
  /// Members run from 0 to 9, ending with joinType.
  /// </summary>
  public enum JoinPos { c_ListJoinsId = 0, LeftC_ListTablesId, leftSchemaLabel, leftTableName, leftAlias,
                        Rightc_ListTablesId, rightSchemaLabel, rightTableName, rightAlias, joinType }
  /// <summary>
  /// Numbering starts at 10, right after JoinPos ends with joinType = 9, so fieldSequence is 11 and
  /// isField is 16.
  /// </summary>
  public enum joinnFldsPos { c_ListJoinFieldsId = 10, fieldSequence, fieldLeft, fieldOperator, fieldRight, sortOrFilter, isField }
  public enum FilterOperatorEnum{ Numeric = 0, String, Boolean, FilterType, 
                                  IdCodesString, IdCodesDate, IdCodesNumber, Dates, boolBookmarkOper }
  /// <summary>
  /// PhaseConfiguration is declared out of order with value 12, and 19 is left unused.
  /// FiscalModelQualifiers is derived from Convention as 29, so a new implicit member placed after
  /// Convention would also get 29.
  /// </summary>
  public enum FilterSourceEnum {
    None = -1,
    TextField = 0,
    NumberField = 1,
    UpdownNumberField = 2,
    DateField = 3,
    RsvClass = 4,
    RsvCategory = 5,
    CaseType = 6,
    WellType = 7,
    Boolean = 8,
    Percent = 9,
    MajorPhase = 10,
    MinorPhase = 11,
    IdCodeNumberField = 13,
    IdCodeDateField = 14,
    IdCodeStringField = 15,
    CaseGroupType = 16,
    ExcludeVolumns = 17,
    PhaseConfiguration = 12,
    Classification = 18,
    PriceQualifiers = 20,
    ExpenseQualifiers = 21,
    ProjectionQualifiers = 22,
    OwnershipQualifiers = 23,
    InvestmentQualifiers = 24,
    ShrinkageQualifiers = 25,
    CommercialStatus = 26,
    boolBookmarkOper = 27,
    Convention = 28,
    FiscalModelQualifiers = Convention + 1
  }
  public enum batchRptGroup { AllCases = 1, CurrentCase = 2}
  /// <summary>
  /// Unnumbered members, so All is 0 and Any is 1.
  /// </summary>
  public enum FilterTypeEnum { All, Any }
  internal enum AddGrandTotal { doNotAdd = 0, addToTop, addToBottom }
  public delegate void ReloadAfterEconomics();
  /// <summary>
  /// Starts at 5 rather than 0.
  /// </summary>
  public enum GlobalEditOperatorEnum { ApplyReplace = 5, StringCase = 6 }
  internal enum groupType { Titles = 0, Sorts = 1, Fitlers = 2, All = 3 }
  public enum SortFilterOperation { Add = 0, Modify = 1, Delete = 2, ModifyAndRename = 3 }
  /// <summary>
  /// Whether the scenarios of a multi-scenario report share one qualifier sequence.
  /// </summary>
  public enum QualifierForRptEnum { Equal = 0, Different = 1 }
}
