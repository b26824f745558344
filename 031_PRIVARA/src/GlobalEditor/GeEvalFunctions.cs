/*
 * Supplies the Global Editor with pick lists of GeStepItem entries and runs column case changes
 * against the database. Most methods go through the one static ado object: they clear or add
 * parameters, set the command text and type, open the connection, turn each row into an item with
 * an Int32 id from column 0 and a label, and close the connection in a finally block. Many list
 * builders add a fixed entry, such as No Change, All, All Products or Any Graph, before or after
 * the rows they read. The read helpers rethrow failures under a general message with the cause as
 * InnerException. Because the command object is shared, parameters set by a caller stay in place
 * until the next clearParameters.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Data;
namespace PRIVARA.GlobalEditor {
/// <summary>
/// This module evalFunctions are called by Higher Level
/// Functions in the Global Editor Process
/// </summary>
  public static class GeEvalFunctions {
    /// <summary>
    /// Label used for the All Products entries that AddAllProductsOption and fillAdjustedProducts
    /// put at the top of their lists.
    /// </summary>
    private const string AllProudcts = "All Products";
    /// <summary>
    /// Update template for the case commands: toLowerCaseField and toUpperCaseField swap the toCase
    /// token for lower or upper, and only that token is replaced, so every other word stays as
    /// written here.
    /// </summary>
    private static string sqlCode = "update SchemaLabel.TableName\r\n      set ActualColumn = toCase(ActualColumn)\r\n    from Cases.Cases cc \r\n      inner join JoinTName cj on\r\n       cj.CaseId = cc.CaseCaseId";
/// <summary>
/// One data-access object shared by every database method in this class; each call overwrites its
/// command text, type and parameters before opening it, so one call has to finish before the next
/// starts, and parameters added by a caller remain until something calls clearParameters.
/// </summary>
private static PRIVARA.PhdSql.Framework.Dal.IPhdAdo ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true, "");
    private static PRIVARA.PhdSql.Evaluation.FleeEvaluate eval = new PRIVARA.PhdSql.Evaluation.FleeEvaluate(typeof (GeEvalFunctions));
    /// <summary>
    /// Builds the product list for auto-fit: only gas, non-gas (oil and NGL alike, as the product
    /// type does not tell them apart) and cumable scalar products pass, and product ids 0 and 10004
    /// are then dropped.
    /// </summary>
    public static List<GeStepItem> fillAutoFitProdList() {
      List<GeStepItem> items = new List<GeStepItem>();
      PRIVARA.PhdSql.Tables.Corp.CorpProductClass pc = PRIVARA.PhdSql.Tables.Corp.CorpProductClass.CorpProductClassInstance;
      // getAll fills the shared instance's WorkList, which the loop then reads by index.
      pc.getAll();
      for (int i = 0; i < pc.WorkList.Count; i++) {
        // Only None and Scalar are skipped here; Gas, Non_Gas, Cumable_Scalar and any type this
        // switch does not list all go on to the id check, because there is no default case.
        switch (pc.WorkList[i].TypeOf) {
          case PRIVARA.Common.Product_TypesEnum.None:
            continue;
          case PRIVARA.Common.Product_TypesEnum.Non_Gas:
          case PRIVARA.Common.Product_TypesEnum.Gas:
            break;
          case PRIVARA.Common.Product_TypesEnum.Cumable_Scalar:
            break;
          case PRIVARA.Common.Product_TypesEnum.Scalar:
            continue;
        }
        // A continue inside this switch moves the enclosing for loop on to the next product; each
        // remaining product becomes one item, in WorkList order.
        switch (pc.WorkList[i].CorpProductId) {
            case 0:
            case 10004:
                continue;
            default:
                GeStepItem item = new GeStepItem {
                        ItemId = 124, ItemLabel = pc.WorkList[i].Label, ItemValue = pc.WorkList[i].CorpProductId
                    }; // set the item id to the product production item id and the value to the product id.
                items.Add(item);
                break;
        }
      }
      return items;
    } // fillAutoFitProdList 
    /// <summary>
    /// Returns a single fixed entry whose id and value are both 125, with no database read.
    /// </summary>
    public static List<GeStepItem> fillAutoFitTypeList() {
      List<GeStepItem> items = new List<GeStepItem>();
      GeStepItem item = new GeStepItem {
        ItemId = 125,               // standard
        ItemLabel = "Standard",  // have to have a Label even if we don't use it
        ItemValue = 125
      };
      items.Add(item);
      return (items);
    } // fillAutoFitTypeList
    /// <summary>
    /// Applies the same type and id filter as fillAutoFitProdList, then puts the All Products entry
    /// first, so products A and B give All Products, A, B.
    /// </summary>
    public static List<GeStepItem> fillProjectionProdList() {
      List<GeStepItem> items = new List<GeStepItem>();
      PRIVARA.PhdSql.Tables.Corp.CorpProductClass pc = PRIVARA.PhdSql.Tables.Corp.CorpProductClass.CorpProductClassInstance;
      pc.getAll();
      for (int i = 0; i < pc.WorkList.Count; i++) {
        // As in fillAutoFitProdList, None and Scalar are skipped, and every other type, listed or
        // not, reaches the id check.
        switch (pc.WorkList[i].TypeOf) {
          case PRIVARA.Common.Product_TypesEnum.None:
            continue;
          case PRIVARA.Common.Product_TypesEnum.Non_Gas:
          case PRIVARA.Common.Product_TypesEnum.Gas:
            break;
          case PRIVARA.Common.Product_TypesEnum.Cumable_Scalar:
            break;
          case PRIVARA.Common.Product_TypesEnum.Scalar:
            continue;
        }
        switch (pc.WorkList[i].CorpProductId) {
            case 0:
            case 10004:
                continue;
            default:
                GeStepItem item = new GeStepItem {
                        ItemId = 124, ItemLabel = pc.WorkList[i].Label, ItemValue = pc.WorkList[i].CorpProductId
                    }; // set the item id to the product production item id and the value to the product id.
                items.Add(item);
                break;
        }
      }
      // Runs after the loop so the All Products entry lands at index 0, ahead of the filtered
      // products.
      AddAllProductsOption(ref items);
      return items;
    }
    public static List<GeStepItem> loadInflationModels() {
      List<GeStepItem> items = new List<GeStepItem>();
      PRIVARA.PhdSql.Tables.Corp.investmentInflationCl inffl = new PRIVARA.PhdSql.Tables.Corp.investmentInflationCl();
// getInflationList supplies the models that the loop copies one by one.
var list = inffl.getInflationList();
       for (int i = 0; i < list.Count; i++) {
         // EscDeckId becomes the id, and the label is trimmed so padded labels show without
         // trailing spaces.
         GeStepItem item = new GeStepItem {
          ItemId = list[i].EscDeckId,  ItemLabel = list[i].Label.Trim()
          // No ItemValue to pass user can't select list only value
        };
        items.Add(item);
      }
      // The source list is cleared only after every model has been copied; the items hold ints and
      // new trimmed strings, so they do not depend on it.
      list.Clear();
      return (items);
    }
    /// <summary>
    /// add in the all products choice to the list at position one
    /// </summary>
    /// <param name="items"></param>
    private static void AddAllProductsOption(ref List<GeStepItem> items) {
      // ItemValue is AutoFitProduct.AllProducts rather than a product id, while ItemId 124 matches
      // the product entries built in fillProjectionProdList.
      GeStepItem item = new GeStepItem {
         ItemId = 124,
         ItemLabel = AllProudcts,
         ItemValue = AutoFitProduct.AllProducts
      };
      // Insert at 0 shifts the existing entries down by one, so a list of n products becomes n + 1
      // entries with this one first.
      items.Insert(0, item);
    }

    /// <summary>
    /// Lists the option fields of selection group 1, leaving out option fields 13 and 31, sorted by
    /// column label; fillItemList keeps only the first two columns, so the group, schema and table
    /// columns are read by the query but not stored.
    /// </summary>
    public static List<GeStepItem> fillCaseStrings() {
      List<GeStepItem> items = new List<GeStepItem>();
      string sql = "select fld.c_listColumnsId, lc.Label, fld.GroupId, fld.OptionFieldsId,\r\n" +
          "         lac.SelectColumn, lt.SchemaLabel, lt.TableName\r\n" +
          "      from GlbEdit.OptionFields fld\r\n" +
          "      inner join metaData.Columns lc on \r\n" +
          "        lc.C_ListColumnsId = fld.C_ListColumnsId\r\n" +
          "      inner join metaData.ActualColumn lac on \r\n" +
          "        lac.C_ListColumnsId = lc.C_ListColumnsId\r\n" +
          "      inner join metaData.Tables lt on \r\n" +
          "        lac.C_ListTablesId = lt.C_ListTablesId  \r\n"  +
          "      where ((fld.OptionFieldsId <> 13) and (fld.OptionFieldsId <> 31)) and \r\n" +
          "            (fld.SelectionGroup = 1)\r\n"  +
          "      order by lc.Label;";
      // fillItemList does not clear parameters, so the InGeActionId parameter added here stays on
      // the shared command while it runs.
      ado.clearParameters();
      ado.AddInputParameter("InGeActionId", 0);
      items = fillItemList(sql);
      return items;
    }//fillCaseStrings
    /// <summary>
    /// Builds the currency list in two reads: ids 1 and 2 first, then all higher ids sorted by
    /// label and appended after them.
    /// </summary>
    public static List<GeStepItem> fillCurrency() {
      // Create the items
      List<GeStepItem> items = new List<GeStepItem>();
      // This query has no order by, so ids 1 and 2 come back in whatever order the server returns.
      string sql = "select cc.CorpCurrencyId, cc.Label\r\n" +
            "        from Corp.Currency cc\r\n"  + 
            "        where cc.CorpCurrencyId >= 1 and cc.corpCurrencyId <= 2;";
      ado.clearParameters();
      items = fillItemList(sql);
      sql = "select cc.CorpCurrencyId, cc.Label\r\n" +
            "        from Corp.Currency cc\r\n" +
            "        where cc.CorpCurrencyId > 2\r\n" +
            "        order by cc.label;";
      // addItemsToList appends to the same list, so ids 1 and 2 stay on top; with id 3 labelled
      // Peso and id 4 labelled Krona, the result reads 1, 2, Krona, Peso.
      addItemsToList(sql, ref items);
      return items;
    } // fillCurrency
    /// <summary>
    /// Always returns true; a database failure shows up as the exception thrown by AlterColumnCase,
    /// never as a false result.
    /// </summary>
    public static bool toLowerCaseField(GeActionStep result) {
      // String.Replace swaps the toCase token, so the statement applies the SQL lower function to
      // ActualColumn.
      string caseSql = sqlCode.Replace("toCase", "lower");
      AlterColumnCase(result, caseSql);
      return true;
    }// toLowerCaseField
    public static bool toUpperCaseField(GeActionStep result) {
      // Same path as toLowerCaseField, but with the SQL upper function.
      string caseSql = sqlCode.Replace("toCase", "upper");
      AlterColumnCase(result, caseSql);
      return true;
    }//toUpperCaseField
    /// <summary>
    /// Reads id and text pairs, fills a DataTable with each id and its mixed-case text, then runs a
    /// non-query on the same command; returns true whenever no exception is thrown.
    /// </summary>
    public static bool toMixedCaseField(GeActionStep result) {
      // Column 0 holds the Int32 id and column 1 the string, matching the order in which the loop
      // below fills each row.
      DataTable dt = MakeDataTable("System.String");
      ado.clearParameters();
      ado.CmdText = "";
      // The step's CallType is cast straight to CommandType, so its integer has to be a
      // CommandType value, such as 1 for Text or 4 for StoredProcedure.
      ado.CmdType = (CommandType)result.CallType;
      ado.openConnection();
      ado.ExecuteReader();
      while (ado.Read()) {
        DataRow dr = dt.NewRow();
        dr.SetField<int>(0, ado.GetInt32(0));
        // The text is trimmed before MixCase, so leading and trailing spaces never become empty
        // words, though each stored value ends with the single space that MixCase appends.
        dr.SetField<string>(1, MixCase(ado.GetString(1).Trim()));
        dt.Rows.Add(dr);
      }
      // The reader is closed before the non-query runs, because both use the same shared command
      // and connection.
      ado.CloseReader();
      ado.ExecuteNonQuery();  // this is the work happening
      ado.closeConnection();
      return true;
    }// toMixedCaseField
    private static void SetupTableParam(string spName, DataTable dt, string cName, string cValue) {
      // Parameters are added through the underlying SqlCommand, so the cast requires the shared
      // object's Command to be a SqlCommand; any other type throws InvalidCastException.
      SqlCommand iCom = (SqlCommand) ado.Command;
      ado.clearParameters();
      ado.CmdText = spName;  // is now the stored procedure name
      ado.CmdType = CommandType.StoredProcedure;
      // Parameters[0] means @inTable because it is the first parameter added after clearing;
      // SqlDbType.Structured sends the DataTable as a table-valued parameter, whose columns have
      // to match the table type the procedure declares.
      iCom.Parameters.AddWithValue("@inTable", dt);
      iCom.Parameters[0].SqlDbType = SqlDbType.Structured;
      // CreateParameter builds the parameter without attaching it; the Add call below puts it
      // after @inTable.
      SqlParameter param = iCom.CreateParameter();
      param.SqlDbType = SqlDbType.NChar;
      param.Direction = ParameterDirection.Input;
      param.ParameterName = cName;
      param.Value = cValue;
      iCom.Parameters.Add(param);
    }// SetupTableParam
    /// <summary>
    /// Runs one command without reading rows; the sqlCode parameter hides the static template field
    /// of the same name, so the text the caller already substituted is what runs.
    /// </summary>
    private static void AlterColumnCase(GeActionStep result, string sqlCode) {
      ado.clearParameters();
      ado.CmdText = sqlCode;
      ado.CmdType = (CommandType)result.CallType;
      try {
        ado.openConnection();
        ado.ExecuteNonQuery();
      } catch (Exception e) {
        // The database error is kept as InnerException beneath a general message.
        throw new Exception("Unable to process Global Editor requests.", e);
      } finally {
        // Checking the state first leaves the shared connection closed on both the success and the
        // failure path.
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }
      }
    }//AlterColumnCase
    /// <summary>
    /// Lower-cases each space-separated word, upper-cases its first letter and adds a space after
    /// it; for example, "hELLO  wORLD" splits into hELLO, an empty word and wORLD, and returns
    /// "Hello  World " with a trailing space, while an empty input returns a single space.
    /// </summary>
    private static string MixCase(string s) {
      string old = "";
      string[] sArray = s.Split(new char[] {' '});
      StringBuilder newS = new StringBuilder();
      for(int i = 0; i < sArray.Length; i++ ) {
        // Lower-casing the whole word first means only its first character ends up upper case, so
        // aBC becomes Abc; only the space character splits words, so tabs stay inside a word.
        sArray[i] = sArray[i].ToLower();
        // Takes the first character of each word; an empty word adds only the space.
        old = sArray[i].Length == 0 ? " " : char.ToUpper(sArray[i][0]).ToString() + sArray[i].Substring(1) + " ";
        newS.Append(old);
      }
      // Every word, empty or not, adds one trailing space, so for ordinary text the result is one
      // character longer than the input.
      return newS.ToString();
    }//MixCase
    /// <summary>
    /// Builds an empty two-column table named temp: c1 is Int32, and c2 takes the type named by
    /// col2Type, which has to be a name Type.GetType can resolve, such as System.String.
    /// </summary>
    private static DataTable MakeDataTable(string col2Type) {
      DataTable dt = new DataTable("temp");
      DataColumn column = new DataColumn("c1", Type.GetType("System.Int32"));
      dt.Columns.Add(column);
      column = new DataColumn("c2", Type.GetType(col2Type));
      dt.Columns.Add(column);
      return dt;
    }//MakeDataTable
    /// <summary>
    /// Puts a No Change entry with id and value -1 ahead of the classifications, which come in
    /// ClassSortNumber order.
    /// </summary>
    public static List<GeStepItem> fillClassification() {
      List<GeStepItem> items = new List<GeStepItem>();
      GeStepItem newItem = new GeStepItem();
      newItem.ItemId = -1;
      newItem.ItemLabel = "No Change";
      newItem.ItemValue = -1;
      string sql = "select cla.ClassificationId, cla.Label from Corp.Classification cla order by cla.ClassSortNumber;";
      ado.clearParameters();
      // fillItemList returns a new list that replaces items, so the No Change entry is inserted
      // afterwards rather than added before the read.
      items = fillItemList(sql);
      items.Insert(0, newItem);
      return items;
    }
    /// <summary>
    /// Same pattern as fillClassification over Corp.RsvClass rows, in RsvClassSortNumber order,
    /// with No Change first.
    /// </summary>
    public static List<GeStepItem> fillCategories() {
      List<GeStepItem> items = new List<GeStepItem>();
      GeStepItem newItem = new GeStepItem();
      newItem.ItemId = -1;
      newItem.ItemLabel = "No Change";
      newItem.ItemValue = -1;
      string sql = "select rcla.RsvClassId, rcla.Label from Corp.RsvClass rcla order by rcla.RsvClassSortNumber;";
      ado.clearParameters();
      items = fillItemList(sql);
      items.Insert(0, newItem);
      return items;
    }
    /// <summary>
    /// Same pattern over Corp.RsvCategory rows, in RsvCatSortNumber order, with No Change first.
    /// </summary>
    public static List<GeStepItem> fillSubCategories() {
      List<GeStepItem> items = new List<GeStepItem>();
      GeStepItem newItem = new GeStepItem();
      newItem.ItemId = -1;
      newItem.ItemLabel = "No Change";
      newItem.ItemValue = -1;
      string sql = "select rcat.RsvCategoryId, rcat.Label from Corp.RsvCategory rcat order by rcat.RsvCatSortNumber;";
      ado.clearParameters();
      items = fillItemList(sql);
      items.Insert(0, newItem);
      return items;
    }
    public static List<GeStepItem> fillScenarios() {
      List<GeStepItem> items = new List<GeStepItem>();
      GeStepItem newItem = new GeStepItem();
      // The current user's scenario id is written into the query text to leave that scenario out;
      // with no order by, rows come in the server's order.
      string sql = "select s.CorpScenarioId, s.Label from corp.Scenario s where s.CorpScenarioId <> " + PRIVARA.Common.CurrentUserClass.Instance.ScenarioId.ToString() + ";";
      ado.clearParameters();
      items = fillItemList(sql);
      return items;
    }
    /// <summary>
    /// Lists the qualifiers of one type linked to the current scenario, leaving out the first by
    /// QualifierSequence, and falls back to a single placeholder when none remain.
    /// </summary>
    public static List<GeStepItem> loadQualifierLabels(string qualLabel) {
      GeStepItem newItem;
      List<GeStepItem> items = new List<GeStepItem>();
      // The server looks the type id up from the label, and row_number numbers the links by
      // QualifierSequence so the where clause can drop row 1; sequences 10, 20 and 30 get numbers
      // 1, 2 and 3, and the result holds the qualifiers at 20 and 30.
      string sql = "declare @qualTypeId int = dbo.GetQualifierTypeIdByLabel(@qualLabel);\r\n" +
        "        with cte as (\r\n" +
        "        select sql.CorpQualifierId, q.Label, sql.QualifierSequence,\r\n" +
        "               row_number() over(order by sql.QualifierSequence) rn\r\n" +
        "        from corp.ScenarioQualifierLink sql\r\n" +
        "        inner join corp.Qualifier q on\r\n" +
        "          q.CorpQualifierId = sql.CorpQualifierId\r\n" +
        "        where sql.CorpScenarioId = @scenId and\r\n" +
        "              sql.CorpQualifierTypeId = @qualTypeId\r\n" +
        "        )        \r\n" +
        "        /* row number one will be the current qualifier and that is always the target \r\n" +
        "           for the copy qualifiers call, no need to display */\r\n" +
        "        select c.CorpQualifierId, c.Label\r\n" +
        "        from cte c\r\n" +
        "        where c.rn > 1\r\n" +
        "        order by c.qualifierSequence; ";
      ado.clearParameters();
      // These two parameters supply what the text reads as @qualLabel and @scenId; they stay on
      // the shared command while fillItemList runs, because it does not clear them.
      ado.AddInputParameter("qualLabel", qualLabel);
      ado.AddInputParameter("scenId", PRIVARA.Common.CurrentUserClass.Instance.ScenarioId);      
      items = fillItemList(sql);
      // A scenario with zero or one qualifier of this type yields no rows, since row 1 is always
      // dropped; the placeholder with id -1 keeps the list from being empty.
      if ( items.Count < 1 ) {
       // add a dummy row
        newItem = new GeStepItem();
        newItem.ItemId = -1;
        newItem.ItemLabel = "No Source Qualifiers Found.";
        items.Add(newItem);
      } // add dummy row
      return items;
    }// loadQualifierLabels for To qualifier selections
    /// <summary>
    /// Same lookup as loadQualifierLabels but keeps every linked qualifier, the first included, and
    /// adds no placeholder, so it can return an empty list.
    /// </summary>
    public static List<GeStepItem> loadAllQualifierLabels(string allQualLabel) {
      List<GeStepItem> items = new List<GeStepItem>();
      string sql = "declare @qualTypeId int = dbo.GetQualifierTypeIdByLabel(@qualLabel);\r\n" +
        "        select sql.CorpQualifierId, q.Label, sql.QualifierSequence\r\n" +
        "        from corp.ScenarioQualifierLink sql\r\n" +
        "        inner join corp.Qualifier q on\r\n" +
        "          q.CorpQualifierId = sql.CorpQualifierId\r\n" +
        "        where sql.CorpScenarioId = @scenId and\r\n" +
        "              sql.CorpQualifierTypeId = @qualTypeId\r\n" +
        "        order by sql.qualifierSequence; ";
      ado.clearParameters();
      ado.AddInputParameter("qualLabel", allQualLabel);
      ado.AddInputParameter("scenId", PRIVARA.Common.CurrentUserClass.Instance.ScenarioId);
      items = fillItemList(sql);
      return items;
    }// loadAllQualifierLabels for To qualifier selections
    /// <summary>
    /// Lists each product that has rows in Cases.AdjOwnership, one entry per product, in id order.
    /// </summary>
    public static List<GeStepItem> fillAdjustedProducts() {
      GeStepItem newItem;
      List<GeStepItem> items = new List<GeStepItem>();
      string sql = "select distinct cp.CorpProductId, cp.Label\r\n" +
        "        from Cases.AdjOwnership cao\r\n"  +
        "        inner join Corp.Product cp on\r\n" +
        "          cp.CorpProductId = cao.CorpProductId\r\n" +
        "        order by cp.CorpProductId;";
      ado.clearParameters();
      items = fillItemList(sql);
      // Zero products give a single No Adjustments entry with id -1, exactly one product is
      // returned alone, and two or more get an All Products entry with id 0 on top, so products 3
      // and 7 become All Products, 3, 7.
      if (items.Count == 0 ) {
        newItem = new GeStepItem();
        newItem.ItemId = -1;
        newItem.ItemLabel = "No Adjustments";
        items.Add(newItem);
      }
      else if ( items.Count > 1 ) {
       newItem = new GeStepItem();
       newItem.ItemId = 0;
       newItem.ItemLabel = AllProudcts;
       items.Insert(0, newItem);
      }
      return items;
    }// fillAdjustedProducts
    public static List<GeStepItem> fillQualifiers(string typeId) {
      List<GeStepItem> items = new List<GeStepItem>();
      GeStepItem newItem = new GeStepItem();
      // typeId is bound as a parameter for @typeId, while the current scenario id replaces the
      // #scenId# token in the text before it is sent.
      string sql = ("select q.CorpQualifierId, q.Label\r\n" +
        "        from corp.ScenarioQualifierLink sql\r\n" +
        "        inner join corp.Qualifier q on \r\n" +
        "          q.CorpQualifierId = sql.CorpQualifierId\r\n" +
        "        where sql.CorpQualifierTypeId = @typeId and \r\n" +
        "              sql.CorpScenarioId = #scenId#\r\n" +
        "        order by sql.qualifierSequence;").Replace("#scenId#", PRIVARA.Common.CurrentUserClass.Instance.ScenarioId.ToString());
      ado.clearParameters();
      ado.AddInputParameter("typeId", typeId);
      items = fillItemList(sql);
      return items;
    }//fillQualifiers
    /// <summary>
    /// Two fixed entries, Deep Water and None, with ids 1 and 2 and ItemValues -1 and -2; no
    /// database read.
    /// </summary>
    public static List<GeStepItem> fillOffshoreItems() {
      List<GeStepItem> items = new List<GeStepItem>();
      GeStepItem newItem = new GeStepItem();
      newItem.ItemId = 1;
      newItem.ItemLabel = "Deep Water";
      newItem.ItemValue = -1;
      items.Add(newItem);
      newItem = new GeStepItem();
      newItem.ItemId = 2;
      newItem.ItemLabel = "None";
      newItem.ItemValue = -2;
      items.Add(newItem);
      return items;
    }//fillOffshoreItems
    /// <summary>
    /// Starts with an Any Type entry, then appends the rows of the caller's query; the sqlCode
    /// parameter hides the static template field, so the caller's text is the one that runs.
    /// </summary>
    public static List<GeStepItem> fillWelltype(string sqlCode) {
      List<GeStepItem> items = new List<GeStepItem>();
      GeStepItem newItem = new GeStepItem();
      // items is still empty here, so the Any Type entry gets id 1, with ItemValue -1.
      newItem.ItemId = items.Count + 1;
      newItem.ItemLabel = "Any Type";
      newItem.ItemValue = -1;
      items.Add(newItem);
      addToTtemList(sqlCode, ref items);
      return items; 
    } // fillWelltype
    /// <summary>
    /// Returns two fixed entries, History with id 1 and Projection with id 2, leaving ItemValue at
    /// its default.
    /// </summary>
    public static List<GeStepItem> fillPrecedenceList() {
      GeStepItem newItem;
      List<GeStepItem> items = new List<GeStepItem>();
      try {
         newItem = new GeStepItem();
         newItem.ItemId = 1;
         newItem.ItemLabel = "History";
         items.Add(newItem);
         newItem = new GeStepItem();
         newItem.ItemId = 2;
         newItem.ItemLabel = "Projection";
         items.Add(newItem);
      } catch (Exception ex) {
        throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      }
      return items;
    }// fillPrecedenceList
    /// <summary>
    /// Central reader behind most lists here: it runs sqlCode as text on the shared command with
    /// whatever parameters the caller added, and turns each row into an item with an Int32 id from
    /// column 0 and a trimmed label from column 1, leaving ItemValue unset.
    /// </summary>
    public static List<GeStepItem> fillItemList(string sqlCode) {
      GeStepItem newItem;
      List<GeStepItem> items = new List<GeStepItem>();
      // The word Classification is taken as a request for the classification list, not as SQL;
      // fillClassification calls back here with its own query text, which never equals this word,
      // so the calls do not loop.
      if ( sqlCode == "Classification") {
        items =  fillClassification();
        return items;
      }
      // An empty string returns an empty list without opening the connection.
      if (sqlCode == "") {
        return items;
      }
      ado.CmdType = System.Data.CommandType.Text;
      ado.CmdText = sqlCode;
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          newItem = new GeStepItem();
          // Column 0 is required.  It will be the actual value used in the where clause
          // Column1 is the display text for the item.
          newItem.ItemId = ado.GetInt32(0);
          newItem.ItemLabel = ado.GetString(1).Trim();
          // Column2 is the optional type parameter.
          items.Add(newItem);
        }// while read
      } catch (Exception ex) {
          // Any failure while opening or reading is rethrown with this message and the cause as
          // InnerException; rows read before the failure are lost along with the local list.
          throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      } finally {
       // Closing only when the connection is not already closed leaves it closed on every path,
       // ready for the next caller.
       if (ado.State != ConnectionState.Closed) {
        ado.closeConnection();
       }
      }
      return items;
    }//fillItemList
    /// <summary>
    /// Reads graph numbers from column 0, shifts each up by one, uses the number itself as the
    /// label, then puts Any Graph with id 0 first.
    /// </summary>
    public static List<GeStepItem> fillGraphNumberItemList(string sqlCode) {
      GeStepItem newItem;
      List<GeStepItem> items = new List<GeStepItem>();
      if (sqlCode == "") {
        return items;
      }
      ado.CmdType = System.Data.CommandType.Text;
      ado.CmdText = sqlCode;
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          newItem = new GeStepItem();
          // Example: orders 0, 1 and 2 give ids and labels 1, 2 and 3; with non-negative orders
          // none of them can equal the 0 of Any Graph.
          newItem.ItemId = ado.GetInt32(0) + 1;  // we need to add one so we can inject the new graph number
          newItem.ItemLabel = newItem.ItemId.ToString();
          items.Add(newItem);
        }// while read
        newItem = new GeStepItem();
        newItem.ItemId = 0;
        newItem.ItemLabel = "Any Graph";
        // The insert sits inside the try after the loop, so an empty result still yields Any Graph
        // alone, while a failed read throws without it.
        items.Insert(0, newItem);
      } catch (Exception ex) {
        throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      } finally {
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }
      }
      return items;
    }//fillGraphNumberItemList
    /// <summary>
    /// Lists every existing graph order plus one, then one more number for a new graph: orders 0, 1
    /// and 2 give 1, 2, 3 and then 4.
    /// </summary>
    public static List<GeStepItem> fillGraphNumbersPlusOne() {
      GeStepItem newItem;
      List<GeStepItem> items = new List<GeStepItem>();
      ado.CmdType = System.Data.CommandType.Text;
      // The loop reads only column 0; the label is built from the shifted id, not from the second
      // column.
      ado.CmdText = "select distinct g.GraphOrder, g.GraphOrder from phdGrp.Graph g order by g.GraphOrder;";
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          newItem = new GeStepItem();
          newItem.ItemId = ado.GetInt32(0) + 1;
          newItem.ItemLabel = newItem.ItemId.ToString();
          items.Add(newItem);
        }// while read
        newItem = new GeStepItem();
        // The extra entry is the entry count plus one, so with no graphs it is the only entry and
        // is numbered 1.
        newItem.ItemId = items.Count + 1;
        newItem.ItemLabel = (items.Count + 1).ToString();
        items.Add(newItem);
      } catch (Exception ex) {
        throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      } finally {
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }
      }
      return items;
    }//fillGraphNumbersPlusOne
    /// <summary>
    /// Same shift by one as fillGraphNumberItemList, but with no Any Graph entry and no
    /// empty-string check, so sqlCode always goes to the command.
    /// </summary>
    public static List<GeStepItem> fillGraphNumbersList(string sqlCode) {
      GeStepItem newItem;
      List<GeStepItem> items = new List<GeStepItem>();
      ado.CmdType = System.Data.CommandType.Text;
      ado.CmdText = sqlCode;
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          newItem = new GeStepItem();
          newItem.ItemId = ado.GetInt32(0)+1;
          newItem.ItemLabel = newItem.ItemId.ToString();
          items.Add(newItem);
        }// while read
      } catch (Exception ex) {
        throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      } finally {
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }
      }
      return items;
    }//fillGraphNumbersList
    /// <summary>
    /// Keeps the id and label exactly as read, without trimming the label, and puts Any Graph with
    /// id 0 at the top.
    /// </summary>
    public static List<GeStepItem> fillItemListAny(string sqlCode) {
      GeStepItem newItem;
      List<GeStepItem> items = new List<GeStepItem>();
      if (sqlCode == "") {
        return items;
      }
      ado.CmdType = System.Data.CommandType.Text;
      ado.CmdText = sqlCode;
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          newItem = new GeStepItem();
          newItem.ItemId = ado.GetInt32(0);
          newItem.ItemLabel = ado.GetString(1);
          items.Add(newItem);
        }// while read
        newItem = new GeStepItem();
        newItem.ItemId = 0;
        newItem.ItemLabel = "Any Graph";
        items.Insert(0, newItem);
      } catch (Exception ex) {
        throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      } finally {
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }
      }
      return items;
    }//fillItemListAny
    /// <summary>
    /// load the graph line style list.
    /// </summary>
    /// <param name="sqlCode">the sql to load the stuff</param>
    /// <returns>List<GeStepItem></returns>
    public static List<GeStepItem> fillGraphStyleList(string sqlCode) {
      // The query has to return three columns: an Int32 id, a label that is trimmed, and an Int32
      // stored as ItemValue; among the readers here, only this one fills ItemValue from the row.
      GeStepItem newItem;
      List<GeStepItem> items = new List<GeStepItem>();
      ado.CmdType = System.Data.CommandType.Text;
      ado.CmdText = sqlCode;

      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          newItem = new GeStepItem();
          newItem.ItemId = ado.GetInt32(0);
          newItem.ItemLabel = ado.GetString(1).Trim();
          newItem.ItemValue = ado.GetInt32(2);
          items.Add(newItem);
        }// while read
      } catch (Exception ex) {
        throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      } finally {
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }
      }
      return items;
    }//fillGraphStyleList

    /// <summary>
    /// add items tro the current list.
    /// </summary>
    /// <param name="sqlCode"></param>
    /// <param name="items"></param>
    public static void addItemsToList(string sqlCode, ref List<GeStepItem> items) {
      // Appends rows to the caller's list instead of building a new one; rows read before a
      // failure stay in that list when the exception is thrown.
      ado.CmdType = System.Data.CommandType.Text;
      ado.CmdText = sqlCode;
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          GeStepItem newItem = new GeStepItem();
          // Column 0 is required.  It will be the actual value used in the where clause
          // Column1 is the display text for the item.
          newItem.ItemId = ado.GetInt32(0);
          newItem.ItemLabel = ado.GetString(1).Trim();
          // Column2 is the optional type parameter.
          items.Add(newItem);
        }// while read
      } catch (Exception ex) {
        throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      } finally {
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }
      }
      return;
    }//addItemsToList
    /// <summary>
    /// Same appending reader as addItemsToList; fillWelltype uses it so that its Any Type entry
    /// stays first.
    /// </summary>
    public static void addToTtemList(string sqlCode, ref List<GeStepItem> currentItems) {
      ado.CmdType = System.Data.CommandType.Text;
      ado.CmdText = sqlCode;
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          GeStepItem newItem = new GeStepItem();
          // Column 0 is required.  It will be the actual value used in the where clause
          // Column1 is the display text for the item.
          newItem.ItemId = ado.GetInt32(0);
          newItem.ItemLabel = ado.GetString(1).Trim();
          // Column2 is the optional type parameter.
          currentItems.Add(newItem);
        }// while read
      } catch (Exception ex) {
        throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      } finally {
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }
      }
     }//addToTtemList

    /// <summary>
    /// Runs GlbEdit.LoadPriceProducts with no parameters and maps column 0 to the id and trimmed
    /// column 1 to the label.
    /// </summary>
    public static List<GeStepItem> LoadPriceProducts() {
      GeStepItem newItem;
      List<GeStepItem> items = new List<GeStepItem>();
      // clearParameters comes first so that no parameter left on the shared command by an earlier
      // call is sent to the procedure.
      ado.clearParameters();
      ado.CmdType = System.Data.CommandType.StoredProcedure;
      ado.CmdText = "GlbEdit.LoadPriceProducts";
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          newItem = new GeStepItem();
          // Column 0 is required.  It will be the actual value used in the where clause
          // Column1 is the display text for the item.
          newItem.ItemId = ado.GetInt32(0);
          newItem.ItemLabel = ado.GetString(1).Trim();
          // Column2 is the optional type parameter.
          items.Add(newItem);
        }// while read
      } catch (Exception ex) {
        throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      } finally {
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }
      }
      return items;
    }//LoadPriceProducts
    /// <summary>
    /// Same reader as LoadPriceProducts, over GlbEdit.LoadShrinkageProducts.
    /// </summary>
    public static List<GeStepItem> LoadShrinkageProducts() {
      GeStepItem newItem;
      List<GeStepItem> items = new List<GeStepItem>();
      ado.clearParameters();
      ado.CmdType = System.Data.CommandType.StoredProcedure;
      ado.CmdText = "GlbEdit.LoadShrinkageProducts";
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          newItem = new GeStepItem();
          // Column 0 is required.  It will be the actual value used in the where clause
          // Column1 is the display text for the item.
          newItem.ItemId = ado.GetInt32(0);
          newItem.ItemLabel = ado.GetString(1).Trim();
          // Column2 is the optional type parameter.
          items.Add(newItem);
        }// while read
      } catch (Exception ex) {
        throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      } finally {
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }
      }
      return items;
    }//LoadShrinkageProducts
    /// <summary>
    /// Same reader as LoadPriceProducts, over GlbEdit.LoadExpenseProducts.
    /// </summary>
    public static List<GeStepItem> LoadExpenseProducts() {
      GeStepItem newItem;
      List<GeStepItem> items = new List<GeStepItem>();
      ado.clearParameters();
      ado.CmdType = System.Data.CommandType.StoredProcedure;
      ado.CmdText = "GlbEdit.LoadExpenseProducts";
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          newItem = new GeStepItem();
          // Column 0 is required.  It will be the actual value used in the where clause
          // Column1 is the display text for the item.
          newItem.ItemId = ado.GetInt32(0);
          newItem.ItemLabel = ado.GetString(1).Trim();
          // Column2 is the optional type parameter.
          items.Add(newItem);
        }// while read
      } catch (Exception ex) {
        throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      } finally {
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }
      }
      return items;
    }//LoadExpenseProducts
    /// <summary>
    /// Passes the current user's scenario and case ids to GlbEdit.LoadProjectionProducts; unlike
    /// fillProjectionProdList, it adds no All Products entry.
    /// </summary>
    public static List<GeStepItem> LoadProjectionProducts() {
      GeStepItem newItem;
      List<GeStepItem> items = new List<GeStepItem>();
      ado.clearParameters();
      ado.AddInputParameter("inscenId", PRIVARA.Common.CurrentUserClass.Instance.ScenarioId);
      ado.AddInputParameter("inCaseId", PRIVARA.Common.CurrentUserClass.Instance.CurrentCaseId);
      ado.CmdType = System.Data.CommandType.StoredProcedure;
      ado.CmdText = "GlbEdit.LoadProjectionProducts ";
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          newItem = new GeStepItem();
          // Column 0 is required.  It will be the actual value used in the where clause
          // Column1 is the display text for the item.
          newItem.ItemId = ado.GetInt32(0);
          newItem.ItemLabel = ado.GetString(1).Trim();
          // Column2 is the optional type parameter.
          items.Add(newItem);
        }// while read
      } catch (Exception ex) {
        throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      } finally {
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }
      }
      return items;
    }//LoadProjectionProducts
    /// <summary>
    /// Reads GlbEdit.ModelsSelectionList into id and label pairs with no added entry;
    /// LoadFiscalModelsList returns the same list.
    /// </summary>
    public static List<GeStepItem> LoadFiscalModelsListCountry() {
      GeStepItem newItem;
      List<GeStepItem> items = new List<GeStepItem>();
      ado.clearParameters();
      ado.CmdType = System.Data.CommandType.StoredProcedure;
      ado.CmdText = "GlbEdit.ModelsSelectionList";
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          newItem = new GeStepItem();
          // Column 0 is required.  It will be the actual value used in the where clause
          // Column1 is the display text for the item.
          newItem.ItemId = ado.GetInt32(0);
          newItem.ItemLabel = ado.GetString(1).Trim();
          // Column2 is the optional type parameter.
          items.Add(newItem);
        }// while read
      } catch (Exception ex) {
        throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      } finally {
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }
      }
      return items;
    }//LoadFiscalModelsListCountry
    /// <summary>
    /// Lists the variables of one model, with an All entry of id -1 first; the model id arrives as
    /// text.
    /// </summary>
    public static List<GeStepItem> LoadStaticVariables(string modelId) {
      GeStepItem newItem;
      int modId;
      List<GeStepItem> items = new List<GeStepItem>();
      // Text that is not a whole number, including null or empty, becomes -1, so the procedure
      // still receives an integer.
      if ( !int.TryParse(modelId, out modId)) {
        modId = -1;
      }
      ado.clearParameters();
      ado.AddInputParameter("inModelId", modId);
      ado.CmdType = System.Data.CommandType.StoredProcedure;
      ado.CmdText = "GlbEdit.LoadStaticVariables";
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          newItem = new GeStepItem();
          // Column 0 is required.  It will be the actual value used in the where clause
          // Column1 is the display text for the item.
          newItem.ItemId = ado.GetInt32(0);
          newItem.ItemLabel = ado.GetString(1).Trim();
          // Column2 is the optional type parameter.
          items.Add(newItem);
        }// while read
        // add the all choice at the top of the list
        newItem = new GeStepItem();
        newItem.ItemId = -1;
        newItem.ItemLabel = "All";
        // Added inside the try after the rows, so All lands at index 0 and is missing only when
        // the read throws.
        items.Insert(0, newItem);
      } catch (Exception ex) {
        throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      } finally {
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }
      }
      return items;
    }
    /// <summary>
    /// Same procedure as LoadFiscalModelsListCountry, with an All entry of id -1 put first.
    /// </summary>
    public static List<GeStepItem> LoadFiscalModelsListSv() {
      GeStepItem newItem;
      List<GeStepItem> items = new List<GeStepItem>();
      ado.clearParameters();
      ado.CmdType = System.Data.CommandType.StoredProcedure;
      ado.CmdText = "GlbEdit.ModelsSelectionList";
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          newItem = new GeStepItem();
          // Column 0 is required.  It will be the actual value used in the where clause
          // Column1 is the display text for the item.
          newItem.ItemId = ado.GetInt32(0);
          newItem.ItemLabel = ado.GetString(1).Trim();
          // Column2 is the optional type parameter.
          items.Add(newItem);
        }// while read
        // add the all choice at the top of the list
        newItem = new GeStepItem();
        newItem.ItemId = -1;
        newItem.ItemLabel = "All";
        items.Insert(0, newItem);
      } catch (Exception ex) {
        throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      } finally {
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }
      }
      return items;
    }//LoadFiscalModelsListSv
    /// <summary>
    /// Same procedure and mapping as LoadFiscalModelsListCountry, again with no All entry.
    /// </summary>
    public static List<GeStepItem> LoadFiscalModelsList() {
      GeStepItem newItem;
      List<GeStepItem> items = new List<GeStepItem>();
      ado.clearParameters();
      ado.CmdType = System.Data.CommandType.StoredProcedure;
      ado.CmdText = "GlbEdit.ModelsSelectionList";
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          newItem = new GeStepItem();
          // Column 0 is required.  It will be the actual value used in the where clause
          // Column1 is the display text for the item.
          newItem.ItemId = ado.GetInt32(0);
          newItem.ItemLabel = ado.GetString(1).Trim();
          // Column2 is the optional type parameter.
          items.Add(newItem);
        }// while read
      } catch (Exception ex) {
        throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      } finally {
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }
      }
      return items;
    }//LoadFiscalModelsList
    /// <summary>
    /// Passes byType to GlbEdit.ReadGraphByType and returns its id and label rows in the order they
    /// come.
    /// </summary>
    public static List<GeStepItem> fillGraphNumTitles(int byType) {
      GeStepItem newItem;
      List<GeStepItem> items = new List<GeStepItem>();
      ado.clearParameters();
      ado.AddInputParameter("inByType", byType);
      ado.CmdType = System.Data.CommandType.StoredProcedure;
      ado.CmdText = "GlbEdit.ReadGraphByType";
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          newItem = new GeStepItem();
          // Column 0 is required.  It will be the actual value used in the where clause
          // Column1 is the display text for the item.
          newItem.ItemId = ado.GetInt32(0);
          newItem.ItemLabel = ado.GetString(1).Trim();
          // Column2 is the optional type parameter.
          items.Add(newItem);
        }// while read
      } catch (Exception ex) {
        throw new Exception("Unable to load the columns for the current step used by the Global Edit process.", ex);
      } finally {
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }
      }
      return items;
    }
  }//GeEvalFunctions
}
