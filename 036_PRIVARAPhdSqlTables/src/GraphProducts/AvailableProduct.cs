/*
 * Builds and caches graph display descriptors for products, keyed by product, graph type, stream,
 * interest and cumulative flag. A lookup first checks the ProductDisplay freshness flag and drops
 * that key's cached entry when it is not current. It then returns the cached descriptor or loads a
 * new one. Loading copies the key, picks a label and product type by graph type from the
 * convention units or the corporate product list, and takes colors, line and symbol settings from
 * the case's product display list, with fixed defaults when the lookup fails. The case passed at
 * construction supplies the convention and convention units unless batch values are given.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Linq;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Projects;
using System;
using Common = PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.GraphProducts
{
    public class AvailableProduct
    {
        /// <summary>
        /// A copy of the lookup key; for a ProductId of 0 under the default graph types it is
        /// replaced by a default-constructed key.
        /// </summary>
        public AvaliableProductKey keyFields { get; set; }
        public string ProductLabel { get; set; }
        public Common.Product_TypesEnum ProductType { get; set; }
        public bool ProjOverHist { get; set; }
        public Color ProductColor { get; set; }
        public Color PrintColor { get; set; }
        public int ProductLine { get; set; }
        public int ProductPLine { get; set; }
        public int ProductSymbol { get; set; }
        public Int16 PlotMethod { get; set; }
        public bool HistSym { get; set; }
        public bool ProjSym { get; set; }

    }


    public class AvailableProductsList
    {
        CurrentCaseClass currentCase;
        IPhdAdo ado;

        /// <summary>
        /// SortedList orders entries by comparing AvaliableProductKey values, so that type must be
        /// comparable; IndexOfKey and Add both rely on that ordering.
        /// </summary>
        public SortedList<AvaliableProductKey, AvailableProduct> avaliableProducts;

        internal AvailableProductsList()
            : this(CurrentCaseClass.CurrentCaseClassInstance)
        {
        }

        public AvailableProductsList(CurrentCaseClass cc)
        {
            this.currentCase = cc;
            avaliableProducts = new SortedList<AvaliableProductKey, AvailableProduct>();
            // The data access object is created under the name "AvailableProductsList", and the
            // finalizer removes it from TableIdCl's list.
            ado = CreateDal.phdSqlDalCl.CreatePhdSqlDal(true, "AvailableProductsList");
        }

        /// <summary>
        /// Batch print list for a case other than the open one: labels come from the given case
        /// convention, display settings from the corporate display list of cc.
        /// </summary>
        public AvailableProductsList(CurrentCaseClass cc, int corpConventionId, phdBaseListCl<CorpConventionUnitStruc> conventionUnits)
            : this(cc)
        {
            this.corpConventionId = corpConventionId;
            this.conventionUnits = conventionUnits;
        }

        private int? corpConventionId;
        private phdBaseListCl<CorpConventionUnitStruc> conventionUnits;

        /// <summary>
        /// Runs only when the garbage collector reclaims this instance, so the timing of the
        /// TableIdCl removal is not deterministic.
        /// </summary>
        ~AvailableProductsList()
        {
            TableIdCl.removeFromList(ado);
        }

        private bool hasBeenLoaded()
        {
            // False means the ProductDisplay data is not current, which ReadAvailableProduct
            // treats as a reason to reload the requested entry.
            return UpdateGuidList.readIsCurrent("corp", "ProductDisplay");
        }
        public int Count()
        {
            return avaliableProducts.Count;
        }

        public void Clear()
        {
            if (avaliableProducts != null)
            {
                avaliableProducts.Clear();
            }
        }

        public AvailableProduct ReadAvailableProduct(int ProductId, Common.GraphProdTypeEnum ProductType)
        {
            // Zero stream category, stream and interest with plotCum false describe a product
            // lookup with no stream context.
            return ReadAvailableProduct(ProductId, ProductType, 0, 0, 0, false);
        }

        public AvailableProduct ReadAvailableProduct(AvaliableProductKey key)
        {
            int i;
            AvailableProduct workStruc = new AvailableProduct();

            // Only the requested key is evicted; other cached entries stay until their own lookup
            // sees a stale flag.
            if (!hasBeenLoaded())
            {
                avaliableProducts.Remove(key);
            }

            i = avaliableProducts.IndexOfKey(key);

            if (i >= 0)
            {
                workStruc = avaliableProducts.Values[i];
            }
            else
            {
                // On a cache miss the descriptor is built and stored; the IndexOfKey check above
                // means Add cannot meet a duplicate key here.
                workStruc = LoadAvailableProduct(key);
                avaliableProducts.Add(key, workStruc);
            }

            return workStruc;
        }

        public AvailableProduct ReadAvailableProduct(int ProductId, Common.GraphProdTypeEnum ProductType,
            int streamCategoryId, int StreamId, Common.Stream_InterestEnum interestType, bool plotCum)
        {
            AvailableProduct workStruc = new AvailableProduct();
            AvaliableProductKey key = new AvaliableProductKey(ProductId, ProductType, streamCategoryId,
                          StreamId, interestType, plotCum);

            return ReadAvailableProduct(key);
        }

        internal AvailableProduct LoadAvailableProduct(AvaliableProductKey key)
        {
            AvailableProduct workStruc = new AvailableProduct();
            CorpProductStruc tempCpType = new CorpProductStruc();

            workStruc = setUpProduct(key);

            switch (key.ProductType)
            {
                // Reference lines get a fixed label and type, with no corporate product lookup.
                case Common.GraphProdTypeEnum.ReferenceLines:
                    tempCpType.CorpProductId = key.ProductId;
                    workStruc.ProductLabel = "ReferenceLine";
                    workStruc.ProductType = Common.Product_TypesEnum.ReferenceLine;
                    break;

                case Common.GraphProdTypeEnum.CashFormula:
                    tempCpType.CorpProductId = key.ProductId;

                    // BinarySearch needs WorkList sorted by CorpProductStruc's comparison; a
                    // negative index means no match, so the fallback label is used.
                    int nRecIndx = CorpProductClass.CorpProductClassInstance.WorkList.BinarySearch(tempCpType);
                    if (nRecIndx >= 0)
                    {
                        workStruc.ProductLabel = CorpProductClass.CorpProductClassInstance.WorkList[nRecIndx].Label;
                    }
                    else
                    {
                        workStruc.ProductLabel = "Unnamed Cash Formula";
                    }

                    workStruc.ProductType = Common.Product_TypesEnum.Cash;
                    break;

                default:
                    // A ProductId of 0 means all products, so the label is "All" and keyFields is
                    // reset, which makes the display lookup below use the default key's values
                    // rather than the requested stream and interest.
                    if (key.ProductId == 0)
                    {
                        workStruc.ProductLabel = "All";
                        workStruc.keyFields = new AvaliableProductKey();
                    }
                    else
                    {
                        // The label comes from the convention unit; if that lookup fails, the
                        // product cannot be graphed and an exception is thrown.
                        if (!fillConventionUnit(ref workStruc))
                        {
                            throw new System.Exception("The requested product must be added to the conventions before it can be placed on a graph.");
                        }
                    }

                    // When the corporate product is found, its label overwrites the convention
                    // label or "All", and its type is taken; otherwise ProductType keeps its
                    // default value.
                    tempCpType.CorpProductId = key.ProductId;
                    int nRecIndx2 = CorpProductClass.CorpProductClassInstance.WorkList.BinarySearch(tempCpType);
                    if (nRecIndx2 >= 0)
                    {
                        workStruc.ProductLabel = CorpProductClass.CorpProductClassInstance.WorkList[nRecIndx2].Label;
                        workStruc.ProductType = CorpProductClass.CorpProductClassInstance.WorkList[nRecIndx2].TypeOf;
                    }
                    break;

            }

            // Runs for every graph type and throws when the case's display list is missing or
            // empty.
            fillCorpProductDisplay(ref workStruc);

            return (workStruc);
        }

        private AvailableProduct setUpProduct(AvaliableProductKey key)
        {
            AvailableProduct workStruc = new AvailableProduct();

            // copy the key fields into a new product
            workStruc.keyFields = new AvaliableProductKey();
            workStruc.keyFields.ProductId = key.ProductId;
            workStruc.keyFields.ProductType = key.ProductType;
            workStruc.keyFields.StreamCategoryId = key.StreamCategoryId;
            workStruc.keyFields.StreamId = key.StreamId;
            workStruc.keyFields.StreamInterest = key.StreamInterest;
            workStruc.keyFields.PlotCum = key.PlotCum;

            return workStruc;
        }

        private bool fillConventionUnit(ref AvailableProduct workStruc)
        {
            bool retVal = true;

            CorpConventionUnitStruc tempConvUnit = new CorpConventionUnitStruc();
            tempConvUnit.CorpProductId = workStruc.keyFields.ProductId;
            // A batch convention id from the constructor takes priority; otherwise the first
            // general-info row is used, and an empty WorkList throws here, outside the try.
            tempConvUnit.CorpConventionId = corpConventionId ?? currentCase.CaseGenInfo.WorkList[0].CorpConventionId;

            try
            {
                // Any exception from the indexer lookup is reported as false, and
                // LoadAvailableProduct turns that into the conventions error.
                tempConvUnit = (conventionUnits ?? currentCase.conventionUnitsList)[tempConvUnit];
                workStruc.ProductLabel = tempConvUnit.ProductLabel;
            }
            catch (Exception)
            {
                retVal = false;
            }

            return (retVal);
        }

        private void fillCorpProductDisplay(ref AvailableProduct workStruc)
        {
            bool isSet = false;
            CorpProductDisplayStruc tempPdisp = new CorpProductDisplayStruc();

            // A missing or empty display list is an error; only a failed lookup for this one
            // product falls back to setDisplayDefaults.
            if (currentCase.prodDisplay.prodDisplayList == null || currentCase.prodDisplay.prodDisplayList.Count <= 0)
            {
                throw new System.Exception("Product Display list has not been loaded. The Graph display information is not available.");
            }
            if (currentCase.prodDisplay.prodDisplayList.Count > 0)
            {
                tempPdisp.CorpProductId = workStruc.keyFields.ProductId;
                // The graph type is matched by its integer value, alongside product, stream and
                // interest; StreamCategoryId and PlotCum are not copied into the lookup value.
                tempPdisp.ProdType = (int)workStruc.keyFields.ProductType;
                tempPdisp.CorpStreamId = workStruc.keyFields.StreamId;
                tempPdisp.StreamInterest = workStruc.keyFields.StreamInterest;
            }

            try
            {
                tempPdisp = currentCase.prodDisplay.prodDisplayList[tempPdisp];
                workStruc.ProductColor = tempPdisp.ProductColor;
                workStruc.PrintColor = tempPdisp.PrintColor;
                workStruc.ProductLine = tempPdisp.ProductLine;
                workStruc.ProductPLine = tempPdisp.ProductPLine;
                workStruc.ProductSymbol = tempPdisp.ProductSymbol;
                workStruc.ProjOverHist = tempPdisp.ProjOverHist;
                workStruc.HistSym = tempPdisp.HistSym;
                workStruc.ProjSym = tempPdisp.ProjSym;
            }
            catch (Exception)
            {
                isSet = true;
            }

            if (isSet)
            {
                // Any failure during lookup or assignment replaces all display fields with the
                // fixed defaults, even ones already copied.
                setDisplayDefaults(ref workStruc);
            }

        }

        // applies defaults for "unset" values
        private void setDisplayDefaults(ref AvailableProduct workStruc)
        {
            workStruc.ProductColor = System.Windows.Media.Colors.Purple;
            workStruc.PrintColor = System.Windows.Media.Colors.Purple;
            workStruc.ProductLine = 7;
            workStruc.ProductPLine = 0;
            workStruc.ProductSymbol = 8;
            workStruc.ProjOverHist = true;
            workStruc.HistSym = false;
            workStruc.ProjSym = false;
        }

        // verify current case is loaded enough for action
        private bool checkCurrentCaseLoaded()
        {
            // Returns false when the case is null or when any of the display list, general info,
            // convention units, projections or phase configuration list is missing or empty.
            bool retVal = true;

            if (currentCase == null)
            {
                return false;
            }

            if (currentCase.prodDisplay.prodDisplayList == null || currentCase.prodDisplay.prodDisplayList.Count <= 0 ||
                currentCase.CaseGenInfo.WorkList == null || currentCase.CaseGenInfo.WorkList.Count < 1 ||
                currentCase.conventionUnitsList == null || currentCase.conventionUnitsList.Count <= 0 ||
                currentCase.caseProjections == null ||
                currentCase.modelPhaseConfigCl == null || currentCase.modelPhaseConfigCl.WorkList == null ||
                currentCase.modelPhaseConfigCl.WorkList.Count < 1)
            {
                retVal = false;
            }

            return (retVal);
        }

    }
}
