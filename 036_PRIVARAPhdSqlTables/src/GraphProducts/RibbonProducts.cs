/*
 * Reads ribbon product rows returned by the procedure "phdGrp.loadRibbonProducts" into lists of
 * `RibbonProduct`. The three `LoadProducts` overloads differ in which list receives the rows and
 * in where the scenario and qualifier ids come from. The first fills the inherited `workList` with
 * qualifier 0 and the current scenario. The second refills the reusable `qualifierDisplayList` for
 * a given qualifier. The third builds a new list on each call, using the caller's scenario.
 * `AddTestProduct` keeps `workList` in sorted order by fetching a single product through
 * `readOneProduct` and inserting it at its binary-search position. Every read opens the caller's
 * connection only when it is not already open and closes it only in that case, so a connection the
 * caller opened stays open.
 */
using System;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.GraphProducts
{
    public class RibbonProducts : phdSqlBaseTable<RibbonProduct>
    {
        /// <summary>
        /// Created on first use and then reused. Each call to the qualifier overload clears and
        /// refills this same instance, so any list it returned earlier changes too.
        /// </summary>
        internal phdBaseListCl<RibbonProduct> qualifierDisplayList;

        /// <summary>
        /// This function is to be used when you need the current 
        /// product list for the given case.
        /// </summary>
        public phdBaseListCl<RibbonProduct> LoadProducts(int caseId, IPhdAdo ado)
        {
            RibbonProduct data;
            Boolean closeFlag = false;

            ado.clearParameters();
            ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter<int>("inCaseId", caseId);
            ado.AddInputParameter<int>("inQualifierId", 0);            
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "phdGrp.loadRibbonProducts";

            // The list is cleared before the read. If a read fails partway, it keeps only the rows
            // added before the error.
            this.workList.Clear();
            try
            {
                // `closeFlag` records whether this method opened the connection, and only then
                // does `finally` close it.
                if (ado.State != System.Data.ConnectionState.Open)
                {
                    ado.openConnection();
                    closeFlag = true;
                }
                ado.ExecuteReader();

                while (ado.Read())
                {
                    data = new RibbonProduct();
                    // Columns are read by position: 0 id, 1 label, 2 product type, 3 and 4 units,
                    // 5 and 6 unit labels. The procedure's result must keep this order.
                    data.ProductId = ado.GetInt32(0);
                    data.Label = ado.GetString(1).Trim();
                    data.TypeOf = (Product_TypesEnum)ado.GetInt32(2);
                    data.UnitsN = ado.GetInt32(3);
                    data.UnitsD = ado.GetInt32(4);
                    data.UnitsNLabel = ado.GetString(5).Trim();
                    // Column 6 holds the denominator label and is written to UnitsDLabel.
                    data.UnitsDLabel = ado.GetString(6).Trim();

                    this.workList.AddFromRead(data);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Read of the Ribbon Products failed.", e);
            }
            finally
            { if (closeFlag && ado.State != System.Data.ConnectionState.Closed) { ado.closeConnection(); } }

            // Returns the inherited list itself. A later call clears and refills the same object
            // the caller already holds.
            return this.workList;
        }


        public phdBaseListCl<RibbonProduct> LoadProducts(int caseId, IPhdAdo ado, int qualifierId)
        {
            RibbonProduct data;
            Boolean closeFlag = false;

            if (qualifierDisplayList == null) { qualifierDisplayList = new phdBaseListCl<RibbonProduct>(); }
            else { qualifierDisplayList.Clear(); }

            ado.clearParameters();
            ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter<int>("inCaseId", caseId);
            ado.AddInputParameter<int>("inQualifierId", qualifierId);
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "phdGrp.loadRibbonProducts";

            try
            {
                if (ado.State != System.Data.ConnectionState.Open)
                {
                    ado.openConnection();
                    closeFlag = true;
                }
                ado.ExecuteReader();

                while (ado.Read())
                {
                    data = new RibbonProduct();
                    data.ProductId = ado.GetInt32(0);
                    data.Label = ado.GetString(1).Trim();
                    data.TypeOf = (Product_TypesEnum)ado.GetInt32(2);
                    data.UnitsN = ado.GetInt32(3);
                    data.UnitsD = ado.GetInt32(4);
                    data.UnitsNLabel = ado.GetString(5).Trim();
                    data.UnitsDLabel = ado.GetString(6).Trim();

                    this.qualifierDisplayList.AddFromRead(data);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Read of the Ribbon Products failed.", e);
            }
            finally
            { if (closeFlag && ado.State != System.Data.ConnectionState.Closed) { ado.closeConnection(); } }

            return this.qualifierDisplayList;
        }


        /// <summary>
        /// Because `qualifierId` is optional, a call with three int-style arguments binds to the
        /// overload that has no optional parameter. This one is reached only when all four
        /// arguments are passed.
        /// </summary>
        public phdBaseListCl<RibbonProduct> LoadProducts(int caseId, IPhdAdo ado, int scenarioId, int qualifierId = 0)
        {
            RibbonProduct data;
            Boolean closeFlag = false;
            phdBaseListCl<RibbonProduct> localDisplayList;
          
            localDisplayList = new phdBaseListCl<RibbonProduct>();
          
            ado.clearParameters();
            ado.AddInputParameter<int>("inScenId", scenarioId);
            ado.AddInputParameter<int>("inCaseId", caseId);
            ado.AddInputParameter<int>("inQualifierId", qualifierId);
            ado.CmdType = System.Data.CommandType.StoredProcedure;
            ado.CmdText = "phdGrp.loadRibbonProducts";

            try
            {
                if (ado.State != System.Data.ConnectionState.Open)
                {
                    ado.openConnection();
                    closeFlag = true;
                }
                ado.ExecuteReader();

                while (ado.Read())
                {
                    data = new RibbonProduct();
                    data.ProductId = ado.GetInt32(0);
                    data.Label = ado.GetString(1).Trim();
                    data.TypeOf = (Product_TypesEnum)ado.GetInt32(2);
                    data.UnitsN = ado.GetInt32(3);
                    data.UnitsD = ado.GetInt32(4);
                    data.UnitsNLabel = ado.GetString(5).Trim();
                    data.UnitsDLabel = ado.GetString(6).Trim();

                    localDisplayList.AddFromRead(data);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Read of the Ribbon Products failed.", e);
            }
            finally
            { if (closeFlag && ado.State != System.Data.ConnectionState.Closed) { ado.closeConnection(); } }

            return localDisplayList;
        }

        /// <summary>
        /// `BinarySearch` requires `workList` to be sorted under `RibbonProduct`'s comparison. A
        /// hit returns the existing index. A miss returns the complement of the insertion point,
        /// which `~` restores, so -3 becomes 2. That index is returned even when no row is found
        /// and nothing is inserted.
        /// </summary>
        internal int AddTestProduct(int caseId, int productId, IPhdAdo ado)
        {
            RibbonProduct data;
            int index = -1;

            data = new RibbonProduct();
            data.ProductId = productId;
            data.TypeOf = Product_TypesEnum.TestProduct;

            index = workList.BinarySearch(data);
            if (index < 0)
            {
                index = ~index;
                data = readOneProduct(productId, ado);
                // A `ProductId` of -1 from `readOneProduct` means no row was found, so nothing is
                // added to the list.
                if (data.ProductId >= 0)
                {
                    workList.Insert(index, data);
                }
            }

            return index;
        }

        /// <summary>
        /// Unlike the load methods, this sets its parameters after opening the connection. When no
        /// row comes back, it returns a product with id -1 and label "Missing", and every other
        /// field is left at its default.
        /// </summary>
        private RibbonProduct readOneProduct(int productId, IPhdAdo ado)
        {
            RibbonProduct data;
            Boolean closeFlag = false;

            try
            {
                if (ado.State != System.Data.ConnectionState.Open)
                {
                    ado.openConnection();
                    closeFlag = true;
                }

                ado.clearParameters();
                ado.AddInputParameter<int>("inCaseId", 1);
                ado.AddInputParameter<int>("inProductId", productId);
                ado.CmdType = System.Data.CommandType.StoredProcedure;
                ado.CmdText = "phdGrp.addRibbonProduct";
                ado.ExecuteReader();

                // Only the first row is read, so any further rows from the procedure are ignored.
                if (ado.Read())
                {
                    data = new RibbonProduct();
                    data.ProductId = ado.GetInt32(0);
                    data.Label = ado.GetString(1).Trim();
                    data.TypeOf = (Product_TypesEnum)ado.GetInt32(2);
                    data.UnitsN = ado.GetInt32(3);
                    data.UnitsD = ado.GetInt32(4);
                    data.UnitsNLabel = ado.GetString(5).Trim();
                    data.UnitsDLabel = ado.GetString(6).Trim();
                }
                else
                {
                    data = new RibbonProduct();
                    data.ProductId = -1;
                    data.Label = "Missing";
                }
            }
            catch (Exception e)
            {
                throw new Exception("Read of the single test product for the Ribbon failed.", e);
            }
            finally
            { if (closeFlag && ado.State != System.Data.ConnectionState.Closed) { ado.closeConnection(); } }

            return data;
        }

    }
}
