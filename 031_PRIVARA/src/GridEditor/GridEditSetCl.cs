using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using System.Data;
using System.ComponentModel;

using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Common;
using System.Globalization;
using PRIVARA.PhdSql.Evaluation;
using PRIVARA.GlobalEditor;
using PRIVARA.Constants;
using PRIVARA.EventManager;

namespace PRIVARA.GridEditor
{
  /// <summary>
  /// Base class for grid edit writers. It converts link date strings, logs errors and reports
  /// completion through the event manager.
  /// </summary>
  public class GridEditSetCl
  {
    #region Fields
    /// <summary>
    /// Positions of the four key columns that every update table starts with; PrimeDefaults fills
    /// them by index.
    /// </summary>
    private const int GridGuidPos = 0;
    private const int projectIdPos = 1;
    private const int scenIdPos = 2;
    private const int userIdPos = 3;
    protected BackgroundWorker bgw;
    protected IPhdAdo ado;
    protected Guid GridGuid;
    protected DataTable DataForEdit;

    private PhdEventMgrCl evMgr = PhdEventMgrCl.EventManager;
    #endregion

    #region Constructors
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="g">Supplies the Guid for the current analysis session. This guid is used
    /// as an ID for all data being edited by the user (i.e. there will only be one at a time).</param>
    public GridEditSetCl(Guid g)
    {
      GridGuid = g;
      ado = phdSqlDalCl.CreatePhdSqlDal(true, "");
    }
    #endregion

    #region Methods
    /// <summary>
    /// Only wires up the background worker. Derived classes build their tables and start the work
    /// themselves.
    /// </summary>
    public virtual void SetData(int projectId, int scenId, int userId, DataTable gridTable)
    {
      bgw = new BackgroundWorker();
      bgw.WorkerSupportsCancellation = true;
      bgw.DoWork += new DoWorkEventHandler(Dotheupdate);
      bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UpdateComplete);
    }
    /// <summary>
    /// Executes the background worker which then fires the do the work thread.
    /// </summary>
    protected void StartWorker()
    {
      // State is set up.
      bgw.RunWorkerAsync();
    }
    /// <summary>
    /// Gives default values for the input parameters required by every call.
    /// </summary>
    /// <param name="projectId">Supplies the project id.</param>
    /// <param name="scenId">Supplies the client scenario id.</param>
    /// <param name="userId">Supplies the user id.</param>
    /// <param name="dr">Supplies the data row to be updated.</param>
    protected void PrimeDefaults(int projectId, int scenId, int userId, DataRow dr)
    {
      dr[GridGuidPos] = GridGuid;
      dr[projectIdPos] = projectId;
      dr[scenIdPos] = scenId;
      dr[userIdPos] = userId;
    }
    /// <summary>
    /// Writes the data back into the database.
    /// </summary>
    protected virtual void WriteTheData()
    {
      // Make one up.
      throw new Exception("Method must be overloaded in a derived class.");
    }
    /// <summary>
    /// Catches the "OK, the sp is done." event from the background worker thread.
    /// </summary>
    /// <param name="sender">Supplies the calling object.</param>
    /// <param name="args">Supplies the result args from the thread.</param>
    protected void UpdateComplete(object sender, RunWorkerCompletedEventArgs args)
    {
      // The results are looked up by application id, not by the grid guid.
      GridEditResultList results = new GridEditResultList((TableIdCl.AppId));

      // If there are any, they are in a txt file.
      results.ReadResults();

      string outString = SaveTextResults(results);

      // Get back to the form.
      PhdEventArgs<string> eventArgs;
      // A null file name means no errors were logged, so the form gets the literal text "No
      // Errors".
      if (outString == null)
      {
        eventArgs = new PhdEventArgs<string>("GridEdit", "No Errors");
      }
      else
      {
        eventArgs = new PhdEventArgs<string>("GridEdit", outString);
      }
      // The form listens for "GridEditComplete"; the payload is either "No Errors" or the path to
      // the error file.
      evMgr.Fire<PhdEventArgs<string>>("GridEditComplete", evMgr, eventArgs);
    }
    /// <summary>
    /// Catches the exceptions from thread failures and writes it out to the results table.
    /// </summary>
    /// <param name="textMsg"></param>
    protected void UpdateException(string textMsg)
    {
      bool needOpen = false;
      ado.clearParameters();

      ado.AddInputParameter<Guid>("inGuid", GridGuid);
      ado.AddInputParameter<int>("inUserId", 0);
      ado.AddInputParameter<int>("inCaseId", 0);
      ado.AddInputParameter<string>("inTextMsg", textMsg);

      ado.CmdType = CommandType.Text;
      // The parameter is added as inUserId but used as @inUSerId; this works only as long as the
      // server matches names without regard to case.
      ado.CmdText = "insert into GlbEdit.EditErrorLog(EditGuid, UserId, CaseId, textMessage)\r\n" +
                    "          values(@inGuid, @inUSerId, @inCaseId, @inTextMsg); ";
      // Opens the connection only if it is not already open, and closes it only in that case, so a
      // caller's open connection stays open.
      if (ado.State != ConnectionState.Open)
      {
        ado.openConnection();
        needOpen = true;
      }

      ado.ExecuteNonQuery();
      ado.CloseReader();
      if (needOpen)
      {
        ado.closeConnection();
      }
    }
    /// <summary>
    /// Thrown an error directly into the error log from the grid edit window.
    /// </summary>
    /// <param name="textMsg"></param>
    /// <param name="caseId"></param>
    protected void AddErrorLog(string textMsg, int caseId)
    {
      bool needOpen = false;
      ado.clearParameters();

      ado.AddInputParameter<Guid>("inGuid", GridGuid);
      ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
      ado.AddInputParameter<int>("inCaseId", caseId);
      ado.AddInputParameter<string>("inTextMsg", textMsg);

      ado.CmdType = CommandType.Text;
      ado.CmdText = "insert into GlbEdit.EditErrorLog(EditGuid, UserId, CaseId, textMessage)\r\n" +
                    "          values(@inGuid, @inUSerId, @inCaseId, @inTextMsg); ";
      if (ado.State != ConnectionState.Open)
      {
        ado.openConnection();
        needOpen = true;
      }

      ado.ExecuteNonQuery();
      ado.CloseReader();
      if (needOpen)
      {
        ado.closeConnection();
      }
    }
    /// <summary>
    /// Builds a comma delineated string to send back to the option class.
    /// </summary>
    /// <param name="resultsList">Supplies the list of results read back from the database.</param>
    /// <returns>Returns null if there are no errors to report, otherwise the name of the file listing each error.</returns>
    protected string SaveTextResults(GridEditResultList resultsList)
    {
      StreamWriter sw;
      string fileName;
      StringBuilder outString = new StringBuilder();

      // Open a text file.
      fileName = Directory.GetCurrentDirectory() + "\\temp\\" + GridGuid.ToString() + ".txt";
      // The file is always created and overwritten, even when there are no results, so an empty
      // file for this guid stays on disk. The temp folder must already exist under the working
      // directory.
      sw = new StreamWriter(fileName, false, Encoding.ASCII);

      if (resultsList.results.Count > 0)
      {
        GridEditResult result;
        for (int i = 0; i < resultsList.results.Count; i++)
        {
          result = resultsList.results[i];
          // Case id is left-aligned in five characters, e.g. 42 becomes "42   ", followed directly
          // by the case name and message with no separator.
          outString.Append(string.Format("{0,-5}", result.CaseId.ToString()) + result.CaseName + result.textMessage);

          // write it out.
          sw.WriteLine(outString.ToString());
          outString.Remove(0, outString.Length);
        }
      }
      else
      {
        // Returning null signals "no errors" to UpdateComplete.
        fileName = null;
      }

      sw.Close();
      return (fileName);
    }

    private void Dotheupdate(object sender, DoWorkEventArgs args)
    {
      if ((sender as BackgroundWorker).CancellationPending)
      {
        // Should not be normal.
        return;
      }
      // Dispatches to the virtual WriteTheData; the base version throws, so the worker only does
      // useful work for a derived class that overrides it.
      WriteTheData();
    }
    /// <summary>
    /// Takes the link date column of linkdate strings and converts it to a link date id. This also sets the
    /// case id and the date to be the link date that is associated with the link date id.
    /// </summary>
    /// <param name="option">Supplies the comparison option as well as the submit option.</param>
    /// <remarks>The fields are as follows: user enters link date in the date column, which has the formatted data in it. It puts the link
    /// date string into ld_LinkDateStr. The link date string is validated and separated out into it's component pieces. These pieces are then
    /// put into the appropriate link date columns as a single row in the grid. When this row is returned in a comparison the string data is shown
    /// in the date column and the has the link date string has the unformatted date in the column ld_LinkDateStr. In the case of a new case row
    /// added to a comparison the blank space is put into the date column and the link date string column is blank.</remarks>
    protected void StringsToLinkDates(GridOptions option)
    {
      DataRow dr;
      CorpLinkDateStruc ld;
      string ldStr;

      int ldId = 0;
      int caseId;
      int datePos = 0;
      int seqPos;
      int dateType = 0;
      int linkType;
      int linkSegment;
      int productId;
      int linkOffset;
      int ldMultCum;
      int invalidPos;
      int ldPos;

      // Defaults to the Investments option
      // ****************** Eco Options Tabs. ***************************
      if (option == GridOptions.EcoOptions)
      {
        EcoOptionsLinkDates(option);
        return;
      }
      // ******************** End of the Eco Options Tabs. ***********************

      // Standard Investments, Expenses, Revenue, Price Escalation, Price Differentials.
      if (option == GridOptions.Ownership)
      {
        // Only Ownership uses a sequence column. For the other options seqPos stays 0 and is never
        // read.
        seqPos = DataForEdit.Columns.IndexOf("Sequence");
      }
      else
      {
        seqPos = 0;
      }
      ldId = DataForEdit.Columns.IndexOf("ld_LinkDateId");
      // Tables without an ld_LinkDateId column have no link dates, so they are left untouched.
      if (ldId >= 0)
      {
        caseId = DataForEdit.Columns.IndexOf("ld_CaseCaseId");
        switch (option)
        {
          case GridOptions.Investments:
            datePos = DataForEdit.Columns.IndexOf("Inv. Date");
            break;

          case GridOptions.Ownership:
            datePos = DataForEdit.Columns.IndexOf("Rev. Date");
            break;

          case GridOptions.Revenue:
          case GridOptions.PriceEscalation:
          case GridOptions.PriceDifferential:
            datePos = DataForEdit.Columns.IndexOf("Pri. Date");
            break;

          case GridOptions.Expenses:
            datePos = DataForEdit.Columns.IndexOf("Exp. Date");
            break;

          case GridOptions.Shrinkage:
            datePos = DataForEdit.Columns.IndexOf("Shr. Date");
            break;

          case GridOptions.StaticVariables:
            datePos = DataForEdit.Columns.IndexOf("Date");
            dateType = DataForEdit.Columns.IndexOf("Type");
            break;

          // These options leave datePos at 0, so the first column would be read as the date string
          // if such a table had link date columns.
          case GridOptions.GeneralInfo:
            break;

          case GridOptions.ProductGravity:
            break;
            // This should never happen.
          case GridOptions.MonthlyHist:
            break;

          case GridOptions.EcoOptions:
            break;

          case GridOptions.TestData:
            break;
        }

        linkType = DataForEdit.Columns.IndexOf("ld_LinkType");
        linkOffset = DataForEdit.Columns.IndexOf("ld_Offset");
        productId = DataForEdit.Columns.IndexOf("ld_ProductId");
        linkSegment = DataForEdit.Columns.IndexOf("ld_LinkSegment");
        ldMultCum = DataForEdit.Columns.IndexOf("ld_CumVal");
        invalidPos = DataForEdit.Columns.IndexOf("ld_Invalid");
        ldPos = DataForEdit.Columns.IndexOf("LinkDateStr");
        for (int i = 0; i < DataForEdit.Rows.Count; i++)
        {
          dr = DataForEdit.Rows[i];
          // User is not allowed to peek the type of link date on event types (i.e. revenue payout and so forth.)
          if (option == GridOptions.Ownership)
          {
            // Rows with sequence 0 or less are the fixed event rows, and their link date is not
            // converted.
            if (dr.Field<int>(seqPos) <= 0)
            {
              continue;
            }
          }

          // Only need to convert non-static and static labeled VALUE link date static variables.
          if (option == GridOptions.StaticVariables)
          {
            // If the type is anything but Unit Value or Constant VALUE then skip it.
            if (dateType > 0 && dr.Field<string>(dateType) == "Value")
            {
              continue;
            }
          }

          ldStr = dr.Field<string>(datePos);

          // If it is a value it is not yet an Id and needs to be converted. (See the GridDisplayClass for the injection, it will be
          // like so "2004-04OF" if it is not a failure. This will convert it correctly.>
          if (option == GridOptions.Ownership)
          {
            // Ownership parses with the second flag set to true; every other option parses with
            // both flags false.
            ld = LinkDateStrings.StringToLd(ldStr, true, false);
          }
          else
          {
            ld = LinkDateStrings.StringToLd(ldStr, false, false);
          }

          // The StringToLD uses the W.I. date as default. This can be affected when going to actuals.
          if (ValidLinkDate(ld, option))
          {
            // Must do it this way://///////////////////////////////////////
            // Sequence number has to be set up front. The sequence number is determined
            // in the UpdateUtility table due to the event nature revenue/price payout. It starts out
            // with a -99 and the table is either expanded with a select from the existing data or put out
            // there to fill in on a change of case. Therefore these lines.
            // WARNING: The DataTable cannot have a null in it. This bit of code will create the LinkId if it is missing.
            if (dr[ldId] == DBNull.Value)
            {
              // Rows that have no id yet get -1, so later integer reads do not fail on DBNull.
              // Existing ids are written back unchanged.
              dr.SetField<int>(ldId, -1);
            }
            else
            {
              dr.SetField<int>(ldId, dr.Field<int>(ldId));
            }

            dr.SetField<int>(caseId, ld.CaseCaseId);
            // The stored date is always en-US short format (M/d/yyyy), whatever the machine's
            // culture.
            dr.SetField<string>(datePos, ld.LinkDate.ToString("d", new CultureInfo("en-us")));
            dr.SetField<int>(linkType, (int)ld.LinkType);
            dr.SetField<int>(linkOffset, ld.Offset);
            dr.SetField<int>(productId, ld.ProductId);
            dr.SetField<int>(linkSegment, ld.LinkSegment);
            dr.SetField<double>(ldMultCum, ld.CumVal);
            dr.SetField<bool>(invalidPos, false);
            dr.SetField<string>(ldPos, ldStr);
          }
          else
          {
            dr.SetField<bool>(invalidPos, true);
            // The NOW value will be overwritten during the update. So the kid knows what the point of failure is.
            dr.SetField<string>(datePos, System.DateTime.Now.ToString("d", new CultureInfo("en-us")));

            if (ldPos >= 0)
            {
              dr.SetField<string>(ldPos, ldStr);
            }
          }
        }
      }
    }
    #endregion Methods

    #region Link dates for Eco Options.

    /// <summary>
    /// Takes the special start/kill or junction date columns of link date strings and converts it to so many link date id components.
    /// </summary>
    /// <param name="option"></param>
    private void EcoOptionsLinkDates(GridOptions option)
    {
      DataRow dr;
      CorpLinkDateStruc ld;
      string ldStr;

      int ldId = 0;
      int caseId;
      int datePos = 0;
      int linkType;
      int linkSegment;
      int productId;
      int linkOffset;
      int ldMultCum;
      int invalidPos;
      int ldPos;
      int isProjectPos;
      bool isStartDate = false;

      // If it is a recom option.
      int isRecompletion;
      string recompStr = "IsRecompletion";

      // Only two tables to process.
      for (int i = 1; i <= 2; ++i)
      {
        string caseName;
        string datePosName;
        string linkTypeName;
        string linkOffsetName;
        string productIdName;
        string linkSegmentName;
        string multCumName;
        string invalidName;
        string ldStrName;

        if (i == 1)
        {
          ldId = DataForEdit.Columns.IndexOf("sd_LinkDateId");
          datePosName = "Start Date";

          // New datetable name.
          caseName = "sd_CaseCaseId";
          linkTypeName = "sd_LinkType";
          linkOffsetName = "sd_Offset";
          productIdName = "sd_ProductId";
          linkSegmentName = "sd_Link_Segment";
          multCumName = "sd_CumVal";
          invalidName = "sd_Invalid";
          ldStrName = "sd_LinkDateStr";
          // isStartDate is false on the start pass and true on the kill pass, and it is passed
          // straight into StringToLd. The variable's name does not match the pass it is used in.
          isStartDate = false;
        }
        else
        {
          ldId = DataForEdit.Columns.IndexOf("kd_LinkDateId");

          // New datetable name.
          caseName = "kd_CaseCaseId";
          datePosName = "Kill Date";
          linkTypeName = "kd_LinkType";
          linkOffsetName = "kd_Offset";
          productIdName = "kd_ProductId";
          linkSegmentName = "kd_Link_Segment";
          multCumName = "kd_CumVal";
          invalidName = "kd_Invalid";
          ldStrName = "kd_LinkDateStr";
          isStartDate = true;
        }
        if (ldId >= 0)
        {
          caseId = DataForEdit.Columns.IndexOf(caseName);
          datePos = DataForEdit.Columns.IndexOf(datePosName);
          linkType = DataForEdit.Columns.IndexOf(linkTypeName);
          linkOffset = DataForEdit.Columns.IndexOf(linkOffsetName);
          productId = DataForEdit.Columns.IndexOf(productIdName);
          linkSegment = DataForEdit.Columns.IndexOf(linkSegmentName);
          ldMultCum = DataForEdit.Columns.IndexOf(multCumName);
          invalidPos = DataForEdit.Columns.IndexOf(invalidName);
          ldPos = DataForEdit.Columns.IndexOf(ldStrName);

          // Do the update/////////////////////////////////////////////////.
          for (int j = 0; j < DataForEdit.Rows.Count; ++j)
          {
            dr = DataForEdit.Rows[j];
            isProjectPos = DataForEdit.Columns.IndexOf("IsProjectCase");
            ldStr = dr.Field<string>(datePos);
            ld = LinkDateStrings.StringToLd(ldStr, false, isStartDate);
            // Reads the stored id as an int; a null in the id column gives -1.
            ld.LinkDateId = dr[ldId] == DBNull.Value ? -1 : DataForEdit.Rows[j].Field<int>(ldId);

            // Must do it this way://///////////////////////////////////////
            // Sequence number has to be set up front. The sequence number is determined
            // in the UpdateUtility table due to the event nature revenue/price payout. It starts out
            // with a -99 and the table is either expanded with a select from the existing data or put out
            // there to fill in on a change of case. Therefore these lines.
            // WARNING: The DataTable cannot have a null in it. This bit of code will create the LinkId if it is missing.
            if (isStartDate)
            {
              dr.SetField<int>(ldId, ld.LinkDateId);
              dr.SetField<int>(caseId, ld.CaseCaseId);
              dr.SetField<string>(datePos, ld.LinkDate.ToString("d", new CultureInfo("en-us")));
              dr.SetField<int>(linkType, (int)ld.LinkType);
              dr.SetField<int>(linkOffset, ld.Offset);
              dr.SetField<int>(productId, ld.ProductId);
              dr.SetField<int>(linkSegment, ld.LinkSegment);
              dr.SetField<double>(ldMultCum, ld.CumVal);
              dr.SetField<bool>(invalidPos, false);
              dr.SetField<string>(ldPos, ldStr);
            }
            else
            {
              dr.SetField<string>(datePos, ld.LinkDate.ToString("d", new CultureInfo("en-us")));
            }

            // This needs to lock the user out if the item is not added.
            isRecompletion = dr.Field<int>(recompStr);
            // i == 1 means the start date pass. Recompletion rows accept a wider set of link
            // types.
            if (ValidEcoOptionLinkDate(ld, (i == 1), (isRecompletion > 0)))
            {
              // need to fill in bits that are usually done by the sql, however we are not
              // sending that back in the case of a linked unit.
              if (dr.Field<int>(isProjectPos) <= 0 && isRecompletion > 0)
              {
                dr.SetField<int>(ldId, ld.LinkDateId);
                dr.SetField<int>(caseId, ld.CaseCaseId);
                dr.SetField<string>(datePos, ld.LinkDate.ToString("d", new CultureInfo("en-us")));
                dr.SetField<int>(linkType, (int)ld.LinkType);
                dr.SetField<int>(linkOffset, ld.Offset);
                dr.SetField<int>(productId, ld.ProductId);
                dr.SetField<int>(linkSegment, ld.LinkSegment);
                dr.SetField<double>(ldMultCum, ld.CumVal);
              }

              dr.SetField<bool>(invalidPos, false);
              dr.SetField<string>(ldPos, ldStr);
            }
            else
            {
              dr.SetField<bool>(invalidPos, true);
              // The NOW value will be overwritten during the update. So the kid knows what the point of failure is.
              dr.SetField<string>(datePos, System.DateTime.Now.ToString("d", new CultureInfo("en-us")));

              if (ldPos >= 0)
              {
                dr.SetField<string>(ldPos, ldStr);
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Validates the link dates if options are not Eco Options.
    /// </summary>
    /// <param name="ld"></param>
    /// <param name="option"></param>
    /// <returns></returns>
    private bool ValidLinkDate(CorpLinkDateStruc ld, GridOptions option)
    {
      bool valid = false;

      switch (option)
      {
        case GridOptions.Ownership:
          switch (ld.LinkType)
          {
            // We cannot at this point lend to ld_StartDate bit we can at least get the sd_<items> in there.
            case Link_DatesEnum.Link_Start:
            case Link_DatesEnum.Link_FProd:
            case Link_DatesEnum.Link_Sop:
            // Ownership accepts the same types as Investments except ld_DayOne.
            case Link_DatesEnum.Link_EndProj:
            case Link_DatesEnum.Link_Ecl:
            case Link_DatesEnum.Link_Eop:
              valid = true;
              break;
          }
          break;

        case GridOptions.Investments:
          switch (ld.LinkType)
          {
            case Link_DatesEnum.Link_Start:
            case Link_DatesEnum.Link_FProd:
            case Link_DatesEnum.Link_Hard:
            case Link_DatesEnum.Link_Sop:
            case Link_DatesEnum.Link_EndProj:
            case Link_DatesEnum.Link_Ecl:
            case Link_DatesEnum.Link_Eop:
              valid = true;
              break;
          }
          break;

        case GridOptions.Expenses:
        case GridOptions.Revenue:
        case GridOptions.Shrinkage:
        case GridOptions.PriceEscalation:
        case GridOptions.PriceDifferential:
        case GridOptions.StaticVariables:
          switch (ld.LinkType)
          {
            case Link_DatesEnum.Link_Start:
            case Link_DatesEnum.Link_FProd:
            case Link_DatesEnum.Link_Sop:
            case Link_DatesEnum.Link_EndProj:
            // These sections also exclude ld_EconLimit, which Investments and Ownership allow.
            case Link_DatesEnum.Link_Eop:
              valid = true;
              break;
          }
          break;

        case GridOptions.GeneralInfo:
          break;
        case GridOptions.ProductGravity:
          break;

          // This should never happen.
        case GridOptions.MonthlyHist:
          break;

        case GridOptions.EcoOptions:
          break;

        case GridOptions.TestData:
          break;
      }
      return valid;
    }
    /// <summary>
    /// Validates the Link dates if in the Eco Option. Done as special cases becuase they are typed in with "special" strings like
    /// "Max. Recompletion Before Econ Limit". These are not meant to be acceptable in the other link dates (the strings are acceptable)
    /// because it destroys the context of being able to enter in so many numbers for a time period.
    /// </summary>
    /// <param name="ld"></param>
    /// <param name="startDate"></param>
    /// <param name="recompletion"></param>
    /// <returns></returns>
    private bool ValidEcoOptionLinkDate(CorpLinkDateStruc ld, bool startDate, bool recompletion)
    {
      bool valid = false;

      if (startDate)
      {
        if (recompletion)
        {
          switch (ld.LinkType)
          {
            case Link_DatesEnum.Link_Hard:
              valid = true;
              break;
          }
        }
        else
        {
          switch (ld.LinkType)
          {
            case Link_DatesEnum.Link_Start:
              valid = true;
              break;
          }
        }
      }
      else
      { // Kill date
        if (recompletion)
        {
          switch (ld.LinkType)
          {
            case Link_DatesEnum.None:
            case Link_DatesEnum.Link_Start:
            case Link_DatesEnum.Link_FProd:
            case Link_DatesEnum.Link_Hard:
            case Link_DatesEnum.Link_Sop:
            case Link_DatesEnum.Link_EndProj:
            case Link_DatesEnum.Link_Ecl:
            case Link_DatesEnum.Link_Eop:
              valid = true;
              break;
          }
        }
        else
        {
          switch (ld.LinkType)
          {
            case Link_DatesEnum.None:
            case Link_DatesEnum.Link_Start:
            case Link_DatesEnum.Link_FProd:
            case Link_DatesEnum.Link_Hard:
            case Link_DatesEnum.Link_Ecl:
              valid = true;
              break;
          }
        }
      }

      return valid;
    }
    #endregion Link dates for Eco Options.
  }

}
