using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.GlobalEditor;



namespace PRIVARA.GridEditor {
  /// <summary>
  /// This class defines all possible columns for a Global Edit grid.  The 
  /// actual grid is defined by the QueryId that fills the Display List.
  /// </summary>
  public class GridUserDisplayList {
    // Used to hold the sdId of the link date when it's needed
    const string sdLinkId = "sd_linkdateid";
    // List used to fill the grid display
    internal List<GridUserDisplay> gridDisplayList;
    // Database access
    IPhdAdo phdAdo;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="ado"></param>
    internal GridUserDisplayList(IPhdAdo ado) {
      // The connection is supplied by the caller. Methods here open it only when it is closed, and
      // close only what they opened themselves.
      phdAdo = ado;
    }//END constructor

    /// <summary>
    /// Fills the display list using the GridOptions passed.  Determines the
    /// columns that will be selected from the database based on the data
    /// available and the user options selected.
    /// </summary>
    /// <param name="option">Option for which grid to return</param>
    /// <param name="idCodeJoins">List to hold the Id Code joins needed</param>
    /// <param name="selectedIdCodeOption1">Option for categorizing 1</param>
    /// <param name="selectedIdCodeOption2">Option for categorizing 2</param>
    /// <param name="selectedIdCodeOption3">Option for categorizing 3</param>
    public void FillUserDisplayList(GridOptionTypesStruc option, List<string> idCodeJoins,
                                PRIVARA.GlobalEditor.GridEditor.IDCodeOptionStruc selectedIdCodeOption1, PRIVARA.GlobalEditor.GridEditor.IDCodeOptionStruc selectedIdCodeOption2,
                                PRIVARA.GlobalEditor.GridEditor.IDCodeOptionStruc selectedIdCodeOption3) {
      // Sequence is renumbered from 0 in read order. The database Sequence value sets the order
      // but is never copied into an element.
      int seq = 0;
      GridUserDisplay userGroup;
      GridUserDisplayElement userColumn;
      List<GridUserDisplayElement> userDisplayList = null;
      string groupLabel;
      string prevLabel = string.Empty;
      bool readRet;
      // Set only when this call opens the connection, so a connection the caller already had open
      // is left open in the finally block.
      bool reqClose = false;

      // Add the Query id to the ado
      phdAdo.clearParameters();
      // Parameters are cleared first so values left by an earlier command on the shared ado are
      // not sent with this query.
      phdAdo.AddInputParameter("inQueryId", option.QueryId);

      // Set up the display list - each item in the list is a new group in the grid,
      //   so there are 1 to ? available groups.
      if (gridDisplayList == null) {
        gridDisplayList = new List<GridUserDisplay>();
      } else {
        gridDisplayList.Clear();
      }//END if gridDisplayList

      // Set up the sql command and its text
      phdAdo.CmdType = CommandType.Text;     // Note: this option will be different for the Ids Codes
      // Finds the columns in the grid for the user to select
      phdAdo.CmdText = "select bc.GroupLabel, bc.BaseColumnId, bc.Sequence, bc.DisplayLabel, " +
                               "bc.EditStatus, bc.EditControlType, bc.DecimalPlaces, bc.ControlSource," +
                               "bc.AllowUserEdit, bc.IdCodeId, bc.label, bc.DataType, bc.MaxWidth, bc.DefaultValue, " +
                               "bc.AllowIncrement " +
                      "from phdDefaults.phdquery.BaseColumns bc " +
                      "where bc.BaseQueryId = @inQueryId and bc.Sequence > -500 " +
                      "order by bc.Sequence;";

      try {
        // Connect if closed
        if (phdAdo.State != ConnectionState.Open) {
          phdAdo.openConnection();
          reqClose = true;
        }//END connection is closed

        // Execute the query
        phdAdo.ExecuteReader();

        // Get the results
        readRet = phdAdo.Read();
        // A new group starts whenever the label changes, compared without case. If the same label
        // shows up again later, after a different one, it becomes a second group rather than
        // joining the first.
        while (readRet) {
          // Check for a label and if we need to set one.  If it is different, the create a new group.
          groupLabel = phdAdo.GetString(0).Trim();
          // The first row always starts a group when its label is non-empty, because prevLabel
          // starts empty.
          if (string.Compare(groupLabel, prevLabel, true) != 0) {
            userGroup = new GridUserDisplay();
            userGroup.GroupLabel = groupLabel;
            gridDisplayList.Add(userGroup);

            // Set the new group and add this display element to the new group
            prevLabel = groupLabel;
            userGroup.gridDisplayElement = new List<GridUserDisplayElement>();
            userDisplayList = userGroup.gridDisplayElement;
          }//END if groupLabel <> prevGroupLabel

          // Create new display element
          userColumn = new GridUserDisplayElement();
          userColumn.BaseColumnId = phdAdo.GetInt32(1);
          userColumn.Sequence = seq;
          // seq counts every column placed in every group, so Sequence is unique across the whole
          // grid and not just within a group.
          seq++;
          userColumn.IdCodeId = phdAdo.GetInt32(9);
          userColumn.DisplayLabel = phdAdo.GetString(3).Trim();
          userColumn.EditStatus = (GridEditStatusEnum)phdAdo.GetInt32(4);
          userColumn.EditControl = (GridEditControlEnum)phdAdo.GetByte(5);
          userColumn.DecimalPlaces = phdAdo.GetByte(6);
          userColumn.ControlSource = (GridEditSourceEnum)phdAdo.GetByte(7);
          userColumn.AllowUserEdit = phdAdo.GetBoolean(8);
          userColumn.IdCodeId = phdAdo.GetInt32(9);
          userColumn.IdCodeCol = phdAdo.GetString(10).Trim();
          userColumn.DataType = phdAdo.GetString(11).Trim();
          userColumn.MaxWidth = phdAdo.GetByte(12);
          userColumn.AllowIncrement = phdAdo.GetBoolean(14);
          // Add the element to the current display list
          userDisplayList.Add(userColumn);

          // Add the Id Code join if necessary
          if (userColumn.IdCodeId > 0) {
            idCodeJoins.Add(addIdCodeJoin(userColumn));
          }//END if are looking for an IdCode

          // Setup for the the idCode option if the case name was the
          //   requested column
          if (userColumn.DisplayLabel.Trim().ToUpper() == "CASE NAME") {
            // Add the idCodes is they are available
            //   Option 1
            if (selectedIdCodeOption1.BaseColumnId != -1) {
              userColumn = new GridUserDisplayElement();
              userColumn.BaseColumnId = selectedIdCodeOption1.BaseColumnId;
              userColumn.Sequence = seq;
              seq++;
              userColumn.IdCodeId = selectedIdCodeOption1.IdCodeId;
              // For real ID codes, underscores in the label become spaces. For example "Well_Type"
              // is shown as "Well Type".
              userColumn.DisplayLabel = (userColumn.IdCodeId > 0) ?
                                          selectedIdCodeOption1.DisplayLabel.Replace("_", " ").Trim() :
                                          selectedIdCodeOption1.DisplayLabel.Trim();
              userColumn.EditStatus = selectedIdCodeOption1.EditStatus;
              userColumn.EditControl = selectedIdCodeOption1.EditControlType;
              userColumn.DecimalPlaces = selectedIdCodeOption1.DecimalPlaces;
              userColumn.ControlSource = selectedIdCodeOption1.ControlSource;
              userColumn.AllowUserEdit = selectedIdCodeOption1.AllowUserEdit;
              userColumn.IdCodeId = selectedIdCodeOption1.IdCodeId;
              userColumn.IdCodeCol = selectedIdCodeOption1.ColumnLabel;
              userColumn.DataType = selectedIdCodeOption1.DataType;
              userColumn.MaxWidth = selectedIdCodeOption1.MaxWidth;
              // Add the element to the current display list
              userDisplayList.Add(userColumn);

              // Add the Id Code join if necessary
              if (userColumn.IdCodeId > 0) {
                idCodeJoins.Add(addIdCodeJoin(userColumn));
              }//END if are looking for an IdCode
            }//END if idOption1 is set

            // Option 2
            if (selectedIdCodeOption2.BaseColumnId != -1) {
              userColumn = new GridUserDisplayElement();
              userColumn.BaseColumnId = selectedIdCodeOption2.BaseColumnId;
              userColumn.Sequence = seq;
              seq++;
              userColumn.IdCodeId = selectedIdCodeOption2.IdCodeId;
              userColumn.DisplayLabel = (userColumn.IdCodeId > 0) ?
                                          selectedIdCodeOption2.DisplayLabel.Replace("_", " ").Trim() :
                                          selectedIdCodeOption2.DisplayLabel.Trim();
              userColumn.EditStatus = selectedIdCodeOption2.EditStatus;
              userColumn.EditControl = selectedIdCodeOption2.EditControlType;
              userColumn.DecimalPlaces = selectedIdCodeOption2.DecimalPlaces;
              userColumn.ControlSource = selectedIdCodeOption2.ControlSource;
              userColumn.AllowUserEdit = selectedIdCodeOption2.AllowUserEdit;
              userColumn.IdCodeId = selectedIdCodeOption2.IdCodeId;
              userColumn.IdCodeCol = selectedIdCodeOption2.ColumnLabel;
              userColumn.DataType = selectedIdCodeOption2.DataType;
              userColumn.MaxWidth = selectedIdCodeOption2.MaxWidth;
              // Add the element to the current display list
              userDisplayList.Add(userColumn);

              // Add the Id Code join if necessary
              if (userColumn.IdCodeId > 0) {
                idCodeJoins.Add(addIdCodeJoin(userColumn));
              }//END if are looking for an IdCode
            }//END if idOption2 is set

            // Option 3
            if (selectedIdCodeOption3.BaseColumnId != -1) {
              userColumn = new GridUserDisplayElement();
              userColumn.BaseColumnId = selectedIdCodeOption3.BaseColumnId;
              userColumn.Sequence = seq;
              seq++;
              userColumn.IdCodeId = selectedIdCodeOption3.IdCodeId;
              userColumn.DisplayLabel = (userColumn.IdCodeId > 0) ?
                                          selectedIdCodeOption3.DisplayLabel.Replace("_", " ").Trim() :
                                          selectedIdCodeOption3.DisplayLabel.Trim();
              userColumn.EditStatus = selectedIdCodeOption3.EditStatus;
              userColumn.EditControl = selectedIdCodeOption3.EditControlType;
              userColumn.DecimalPlaces = selectedIdCodeOption3.DecimalPlaces;
              userColumn.ControlSource = selectedIdCodeOption3.ControlSource;
              userColumn.AllowUserEdit = selectedIdCodeOption3.AllowUserEdit;
              userColumn.IdCodeId = selectedIdCodeOption3.IdCodeId;
              userColumn.IdCodeCol = selectedIdCodeOption3.ColumnLabel;
              userColumn.DataType = selectedIdCodeOption3.DataType;
              userColumn.MaxWidth = selectedIdCodeOption3.MaxWidth;
              // Add the element to the current display list
              userDisplayList.Add(userColumn);

              // Add the Id Code join if necessary
              if (userColumn.IdCodeId > 0) {
                idCodeJoins.Add(addIdCodeJoin(userColumn));
              }//END if are looking for an IdCode
            }//END if idOption3 is set

          }//END if set IdCodes due to option for column
          
          readRet = phdAdo.Read();
        }//END while reading

        // For Welbore Querries, we have to find Id Codes ourselves
        if (option.QueryId == (int)GridQueriesEnum.General) {
          AddIdCodes(userDisplayList, idCodeJoins, seq);
        }//END if get the welbore id codes

        // For test product generation
        if (option.QueryId == 11) {
          AddTestProducts(userDisplayList, seq);
        }
        
        // For product generation
        if ((option.QueryId == 1) ||
            (option.QueryId == 2)) {
          AddProducts(userDisplayList, seq);
        }//END if product generation

        // For set generation
        if (option.QueryId == (int)GridQueriesEnum.Ownership) {
          AddAdjOwnProducts(userDisplayList, seq);
        }

        // For Cutoff Grid
        if (option.QueryId == (int)GridQueriesEnum.EconEditor) {
          // Volume multipliers go in first. AddCutoffProducts then finds the link date column
          // again at its shifted position, so cutoff columns sit between the multipliers and the
          // link date.
          AddVolumeMultiProducts(userDisplayList, ref seq);
          AddCutoffProducts(userDisplayList, ref seq);
        }
      } catch (Exception e) {
        // Every failure during the fill, helper failures included, reaches the caller wrapped in
        // this single message.
        throw new Exception("Unable to load user display list.", e);
      } finally {
        // If our own connection, then close
        if (reqClose && (phdAdo.State != ConnectionState.Closed)) {
          phdAdo.closeConnection();
        }//END if reqclose
      }//END try/catch
    }//END FillUserDisplayList


    /// <summary>
    /// This method adds the available Id Codes into the grid.
    /// </summary>
    /// <param name="userDisplayList"></param>
    /// <param name="idCodeJoins"></param>
    /// <param name="seq"></param>
    private void AddIdCodes(List<GridUserDisplayElement> userDisplayList, List<string> idCodeJoins, int seq) {
      bool bFound;
      string cName;
      GridUserDisplay userGroup;
      GridUserDisplayElement userColumn;
      string groupLabel;
      string prevLabel = string.Empty;

      // We need to close the data reader because we will use
      //   the connection to read the SP result.
      phdAdo.CloseReader();    

      phdAdo.clearParameters();
      // The procedure is given the next free sequence value and the fixed value 2000.
      phdAdo.AddInputParameter("inLastId", seq);
      phdAdo.AddInputParameter("inSequence", 2000);
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "corp.loadIdCodesBaseQuery";
      phdAdo.ExecuteReader();
      // Loop through the does
      while (phdAdo.Read()) {
        // Check for a label and if we need to set one.  If it is different, the create a new group.
        groupLabel = phdAdo.GetString(0).Trim();
        // prevLabel starts empty here, so the first row from the procedure always opens a new
        // group, even when its label matches the last BaseColumns group.
        if (string.Compare(groupLabel, prevLabel, true) != 0) {
          userGroup = new GridUserDisplay();
          userGroup.GroupLabel = groupLabel;
          gridDisplayList.Add(userGroup);

          // Set the new group and add this display element to the new group
          prevLabel = groupLabel;
          userGroup.gridDisplayElement = new List<GridUserDisplayElement>();
          userDisplayList = userGroup.gridDisplayElement;
        }//END if groupLabel <> prevGroupLabel

        // Create new display element
        userColumn = new GridUserDisplayElement();
        userColumn.BaseColumnId = phdAdo.GetInt32(1);
        userColumn.Sequence = seq;
        seq++;
        userColumn.IdCodeId = phdAdo.GetInt32(9);
        // Check for column name = Idx_Name in display
        bFound = false;
        // Underscores become spaces before the duplicate check. For example "Lease_Name" becomes
        // "Lease Name".
        cName = phdAdo.GetString(3).Trim().Replace("_", " ");
        // Duplicates are checked only against the first group. A matching label gets " (Id Code)"
        // added, so "Lease Name" is shown as "Lease Name (Id Code)".
        for (int i = 0; i < gridDisplayList[0].gridDisplayElement.Count; i++) {
          if (string.Compare(gridDisplayList[0].gridDisplayElement[i].DisplayLabel, cName, true) == 0) {
            bFound = true;
            break;
          }//END if string

        }//END for each gridDispElement
        if (!bFound) {
          userColumn.DisplayLabel = cName;
        } else {
          userColumn.DisplayLabel = cName + " (Id Code)";
        }//END if bFound
        // Fill in the rest of the  columns
        userColumn.EditStatus = (GridEditStatusEnum)5;
        // Unlike BaseColumns, which reads bytes, these fields are read as Int32 and narrowed. A
        // value above 255 wraps when cast to byte.
        userColumn.EditControl = (GridEditControlEnum)phdAdo.GetInt32(5);
        userColumn.DecimalPlaces = (byte)phdAdo.GetInt32(6);
        userColumn.ControlSource = (GridEditSourceEnum)phdAdo.GetInt32(7);
        userColumn.AllowUserEdit = true;
        userColumn.IdCodeId = phdAdo.GetInt32(9);
        userColumn.IdCodeCol = phdAdo.GetString(10).Trim();
        userColumn.DataType = phdAdo.GetString(11).Trim();
        userColumn.MaxWidth = (byte)phdAdo.GetInt32(12);
        // Add the element to the current display list
        userDisplayList.Add(userColumn);

        // Add the Id Code join
        idCodeJoins.Add(addIdCodeJoin(userColumn));
      }//END while phdAdo.Read
    }//END AddIdCodes

    
    /// <summary>
    /// Adds one numeric column to the first group for each label returned by
    /// Corp.AllTestProductLabels.
    /// </summary>
    private void AddTestProducts(List<GridUserDisplayElement> userDisplayList, int seq) {
      GridUserDisplayElement userColumn;

      // We need to close the data reader because we will use
      //   the connection to read the SP result.
      phdAdo.CloseReader();    

      // Set up to read the product info
      phdAdo.clearParameters();
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "Corp.AllTestProductLabels";

      // Execute the SP
      phdAdo.ExecuteReader();

      // The products go into the first group
      userDisplayList = gridDisplayList[0].gridDisplayElement;

      // Loop through the does
      while (phdAdo.Read()) {
        // Setup to select the products
        userColumn = new GridUserDisplayElement();
        userColumn.Sequence = seq;
        seq++;
        // BaseColumnId is taken after the increment, so it is always Sequence + 1. For example seq
        // 20 gives Sequence 20 and BaseColumnId 21.
        userColumn.BaseColumnId = seq;
        userColumn.DisplayLabel = phdAdo.GetString(0).Trim();
        userColumn.EditStatus = (GridEditStatusEnum)4;
        userColumn.EditControl = GridEditControlEnum.NumericDouble;
        userColumn.DecimalPlaces = 3;
        userColumn.ControlSource = 0;
        userColumn.AllowUserEdit = true;
        userColumn.IdCodeId = 0;
        // The product label is used both as the header and as the column key in IdCodeCol.
        userColumn.IdCodeCol = phdAdo.GetString(0).Trim();
        userColumn.DataType = "System.Double";
        userColumn.MaxWidth = 0;
        // Add the element to the current display list
        userDisplayList.Add(userColumn);
      }//END while phdAdo.Read
    }//END AddTestProducts

    /// <summary>
    /// Add the products from the Corp product to the grid display
    /// </summary>
    /// <param name="userDisplayList"></param>
    /// <param name="seq"></param>
    private void AddProducts(List<GridUserDisplayElement> userDisplayList, int seq) {
      GridUserDisplayElement userColumn;

      // We need to close the data reader because we will use
      //   the connection to read the SP result.
      phdAdo.CloseReader();    

      // Set up to read the product info
      phdAdo.clearParameters();
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "corp.AllProductLabels";

      // Execute the SP
      phdAdo.ExecuteReader();

      // The products go into the first group
      userDisplayList = gridDisplayList[0].gridDisplayElement;

      // Loop through the does
      while (phdAdo.Read()) {
        // Setup to select the products
        userColumn = new GridUserDisplayElement();
        userColumn.Sequence = seq;
        seq++;
        // BaseColumnId is always Sequence + 1 here, because it is read after the increment.
        userColumn.BaseColumnId = seq;
        userColumn.DisplayLabel = phdAdo.GetString(0).Trim();
        userColumn.EditStatus = (GridEditStatusEnum)4;
        userColumn.EditControl = GridEditControlEnum.NumericDouble;
        userColumn.DecimalPlaces = 3;
        userColumn.ControlSource = 0;
        userColumn.AllowUserEdit = true;
        userColumn.IdCodeId = 0;
        userColumn.IdCodeCol = phdAdo.GetString(0).Trim();
        userColumn.DataType = "System.Double";
        userColumn.MaxWidth = 0;
        // Add the element to the current display list
        userDisplayList.Add(userColumn);
      }//END while phdAdo.Read
    }//END AddProducts


    /// <summary>
    /// Called for SEC Cutoff grid type only.  1st step in adding the Volume
    /// Multiplier products.
    /// </summary>
    /// <param name="userDisplayList"></param>
    /// <param name="seq"></param>
    private void AddVolumeMultiProducts(List<GridUserDisplayElement> userDisplayList, ref int seq) {
      GridUserDisplayElement userColumn;
      // If no link date column is found, index stays 0 and the multipliers go at the very front of
      // the first group.
      int index = 0;
      List<String> prodList;
      // We need to close the data reader because we will use
      //   the connection to read the SP result.
      phdAdo.CloseReader();

      // Find the available products
      prodList = findVolumeMultipProducts();

      // The products go into the first group
      userDisplayList = gridDisplayList[0].gridDisplayElement;

      // Find the Link date column - they need to go in front of it
      for (int i = 0; i < userDisplayList.Count; i++) {
        // The match is on the display label in lower case, compared with "sd_linkdateid". A label
        // that differs in more than case will not match.
        if (userDisplayList[i].DisplayLabel.ToLower() == sdLinkId) {
          index = i;
          // The products should be added immediately in front
          break;
        }//END if linkDateId
      }//END for each element in the list

      // Loop through the does
      for (int i = 0; i < prodList.Count; i++) {
        // Setup to select the products
        userColumn = new GridUserDisplayElement();
        userColumn.Sequence = seq;
        seq++;
        userColumn.BaseColumnId = seq;
        userColumn.DisplayLabel = prodList[i];
        userColumn.EditStatus = (GridEditStatusEnum)4;
        userColumn.EditControl = GridEditControlEnum.NumericDouble;
        userColumn.DecimalPlaces = 3;
        userColumn.ControlSource = 0;
        userColumn.AllowUserEdit = true;
        userColumn.IdCodeId = 0;
        userColumn.IdCodeCol = userColumn.DisplayLabel;
        userColumn.DataType = "System.Double";
        userColumn.MaxWidth = 0;
        // Add the element to the current display list.  Insert at the index + the Product Number
        //   so the products will be in the correct order.
        userDisplayList.Insert(index, userColumn);
        index++;
      }//END for each product
    }//END AddVolumeMultiProducts


    /// <summary>
    /// called for SEC Cutoff grid type only.  Returns the list of products the
    /// user has created volume multipliers.
    /// </summary>
    private List<string> findVolumeMultipProducts() {
      List<string> foundList = new List<string>();

      // Set up to read the product info
      phdAdo.clearParameters();
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "glbEdit.readVolumeMultiProducts";
      try {
        phdAdo.ExecuteReader();
        while (phdAdo.Read()) {
          foundList.Add(phdAdo.GetString(0).Trim());
        }//END while

      } catch (Exception ex) {
        throw new Exception("Unable to load the Volume Multiplier products.", ex);
      } finally {
        if (phdAdo.IsReaderOpen()) {
          phdAdo.CloseReader();
        }//END if reader is open
      }//END finally

      return foundList;
    }//END findVolumeMultipProducts


    /// <summary>
    /// Add the SEC cutoff products to the display list
    /// </summary>
    /// <param name="userDisplayList"></param>
    /// <param name="seq"></param>
    private void AddCutoffProducts(List<GridUserDisplayElement> userDisplayList, ref int seq) {
      GridUserDisplayElement userColumn;
      // This will start right after the link date
      int index = 14;

      // We need to close the data reader because we will use
      //   the connection to read the SP result.
      phdAdo.CloseReader();

      // Find the available products
      List<String> prodList = findCutoffProducts();

      // The products go into the first group
      userDisplayList = gridDisplayList[0].gridDisplayElement;

      // Find the Link date column - they need to go in front of it
      for (int i = 0; i < userDisplayList.Count; i++) {
        if (userDisplayList[i].DisplayLabel.ToLower() == sdLinkId) {
          index = i;
          // The products should be added immediately in front
          break;
        }//END if linkDateId
      }//END for each element in the list

      // Loop through the does
      for (int i = 0; i < prodList.Count; i++) {
        // Setup to select the products
        userColumn = new GridUserDisplayElement();
        userColumn.Sequence = seq;
        seq++;
        userColumn.BaseColumnId = seq;
        userColumn.DisplayLabel = prodList[i];
        userColumn.EditStatus = (GridEditStatusEnum)4;
        // Labels containing "Enabled" (the check is case-sensitive) become Boolean columns. Every
        // other label is a Double.
        if (prodList[i].Contains("Enabled")) {
          userColumn.EditControl = GridEditControlEnum.String;
          userColumn.DecimalPlaces = 3;
          userColumn.DataType = "System.Boolean";
        } else {
          userColumn.EditControl = GridEditControlEnum.NumericDouble;
          userColumn.DecimalPlaces = 3;
          userColumn.DataType = "System.Double";
        }//END if enabled or double
        userColumn.ControlSource = 0;
        userColumn.AllowUserEdit = true;
        userColumn.IdCodeId = 0;
        userColumn.IdCodeCol = userColumn.DisplayLabel;
        userColumn.MaxWidth = 0;
        // Add the element to the current display list.  Insert at the index + the Product Number
        //   so the products will be in the correct order.
        userDisplayList.Insert(index, userColumn);
        index++;
      }//END for each product
    }//END AddCutoffProducts


    /// <summary>
    /// called for SEC Cutoff grid type only.  Returns the list of products the
    /// user wants to create cutoffs on.
    /// </summary>
    private List<string> findCutoffProducts() {
      List<string> foundList = new List<string>();

      // Set up to read the product info
      phdAdo.clearParameters();
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "glbEdit.ReadCutoffProducts";
      try {
        phdAdo.ExecuteReader();
        while (phdAdo.Read()) {
          foundList.Add(phdAdo.GetString(0).Trim());
        }//END while

      } catch (Exception ex) {
        throw new Exception("Unable to load the Volume Multiplier products.", ex);
      } finally {
        if (phdAdo.IsReaderOpen()) {
          phdAdo.CloseReader();
        }//END if reader is open
      }//END finally

      return foundList;
    }//END findCutoffProducts



    /// <summary>
    /// Used to set up the products/multipliers for adjusted ownership grid
    /// </summary>
    /// <param name="userDisplayList"></param>
    /// <param name="seq"></param>
    private void AddAdjOwnProducts(List<GridUserDisplayElement> userDisplayList, int seq) {
      GridUserDisplayElement userColumn;
      List<string> adjustList = new List<string>();

      // We need to close the data reader because we will use
      //   the connection to read the SP result.
      phdAdo.CloseReader();

      // Get the needed columns for the products
      List<string> prodList = findAdjustedProducts();

      // Build up the adjustments
      adjustList.Add("WI");
      adjustList.Add("RI");
      adjustList.Add("NRI");
      adjustList.Add("Roy");

      // The products go into the first group
      userDisplayList = gridDisplayList[0].gridDisplayElement;

      // Loop through and make all the columns
      for (int prod = 0; prod < prodList.Count; prod++) {
        for (int adjust = 0; adjust < adjustList.Count; adjust++) {
          userColumn = new GridUserDisplayElement();
          userColumn.Sequence = seq;
          seq++;
          userColumn.BaseColumnId = seq;
          userColumn.DisplayLabel = prodList[prod] + " " + adjustList[adjust];
          userColumn.EditStatus = (GridEditStatusEnum)4;
          userColumn.EditControl = GridEditControlEnum.NumericDouble;
          userColumn.DecimalPlaces = 3;
          userColumn.ControlSource = 0;
          userColumn.AllowUserEdit = true;
          userColumn.IdCodeId = 0;
          userColumn.IdCodeCol = userColumn.DisplayLabel;
          userColumn.DataType = "System.Double";
          userColumn.MaxWidth = 0;
          // Add the element to the current display list
          userDisplayList.Add(userColumn);
        }//END for each adjustment
      }//END for each product

    }//END AddAdjOwnProducts


    /// <summary>
    /// Returns a list of product labels from the adjusted ownership table.
    /// </summary>
    /// <returns></returns>
    private List<string> findAdjustedProducts() {
      List<string> foundList = new List<string>();

      // Set up to read the product info
      phdAdo.clearParameters();
      phdAdo.CmdType = CommandType.Text;
      phdAdo.CmdText = "select distinct cp.CorpProductId, cp.Label\r\n" +
                       "  from Cases.AdjOwnership cao \r\n" +
                       "  inner join Corp.product cp on \r\n" +
                       "    cp.CorpProductId = cao.CorpProductId\r\n" +
                       "  order by cp.CorpProductId";

      try {
        phdAdo.ExecuteReader();
        while (phdAdo.Read()) {
          // Column 1 is the label. The id in column 0 is selected only so the results can be
          // ordered by it.
          foundList.Add(phdAdo.GetString(1).Trim());
        }//END while

      } catch (Exception ex) {
        throw new Exception("Unable to load the adjusted products.", ex);
      } finally {
        if (phdAdo.IsReaderOpen()) {
          phdAdo.CloseReader();
        }//END if reader is open
      }//END finally

      return foundList;
    }//END findAdjustedProducts


    /// <summary>
    /// Creates the SQL string for the IdCode joins
    /// </summary>
    /// <param name="userDisplay"></param>
    private string addIdCodeJoin(GridUserDisplayElement userDisplay) {
      // Setup Join
      string joinLabel = " cice" + userDisplay.IdCodeId.ToString();

      StringBuilder s = new StringBuilder();
      s.Append(" left outer join Cases.IdCodeEntry " + joinLabel +
               " on " + joinLabel + ".CaseCaseId = grid.CaseId and " +
               joinLabel + ".CorpIdCodeId = " + userDisplay.IdCodeId.ToString());

      return s.ToString();
    }//END addIdCodeJoin

  }//END GridUserDisplayList Class

  ///////////////////////////////////////////////////////////////////////////
  // Class to handle completions records
  ///////////////////////////////////////////////////////////////////////////
  /// <summary>
  /// This class must handle storing well records generically
  /// </summary>
  public class GridWbCompletions : GridEditSetCl {
    // Used for output to a work table for bulk inserts
    PRIVARA.PhdSql.Tables.Base.WorkTableCl userTable = null;
    int userId;

    /// <summary>
    /// Col Holding the Guid to identify which rows an Edit session is dealing with
    /// </summary>
    private const int GridGuidPos = 0;
    /// <summary>
    /// Base Project Column
    /// </summary>
    private const int projectIdPos = 1;
    /// <summary>
    /// Base Scenario Column
    /// </summary>
    private const int scenIdPos = 2;
    /// <summary>
    /// Base User Column
    /// </summary>
    private const int userIdPos = 3;
    /// <summary>
    /// Diff between cols in table and cols in class
    /// </summary>
    private const int defaultCols = 4;
    /// <summary>
    /// Used with the guid to identify which case is being dealt w/ in an edit session - should
    ///   always take the position after the guid col.
    /// </summary>
    private const int caseGuidPos = 6;
    int scenId;

    /// <summary>
    /// One generator serves every new row. Each new row takes two values from it, one for the
    /// wellbore and one for the completion.
    /// </summary>
    SequenceGenerator sg = new SequenceGenerator(-1, -1);


    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="g">Guid the identify the user table</param>
    public GridWbCompletions(Guid g)
      : base(g) {
    }//END constructor


    /// <summary>
    /// Overrides standard method to use a different set of sp's to merge the grid results
    ///   into the database.
    /// </summary>
    /// <param name="projectId">Project being edited</param>
    /// <param name="scenId">Scenario which contains the data for editing</param>
    /// <param name="userId">User accessing the data</param>
    /// <param name="gridTable">Data table holding the user edits that are to be changed</param>
    public override void SetData(int projectId, int scenId, int userId, DataTable gridTable) {
      // Keep the Cases within the table
      DataForEdit = gridTable;
      this.userId = userId;
      this.scenId = scenId;


      // Base class
      base.SetData(projectId, scenId, userId, gridTable);

      // The write happens after the base class has run. If it throws, UpdateComplete is not
      // raised.
      WriteTheData();

      RunWorkerCompletedEventArgs uLwArg = new RunWorkerCompletedEventArgs(null,
                                                                           new Exception(""),
                                                                           false);
      UpdateComplete(this, uLwArg);
    }//END SetData


    /// <summary>
    /// Checks if we need to add wb records - done only on needed edits to ensure
    ///   ther eis a matching wb record
    /// </summary>
    /// <param name="gridTable"></param>
    /// <returns>Always true</returns>
    private bool countWelboreRecords(DataTable gridTable) {
      bool rStatus = true;

      int cnt = gridTable.Rows.Count;
      var rows = gridTable.Select("Status = 3");

      return rStatus;
    }//END countWelboreRecords

    /// <summary>
    /// Overrides standard method to use a different set of sp's to merge the grid results
    ///   into the database.
    /// </summary>
    /// <returns>Nothing</returns>
    protected override void WriteTheData() {
      CurrentUserClass user = CurrentUserClass.Instance;

      // Removing the dashes leaves 32 characters, which are added to "glbEdit.WbCompletions" to
      // make a per-session table name.
      string fixed_gridGuid = GridGuid.ToString().Replace("-", "");

      int recordStat;
      int wbId;
      int completionId;

      try {
        // The work table has to exist, and its column defaults have to be set on DataForEdit,
        // before any row is bulk inserted.
        CreateUserTable(fixed_gridGuid);

        // Used for wb records:
        recordStat = DataForEdit.Columns.IndexOf("RecordStatus");
        wbId = DataForEdit.Columns.IndexOf("WellboreId");
        completionId = DataForEdit.Columns.IndexOf("CompletionId");

        //set up new records with sequencer
        for (int i=0; i < DataForEdit.Rows.Count; i++) {
          // Rows with RecordStatus 1 receive new WellboreId and CompletionId values from the
          // generator before they are uploaded. All other rows keep their ids.
          if (DataForEdit.Rows[i].Field<int>(recordStat) == (int)RecordStatus.Insert) {
            DataForEdit.Rows[i].SetField<int>(wbId, sg.NextValue);
            DataForEdit.Rows[i].SetField<int>(completionId, sg.NextValue);
          }
        }
        // Bulk insert the datatable into the work table
        BulkInsertEdit(fixed_gridGuid);

        // Merge the grid output results with the base tables
        MergeGridData("glbEdit.WbCompletions" + fixed_gridGuid);

      } finally {

        // Drop the temporary tables so memory is not overloaded
        userTable.DropTable();

      } //END try/finally
    }//END WriteTheData



    /// <summary>
    /// Used to call the sp's necessary to merge the grid changes into the user tables
    /// </summary>
    /// <param name="tname">Table that holds the user version of the data</param>
    private void MergeGridData(string tname) {
      // Call the sp to move the edits into the user tables
      ado.clearParameters();

      ado.AddInputParameter("ListTableName", tname);
      ado.AddInputParameter("inUserId", userId);

      // The procedure is given the work table name, the user and the application id.
      ado.AddInputParameter("inAppId", TableIdCl.AppId);

      // Set up for execution of the process phase
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "GridEdit.ProcessWbCompletions";

      // Remember to reset connection
      ado.openConnection();
      ado.ExecuteNonQuery();
      if (ado.State != ConnectionState.Closed) {
        ado.closeConnection();
      }//END if

    }//END MergeGridData

    ///<summary>
    ///     Creates the user table that will be used to upload the data into the glbEdit schema.
    /// </summary>
    /// <param name="s">Suffix for the name of the table.</param>
    private void CreateUserTable(string s) {
      // Create the table to capture the results of the worksheet
      userTable = new PRIVARA.PhdSql.Tables.Base.WorkTableCl(ado, "glbEdit.WbCompletions" + s);

      DataColumnCollection cols = DataForEdit.Columns;

      for (int i = 0; i < cols.Count; i++) {
        switch (cols[i].DataType.ToString()) {
          case "System.Int32":
            // Int32 columns are NOT NULL, except those whose name contains "perf" in any case,
            // which may hold nulls.
            if (cols[i].ColumnName.ToLower().Contains("perf")) {
              userTable.AddNullableColumn("[" + cols[i].ColumnName.Trim() + "]", "int");
            } else {
              userTable.AddColumn("[" + cols[i].ColumnName.Trim() + "]", "int", false);
            }//END if special case

            cols[i].DefaultValue = 0;
            break;

          case "System.String":
            // Strings are stored as nchar(60).
            userTable.AddNullableColumn("[" + cols[i].ColumnName.Trim() + "]", "nchar", 60);
            cols[i].DefaultValue = "";
            break;

          case "System.Double":
            userTable.AddNullableColumn("[" + cols[i].ColumnName.Trim() + "]", "float");
            cols[i].DefaultValue = 0.0;
            break;

          case "System.Boolean":
            // Booleans are stored as text in nchar(5), which is enough for "True" and "False".
            userTable.AddColumn("[" + cols[i].ColumnName.Trim() + "]", "nchar", 5, false);
            cols[i].DefaultValue = false;
            break;

          case "System.DateTime":
            userTable.AddNullableColumn("[" + cols[i].ColumnName.Trim() + "]", "Date");
            break;

          // Columns of any other type get no matching column in the work table.
          default:
            // No info available
            break;
        }//END switch
      }//END for each column

      // Add a sys id for the table
      userTable.AddColumn("SysId", "int", true);
      userTable.AddPkColumn("SysId", "");

      // create the wb table
      userTable.CreateTable();
    }//END CreateUserTable



    /// <summary>
    /// Used to bulk insert the user data into the table that will read the sp results
    /// </summary>
    /// <returns>Nothing</returns>
    private void BulkInsertEdit(string s) {
      // need to check if the datatable has any rows..you don't want an error if they don't exist
      // so guid should contain 32 chars..in the past I think the dash caused an issue too.
      if (DataForEdit.Rows.Count > 0) {
        ado.bulkInsert("glbEdit.WbCompletions" + s, DataForEdit, false);
      } //END if
    } //end
  }//END GridWbCompletions Class

  ///////////////////////////////////////////////////////////////////////////
  // Struct for monthly history - gives GE something to sort on
  ///////////////////////////////////////////////////////////////////////////
  public struct monthlyProd : IComparer<monthlyProd>, IComparable<monthlyProd> {
    public int caseid;
    public int prodId;
    public string caseName;
    public string label;
    public double amount;
    public DateTime d;

    public int CompareTo(monthlyProd struc) {
      int compareVal = caseid.CompareTo(struc.caseid);
      if (compareVal == 0) {
        compareVal = d.CompareTo(struc.d);
      }
      return compareVal;
    }//END CompareTo

    public int Compare(monthlyProd ls, monthlyProd rs) {
      int compareVal = ls.caseid.CompareTo(rs.caseid);
      if (compareVal == 0) {
        compareVal = ls.d.CompareTo(rs.d);
      }
      return compareVal;
    }//END Compare



  }
}//END namespace PRIVARA.GridEditor
