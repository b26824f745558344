/*
 * Loads graph product settings from a reader into a new list. readProducts first resolves each
 * column's position by name through primeOrdinals and stores the positions in static fields of
 * GraphProductsConst. It then reads each row with fillProductStruct, which uses those stored
 * positions. Products whose id is 50000 or above are flagged as cash formulas by looking them up
 * in the shared CorpProductClass instance.
 */
using System;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.GraphProducts;

using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables
{
    public class readGraphProducts
    {
        /// <summary>
        /// Replaces whatever list the caller passed with a new one, so earlier contents are
        /// discarded rather than appended to; the return value is true in every path.
        /// </summary>
        public bool readProducts(IPhdAdo ado, ref phdBaseListCl<GraphProductData> productList)
        {

            bool workToDo = true;
            GraphProductData workStruct = new GraphProductData();
            productList = new phdBaseListCl<GraphProductData>();

            // Must run before any row is read by fillProductStruct, because the ordinals it stores
            // are what fillProductStruct indexes by.
            primeOrdinals(ado);  //needed since similar select statements
            while (ado.Read())
            {
                fillProductStruct(ref workStruct, ado);
                productList.AddFromRead(workStruct);
            }
            return workToDo;
        }

        /// <summary>
        /// Column positions are looked up by name once per read and stored in static fields shared
        /// by every caller, so the result set primed last decides where fillProductStruct reads.
        /// Names with spaces, such as "Not In Phase", must match the result set's column names
        /// exactly.
        /// </summary>
        private void primeOrdinals(IPhdAdo ado)
        {
            GraphProductsConst.gp_GraphIdPos = ado.GetOrdinal("GraphId");
            GraphProductsConst.gp_GraphProductIdPos = ado.GetOrdinal("GraphProductId");
            GraphProductsConst.gp_YPhasePos = ado.GetOrdinal("YPhase");
            GraphProductsConst.gp_CorpStreamIdPos = ado.GetOrdinal("CorpStreamId");
            GraphProductsConst.gp_CorpStreamCategoryIdPos = ado.GetOrdinal("CorpStreamCategoryId");
            GraphProductsConst.gp_StreamInterestPos = ado.GetOrdinal("StreamInterest");
            GraphProductsConst.gp_PlotCumPos = ado.GetOrdinal("PlotCum");
            GraphProductsConst.gp_CompletionIdPos = ado.GetOrdinal("CompletionId");
            GraphProductsConst.gp_NormalizeIdPos = ado.GetOrdinal("NormalizeId");
            GraphProductsConst.gp_NotinPhasePos = ado.GetOrdinal("Not In Phase");
            GraphProductsConst.gp_ProductOrderPos = ado.GetOrdinal("ProductOrder");
            GraphProductsConst.gp_TitlePositionPos = ado.GetOrdinal("TitlePosition");
            GraphProductsConst.gp_GraphEndLabelPos = ado.GetOrdinal("GraphEndLabel");
            GraphProductsConst.gp_GraphHistoryPos = ado.GetOrdinal("GraphHistory");
            GraphProductsConst.gp_GraphForcastPos = ado.GetOrdinal("GraphForcast");
            GraphProductsConst.gp_PlotDailyPos = ado.GetOrdinal("PlotDaily");
            GraphProductsConst.gp_YAttribPos = ado.GetOrdinal("YAttrib");
            GraphProductsConst.gp_MinYPos = ado.GetOrdinal("MinY");
            GraphProductsConst.gp_MaxYPos = ado.GetOrdinal("MaxY");
            GraphProductsConst.gp_NUnitPos = ado.GetOrdinal("N Unit");
            GraphProductsConst.gp_ScaledNPos = ado.GetOrdinal("ScaledN");
            GraphProductsConst.gp_DUnitPos = ado.GetOrdinal("D Unit");
            GraphProductsConst.gp_ScaleddPos = ado.GetOrdinal("ScaledD");
            GraphProductsConst.gp_DisplayDecPlacesPos = ado.GetOrdinal("DisplayDecPlaces");
            GraphProductsConst.gp_PlotMethodPos = ado.GetOrdinal("PlotMethod");
            GraphProductsConst.gp_AutoScalePos = ado.GetOrdinal("AutoScale");

        }
        /// <summary>
        /// Replaces the caller's struct with a new GraphProductData filled from the current row at
        /// the primed ordinals; the YPhase column supplies CorpProductId.
        /// </summary>
        internal void fillProductStruct(ref GraphProductData workStruct, IPhdAdo reader)
        {
            CorpProductClass corpProducts = CorpProductClass.CorpProductClassInstance;
           

            workStruct = new GraphProductData();
            workStruct.GraphId = reader.GetInt32(GraphProductsConst.gp_GraphIdPos);
            workStruct.GraphProductId = reader.GetInt32(GraphProductsConst.gp_GraphProductIdPos);
            workStruct.CorpProductId = reader.GetInt32(GraphProductsConst.gp_YPhasePos);
            workStruct.CorpStreamId = reader.GetInt32(GraphProductsConst.gp_CorpStreamIdPos);
            workStruct.CorpStreamCategoryId = reader.GetInt32(GraphProductsConst.gp_CorpStreamCategoryIdPos);
            workStruct.StreamInterest = (Stream_InterestEnum)reader.GetInt32(GraphProductsConst.gp_StreamInterestPos);
            workStruct.PlotCum = reader.GetBoolean(GraphProductsConst.gp_PlotCumPos);
            workStruct.CompletionId = reader.GetInt32(GraphProductsConst.gp_CompletionIdPos);
            workStruct.NormalizeId = reader.GetInt32(GraphProductsConst.gp_NormalizeIdPos);
            // The column is read as an integer and converted, so any nonzero value gives true and
            // zero gives false.
            workStruct.NotInPhase = Convert.ToBoolean(reader.GetInt32(GraphProductsConst.gp_NotinPhasePos));
            workStruct.ProductOrder = reader.GetInt32(GraphProductsConst.gp_ProductOrderPos);
            workStruct.TitlePosition = (TitlePositionEnum)reader.GetByte(GraphProductsConst.gp_TitlePositionPos);
            workStruct.GraphEndLabel = reader.GetBoolean(GraphProductsConst.gp_GraphEndLabelPos);
            workStruct.GraphHistory = reader.GetBoolean(GraphProductsConst.gp_GraphHistoryPos);
            workStruct.GraphForcast = reader.GetBoolean(GraphProductsConst.gp_GraphForcastPos);
            workStruct.PlotDaily = reader.GetBoolean(GraphProductsConst.gp_PlotDailyPos);
            workStruct.YAttrib = reader.GetInt32(GraphProductsConst.gp_YAttribPos);
            workStruct.MinY = reader.GetDouble(GraphProductsConst.gp_MinYPos);
            workStruct.MaxY = reader.GetDouble(GraphProductsConst.gp_MaxYPos);
            workStruct.UnitsN = reader.GetInt32(GraphProductsConst.gp_NUnitPos);
            workStruct.BaseUnitN = reader.GetInt32(GraphProductsConst.gp_ScaledNPos);
            workStruct.UnitsD = reader.GetInt32(GraphProductsConst.gp_DUnitPos);
            workStruct.BaseUnitD = reader.GetInt32(GraphProductsConst.gp_ScaleddPos);
            workStruct.DisplayDecimalPoints = reader.GetInt32(GraphProductsConst.gp_DisplayDecPlacesPos);
            workStruct.PlotMethod = (PlotMethodEnum)reader.GetByte(GraphProductsConst.gp_PlotMethodPos);
            workStruct.AutoScale = reader.GetInt32(GraphProductsConst.gp_AutoScalePos);
            // Ids of 50000 and above are looked up in the corp product work list, and
            // IsCashFormula is true only when the match's type is Cash. For example, id 50012
            // found with type Cash gives true, while id 120 gives false without a lookup.
            if (workStruct.CorpProductId >= 50000)
            {
                CorpProductStruc corpWork;
                corpWork = new CorpProductStruc();
                corpWork.CorpProductId = workStruct.CorpProductId;
                // Binary search needs WorkList sorted in the order CorpProductStruc compares by. A
                // negative index means no match, and IsCashFormula then keeps its default from the
                // new GraphProductData.
                int ii = corpProducts.WorkList.BinarySearch(corpWork);
                if (ii >= 0)
                {
                    if (corpProducts.WorkList[ii].TypeOf == Product_TypesEnum.Cash)
                    {
                        workStruct.IsCashFormula = true;
                    }
                    else
                    {
                        workStruct.IsCashFormula = false;
                    }
                }
            }
            else
            {
                workStruct.IsCashFormula = false;
            }
        }
    }
}
