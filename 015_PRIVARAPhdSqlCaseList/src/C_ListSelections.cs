using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.CaseList
{

  /// <summary>
  /// Encapsulation class for the Case list selection lists.
  /// </summary>
  /// <remarks>
  /// This class will maintain a list of the Case list selection lists.
  /// Class frame work:
  /// 1 - A C# Singleton
  /// 2 - SQL: which retuns the a Select data structure
  /// 3 - relose resources
  /// </remarks>
  public class C_ListSelections
  {
    /// <summary>
    /// Encapuslates the C# singleton pattern.
    /// Refer to C# specfication for more details.
    /// </summary>
    private static readonly C_ListSelections instance = new C_ListSelections();

    /// <summary>Actual sql used to create the <see cref="C_ListOperStruc"/> object.</summary>
    private const string OperSqlCode = @"select lno.C_ListNumOperId, lno.Label, lno.ActualOper
        from metaData.Operators lno 
        where lno.TypeOper = @inTypeOf
        order by lno.C_ListNumOperId;";

    /// <summary>
    /// One data access object is used by every fill. The constructor fills share its open
    /// connection. FillSourceList opens and closes it per call.
    /// </summary>
    private IPhdAdo ado;
    private List<C_ListOperStruc> numericOper;
    private List<C_ListOperStruc> idCodeNumericOper;
    private List<C_ListOperStruc> idCodeDateOper;
    private List<C_ListOperStruc> idCodeStringOper;
    private List<C_ListOperStruc> stringOper;
    private List<C_ListOperStruc> dateOper;
    private List<C_ListOperStruc> filterTypes;
    private List<C_ListOperStruc> boolTypes;
    private List<C_ListOperStruc> bookMarkBoolTypes;
    private List<C_ListOperStruc> applyReplace;
    private List<C_ListOperStruc> stringCase;

    private List<C_ListOperStruc> classification;
    private List<C_ListOperStruc> rsvClass;
    private List<C_ListOperStruc> rsvCategory;
    private List<C_ListOperStruc> caseType;
    private List<C_ListOperStruc> wellType;
    private List<C_ListOperStruc> conventionsType;
    private List<C_ListOperStruc> commercialStatusType;

    private List<C_ListOperStruc> majorPhase;
    private List<C_ListOperStruc> minorPhase;
    private List<C_ListOperStruc> groupType;
    private List<C_ListOperStruc> phaseList;
    private List<C_ListOperStruc> excludedVolumns;
    private List<C_ListOperStruc> priceQualifiers;
    private List<C_ListOperStruc> expenseQualifiers;
    private List<C_ListOperStruc> projectionQualifiers;
    private List<C_ListOperStruc> ownershipQualifiers;
    private List<C_ListOperStruc> investmentQualifiers;
    private List<C_ListOperStruc> shrinkageQualifiers;
    private List<C_ListOperStruc> fiscalModelQualifiers;

    #region property list 
    /// <summary>
    /// Loads when the list is null or empty. After clearLists empties it, the next read queries the
    /// database again.
    /// </summary>
    public List<C_ListOperStruc> MajorPhaseList
    {
      get
      {
        if (majorPhase == null || majorPhase.Count <= 0)
          FillMajorPhase();

        return majorPhase;
      }
    }
    public List<C_ListOperStruc> MinorPhaseList
    {
      get
      {
        if (majorPhase == null || majorPhase.Count <= 0)
          FillMajorPhase();

        return majorPhase;
      }
    }

    /// <summary>
    /// Operator lists are filled once in the constructor and never reloaded. clearLists does not
    /// touch them.
    /// </summary>
    public List<C_ListOperStruc> FilterTypeList
    {
      get { return filterTypes; }
    }

    public List<C_ListOperStruc> NumericOperList
    {
      get { return numericOper; }
    }

    public List<C_ListOperStruc> IdCodeNumericOperList
    {
      get { return idCodeNumericOper; }
    }

    public List<C_ListOperStruc> IdCodeStringOperList
    {
      get { return idCodeStringOper; }
    }

    public List<C_ListOperStruc> IdCodeDateOperList
    {
      get { return idCodeDateOper; }
    }

    public List<C_ListOperStruc> StringOperList
    {
      get { return stringOper; }
    }
    public List<C_ListOperStruc> DateOperList
    {
      get { return dateOper; }
    }

    public List<C_ListOperStruc> BooleanOperList
    {
      get { return boolTypes; }
    }

    public List<C_ListOperStruc> BookmarkBooleanOperList
    {
      get { return bookMarkBoolTypes; }
    }

    public static C_ListSelections Instance
    {
      get { return instance; }
    }

    public List<C_ListOperStruc> ApplyReplace
    {
      get { return applyReplace; }
    }

    public List<C_ListOperStruc> StringCase
    {
      get { return stringCase; }
    }

    /// <summary>
    /// Empty or null triggers a reload, so a table with no rows is queried again on every access.
    /// </summary>
    internal List<C_ListOperStruc> ExcludedVolumesList
    {
      get
      {
        if (excludedVolumns == null || excludedVolumns.Count <= 0)
          FillExcludedVolumns();

        return excludedVolumns;
      }
    }
    internal List<C_ListOperStruc> PhaseConfigurationList
    {
      get
      {
        if (phaseList == null || phaseList.Count <= 0)
          FillPhaseConfiguration();

        return phaseList;
      }
    }

    /// <summary>
    /// the classification list
    /// </summary>
    internal List<C_ListOperStruc> Classification
    {
      get
      {
        if (classification == null || classification.Count <= 0)
          FillClassification();

        return classification;
      }
    }

    /// <summary>
    /// Gets the Rsv Class list.
    /// </summary>
    /// <value>The Rsv Class list.</value>
    internal List<C_ListOperStruc> RsvClass
    {
      get
      {
        if (rsvClass == null || rsvClass.Count <= 0)
          FillRsvClass();

        return rsvClass;
      }
    }

    /// <summary>
    /// Gets the Rsv Category list.
    /// </summary>
    /// <value>The Rsv Category list.</value>
    internal List<C_ListOperStruc> RsvCategory
    {
      get
      {
        if (rsvCategory == null || rsvCategory.Count <= 0)
          FillRsvCategory();

        return rsvCategory;
      }
    }

    /// <summary>
    /// the case type list
    /// </summary>
    internal List<C_ListOperStruc> CaseType
    {
      get
      {
        if (caseType == null)
          FillCaseType();

        return caseType;
      }
    }


    /// <summary>
    /// Gets the Group Type list
    /// </summary>
    internal List<C_ListOperStruc> GroupType
    {
      get
      {
        if (groupType == null)
          FillGroupType();

        return groupType;
      }
    }

    /// <summary>
    /// Gets the well type list
    /// </summary>
    internal List<C_ListOperStruc> WellType
    {
      get
      {
        if (wellType == null)
          FillWellType();

        return wellType;
      }
    }

    /// <summary>
    /// Get the conventions types list
    /// </summary>
    internal List<C_ListOperStruc> ConventionsType
    {
      get
      {
        if (conventionsType == null)
          FillConventionType();

        return conventionsType;
      }
    }
    /// <summary>
    /// Get the commercial Status Type list.
    /// </summary>
    internal List<C_ListOperStruc> CommercialStatusType
    {
      get
      {
        if (commercialStatusType == null)
          FillCommercialStatusType();

        return commercialStatusType;
      }
    }

    //Rev. 3.2.0.0
    /// <summary>
    /// The price qualifiers list.
    /// </summary>
    /// <value>The price qualifiers list.</value>
    internal List<C_ListOperStruc> PriceQualifiersList
    {
      get
      {
        if (priceQualifiers == null || priceQualifiers.Count <= 0)
          fillPriceQualifiers();

        return priceQualifiers;
      }
    }

    /// <summary>
    /// The expense qualifiers list.
    /// </summary>
    /// <value>The expense qualifiers list.</value>
    internal List<C_ListOperStruc> ExpenseQualifiersList
    {
      get
      {
        if (expenseQualifiers == null || expenseQualifiers.Count <= 0)
          fillExpenseQualifiers();

        return expenseQualifiers;
      }
    }

    /// <summary>
    /// The projection qualifiers list.
    /// </summary>
    /// <value>The projection qualifiers list.</value>
    internal List<C_ListOperStruc> ProjectionQualifiersList
    {
      get
      {
        if (projectionQualifiers == null || projectionQualifiers.Count <= 0)
          fillProjectionsQualifiers();

        return projectionQualifiers;
      }
    }

    /// <summary>
    /// The ownership qualifiers list.
    /// </summary>
    /// <value>The ownership qualifiers list.</value>
    internal List<C_ListOperStruc> OwnershipQualifiersList
    {
      get
      {
        if (ownershipQualifiers == null || ownershipQualifiers.Count <= 0)
          fillOwnershipQualifiers();

        return ownershipQualifiers;
      }
    }

    /// <summary>
    /// The investment qualifiers list.
    /// </summary>
    /// <value>The investment qualifiers list.</value>
    internal List<C_ListOperStruc> InvestmentQualifiersList
    {
      get
      {
        if (investmentQualifiers == null || investmentQualifiers.Count <= 0)
          fillInvestmentQualifiers();

        return investmentQualifiers;
      }
    }

    /// <summary>
    /// The shrinkage qualifiers list.
    /// </summary>
    /// <value>The shrinkage qualifiers list.</value>
    internal List<C_ListOperStruc> ShrinkageQualifiersList
    {
      get
      {
        if (shrinkageQualifiers == null || shrinkageQualifiers.Count <= 0)
          fillShrinkageQualifiers();

        return shrinkageQualifiers;
      }
    }

    /// <summary>
    /// The Fiscal model qualifiers list.
    /// </summary>
    /// <value>The Fiscal model qualifiers list.</value>
    internal List<C_ListOperStruc> FiscalModelQualifiersList
    {
      get
      {
        if (fiscalModelQualifiers == null || fiscalModelQualifiers.Count <= 0)
          fillFiscalModelQualifiers();

        return fiscalModelQualifiers;
      }
    }
    #endregion

    #region class constructor

    /// <summary>
    /// Constructor for <see cref="C_ListSelections"/>
    /// </summary>
    /// <exception cref="System.Exception">If there is any type of faiure.</exception>
    private C_ListSelections()
    {
      ado = CreateDal.phdSqlDalCl.CreatePhdSqlDal(true, "C_ListSelections");
      try
      {
        ado.openConnection();

        // fillNumericOper, fillStringOper, fillDateOper and fillFilterType also push their rows
        // into CaseListDictionary. Removing a call leaves that dictionary without those entries.
        fillNumericOper();

        fillIdCodeStringOper();
        fillIdCodeNumericOper();
        fillIdCodeDateOper();

        fillStringOper();
        fillFilterType();
        fillBooleanOper();
        fillBookmarkBooleanOper();
        fillApplyReplaceOper();
        fillStringCaseOper();
        fillDateOper();
      }
      catch (Exception e)
      {
        // Any failure inside a fill is wrapped a second time here. The fill's own message is kept
        // as the inner exception.
        throw new Exception("Unable to load the Case List Numeric Operators.", e);
      }
      finally
      {
        if (ado.State != System.Data.ConnectionState.Closed)
          ado.closeConnection();
      }
    }

    #endregion

    #region public methods

    /// <summary>
    /// Clears the lists program edit.
    /// </summary>
    /// <remarks>Program edit event, we have to refresh the list based upon user editing 
    /// a portion of the system.</remarks>
    public void clearLists()
    {
      if (majorPhase != null) majorPhase.Clear();
      if (minorPhase != null) minorPhase.Clear();
      if (excludedVolumns != null) excludedVolumns.Clear();
      if (phaseList != null) phaseList.Clear();
      if (classification != null) classification.Clear();
      if (rsvCategory != null) rsvCategory.Clear();
      if (rsvClass != null) rsvClass.Clear();
      if (projectionQualifiers != null) projectionQualifiers.Clear();
      if (expenseQualifiers != null) expenseQualifiers.Clear();
      if (ownershipQualifiers != null) ownershipQualifiers.Clear();
      if (priceQualifiers != null) priceQualifiers.Clear();
      if (investmentQualifiers != null) investmentQualifiers.Clear();
      if (shrinkageQualifiers != null) shrinkageQualifiers.Clear();
      if (fiscalModelQualifiers != null) fiscalModelQualifiers.Clear();
    }
    #endregion

    #region fills

    /// <summary>
    /// Fills <see cref="C_ListSelections.numericOper"/>.
    /// </summary>
    /// <exception cref="System.Exception">If any exception occures.</exception>
    private void fillNumericOper()
    {
      ado.clearParameters();
      ado.AddInputParameter<int>("inTypeOf", 0);

      string errMsg = "Unable to load the Case List Numeric Operators.";

      this.numericOper = fillOper(OperSqlCode, errMsg);
      //Load the numeric lists into the case list dictionary object.
      CaseListDictionary.FillNumericDict(numericOper);
    }

    /// <summary>
    /// Fills <see cref="C_ListSelections.idCodeStringOper"/>.
    /// </summary>
    /// <exception cref="System.Exception">If any exception occures.</exception>
    private void fillIdCodeStringOper()
    {
      string sqlCode = @"select lno.C_ListNumOperId, lno.Label, lno.ActualOper
        from metaData.Operators lno 
        where lno.TypeOper = @inTypeOf or lno.TypeOper = 2
        order by lno.C_ListNumOperId;";
      ado.clearParameters();
      ado.AddInputParameter<int>("inTypeOf", 1);

      string errMsg = "Unable to load the Case List Id Code String Operators.";

      this.idCodeStringOper = fillOper(sqlCode, errMsg);
    }

    /// <summary>
    /// Fills <see cref="C_ListSelections.idCodeNumericOper"/>.
    /// </summary>
    /// <exception cref="System.Exception">If any exception occures.</exception>
    private void fillIdCodeNumericOper()
    {
      string sqlCode = @"select lno.C_ListNumOperId, lno.Label, lno.ActualOper
        from metaData.Operators lno 
        where lno.TypeOper = @inTypeOf or lno.TypeOper = 4
        order by lno.C_ListNumOperId;";

      ado.clearParameters();
      ado.AddInputParameter<int>("inTypeOf", 0);

      string errMsg = "Unable to load the Case List Numeric Operators.";

      this.idCodeNumericOper = fillOper(sqlCode, errMsg);
    }

    /// <summary>
    /// Fills <see cref="C_ListSelections.idCodeDateOper"/>.
    /// </summary>
    /// <exception cref="System.Exception">If any exception occures.</exception>
    private void fillIdCodeDateOper()
    {
      string sqlCode = @"select lno.C_ListNumOperId, lno.Label, lno.ActualOper
        from metaData.Operators lno 
        where lno.TypeOper = @inTypeOf or lno.TypeOper = 4
        order by lno.C_ListNumOperId;";

      ado.clearParameters();
      ado.AddInputParameter<int>("inTypeOf", 0);

      string errMsg = "Unable to load the Case List Numeric Operators.";

      this.idCodeDateOper = fillOper(sqlCode, errMsg);
    }

    /// <summary>
    /// Fills the string operators.
    /// </summary>
    /// <exception cref="System.Exception">If any exception occures.</exception>
    private void fillStringOper()
    {
      // This query uses two named parameters instead of @inTypeOf, so OperSqlCode cannot be used
      // here.
      ado.clearParameters();
      ado.AddInputParameter<int>("inTypeOfStr", 1);
      ado.AddInputParameter<int>("inTypeOfGp", 2);

      string sqlCode = @"select lso.C_ListNumOperId, lso.Label, lso.ActualOper 
           from metaData.Operators lso 
           where lso.TypeOper = @inTypeOfStr or lso.TypeOper = @inTypeOfGp
           order by lso.C_ListNumOperId;";

      string errMsg = "Unable to load the Case List String Operators.";

      this.stringOper = fillOper(sqlCode, errMsg);
      //Load the numeric lists into the case list dictionary object.
      CaseListDictionary.FillNumericDict(stringOper);
    }

    /// <summary>
    /// Fills the Dates operators
    /// </summary>
    /// <exception cref="System.Exception">If any exception occures.</exception>
    private void fillDateOper()
    {
      ado.clearParameters();
      ado.AddInputParameter<int>("inTypeOfStr", 7);

      string sqlCode = @"select lso.C_ListNumOperId, lso.Label, lso.ActualOper 
           from metaData.Operators lso 
           where lso.TypeOper = @inTypeOfStr
           order by lso.C_ListNumOperId;";

      string errMsg = "Unable to load the Case List Date Operators.";

      this.dateOper = fillOper(sqlCode, errMsg);
      //Load the Date numeric lists into the case list dictionary object.
      CaseListDictionary.FillNumericDict(dateOper);
    }

    /// <summary>
    /// Fills <see cref="C_ListSelections.filterTypes"/>.
    /// </summary>
    /// <exception cref="System.Exception">If any exception occures.</exception>
    private void fillFilterType()
    {
      ado.clearParameters();
      ado.AddInputParameter<int>("inTypeOf", 3);

      string errMsg = "Unable to load the Case List Numeric Operators.";

      this.filterTypes = fillOper(OperSqlCode, errMsg);
      //Load the numeric lists into the case list dictionary object.
      CaseListDictionary.FillFilterTypeDict(filterTypes);
    }

    /// <summary>
    /// Fills <see cref="C_ListSelections.boolTypes"/>.
    /// </summary>
    /// <exception cref="System.Exception">If any exception occures.</exception>
    private void fillBooleanOper()
    {
      // Boolean and bookmark boolean lists run the same query with type 2. Each gets its own list
      // instance, so removing a row from one does not affect the other.
      ado.clearParameters();
      ado.AddInputParameter<int>("inTypeOf", 2);

      string errMsg = "Unable to load the Case List Boolean Operators.";

      this.boolTypes = fillOper(OperSqlCode, errMsg);

    }

    /// <summary>
    /// Fills <see cref="C_ListSelections.bookMarkBoolTypes"/>.
    /// </summary>
    /// <exception cref="System.Exception">If any exception occures.</exception>
    private void fillBookmarkBooleanOper()
    {
      ado.clearParameters();
      ado.AddInputParameter<int>("inTypeOf", 2);

      string errMsg = "Unable to load the Case List Boolean Operators.";

      this.bookMarkBoolTypes = fillOper(OperSqlCode, errMsg);
      // Drops the second row in C_ListNumOperId order. This needs at least two type 2 rows. With
      // fewer, RemoveAt throws and the constructor fails with the wrapped message.
      bookMarkBoolTypes.RemoveAt(1);
    }

    /// <summary>
    /// Fills <see cref="C_ListSelections.applyReplace"/>.
    /// </summary>
    /// <exception cref="System.Exception">If any exception occures.</exception>
    private void fillApplyReplaceOper()
    {
      ado.clearParameters();
      ado.AddInputParameter<int>("inTypeOf", 5);

      string errMsg = "Unable to load the Global Editor Operators.";

      this.applyReplace = fillOper(OperSqlCode, errMsg);
    }

    /// <summary>
    /// Fills <see cref="C_ListSelections.stringCase"/>.
    /// </summary>
    /// <exception cref="System.Exception">If any exception occures.</exception>
    private void fillStringCaseOper()
    {
      ado.clearParameters();
      ado.AddInputParameter<int>("inTypeOf", 6);

      string errMsg = "Unable to load the Global Editor String Case Operators.";

      this.stringCase = fillOper(OperSqlCode, errMsg);
    }
    #endregion

    #region readTable (helper for 'fills')

    /// <summary>
    /// Reads the <see cref="C_ListOperStruc"/> from ado result set.
    /// </summary>
    /// <param name="removeUnderScore">if set to <c>true</c> [remove under score].</param>
    /// <returns>The read in list.</returns>
    /// <exception cref="System.Data.SqlClient.SqlException">If a sql exception occurs.</exception>
    /// <exception cref="System.IndexOutOfRangeException">If any data sync issues between 
    /// SQL and the <see cref="C_ListOperStruc"/> occurs.</exception>
    private List<C_ListOperStruc> readOperTable(bool removeUnderScore)
    {
      C_ListOperStruc outer;

      List<C_ListOperStruc> retList = new List<C_ListOperStruc>();
      ado.ExecuteReader();
      while (ado.Read())
      {
        outer = new C_ListOperStruc();
        
        //Loading from the database the case list operator Id's. This determines what
        //SQL to create for the Operator Id.
        outer.OperId = ado.GetInt32(0);

        // Underscores are stripped after trimming, so the label " Major_Phase " becomes
        // "MajorPhase".
        if (removeUnderScore)
          outer.Label = ado.GetString(1).Trim().Replace("_", "");
        else
          outer.Label = ado.GetString(1).Trim();
        outer.ActualOper = ado.GetString(2).Trim();

        retList.Add(outer);
      }

      return retList;
    }
    #endregion

    /// <summary>
    /// Gets the <see cref="C_ListOperStruc"/> list based upon the Source filter.
    /// </summary>
    /// <param name="os">The <see cref="FilterOperatorEnum"/>.</param>
    /// <returns>The list of type they had passed in. Or null if they pass 
    /// in an invalid type.</returns>
    /// <remarks>Does not include Sources.</remarks>
    public List<C_ListOperStruc> getOperatorList(FilterOperatorEnum os)
    {
      // Returns the shared cached list, not a copy, so a caller that changes it changes it for
      // every user. Enum values without a case return null.
      List<C_ListOperStruc> temp = null;
      switch (os)
      {
        case FilterOperatorEnum.Numeric:
          temp = numericOper;
          break;
        case FilterOperatorEnum.String:
          temp = stringOper;
          break;
        case FilterOperatorEnum.FilterType:
          temp = filterTypes;
          break;
        case FilterOperatorEnum.Boolean:
          temp = boolTypes;
          break;
        case FilterOperatorEnum.boolBookmarkOper:
          temp = bookMarkBoolTypes;
          break;
        case FilterOperatorEnum.IdCodesString:
          temp = idCodeStringOper;
          break;
        case FilterOperatorEnum.IdCodesDate:
          temp = idCodeDateOper;
          break;
        case FilterOperatorEnum.IdCodesNumber:
          temp = idCodeNumericOper;
          break;
        case FilterOperatorEnum.Dates:
          temp = dateOper;
          break;
      }
      return temp;
    }

    /// <summary>
    /// Gets the source list.
    /// </summary>
    /// <param name="fs">The <see cref="FilterSourceEnum"/>.</param>
    /// <returns>The selection list; else null if the <see cref="FilterSourceEnum"/>
    /// is outside the range of the enumeration.</returns>
    public List<C_ListOperStruc> getSourceList(FilterSourceEnum fs)
    {
      // Reading the properties, rather than the fields, triggers the lazy load. Values with no
      // case return null.
      List<C_ListOperStruc> temp = null;
      switch (fs)
      {
        case FilterSourceEnum.RsvClass:
          temp = RsvClass;
          break;
        case FilterSourceEnum.RsvCategory:
          temp = RsvCategory;
          break;
        case FilterSourceEnum.CaseType:
          temp = CaseType;
          break;
        case FilterSourceEnum.WellType:
          temp = WellType;
          break;
        case FilterSourceEnum.MajorPhase:
          temp = MajorPhaseList;
          break;
        case FilterSourceEnum.MinorPhase:
          temp = MinorPhaseList;
          break;
        case FilterSourceEnum.Classification:
          temp = Classification;
          break;
        case FilterSourceEnum.IdCodeDateField:
          temp = IdCodeDateOperList;
          break;
        case FilterSourceEnum.IdCodeNumberField:
          temp = IdCodeNumericOperList;
          break;
        case FilterSourceEnum.IdCodeStringField:
          temp = IdCodeStringOperList;
          break;
        case FilterSourceEnum.CaseGroupType:
          temp = GroupType;
          break;
        case FilterSourceEnum.ExcludeVolumns:
          temp = ExcludedVolumesList;
          break;
        case FilterSourceEnum.PhaseConfiguration:
          temp = PhaseConfigurationList;
          break;
        case FilterSourceEnum.PriceQualifiers:
          temp = PriceQualifiersList; //Rev. 3.2.0.0
          break;
        case FilterSourceEnum.ExpenseQualifiers:
          temp = ExpenseQualifiersList; //Rev. 3.2.0.0
          break;
        case FilterSourceEnum.ProjectionQualifiers:
          temp = ProjectionQualifiersList; //Rev. 3.2.0.0
          break;
        case FilterSourceEnum.OwnershipQualifiers:
          temp = OwnershipQualifiersList;
          break;
        case FilterSourceEnum.InvestmentQualifiers:
          temp = InvestmentQualifiersList;
          break;
        case FilterSourceEnum.ShrinkageQualifiers:
          temp = ShrinkageQualifiersList;
          break;
        case FilterSourceEnum.CommercialStatus:
          temp = CommercialStatusType;
          break;
        case FilterSourceEnum.Convention:
          temp = ConventionsType;
          break;
        case FilterSourceEnum.FiscalModelQualifiers:
          temp = FiscalModelQualifiersList;
          break;
      }
      return temp;
    }

    #region private methods (major block )

    /// <summary>
    /// Method to fill the _Excluded Volumes_ list for the case list filter.
    /// </summary>
    private void FillExcludedVolumns()
    {
      // The literal '0' fills the operator column that readOperTable expects.
      string sqlCode = @"select lve.ExcludeId, lve.Label, '0'
          from phdDefaults.labels.VolExcludes lve
          order by lve.ExcludeId; ";

      string errMsg = "Unable to load Volume Exclusions.";

      this.excludedVolumns = FillSourceList(sqlCode, errMsg, true);
    }

    /// <summary>
    /// Method to fill the _Phase Configuration_ list.
    /// </summary>
    private void FillPhaseConfiguration()
    {
      string sqlCode = @"select mpc.ModelPhaseConfigurationId, mpc.Label, '0'
          from Model.PhaseConfiguration mpc
          order by mpc.Label; ";

      string errMsg = "Unable to load Phase Configurations.";

      this.phaseList = FillSourceList(sqlCode, errMsg, true);
    }

    /// <summary>
    /// Method to fill the _major phase_ list.
    /// </summary>
    private void FillMajorPhase()
    {
      // Only product ids 1 through 99 with TypeOf 0 or 1 are listed, ordered by label rather than
      // id.
      string sqlCode = @"select cp.CorpProductId, cp.Label, '0'
          from Corp.product cp
          where ((cp.CorpProductId > 0) and 
                 (cp.CorpProductId < 100)) and 
                 (cp.TypeOf in (0 , 1))    
          order by cp.Label";

      string errMsg = "Unable to load Major Phase selection list.";

      this.majorPhase = FillSourceList(sqlCode, errMsg, true);
    }

    private void FillMinorPhase()
    {
      string sqlCode = @"select cp.CorpProductId, cp.Label, '0'
          from Corp.product cp
          where ((cp.CorpProductId > 0) and 
                 (cp.CorpProductId < 100)) and 
                 (cp.TypeOf in (0, 1))    
          order by cp.Label";

      string errMsg = "Unable to load Minor Phase selection list.";

      this.minorPhase = FillSourceList(sqlCode, errMsg, true);
    }

    /// <summary>
    /// Method to fill the _Classification_ list.
    /// </summary>
    private void FillClassification()
    {
      string sqlCode = @"select cla.ClassSortNumber, cla.Label, '0'
          from Corp.Classification cla
          order by cla.ClassSortNumber; ";

      string errMsg = "Unable to load Classification Types selection list.";

      this.classification = FillSourceList(sqlCode, errMsg);
    }

    /// <summary>
    /// Method to fill the _Price Qualifiers_ list.
    /// </summary>
    private void fillPriceQualifiers()
    {
      // distinct removes the duplicate rows produced by joining every product stream row to every
      // matching qualifier row.
      string sqlCode = @"select distinct q.CorpQualifierId, q.Label, '0'
          from Cases.ProductStream cps 
          inner join Cases.Qualifier cq on 
            cq.CorpQualifierTypeId = 2
          inner join corp.Qualifier q on 
            q.CorpQualifierId = cq.QualifierHasData
          where cps.CorpStreamId = 2"; //CorpStreamId for Sales which was "SE" //Modified on 5/3/2011  Ver 4.0.0.2

      string errMsg = "Unable to load Qualifier selection list.";

      this.priceQualifiers = FillSourceList(sqlCode, errMsg);
    }

    /// <summary>
    /// Method to fill the _Expense Qualifiers_ list.
    /// </summary>
    private void fillExpenseQualifiers()
    {
      string sqlCode = @"select distinct q.CorpQualifierId, q.Label, '0'
          from Cases.ProductStream cps 
          inner join Cases.Qualifier cq on 
            cq.CorpQualifierTypeId = 3
          inner join corp.Qualifier q on 
            q.CorpQualifierId = cq.QualifierHasData
          where cps.CorpStreamId = 3"; //CorpStreamId for Expenses which was "SE" //Modified on 5/3/2011  Ver 4.0.0.2

      string errMsg = "Unable to load Qualifier selection list.";

      this.expenseQualifiers = FillSourceList(sqlCode, errMsg);
    }

    /// <summary>
    /// Method to fet teh _Projections Qualifier_ list.
    /// </summary>
    private void fillProjectionsQualifiers()
    {
      string sqlCode = @"select distinct q.CorpQualifierId, q.Label, '0'
          from Cases.ProjectionQualifier cpq 
          inner join Cases.Qualifier cq on 
            cpq.CorpQualifierId = cq.QualifierHasData and 
            cq.CorpQualifierTypeId = 1
          inner join corp.Qualifier q on 
            q.CorpQualifierId = cq.QualifierHasData; ";

      string errMsg = "Unable to load Qualifier selection list.";

      this.projectionQualifiers = FillSourceList(sqlCode, errMsg);
    }

    /// <summary>
    /// Method to fet the _Ownership Qualifier_ list.
    /// </summary>
    private void fillOwnershipQualifiers()
    {
      string sqlCode = @"select distinct q.CorpQualifierId, q.Label, '0'
          from Cases.ProductStream cps
          inner join Cases.Qualifier cq on
            cq.CorpQualifierTypeId = 6
          inner join corp.Qualifier q on
            q.CorpQualifierId = cq.QualifierHasData; ";

      string errMsg = "Unable to load Qualifier selection list.";

      this.ownershipQualifiers = FillSourceList(sqlCode, errMsg);
    }

    /// <summary>
    /// Method to fet the _Investment Qualifier_ list.
    /// </summary>
    private void fillInvestmentQualifiers()
    {
      string sqlCode = @"select distinct q.CorpQualifierId, q.Label, '0'
          from Cases.ProductStream cps
          inner join Cases.Qualifier cq on
            cq.CorpQualifierTypeId = 7
          inner join corp.Qualifier q on
            q.CorpQualifierId = cq.QualifierHasData; ";

      string errMsg = "Unable to load Qualifier selection list.";

      this.investmentQualifiers = FillSourceList(sqlCode, errMsg);
    }

    /// <summary>
    /// Method to fet the _Shrinkage Qualifier_ list.
    /// </summary>
    private void fillShrinkageQualifiers()
    {
      string sqlCode = @"select distinct q.CorpQualifierId, q.Label, '0'
          from Cases.ProductStream cps
          inner join Cases.Qualifier cq on
            cq.CorpQualifierTypeId = 9
          inner join corp.Qualifier q on
            q.CorpQualifierId = cq.QualifierHasData; ";

      string errMsg = "Unable to load Qualifier selection list.";

      this.shrinkageQualifiers = FillSourceList(sqlCode, errMsg);
    }

    /// <summary>
    /// The rs classificaiton list.
    /// </summary>
    private void FillRsvClass()
    {
      string sqlCode = @"select cla.RsvClassSortNumber, cla.Label, '0'
          from Corp.RsvClass cla
          order by cla.RsvClassSortNumber";

      string errMsg = "Unable to load Rsv Class selection list.";

      this.rsvClass = FillSourceList(sqlCode, errMsg);
    }

    /// <summary>
    /// The rs category list.
    /// </summary>
    private void FillRsvCategory()
    {
      string sqlCode = @"select cat.RsvCatSortNumber, cat.Label, '0'
          from Corp.RsvCategory cat
          order by cat.RsvCatSortNumber";

      string errMsg = "Unable to load Rsv Category selection list.";

      this.rsvCategory = FillSourceList(sqlCode, errMsg);
    }


    /// <summary>
    /// Method for filling the _case types_ list.
    /// </summary>
    private void FillCaseType()
    {
      // Case types are limited to EnumValue up to 27, plus 50 and 51, in enum order.
      string sqlCode = @"select cg.EnumValue, cg.Label, '0'
          from PhdDefaults.labels.GroupTypes cg
          where cg.EnumValue <= 27 or 
               (cg.EnumValue >= 50 and cg.EnumValue <= 51)
          order by cg.EnumValue; ";

      string errMsg = "Unable to load Case Type selection list.";

      this.caseType = FillSourceList(sqlCode, errMsg);
    }

    /// <summary>
    /// Method for filling the _Group Type_ list.
    /// </summary>
    private void FillGroupType()
    {
      string sqlCode = @"select lcg.EnumValue, lcg.Label, '0'
          from PhdDefaults.Labels.CaseGrptypes lcg
          where lcg.GroupType = 1
          order by lcg.Label";

      string errMsg = "Unable to load Case Group Types selection list.";

      this.groupType = FillSourceList(sqlCode, errMsg);
    }

    /// <summary>
    /// Method for filling the _Well Type_ list.
    /// </summary>
    private void FillWellType()
    {
      string sqlCode = @"select wt.CorpWellTypeId, wt.Label, '0'
          from Corp.WellType wt
          order by wt.Label";

      string errMsg = "Unable to load Well Type selection list.";

      this.wellType = FillSourceList(sqlCode, errMsg);
    }

    /// <summary>
    /// Method for filling the _CorpConvention Type_ list.
    /// </summary>
    private void FillConventionType()
    {
      string sqlCode = @"select c.CorpConventionId, c.Label, '0'
          from corp.Convention c
          order by c.Label; ";

      string errMsg = "Unable to load Conventions for the selection list.";

      this.conventionsType = FillSourceList(sqlCode, errMsg);
    }

    /// <summary>
    /// The commercial status type list
    /// </summary>
    private void FillCommercialStatusType()
    {
      string sqlCode = @"select esl.EcoStatusId, esl.EcoStatusLabel, '0'
         from Corp.EcoStatusLabels esl 
         order by esl.EcoStatusId; ";

      string errMsg = "Unable to load Commercial Status Type selection list.";

      this.commercialStatusType = FillSourceList(sqlCode, errMsg);
    }

    /// <summary>
    /// Method to fet the _FiscalModel Qualifier_ list.
    /// </summary>
    private void fillFiscalModelQualifiers()
    {
      string sqlCode = @"select distinct q.CorpQualifierId, q.Label, '0'
          from Cases.ProductStream cps
          inner join Cases.Qualifier cq on
            cq.CorpQualifierTypeId = 10
          inner join corp.Qualifier q on
            q.CorpQualifierId = cq.QualifierHasData; ";

      string errMsg = "Unable to load Qualifier selection list.";

      this.fiscalModelQualifiers = FillSourceList(sqlCode, errMsg);
    }
    #endregion //private methods (major block )

    #region private (minor block )

    /// <param name="sqlCode">The SQL code.</param>
    /// <param name="errMsg">The err MSG.</param>
    /// <param name="removeUnderScore">if set to <c>true</c> [remove under score].</param>
    /// <exception cref="System.Data.SqlClient.SqlException">If a sql exception occurs.</exception>
    /// <exception cref="System.IndexOutOfRangeException">If any data sync issues between 
    /// SQL and the <see cref="PRIVARA.PhdSql.CaseList.C_ListOperStruc"/> occurs.</exception>
    private List<C_ListOperStruc> FillSourceList(string sqlCode, string errMsg,
      bool removeUnderScore = false)
    {
      ado.clearParameters();

      ado.CmdText = sqlCode;
      ado.CmdType = System.Data.CommandType.Text;
      try
      {
        ado.openConnection();
        return readOperTable(removeUnderScore);
      }
      catch (Exception ex)
      {
        throw new Exception(errMsg, ex);
      }
      finally
      {
        ado.closeConnection();
      }
    }

    /// <summary>
    /// Workhorse method for fills, opens the reader and releases all resources.
    /// </summary>
    /// <param name="sqlCode">SQL code for teh fill to use.</param>
    /// <param name="errMsg">Err msg for the fill to use.</param>
    /// <returns>List of <see cref="C_ListOperStruc"/></returns>
    /// <exception cref="System.Exception">If any exception occures.</exception>
    private List<C_ListOperStruc> fillOper(string sqlCode, string errMsg)
    {
      ado.CmdText = sqlCode;
      ado.CmdType = System.Data.CommandType.Text;
      try
      {
        return readOperTable(false);
      }
      catch (Exception e)
      {
        throw new Exception(errMsg, e);
      }
      finally
      {
        ado.CloseReader();
      }
    }
    #endregion //private (minor block )

  }//end of class
}//end of namespace
