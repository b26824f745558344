using System;
using System.Collections.Generic;
using System.Data;

using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.CaseList.ReportGroups
{
    /// <summary>
    /// IncrementalUI contains the interface data pieces that would usually be assembles into the report group UI class, but,
    /// since these already exist, it simplifies the code to hold them in a REport Group library.
    /// </summary>
    public class IncrementalUI : Incremental_RecompleteCasesUi
    {
        /// <summary>
        /// The incrCaseProperties that hold all of the properties for all cases in the list
        /// </summary>
        private IncrmentalPropertiesClass incrCaseProperties;
        /// <summary>
        /// This List<int> holds the Id of each case in the list that is flagged incremental. 
        /// </summary>
        public List<int> FlagCases;
        /// <summary>
        /// Get all of the possible labels that describe a set of properties. This list is common to every case sinme 
        /// the types are defined only by program code.
        /// </summary>
        public phdBaseListCl<IncrPropertyLabelsStruc> PropertyLabels
        {//Pass throug property to the IncrPropertyLabelsClass
            // WorkList belongs to the shared labels singleton, and getPropertyLables reloads it,
            // so any caller holding this list sees it change.
            get => properties.WorkList;
        }
        /// <summary>
        /// This table holds the flat list of cases that can be incrementallized. It is provide as a convenience for the
        /// report to display the porperties, but the cases in it cannot be changed for Ids, users or any other piece of data
        /// The list is set up through the LoadCases function.
        /// </summary>
        public DataTable IncrementalCases
        {
            // This is the same table instance as the base CasesDt, so any change made through it
            // also shows in the base table.
            get => CasesDt;
        }
        /// <summary>
        /// This private instance of the property list is private because the public propery list is kept in sync with
        /// the IncrmentalPropertiesClass which loads and remembers the incremental properties desired for each case.
        /// The private instance knows all the possible labels and types that the user can use, and the separate piece
        /// keeps their on/off values
        /// </summary>
        private IncrPropertyLabelsClass properties = IncrPropertyLabelsClass.IncrPropertyLabelsClassInstance;

        /// <summary>
        /// This constructor simply gets the IncrementallyPropertiesClass instance and loads the required work lits
        /// into the base object.
        /// </summary>
        public IncrementalUI() : base(Incr_RecomEnum.Incremental)
        {
            // The properties instance is a shared singleton, so cases and settings loaded through
            // other screens are visible here too.
            incrCaseProperties = IncrmentalPropertiesClass.IncrmentalPropertiesClassInstance;

            //The incr_Recomp wants it split out so tell it about it.
            this.SetIncrmentalList(incrCaseProperties.WorkList);

            //The cases that have been flagged as incrmentals need to be kept in their own list
            this.FlagCases = new List<int>();
        }

        /// <summary>
        /// Get the hash list of labels for this dataRow so that it can show them. Load the workin copy
        /// from the default in staitic data.
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public phdBaseListCl<IncrPropertyLabelsStruc> getPropertyLables(DataRow dr)
        {
            // Column 1 holds the tree level as a short and column 2 holds the case Id.
            // Field<short> throws if the column is not stored as a short.
            if (dr.Field<short>(1) == IncrRecompConst.baseCaseLevel)
            {//Just clear the list to show no options for the header level 
                // Header rows at level 3 get no options. Clearing the shared list empties it for
                // every other holder of the list as well.
                properties.WorkList.Clear();
            }
            else
            {
                int caseId = dr.Field<int>(2);
                properties.getAll(caseId);
            }
            return properties.WorkList;
        }
        /// <summary>
        /// Set the property for this row in the tree view.
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="prop"></param>
        /// <param name="onOff"></param>
        public void SetProperty (DataRow dr, StaticIncrementalPropertyEnum prop, bool onOff)
        {
            //The validators for the caseProperiteis sets the case flags on change
           IncrementalPropertiesStruc caseProps = GetCaseProperties(dr);
            // Each case sets only its own flag on the properties object that GetCaseProperties
            // returned.
            switch (prop)
            {
                // AllProperites clears every listed flag except TestData, whatever the value of
                // onOff.
                case StaticIncrementalPropertyEnum.None:
                    caseProps.DailyData = false;
                    caseProps.Investments = false;
                    caseProps.MonthlyHistory = false;
                    caseProps.Ownership = false;
                    caseProps.ProjectionsAll = false;
                    caseProps.ProjectionsStartDate = false;
                    caseProps.GeneralInfo = false;
                    caseProps.EcoOptions = false;
                    break;
                case StaticIncrementalPropertyEnum.FiscalModels:
                    break;
                case StaticIncrementalPropertyEnum.DailyData:
                    caseProps.DailyData = onOff;
                    break;
                case StaticIncrementalPropertyEnum.Investments:
                    caseProps.Investments = onOff;
                    break;
                case StaticIncrementalPropertyEnum.MonthlyHistory:
                    caseProps.MonthlyHistory = onOff;
                    break;
                case StaticIncrementalPropertyEnum.Ownership:
                    caseProps.Ownership = onOff;
                    break;
                case StaticIncrementalPropertyEnum.ProjectionsAll:
                    caseProps.ProjectionsAll = onOff;
                    break;
                case StaticIncrementalPropertyEnum.Prices:
                    break;
                case StaticIncrementalPropertyEnum.EcoOptions:
                    caseProps.EcoOptions = onOff;
                    break;
                case StaticIncrementalPropertyEnum.GeneralInfo:
                    caseProps.GeneralInfo = onOff;
                    break;
                case StaticIncrementalPropertyEnum.TestData:
                    caseProps.TestData = onOff;
                    break;
                default:
                    break;

            }
        }

        #region Streams and Templates
        /// <summary>
        /// Add the model or cash template to the incremental categories for a particular dataRow. This is the background function.
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="modelCashTemplateId"></param>
        public void AddTemplate(DataRow dr, int modelCashTemplateId)
        {
            //These may be extended by adding them to the corp database values as a stream, but we need to know if 
            //this row is the base case. Some futures for that.

            IncrementalPropertiesStruc thisCaseProperty = GetCaseProperties(dr);
            if (!thisCaseProperty.IsBaseCase)
            {

            }
        }
        /// <summary>
        /// Delete the model or cash template that matches the id from the proeprties of the row. This is the background function
        /// as remenber the GUI is handled at the program level.
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="modelCashTemplateId"></param>
        public void DeleteTemplate(DataRow dr, int modelCashTemplateId)
        {

            IncrementalPropertiesStruc thisCaseProperty = GetCaseProperties(dr);
            if (!thisCaseProperty.IsBaseCase)
            {

            }
        }
        /// <summary>
        /// Make this case contain the category of streams to be used in a mass market economic runs or templates.
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="streamCategoryId"></param>
        public void AddStream(DataRow dr, int streamCategoryId)
        {
            IncrementalPropertiesStruc thisCaseProperty = GetCaseProperties(dr);
            // Base cases are skipped, so only non-base rows have their stream flags changed.
            if (!thisCaseProperty.IsBaseCase)
            {//Base cases for all the incrementals do not have streams, only sensitivities.
                //mark the one stream 
                for (int idx = 0; idx < thisCaseProperty.StreamProperties.Count; idx++)
                {
                    // Every entry with a matching category is marked, not only the first one
                    // found.
                    if (thisCaseProperty.StreamProperties[idx].StreamCategoryId == streamCategoryId)
                    {
                        thisCaseProperty.StreamProperties[idx].UseParent = true;
                    }
                }

            }
        }
        /// <summary>
        /// This data driven function removes a model cash economic category from the current case's proeprties so that it will
        /// not be included in a one-to-many case, or mass market scenario.
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="streamCategoryId"></param>
        public void DeleteStream(DataRow dr, int streamCategoryId)
        {
            IncrementalPropertiesStruc thisCaseProperty = GetCaseProperties(dr);
            if (!thisCaseProperty.IsBaseCase)
            {//Base cases for all the incrementals have no streams, only sensitivities.

                //mark the one stream ad fillse
                for (int idx = 0; idx < thisCaseProperty.StreamProperties.Count; idx++)
                {
                    // Every entry with a matching category is cleared, not only the first one
                    // found.
                    if (thisCaseProperty.StreamProperties[idx].StreamCategoryId == streamCategoryId)
                    {
                        thisCaseProperty.StreamProperties[idx].UseParent = false;
                    }
                }

            }
        }
        #endregion Stream and template calls
        /// <summary>
        /// Pass a case Id to the protected hash that holds all of the case properties. If a match is found, return its Id.
        /// Otherwise, create a new incremental properties class modeled on the currentScenarioId and Scenario Case Id for workingScenario's own case.
        /// LoadCase can overide workingScenarioId so that each working scenario cases can be kept separate from each other.
        /// Or the workingScenarioId can be set to the main scenario id since the caseProperties data is common to everyone using the
        /// database using LoadCases.
        /// </summary>
        /// <param name="caseId"></param>
        /// <returns></returns>
        protected IncrementalPropertiesStruc GetCaseProperties(int caseId)
        {
            //Check if its alread there
            IncrementalPropertiesStruc newCase = new IncrementalPropertiesStruc();
            // Linked child cases are looked up under the working scenario and all other cases
            // under the user's scenario, so the same case Id can hold separate settings in each.
            if (IsLinkedChild)
                newCase.CorpScenarioId = workingScenarioId;
            else
                newCase.CorpScenarioId = currentUser.ScenarioId;//This is different from the caseId
            newCase.CaseId = caseId;

            // A CaseId of zero or below in the result is treated as meaning that no cached entry
            // was found.
            newCase = incrCaseProperties.FindCaseProperty(ref newCase);
            //If its not there, create one.
            if (newCase.CaseId <= 0)//If the CasePrperite was not found, load it from default saved ones and note that there were no settngs
            {
                // The case Id is set again before the default load, because a lookup that found
                // nothing does not carry the requested Id.
                newCase.CaseId = caseId;
                newCase = incrCaseProperties.getCaseProperites(newCase);
            }
            return newCase;
        }
        /// <summary>
        /// Pass a dataRow into the get caseProperties function based on the row contents.
        /// </summary>
        /// <param name="dr"></param>
        public IncrementalPropertiesStruc GetCaseProperties (DataRow dr)
        {
            if (dr == null)
            {
                // A null row is rejected before any field is read.
                throw new Exception("Invalid data row input to the Get Case Properties call.");
            }
            IncrementalPropertiesStruc caseProps;
            int caseId = dr.Field<int>(IncrRecompConst.IRCaseIdPos);
            //Root nodes are special for navigation and have nothing to do with the incremental flag and only then are thet BaseCase=True.
            if (dr.Field<short>(IncrRecompConst.IRLinkLevelPos) == IncrRecompConst.baseCaseLevel)
            {//For root node, the rootNode corpScenarioId is bunk and the cache properites is not available.
                // Root rows at level 3 get a fresh object marked as a base case. It is never taken
                // from the cache, so the settings in it are not kept.
                caseProps = new IncrementalPropertiesStruc();
                if (IsLinkedChild)
                    caseProps.CorpScenarioId = workingScenarioId;
                else
                    caseProps.CorpScenarioId = currentUser.ScenarioId;
                caseProps.CaseId = caseId;
                caseProps.IsBaseCase = true;
            }
            else
            {
                caseProps = GetCaseProperties(caseId);
            }//end else

            return caseProps;
        }//end GetCaseProperties

        /// <summary>
        /// Load the propertites for this case for the case properties worklist.
        /// </summary>
        /// <param name="dr"></param>
        public void LoadCaseProperties(DataRow dr)
        {
            IncrementalPropertiesStruc caseProps;
            caseProps = GetCaseProperties(dr);
        }


        /// <summary>
        /// This function puts the private incremntal list back into the builder class. Call this before loading cases
        /// so that it knows about any cases that have been added. After the incrCaseProperties loads, it checks whether
        /// the built instance is empty. if it is empty, it gets the columns thru the standard
        /// command and then checks if there are cases that have not be cached in the proper places
        /// </summary>
        public override void LoadCases()
        {
            // The base class loads the cases first, and then the stream properties are read with
            // the default setting 0.
            base.LoadCases();
            incrCaseProperties.getAllWStreams(0);//Use the default setting
        }
        /// <summary>
        /// This override represembles the same function in the base Incremental class. However, it calls
        /// a second overden loadProperties function that allows it to do more with the properites finding.
        /// Accordingly, each sub class that derives from this class needs to override the complex 
        /// LoadCases function for this class.
        /// </summary>
        /// <param name="CaseId"></param>
        public override void LoadCases(int CaseId)
        {
            // The base class loads the case first, and then the stream properties for that same
            // case Id are read.
            base.LoadCases(CaseId);

            //The incrCaseproperties class instance is smart enough to check what it has loaded and only load cases that are missing.
            incrCaseProperties.getAllWStreams(CaseId);
        }
        /// <summary>
        /// Save the current cases without preventng saves across scenarios (as with prior save cases.
        /// </summary>
        public void SaveIncrementals()
        {
            bool notUsingTransaction = false;//If we are not using an outer transaction, we will pass this to close the connection.
            // A linked child returns before any connection is opened, so nothing is saved for it.
            if (IsLinkedChild)
                return; //No saves possible of the linked child cases.
            try
            {
                // The returned flag is passed to CloseConnection, so the connection is closed only
                // when this call was not running inside an outer transaction.
                notUsingTransaction = OpenConnection(true);
                //We needed to save the workin and everything in teh caseProprites catch or the latest getALl would look bad.

                //The save cases function above version 20 does not prevent saving across scenario IDs. This function 
                //overrides that function because this function does prevent saving across scenarios Id's.
                SaveCases(currentUser.ScenarioId, phdAdo);

                //The interface adds columns of user names and the columns are not stored in the database and should not be saved. The function has been updated
                //to use the static caseColumnList instead of the instance caseList so that they user interface settings are not overwritten.

                //Now save the properites if there are any changes to them
                incrCaseProperties.setAllFromIncr(phdAdo);

                // The UI flags are set only after both saves have succeeded.
                setUiFlags(flaggedCases);//Flag them after we save so we see the change is the red? Whatevers flagged is red. at least for this UI.
                evMgr.Fire<PhdEventArgs<int>>("IncrementalTreeSaved", this, new PhdEventArgs<int>());

            }
            catch (Exception ex)
            {   //Parent needs to have it own try catch. That way they can do their own reversals.
                // The error flag is set so that the owner of an outer transaction can roll back
                // before the exception is passed on.
                phdAdo.TransactionError = true;
                throw new Exception("Unable to save the Incremental Cases and Properties.", ex);
            }
            finally
            {
               // This runs on both success and failure, so a connection opened by this call is
               // never left open.
               CloseConnection(notUsingTransaction, true);
            }
        }
        #region Base class virtual functions

        /// <summary>
        /// This override, writes to the caseColumns object which has been overridden to read cases into the IncrementalPropertiesclass
        /// instances instantiated within the overridden caseColumns.cs class.
        /// </summary>
        /// <param name="scenId"></param>
        /// <param name="dt"></param>
        protected override void fillCaseWriteTable(int scenId, DataTable dt)
        {
            #region Transfer Kept Properties Rows into Datatable and Write to database
            // FlagCases is rebuilt on every write, so it reflects only the current rows.
            FlagCases.Clear();
            // Don't clear the incremental list (the basic starter class). If we do, then the initial finding of props will not work for new cases in the default list.
            dt.Rows.Clear();
            // The flagged cases are gathered after the table has been cleared and before the rows
            // are copied into it.
            AddFlaggedCases();

            for (int idx = 0; idx < CasesDt.Rows.Count; idx++)
            {
                DataRow incrPropRow = dt.NewRow();
                DataRow drCase = CasesDt.Rows[idx];

                //We can still save more than one incremental even t  hough we can run only one of them at a time.
                if(OneCase && idx>0 && drCase.Field<short>(1) == IncrRecompConst.baseCaseLevel) 
                { //Save and clear what we got. It's really for APP and not incremental (unless its just comparing what is done to an APP? hmmm
                    // In OneCase mode, every header row after the first writes the rows collected
                    // so far and then starts a new batch. For example, rows H,a,b,H,c are written
                    // as H,a,b and then H,c.
                    writePortion(scenId);
                    dt.Rows.Clear();
                }

                // Every row gets this fixed tree path.
                incrPropRow[0] = "/1/";// Don't change the TreeViewCaseLevel
                incrPropRow[1] = drCase[1];
                // Every saved row gets the Incremental group type.
                incrPropRow[2] = (int)Incr_RecomEnum.Incremental;
                incrPropRow[3] = scenId;
                incrPropRow[4] = drCase[2];
                incrPropRow[5] = drCase[5];
                // The dirty bit is written as 0 for every row.
                incrPropRow[6] = 0;//Dirty Bit. This is not used by the underlying functions for this kind of save
                dt.Rows.Add(incrPropRow);
            }//End Transfer of Datatable into traditional table for save cases call


            //Then write this table of properties.
            writePortion(scenId);
            #endregion Transfer kept properties work items into datatable
        }//End overridden fillCaseWrite function 
    }
    #endregion 

}
