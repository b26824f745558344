/*
 * Loads the two menu option lists for group economics from one stored procedure that returns two
 * result sets. The first result set fills NormalizeOnList and the second, when present, fills
 * BeginNormalizationList. The lists are created once in the constructor and refilled in place, so
 * list references that callers already hold show the new contents after LoadOptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables
{
  public class GroupEcoOptionsClass
  {
    private IPhdAdo ado;


    private List<GroupEcoOptionsStruc> normalizeOnList;

    public List<GroupEcoOptionsStruc> NormalizeOnList { get { return normalizeOnList; } }

    private List<GroupEcoOptionsStruc> beginNormalizationList;
    public List<GroupEcoOptionsStruc> BeginNormalizationList { get { return beginNormalizationList; } }

    public GroupEcoOptionsClass()
    {
      ado = phdSqlDalCl.CreatePhdSqlDal(true, "GroupEcoOptionsClass");
      normalizeOnList = new List<GroupEcoOptionsStruc>();
      beginNormalizationList = new List<GroupEcoOptionsStruc>();
    }

    public void LoadOptions()
    {
      ado.clearParameters();
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "phdDefaults.labels.readGroupEcoOptions";

      try
      {
        ado.openConnection();
        ado.ExecuteReader();
        // Cleared only after the reader is open, so a failed command leaves the previous contents.
        normalizeOnList.Clear();
        GroupEcoOptionsStruc struc;
        while (ado.Read())
        {
          struc = primeStructure();
          normalizeOnList.Add(struc);
        }
        bool moreResults = ado.NextResultSet();
        // BeginNormalizationList is cleared only when a second result set arrives; otherwise it
        // keeps whatever an earlier call loaded.
        if (moreResults)
        {
          beginNormalizationList.Clear();
          while (ado.Read())
          {
            struc = primeStructure();
            beginNormalizationList.Add(struc);
          }
        }
      }
      catch (Exception ex)
      {
        // The original error is kept as the inner exception.
        throw new Exception("Unable to load the menu options for the Group Economics.", ex);
      }
      finally
      {
        if (ado.State != ConnectionState.Closed)
          ado.closeConnection();
      }
    }
    /// <summary>
    /// Reads the row the reader is on: column 0 as a byte value and column 1 as a trimmed label.
    /// </summary>
    private GroupEcoOptionsStruc primeStructure()
    {
      GroupEcoOptionsStruc struc = new GroupEcoOptionsStruc();
      struc.EnumValue = ado.GetByte(0);
      struc.Label = ado.GetString(1).Trim();
      return struc;
    }



  }
}
