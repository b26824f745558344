using System;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Lists the products that can go on a chart's vertical axis, sorted, built from up to three
    /// result sets.
    /// </summary>
    class GraphYAxisList : GraphProductList
    {
        internal GraphYAxisList(IPhdAdo ado) : base(ado) { }

        /// <summary>
        /// Load list or return the list as is depending on state.
        /// </summary>
        /// <param name="qualId"></param>
        /// 
        internal Base.phdBaseListCl<GraphProductItemStruct> GetGraphYAxisList(int qualId=0)
        {
            // loads orwith new data, read as necessary
            this.ReadProductList(qualId);
            return this.productList;
        }

        internal void ReadProductList(int qualId = 0)
        {
            // Each read starts from an empty list with the sequence generator reset to its start.
            this.Clear();
            this.sqg = new SequenceGenerator(1, 1);
            base.ReadProductList(qualId);
            // The list is sorted here so that it is returned in sort order.
            this.productList.Sort();
        }

        internal override void ReadRows()
        {
            GraphProductItemStruct workStruc;
            while (this.ado.Read())
            {
                // make a struct to load the list
                workStruc = fillWorkStruct();
                this.productList.AddFromRead(workStruc);
            }
            // Products from the second result set are added only when not already present.
            // BinarySearch relies on the list being in sort order, so the list is kept sorted
            // while these rows are added.
            if (this.ado.NextResultSet())
            {
                this.productList.Sort();
                while (this.ado.Read())
                {
                    workStruc = fillWorkStruct();
                    if (this.productList.BinarySearch(workStruc) < 0) // if this readin corp prod with id that is not already read ie value not found, so it is new
                    {
                        this.productList.AddFromRead(workStruc);
                        this.productList.Sort();
                    }
                }
            }
            // Rows of the third result set are added without a duplicate check.
            if (this.ado.NextResultSet())
            {
                while (this.ado.Read())
                {
                    workStruc = this.fillWorkStruct();
                    this.productList.AddFromRead(workStruc);
                }
            }
        }

        internal override void PrepRead(int qualId)
        {
            // prepare storedprocedure when filehandler class is functional
            this.ado.clearParameters();
            this.ado.CmdType = CommandType.StoredProcedure;
            this.ado.CmdText = "phdGrp.GraphYAxisProducts";
        }

        internal override GraphProductItemStruct fillWorkStruct()
        {
            GraphProductItemStruct workStruct = new GraphProductItemStruct();
            workStruct.CorpProdutId = this.ado.GetInt32(0);            
            workStruct.ProductLabel = ado.GetString(1).Trim();
            workStruct.GroupLabel = ado.GetString(2).Trim();

            workStruct.ProductType = (Product_TypesEnum)ado.GetInt32(3);
            // Type value 1 marks a cumulative product.
            if (ado.GetInt32(3) == 1)
                workStruct.IsCumProduct = true;
            else
                workStruct.IsCumProduct = false;

            // None is used here as no color type.
            workStruct.GraphProductColorType = GraphProdTypeEnum.None;
            workStruct.UniqueId = 0;

            return workStruct;
        }

        internal GraphProductItemStruct fillCashWorkStruct()
        {
            GraphProductItemStruct workStruct = new GraphProductItemStruct();
            workStruct.CorpProdutId = ado.GetInt32(0);
            workStruct.ProductLabel = ado.GetString(1).Trim();
            workStruct.ProductType = Product_TypesEnum.Cash;
            workStruct.ReportStream = ado.GetInt32(4); ;
            workStruct.IsCumProduct = false;
            workStruct.GraphProductColorType = GraphProdTypeEnum.None;
            workStruct.GroupLabel = ado.GetString(6).Trim();
            workStruct.UniqueId = 0;

            return workStruct;
        }
    }
}
