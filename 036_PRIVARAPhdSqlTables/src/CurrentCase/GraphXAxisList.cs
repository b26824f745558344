/*
 * Reads the products for a graph's x-axis by running a stored procedure through the shared ado
 * wrapper and mapping each row into a GraphProductItemStruct. GetGraphXAxisList reads the list and
 * returns the inherited productList, while PrepRead and fillWorkStruct are overridden to set up
 * the command and build each item.
 */
using System;
using System.Text;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Framework;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using System.Data;
using System.Windows;
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  internal class GraphXAxisList : GraphProductList
  {
    internal GraphXAxisList(IPhdAdo ado) : base(ado)
    {
    }

    //*****************************************************************
    internal phdBaseListCl<GraphProductItemStruct> GetGraphXAxisList(int qualId = 0)
    {
      ReadProductList(qualId);
      return productList;
    }

    //*****************************************************************
    internal void ReadProductList(int qualId = 0)
    {
      // The list is cleared before reading so that repeated calls replace the earlier items
      // instead of adding to them.
      Clear();
      // A new generator on each read restarts UniqueId numbering rather than continuing from an
      // earlier read.
      sqg = new SequenceGenerator(1, 1);
      base.ReadProductList(qualId);
    }

    //*****************************************************************
    internal override void PrepRead(int qualId)
    {
      // Parameters are cleared first so none left from an earlier command carry over to this
      // procedure.
      ado.clearParameters();
      DefaultParameters(qualId, false);
      ado.CmdType = CommandType.StoredProcedure;

      ado.CmdText = "phdGrp.GraphXAxisProducts";
    }

    //*****************************************************************
    internal override GraphProductItemStruct fillWorkStruct()
    {
      // Columns are read by position, so the procedure's result set must return them in this
      // order: id, label, colour, product type and colour type. IsCumProduct is set to true on
      // every item.
      return new GraphProductItemStruct()
      {
        CorpProdutId = ado.GetInt32(0),
        ProductLabel = ado.GetString(1).Trim(),
        ProductColor = ColorConvert.RBGToColor(ado.GetInt32(2)),
        ProductType = (Product_TypesEnum) ado.GetInt32(3),
        GraphProductColorType = (GraphProdTypeEnum)ado.GetInt32(4),
        IsCumProduct = true,
        UniqueId = sqg.NextValue
      };
    }
  }
}
