/*
 * Validates and applies grid edits for shrinkage decks on top of gridDeckUpdate. ProcessTable
 * builds the validation lists and runs the base processing only if that succeeds. The overrides
 * supply the shrinkage rules: FillWorkStruc reads rows, validInputs checks the rows in deckList
 * and assigns each one its Action, Unit and psd_sequence, and InsertModel or InsertCaseDeck write
 * a deck through stored procedures on the shared cmd. The four count fields are shared state that
 * validationCounts fills and validationErrorChecks reads, so the two must run in that order, as
 * validRowsAndValues runs them. A case may hold at most three decks, no more than two of them
 * percent decks and one an add deck.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using PRIVARA.Constants;

namespace gridEditUpdate
{
    public class gridShrinkageUpdate : gridDeckUpdate
    {
        /// <summary>
        /// Tallies of non-deleted rows with Sequence 1 by deck type, reset at the start of every
        /// validationCounts call.
        /// </summary>
        private int percentCount, valueCount, deckCount, invalidCount;

        public gridShrinkageUpdate(string tName, int scenId, int userId, Guid tGuid) : base(tName, scenId, userId, tGuid) { }

        public gridShrinkageUpdate(string tName, int scenId, int userId, Guid tGuid, string srvName, string dbName, string user, string pw, bool winAuth) :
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
        /// Deletes the case's product stream through gridEdit.DeleteCaseProductStream, always
        /// passing the stream "Volume" along with struc's case and qualifier ids. Parameters are
        /// cleared first because cmd is shared with the other database calls. A database error is
        /// caught, recorded against deckStruc's case rather than struc's, and returned as false.
        /// </summary>
        protected override bool DeleteOrigCaseByStream(DeckStruc struc)
        {
            bool v = true;

            cmd.Parameters.Clear();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "gridEdit.DeleteCaseProductStream";
            cmd.Parameters.AddWithValue("@inAppId", TableIdCl.AppId);
            cmd.Parameters.AddWithValue("@inUserId", CurrentUserClass.Instance.CurrentUserId);
            cmd.Parameters.AddWithValue("@inCaseId", struc.CaseId);
            cmd.Parameters.AddWithValue("@inStream", "Volume");
            cmd.Parameters.AddWithValue("@inQualId", struc.CorpQualifierId);

            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {

                v = false;
                errorList.AddError(deckStruc.CaseId, "Unable to delete the Original Product Stream for the case. " + ex.ExceptionInfo(true));
            }

            return v;

        }

        /// <summary>
        /// Checks row counts and deck types, sets Action and Unit on each non-deleted row, then
        /// runs shrValidInputs; every stage runs and any failure makes the result false. Products
        /// are loaded only when deckStruc itself is not being deleted.
        /// </summary>
        protected override bool validInputs()
        {
            bool v = true;

            if (deckStruc.RecordStatus != (int)recordStatus.caseDeleted)     //if not Deleting
            {
                if (!deckModelLabels.ReadProductsUnits(scenId, deckStruc.CaseId, "Shrinkage"))
                {
                    errorList.AddError(deckList[0].CaseId, "The Products could not be loaded for the validations. The edits for this case will be ignored");
                    v = false;
                }
            }

            if (!validRowsAndValues())
                v = false;

            for (int k = 0; k < deckList.Count; k++)
            {
                if (deckList[k].RecordStatus != (int)recordStatus.caseDeleted)
                {
                    // A type containing percentLbl, ignoring case, gets Action 2; otherwise it
                    // must contain addLbl and gets Action 3, so a type holding both labels gets 2.
                    // The loop stops at the first type matching neither. Unit is refreshed from
                    // GetUnit for the row's product and deck type, which leaves ValidProductUnit
                    // to fill only rows still empty.
                    if (!deckList[k].DeckType.ToLower().Contains(deckModelLabels.percentLbl.ToLower()))
                    {
                        if (!deckList[k].DeckType.ToLower().Contains(deckModelLabels.addLbl.ToLower()))       //error
                        {
                            errorList.AddError(deckList[k].CaseId, "The Deck Type entered, " + deckList[k].DeckType + ", is not valid. A Shrinkage Deck Type must contain the words Shrinkage Percent or Shrinkage Add.  The edits for this case will be ignored");
                            v = false;
                            break;
                        }

                        deckList[k].Action = 3;
                        deckList[k].Unit = GetUnit(deckList[k].CaseId, deckList[k].Product, deckList[k].DeckType);
                    }
                    else
                    {
                        deckList[k].Action = 2;
                        deckList[k].Unit = GetUnit(deckList[k].CaseId, deckList[k].Product, deckList[k].DeckType);
                    }
                }
            }

            if (!shrValidInputs())
                v = false;

            return v;
        }

        /// <summary>
        /// Inserts at index a new case-specific deck row of type typeOfDeck, copying case, product,
        /// stream, qualifier, cap and link fields from deckList[0], so deckList must not be empty.
        /// The row gets -1 model deck and segment ids, Sequence 1, RecordStatus 1, a zero segment
        /// value and zeroed link fields, and its unit comes from GetUnit.
        /// </summary>
        private void validationInsertDeck(string typeOfDeck, int psdSequence, int index)
        {
            DeckStruc  newDeckStruc = new DeckStruc();

            newDeckStruc.DeckType = typeOfDeck;
            newDeckStruc.CapValue = deckList[0].CapValue;
            newDeckStruc.CaseId = deckList[0].CaseId;
            newDeckStruc.CaseName = deckList[0].CaseName;
            newDeckStruc.CaseProductStreamId = deckList[0].CaseProductStreamId;
            newDeckStruc.CorpQualifierId = deckList[0].CorpQualifierId;
            newDeckStruc.DoNotApplyCap = deckList[0].DoNotApplyCap;
            newDeckStruc.FillerRow = 0;
            newDeckStruc.ld_caseCaseId = 0;
            newDeckStruc.ld_cumVal = 0.0;
            newDeckStruc.ld_Invalid = 0;
            newDeckStruc.ld_LinkDateId = 0;
            newDeckStruc.ld_LinkSegment = 0;
            newDeckStruc.ld_LinkType = 0;
            newDeckStruc.ld_Offset = 0;
            newDeckStruc.ld_ProductId = 0;
            DateTime tDate = System.DateTime.Now;
            // The link date is today's year, month and day joined by slashes with no zero padding,
            // so a single-digit month or day is written with one digit; LinkDateStr gets the same
            // text.
            newDeckStruc.LinkDate = tDate.Year.ToString() + "/" + tDate.Month.ToString() + "/" + tDate.Day.ToString();
            newDeckStruc.LinkDateStr = newDeckStruc.LinkDate;
            newDeckStruc.Length =  deckList[0].Length;
            newDeckStruc.Md_linkDateId = deckList[0].Md_linkDateId;
            newDeckStruc.Model =  "Case Specific";
            newDeckStruc.ModelDeckId = -1;
            newDeckStruc.ModelDeckSegmentId = -1;
            newDeckStruc.OrigCaseId = deckList[0].OrigCaseId;
            newDeckStruc.ParentId = deckList[0].ParentId;
            newDeckStruc.Product = deckList[0].Product;
            newDeckStruc.psd_sequence = psdSequence;
            newDeckStruc.Published = "False";
            newDeckStruc.RecordStatus = 1;
            newDeckStruc.SegmentValue = 0.0;
            newDeckStruc.Sequence = 1;
            newDeckStruc.Stream = deckList[0].Stream;
            newDeckStruc.Unit = GetUnit(newDeckStruc.CaseId, newDeckStruc.Product, newDeckStruc.DeckType);

            deckList.Insert(index, newDeckStruc);
        }

        /// <summary>
        /// Counts only rows with Sequence 1. The type test is case-sensitive and percent is checked
        /// first: "Shrinkage Percent" counts as percent, "Shrinkage Add" as add, and a lower-case
        /// "shrinkage percent" as invalid, unlike the case-insensitive test in validInputs.
        /// </summary>
        private void validationCounts()
        {
            valueCount = 0;
            deckCount = 0;
            invalidCount = 0;
            percentCount = 0;

            for (int x = 0; x < deckList.Count; x++)
            {
                // Deleted rows are not counted.
                if (deckList[x].RecordStatus != (int)recordStatus.caseDeleted)
                {
                    if (deckList[x].Sequence == 1)
                    {
                        deckCount++;

                        if (deckList[x].DeckType.Contains("Percent"))
                            percentCount++;
                        else if (deckList[x].DeckType.Contains("Add"))
                            valueCount++;
                        else
                            invalidCount++;
                    }
                }

            }
        }


        /// <summary>
        /// The counts must be taken before the error checks read them. Sequences are assigned only
        /// when all count checks pass, so on failure each row keeps the psd_sequence read from the
        /// database.
        /// </summary>
        private bool validRowsAndValues()
        {
            validationCounts();
            bool v = validationErrorChecks();

            if (v)
                validationSetOrder();

            return v;
        }

        /// <summary>
        /// Finds the index just before the second non-deleted row with Sequence 1. For Sequence
        /// values 1, 2, 3, 1, 2 the second 1 is at index 3, which gives 2. With fewer than two such
        /// rows it returns 1.
        /// </summary>
        private int validationAddIndex()
        {
            int addIndex = 1;
            int count = 0;

            for (int y = 0; y < deckList.Count; y++)
            {
                if (deckList[y].RecordStatus != (int)recordStatus.caseDeleted)
                {
                    if (deckList[y].Sequence == 1)
                    {
                        count++;

                        if (count >= 2)
                        {
                            addIndex = y - 1;
                            break;
                        }
                    }
                }
            }
            return addIndex;
        }
      
        /// <summary>
        /// Every limit is tested, so one call can add several messages: two percent and two add
        /// decks give deckCount 4 and valueCount 2, which is two errors. All messages go to the
        /// first row's case.
        /// </summary>
        private bool validationErrorChecks()
        {
            bool v = true;

            //check for wrong decks
            if (invalidCount > 0)
            {
                errorList.AddError(deckList[0].CaseId, "Shrinkage Deck types must be percent or add. The edits for this case will be ignored");
                v = false;
            }

            if (deckCount > 3)
            {
                errorList.AddError(deckList[0].CaseId, "There can only be three Decks for Shrinkage. The edits for this case will be ignored");
                v = false;
            }

            if (percentCount > 2)
            {
                errorList.AddError(deckList[0].CaseId, "There can only be two percent decks for Shrinkage. The edits for this case will be ignored");
                v = false;
            }

            if (valueCount > 1)
            {
                errorList.AddError(deckList[0].CaseId, "There can only be one add deck for Shrinkage. The edits for this case will be ignored");
                v = false;
            }

            return v;

        }

        /// <summary>
        /// Loads every deck definition through CorpDeckSet and gives each non-deleted row the
        /// sequence registered for its deck type label. InsertCaseDeck later passes this
        /// psd_sequence to InsertCaseProductStream.
        /// </summary>
        private void validationSetOrder()
        {
            CorpDeckSet deckListTable = new CorpDeckSet();


            deckListTable.getAll();
            for (int k = 0; k < deckList.Count; k++)
            {
                if (deckList[k].RecordStatus != (int)recordStatus.caseDeleted)
                    deckList[k].psd_sequence = deckListTable.findSequenceByLabel(deckList[k].DeckType);
            }

            return;

        }

        /// <summary>
        /// Runs the link date, month count, date, model, unit and product checks in that order. The
        /// ld_Invalid test looks at every row, deleted or not, and stops at the first flagged one.
        /// The unit and product check runs only when everything before it passed, and the
        /// blank-product check only when that one passed too.
        /// </summary>
        protected virtual bool shrValidInputs()
        {
            bool v = true;
            DateTime tDate;


            for (int k = 0; k < deckList.Count; k++)
            {
                if (deckList[k].ld_Invalid == (int)trueFalseCheck.CheckValue)
                {
                    errorList.AddError(deckList[k].CaseId, "The Link Date entered, " + deckList[k].LinkDateStr + ", is not valid. The edits for this case will be ignored");
                    v = false;
                    break;
                }
            }

            if (!checkNumberMonths())
                v = false;

            for (int k = 0; k < deckList.Count; k++)
            {

                // Only non-deleted rows with ld_LinkType 0 have LinkDate parsed. TryParse uses the
                // current culture, the same one FillWorkStruc formatted LinkDate in, so dates read
                // from the database parse back.
                if (deckList[k].RecordStatus != (int)recordStatus.caseDeleted && deckList[k].ld_LinkType == 0)
                {
                    if (!DateTime.TryParse(deckList[k].LinkDate, out tDate))
                    {
                        errorList.AddError(deckList[k].CaseId, "The Date entered, " + deckList[k].LinkDate + ", is not valid. The edits for this case will be ignored");
                        v = false;
                        break;
                    }
                }
            }

            for (int k = 0; k < deckList.Count; k++)
            {
                // Rows whose trimmed Model matches caseSpecificLbl, ignoring case, skip the model
                // check. Every other row must be found by BinarySearch in modelLabels, which must
                // be sorted by the default string comparer; the search uses Model as stored,
                // already trimmed by FillWorkStruc. The loop stops at the first unknown model.
                if (deckList[k].RecordStatus != (int)recordStatus.caseDeleted && string.Compare(deckList[k].Model.Trim(), deckModelLabels.caseSpecificLbl, true) != 0)
                {
                    if (deckModelLabels.modelLabels.BinarySearch(deckList[k].Model) < 0)              // model not valid
                    {
                        if (deckList[k].Model == null || deckList[k].Model == string.Empty)
                            errorList.AddError(deckList[k].CaseId, "The Model Name cannot be blank. The edits for this case will be ignored");
                        else
                            errorList.AddError(deckList[k].CaseId, "The Model Name entered, " + deckList[k].Model + ", is not valid. The edits for this case will be ignored");
                        v = false;
                        break;
                    }
                }
            }

            if (v)
                v = ValidProductUnit();

            if (v)
            {
                for (int k = 0; k < deckList.Count; k++)
                {
                    // Rows whose Model is a model need a non-blank product, and each blank one
                    // adds its own message.
                    if (deckList[k].RecordStatus != (int)recordStatus.caseDeleted  && deckModelLabels.isModel(deckList[k].Model))
                    {

                        if (deckList[k].Product == null || deckList[k].Product.Trim() == string.Empty)
                        {
                            errorList.AddError(deckList[k].CaseId, "The Product cannot be blank. The edits for this case will be ignored");
                            v = false;
                        }
                    }

                }
            }

            return v;
        }

        /// <summary>
        /// Creates the case product stream for deckStruc, using "Shrunk Volume" when Stream is null
        /// or empty, and links the model to the new stream id only if that insert succeeded. It
        /// passes Sequence, where InsertCaseDeck passes psd_sequence.
        /// </summary>
        protected override bool InsertModel()
        {
            bool v = true;

            int saveId;

            gridInserts classGridInsert = new gridInserts(cmd);

            if (deckStruc.Stream == null || deckStruc.Stream == string.Empty)
                deckStruc.Stream = "Shrunk Volume";

            v = InsertCaseProductStream(deckStruc.CaseId, deckStruc.Product, deckStruc.Stream, currentQualId, deckStruc.Sequence, deckStruc.DeckType, out saveId);
            if (!v)
                errorList.AddError(deckStruc.CaseId, "One or more of the Deck updates failed. The entire Case will be ignored.");
            else
                v = LinkModel(saveId, deckStruc.Model, deckStruc.DeckType, deckStruc.Product);

            return v;

        }
        /// <summary>
        /// Shrinkage deck types are looked up exactly as given.
        /// </summary>
        protected override string DeckTypeForLookup(string deckType)
        {
            return deckType;
        }

        /// <summary>
        /// Checks rows that are neither deleted nor marked noCaseEdits. A missing Unit is filled
        /// from GetUnit, and the row fails if none is found. v is cumulative, so once any row
        /// fails, later rows still get their unit filled but skip the product search. That search
        /// is a binary search of productAndUnits by trimmed product label, so the list must be
        /// sorted by the ProductUnitLabels ordering.
        /// </summary>
        protected override bool ValidProductUnit()
        {
            string unit;
            bool v = true;

            ProductUnitLabels unitStruc = new ProductUnitLabels();

            for (int k = 0; k < deckList.Count; k++)
            {
                if (deckList[k].RecordStatus != (int)recordStatus.caseDeleted && deckList[k].RecordStatus != (int)recordStatus.noCaseEdits)
                {
                    if (deckList[k].Unit == null || deckList[k].Unit == string.Empty)
                    {
                        unit = GetUnit(deckList[k].CaseId, deckList[k].Product, deckList[k].DeckType);
                        if (unit == null || unit == string.Empty)
                        {
                            errorList.AddError(deckList[k].CaseId, "Unable to locate the Unit for the Product entered, " + deckList[k].Product.Trim() + ". The edits for this case will be ignored");
                            v = false; ;
                        }
                        else
                            deckList[k].Unit = unit;


                    }

                    if (v)
                    {
                        unitStruc.productLabel = deckList[k].Product.Trim();

                        if (deckModelLabels.productAndUnits.BinarySearch(unitStruc) < 0)
                        {
                            errorList.AddError(deckList[k].CaseId, "The Product entered, " + deckList[k].Product.Trim() + ", is not valid. The edits for this case will be ignored");
                            v = false; ;
                        }
                    }
                }
            }

            return v;
        }

        /// <summary>
        /// Reads the same fixed columns as the price version except ParentId and Stream, which are
        /// not read, while isEnergy is always "False". LinkDate is parsed with en-US rules and
        /// rewritten as a current-culture short date so that shrValidInputs can parse it back with
        /// TryParse. No column is tested for DBNull.
        /// </summary>
        protected override DeckStruc FillWorkStruc()
        {
            return new DeckStruc
            {
                CaseId = reader.GetInt32(DeckConst.CaseIdPos),
                OrigCaseId = reader.GetInt32(DeckConst.OrigCaseIdPos),
                CaseProductStreamId = reader.GetInt32(DeckConst.CaseProductStreamIdPos),
                CorpQualifierId = reader.GetInt32(DeckConst.CorpQualifierIdPos),
                psd_sequence = reader.GetInt32(DeckConst.psd_sequencePos),
                CaseName = reader.GetString(DeckConst.CaseNamePos).Trim(),
                Product = reader.GetString(DeckConst.ProductPos),
                Unit = reader.GetString(DeckConst.UnitPos).Trim(),
                isEnergy = "False",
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
        /// Writes one case deck in dependent steps: first the link date, then a product stream
        /// under the fixed stream "Shrunk Volume" at psd_sequence, then the model deck that needs
        /// both ids, then its segment. A link date id of 0 or less stops everything, and each later
        /// step runs only if the one before it succeeded. prodStreamDeckId and modelDeckId stay -1
        /// when their step is not reached.
        /// </summary>
        public override bool InsertCaseDeck(out int prodStreamDeckId, out int linkDateId, out int modelDeckId)
        {
            bool v = true;

            gridInserts inserts = new gridInserts(cmd);
            prodStreamDeckId = -1;
            modelDeckId = -1;

            
            linkDateId = inserts.InsertLinkDate(deckStruc.ld_caseCaseId, deckStruc.LinkDate, deckStruc.ld_LinkType, deckStruc.ld_Offset,
                                                        deckStruc.ld_ProductId, deckStruc.ld_LinkSegment, deckStruc.ld_cumVal);

            if (linkDateId <= 0)
            {
                v = false;
                errorList.AddError(deckStruc.CaseId, "Updating the link date for the Case Deck failed. The entire Case will be ignored.");
            }
            else
            {

                v = InsertCaseProductStream(deckStruc.CaseId, deckStruc.Product, "Shrunk Volume", currentQualId,
                                                            deckStruc.psd_sequence, deckStruc.DeckType, out prodStreamDeckId);
                if (!v)
                    errorList.AddError(deckStruc.CaseId, "One or more of the Product Stream updates failed. The entire Case will be ignored.");
                else
                    v = insertModelDeck(prodStreamDeckId, linkDateId, deckStruc.Product, out modelDeckId);

                // The segment is added only for a positive model deck id; types containing
                // "percent", ignoring case, pass 2 and all others pass 0.
                if (v && modelDeckId > 0)
                {
                    if (deckStruc.DeckType.ToLower().Contains("percent"))
                    {
                        if (!InsertCaseDeckSegment(modelDeckId, 2))
                            v = false;
                    }
                    else
                    {
                        if (!InsertCaseDeckSegment(modelDeckId, 0))
                            v = false;
                    }
                }
            }

            return v;
        }

        protected bool insertModelDeck(int prodStreamDeckId, int linkDateId, string productLabel, out int modelDeckId)
        {
            bool v = true;

            string numerator;
            string denominator;

            int p = deckStruc.Unit.IndexOf("\\");
            if (p >= 0)
            {
                // The split is at the backslash. For "bbl\d", the numerator is "bbl" and the
                // denominator is "d".
                numerator = deckStruc.Unit.Substring(0, p);
                denominator = deckStruc.Unit.Substring(p + 1);

            }
            else
            {
                numerator = deckStruc.Unit.Trim();
                denominator = string.Empty;
            }

            modelDeckId = 0;

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "glbEdit.Insert_ModelDeck";

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@InProdStreamDeckId", prodStreamDeckId);
            cmd.Parameters.AddWithValue("@inProduct", productLabel);
            cmd.Parameters.AddWithValue("@inNUnit", numerator);
            cmd.Parameters.AddWithValue("@inDUnit", denominator);
            cmd.Parameters.AddWithValue("@inCapValue", deckStruc.CapValue);
            cmd.Parameters.AddWithValue("@inLinkDateId", linkDateId);

            cmd.Parameters.AddWithValue("@inQualTypeLabel", "Shrinkage");
            cmd.Parameters.AddWithValue("@inAction", deckStruc.Action);
            cmd.Parameters.AddWithValue("@inIsEnergy", false);

            SqlParameter tPar = cmd.CreateParameter();
            tPar.Direction = ParameterDirection.Output;
            tPar.DbType = DbType.Int32;
            tPar.ParameterName = "@outAutoId";
            cmd.Parameters.Add(tPar);
            // The output parameter is the last one added, so its index is Count - 1, and its value
            // is read by that index after execution.
            int ptrNetId = cmd.Parameters.Count - 1;

            try
            {
                cmd.ExecuteNonQuery();
                // A DBNull output means no id came back: the call fails with id 0 but adds no
                // message, unlike the exception path.
                if (cmd.Parameters[ptrNetId].Value != DBNull.Value)
                    modelDeckId = (int)cmd.Parameters[ptrNetId].Value;
                else
                {
                    v = false;
                    modelDeckId = 0;
                }

            }
            catch (Exception excep)
            {
                errorList.AddError(deckStruc.CaseId, "Update of the Deck record failed, the entire case will be ignored. Error from database -> " + excep.ExceptionInfo(true));
                v = false;
            }

            return v;
        }
    }
}
