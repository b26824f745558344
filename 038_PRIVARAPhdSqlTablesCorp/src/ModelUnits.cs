/*
 * Caches unit lists for models in static fields that are filled from stored procedures on first
 * use and reused afterward: gas price units, energy units, other gas units, and non-gas units per
 * product. Every read shares the single ado object created in the static constructor; each one
 * opens it, reads rows into ModelUnits and closes it in finally. ModelUnits carries an id, a
 * trimmed label and a unit type, and orders by label ignoring case.
 */
using System;
using System.Collections.Generic;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.Common;


namespace PRIVARA.PhdSql.Tables.Corp {
  public static class UnitsForModels {
    /// <summary>
    /// Single data-access object used by every read below, so those reads share its parameters and
    /// command text.
    /// </summary>
    private static IPhdAdo ado;
    private static List<ModelUnits> gasUnitsList;
    private static List<ModelUnits> energyUnitsList;
    private static List<ModelUnits> gasPriceUnits;
    /// <summary>
    /// Non-gas unit lists keyed by product id; NonGasCount is the number of products loaded so far.
    /// </summary>
    private static SortedList<int, List<ModelUnits>> nonGasUnitsList;

    public static int NonGasCount { get { return nonGasUnitsList.Count; } }

    //--------------------------------------------------------------------------
    static UnitsForModels() {
      ado = phdSqlDalCl.CreatePhdSqlDal(false,"");
      nonGasUnitsList = new SortedList<int, List<ModelUnits>>();
      energyUnitsList = new List<ModelUnits>();
      gasUnitsList = new List<ModelUnits>();
      gasPriceUnits = new List<ModelUnits>();
    }
    //--------------------------------------------------------------------------
    public static List<ModelUnits> gasUnitPriceModels() {
      // A cache counts as filled only when it has items, so an empty result is queried again on
      // the next call.
      if (gasPriceUnits != null && gasPriceUnits.Count > 0) {
        return gasPriceUnits;
      }
      gasPriceUnits = readUnits();
      return gasPriceUnits;
    }
    //--------------------------------------------------------------------------
    public static List<ModelUnits> gasUnits(DeckModelUnitTypeEnum typeOf) {
      // Energy requests use energyUnitsList, and requests of any other type use gasUnitsList.
      if (typeOf == DeckModelUnitTypeEnum.Energy) {
        if (energyUnitsList != null && energyUnitsList.Count > 0) {
          return energyUnitsList;
        }
        energyUnitsList = readUnits(typeOf);
        return energyUnitsList;
      }
      if (gasUnitsList != null && gasUnitsList.Count > 0) {
        return gasUnitsList;
      }
      gasUnitsList = readUnits(typeOf);
      return gasUnitsList;
    }
    //--------------------------------------------------------------------------
    private static List<ModelUnits> readUnits(DeckModelUnitTypeEnum typeOf) {
      ModelUnits workUnits;
      List<ModelUnits> unitsList = new List<ModelUnits>();

      ado.clearParameters();
      ado.AddInputParameter<int>("inTypeOf", (int)typeOf);
      ado.CmdType = System.Data.CommandType.StoredProcedure;
      ado.CmdText = "corp.GasUnitsForModels";
      // Any failure, including one while opening the connection, is wrapped with a fixed message;
      // finally closes the connection only when it is not already closed.
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          workUnits = new ModelUnits(ado.GetInt32(0), ado.GetString(1).Trim(), (DeckModelUnitTypeEnum)ado.GetInt32(2));
          unitsList.Add(workUnits);
        }
      }
      catch (Exception ex) {
        throw new Exception("Unable to load the units for the Gas Model.", ex);
      }
      finally {
        if (ado.State != System.Data.ConnectionState.Closed) {
          ado.closeConnection();
        }
      }

      return unitsList;
    }
    //--------------------------------------------------------------------------
    private static List<ModelUnits> readUnits() {
      ModelUnits workUnits;
      List<ModelUnits> unitsList = new List<ModelUnits>();

      // Same read as the overload above but with no type parameter; the third column still sets
      // each unit's type from the row.
      ado.clearParameters();
      ado.CmdType = System.Data.CommandType.StoredProcedure;
      ado.CmdText = "corp.gasPriceUnits";
      try {
        ado.openConnection();
        ado.ExecuteReader();
        while (ado.Read()) {
          workUnits = new ModelUnits(ado.GetInt32(0), ado.GetString(1).Trim(), (DeckModelUnitTypeEnum)ado.GetInt32(2));
          unitsList.Add(workUnits);
        }
      }
      catch (Exception ex) {
        throw new Exception("Unable to load the units for the Gas Model.", ex);
      }
      finally {
        if (ado.State != System.Data.ConnectionState.Closed) {
          ado.closeConnection();
        }
      }

      return unitsList;
    }
    //--------------------------------------------------------------------------
    public static List<ModelUnits> nonGasUnits(int productId) {
      ModelUnits workUnits;
      List<ModelUnits> unitsList;
      // Cached lists are returned directly; only a product not yet in nonGasUnitsList causes a
      // database read.
      int i = nonGasUnitsList.IndexOfKey(productId);
      if (i >= 0) {
        unitsList = nonGasUnitsList.Values[i];
      }
      else {
        unitsList = new List<ModelUnits>();
        ado.clearParameters();
        ado.CmdType = System.Data.CommandType.StoredProcedure;
        ado.AddInputParameter<int>("inProductId", productId);
        ado.CmdText = "corp.NonGasUnitsForModels";
        try {
          ado.openConnection();
          ado.ExecuteReader();
          while (ado.Read()) {
            workUnits = new ModelUnits(ado.GetInt32(0), ado.GetString(1).Trim(), (DeckModelUnitTypeEnum)ado.GetInt32(2));
            // BinarySearch compares labels ignoring case, so a row whose label matches one already
            // kept, such as "MCF" after "Mcf", is dropped. Because Add appends without sorting,
            // this relies on rows arriving in label order.
            i = unitsList.BinarySearch(workUnits);
            if (i < 0) {
              unitsList.Add(workUnits);
            }
          }
          // The list is cached only after every row has been read; if reading fails, nothing is
          // stored and a later call retries.
          nonGasUnitsList.Add(productId, unitsList);
        }
        catch (Exception ex) {
          throw new Exception("Unable to load the units for the Gas Model.", ex);
        }
        finally {
          if (ado.State != System.Data.ConnectionState.Closed) {
            ado.closeConnection();
          }
        }
      }
      return unitsList;
    }
  }
  //--------------------------------------------------------------------------
  public class ModelUnits : IComparable<ModelUnits> {
    public int UnitId { get; set; }
    public String Label { get; set; }
    public DeckModelUnitTypeEnum UnitType { get; internal set; }

    public ModelUnits(int id, string label, DeckModelUnitTypeEnum ut) {
      this.UnitId = id;
      this.Label = label;
      this.UnitType = ut;
    }
    //-------------------------------------------------------------------------
    public int CompareTo(ModelUnits lUnit) {
      // Comparison uses the label alone, ignoring case; UnitId and UnitType play no part.
      return String.Compare(this.Label, lUnit.Label, true);
    }
  }
  //-------------------------------------------------------------------------
}
