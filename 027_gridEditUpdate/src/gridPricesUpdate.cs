/*
 * Validates and applies grid edits for price decks on top of gridDeckUpdate. ProcessTable builds
 * the validation lists and hands control to the base processing only if that succeeds. The
 * overrides here supply the price rules: FillWorkStruc turns each reader row into a DeckStruc,
 * validInputs checks the rows held in deckList, and ValidProductUnit checks product labels. Each
 * check adds messages to errorList against a case id and folds its result into one boolean, so
 * later checks still run after an earlier one fails and all their messages are collected. The row
 * loops here skip rows whose RecordStatus is caseDeleted.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;



namespace gridEditUpdate
{
    public class gridPricesUpdate : gridDeckUpdate
    {
        /// <summary>
        /// Passes the table name, scenId, userId and tGuid to gridDeckUpdate; the second form also
        /// passes the server and database names, user, pw and the winAuth flag through.
        /// </summary>
        public gridPricesUpdate(string tName, int scenId, int userId, Guid tGuid) : base(tName, scenId, userId, tGuid) { }

        public gridPricesUpdate(string tName, int scenId, int userId, Guid tGuid, string srvName, string dbName, string user, string pw, bool winAuth) :
                base(tName, scenId, userId, tGuid, srvName, dbName, user, pw, winAuth)
        {

        }

        /// <summary>
        /// Returns before any base processing when the validation lists cannot be built, so no edit
        /// in the table is processed without them.
        /// </summary>
        public override void ProcessTable(string deckLabel)
        {
            if (!BuildValidationLists(deckLabel))
                return;

            base.ProcessTable(deckLabel);
        }

        /// <summary>
        /// Runs the price checks, then the base checks, and returns false if any of them failed.
        /// Along the way it sets Action on each non-deleted row with a valid deck type.
        /// </summary>
        protected override bool validInputs()
        {
            string lastProduct, lastModel;
            string stream;

            lastProduct = "'";
            lastModel = "";
            // The energy factor result seeds v, so its failure stands even if every later check
            // passes.
            bool v = validEnergyFactors();

            // A load failure is recorded against case 0 rather than a row's case, and the
            // remaining checks still run.
            if (!deckModelLabels.ReadProductsUnits(scenId, deckStruc.CaseId, "Prices"))
            {
                errorList.AddError(0, "Unable to load the Product labels for the validations.");
                v = false;
            }

            // Duplicates are found only between consecutive model rows: (A, M1) then (A, M1) is an
            // error, but (A, M1), (B, M2), (A, M1) is not, because the middle row replaces the
            // remembered pair. Non-model and deleted rows leave the pair unchanged, and the loop
            // stops at the first duplicate.
            for (int x = 0; x < deckList.Count; x++)
            {
                if (deckList[x].RecordStatus == (int)recordStatus.caseDeleted)
                    continue;                                                //if deleting

                if (deckModelLabels.isModel(deckList[x].Model))          //if model
                {
                    // Each model row that differs from the last one becomes the new last product
                    // and model. A row matching the last one is a duplicate.
                    if (lastProduct != deckList[x].Product || lastModel != deckList[x].Model)
                    {
                        lastProduct = deckList[x].Product;
                        lastModel = deckList[x].Model;
                    }
                    else if (lastProduct == deckList[x].Product && lastModel == deckList[x].Model)
                    {
                        errorList.AddError(deckList[x].CaseId, "The model " + deckList[x].Model.Trim() +
                                                         " cannot be assigned twice for a product. The edits for this case will be ignored.");
                        v = false;
                        break;
                    }

                }
              }

            // countTypes writes into lastProduct and lastModel as out values, so after this call
            // they hold the duplicated product and stream that the message reports, not the loop's
            // last pair. The message uses the first row's case id, so deckList must not be empty
            // when countTypes fails.
            if (!countTypes(out lastProduct, out lastModel, out stream))
            {
                errorList.AddError(deckList[0].CaseId, "The Product " + lastProduct + ", the Steam " + lastModel +
                                                    " and the Deck " + stream + " entered were duplicated. The edits for this case will be ignored.");

                v = false;
            }

            for (int k = 0; k < deckList.Count; k++)
            {

                if (deckList[k].RecordStatus != (int)recordStatus.caseDeleted)
                {
                    // BinarySearch needs deckTypeLabels sorted by the default string comparer; a
                    // negative result means the trimmed type is absent. The loop stops at the
                    // first bad type, so at most one deck-type message is added and the rows after
                    // it keep whatever Action they already had.
                    if (deckModelLabels.deckTypeLabels.BinarySearch(deckList[k].DeckType.Trim()) < 0)        //Not valid deck type
                    {
                        if (deckList[k].DeckType == null || deckList[k].DeckType == string.Empty)
                            errorList.AddError(deckList[k].CaseId, "Deck Type cannot be blank. The edits for this case will be ignored.");
                        else
                            errorList.AddError(deckList[k].CaseId, "The Deck Type entered, " + deckList[k].DeckType.Trim() + ", is not valid. The edits for this case will be ignored");
                        v = false;
                        break;
                    }

                    // Action defaults to 1 and the lower-cased type then decides: "Price Percent"
                    // gives 2, "Price Add" gives 3, plain "Price" stays 1. A type containing both
                    // words gets 2 because percent is tested first.
                    deckList[k].Action = 1;

                    if (deckList[k].DeckType.ToLower().Contains("percent"))
                        deckList[k].Action = 2;
                    else if (deckList[k].DeckType.ToLower().Contains("add"))
                        deckList[k].Action = 3;
                }
            }

            // The base checks run even when earlier ones failed, so their messages are collected
            // too.
            if (!base.validInputs())    // does the work
                v = false;

            return v;
        }

        /// <summary>
        /// Requires as many non-deleted Price rows with isEnergy "True" as non-deleted "Energy
        /// Factor" rows, and every Energy Factor row to be on a product listed in gasTypeLabels.
        /// Matching of the type and flag is exact and case-sensitive, and rows are counted, not
        /// decks: two Energy Factor rows against one energy Price row gives 2 != 1 and an error.
        /// All messages go to the first row's case.
        /// </summary>
        private bool validEnergyFactors()
        {
            bool v = true;
            int factors = 0;
            int prices = 0;

            for (int k = 0; k < deckList.Count; k++)
            {
                if (deckList[k].RecordStatus != (int)recordStatus.caseDeleted && deckList[k].DeckType == "Energy Factor")
                    factors++;
            }

            // With no Energy Factor rows the count comparison is skipped, so energy Price rows on
            // their own never fail it.
            if (factors > 0)
            {
                for (int k = 0; k < deckList.Count; k++)
                {
                    if (deckList[k].RecordStatus != (int)recordStatus.caseDeleted && deckList[k].isEnergy == "True" && deckList[k].DeckType == "Price")
                        prices++;
                }

                if (prices != factors)
                {
                    errorList.AddError(deckList[0].CaseId, "The case has an energy factor deck assigned that does match an Energy price. The edits for this case will be ignored.");
                    v = false;
                }
            }


            // There is no break here, so each offending row adds its own identical message.
            for (int k = 0; k < deckList.Count; k++)
            {
                if (deckList[k].RecordStatus != (int)recordStatus.caseDeleted && deckList[k].DeckType == "Energy Factor" && !validGasProduct(deckList[k].Product))
                {
                    errorList.AddError(deckList[0].CaseId, "The case has an energy factor deck assigned to a product that does not allow energy factor decks. The edits for this case will be ignored.");

                    v = false;
                }
            }
            return v;
        }

        /// <summary>
        /// Scans gasTypeLabels linearly, comparing trimmed labels case-sensitively; an empty list
        /// gives false.
        /// </summary>
        private bool validGasProduct(string product)
        {
            bool valid = false;

            for (int k = 0; k < deckModelLabels.gasTypeLabels.Count; k++)
            {
                if (deckModelLabels.gasTypeLabels[k].Trim() == product.Trim())
                {
                    valid = true;
                    break;
                }
            }

            return valid;
        }

        /// <summary>
        /// Rejects a repeated deck type within one product, looking only at non-deleted rows with
        /// Sequence 0 or 1. The seen-types list is cleared whenever the product differs from the
        /// previous such row, so repeats are caught only within a run of rows for the same product:
        /// (A, Price), (A, Price Add), (A, Price) fails on the third row, while (A, Price), (B,
        /// Price), (A, Price) passes. Every repeat adds a message against the first row's case.
        /// </summary>
        private bool checkTypeCount()
        {
            string lastProduct = string.Empty;
            bool v = true;
            List<string> dekcType = new List<string>();

            for (int k = 0; k < deckList.Count; k++)
            {
                if (deckList[k].Sequence <= 1 && deckList[k].RecordStatus != (int)recordStatus.caseDeleted)      //row 1 and not deleted
                {
                    if (lastProduct != deckList[k].Product)
                    {
                        lastProduct = deckList[k].Product;
                        dekcType.Clear();
                    }

                    if (dekcType.Contains(deckList[k].DeckType))
                    {
                        v = false;
                        errorList.AddError(deckList[0].CaseId, "The Case may not have more than one Deck of the type " + deckList[k].DeckType + ". The edits for this case will be ignored");
                    }
                    else
                        dekcType.Add(deckList[k].DeckType);
                }
            }

            return v;
        }

        /// <summary>
        /// Exposes the per-product deck type check to derived classes.
        /// </summary>
        protected bool validPriceDecks()
        {
            return checkTypeCount();
        }
        /// <summary>
        /// True only for a non-deleted row with Sequence 1 whose trimmed deck type equals "Price",
        /// ignoring case; any other row gives false.
        /// </summary>
        private bool priceDeckRowOne(DeckStruc struc)
        {
            bool v = true;
            if (struc.Sequence != 1)
                return false;

            if (struc.RecordStatus == (int)recordStatus.caseDeleted)
                return false;

            if (string.Compare(struc.DeckType.Trim(), "Price", true) != 0)
                return false;

            return v;
        }

        /// <summary>
        /// Checks non-deleted rows whose Model is not a model according to isModel. A row whose
        /// deck type contains energyFactorLbl, ignoring case, is looked up by its trimmed deck
        /// type, any other row by its trimmed product. The lookup is a binary search of
        /// productAndUnits, so that list must be sorted by the ProductUnitLabels ordering;
        /// unitStruc is reused with only productLabel set. Every failing row adds a message naming
        /// its product.
        /// </summary>
        protected override bool ValidProductUnit()
        {
            bool v = true;

            ProductUnitLabels unitStruc = new ProductUnitLabels();

            for (int k = 0; k < deckList.Count; k++)
            {
                if (deckList[k].RecordStatus != (int)recordStatus.caseDeleted && !deckModelLabels.isModel(deckList[k].Model))      //not valid model
                {
                    if (deckList[k].DeckType.ToLower().Contains(deckModelLabels.energyFactorLbl.ToLower()))
                        unitStruc.productLabel = deckList[k].DeckType.Trim();
                    else
                        unitStruc.productLabel = deckList[k].Product.Trim();

                    if (deckModelLabels.productAndUnits.BinarySearch(unitStruc) < 0)
                    {
                        errorList.AddError(deckList[k].CaseId, "The Product entered, " + deckList[k].Product.Trim() + ", is not valid. The edits for this case will be ignored");
                        v = false;
                    }
                }
            }

            return v;
        }

        /// <summary>
        /// Builds a DeckStruc from the reader's current row using the fixed column positions in
        /// DeckConst, with no DBNull test before any Get call. Most strings are trimmed, but
        /// Product and Stream are kept as read, so comparisons that do not trim, such as the
        /// duplicate-model check, see any trailing spaces. LinkDate is parsed with en-US rules,
        /// month first, and rewritten as a short date in the current culture.
        /// </summary>
        protected override DeckStruc FillWorkStruc()
        {
            return new DeckStruc
            {
                CaseId = reader.GetInt32(DeckConst.CaseIdPos),
                OrigCaseId = reader.GetInt32(DeckConst.OrigCaseIdPos),
                ParentId = reader.GetInt32(DeckConst.paranetIdPos),
                CorpQualifierId = reader.GetInt32(DeckConst.CorpQualifierIdPos),
                CaseProductStreamId = reader.GetInt32(DeckConst.CaseProductStreamIdPos),
                psd_sequence = reader.GetInt32(DeckConst.psd_sequencePos),
                CaseName = reader.GetString(DeckConst.CaseNamePos).Trim(),
                Product = reader.GetString(DeckConst.ProductPos),
                Unit = reader.GetString(DeckConst.UnitPos).Trim(),
                isEnergy = reader.GetString(DeckConst.isEnergyPos).Trim(),
                Stream = reader.GetString(DeckConst.StreamPos),
                DeckType = reader.GetString(DeckConst.DeckTypePos).Trim(),
                Model = reader.GetString(DeckConst.ModelPos).Trim(),
                ModelDeckId = reader.GetInt32(DeckConst.ModelDeckIdPos),
                Published = reader.GetString(DeckConst.PublishedPos).Trim(),
                ModelDeckSegmentId = reader.GetInt32(DeckConst.ModelDeckSegmentIdPos),
                Sequence = reader.GetInt32(DeckConst.SequencePos),
                SegmentValue = reader.GetDouble(DeckConst.SegmentValuePos),
                Md_linkDateId = reader.GetInt32(DeckConst.Md_linkDateIdPos),
                Length = reader.GetString(DeckConst.LengthPos).Trim(),
                CapValue = reader.GetDouble(DeckConst.CapValuePos),
                DoNotApplyCap = reader.GetString(DeckConst.DoNotApplyCapPos).Trim(),
                ld_LinkDateId = reader.GetInt32(DeckConst.ld_LinkDateIdPos),
                ld_caseCaseId = reader.GetInt32(DeckConst.ld_caseCaseIdPos),
                LinkDate = DateTime.Parse(reader.GetString(DeckConst.LinkDatePos).Trim(), new System.Globalization.CultureInfo("en-us")).ToString("d", System.Globalization.CultureInfo.CurrentCulture),
                ld_LinkType = reader.GetInt32(DeckConst.ld_LinkTypePos),
                ld_Offset = reader.GetInt32(DeckConst.ld_OffsetPos),
                ld_ProductId = reader.GetInt32(DeckConst.ld_ProductIdPos),
                ld_LinkSegment = reader.GetInt32(DeckConst.ld_LinkSegmentPos),
                ld_cumVal = reader.GetDouble(DeckConst.ld_cumValPos),
                ld_Invalid = reader.GetInt32(DeckConst.ld_InvalidPos),
                LinkDateStr = reader.GetString(DeckConst.LinkDateStrPos).Trim(),
                FillerRow = reader.GetInt32(DeckConst.FillerRowPos),
                RecordStatus = reader.GetInt32(DeckConst.RecordStatusPos),
                SysId = reader.GetInt32(DeckConst.SysIdPos)
            };
        }
        /// <summary>
        /// Adds nothing to the base lists and returns the base result unchanged.
        /// </summary>
        protected override bool BuildValidationLists(string deckLabel)
        {
            bool v = true;

            if (!base.BuildValidationLists(deckLabel))
                v = false;

            return v;
        }
        /// <summary>
        /// Returns deckType unchanged in every case, because the condition assigns the value dType
        /// already holds; deckStruc.DeckType is only read.
        /// </summary>
        protected override string DeckTypeForLookup(string deckType)
        {
            string dType = deckType;

            if (deckType != "Price" && deckStruc.DeckType != "Energy Factor")
                dType = deckType;

            return dType;
        }
    }
}
