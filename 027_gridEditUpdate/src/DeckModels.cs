/*
 * Loads lookup lists for a grid editor (deck types, units, special units, products, product/unit
 * pairs, models and gas types) from SQL Server through one shared SqlCommand and SqlConnection,
 * and checks grid cell values against them. Most Read methods follow the same pattern: clear the
 * command's parameters, set a query or stored procedure, open the connection, fill a public list,
 * and close the connection in finally, returning false instead of throwing. ReadProductsUnits
 * fills the lists that validUnit and specialUnit use, ReadModels fills the one ValidModelType
 * uses, and readCaseSpecificLbl sets the label isModel uses. The lookups that use BinarySearch
 * only work if their lists are already in the comparer's order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace gridEditUpdate
{
  public class DeckModels
  {
    /// <summary>
    /// Product id whose label readEnergyFactorLabel fetches; it is static, so every instance shares
    /// it.
    /// </summary>
    private static int EnergyFactorId = 10007;
    /// <summary>
    /// Every query method clears Parameters and overwrites CommandType and CommandText before it
    /// runs, so calls on one instance must not overlap.
    /// </summary>
    SqlCommand cmd;
    SqlConnection conn;
    /// <summary>
    /// Holds the most recent reader. ReadEnergyUnit and readEnergyFactorLabel close it before
    /// opening their own, because SqlConnection allows only one open reader unless MARS is enabled.
    /// </summary>
    SqlDataReader reader;

    public List<string> deckTypeLabels;
    public List<string> unitLabels;
    public List<string> specialUnitLabels;
    public List<string> modelLabels;
    public List<string> productLabels;
    /// <summary>
    /// ReadProductsUnits fills and sorts this list, so the index validUnit receives refers to the
    /// sorted position, not to the order the database returned.
    /// </summary>
    public List<ProductUnitLabels> productAndUnits;
    public List<ModelLabels> modelTypes;
    public List<string> gasTypeLabels;

    /// <summary>
    /// Stays null until readEnergyFactorLabel finds a row; caseSpecificLbl likewise waits for
    /// readCaseSpecificLbl.
    /// </summary>
    public string energyFactorLbl { get; set; }
    public string percentLbl { get; set; }
    public string addLbl { get; set; }
    public string caseSpecificLbl { get; set; }
    /// <summary>
    /// The caller supplies the command and connection; this class opens and closes the connection
    /// but never disposes either.
    /// </summary>
    public DeckModels(SqlCommand cmd, SqlConnection conn)
    {
      this.cmd = cmd;
      this.conn = conn;
      percentLbl = "percent";
      addLbl = "add";
    }

    public bool isModel(string label)
    {
      bool retv = true;

      // Case-insensitive match against the label read by readCaseSpecificLbl. Before that label is
      // loaded it is null, so any non-null label counts as a model and a null label does not.
      if (string.Compare(caseSpecificLbl, label, true) == 0)
      {
        retv = false;
      }

      return retv;
    }

    /// <summary>
    /// Looks up the numerator and denominator unit labels configured for a product under the case's
    /// convention. Failures propagate to the caller, but the finally still closes the reader and
    /// any connection this call opened.
    /// </summary>
    public void lookupUnitLabel(int caseId, string product, out string nUnit, out string dUnit)
    {
      bool openedConnection = false;

      // Clear parms from prior runs
      cmd.Parameters.Clear();
      // Set up inputs
      cmd.Parameters.AddWithValue("inCaseId", caseId);
      cmd.Parameters.AddWithValue("inProductLabel", product);

      // set up to pull records from database
      cmd.CommandType = CommandType.Text;
      // Resolves the case's convention id first. If the case has none, @convId is null and no rows
      // match. The left join plus isnull turns a missing denominator into an empty string.
      cmd.CommandText = @"declare @convId int;
          select @convId = c.CorpConventionId
          from cases.Cases c
          where c.CaseCaseId = @inCaseId;
          select u.Label, isnull(d.Label, '')
          from corp.Product p 
          inner join corp.ConventionUnit cu on 
            cu.CorpConventionId = @convId and 
            cu.CorpProductId = p.CorpProductId
          inner join corp.Unit u on 
            u.CorpUnitId = cu.NUnitId
          left outer join corp.Unit d on 
            d.CorpUnitId = cu.DUnitId
          where p.Label = @inProductLabel; ";


      // Opens only a closed connection and records that it did, so a connection the caller already
      // had open stays open afterwards.
      if (conn.State == ConnectionState.Closed)
      {
        conn.Open();
        openedConnection = true;
      }

      try
      {
        reader = cmd.ExecuteReader();
        // Only the first row is used. When there is no row, both outputs are set to empty strings.
        if (reader.Read())
        {
          nUnit = reader.GetString(0).Trim();
          dUnit = reader.GetString(1).Trim();
        }
        else
        {
          nUnit = "";
          dUnit = "";
        }
      }
      finally
      {
        if (reader != null)
        {
          reader.Close();
        }

        if (openedConnection && (conn.State != ConnectionState.Closed))
        {
          conn.Close();
        }
      }

      return;
    }

    // separate units
    // ppbw/percent -> ppbw, percent
    // ppbw -> ppbw,
    public bool parseUnitLabel(String unitLabel, out string unitId, out string dUnitId)
    {
      // Splits at the first slash only: "a/b/c" gives "a" and "b/c", and "ppbw/" gives "ppbw" and
      // "". The result is always true.
      bool retv = true;

      int ndx = unitLabel.IndexOf("/");
      if (ndx < 0)
      {
        unitId = unitLabel;
        dUnitId = string.Empty;
        return retv;
      }

      unitId = unitLabel.Substring(0, ndx);
      dUnitId = unitLabel.Substring(ndx + 1);

      return retv;
    }


    /// <summary>
    /// Given a product with units ppbw/percent, the cell value "ppbw/percent" passes and "ppbw"
    /// passes. The value "usd/mcf" passes only if usd is a special unit, in which case its
    /// denominator is never checked.
    /// </summary>
    public bool validUnit(int index, string gridUnit, string product, string deckType)
    {
      bool retv = true;

      if (index >= productAndUnits.Count)
      {
        return false;
      }

      ProductUnitLabels pul = productAndUnits[index];

      string uId;
      string dId;
      parseUnitLabel(gridUnit, out uId, out dId);

      // Unit comparisons ignore case, so "PPBW" matches "ppbw".
      if (string.Compare(uId, pul.numeratorLabel, true) != 0)
      {
        // uId was not compatible with the product/dept requirements, but might still be special unit
        if (!specialUnit(uId))
        {
          // not a special unit either,
          retv = false;
        }
      }
      else if (dId != string.Empty && string.Compare(dId, pul.denominatorLabel, true) != 0)
      {
        // The numerator matches, but a supplied denominator differs, e.g. "ppbw/mcf" against
        // ppbw/percent.
        retv = false;
      }

      return retv;
    }

    /// <summary>
    /// Returns false for an empty list. With exactly one entry, a case-insensitive mismatch rejects
    /// the label before the search runs.
    /// </summary>
    public bool specialUnit(string unitLabel)
    {
      bool retv = true;

      if ((specialUnitLabels.Count <= 0))
      {
        return false;
      }

      // handle case that there is only one unit and SpecialFlag is not set
      if (specialUnitLabels.Count == 1 && 
        string.Compare(unitLabel, specialUnitLabels[0], true) != 0)
      {
        return false;
      }

      // BinarySearch uses the default string comparer, so specialUnitLabels must be in that order.
      // ReadEnergyUnit keeps the rows in the order the procedure returns them.
      if (specialUnitLabels.BinarySearch(unitLabel) < 0)
      {
        retv = false;
      }

      return retv;
    }

    /// <summary>
    /// Rebuilds productAndUnits and, on the same open connection, the special units and the energy
    /// factor label.
    /// </summary>
    public bool ReadProductsUnits(int scenId, int caseId, string typeLabel)
    {
      bool retv = true;

      if (productAndUnits == null)
      {
        productAndUnits = new List<ProductUnitLabels>();
      }
      else
      {
        productAndUnits.Clear();
      }

      // Clear parms from prior runs
      cmd.Parameters.Clear();
      // Set up inputs
      cmd.Parameters.AddWithValue("@inScenId", scenId);
      cmd.Parameters.AddWithValue("@inCaseId", caseId);
      cmd.Parameters.AddWithValue("@inTypeLabel", typeLabel);

      // set up to pull records from database
      cmd.CommandType = CommandType.StoredProcedure;
      cmd.CommandText = "glbEdit.ReadProductsAndUnits";

      try
      {
        // Opens unconditionally, so the connection must be closed on entry. Opening an already
        // open connection throws, and the catch turns that into false.
        conn.Open();
        // The connection stays open through the two follow-up reads; the finally closes it after
        // all three have run.
        reader = cmd.ExecuteReader();

        while (reader.Read())
        {
          ProductUnitLabels pul = new ProductUnitLabels();
          pul.productLabel = reader.GetString(0).Trim();
          pul.numeratorLabel = reader.GetString(1).Trim();
          pul.denominatorLabel = reader.GetString(2).Trim();
          productAndUnits.Add(pul);
        }

        // assure this is sorted so we can use bisection
        productAndUnits.Sort();

        // Now read the special units for the energy factor
        retv = ReadEnergyUnit(caseId, typeLabel);

        // Next read the label for the energy factor
        retv = readEnergyFactorLabel();
      }
      catch (Exception)
      {
        retv = false;
      }
      finally
      {
        if (conn.State != ConnectionState.Closed)
        {
          conn.Close();
        }
      }

      // The result ends up as readEnergyFactorLabel's return value, or false if an exception
      // reached the catch.
      return retv;
    }

    /// <summary>
    /// Expects an open connection and an existing reader, as when ReadProductsUnits calls it. The
    /// SQL replaces underscores with spaces. If no row is found, energyFactorLbl keeps its old
    /// value and the result is still true.
    /// </summary>
    public bool readEnergyFactorLabel()
    {
      bool retv = true;

      // read Energy Factor Label
      cmd.Parameters.Clear();
      cmd.Parameters.AddWithValue("@inProductId", EnergyFactorId);
      cmd.CommandType = CommandType.Text;
      cmd.CommandText = @"select replace(cp.Label, '_', ' ')
          from Corp.product cp
          where cp.CorpProductId = @inProductId; ";
      try
      {
        reader.Close();
        reader = cmd.ExecuteReader();
        if (reader.Read())
        {
          energyFactorLbl = reader.GetString(0).Trim();
        }
      }
      catch (Exception)
      {
        retv = false;
      }

      return retv;
    }

    /// <summary>
    /// Expects the same open connection and existing reader as readEnergyFactorLabel. The list is
    /// cleared first, then each returned unit label is appended in row order.
    /// </summary>
    public bool ReadEnergyUnit(int caseId, string typeLabel)
    {
      bool retv = true;

      //load special units
      if (specialUnitLabels == null)
      {
        specialUnitLabels = new List<string>();
      }
      else
      {
        specialUnitLabels.Clear();
      }

      // Clear parms from prior runs
      cmd.Parameters.Clear();
      // Set up inputs
      cmd.Parameters.AddWithValue("@inCaseId", caseId);


      // set up to pull records from database
      cmd.CommandType = CommandType.StoredProcedure;
      cmd.CommandText = "glbEdit.readEnergyUnit";

      try
      {
        reader.Close();
        reader = cmd.ExecuteReader();

        while (reader.Read())
        {
          specialUnitLabels.Add(reader.GetString(0).Trim());
       }
      }
      catch (Exception)
      {
        retv = false;
      }

      return retv;
    }

    /// <summary>
    /// Returns true only when at least one label was read, so an empty result gives false just like
    /// an error.
    /// </summary>
    public bool ReadProducts(int scenId, int caseId, string label)
    {
      bool retv = false;

      // read product labels
      if (productLabels == null)
      {
        productLabels = new List<string>();
      }
      else
      {
        productLabels.Clear();
      }

      // Clear parms from prior runs
      cmd.Parameters.Clear();
      // Set up inputs
      cmd.Parameters.AddWithValue("@inScenId", scenId);
      cmd.Parameters.AddWithValue("@inCaseId", caseId);
      cmd.Parameters.AddWithValue("@inTypeLabel", label);

      // set up to pull records from database
      cmd.CommandType = CommandType.StoredProcedure;
      cmd.CommandText = "glbEdit.ReadCaseProductLabels";

      try
      {
        // Like every self-opening reader here, this requires the connection to be closed on entry.
        conn.Open();
        reader = cmd.ExecuteReader();

        while (reader.Read())
        {
          productLabels.Add(reader.GetString(0).Trim());
          retv = true;
        }
      }
      catch (Exception)
      {
        retv = false;
      }
      finally
      {
        if (conn.State != ConnectionState.Closed)
        {
          conn.Close();
        }
      }

      return retv;
    }

    /// <summary>
    /// Reads every unit label, sorted by the SQL. Returns false when no rows come back.
    /// </summary>
    public bool ReadUnits()
    {
      bool retv = false;

      // Clear parms from prior runs
      cmd.Parameters.Clear();
      // Set up inputs
      cmd.Parameters.AddWithValue("@inDeckTypeId", 1);

      // set up to pull records from database
      cmd.CommandType = CommandType.Text;
      cmd.CommandText = @"select cu.Label
          from Corp.Unit cu 
          order by cu.label; ";

      if (unitLabels == null)
      {
        unitLabels = new List<string>();
      }
      else
      {
        unitLabels.Clear();
      }

      try
      {
        conn.Open();
        reader = cmd.ExecuteReader();

        while (reader.Read())
        {
          unitLabels.Add(reader.GetString(0).Trim());
          retv = true;
        }
      }
      catch (Exception)
      {
        retv = false;
      }
      finally
      {
        if (conn.State != ConnectionState.Closed)
        {
          conn.Close();
        }
      }

      return retv;
    }

    /// <summary>
    /// The stored procedure name includes a database name. With no row the result is false and
    /// caseSpecificLbl keeps its previous value.
    /// </summary>
    public bool readCaseSpecificLbl()
    {
      bool retv = true;

      // Clear parms from prior runs
      cmd.Parameters.Clear();
      // Set up inputs
      cmd.Parameters.AddWithValue("@inId", 1);

      // set up to pull records from database
      cmd.CommandType = CommandType.StoredProcedure;
      cmd.CommandText = "phdDefaults.defaults.readCaseSpecificLbl";

      try
      {
        conn.Open();
        reader = cmd.ExecuteReader();
        if (reader.Read())
        {
          caseSpecificLbl = reader.GetString(0).Trim();
        }
        else
        {
          retv = false;
        }
      }
      catch (Exception)
      {
        retv = false;
      }
      finally
      {
        if (conn.State != ConnectionState.Closed)
        {
          conn.Close();
        }
      }

      return retv;
    }

    /// <summary>
    /// Replaces modelLabels with a new list on each call and returns true even when it stays empty.
    /// </summary>
    public bool ReadModelLabels()
    {
      bool retv = true;

      // read model labels
      modelLabels = new List<string>();

      // Clear parms from prior runs
      cmd.Parameters.Clear();
      // Set up inputs
      cmd.Parameters.AddWithValue("@inDeckTypeId", 1);

      // set up to pull records from database
      cmd.CommandType = CommandType.Text;
      cmd.CommandText = @"select ma.Label
          from Model.Attributes ma 
          --where ma.DeckTypeId = @inDeckTypeId
          order by ma.label; ";

      try
      {
        conn.Open();
        reader = cmd.ExecuteReader();

        while (reader.Read())
        {
          modelLabels.Add(reader.GetString(0).Trim());
        }
      }
      catch (Exception)
      {
        retv = false;
      }
      finally
      {
        if (conn.State != ConnectionState.Closed)
        {
          conn.Close();
        }
      }

      return retv;
    }

    /// <summary>
    /// Each row becomes a (deck type, product, model) triple, kept in the procedure's row order for
    /// ValidModelType's binary search.
    /// </summary>
    public bool ReadModels(string qualType)
    {
      bool retv = true;

      modelTypes = new List<ModelLabels>();

      // Clear parms from prior runs
      cmd.Parameters.Clear();
      // Set up inputs
      cmd.Parameters.AddWithValue("@inQualTypeLabel", qualType);

      // set up to pull records from database
      cmd.CommandType = CommandType.StoredProcedure;
      cmd.CommandText = "glbEdit.ReadDeckProductModels";

      try
      {
        conn.Open();
        reader = cmd.ExecuteReader();

        while (reader.Read())
        {
          ModelLabels ml = new ModelLabels();
          ml.deckTypeLabel = reader.GetString(0).Trim();
          ml.productLabel = reader.GetString(1).Trim();
          ml.modelLabel = reader.GetString(2).Trim();

          modelTypes.Add(ml);
        }
      }
      catch (Exception)
      {
        retv = false;
      }
      finally
      {
        if (conn.State != ConnectionState.Closed)
        {
          conn.Close();
        }
      }

      return retv;
    }
    
    /// <summary>
    /// Takes no parameters; returns true even when the list comes back empty.
    /// </summary>
    public bool ReadGasTypes()
    {
      bool retv = true;

      // read gas Type Labels from database
      gasTypeLabels = new List<string>();

      // Clear parms from prior runs
      cmd.Parameters.Clear();

      // set up to pull records from database
      cmd.CommandType = CommandType.StoredProcedure;
      cmd.CommandText = "glbEdit.gasTypeLabels";

      try
      {
        conn.Open();
        reader = cmd.ExecuteReader();

        while (reader.Read())
        {
          gasTypeLabels.Add(reader.GetString(0).Trim());
        }
      }
      catch (Exception)
      {
        retv = false;
      }
      finally
      {
        if (conn.State != ConnectionState.Closed)
        {
          conn.Close();
        }
      }

      return retv;
    }

    /// <summary>
    /// For deckType "Price Escalation", product "Oil" and model "M1", the key searched is ("Price
    /// Escalation", "All", "M1").
    /// </summary>
    public bool ValidModelType(string deckType, string product, string model)
    {
      bool retv = true;

      // check Deck Escalation because Product is 'All'
      ModelLabels ml = new ModelLabels();
      ml.deckTypeLabel = deckType;
      // The Contains check is case-sensitive, so "escalation" would not force product "All".
      if (deckType.Contains("Escalation"))
      { 
        ml.productLabel = "All";
      }
      else
      {
        ml.productLabel = product;
      }
      ml.modelLabel = model;
      // Uses ModelLabels' default comparison, so modelTypes must already be sorted by that
      // comparison for the search to be meaningful.
      if (modelTypes.BinarySearch(ml) < 0)
      {
        retv = false;
      }

      return retv;
    }

    /// <summary>
    /// Returns deck sets for the requested category plus those whose streamCatId is 0, which are
    /// listed for every category. Returns false if none are found.
    /// </summary>
    public bool ReadDeckTypes(string typeToRead)
    {
      bool retv = false;

      // read deck type labels from database
      deckTypeLabels = new List<string>();

      // Clear parms from prior runs
      cmd.Parameters.Clear();
      // Any other value adds no @inTypeId, so the query cannot bind it; execution fails and the
      // catch returns false.
      switch (typeToRead)
      {
        case "Prices":
          cmd.Parameters.AddWithValue("@inTypeId", PRIVARA.Common.CorpQualifierTypeEnum.Prices);
          break;
        case "Expenses":
          cmd.Parameters.AddWithValue("@inTypeId", PRIVARA.Common.CorpQualifierTypeEnum.Expenses);
          break;
        case "Shrinkage":
          cmd.Parameters.AddWithValue("@inTypeId", PRIVARA.Common.CorpQualifierTypeEnum.Shrinkage);
          break;
      }

      // set up to pull records from database
      cmd.CommandType = CommandType.Text;
      cmd.CommandText = @"select ds.Label
          from Corp.DeckSet ds
          where ((ds.streamCatId = @inTypeId) or
                (ds.streamCatId = 0))
          order by ds.Label; ";

      try
      {
        conn.Open();
        reader = cmd.ExecuteReader();

        while (reader.Read())
        {
          deckTypeLabels.Add(reader.GetString(0).Trim());
          retv = true;
        }
      }
      catch (Exception)
      {
        retv = false;
      }
      finally
      {
        if (conn.State != ConnectionState.Closed)
        {
          conn.Close();
        }
      }

      return retv;
    }

    /// <summary>
    /// Appends to deckTypeLabels without creating or clearing it, so ReadDeckTypes must have
    /// created the list first. Otherwise Add throws and the catch returns false. Display labels
    /// come out in SortOrderId order.
    /// </summary>
    public bool ReadShrinkageDeckTypes()
    {
      bool retv = true;

      // Clear parms from prior runs
      cmd.Parameters.Clear();
      // Set up inputs
      cmd.Parameters.AddWithValue("@inId", (int)PRIVARA.Common.CorpQualifierTypeEnum.Shrinkage);

      // set up to pull records from database
      cmd.CommandType = CommandType.Text;
      cmd.CommandText = @"select cdt.DisplayLabel
          from Corp.DeckTypes cdt
          where cdt.CorpQualifierTypeId = @inId
          order by cdt.SortOrderId; ";

      try
      {
        conn.Open();
        reader = cmd.ExecuteReader();

        while (reader.Read())
        {
          deckTypeLabels.Add(reader.GetString(0).Trim());
        }
      }
      catch (Exception)
      {
        retv = false;
      }
      finally
      {
        if (conn.State != ConnectionState.Closed)
        {
          conn.Close();
        }
      }

      return retv;
    }

  }
}
