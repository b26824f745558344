/*
 * Supplies the string lists that grid editor cells offer as choices; most are read from database
 * tables or stored procedures through one shared data access object. Most query methods reset that
 * object's parameters, command type and text, then pass a target list to FillList. FillList opens
 * the connection, appends the trimmed first column of each row and closes the connection again.
 * Some results are loaded once and kept for the life of the instance, others are refilled on every
 * call, and the product and reservoir lists are reread only when their case id or field label
 * changes. Returned lists are often the same field objects, so a later call can clear or refill a
 * list a caller still holds.
 */
namespace PRIVARA.GridEditor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using PRIVARA.Common;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.CreateDal;
    using System.Data;

    internal class baseIdClass
    {
        internal int id;
        internal string label;
    }

    public class GeSelectionLists
    {
        /// <summary>
        /// Case id last passed to getProducts, compared on the next call to decide whether
        /// productLabels must be reread.
        /// </summary>
        private int recentPrcCaseId;
        /// <summary>
        /// Same role for getExpenseProducts and expProductLabels; it is left at the int default of
        /// 0, so a first request for case 0 also returns an empty list without querying.
        /// </summary>
        private int recentExpCaseId;
        /// <summary>
        /// Field label last passed to getGeneralInfoReservoirs, compared ignoring case. It starts
        /// empty, so an empty label counts as already loaded.
        /// </summary>
        private string recentFldLabel;

        /// <summary>
        /// Single data access object shared by every query here. Parameters and command text live
        /// on it, so one query must be set up and run completely before another starts.
        /// </summary>
        private IPhdAdo ado;

        /// <summary>
        /// Result caches. Lists filled under a null check are read once per instance; the others
        /// are cleared or replaced on each call, which also changes any list a caller kept.
        /// </summary>
        private List<string> conventionLabels;
        private List<string> currencyLabels;
        private List<string> phaseConfigLabels;
        private List<string> investCatLabels;
        private List<string> reversionLabels;
        private List<string> interestTypeLabels;
        private List<string> wellTypeLabels;
        private List<string> caseTypeLabels;
        private List<string> fieldsList;
        private List<string> reservoirList;
        private List<string> classificationLabels;
        private List<string> categoryLabels;
        private List<string> subCategoryLabels;
        private List<string> productLabels;
        private List<string> expProductLabels;
        private List<string> streamLabels;
        private List<string> deckTypesLabels;
        private List<string> modelLabels;
        private List<string> excludeVolsLabels;
        private List<string> ecoLifeLabels;
        private List<string> depthDatumLabels;
        private List<string> wellStatusLabels;
        private List<string> holeDirectionLabels;
        private List<string> ownerProducts;
        /// <summary>
        /// True while productLabels holds shrinkage products from getProductsShrinkage rather than
        /// the plain products for recentPrcCaseId.
        /// </summary>
        private bool prcListIsShrinkage;

        public GeSelectionLists()
        {
            // Created once here and reused for every query made by this instance.
            ado = phdSqlDalCl.CreatePhdSqlDal(true, "GeSelectionLists");

            recentPrcCaseId = 0;
            recentFldLabel = string.Empty;
        }

        /// <summary>
        /// When the garbage collector finalizes the instance, the data access object is passed to
        /// TableIdCl.removeFromList.
        /// </summary>
        ~GeSelectionLists()
        {
            TableIdCl.removeFromList(ado);
        }

        /// <summary>
        /// Builds a new list on each call, so a caller may change it without affecting others.
        /// </summary>
        internal List<string> getTrueFalseNa()
        {
            return new List<string> { "True", "False", "N/A" };
        }

        internal List<string> getShrinkageDecks()
        {
            // A fresh list on every call; nothing is cached.
            List<string> list = new List<string>();

            ado.clearParameters();
            // The stream category id is fixed at 1, and decks come back in DeckSequence order.
            ado.AddInputParameter("@inStreamCatId", 1);
            ado.CmdType = System.Data.CommandType.Text;
            ado.CmdText = @"select ds.Label
          from Corp.DeckSet ds 
          where ds.StreamCatId = @inStreamCatId
          order by ds.DeckSequence; ";

            FillList(list);

            return list;
        }

        /// <summary>
        /// Returns the models for a product and deck from glbEdit.ReadModels, or a new empty list
        /// when any argument is null or empty.
        /// </summary>
        internal List<string> getModelLabels(string productLabel, string deckLabel, string modelDeckLabel)
        {
            if (productLabel == null || deckLabel == null || modelDeckLabel == null) { return new List<string>(); }
            if (productLabel == string.Empty || deckLabel == string.Empty || modelDeckLabel == string.Empty) { return new List<string>(); }

            ado.clearParameters();
            // For a deck label containing Escalation (a case-sensitive match), the product is sent
            // as All and the deck label also replaces the model deck label. For example, a
            // deckLabel of Oil Escalation gives inProductLabel All and inModelDeckLabel Oil
            // Escalation.
            if (deckLabel.Contains("Escalation"))
            {
                ado.AddInputParameter("inProductLabel", "All");
            }
            else
            {
                // Other products are trimmed and their spaces become underscores, so " Light Oil "
                // is sent as Light_Oil.
                ado.AddInputParameter("inProductLabel", productLabel.Trim().Replace(' ', '_'));
            }
            ado.AddInputParameter("inDeckLabel", deckLabel);
            if (deckLabel.Contains("Escalation"))
            {
                ado.AddInputParameter("inModelDeckLabel", deckLabel);
            }
            else
            {
                ado.AddInputParameter("inModelDeckLabel", modelDeckLabel);
            }

            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.ReadModels";

            // The same list object is cleared and refilled, so a list returned by an earlier call
            // now shows the new models.
            if (modelLabels == null) { modelLabels = new List<string>(); } else { modelLabels.Clear(); }
            FillList(modelLabels);

            return modelLabels;
        }

        /// <summary>
        /// Prices and Expenses delegate to the revenue and expense deck queries, which return new
        /// lists. Any other column name is treated as a qualifier type label.
        /// </summary>
        internal List<string> getDeckTypeLabels(string colName, string product)
        {
            ado.clearParameters();
            switch (colName)
            {
                case "Prices":
                    deckTypesLabels = getPriceDeckLabels(product); break;
                case "Expenses":
                    deckTypesLabels = getExpenseDeckLabels(); break;
                default:
                    // Deck types with CorpQualifierTypeId 0 match any qualifier type row whose
                    // Label equals the column name, so they appear for every known label. If no
                    // qualifier type has that label, the join yields no rows.
                    ado.AddInputParameter("inLabel", colName);
                    ado.CmdType = System.Data.CommandType.Text;
                    ado.CmdText = @"select cdt.DisplayLabel
          from Corp.DeckTypes cdt
          inner join corp.QualifierType qt on
            ((cdt.CorpQualifierTypeId = 0) or (qt.CorpQualifierTypeId = cdt.CorpQualifierTypeId)) and
            qt.Label = @inLabel; ";
                    // If the previous call went through the Prices or Expenses branch, this clears
                    // that returned list before refilling it.
                    if (deckTypesLabels == null) { deckTypesLabels = new List<string>(); } else { deckTypesLabels.Clear(); }
                    FillList(deckTypesLabels);
                    break;
            }
            return deckTypesLabels;
        }

        /// <summary>
        /// Looks up the product's type id. A type of 0 returns every deck of the Revenue stream
        /// category and of category 0; any other type also drops the deck type of the deck set
        /// labelled energy factor.
        /// </summary>
        internal List<string> getPriceDeckLabels(string product)
        {
            List<string> list = new List<string>();

            ado.clearParameters();
            ado.AddInputParameter("product", product);
            ado.CmdType = System.Data.CommandType.Text;

            // If the product label matches no row, @prodTypeId stays null, the comparison with 0
            // is not true, and the else branch runs.
            ado.CmdText = @"declare @streamCatId int = dbo.getStreamCatByLabel('Revenue'),
        @escSreamCatId int = 0,
        @prodTypeId int,
        @efDeckId int;

        select @efDeckId = ds.DeckTypeId
        from corp.DeckSet ds
        where ds.Label = 'energy factor';

        select @prodTypeId = pt.CorpProductTypesId 
        from corp.product p
        inner join corp.ProductTypes pt on 
          pt.CorpProductTypesId = p.TypeOf
        where p.Label = @product
        
        if (@prodTypeId = 0) begin 
        select ds.Label
        from corp.DeckSet ds 
        where ds.StreamCatId = @streamCatId or 
              ds.StreamCatId = @escSreamCatId;
        end
        else begin 
        select ds.Label
        from corp.DeckSet ds 
        where ((ds.StreamCatId = @streamCatId) or 
              (ds.StreamCatId = @escSreamCatId)) and 
              ds.DeckTypeId <> @efDeckId;
        end;";
            FillList(list);

            return list;
        }

        /// <summary>
        /// Lists decks of the Expense stream category and of category 0, in a new list each call.
        /// </summary>
        internal List<string> getExpenseDeckLabels()
        {
            List<string> list = new List<string>();
            ado.CmdType = System.Data.CommandType.Text;
            ado.CmdText = @"declare @streamCatId int = dbo.getStreamCatByLabel('Expense'),
                  @escSreamCatId int = 0;
          select ds.Label
          from corp.DeckSet ds 
          where ds.StreamCatId = @streamCatId or 
                ds.StreamCatId = @escSreamCatId;";
            FillList(list);

            return list;
        }

        /// <summary>
        /// Returns the stream labels of the stream category with the given label, refilling the
        /// shared streamLabels list.
        /// </summary>
        internal List<string> getStreamLabels(string colName)
        {
            ado.clearParameters();
            ado.AddInputParameter("inLabel", colName);
            ado.CmdType = System.Data.CommandType.Text;
            ado.CmdText = @"select s.Label
          from corp.StreamCategory sc
          inner join corp.Stream s on
            sc.StreamCategoryId = s.StreamType
          where sc.Label = @inLabel; ";
            if (streamLabels == null) { streamLabels = new List<string>(); } else { streamLabels.Clear(); }
            FillList(streamLabels);

            return streamLabels;
        }

        internal List<string> getProducts(int caseId)
        {
            if (productLabels == null) { productLabels = new List<string>(); }
            // The product list is cached per case. It is reread when the case id differs from
            // the last one requested or the list holds shrinkage products. Because recentPrcCaseId
            // starts at 0, the first call with caseId 0 returns an empty list without querying.
            if (recentPrcCaseId != caseId || prcListIsShrinkage)
            {
                prcListIsShrinkage = false;
                productLabels.Clear();
                // ReadProducts only appends, so the clear above keeps the new case's products from
                // mixing with the old ones.
                ReadProducts(caseId, productLabels);
            }

            recentPrcCaseId = caseId;
            return productLabels;
        }

        internal List<string> getExpenseProducts(int caseId)
        {
            if (expProductLabels == null) { expProductLabels = new List<string>(); }
            if (recentExpCaseId != caseId)
            {
                expProductLabels.Clear();
                ReadProducts(caseId, expProductLabels);
            }
            recentExpCaseId = caseId;
            return expProductLabels;
        }

        /// <summary>
        /// Reads the products of a case within the current user's scenario through
        /// glbEdit.CaseProductSelections and appends them to prodList.
        /// </summary>
        private void ReadProducts(int caseId, List<string> prodList)
        {
            ado.clearParameters();
            ado.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter("inCaseId", caseId);
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.CaseProductSelections";
            FillList(prodList);
        }

        /// <summary>
        /// Loads the shrinkage products of a case for the current scenario; recentPrcCaseId is not
        /// updated here.
        /// </summary>
        internal List<string> getProductsShrinkage(int caseId)
        {
            ado.clearParameters();
            ado.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter("inCaseId", caseId);
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.CaseProductSelectionsShrinkage";
            // This reuses productLabels, the same list getProducts caches, and marks it as holding
            // shrinkage results so that a later getProducts call rereads it.
            if (productLabels == null) { productLabels = new List<string>(); } else { productLabels.Clear(); }
            prcListIsShrinkage = true;
            FillList(productLabels);

            return productLabels;
        }

        /// <summary>
        /// Returns the RsvCategory labels that MM_CategoryToSubCat maps to the RsvClass with the
        /// given label, in RsvCatSortNumber order; an unknown label yields an empty list.
        /// </summary>
        internal List<string> getGeneralInfoSubCategory(string catLabel)
        {
            ado.clearParameters();
            ado.AddInputParameter("inLabel", catLabel);
            ado.CmdType = System.Data.CommandType.Text;
            ado.CmdText = @"select rc.Label
          from corp.RsvCategory rc 
          inner join corp.RsvClass rclass on 
            rclass.Label = @inLabel
          inner join corp.MM_CategoryToSubCat mctsc on 
            mctsc.RsvClassId = rclass.RsvClassId
          where mctsc.RsvCategoryId = rc.RsvCategoryId
          order by rc.RsvCatSortNumber; ";

            if (subCategoryLabels == null) { subCategoryLabels = new List<string>(); } else { subCategoryLabels.Clear(); }
            FillList(subCategoryLabels);

            return subCategoryLabels;
        }

        /// <summary>
        /// Same pattern one level up: RsvClass labels mapped through MM_ClassToCategory to the
        /// classification with the given label, in RsvClassSortNumber order.
        /// </summary>
        internal List<string> getGeneralInfoCategory(string classLabel)
        {
            ado.clearParameters();
            ado.AddInputParameter("inLabel", classLabel);
            ado.CmdType = System.Data.CommandType.Text;
            ado.CmdText = @"select rc.Label
          from corp.RsvClass rc 
          inner join corp.Classification c on 
            c.Label = @inLabel
          inner join corp.MM_ClassToCategory mctc on 
            mctc.ClassificationId = c.ClassificationId
          where mctc.RsvClassId = rc.RsvClassId
          order by rc.RsvClassSortNumber; ";

            if (categoryLabels == null) { categoryLabels = new List<string>(); } else { categoryLabels.Clear(); }
            FillList(categoryLabels);

            return categoryLabels;
        }

        internal List<string> getGeneralInfoReservoirs(string fldLabel)
        {
            // A matching label, such as Alpha after ALPHA, returns the held list with no query; if
            // that list was never created, an empty one is made.
            if (string.Compare(fldLabel, recentFldLabel, true) == 0)
            {
                if (reservoirList == null) { reservoirList = new List<string>(); }
                return reservoirList;
            }

            // load the result
            recentFldLabel = fldLabel;
            ado.clearParameters();
            ado.AddInputParameter("inLabel", fldLabel);
            ado.CmdType = System.Data.CommandType.Text;
            ado.CmdText = @"select r.Label
          from corp.Reservoirs r 
          inner join corp.Fields f on 
            f.Label = @inLabel
           where f.FieldId = r.FieldId
           order by r.Label; ";

            if (reservoirList == null) { reservoirList = new List<string>(); } else { reservoirList.Clear(); }
            FillList(reservoirList);

            return reservoirList;
        }

        /// <summary>
        /// Chooses a query by column name, compared ignoring case. Classification, Phase
        /// Configuration, Currency, Convention and Field are reread on every call, Well Type and
        /// Case Type are read once per instance, and an unmatched name returns a new empty list.
        /// </summary>
        internal List<string> getGeneralInfoLabels(string colName)
        {
            List<string> rslts = new List<string>();
            string sqlCode = string.Empty;

            if (string.Compare(colName, "Classification", true) == 0)
            {
                sqlCode = @"select c.Label
            from corp.classification c
            order by c.ClassSortNumber; ";
                // Clearing the old list before replacing it empties any copy a caller still holds
                // from an earlier call.
                if (classificationLabels != null) { classificationLabels.Clear(); }
                classificationLabels = ReadLabels(sqlCode);
                return classificationLabels;
            }

            if (string.Compare(colName, "Phase Configuration", true) == 0)
            {
                sqlCode = @"select mpc.Label
            from Model.PhaseConfiguration mpc
            order by mpc.ModelPhaseConfigurationId";
                if (phaseConfigLabels != null) { phaseConfigLabels.Clear(); }
                phaseConfigLabels = ReadLabels(sqlCode);
                return phaseConfigLabels;
            }

            if (string.Compare(colName, "Currency", true) == 0)
            {
                sqlCode = @"select cc.Label
            from Corp.Currency cc
            order by cc.CorpCurrencyId; ";
                if (currencyLabels != null) { currencyLabels.Clear(); }
                currencyLabels = ReadLabels(sqlCode);
                return currencyLabels;
            }

            if (string.Compare(colName, "Convention", true) == 0)
            {
                sqlCode = @"select cc.Label
            from Corp.Convention cc
            order by cc.CorpConventionId; ";
                if (conventionLabels != null) { conventionLabels.Clear(); }
                conventionLabels = ReadLabels(sqlCode);
                return conventionLabels;
            }

            if (string.Compare(colName, "Well Type", true) == 0)
            {
                if (wellTypeLabels == null)
                {
                    sqlCode = @"select wt.Label from Corp.WellType wt";
                    wellTypeLabels = ReadLabels(sqlCode);
                }
                return wellTypeLabels;
            }

            if (string.Compare(colName, "Case Type", true) == 0)
            {
                if (caseTypeLabels == null)
                {
                    // Only group types with EnumValue up to 25 are offered, ordered by that value.
                    sqlCode = @"select gt.Label
                      from PhdDefaults.labels.GroupTypes gt
                      where gt.EnumValue <= 25
                      order by gt.EnumValue";
                    caseTypeLabels = ReadLabels(sqlCode);
                }
                return caseTypeLabels;
            }

            if (string.Compare(colName, "Field", true) == 0)
            {
                if (fieldsList == null) { fieldsList = new List<string>(); } else { fieldsList.Clear(); }
                sqlCode = @"select f.Label from corp.fields f order by f.Label; ";
                fieldsList = ReadLabels(sqlCode);

                return fieldsList;
            }
            return rslts;
        }

        internal List<String> getWellStatusLabels()
        {
            string sqlCode = @"select ws.Label
          from phdDefaults.labels.WellboreStatus ws";
            // Read once per instance; later calls return the same list even if the table changes.
            if (wellStatusLabels == null)
            {
                wellStatusLabels = new List<string>();
                wellStatusLabels = ReadLabels(sqlCode);
            }

            return wellStatusLabels;
        }

        internal List<String> getHoleDirectionLabels()
        {
            string sqlCode = @"select hd.Label
          from phdDefaults.labels.HoleDirection hd";
            if (holeDirectionLabels == null)
            {
                holeDirectionLabels = new List<string>();
                holeDirectionLabels = ReadLabels(sqlCode);
            }

            return holeDirectionLabels;
        }

        internal List<String> getDatumLabels()
        {
            string sqlCode = @"select dl.Label
          from phdDefaults.labels.DatumLabels dl";
            if (depthDatumLabels == null)
            {
                depthDatumLabels = new List<string>();
                depthDatumLabels = ReadLabels(sqlCode);
            }

            return depthDatumLabels;
        }

        internal List<string> getEcoLifeLabels()
        {
            string sqlCode = @"select el.EcoLifeLabel
          from phdDefaults.labels.EcoLife el";
            if (ecoLifeLabels == null)
            {
                ecoLifeLabels = new List<string>();
                ecoLifeLabels = ReadLabels(sqlCode);
            }

            return ecoLifeLabels;
        }

        internal List<string> getExcludeVolsLabels()
        {
            string sqlCode = @"select ve.Label
          from phdDefaults.labels.VolExcludes ve";
            if (excludeVolsLabels == null)
            {
                excludeVolsLabels = new List<string>();
                excludeVolsLabels = ReadLabels(sqlCode);
            }

            return excludeVolsLabels;
        }

        /// <summary>
        /// Product and Reversion Type are read once per instance, Interest Type is a fixed list of
        /// Net, Gross and N/A, and any other name returns a new empty list.
        /// </summary>
        internal List<string> getOwnershipLabels(string colName)
        {
            List<string> rslts = new List<string>();
            string sqlCode = string.Empty;
            if (string.Compare(colName, "Product", true) == 0)
            {
                if (ownerProducts == null)
                {
                    // Lists only products with an id above 0 and a type of 0 or 1, with trailing
                    // blanks trimmed and underscores shown as spaces, so Light_Oil appears as
                    // Light Oil.
                    sqlCode = "select replace(rtrim(cp.Label), '_', ' ') from corp.product cp where cp.corpProductId > 0 and ((cp.typeOf = 0) or (cp.TypeOf = 1)) order by cp.CorpProductId;";
                    ownerProducts = ReadLabels(sqlCode);
                }
                return ownerProducts;
            }

            if (string.Compare(colName, "Reversion Type", true) == 0)
            {
                if (reversionLabels == null)
                {
                    sqlCode = @"select rt.Label from PhdDefaults.labels.ReversionTypes rt";
                    reversionLabels = ReadLabels(sqlCode);
                }
                return reversionLabels;
            }

            if (string.Compare(colName, "Interest Type", true) == 0)
            {
                if (interestTypeLabels == null)
                {
                    interestTypeLabels = new List<string>();
                    interestTypeLabels.Add("Net");
                    interestTypeLabels.Add("Gross");
                    interestTypeLabels.Add("N/A");
                }
                return interestTypeLabels;
            }
            return rslts;
        }

        internal List<string> getInvestmentCategories()
        {
            string sqlCode = @"select ic.Label
          from corp.InvestmentCat ic 
          where ic.InvestmentCatId > 0
          order by ic.Label";
            // Investment categories with an id above 0, sorted by label, read once per instance.
            if (investCatLabels == null) { investCatLabels = ReadLabels(sqlCode); }

            return investCatLabels;
        }

        /// <summary>
        /// Runs the given SQL text and returns the first column of its rows as a new list.
        /// </summary>
        private List<string> ReadLabels(string sqlCode)
        {
            List<string> labels = new List<string>();

            ado.clearParameters();
            ado.AddInputParameter("inId", 0);
            ado.CmdType = System.Data.CommandType.Text;
            ado.CmdText = sqlCode;
            FillList(labels);

            return labels;
        }

        /// <summary>
        /// Appends the first column of every row, trimmed, to the given list without clearing it
        /// first, so callers decide whether results accumulate.
        /// </summary>
        private void FillList(List<string> list)
        {
            try
            {
                ado.openConnection();
                ado.ExecuteReader();
                while (ado.Read())
                {
                    list.Add(ado.GetString(0).Trim());
                }
            }
            catch (System.Exception ex)
            {
                // Any failure from opening, executing or reading is rethrown as one general
                // exception with the original as its inner exception; rows already added stay in
                // the list.
                throw new Exception("Unable to load the selection list.", ex);
            }
            finally
            {
                // The connection is closed whether reading finished or failed, so the next query
                // starts from a closed connection and can open it again.
                if (ado.State != ConnectionState.Closed) { ado.closeConnection(); }
            }
        }
    }
}
