using System;
using System.Text;
using System.Data;
using System.Collections.Generic;
using PRIVARA.GlobalEditor;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;


namespace PRIVARA.GridEditor {
  public static class gridToolTipText {
    // Ado used to get at the ge tool tips
    static IPhdAdo ado = phdSqlDalCl.CreatePhdSqlDal(true, "");
    public const string invalidOptionMsg = "No Tool Tips Available.";

    /// <summary>
    /// Each list is loaded the first time its grid type is asked for. An empty list counts as not
    /// loaded, so it is fetched again on every call.
    /// </summary>
    static List<ToolTipLabels> priceTips;
    static List<ToolTipLabels> expensesTips;
    static List<ToolTipLabels> generalTips;
    static List<ToolTipLabels> monthlyTips;
    static List<ToolTipLabels> dailyTips;
    static List<ToolTipLabels> ownershipTips;
    static List<ToolTipLabels> investmentTips;
    static List<ToolTipLabels> shrinkageTips;


    public static string LinkDateTip {
      get {
        // Always returns an empty string.
        return "";
      }
    }//END LinkDateTip

    /// <summary>
    /// Returns the tool tip for the price deck label
    /// </summary>
    /// <returns></returns>
    public static string PriceDeckTip {
      get {
        return "";
      }
    }//END PriceDeckTip


    /// <summary>
    /// Returns the tool tip for the price stream label
    /// </summary>
    /// <returns></returns>
    public static string PriceStreamTip {
      get {
        return "";
      }
    }//END PriceStreamTip


    /// <summary>
    /// Returns the tool tip for the price model label
    /// </summary>
    /// <returns></returns>
    public static string PriceModelTip {
      get {
        return "";
      }
    }//END PriceModelTip


    /// <summary>
    /// Returns the tool tip for the product label
    /// </summary>
    /// <returns></returns>
    public static string ProductTip {
      get {
        return "";
      }
    }//END ProductTip


    /// <summary>
    /// Returns the tool tip for the unit label
    /// </summary>
    /// <returns></returns>
    public static string UnitTip {
      get {
        return "";
      }
    }//END UnitTip


    /// <summary>
    /// Returns the tool tip for the segment length label
    /// </summary>
    /// <returns></returns>
    public static string SegmentLengthTip {
      get {
        return "";
      }
    }//END SegmentLengthTip


    /// <summary>
    /// Returns the tool tip for the sequence label
    /// </summary>
    /// <returns></returns>
    public static string SequenceTip {
      get {
        return "";
      }
    }//END SequenceTip


    /// <summary>
    /// Returns the tool tip for the given column of the given grid type
    /// </summary>
    /// <returns></returns>
    public static string GeToolTip(GridOptions typeOption, string columnName) {
      string ret;

      // Any grid type without a case below gets invalidOptionMsg.
      switch (typeOption) {
        case GridOptions.Shrinkage:
          // Load the list if they are not done already
          if ((shrinkageTips == null) || (shrinkageTips.Count <= 0)) {
            shrinkageTips = LoadToolTips("Shrinkage");
          }
          // Find the tooll tip given the column name
          ret = getListElement(shrinkageTips, columnName);
          break;
        case GridOptions.Revenue:
          // Load the list if they are not done already
          if ((priceTips == null) || (priceTips.Count <= 0)) {
            priceTips = LoadToolTips("Prices");
          }
          // Find the tooll tip given the column name
          ret = getListElement(priceTips, columnName);

          break;
        case GridOptions.Expenses:
          // Load the list if they are not done already
          if ((expensesTips == null) || (expensesTips.Count <= 0)) {
            expensesTips = LoadToolTips("Expenses");
          }
          // Find the tooll tip given the column name
          ret = getListElement(expensesTips, columnName);
          break;
        case GridOptions.GeneralInfo:
          // Load the list if they are not done already
          if ((generalTips == null) || (generalTips.Count <= 0)) {
            // The label passed to the procedure includes the trailing period.
            generalTips = LoadToolTips("General Info.");
          }
          // Find the tooll tip given the column name
          ret = getListElement(generalTips, columnName);
          break;
        case GridOptions.MonthlyHist:
          // Load the list if they are not done already
          if ((monthlyTips == null) || (monthlyTips.Count <= 0)) {
            monthlyTips = LoadToolTips("MonthlyHistory");
          }
          // Find the tooll tip given the column name
          if ((columnName != "Case ID") && (columnName != "Case Name") && (columnName != "Date")) {
            columnName = "Product";
          }
          ret = getListElement(monthlyTips, columnName);
          break;
        case GridOptions.DailyData:
          // Load the list if they are not done already
          if ((dailyTips == null) || (dailyTips.Count <= 0)) {
            dailyTips = LoadToolTips("DailyHistory");
          }
          // Find the tooll tip given the column name
          if ((columnName != "Case ID") && (columnName != "Case Name") && (columnName != "Date")) {
            columnName = "Product";
          }
          ret = getListElement(dailyTips, columnName);
          break;
        case GridOptions.Ownership:
          // Load the list if they are not done already
          if ((ownershipTips == null) || (ownershipTips.Count <= 0)) {
            ownershipTips = LoadToolTips("Ownership");
          }
          // Find the tooll tip given the column name
          ret = getListElement(ownershipTips, columnName);
          break;
        case GridOptions.Investments:
          // Load the list if they are not done already
          if ((investmentTips == null) || (investmentTips.Count <= 0)) {
            investmentTips = LoadToolTips("Investments");
          }
          // Find the tooll tip given the column name
          ret = getListElement(investmentTips, columnName);
          break;
        default:
          ret = invalidOptionMsg;
          break;
      }//END switch typeOption
      return ret;
    }//END GeToolTip


    /// <summary>
    /// Loads the tool tips from the current defaults database
    /// </summary>
    /// <param name="gridTypeLabel">Grid to fill</param>
    /// <returns>List containing the id and the tooltip</returns>
    public static List<ToolTipLabels> LoadToolTips(string gridTypeLabel) {
      // List to return
      List<ToolTipLabels> tipsList = new List<ToolTipLabels>();

      // Set up the sp for reading the tool tips
      ado.clearParameters();
      ado.AddInputParameter("InLabel", gridTypeLabel);
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "phdDefaults.defaults.loadGeToolTips";
      try {
        // Opens the connection on every call and always closes it, even when reading fails.
        ado.openConnection();
        // Execute the reader
        ado.ExecuteReader();
        while (ado.Read()) {
          // Get the tool tip struc and fill it
          ToolTipLabels tip = new ToolTipLabels();
          tip.IdLabel = ado.GetString(0).Trim();
          tip.tooTip = ado.GetString(1).Trim();
          tipsList.Add(tip);
        }//END while
      } finally {
        if (ado.State != ConnectionState.Closed) {
          ado.closeConnection();
        }//END if
      }//END finally try/catch
      
      return tipsList;
    }//END LoadToolTips



    /// <summary>
    /// Fetches the tooll tip from the string in the list.  They should be sorted so we can find faster.
    /// </summary>
    /// <param name="list">List to search</param>
    /// <param name="searchStr">Name in the id field of the struc we are after</param>
    /// <returns>The tooltip associated with the passed id</returns>
    private static string getListElement (List<ToolTipLabels> list, string searchStr) {
      // Create the structure to find
      ToolTipLabels findTip = new ToolTipLabels();
      findTip.IdLabel = searchStr;

      int findIndex = list.BinarySearch(findTip);
      string ret;
      // Check for found or not
      if (findIndex >= 0) {
        // Found - pull the id from the current element
        ret = list[findIndex].tooTip;
      } else {
        // Not found - return no tip available string
        ret = "No Tool Tip Available.";
      }//END if binary search

      return ret;
    }//END getListElement

  }//END gridToolTipText Static class


  /// <summary>
  /// Structure to handle comparing the tool tips
  /// </summary>
  public class ToolTipLabels : IComparable<ToolTipLabels> {

    public string IdLabel;
    public string tooTip;
    /// <summary>
    /// Used to compare this tool tip struc to the passed struc
    /// </summary>
    /// <param name="struc">Tooltip for comparision</param>
    /// <returns>Which of the passed elements is higher in the sort</returns>
    public int CompareTo(ToolTipLabels struc) {
        return string.Compare(IdLabel, struc.IdLabel, true);
    }//END CompareTo

  }//END ToolTipLabels Class
}//END namespace PRIVARA.GridEditor
