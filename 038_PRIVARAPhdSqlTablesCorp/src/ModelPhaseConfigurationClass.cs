/*
 * Reads and writes phase configuration rows through stored procedures on a shared PhdAdoClass
 * command object. It holds them in workList as ModelPhaseConfigurationStruc items, each with
 * nested products and formulas. Reads set the parameters and command text, open the connection and
 * run the reader. They then cache column positions with PrimeOrdinals and rebuild the nesting from
 * a flat result set in ReadRows. Writes walk workList by record status and send each row through
 * SetRow, which upserts the parent and hands its products to ModelPhaseConfigProductsClass on the
 * same command object. Each method passes the flag from its own OpenConn call to CloseConn in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;


namespace PRIVARA.PhdSql.Tables.Corp
{
  /// <summary>
  /// A single shared instance is exposed through ModelPhaseConfigurationClassInstance, and further
  /// instances bound to a named data layer come from ModelPhaseConfigurationClassNewInstance.
  /// </summary>
  public class ModelPhaseConfigurationClass : PRIVARA.PhdSql.Tables.Base.phdSqlBaseTable<ModelPhaseConfigurationStruc>
  {
    #region Methods to read Model Tables
    //---------------------------------------------------------------------------
    // Methods to read Phase Configuration
    //
    //---------------------------------------------------------------------------
    public PRIVARA.PhdSql.Tables.Base.phdBaseListCl<PRIVARA.PhdSql.Tables.Corp.ModelPhaseConfigurationStruc> getPhaseByMajorId(int productId)
    {
      // didOpen records what this call's OpenConn reported, so the finally block hands CloseConn
      // the same flag.
      bool didOpen = false; ;
      PRIVARA.PhdSql.Tables.Base.phdBaseListCl<PRIVARA.PhdSql.Tables.Corp.ModelPhaseConfigurationStruc> Response = new PRIVARA.PhdSql.Tables.Base.phdBaseListCl<PRIVARA.PhdSql.Tables.Corp.ModelPhaseConfigurationStruc>();

      // Parameters are cleared first because PhdAdoClass is shared by every method of this class
      // and still holds the previous call's parameters.
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<Int32>("inProductId", productId);
      PhdAdoClass.CmdType = CommandType.StoredProcedure;
      PhdAdoClass.CmdText = "Corp.read_PhaseByMajorId";

      try
      {
        didOpen = this.OpenConn(false);
        PhdAdoClass.ExecuteReader();

        // Columns are read by fixed position, 0 to 6, so the procedure must return them in this
        // order. PrimeOrdinals is not called here, and the MPCConst positions are left as they
        // were.
        while (PhdAdoClass.Read())
        {
          ModelPhaseConfigurationStruc WorkStruct = new Corp.ModelPhaseConfigurationStruc();
          WorkStruct.ModelPhaseConfigurationId = PhdAdoClass.GetInt32(0);
          WorkStruct.Label = PhdAdoClass.GetString(1).Trim();
          WorkStruct.MajorPhaseId = PhdAdoClass.GetInt32(2);
          WorkStruct.MinorPhaseId = PhdAdoClass.GetInt32(3);
          WorkStruct.IsDefault = PhdAdoClass.GetBoolean(4);
          WorkStruct.DoNotDelete = PhdAdoClass.GetBoolean(5);
          WorkStruct.PhaseAttribute = (PhaseAttributesEnum) PhdAdoClass.GetInt32(6);

          Response.AddFromRead(WorkStruct);
        }
      }
      catch (Exception ex)
      {
        // Any failure, including a read or cast error, is wrapped with this message, and the
        // original is kept as the inner exception.
        throw (new Exception("Unable to load the Phase Configurations for the Product input.", ex));
      }
      finally
      {
        this.CloseConn(didOpen);
      }

      // Unlike getAll, this result is a new list built for this call, not workList.
      return Response;
    }

    public override PRIVARA.PhdSql.Tables.Base.phdBaseListCl<ModelPhaseConfigurationStruc> getAll()
    {
      // The lock keeps PrepRead's command setup and doTheRead's execution together. doTheRead
      // takes the same lock again, which is allowed because a C# lock can be re-entered by the
      // thread that holds it.
      lock (lockObj)
      {
        PrepRead();
        doTheRead();
      }
      // The caller receives workList itself, which a later read on this instance refills.
      return workList;   
    }

    public PRIVARA.PhdSql.Tables.Base.phdBaseListCl<ModelPhaseConfigurationStruc> getAllForDropList()
    {
      // Runs without lockObj and does not touch workList; the rows go into a new list.
      PRIVARA.PhdSql.Tables.Base.phdBaseListCl<ModelPhaseConfigurationStruc> Response = new PRIVARA.PhdSql.Tables.Base.phdBaseListCl<ModelPhaseConfigurationStruc>();
      bool didOpen = false;

      this.PhdAdoClass.clearParameters();
      this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
      this.PhdAdoClass.CmdText = "corp.LoadPhaseForDropUi";

      try
      {
        didOpen = this.OpenConn(false);
        this.PhdAdoClass.ExecuteReader();
        // justPhase is true because this result set is read only for the phase columns, so the
        // product and formula positions are not looked up.
        PrimeOrdinals(true);
        while (this.PhdAdoClass.Read())
        {
          // fillWorkStruct makes a new structure on every call, so each row added is a separate
          // object. It also reads MajorLabel, MinorLabel and Sha256Hash, so the drop-list
          // procedure must return those columns.
          fillWorkStruct();
          Response.Add(workStruct);
        }
      }
      catch (System.Exception exErr)
      {
        throw new System.Exception("Unable to read the Model Phase Configuration for the drop list.", exErr);
      }
      finally
      {
        this.CloseConn(didOpen);
      }
      return Response;
    }


    /// <summary>
    /// Method to read for a specific Phase Configurations identifier.
    /// </summary>
    /// <returns>The list holding the Phase Configuration read.</returns>
    public phdBaseListCl<ModelPhaseConfigurationStruc> getById(ModelPhaseConfigurationStruc struc)
    {
      // Delegates to getByPk, so it shares workList and lockObj with the other reads.
      return getByPk(struc);
    }

    public override phdBaseListCl<ModelPhaseConfigurationStruc> getByPk(ModelPhaseConfigurationStruc struc)
    {
      lock (lockObj)
      {
        // Only ModelPhaseConfigurationId is taken from struc. PrepRead(int) sends it to
        // Corp.Read_PhaseConfigurationLimit, the same procedure the label reads use.
        PrepRead(struc.ModelPhaseConfigurationId);
        doTheRead();
      }
      return workList;
    }

    public ModelPhaseConfigurationStruc primePkFields(int inModelPhaseConfigurationId)
    {
      // Builds a key-only structure for getByPk or getById: Clear resets the fields, then only the
      // identifier is set.
      ModelPhaseConfigurationStruc Response = new ModelPhaseConfigurationStruc();

      Response.Clear();
      Response.ModelPhaseConfigurationId = inModelPhaseConfigurationId;
      return Response;
    }


    /// <summary>
    /// Reads the Phase Configurations matching the label of the structure.
    /// </summary>
    /// <param name="struc"></param>
    /// <returns>The list of Phase Configurations read.</returns>
    public override phdBaseListCl<ModelPhaseConfigurationStruc> getByLabel(ModelPhaseConfigurationStruc struc)
    {
      // Only Label is read from struc; the string overload does the work.
      return getByLabel(struc.Label);
    }

    public virtual phdBaseListCl<ModelPhaseConfigurationStruc> getByLabel(string inLabel)
    {
      bool wasOpen = false;

      lock (lockObj)
      {
        // PrepRead(string) sends inId as -1 together with the label, to the procedure getByPk also
        // uses.
        PrepRead(inLabel);
        // The list is cleared inside the lock, as doTheRead does.
        this.WorkList.Clear();
        try
        {
          // ReadRows also runs under the lock, so one read's parameter setup, reader and list
          // filling cannot interleave with another read on this instance.
          wasOpen = this.OpenConn(false);
          ReadRows();
        }
        catch (Exception ex)
        {
          // This message names Model.PhaseConfiguration, unlike the one in doTheRead, so the two
          // read paths can be told apart.
          throw (new Exception("Unable to read the Model.PhaseConfiguration table.", ex));
        }
        finally
        {
          this.CloseConn(wasOpen);
        }
      }
      return workList;
    }
    /// <summary>
    /// Function to test if this PhaseConfiguration is in use.
    /// </summary>
    /// <param name="struc">The structure to test</param>
    /// <returns>True when the Phase Configuration is in use.</returns>
    public bool InUse(ModelPhaseConfigurationStruc struc)
    {
      return InUse(struc.ModelPhaseConfigurationId);
    }
    public bool InUse(int ModelPhaseConfigurationId)
    {
      bool wasOpen = false;
      // inUse starts true but is returned only after the call succeeds. On failure the exception
      // leaves the method instead.
      bool inUse = true;
      int outVal = 0;

      PhdAdoClass.clearParameters();
      PhdAdoClass.AddReturnValue<int>("retv", 0);
      PhdAdoClass.AddInputParameter<int>("inId", ModelPhaseConfigurationId);

      try
      {
        wasOpen = this.OpenConn(false);
        // The procedure's scalar result alone decides the answer.
        outVal = PhdAdoClass.callScalar<int>("dbo.GetModelPhaseInUse");
      }
      catch (System.Exception exErr)
      {
        throw new System.Exception("Attempt to lookup the Model Phase Configuration in use failed.", exErr);
      }
      finally
      {
        this.CloseConn(wasOpen);
      }
      // Any result of zero or less means not in use. For example, 3 gives true, while 0 or -1
      // gives false.
      if (outVal <= 0) inUse = false;
      return inUse;
    }

    #endregion
    #region Method to update Model Tables
    //----------------------------------------------------------------------
    // Method to update all rows
    //
    public override void setAll()
    {
      ModelPhaseConfigurationStruc struc = new ModelPhaseConfigurationStruc();
      bool wasOpen = false;

      // All three passes run under lockObj and one OpenConn, so every SetRow call uses the same
      // connection on PhdAdoClass.
      lock (lockObj)
      {
        try
        {
          wasOpen = this.OpenConn(false);

          // check for deleted rows first.
          for (int i = 0; i < workList.Count; i++)
          {
            // Pass one writes only Delete rows, before any change or insert is sent.
            struc = workList[i];
            if (struc.Status == RecordStatus.Delete)
            {
              SetRow(ref struc);    //Should be a delete
            }
          }

          // updated rows next,
          for (int i = 0; i < workList.Count; i++)
          {
            // Pass two writes Change rows. UpsertTable sets the status of each row it writes to
            // Clean.
            struc = workList[i];
            if (struc.Status == RecordStatus.Change)
            {
              SetRow(ref struc);
            }
          }
          // Finally, the new and cached rows.
          for (int i = 0; i < workList.Count; i++)
          {
            // Pass three covers Insert and Clean rows. A Clean row writes its own row only when a
            // product or formula under it has changed, as SetRow decides.
            struc = workList[i];
            if (struc.Status == RecordStatus.Insert || struc.Status == RecordStatus.Clean)
            {
              SetRow(ref struc);
            }
          }
        }
        catch (Exception exErr)
        {
          // TransactionError is set on the shared command object before rethrowing. The new
          // exception carries only the message text, not the original as its inner exception.
          PhdAdoClass.TransactionError = true;
          throw new Exception(exErr.Message);
        }
        finally
        {
          this.CloseConn(wasOpen);
        }
      }
    }

    /// <summary>
    /// Method to update a specific Phase Configurations identifier.  This object contains
    /// the inner products.
    /// </summary>
    /// <param name="struc">The Phase Configuration to update.</param>
    public ModelPhaseConfigurationStruc setById(ModelPhaseConfigurationStruc struc)
    {
      bool wasOpen = false;

      lock (lockObj)
      {
        try
        {
          wasOpen = this.OpenConn(false);
          // SetRow picks the action from struc.Status. Because struc is passed by ref, the
          // returned structure carries any new status and identifier SetRow assigned.
          SetRow(ref struc);
        }
        catch (Exception exErr)
        {
          PhdAdoClass.TransactionError = true;
          throw new Exception(exErr.Message);
        }
        finally
        {
          this.CloseConn(wasOpen);;
        }
      }
      return struc;
    }  
    // Exposed to allow individual updates during binding to data.  Assumes that it is 
    // protected by the caller.
    //
    private void SetRow(ref ModelPhaseConfigurationStruc struc)
    {
      // mpp is the products table's shared instance. Every call to it in SetRow passes this
      // class's PhdAdoClass, so product writes run on the same command and connection.
      ModelPhaseConfigProductsClass mpp = ModelPhaseConfigProductsClass.ModelPhaseConfigProductsClassInstance;
      bool hasData;

      // Statuses not listed here fall to default and write nothing.
      switch (struc.Status)
      {
        // Deleted rows should not get here but it's a good test
        case RecordStatus.Delete:
          // deleteByPk opens no connection, so it relies on the caller's open one.
          deleteByPk(struc);
          break;
        // New work rows get added.
        case RecordStatus.Insert:
          // The hash is refreshed before the upsert so the Sha256Hash sent matches the values sent
          // with it.
          struc.UpdateSha256Hash();
          // UpsertTable returns the outAutoId output value. It becomes the new row's identifier
          // and is copied to every product before that product is written.
          struc.ModelPhaseConfigurationId = UpsertTable(ref struc, PhdAdoClass);
          for (int i = 0; i < struc.Products.Count; i++)
          {
            struc.Products[i].ModelPhaseConfigurationId = struc.ModelPhaseConfigurationId;
            mpp.setById(struc.Products[i], PhdAdoClass);
          }
          break;
        // Updated rows get written
        case RecordStatus.Change:
          struc.UpdateSha256Hash();
          // For a Change row the returned id is not used, since the row already has one, and the
          // whole product list goes to mpp.setAll.
          UpsertTable(ref struc, PhdAdoClass);
          mpp.setAll(struc.Products, PhdAdoClass);
          break;
        // Cached rows don't update the Phase Configuration row but could update the products
        // as they have a different concurrency control model.
        // 
        case RecordStatus.Clean:
          hasData = false;
          if (struc.Products != null)
          {
            // hasData is true when any product is not Clean, or any of its formulas is not Clean.
            // A product whose Formulas is null counts as unchanged on the formula side.
            hasData = struc.Products.Any(p => p.Status != RecordStatus.Clean ||
                               (p.Formulas != null && p.Formulas.Any(f => f.Status != RecordStatus.Clean)));
          }
          if (hasData)
          {
            // The parent is promoted to Change so its hash and row are rewritten when only its
            // children changed. UpsertTable then sets it back to Clean.
            struc.Status = RecordStatus.Change;
            struc.UpdateSha256Hash();
            UpsertTable(ref struc, PhdAdoClass);
          }
          // For a Clean row the products are passed to mpp.setAll whether or not the parent was
          // written.
          mpp.setAll(struc.Products, PhdAdoClass);
          break;
        default:
          break;
      }
    }

    private void deleteByPk(ModelPhaseConfigurationStruc struc)
    {
      // Runs Corp.Delete_PhaseConfiguration with only the identifier. The caller must already have
      // opened the connection, and a failure is rethrown with its message text only.
      this.PhdAdoClass.clearParameters();
      this.PhdAdoClass.AddInputParameter<int>("inModelPhaseConfigurationId", struc.ModelPhaseConfigurationId);
      this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
      this.PhdAdoClass.CmdText = "corp.Delete_PhaseConfiguration";

      try
      {
        this.PhdAdoClass.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        throw new Exception(ex.Message);
      }
    }

    #endregion

    #region Internal: Implementation methods


    // Method to imple8ment the upsert procedure.
    private void SetupUpdate(ModelPhaseConfigurationStruc struc, PRIVARA.PhdSql.Framework.Dal.IPhdAdo phdAdo)
    {
      // Sends every column, including the current identifier and the hash computed by the caller.
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<Int32>("inModelPhaseConfigurationId", struc.ModelPhaseConfigurationId);
      phdAdo.AddInputParameter<String>("inLabel", struc.Label);
      phdAdo.AddInputParameter<Int32>("inMajorPhaseId", struc.MajorPhaseId);
      phdAdo.AddInputParameter<Int32>("inMinorPhaseId", struc.MinorPhaseId);
      phdAdo.AddInputParameter<Boolean>("inIsDefault", struc.IsDefault);
      phdAdo.AddInputParameter<Boolean>("inDoNotDelete", struc.DoNotDelete);
      phdAdo.AddInputParameter<Int32>("InPhaseAttribute", (int) struc.PhaseAttribute);
      phdAdo.AddInputParameter<String>("inSha256Hash", struc.SHA256Hash);
      // outAutoId must stay the last parameter added, because UpsertTable reads the output value
      // by the last index.
      phdAdo.AddOutputParameter<Int32>("outAutoId");
    }

    // Method to upsert the row.
    private int UpsertTable(ref ModelPhaseConfigurationStruc struc, PRIVARA.PhdSql.Framework.Dal.IPhdAdo phdAdo)
    {
      int Response;

      SetupUpdate(struc, phdAdo);
      // The output index is Parameters.Count - 1, the last parameter added; with the nine
      // parameters from SetupUpdate that is index 8, outAutoId. The count is taken from
      // PhdAdoClass, so phdAdo is expected to be PhdAdoClass, as every caller in this class
      // passes.
      Response = phdAdo.ExecuteNonQueryOut("corp.Upsert_PhaseConfiguration", CommandType.StoredProcedure,
                                           PhdAdoClass.Command.Parameters.Count - 1);
      // Status becomes Clean only after the call returns. If ExecuteNonQueryOut throws, the row
      // keeps its previous status.
      struc.Status = RecordStatus.Clean;
      return Response;
    }

    // Method to prepare an object get all rows sp.
    private void PrepRead()
    {
      // Reads all rows; no parameters are sent.
      this.PhdAdoClass.clearParameters();
      this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
      this.PhdAdoClass.CmdText = "Corp.Read_PhaseConfiguration";
    }

    // Another version takes the pertient fields as input.
    private void PrepRead(string inLabel)
    {
      this.PhdAdoClass.clearParameters();
      // The procedure takes both inputs; this overload fixes inId at -1 and passes the label.
      this.PhdAdoClass.AddInputParameter<Int32>("inId", -1);
      this.PhdAdoClass.AddInputParameter<String>("inLabel", inLabel);
      this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
      this.PhdAdoClass.CmdText = "Corp.Read_PhaseConfigurationLimit";
    }

    // Another versiontakes the primary key as the input.
    private void PrepRead(int inId)
    {
      this.PhdAdoClass.clearParameters();
      // Uses the same procedure as the label overload, with the identifier supplied instead.
      this.PhdAdoClass.AddInputParameter<Int32>("inId", inId);
      this.PhdAdoClass.AddInputParameter<String>("inLabel", "");
      this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
      this.PhdAdoClass.CmdText = "Corp.Read_PhaseConfigurationLimit";
    }


    // Method to read the datareader and save to the list.
    private void ReadRows()
    {
      // Rebuilds the three-level nesting from a flat reader in which each row holds one formula
      // with its product and phase configuration columns. Rows must arrive grouped by phase
      // configuration id and, within that, by product id, because a change in either value is what
      // starts a new parent. Example: rows (1,10,100), (1,10,101), (1,11,0), (2,12,102) give
      // configuration 1, holding product 10 with formulas 100 and 101 and product 11 with none,
      // then configuration 2, holding product 12 with formula 102.
      ModelPhaseConfigProductsStruc workProducts = null;
      phdBaseListCl<ModelPhaseConfigProductsStruc> saveListProducts = null;

      ModelProductFormulaStruc workProductFormula;
      phdBaseListCl<ModelProductFormulaStruc> saveListFormulas = null;

      bool anyRows;
      int nextPhaseConfigId;
      // Starting at 0 makes the first row count as a new configuration and a new product, as long
      // as its ids are not 0.
      int currentPhaseConfigId = 0;

      int nextProdConfigId;
      int currentProdConfigId = 0;

      this.PhdAdoClass.ExecuteReader();
      // Column positions are cached after the reader opens and before any fill method reads by
      // MPCConst position.
      PrimeOrdinals();

      anyRows = PhdAdoClass.Read();
      while (anyRows)
      {
        // test for phase config flips
        nextPhaseConfigId = PhdAdoClass.GetInt32(MPCConst.ModelPhaseConfigurationIdPos);
        if (nextPhaseConfigId != currentPhaseConfigId)
        {
          // If this is not the first one, compact the records.
          if (currentPhaseConfigId > 0
              && string.IsNullOrEmpty(workStruct.SHA256Hash))
          {
            // workStruct still holds the previous configuration here, so a missing stored hash is
            // computed for it before fillWorkStruct replaces it. The currentPhaseConfigId > 0 test
            // skips this on the first row.
            workStruct.UpdateSha256Hash();
          }
          fillWorkStruct();
          // The new configuration is added, and its empty Products list is then kept in
          // saveListProducts so the product rows that follow land under it.
          workList.AddFromRead(workStruct);

          // reset the pointer to the products.
          saveListProducts = workStruct.Products;

          currentPhaseConfigId = nextPhaseConfigId;
        }

        // test for product configurations that need to be nested.
        nextProdConfigId = PhdAdoClass.GetInt32(MPCConst.mpcp_ModelPhaseConfigProductsIdPos);
        if (nextProdConfigId != currentProdConfigId)
        {
          // A new product gets its own empty Formulas list, which is remembered in
          // saveListFormulas for the formula rows that follow.
          workProducts = fillProductWorkStruct();
          saveListFormulas = workProducts.Formulas;

          saveListProducts.AddFromRead(workProducts);
          currentProdConfigId = nextProdConfigId;
        }

        // Add the formulas * always add, but may only fill the one */.
        workProductFormula = fillFormulaStructure();
        // A formula id of zero or less means the row carries no formula. The product is still
        // created, but nothing is added to its list.
        if (workProductFormula.ModelProductFormulaId > 0
              && saveListFormulas != null)
        {
          saveListFormulas.Add(workProductFormula);
        }

        anyRows = PhdAdoClass.Read();
      }
      // Get the last one saved
      if (workList.Count > 0
              && string.IsNullOrEmpty(workList.Last().SHA256Hash))
      {
        // The loop computes a hash only when the next configuration starts, so the last
        // configuration read is handled here.
        workList.Last().UpdateSha256Hash();
      }
    }

    // Method to copy from the reader to the working structure.  Sub-classes may need to overload.
    protected override void fillWorkStruct()
    {
      // A new structure is made on each call, so rows already added to a list are not overwritten.
      workStruct = new ModelPhaseConfigurationStruc();


      workStruct.ModelPhaseConfigurationId = PhdAdoClass.GetInt32(MPCConst.ModelPhaseConfigurationIdPos);
      workStruct.Label = PhdAdoClass.GetString(MPCConst.LabelPos).Trim();
      workStruct.MajorPhaseId = PhdAdoClass.GetInt32(MPCConst.MajorPhaseIdPos);
      workStruct.MinorPhaseId = PhdAdoClass.GetInt32(MPCConst.MinorPhaseIdPos);
      workStruct.IsDefault = PhdAdoClass.GetBoolean(MPCConst.IsDefaultPos);
      workStruct.DoNotDelete = PhdAdoClass.GetBoolean(MPCConst.DoNotDeletePos);
      workStruct.MajorLabel = PhdAdoClass.GetString(MPCConst.MajorLabelPos).Trim();
      workStruct.MinorLabel = PhdAdoClass.GetString(MPCConst.MinorLabelPos).Trim();
      workStruct.PhaseAttribute = (PhaseAttributesEnum) PhdAdoClass.GetInt32(MPCConst.PhaseAttributePos);
      // A null stored hash becomes an empty string, which ReadRows takes as the signal to compute
      // the hash.
      workStruct.SHA256Hash = PhdAdoClass.IsDbNull(MPCConst.Sha256HashPos)
                              ? "" 
                              : PhdAdoClass.GetString(MPCConst.Sha256HashPos).Trim();

      // Products starts empty; ReadRows fills it from the product columns of later rows.
      workStruct.Products = new phdBaseListCl<ModelPhaseConfigProductsStruc>();
    }

    private void PrimeOrdinals(bool justPhase = false)
    {
      // Positions are stored in MPCConst and read by fillWorkStruct, fillProductWorkStruct and
      // fillFormulaStructure. This must run on each new reader before those methods, since another
      // result set may order its columns differently.
      MPCConst.ModelPhaseConfigurationIdPos = PhdAdoClass.GetOrdinal("ModelPhaseConfigurationId");
      MPCConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
      MPCConst.MajorPhaseIdPos = PhdAdoClass.GetOrdinal("MajorPhaseId");
      MPCConst.MinorPhaseIdPos = PhdAdoClass.GetOrdinal("MinorPhaseId");
      MPCConst.IsDefaultPos = PhdAdoClass.GetOrdinal("IsDefault");
      MPCConst.DoNotDeletePos = PhdAdoClass.GetOrdinal("DoNotDelete");
      MPCConst.MajorLabelPos = PhdAdoClass.GetOrdinal("MajorLabel");
      MPCConst.MinorLabelPos = PhdAdoClass.GetOrdinal("MinorLabel");
      MPCConst.PhaseAttributePos = PhdAdoClass.GetOrdinal("PhaseAttribute");
      MPCConst.Sha256HashPos = PhdAdoClass.GetOrdinal("Sha256Hash");

      // With justPhase true, the product and formula positions are not looked up and keep whatever
      // values an earlier call left.
      if (!justPhase)
      {
        MPCConst.mpcp_ModelPhaseConfigProductsIdPos = PhdAdoClass.GetOrdinal("mpcp_ModelPhaseConfigProductsId");
        MPCConst.mpcp_ModelPhaseConfigurationIdPos = PhdAdoClass.GetOrdinal("mpcp_ModelPhaseConfigurationId");
        MPCConst.mpcp_CorpProductIdPos = PhdAdoClass.GetOrdinal("mpcp_CorpProductId");
        MPCConst.mpcp_ProjectionBasisPos = PhdAdoClass.GetOrdinal("mpcp_ProjectionBasis");
        MPCConst.mpcp_HistoryBasisPos = PhdAdoClass.GetOrdinal("mpcp_HistoryBasis");

        MPCConst.lpb_DisplayLabelPos = PhdAdoClass.GetOrdinal("lpb_DisplayLabel");
        MPCConst.lhb_DisplayLabelPos = PhdAdoClass.GetOrdinal("lhb_DisplayLabel");
        // cp_ProductLabelPos also locates the product type: fillProductWorkStruct reads it from
        // the column right after cp_Label.
        MPCConst.cp_ProductLabelPos = PhdAdoClass.GetOrdinal("cp_Label");

        MPCConst.mpf_ModelProductFormulaIdPos = PhdAdoClass.GetOrdinal("mpf_ModelProductFormulaId");
        MPCConst.mpf_XMLFormPos = PhdAdoClass.GetOrdinal("mpf_XMLForm");
        MPCConst.mpf_BinFormPos = PhdAdoClass.GetOrdinal("mpf_BinForm");
      }
    }


    // General Method to complete (wrap) the read with standard calls
    // to get/close connection and lock the table.
    private void doTheRead()
    {
      bool wasOpen = false;

      // Callers prepare the command with a PrepRead overload first. This method then clears the
      // list, opens, reads and closes, all under lockObj.
      lock (lockObj)
      {
        this.WorkList.Clear();
        try
        {
          wasOpen = this.OpenConn(false);
          ReadRows();
        }
        catch (Exception ex)
        {
          // The original failure is kept as the inner exception.
          throw (new Exception("Unable to read the ModelPhaseConfiguration table.", ex));
        }
        finally
        {
          this.CloseConn(wasOpen);
        }
      }
    }

    #endregion

    #region Internal: Fields, Properties and Constructor

    /// <summary>
    /// The shared instance returned by ModelPhaseConfigurationClassInstance. The internal
    /// constructors keep outside code going through the two static accessors.
    /// </summary>
    private static readonly ModelPhaseConfigurationClass instance = new ModelPhaseConfigurationClass();
    private const int DefaultIdPos = 0;
    private const int DefaultLabelPos = 1;

    /// <summary>
    /// Guards workList and the shared command setup. Each instance has its own, so the shared
    /// instance and instances from ModelPhaseConfigurationClassNewInstance do not lock each other.
    /// </summary>
    private System.Object lockObj = new System.Object();
    // Here's a little utility that aids in creating labels.
    public PRIVARA.Common.SequenceGenerator seqGenerator;


    public static ModelPhaseConfigurationClass ModelPhaseConfigurationClassInstance
    {
      get
      {
        return instance;
      }
    }

    public static ModelPhaseConfigurationClass ModelPhaseConfigurationClassNewInstance(string dalLabel)
    {
      // Each call builds a separate instance with its own lockObj and passes dalLabel to the base
      // constructor.
      return (new ModelPhaseConfigurationClass(dalLabel));
    }


// Really required, to force the obj creator to go thru create instances.
    internal
    ModelPhaseConfigurationClass()
    {
      // Both constructors run the same setup; the dalLabel one also passes the label to the base
      // constructor.
      setupSqlStatements();
      lockObj = new System.Object();
    }

    internal ModelPhaseConfigurationClass(string dalLabel)
      : base(dalLabel)
    {
      setupSqlStatements();
      lockObj = new System.Object();
    }


    /// <summary>
    /// Populate the fields for the update, delete, and insert methods.
    /// </summary>
    private void setupSqlStatements()
    {
      // TableName is set first because the next two steps use it: BuildUpsertStatment receives it
      // with "dbo" and "mpc", and buildTableSchema names its DataTable after it.
      this.TableName = "ModelPhaseConfiguration";

      try
      {
        PhdSqlCode.BuildUpsertStatment(TableName, "dbo", "mpc");
      }
      catch (Exception exErr)
      {
        // The setup failure is rethrown with its message text only, so the constructor fails.
        throw (new Exception(exErr.Message));
      }

      buildTableSchema();

      seqGenerator = new PRIVARA.Common.SequenceGenerator(-1, -1);
    }

 
    #endregion

    #region Events from the BindingList, maybe in the future to implement business rules

    // Data has been added to the List
    protected override void ListAddEventHandler(Object sender, ModelPhaseConfigurationStruc data)
    {
      var iArgs = new
        PRIVARA.EventManager.PhdDbEventArgs<ModelPhaseConfigurationStruc>(data, "ModelPhaseConfigurationList");
      // Each handler fires its own event with the list name, then marks workList dirty.
      evMgr.Fire(ModelPhaseConfigurationEvEnum.ModelPhaseConfigurationListAdded, this, iArgs);
      workList.ListDirty = true;
    }

    // Data has been changed in the list (Not needed for ListAdded or DeletedEvents)
    protected override void ListChangeEventHandler(Object sender, ModelPhaseConfigurationStruc data)
    {
      var iArgs = new
      PRIVARA.EventManager.PhdDbEventArgs<ModelPhaseConfigurationStruc>(data, "ModelPhaseConfigurationList");
      evMgr.Fire(ModelPhaseConfigurationEvEnum.ModelPhaseConfigurationListChanged, this, iArgs);
      // A change to Delete status also hands the item to saveToDeleted on the work list.
      if (data.Status == RecordStatus.Delete)
      {
         base.WorkList.saveToDeleted(data);
      }
      workList.ListDirty = true;
	}

    // Data has been deleted from list
    protected override void ListDeleteEventHandler(Object sender, ModelPhaseConfigurationStruc data)
    {
      var iArgs = new
      PRIVARA.EventManager.PhdDbEventArgs<ModelPhaseConfigurationStruc>(data, "ModelPhaseConfigurationList");
      evMgr.Fire(ModelPhaseConfigurationEvEnum.ModelPhaseConfigurationListDeleted, this, iArgs);
      workList.ListDirty = true;
	}

    #endregion

    #region Build a DataTable, Deprecated but used in 32-bit and WPF versions

    protected void buildTableSchema()
    {
      // ModelPhaseConfigurationId is the only column given true as the third argument. RowAction
      // has no counterpart among the upsert parameters.
      base.createDataTable("ModelPhaseConfiguration");
      base.buildTableSchema("ModelPhaseConfigurationId", "int", true);
      base.buildTableSchema("Label", "string");
      base.buildTableSchema("MajorPhaseId", "int");
      base.buildTableSchema("MinorPhaseId", "int");
      base.buildTableSchema("IsDefault", "bool");
      base.buildTableSchema("DoNotDelete", "bool");
      base.buildTableSchema("RowAction", "int");
    }

    #endregion
    #region future methods

    /// <summary>
    /// Reads the default Model Phase Configuration.
    /// </summary>
    /// <returns>The identifier and label of the default, or a cleared structure if none.</returns>
    public ModelPhaseConfigurationStruc getDefaultPhaseConfig()
    {
      bool wasOpen = false;
      ModelPhaseConfigurationStruc Response = new ModelPhaseConfigurationStruc();

      PhdAdoClass.clearParameters();
      // Uses an inline text query rather than a stored procedure, so CmdType is set to Text to
      // match.
      PhdAdoClass.CmdType = CommandType.Text;
      PhdAdoClass.CmdText = @" select mpc.ModelPhaseConfigurationId, mpc.Label
            from Model.PhaseConfiguration mpc 
            where (mpc.IsDefault = 1);";

      try
      {
        wasOpen = this.OpenConn(false);
        PhdAdoClass.ExecuteReader();

        // Only the first row is read, so if several rows have IsDefault = 1, the one the server
        // returns first is used. Only the identifier and label are filled.
        if (PhdAdoClass.Read())
        {
          Response.ModelPhaseConfigurationId = PhdAdoClass.GetInt32(0);
          Response.Label = PhdAdoClass.GetString(1).Trim();
        }
        else
        {
          // When no default exists, a cleared structure is returned rather than null.
          Response.Clear();
        }
      }
      catch (Exception ex)
      {
        throw (new Exception("Could not locate the Default Model Phase Configuration.", ex));
      }
      finally
      {
        this.CloseConn(wasOpen);
      }
      return Response;
    }

    // This version is called by a Stored procedure preparing for loading a case.  There is no open
    // connection and we need to preserve the adoClass.
    public PRIVARA.PhdSql.Tables.Base.phdBaseListCl<ModelPhaseConfigurationStruc> ReadPhaseConfiguration(
      int scenId, int qualId, int caseId, PRIVARA.PhdSql.Framework.Dal.IPhdAdo ado)
    {
      phdBaseListCl<ModelPhaseConfigurationStruc> Response;

      var originalCollection = this.PhdAdoClass;
      // The caller's ado object replaces PhdAdoClass for this call, and the finally block restores
      // the original even when getForCase throws.
      this.PhdAdoClass = ado;

      try
      {
        Response = getForCase(scenId, qualId, caseId);
      }
      finally
      {
        this.PhdAdoClass = originalCollection;
      }

      return Response;
    }


    /// <summary>
    /// Reads the Model Phase Configuration used by the case.
    /// </summary>
    /// <param name="scenId"></param>
    /// <param name="qualId"></param>
    /// <param name="caseId"></param>
    /// <returns>The Phase Configuration of the case, marked as cached.</returns>
    public virtual phdBaseListCl<ModelPhaseConfigurationStruc> getForCase(int scenId, int qualId, int caseId)
    {
      bool wasOpen = false;
      ModelPhaseConfigurationStruc temp = new ModelPhaseConfigurationStruc();
      phdBaseListCl<ModelPhaseConfigurationStruc> Response = new phdBaseListCl<ModelPhaseConfigurationStruc>();
      try
      {
        // This outer OpenConn covers GetModelPhaseConfigId and getByPk, which also call OpenConn
        // and CloseConn with their own flags.
        wasOpen = this.OpenConn(false);
        int phaseConfigId = GetModelPhaseConfigId(scenId, qualId, caseId);
        temp.ModelPhaseConfigurationId = phaseConfigId;
        // getByPk fills workList, which the loop below then reads.
        getByPk(temp);
      }
      catch (System.Exception exErr)
      {
        throw new System.Exception("Load for a case failed.", exErr);
      }
      finally
      {
        this.CloseConn(wasOpen);
      }

      for (int i = 0; i < workList.Count; i++)
      {
        temp.DoNotDelete = workList[i].DoNotDelete;
        temp.IsDefault = workList[i].IsDefault;
        temp.Label = workList[i].Label;
        temp.MajorLabel = workList[i].MajorLabel;
        temp.MajorPhaseId = workList[i].MajorPhaseId;
        temp.MinorLabel = workList[i].MinorLabel;
        temp.MinorPhaseId = workList[i].MinorPhaseId;
        temp.ModelPhaseConfigurationId = workList[i].ModelPhaseConfigurationId;
        temp.PhaseAttribute = workList[i].PhaseAttribute;
        // Products is the same list object as the loaded row's, not a copy.
        temp.Products = workList[i].Products;
        // Marking it Clean means setAll and SetRow write its own row only when products or
        // formulas under it have changed.
        temp.Status = RecordStatus.Clean;

        Response.Add(temp);
      }
      return Response;
    }

    public int GetModelPhaseConfigId(int scenId, int qualId, int caseId)
    {
      bool wasOpen = false;
      int outVal = 0;

      // checkIncrCase returns a replacement case id when one exists, and any value above zero
      // replaces caseId. For example, case 42 with a result of 17 is looked up as 17, while a
      // result of 0 keeps 42.
      outVal = checkIncrCase(scenId, caseId);
      if (outVal > 0) caseId = outVal;

      PhdAdoClass.clearParameters();
      // The return value parameter starts at the checkIncrCase result; the id actually used comes
      // from callScalar.
      PhdAdoClass.AddReturnValue<int>("retv", outVal);
      PhdAdoClass.AddInputParameter<int>("inScenId", scenId);
      PhdAdoClass.AddInputParameter<int>("inQualId", qualId);
      PhdAdoClass.AddInputParameter<int>("inCaseId", caseId);

      try
      {
        wasOpen = this.OpenConn(false);
        outVal = PhdAdoClass.callScalar<int>("dbo.getCaseModelPhaseConfigId");
        // A result of zero or less is treated as not found. That exception is caught below and
        // wrapped again with the same message.
        if (outVal <= 0)
        {
          throw new System.Exception("Unable to find the Model phase Configuration Id.");
        }
      }
      catch (System.Exception exErr)
      {
        throw new System.Exception("Unable to find the Model phase Configuration Id.", exErr);
      }
      finally
      {
        this.CloseConn(wasOpen);
      }
      return outVal;
    }

    /// <summary>
    /// If the case is incremental, we must move up to the original.
    /// </summary>
    /// <param name="scenId"></param>
    /// <param name="caseId"></param>
    /// <returns></returns>
    private int checkIncrCase(int scenId, int caseId)
    {
      int retVal = 0;
      bool wasOpen = false;

      // replaceCaseId is added last, so Parameters.Count - 1 is its index: 3 with these four
      // parameters.
      PhdAdoClass.clearParameters();
      PhdAdoClass.AddInputParameter<int>("inScenId", scenId);
      PhdAdoClass.AddInputParameter<int>("inCaseId", caseId);
      PhdAdoClass.AddInputParameter<String>("inPropertyType", "ProjectionsAll");
      PhdAdoClass.AddOutputParameter<int>("replaceCaseId");

      try
      {
        wasOpen = this.OpenConn(false);
        retVal = PhdAdoClass.ExecuteNonQueryOut("dbo.CheckIncrCase",
                                                CommandType.StoredProcedure,
                                                PhdAdoClass.Command.Parameters.Count - 1);
      }
      catch (System.Exception exErr)
      {
        throw new System.Exception("Unable to test if the case is linked by Projections.", exErr);
      }
      finally
      {
        this.CloseConn(wasOpen);
      }
      return retVal;
    }

    protected ModelPhaseConfigProductsStruc fillProductWorkStruct()
    {
      // Reads the current row's product columns by the positions PrimeOrdinals cached. ProductType
      // comes from cp_ProductLabelPos + 1, so the product type column must directly follow
      // cp_Label in the result set.
      ModelPhaseConfigProductsStruc Response = new ModelPhaseConfigProductsStruc()
      {
        ModelPhaseConfigProductsId = PhdAdoClass.GetInt32(MPCConst.mpcp_ModelPhaseConfigProductsIdPos),
        ModelPhaseConfigurationId = PhdAdoClass.GetInt32(MPCConst.mpcp_ModelPhaseConfigurationIdPos),
        CorpProductId = PhdAdoClass.GetInt32(MPCConst.mpcp_CorpProductIdPos),
        ProjectionBasis = (ProjectionBasisEnum) PhdAdoClass.GetInt32(MPCConst.mpcp_ProjectionBasisPos),
        HistoryBasis = (History_BasisEnum) PhdAdoClass.GetInt32(MPCConst.mpcp_HistoryBasisPos),
        ProjectionBasisLabel = PhdAdoClass.GetString(MPCConst.lpb_DisplayLabelPos).Trim(),
        HistoryBasisLabel = PhdAdoClass.GetString(MPCConst.lhb_DisplayLabelPos).Trim(),
        ProductLabel = PhdAdoClass.GetString(MPCConst.cp_ProductLabelPos).Trim(),
        ProductType = (Product_TypesEnum) PhdAdoClass.GetInt32(MPCConst.cp_ProductLabelPos + 1),

        Formulas = new phdBaseListCl<ModelProductFormulaStruc>()
      };
      return Response;
    }

    protected ModelProductFormulaStruc fillFormulaStructure()
    {
      int formulaLength;
      ModelProductFormulaStruc Response = new ModelProductFormulaStruc();

      // The formula is tied to the product id from the same row.
      Response.ModelPhaseConfigProductsId = PhdAdoClass.GetInt32(MPCConst.mpcp_ModelPhaseConfigProductsIdPos);
      Response.ModelProductFormulaId = PhdAdoClass.GetInt32(MPCConst.mpf_ModelProductFormulaIdPos);
      Response.XMLForm = PhdAdoClass.GetString(MPCConst.mpf_XMLFormPos).Trim();
      // The first GetBytes call is used for the binary column's length. A length above zero sizes
      // BinForm, and the second call copies that many bytes from offset 0. For example, a 250-byte
      // value gives a 250-element array, while a length of zero leaves BinForm null.
      formulaLength = PhdAdoClass.GetBytes(MPCConst.mpf_BinFormPos);
      if (formulaLength > 0)
      {
        Response.BinForm = new byte[formulaLength];
        PhdAdoClass.GetBytes(MPCConst.mpf_BinFormPos, 0, Response.BinForm, 0, formulaLength);
      }
      else
      {
        Response.BinForm = null;
      }
      return Response;
    }

    #endregion
  }
}
