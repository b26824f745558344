/*
 * Keeps process-wide static caches of energy-factor labels, model labels and deck base units per
 * convention and product, loading each lazily from stored procedures. The label lists come from
 * engeryFactorList; deck units are cached in a SortedList keyed by convention and product. Clear
 * empties every cache, and the next request then reloads from the database. readDefaultEfValue
 * uses the static ado, which only getDeckProductBaseUnits assigns, so it can run only after at
 * least one deck-unit load.
 */
using System; 
using System.Collections.Generic; 
using System.Text; 
using System.Data; 

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
  {
  public class enrgryFactorLabels : IComparable<enrgryFactorLabels>
    {
    public int conventioId { get; set; }
    public string label { get; set; }
    public int unitId { get; set; }
    public DeckModelUnitTypeEnum  UnitType { get; internal set; }

    /// <summary>
    /// Only conventioId is compared, so BinarySearch over these labels finds entries by convention
    /// alone.
    /// </summary>
    public int CompareTo(enrgryFactorLabels struc)
      {
      return conventioId.CompareTo(struc.conventioId);
      }
    }

  public class UnitsInUse : IComparable<UnitsInUse>
    {
    public int ConventionId;
    public int ProductId;
    public int UnitId;

    public int CompareTo(UnitsInUse struc)
      {
      // Orders by ConventionId and then ProductId. For example, (1,5) against (1,3) ties on
      // convention and comes out positive on product.
      int ret = ConventionId.CompareTo(struc.ConventionId);
      if (ret == 0) //that means they are the same
        {
        ret = ProductId.CompareTo(struc.ProductId);
        }
      return ret;
      }
    }

  public static class GasEnergyPriceCl
    {
    #region members
    /// <summary>
    /// Each cache entry holds the same list object that DeckProductBaseUnits hands back, so changes
    /// a caller makes are seen by later callers.
    /// </summary>
    private static SortedList<EpKey, List<enrgryFactorLabels>> energyFactorLabels;
    const string notDefinedMsg = "Not Defined";
    const string imperialDefault = "BTU/scf";
    const string siDefault = "GJ/ms";
    private static IPhdAdo ado;
    static engeryFactorList FactorList;
    public static engeryFactorList modelFactorList;
    #endregion

    #region publicMembers
    public static void Clear()
      {
      if (energyFactorLabels != null)
        {
        energyFactorLabels.Clear();
        }

      if (FactorList != null)
        {
        FactorList.Clear();
        }

      if (modelFactorList != null)
        {
        modelFactorList.Clear();
        }
      }

    public static double readDefaultEfValue(string conventionLabel)
      {
      double defaultEF = 0.0;

      // ado is only assigned in getDeckProductBaseUnits, so this call depends on that method
      // having run first.
      ado.clearParameters();
      ado.AddInputParameter<string>("inLabel", conventionLabel);
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "corp.EfDefaultValue";
      try
        {
        ado.openConnection();
        ado.ExecuteReader();

        // Only the first column of the first row is used. With no row, the result stays 0.0.
        if (ado.Read())
          {
          defaultEF = ado.GetDouble(0);
          }
        }
      catch (Exception ex)
        {
        throw new Exception("Failed to read the default Energy Factor value for the " + conventionLabel + " Convention.", ex);
        }
      finally
        {
        if (ado.State != ConnectionState.Closed)
          {
          ado.closeConnection();
          }
        }

      return defaultEF;
      }

    public static List<enrgryFactorLabels> getDeckProductBaseUnits(int conventionId, int productId)
      {
      List<enrgryFactorLabels> tempLabels = new List<enrgryFactorLabels>();
      enrgryFactorLabels labels;

      // Overwrites the shared static ado on every call, so readDefaultEfValue then runs on the
      // connection created here.
      ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(false);
      ado.clearParameters();
      ado.AddInputParameter<int>("inConventionId", conventionId);
      ado.AddInputParameter<int>("inProductId", productId);
      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "Corp.DeckBaseUnits";
      try
        {
        ado.openConnection();
        ado.ExecuteReader();

        while (ado.Read())
          {
          labels = new enrgryFactorLabels();
          labels.conventioId = conventionId;
          labels.unitId = ado.GetInt32(0);
          labels.label = ado.GetString(1).Trim();
          // The third column's integer is cast straight to DeckModelUnitTypeEnum, with no range
          // check.
          labels.UnitType = (DeckModelUnitTypeEnum)ado.GetInt32(2);
          tempLabels.Add(labels);
          }
        }
      catch (Exception ex)
        {
        throw new Exception("Unable to load the list of units for the Deck.", ex);
        }
      finally
        {
        if (ado.State != ConnectionState.Closed)
          {
          ado.closeConnection();
          }
        }

      return tempLabels;
      }
 
    public static List<enrgryFactorLabels> DeckProductBaseUnits(int conventionId, int productId)
      {
      List<enrgryFactorLabels> tempLabels = new List<enrgryFactorLabels>();

      if (energyFactorLabels == null)
        {
        energyFactorLabels = new SortedList<EpKey, List<enrgryFactorLabels>>();
        }

      EpKey epkey = new EpKey(conventionId, productId);
      int index = energyFactorLabels.IndexOfKey(epkey);

      if (index >= 0)
        {
        tempLabels = energyFactorLabels.Values[index];
        }
      else
        {
        // A failed load throws before Add, so nothing is cached. An empty result, however, is
        // cached and never reloaded until Clear.
        tempLabels = getDeckProductBaseUnits(conventionId, productId);
        energyFactorLabels.Add(epkey, tempLabels);
        }

      return tempLabels;
      }
    
    public static string EnergyPriceDeckLabels(int conventionId)
      {
      enrgryFactorLabels factorLabel;
      string retLabel = string.Empty;
      int index;

      if (FactorList == null)
        {
        // Building the list object also runs the models query, because the constructor fills both
        // lists.
        FactorList = new engeryFactorList();
        }

      if (FactorList.enrgyFactorsList.Count == 0)
        {
        FactorList.fillList();
        }

      if (FactorList.enrgyFactorsList.Count > 0)
        {
        factorLabel = new enrgryFactorLabels();
        factorLabel.conventioId = conventionId;
        // BinarySearch assumes ascending conventioId order, but the list keeps the procedure's row
        // order and is not sorted here.
        index = FactorList.enrgyFactorsList.BinarySearch(factorLabel);
        if (index >= 0)
          {
          retLabel = FactorList.enrgyFactorsList[index].label;
          }
        else
          {
          retLabel = notDefinedMsg;
          }
        }

      // Three outcomes: the label on a hit, "Not Defined" on a miss, and an empty string if the
      // list is still empty after the refill.
      return retLabel;
      }

    /// <summary>
    /// Returns copies, so callers cannot change the cached model list through the result. Like
    /// EnergyPriceDeckLabels, an empty list is refilled here.
    /// </summary>
    public static List<enrgryFactorLabels> ModelEnergyFactorLabels()
      {
      List<enrgryFactorLabels> retList = new List<enrgryFactorLabels>();
      enrgryFactorLabels factorLabel;

      if (modelFactorList == null)
        {
        modelFactorList = new engeryFactorList();
        }

      // modelsFactorsList is public and could have been set to null by a caller, so it is
      // recreated here.
      if (modelFactorList.modelsFactorsList == null)
        {
        modelFactorList.modelsFactorsList = new List<enrgryFactorLabels>();
        }

      if (modelFactorList.modelsFactorsList.Count == 0)
        {
        // fillModelList appends, so it is called only while the list is empty. A failed refill
        // leaves it empty, and an empty list is returned.
        modelFactorList.fillModelList();
        }

      for (int i = 0; i < modelFactorList.modelsFactorsList.Count; i++)
        {
        // The copies carry only conventioId and label. UnitType keeps its default value.
        factorLabel = new enrgryFactorLabels();
        factorLabel.conventioId = modelFactorList.modelsFactorsList[i].conventioId;
        factorLabel.label = modelFactorList.modelsFactorsList[i].label;
        factorLabel.unitId = 0; //model doesn't use it so set it to 0
        retList.Add(factorLabel);
        }

      return retList;
      }

    #endregion    
    } //class
  } //name
