using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Globalization;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;

using Extensions = PRIVARA.Constants.Extensions;

namespace gridEditUpdate
{
    /// <summary>
    /// Grid edit handling for expense decks. Products are checked at case level only, and each
    /// row's deck type sets how its value is applied.
    /// </summary>
    public class gridExpensesUpdate : gridDeckUpdate
    {
        /// <summary>
        /// Update for an expense table
        /// </summary>
        /// <param name="tName"></param>
        /// <param name="scenId"></param>
        /// <param name="userId"></param>
        /// <param name="tGuid"></param>
        public gridExpensesUpdate(string tName, int scenId, int userId, Guid tGuid) : base(tName, scenId, userId, tGuid)
        { }
        /// <summary>
        /// For Testing
        /// </summary>
        /// <param name="tName">Full name of the file to process</param>
        /// <param name="scenId">scenario</param>
        /// <param name="userId">user id</param>
        /// <param name="tGuid">application id</param>
        /// <param name="srvName">SQL server</param>
        /// <param name="dbName">database name</param>
        /// <param name="user">user to connect to db</param>
        /// <param name="pw">password for connection</param>
        /// <param name="winAuth">use windows authenication</param>
        public gridExpensesUpdate(string tName, int scenId, int userId, Guid tGuid, string srvName, string dbName, string user, string pw, bool winAuth)
            : base(tName, scenId, userId, tGuid, srvName, dbName, user, pw, winAuth)
        { }

        /// <summary>
        /// Override for the base class. Extends some File validity into this class
        /// </summary>
        /// <param name="deckLabel"></param>
        public override void ProcessTable(string deckLabel)
        {
            // The validation label lists must be loaded before base processing, which calls
            // validInputs.
            if (!BuildValidationLists(deckLabel)) return;

            base.ProcessTable(deckLabel);
        }

        /// <summary>
        /// Validate the file input
        /// </summary>
        /// <returns></returns>
        protected override bool validInputs()
        {
            string prodlabel, steamlabel, decklabel;
            bool validInputs = true;
            ProductUnitLabels unitLabel = new ProductUnitLabels();

            // A load failure is logged against case 0 because the affected case is not yet known.
            // Validation still continues so that other errors are also collected.
            if (!deckModelLabels.ReadProductsUnits(scenId, deckStruc.CaseId, "Expenses"))
            {
                errorList.AddError(0, "Unable to load the Product labels for the validations.");
                validInputs = false;
            }

            // Expense rows may use "Case" as their product, with "Case" as the default unit. The
            // list is re-sorted because ValidProductUnit uses BinarySearch on it.
            unitLabel.productLabel = "Case";
            unitLabel.numeratorLabel = "Case";
            deckModelLabels.productAndUnits.Add(unitLabel);
            deckModelLabels.productAndUnits.Sort();

            if (!base.validInputs())  validInputs = false;

            // do the file duplicate check here. Only do it if everything is good and base returns nothing
            if ((validInputs) && (!countTypes(out prodlabel, out steamlabel, out decklabel)))
            {
                errorList.AddError(deckList[0].CaseId, "The Product " + prodlabel + ", the Steam " + steamlabel + " and the Deck " + decklabel +
                    " entered were duplicated. The edits for this case will be ignored");
                validInputs = false;
            }

            // set the actions
            for (int i = 0; i < deckList.Count; i++)
            {
                // Rows with status 3 are skipped, so they get no deck type check and no action.
                if (deckList[i].RecordStatus != (int)recordStatus.caseDeleted)
                {
                    // make sure the the Deck Type is valid
                    if (deckModelLabels.deckTypeLabels.BinarySearch(deckList[i].DeckType.Trim()) < 0)
                    {
                        errorList.AddError(deckList[i].CaseId, "The Deck Type entered, " + deckList[i].DeckType.Trim() + ", is not valid. The edits for this case will be ignored");
                        validInputs = false;
                        break;
                    }

                    // set the action for the update
                    deckList[i].Action = 1;
                    if (deckList[i].DeckType.ToLower().Contains(deckModelLabels.addLbl)) deckList[i].Action = 3;
                    else if (deckList[i].DeckType.ToLower().Contains(deckModelLabels.percentLbl)) deckList[i].Action = 2;
                }
            }

            return validInputs;
        }

        /// <summary>
        /// expenses have only the Case level units and product and the flexcap as Null
        /// </summary>
        /// <returns></returns>
        protected override bool ValidProductUnit()
        {
            int tFindPos;
            bool validInputs = true;
            ProductUnitLabels unitLabel = new ProductUnitLabels();
            // Only rows whose model is the case-specific label are checked. The other rows are
            // accepted unchanged.
            for (int i = 0; i < deckList.Count; i++)
            {
                if (String.Compare(deckList[i].Model.Trim(), deckModelLabels.caseSpecificLbl, true) == 0)
                {
                    unitLabel.productLabel = deckList[i].Product.Trim();
                    // Looks up by product label only, so the ProductUnitLabels comparer must order
                    // on productLabel.
                    tFindPos = deckModelLabels.productAndUnits.BinarySearch(unitLabel);
                    if (tFindPos >= 0)
                    {
                        // A blank unit is filled with the product's numerator unit, so a "Case"
                        // product gets the unit "Case".
                        if ((deckList[i].Unit == null) || (deckList[i].Unit == String.Empty)) deckList[i].Unit = deckModelLabels.productAndUnits[tFindPos].numeratorLabel;
                    }
                    else
                    {
                        errorList.AddError(deckList[i].CaseId, "The Product entered, " + deckList[i].Product.Trim() + ", is not valid. The edits for this case will be ignored");
                        validInputs = false;
                    }
                }
            }
            return validInputs;
        }

        /// <summary>
        /// Fill the structure from the current reader entries
        /// </summary>
        /// <returns></returns>
        protected override DeckStruc FillWorkStruc()
        {
            // Column positions come from DeckConst and must match the reader's query. isEnergy is
            // fixed at "False" for expenses.
            DeckStruc tDeckStruc = new DeckStruc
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
                isEnergy = "False",
                Stream = reader.GetString(DeckConst.StreamPos).Trim(),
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
                LinkDate = DateTime.Parse(reader.GetString(DeckConst.LinkDatePos).Trim(), new CultureInfo("en-us")).ToString(@"d", CultureInfo.CurrentCulture),
                ld_LinkType = reader.GetInt32(DeckConst.ld_LinkTypePos),
                ld_Offset = reader.GetInt32(DeckConst.ld_OffsetPos),
                ld_ProductId = reader.GetInt32(DeckConst.ld_ProductIdPos),
                ld_LinkSegment = reader.GetInt32(DeckConst.ld_LinkSegmentPos),
                ld_cumVal = reader.GetDouble(DeckConst.ld_cumValPos),
                ld_Invalid = reader.GetInt32(DeckConst.ld_InvalidPos),
                LinkDateStr = reader.GetString(DeckConst.LinkDateStrPos).Trim(),
                FillerRow = reader.GetInt32(DeckConst.FillerRowPos),
                RecordStatus = reader.GetInt32(DeckConst.RecordStatusPos),
                SysId = reader.GetInt32(DeckConst.SysIdPos),
            };

            return tDeckStruc;
        }

        /// <summary>
        /// Deck type used for the lookup. Expenses use the deck type unchanged
        /// </summary>
        /// <param name="deckType"></param>
        /// <returns></returns>
        protected override string DeckTypeForLookup(string deckType)
        {
            string tDeckType = deckType;

            // Both paths return the input, so the deck type is never changed.
            if (deckType == "Expense") return tDeckType;

            return tDeckType;
        }
        /// <summary>
        /// Delete the origCase - same stream. These are cases that have a stream added by the grid edit and then edited again. The span for the stream moved to the original case
        /// </summary>
        /// <returns></returns>
        protected override bool DeleteOrigCaseByStream(DeckStruc struc)
        {
            bool tStatus = true;

            // Needs an open connection. A failure is logged against the current deckStruc case,
            // not against struc.
            cmd.Parameters.Clear();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = @"gridEdit.DeleteCaseProductStream";
            cmd.Parameters.AddWithValue("@inAppId", TableIdCl.AppId);
            cmd.Parameters.AddWithValue("@inUserId", CurrentUserClass.Instance.CurrentUserId);
            cmd.Parameters.AddWithValue("@inCaseId", struc.CaseId);
            cmd.Parameters.AddWithValue("@inStream", "Expense");
            cmd.Parameters.AddWithValue("@inQualId", struc.CorpQualifierId);
            try { cmd.ExecuteNonQuery(); }
            catch (Exception t) { tStatus = false; errorList.AddError(deckStruc.CaseId, "Unable to delete the Original Product Stream for the case. " + Extensions.ExceptionInfo(t, true)); }

            return tStatus;
        }
    }
}
