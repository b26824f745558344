/*
 * Loads, edits and saves case-list filters, each made of a filter row, a tree of filter groups and
 * the field conditions inside each group, all stored through one shared IPhdAdo connection. Read
 * paths prepare a stored-procedure command with a setFilterCommand overload, then read filter rows
 * into workList; groups and fields are pulled either alongside each filter row through extra
 * MarsCmd commands or afterwards by getFilterGroups. Writes go through setFilter, which deletes
 * any saved copy and re-inserts the filter, its base group, its subgroups and their fields in
 * order so each child gets its parent's new id. workList is kept sorted because lookups by label
 * use binary search. Reads run under lockObj so the shared command text and parameters are not
 * overwritten midway.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.CaseList
    {
    /// <summary>
    /// Filter store for the case list, serving both the save and get interfaces over FilterStruc;
    /// one instance owns one data-access object and one in-memory list of filters.
    /// </summary>
    public class C_ListFilter : ISaveSortFilter<FilterStruc>, IGetSortFilter<FilterStruc>
        {
        #region Private Data Members

        /// <summary>
        /// Shared user singleton; its CurrentUserId decides which filters are loaded and who owns
        /// new private filters.
        /// </summary>
        private CurrentUserClass currentUser;
        /// <summary>
        /// Shared selection lists used to turn special filter values between labels and numeric
        /// ids.
        /// </summary>
        private C_ListSelections selections;

        /// <summary>
        /// Second command on the same connection, used to read groups while the main reader on ado
        /// is still open over filter rows.
        /// </summary>
        private IDbCommand marsCmdGroups = null;
        /// <summary>
        /// Reader over marsCmdGroups; opened and closed once per filter in readGroup.
        /// </summary>
        private IDataReader marsReaderGroups = null;
        /// <summary>
        /// Command used to read the fields of one group while other readers are open; created in
        /// readFilterResult or readFilterGroupResult.
        /// </summary>
        private IDbCommand marsCmdFields = null;
        /// <summary>
        /// Reader over marsCmdFields; closed at the end of every readFields call.
        /// </summary>
        private IDataReader marsReaderFields = null;

        /// <summary>
        /// Table whose columns are laid out by makeDataTable and filled by AddFilterRow by column
        /// position.
        /// </summary>
        private DataTable filterDt = null;
        private DataTable filterFieldsDt = null;

        /// <summary>
        /// Source of temporary ids for filters added in memory by AddFilter before they reach the
        /// database.
        /// </summary>
        private SequenceGenerator sg;

        /// <summary>
        /// Filters loaded or added in this session; every getFilters call clears it first, and it
        /// must stay sorted for findFilter and findGroup.
        /// </summary>
        private phdBaseListCl<FilterStruc> workList = null;
        /// <summary>
        /// Saved filters removed from workList by DeleteFilter.
        /// </summary>
        private phdBaseListCl<FilterStruc> deletedList = null;
        /// <summary>
        /// Single data-access object whose command text, parameters, reader and connection are
        /// reused by every method here, so calls must not overlap.
        /// </summary>
        private IPhdAdo ado;
        /// <summary>
        /// Holds the id passed to the last getFilters call, 0 when all filters were requested.
        /// </summary>
        private int LoadAll { get; set; }

        public phdBaseListCl<FilterStruc> WorkList { get { return workList; } }

        #endregion

        #region Misc Private SQL command templates

        private string filterGroupSelect = "select lfg.FilterGroupId, lfg.C_ListFilterId, 0,\r\n" +
                                        "                   lfg.FilterType, lfg.ParentGroupId, lfg.LinkLevel\r\n" +
                                        "            from caseList.FilterGroup lfg\r\n" +
                                        "            where C_ListFilterId = @inFilterId and ParentGroupId = @inParentId;";

        /// <summary>
        /// Guards the shared ado command during loads.
        /// </summary>
        private object lockObj = new object();

        #endregion

        /// <summary>
        /// Builds both lists, the data-access object and the data tables; makeDataTable must run
        /// after ado is created because it uses ado to lay out the columns.
        /// </summary>
        public C_ListFilter()
            {
            workList = new phdBaseListCl<FilterStruc>();
            deletedList = new phdBaseListCl<FilterStruc>();
            ado = CreateDal.phdSqlDalCl.CreatePhdSqlDal(true, "C_ListFilter");
            makeDataTable();
            sg = new SequenceGenerator(-1, -1);
            currentUser = CurrentUserClass.Instance;
            selections = C_ListSelections.Instance;
            }

        /// <summary>
        /// Hands ado back to TableIdCl when this instance is finalized.
        /// </summary>
        ~C_ListFilter() { TableIdCl.removeFromList(ado); }

        /// <summary>
        /// Drops loaded filters and any pending deletes on workList.DeletedList, so a later
        /// setFilters will not delete them.
        /// </summary>
        public void Clear()
            {
            workList.Clear();
            workList.DeletedList.Clear();
            }

        /// <summary>
        /// Loads one filter by id and, when it has a saved id above zero, its groups and fields; an
        /// id that matches nothing returns a new cleared FilterStruc rather than null.
        /// </summary>
        public FilterStruc getFilter(int id)
            {
            phdBaseListCl<FilterStruc> tempList = getFilters(id);
            FilterStruc tempSearch = null;

            if (tempList.Count > 0)
                {
                tempSearch = tempList[0];
                if (tempSearch.C_ListFilterId > 0)
                    getFilterGroups(tempSearch);
                }
            else
                {
                tempSearch = new FilterStruc();
                tempSearch.Clear();
                }

            return tempSearch;
            }

        /// <summary>
        /// Reloads all filters visible to the current user, with each filter's groups and fields
        /// read alongside its row, and returns the same workList instance.
        /// </summary>
        public phdBaseListCl<FilterStruc> getFilters()
            {
            this.workList.Clear();
            LoadAll = 0;

            lock (lockObj)
                {
                setFilterCommand();

                readFiltersAndGroups();
                }

            return this.workList;
            }

        /// <summary>
        /// Loads filter rows by id without their groups; only non-negative ids and -1 are accepted,
        /// so -2 throws while -1 passes through to the query.
        /// </summary>
        public phdBaseListCl<FilterStruc> getFilters(int filterId)
            {
            if (filterId < 0 && filterId != -1)
                throw new Exception("Filter ID input cannot be less than zero.");

            this.workList.Clear();
            LoadAll = filterId;

            lock (lockObj)
                {
                setFilterCommand(filterId);

                readFilters();
                }

            return this.workList;
            }

        /// <summary>
        /// Both labels must be non-empty. setFilterCommand only prepares the label query; if
        /// workList is empty it runs through readFilters and the first row is returned, otherwise
        /// the first loaded entry is used and no query runs here.
        /// </summary>
        public FilterStruc getFilter(string grpLabel, string fLabel)
            {
            FilterStruc retStruc = new FilterStruc();

            if (grpLabel == null || grpLabel == string.Empty)
                throw new Exception("Missing or invalid Group Label input.");

            if (fLabel == null || fLabel == string.Empty)
                throw new Exception("Missing or invalid Filter Label input.");

            lock (lockObj)
                {
                setFilterCommand(grpLabel, fLabel);

                if (workList.Count > 0)
                    {
                    // An entry with id -1 is returned as it is, without loading groups and fields.
                    retStruc = workList[0];

                    // Check if not created this session so groups and lines will not be present.
                    if (retStruc.C_ListFilterId == -1)
                        return retStruc;

                    getFilterGroups(retStruc);
                    }
                else
                    {
                    readFilters();
                    if (workList.Count > 0)
                        retStruc = workList[0];
                    }
                }

            return retStruc;
            }

        /// <summary>
        /// Calls the stored procedure with the id sent as a string parameter; the connection is
        /// opened only if closed and closed again only if opened here.
        /// </summary>
        private void SetToPublic(int filterId)
            {
            bool closeAfter = false;

            ado.clearParameters();
            ado.AddInputParameter<String>("inIds", filterId.ToString());
            ado.CmdText = "dbo.UpdatePublicFilters";
            ado.CmdType = CommandType.StoredProcedure;

            try
                {
                if (ado.State != ConnectionState.Open)
                    {
                    ado.openConnection();
                    closeAfter = true;
                    }

                ado.ExecuteNonQuery();
                return;
                }
            catch (Exception e)
                {
                throw new Exception("Unable to update Public Filters.", e);
                }
            finally
                {
                if (closeAfter)
                    if (ado.State != ConnectionState.Closed)
                        ado.closeConnection();
                }
            }

        /// <summary>
        /// After the database update the in-memory owner is set to 0, the same user id
        /// setupFilterCall sends for public filters, so Get no longer treats it as another user's
        /// filter.
        /// </summary>
        public void SetToPublic(FilterStruc filter)
            {
            SetToPublic(filter.C_ListFilterId);
            filter.UserId = 0;
            }

        /// <summary>
        /// Saves one filter by deleting its stored copy and inserting it again, so a saved filter
        /// comes back with a new id.
        /// </summary>
        public void setFilter(FilterStruc filter)
            {
            bool closeAfter = false;
            int saveFilterId = filter.FilterId;

            // A saved filter owned by another user is skipped without error unless it is public.
            if (filter.C_ListFilterId > 0 && filter.UserId != currentUser.CurrentUserId
                    && filter.ProtectionLevel != ProtectionLevels.Public)
                return;

            // A transaction is started only when this call opens the connection; when setFilters
            // has already opened it, the writes run on the caller's connection and it is left
            // open.
            if (ado.State != ConnectionState.Open)
                {
                ado.openConnection();
                ado.BeginTransaction();
                closeAfter = true;
                }

            try
                {
                // A filter known only by FilterId takes it as C_ListFilterId; with FilterId 12 and
                // C_ListFilterId 0, row 12 is deleted and the filter is inserted again under the
                // new id returned by the insert.
                if (filter.FilterId > 0 && filter.C_ListFilterId <= 0)
                    filter.C_ListFilterId = filter.FilterId;

                if (filter.C_ListFilterId > 0)
                    deleteFilterFromDb(ref filter);

                // Restores FilterId after the delete step, whose success path does not change it,
                // and before insertFilter overwrites both ids.
                filter.FilterId = saveFilterId;
                setNewFilterDefaults(ref filter);
                insertFilter(ref filter);
                return;
                }
            catch (Exception e)
                {
                // Flags the transaction before EndTransaction runs in the finally block.
                ado.TransactionError = true;
                throw new Exception(e.Message);
                }
            finally
                {
                if (closeAfter)
                    {
                    ado.EndTransaction();
                    if (ado.State != ConnectionState.Closed)
                        ado.closeConnection();
                    }
                }
            }

        /// <summary>
        /// Pending deletes run first, then every workList entry whose status is not Clean is
        /// written through setFilter; the connection stays open across all writes and is closed at
        /// the end.
        /// </summary>
        public void setFilters()
            {
            try
                {
                ado.openConnection();

                if (workList.DeletedList.Count > 0)
                    DeleteFilters();

                for (int i = 0; i < workList.Count; i++)
                    if (workList[i].Status != RecordStatus.Clean)
                        setFilter(workList[i]);

                return;
                }
            catch (Exception e)
                {
                throw new Exception("Update of Filters failed.", e);
                }
            finally
                {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
                }
            }

        // ************************** Private Functions ***********************************
        
        private void deleteFilterFromDb(ref FilterStruc struc)
            {
            // Deletes by FilterId through the stored procedure, opening and closing the connection
            // only if it was closed on entry.
            bool closeAfter = false;
            ado.clearParameters();

            ado.AddInputParameter<int>("inFilterId", struc.FilterId);

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "caseList.DeleteFilter";

            try
                {
                if (ado.State != ConnectionState.Open)
                    {
                    ado.openConnection();
                    closeAfter = true;
                    }

                ado.ExecuteNonQuery();
                return;
                }
            catch (Exception e)
                {
                throw new Exception("Unable to delete Filer record.", e);
                }
            finally
                {
                if (closeAfter)
                    if (ado.State != ConnectionState.Closed)
                        ado.closeConnection();
                }
            }

        /// <summary>
        /// Inserts the filter row, then its base group, then the other groups; the first entry in
        /// filterGroups supplies the filter type and is required.
        /// </summary>
        private void insertFilter(ref FilterStruc struc)
            {
            FilterGroupStruc tempBase = new FilterGroupStruc();
            int autoId = 0;

            // Both ids are set to -2 before the call so the inFilterId parameter sent by
            // setupFilterCall carries -2.
            struc.C_ListFilterId = -2;
            struc.FilterId = -2;  // This one won't matter next time something gets pull from the DB.

            if (struc.filterGroups != null && struc.filterGroups.Count >= 1)
                struc.FilterType = struc.filterGroups[0].FilterType;
            else
                throw new Exception("Cannot add or edit a filter with missing groups definitions.");

            setupFilterCall(struc);

            // The output parameter sits last, so Parameters.Count - 1 points at AutoId, whose
            // value becomes both ids.
            autoId = ado.ExecuteNonQueryOut("caseList.Ins_C_ListFilter", CommandType.StoredProcedure, ado.Command.Parameters.Count - 1);

            struc.C_ListFilterId = autoId;
            struc.FilterId = autoId;
            struc.status = RecordStatus.Clean;

            // The base group is stored right after the filter because every other group is
            // inserted with BaseGroupId as its parent.
            struc.BaseGroupId = InsertBaseGroup(struc.C_ListFilterId, struc.FilterType);

            // Don't add a blank type.
            if (struc.filterGroups[0].filterFields.Count > 0)
                {
                tempBase.FilterType = struc.FilterType;
                tempBase.FilterGroupId = struc.BaseGroupId;
                tempBase.filterFields = new phdBaseListCl<FilterFieldsStruc>();
                struc.filterGroups.Insert(0, tempBase);
                }

            InsertFilterGroups(ref struc);
            }

        /// <summary>
        /// Inserts the base group of a filter and returns its new id, read from the output
        /// parameter at position 2 after the two inputs.
        /// </summary>
        private int InsertBaseGroup(int filterId, FilterTypeEnum filterType)
            {
            ado.clearParameters();

            ado.AddInputParameter<int>("inFilterId", filterId);
            ado.AddInputParameter<byte>("inFilterType", (byte)filterType);
            ado.AddOutputParameter<int>("outAutoId");

            return ado.ExecuteNonQueryOut("caseList.Ins_C_ListFilterGroup", CommandType.StoredProcedure, 2);
            }

        /// <summary>
        /// Index 0 is the base group already written by InsertBaseGroup, so the loop starts at 1
        /// and parents each remaining group to BaseGroupId.
        /// </summary>
        private void InsertFilterGroups(ref FilterStruc filter)
            {
            for (int i = 1; i < filter.filterGroups.Count; i++)
                {
                FilterGroupStruc temp = filter.filterGroups[i];

                temp.C_ListFilterId = filter.C_ListFilterId;
                InsertFilterGroup(ref temp, filter.BaseGroupId, i);
                }
            }

        /// <summary>
        /// Writes one group, then its fields in list order with their index as sequence, then
        /// recurses into its subgroups with this group as their parent, so parents always get ids
        /// before children.
        /// </summary>
        private void InsertFilterGroup(ref FilterGroupStruc filterGrp, int baseId, int ndx)
            {
            SetFilterGroup(ref filterGrp, filterGrp.C_ListFilterId, filterGrp.FilterType, baseId);

            for (int i = 0; i < filterGrp.filterFields.Count; i++)
                SetFilterFields(filterGrp.C_ListFilterGroupId, i, filterGrp.filterFields[i]);

            for (int i = 0; i < filterGrp.subGroups.Count; i++)
                {
                FilterGroupStruc temp = filterGrp.subGroups[i];

                temp.C_ListFilterId = filterGrp.C_ListFilterId;
                temp.C_ListFilterGroupId = filterGrp.C_ListFilterGroupId;
                InsertFilterGroup(ref temp, filterGrp.C_ListFilterGroupId, i);
                }
            }

        /// <summary>
        /// Looks up a label, ignoring case, in the selection list for the special case and returns
        /// its OperId; cases with no list here, and labels with no match, return 0.
        /// </summary>
        private int GetSpecialId(CaseListSpecial typeOf, string label)
            {
            int ret = 0;
            List<C_ListOperStruc> tempList = null;

            switch (typeOf)
                {
                case CaseListSpecial.PrmsTypes:
                    tempList = selections.Classification;
                    break;

                case CaseListSpecial.RsvClass:
                    tempList = selections.RsvClass;
                    break;

                case CaseListSpecial.RsvCategory:
                    tempList = selections.RsvCategory;
                    break;

                case CaseListSpecial.WellType:
                    tempList = selections.WellType;
                    break;

                case CaseListSpecial.ExcludeVols:
                    tempList = selections.ExcludedVolumesList;
                    break;

                case CaseListSpecial.PhaseConfig:
                    tempList = selections.PhaseConfigurationList;
                    break;

                case CaseListSpecial.CaseType:
                    tempList = selections.CaseType;
                    break;

                case CaseListSpecial.CommercialStatus:
                    tempList = selections.CommercialStatusType;
                    break;

                case CaseListSpecial.Convention:
                    tempList = selections.ConventionsType;
                    break;

                }

            if (tempList == null)
                return ret;

            for (int i = 0; i < tempList.Count; i++)
                {
                if (String.Compare(tempList[i].Label, label, true) == 0)
                    {
                    ret = tempList[i].OperId;
                    break;
                    }
                }

            return ret;
            }

        /// <summary>
        /// Writes one field condition of a group; sequence is the field's position in its group and
        /// the new row id is read from the output parameter at position 5.
        /// </summary>
        private void SetFilterFields(int grpId, int seq, FilterFieldsStruc flds)
            {
            ado.clearParameters();

            ado.AddInputParameter<int>("inFilterGroupId", grpId);
            ado.AddInputParameter<int>("inColumnsId", flds.C_ListColumnsId);
            ado.AddInputParameter<int>("inSequence", seq);
            ado.AddInputParameter<byte>("inFilterOperator", (byte)flds.FilterOperator);

            // Save out the filter value in a standard format.
            // Can't change earlier since display field is expecting normal date.
            if (flds.ColumnType == "System.Boolean")
                switch (flds.FilterOperator)
                    {
                    // Both is_ and is_not store "1"; the operator alone carries the meaning.
                    case CompareOperatorEnum.is_:
                        ado.AddInputParameter<string>("inFilterValue", "1");
                        break;
                    case CompareOperatorEnum.is_not:
                        ado.AddInputParameter<string>("inFilterValue", "1");
                        break;
                    default:
                        // Do nothing since these should be taken care of earlier.
                        break;
                    }
            else
                {
                switch (flds.FilterOperator)
                    {
                    // Empty and not-empty date tests need no value, so a fixed placeholder date is
                    // stored.
                    case CompareOperatorEnum.dateIsEmpty:
                    case CompareOperatorEnum.dateIsNotEmpty:
                        ado.AddInputParameter<string>("inFilterValue", "1799-12-31");
                        break;
                    default:
                            {
                            if (flds.ColumnType == "System.DateTime")
                                {
                                // Date values are rewritten in year-month-day form by dateToYMD
                                // before storage.
                                string temp = dateToYMD(flds.FilterValue, flds.origFilterValue, flds.origYMD);
                                ado.AddInputParameter<string>("inFilterValue", temp);
                                }
                            else
                                ado.AddInputParameter<string>("inFilterValue", flds.FilterValue);
                            }

                        break;
                    }
                }

            ado.AddOutputParameter<int>("AutoId");
            flds.C_ListFilterFieldsId = ado.ExecuteNonQueryOut("caseList.Ins_C_ListFilterField",
                                                           CommandType.StoredProcedure, 5);
            }

        /// <summary>
        /// Turns a displayed date back into year-month-day text. With no original value it parses
        /// with Convert.ToDateTime and joins the parts without zero padding. Otherwise, when the
        /// date part still equals the value shown at load time, the stored text origYMD is returned
        /// unchanged; a changed value is split as month/day/year, so "m/d/yyyy" becomes "yyyy-m-d".
        /// </summary>
        private string dateToYMD(string filterValue, string origFilterValue, string origYMD)
            {
            string[] tsplit;
            string retDate;

            if (origFilterValue == null)
                {
                DateTime temp = Convert.ToDateTime(filterValue);
                retDate = temp.Year.ToString() + '-' + temp.Month.ToString() + '-' + temp.Day.ToString();
                return retDate;
                }

            // Drops any time part that follows the first space.
            tsplit = filterValue.Split(' ');

            // Replace with original, if present, since the Datetime string has been converted while running
            // and changed by user's local time zone.
            if (origFilterValue != null && tsplit[0] == origFilterValue)
                retDate = origYMD;
            else
                {
                // Straighten out date format.
                tsplit = tsplit[0].Split('/');

                // Convert to ISO 8601 format: yyyy-mm-dd
                retDate = tsplit[2] + '-' + tsplit[0] + '-' + tsplit[1];
                }

            return retDate;
            }

        /// <summary>
        /// Upserts the workList entry at index, stores the returned id on it and forces it to
        /// Clean.
        /// </summary>
        private int insertFilter(int index)
            {
            int autoId = 0;

            setupFilterCall(index);
            autoId = ado.ExecuteNonQueryOut("caseList.Upsert_C_ListFilter", CommandType.StoredProcedure, 9);

            workList[index].C_ListFilterId = autoId;
            workList[index].forceStatus(RecordStatus.Clean);

            return autoId;
            }

        /// <summary>
        /// Inserts a group under baseId and copies the new id, parent, filter id and type onto the
        /// struct; the output parameter sits at position 3 after three inputs.
        /// </summary>
        private void SetFilterGroup(ref FilterGroupStruc grpStruc, int filterId, FilterTypeEnum fType, int baseId)
            {
            ado.clearParameters();

            ado.AddInputParameter<int>("inFilterId", filterId);
            ado.AddInputParameter<byte>("inFilterType", (byte)fType);
            ado.AddInputParameter<int>("inParentId", baseId);
            ado.AddOutputParameter<int>("outAutoId");

            grpStruc.FilterGroupId = ado.ExecuteNonQueryOut("caseList.Ins_C_ListFilterSubGroup",
                                        CommandType.StoredProcedure, 3);
            grpStruc.ParentGroupId = baseId;
            grpStruc.C_ListFilterId = filterId;
            grpStruc.FilterType = fType;
            }

        /// <summary>
        /// Prepares the upsert parameters from the workList entry at index, with AutoId added last.
        /// </summary>
        private void setupFilterCall(int index)
            {
            ado.clearParameters();

            // Filter table data
            ado.AddInputParameter<int>("inC_ListFilterId", workList[index].C_ListFilterId);
            ado.AddInputParameter<string>("inGroupLabel", workList[index].GroupLabel);
            ado.AddInputParameter<string>("inLabel", workList[index].Label);
            ado.AddInputParameter<string>("inDescription", workList[index].Description);

            ado.AddOutputParameter<int>("AutoId");
            }

        /// <summary>
        /// Prepares the insert parameters from a filter; public filters are stored with user id 0
        /// and others with the current user, and a null description is replaced by an empty string.
        /// </summary>
        private void setupFilterCall(FilterStruc struc)
            {
            ado.clearParameters();

            // Filter table data
            ado.AddInputParameter<string>("inGroupLabel", struc.GroupLabel);
            ado.AddInputParameter<string>("inLabel", struc.Label);

            if (struc.description == null)
                struc.description = String.Empty;

            ado.AddInputParameter<string>("inDescription", struc.description);
            ado.AddInputParameter<byte>("inFilterType", (byte)struc.FilterType);

            if (struc.ProtectionLevel == ProtectionLevels.Public)
                ado.AddInputParameter<int>("inUserId", 0);
            else
                ado.AddInputParameter<int>("inUserId", currentUser.CurrentUserId);

            ado.AddInputParameter<int>("inFilterId", struc.FilterId);
            ado.AddInputParameter<int>("inProtectionLevel", (int)struc.ProtectionLevel);

            // Added last so insertFilter can find it at Parameters.Count - 1.
            ado.AddOutputParameter<int>("AutoId");
            }

        /// <summary>
        /// Deletes every pending filter in one statement, with ids joined by commas, such as "4, 9,
        /// 15"; callers run it only when the list is non-empty, since an empty list would leave "in
        /// ()" in the SQL.
        /// </summary>
        private void DeleteFilters()
            {
            StringBuilder deleteString = new StringBuilder();

            for (int i = 0; i < workList.DeletedList.Count; i++)
                {
                if (i > 0)
                    deleteString.Append(", ");

                deleteString.Append(workList.DeletedList[i].C_ListFilterId);
                }

            ado.clearParameters();

            ado.CmdText = "delete from caseList.Filter\r\n" +
                          "            where (C_ListFilterId in (" + deleteString.ToString() + "));";
            ado.CmdType = CommandType.Text;

            ado.ExecuteNonQuery();
            // Cleared only after the delete succeeds, so a failure leaves the ids pending.
            workList.DeletedList.Clear();
            }

        /// <summary>
        /// Adds an unsaved filter to workList after checking both labels, that a matching entry
        /// exists under FilterCompareGroup, and that no equal filter is already loaded.
        /// </summary>
        public void AddFilter(FilterStruc newFilter)
            {
            if (newFilter == null)
                throw new Exception("Attempt to add a new sort order with an invalid object.");

            if (newFilter.GroupLabel == null || newFilter.GroupLabel == string.Empty)
                throw new Exception("A Valid Group Label must be provided.");

            if (newFilter.Label == null || newFilter.Label == string.Empty)
                throw new Exception("Attempt to add a sort order with the Name field blank.");

            if (workList == null)
                workList = new phdBaseListCl<FilterStruc>();

            if (findGroup(newFilter) < 0)
                throw new Exception("Attempt to add a sort order with an Invalid Group Label.");

            if (findFilter(newFilter) >= 0)
                throw new Exception("Attempt to add a filter that is already present in the list.");

            setNewFilterDefaults(ref newFilter);
            newFilter.Status = RecordStatus.Insert;
            // A temporary id from sg marks the filter as not yet stored.
            newFilter.C_ListFilterId = sg.NextValue;
            workList.Add(newFilter);
            // Sorting after every add keeps the binary searches in findGroup and findFilter valid.
            workList.Sort();
            }

        /// <summary>
        /// Removes an entry by index; entries still in Insert status were never stored, so they are
        /// dropped without being kept for deletion.
        /// </summary>
        public void DeleteFilter(int ndx)
            {
            if (ndx < 0 || ndx > (workList.Count - 1))
                throw new Exception("Attempt to edit a sort order with an invalid index parameter.");

            if (workList[ndx].Status != RecordStatus.Insert)
                deletedList.Add(workList[ndx]);

            workList.RemoveAt(ndx);
            }

        /// <summary>
        /// Binary search with FilterCompareGroup; a result of zero or more means an entry matching
        /// under that comparer exists, a negative one means none.
        /// </summary>
        public int findGroup(FilterStruc so)
            {
            FilterCompareGroup sc = new FilterCompareGroup();

            return workList.BinarySearch(so, sc);
            }

        /// <summary>
        /// Binary search with the default comparison of FilterStruc; any exception from the search
        /// is treated as not found and gives -1.
        /// </summary>
        public int findFilter(FilterStruc newFilter)
            {
            int retCode = -1;

            try
                {
                retCode = workList.BinarySearch(newFilter);
                }
            catch (Exception)
                { }

            return retCode;
            }

        /// <summary>
        /// Runs the prepared all-filters command and reads filters with their groups; list events
        /// stay off during the bulk add and are turned back on in finally even when reading fails.
        /// </summary>
        private void readFiltersAndGroups()
            {
            bool closeAfter = false;

            workList.AddEventsOff = true;

            try
                {
                if (ado.State != ConnectionState.Open)
                    {
                    ado.openConnection();
                    closeAfter = true;
                    }

                ado.ExecuteReader();
                readFilterGroupResult();
                return;
                }
            catch (Exception e)
                {
                throw new Exception("Unable to load the List of Filters.", e);
                }
            finally
                {
                workList.AddEventsOff = false;
                ado.CloseReader();

                if (ado.State != ConnectionState.Closed)
                    {
                    if (closeAfter)
                        ado.closeConnection();
                    }
                }
            }

        /// <summary>
        /// Both extra commands are created before reading because groups and fields are read per
        /// filter while the main reader still holds its position.
        /// </summary>
        private void readFilterGroupResult()
            {
            bool readResult = false;
            FilterStruc tempFilter = null;

            marsCmdGroups = ado.MarsCmd();

            marsCmdFields = ado.MarsCmd();

            readResult = ado.Read();

            while (readResult)
                {
                tempFilter = fillFilterStruc();

                workList.Add(tempFilter);

                // Groups are read for each filter as soon as its row is added, before moving to
                // the next row.
                readGroup(tempFilter, (tempFilter.C_ListFilterId), ref tempFilter.filterGroups);

                readResult = ado.Read();
                }
            }

        /// <summary>
        /// Same flow as readFiltersAndGroups but reads filter rows only; groups are loaded later by
        /// getFilterGroups when needed.
        /// </summary>
        private void readFilters()
            {
            bool closeAfter = false;

            workList.AddEventsOff = true;

            try
                {
                if (ado.State != ConnectionState.Open)
                    {
                    ado.openConnection();
                    closeAfter = true;
                    }

                ado.ExecuteReader();
                readFilterResult();
                return;
                }
            catch (Exception e)
                {
                throw new Exception("Unable to load the List of Filters.", e);
                }
            finally
                {
                workList.AddEventsOff = false;
                ado.CloseReader();

                if (ado.State != ConnectionState.Closed)
                    {
                    if (closeAfter)
                        ado.closeConnection();
                    }
                }
            }

        /// <summary>
        /// Still creates both extra commands so readFields can run later from getFilterGroups.
        /// </summary>
        private void readFilterResult()
            {
            bool readResult = false;
            FilterStruc tempFilter = null;

            marsCmdGroups = ado.MarsCmd();

            marsCmdFields = ado.MarsCmd();

            readResult = ado.Read();
            while (readResult)
                {
                tempFilter = fillFilterStruc();

                workList.Add(tempFilter);

                readResult = ado.Read();
                }
            }

        /// <summary>
        /// Loads a filter's groups with separate queries after the filter row is read: first the
        /// level-1 groups, then the children of the last level-1 group with their fields, then
        /// deeper levels through getFilterSubGroups. The filter's id-code parameter list is reset
        /// first so BuildIdJoin rebuilds it.
        /// </summary>
        private void getFilterGroups(FilterStruc currfilter)
            {
            bool closeAfter = true;
            phdBaseListCl<FilterGroupStruc> gList = null;
            FilterGroupStruc tempStruc = null;

            if (currfilter.idCodeParams == null)
                currfilter.idCodeParams = new List<SortParams>();
            else
                currfilter.idCodeParams.Clear();

            // Select grouping.
            ado.clearParameters();
            ado.AddInputParameter<int>("inFilterId", currfilter.C_ListFilterId);
            ado.CmdType = CommandType.Text;
            ado.CmdText = "select lfg.FilterGroupId, lfg.C_ListFilterId, 0,\r\n" +
                                         "                 lfg.FilterType, lfg.ParentGroupId, lfg.LinkLevel\r\n" +
                                         "          from caseList.FilterGroup lfg\r\n" +
                                         "          where C_ListFilterId = @inFilterId and LinkLevel = 1;";

            if (ado.State != ConnectionState.Open)
                {
                ado.openConnection();
                closeAfter = true;
                }

            ado.ExecuteReader();

            // Groups are added straight into the filter's own list.
            gList = currfilter.filterGroups;

            while (ado.Read())
                {
                tempStruc = fillGroupStruc(ado);

                gList.Add(tempStruc);
                }

            ado.CloseReader();

            if (gList.Count > 0)
                {
                // Add one to the GroupStruc control level since the root group is already known.
                ado.clearParameters();
                // tempStruc is the last level-1 row read, so only its children are queried here.
                ado.AddInputParameter<int>("inFilterId", tempStruc.C_ListFilterId);
                ado.AddInputParameter<int>("inParentId", tempStruc.C_ListFilterGroupId);

                ado.CmdType = CommandType.Text;
                ado.CmdText = filterGroupSelect;
                ado.ExecuteReader();
                while (ado.Read())
                    {
                    tempStruc = fillGroupStruc(ado);
                    gList.Add(tempStruc);
                    readFields(currfilter, tempStruc.C_ListFilterGroupId, tempStruc.filterFields);
                    }
                ado.CloseReader();

                // Starts at index 1, the first entry after the level-1 group, so the level-1 group
                // is not queried again.
                getFilterSubGroups(currfilter, gList, 1);
                }

            if (closeAfter)
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }

        /// <summary>
        /// For each group from startNdx on, reads its direct children into its subGroups with their
        /// fields, then recurses into those children starting at 0, walking the tree depth first.
        /// </summary>
        private void getFilterSubGroups(FilterStruc currfilter, phdBaseListCl<FilterGroupStruc> grpList,
                                                    int startNdx)
            {
            phdBaseListCl<FilterGroupStruc> tempList = null;
            FilterGroupStruc tempStruc = null;

            // Command text is set once; only the parameters change per group.
            ado.CmdType = CommandType.Text;
            ado.CmdText = filterGroupSelect;

            for (int i = startNdx; i < grpList.Count; i++)
                {
                tempList = grpList[i].subGroups;

                ado.clearParameters();
                ado.AddInputParameter<int>("inFilterId", grpList[i].C_ListFilterId);
                ado.AddInputParameter<int>("inParentId", grpList[i].C_ListFilterGroupId);

                ado.ExecuteReader();
                while (ado.Read())
                    {
                    tempStruc = fillGroupStruc(ado);
                    tempList.Add(tempStruc);
                    readFields(currfilter, tempStruc.C_ListFilterGroupId, tempStruc.filterFields);
                    }
                ado.CloseReader();

                // Make sure that there is a subgroup to process.  Don't want to do this twice.
                if (tempList.Count > 0)
                    getFilterSubGroups(currfilter, tempList, 0);

                }
            }

        /// <summary>
        /// Maps the current row of the main reader by column position 0 to 8; text columns are
        /// trimmed and the filter starts with an empty group list and Clean status.
        /// </summary>
        private FilterStruc fillFilterStruc()
            {
            return new FilterStruc
                {
                C_ListFilterId = ado.GetInt32(0),
                GroupLabel = ado.GetString(1).Trim(),
                Label = ado.GetString(2).Trim(),
                Description = ado.GetString(3).Trim(),
                DoNotDelete = ado.GetBoolean(4),
                FilterId = ado.GetInt32(5),
                UserId = ado.GetInt32(6),
                ProtectionLevel = (ProtectionLevels)ado.GetInt16(7),

                filterGroups = new phdBaseListCl<FilterGroupStruc>(),
                FilterType = (FilterTypeEnum)ado.GetByte(8),
                Status = RecordStatus.Clean
                };
            }

        /// <summary>
        /// Reads the groups of one filter through the groups procedure. The first row must have
        /// link level 1 or the read fails; after it, only rows at level 2 are added and rows at
        /// other levels are skipped. Each added group gets its fields through readFields.
        /// </summary>
        private void readGroup(FilterStruc currFilter, int filterId, ref phdBaseListCl<FilterGroupStruc> grps)
            {
            bool result = false;
            int pLevel = 2;
            FilterGroupStruc tempStruc = null;

            marsCmdGroups.Parameters.Clear();
            IDbDataParameter param = marsCmdGroups.CreateParameter();
            param.Direction = ParameterDirection.Input;
            param.DbType = DbType.Int32;
            param.ParameterName = "@inFilterId";
            param.Value = filterId;
            marsCmdGroups.Parameters.Add(param);
            marsCmdGroups.CommandText = "caselist.readGroupByFilterId";
            marsCmdGroups.CommandType = CommandType.StoredProcedure;
            marsReaderGroups = marsCmdGroups.ExecuteReader();

            result = marsReaderGroups.Read();
            if (result)
                {
                if (marsReaderGroups.GetInt16(5) == 1)
                    {
                    tempStruc = fillGroupStruc(marsReaderGroups);
                    grps.Add(tempStruc);
                    readFields(currFilter, tempStruc.C_ListFilterGroupId, tempStruc.filterFields);
                    }
                else
                    throw new Exception("Read of filter failed.  Main Group record was not found.");

                result = marsReaderGroups.Read();
                while (result)
                    {
                    if (marsReaderGroups.GetInt16(5) == pLevel)
                        {
                        tempStruc = fillGroupStruc(marsReaderGroups);
                        grps.Add(tempStruc);
                        readFields(currFilter, tempStruc.C_ListFilterGroupId, tempStruc.filterFields);
                        }

                    result = marsReaderGroups.Read();
                    }
                }
            if (!marsReaderGroups.IsClosed)
                marsReaderGroups.Close();
            }

        /// <summary>
        /// Reads all fields of one group in the order returned, passing a counter from 0 so each
        /// field's id-code alias is numbered by its place in the group.
        /// </summary>
        private void readFields(FilterStruc currFilter, int grpId, phdBaseListCl<FilterFieldsStruc> flds)
            {
            bool result = false;
            int i = 0;
            FilterFieldsStruc tempStruc;

            marsCmdFields.Parameters.Clear();

            IDbDataParameter param = marsCmdFields.CreateParameter();
            param.Direction = ParameterDirection.Input;
            param.DbType = DbType.Int32;
            param.ParameterName = "@inGroupId";
            param.Value = grpId;
            marsCmdFields.Parameters.Add(param);
            marsCmdFields.CommandText = "caseList.ReadFilterFields";
            marsCmdFields.CommandType = CommandType.StoredProcedure;
            marsReaderFields = marsCmdFields.ExecuteReader();

            result = marsReaderFields.Read();
            while (result)
                {
                tempStruc = fillFieldsStruc(currFilter, i);
                i++;
                flds.Add(tempStruc);

                result = marsReaderFields.Read();
                }

            marsReaderFields.Close();
            }

        /// <summary>
        /// Maps a group row from a plain reader; ordinal 2 is skipped and both child lists start
        /// empty.
        /// </summary>
        private FilterGroupStruc fillGroupStruc(IDataReader ado)
            {
            return new FilterGroupStruc
                {
                FilterGroupId = ado.GetInt32(0),
                C_ListFilterId = ado.GetInt32(1),
                FilterType = (FilterTypeEnum)ado.GetByte(3),
                ParentGroupId = ado.GetInt32(4),
                LinkLevel = ado.GetInt16(5),
                filterFields = new phdBaseListCl<FilterFieldsStruc>(),
                subGroups = new phdBaseListCl<FilterGroupStruc>(),
                Status = RecordStatus.Clean
                };
            }

        /// <summary>
        /// Same mapping as the IDataReader overload, for rows read through ado itself.
        /// </summary>
        private FilterGroupStruc fillGroupStruc(IPhdAdo ado)
            {
            return new FilterGroupStruc
                {
                FilterGroupId = ado.GetInt32(0),
                C_ListFilterId = ado.GetInt32(1),
                FilterType = (FilterTypeEnum)ado.GetByte(3),
                ParentGroupId = ado.GetInt32(4),
                LinkLevel = ado.GetInt16(5),
                filterFields = new phdBaseListCl<FilterFieldsStruc>(),
                subGroups = new phdBaseListCl<FilterGroupStruc>(),
                Status = RecordStatus.Clean
                };
            }

        /// <summary>
        /// Reverse of GetSpecialId: finds the label whose OperId equals Id and returns it trimmed,
        /// or an empty string when no entry matches.
        /// </summary>
        private string GetSpecialLabel(CaseListSpecial typeOf, int Id)
            {
            string ret = string.Empty;
            List<C_ListOperStruc> tempList = null;

            switch (typeOf)
                {
                case CaseListSpecial.PrmsTypes:
                    tempList = selections.Classification;
                    break;

                case CaseListSpecial.RsvClass:
                    tempList = selections.RsvClass;
                    break;

                case CaseListSpecial.RsvCategory:
                    tempList = selections.RsvCategory;
                    break;

                case CaseListSpecial.WellType:
                    break;

                case CaseListSpecial.ExcludeVols:
                    tempList = selections.ExcludedVolumesList;
                    break;

                case CaseListSpecial.PhaseConfig:
                    tempList = selections.PhaseConfigurationList;
                    break;

                case CaseListSpecial.ResortCaseList:
                    break;

                case CaseListSpecial.Currency:
                    break;

                case CaseListSpecial.CommercialStatus:
                    tempList = selections.CommercialStatusType;
                    break;

                case CaseListSpecial.Convention:
                    tempList = selections.ConventionsType;
                    break;

                default:
                    break;
                }

            for (int i = 0; i < tempList.Count; i++)
                {
                if (tempList[i].OperId == Id)
                    {
                    ret = tempList[i].Label;
                    break;
                    }
                }

            return ret.Trim();
            }

        /// <summary>
        /// Maps one field row from marsReaderFields. The raw stored value in column 4 is kept in
        /// origYMD so an unchanged date can be written back exactly by dateToYMD.
        /// </summary>
        private FilterFieldsStruc fillFieldsStruc(FilterStruc currFilter, int rowCount)
            {
            FilterFieldsStruc tempStruc = new FilterFieldsStruc();
            DateTime tempDate;

            tempStruc.C_ListFilterFieldsId = marsReaderFields.GetInt32(0);
            tempStruc.C_ListColumnsId = marsReaderFields.GetInt32(1);
            tempStruc.Sequence = marsReaderFields.GetByte(2);
            tempStruc.FilterOperator = (CompareOperatorEnum)marsReaderFields.GetByte(3);

            tempStruc.SpecialCase = (CaseListSpecial)marsReaderFields.GetByte(13);

            tempStruc.ColumnType = marsReaderFields.GetString(6).Trim();
            // Empty rather than null, so dateToYMD takes its comparison path for fields loaded
            // here.
            tempStruc.origFilterValue = string.Empty;
            tempStruc.origYMD = marsReaderFields.GetString(4).Trim();

            switch (tempStruc.SpecialCase)
            {
                // Each listed special case stores the label text and resolves its numeric id
                // through GetSpecialId; cases with no selection list there get 0.
                case CaseListSpecial.AllTypes:
                    tempStruc.FilterValue = marsReaderFields.GetString(4).Trim();
                    tempStruc.SpecialValue = GetSpecialId(tempStruc.SpecialCase, tempStruc.FilterValue);
                    break;

                case CaseListSpecial.PrmsTypes:
                    tempStruc.FilterValue = marsReaderFields.GetString(4).Trim();
                    tempStruc.SpecialValue = GetSpecialId(tempStruc.SpecialCase, tempStruc.FilterValue);
                    break;

                case CaseListSpecial.RsvClass:
                    tempStruc.FilterValue = marsReaderFields.GetString(4).Trim();
                    tempStruc.SpecialValue = GetSpecialId(tempStruc.SpecialCase, tempStruc.FilterValue);
                    break;

                case CaseListSpecial.RsvCategory:
                    tempStruc.FilterValue = marsReaderFields.GetString(4).Trim();
                    tempStruc.SpecialValue = GetSpecialId(tempStruc.SpecialCase, tempStruc.FilterValue);
                    break;

                case CaseListSpecial.WellType:
                    tempStruc.FilterValue = marsReaderFields.GetString(4).Trim();
                    tempStruc.SpecialValue = GetSpecialId(tempStruc.SpecialCase, tempStruc.FilterValue);
                    break;

                case CaseListSpecial.Convention:
                    tempStruc.FilterValue = marsReaderFields.GetString(4).Trim();
                    tempStruc.SpecialValue = GetSpecialId(tempStruc.SpecialCase, tempStruc.FilterValue);
                    break;

                case CaseListSpecial.Currency:
                    tempStruc.FilterValue = marsReaderFields.GetString(4).Trim();
                    tempStruc.SpecialValue = GetSpecialId(tempStruc.SpecialCase, tempStruc.FilterValue);
                    break;

                case CaseListSpecial.ResortCaseList:
                    tempStruc.FilterValue = marsReaderFields.GetString(4).Trim();
                    tempStruc.SpecialValue = GetSpecialId(tempStruc.SpecialCase, tempStruc.FilterValue);
                    break;

                case CaseListSpecial.ExcludeVols:
                    tempStruc.FilterValue = marsReaderFields.GetString(4).Trim();
                    tempStruc.SpecialValue = GetSpecialId(tempStruc.SpecialCase, tempStruc.FilterValue);
                    break;

                case CaseListSpecial.PhaseConfig:
                    tempStruc.FilterValue = marsReaderFields.GetString(4).Trim();
                    tempStruc.SpecialValue = GetSpecialId(tempStruc.SpecialCase, tempStruc.FilterValue);
                    break;

                case CaseListSpecial.CaseType:
                    tempStruc.FilterValue = marsReaderFields.GetString(4).Trim();
                    tempStruc.SpecialValue = GetSpecialId(tempStruc.SpecialCase, tempStruc.FilterValue);
                    break;

                case CaseListSpecial.CommercialStatus:
                    tempStruc.FilterValue = marsReaderFields.GetString(4).Trim();
                    tempStruc.SpecialValue = GetSpecialId(tempStruc.SpecialCase, tempStruc.FilterValue);
                    break;
                
                case CaseListSpecial.None:

                    // A plain date is shown as a short date in the current culture, and that shown
                    // text is kept in origFilterValue so dateToYMD can tell whether the user
                    // changed it.
                    if (tempStruc.ColumnType == "System.DateTime")
                        {
                        tempDate = Convert.ToDateTime(marsReaderFields.GetString(4).Trim());
                        tempStruc.FilterValue = tempDate.ToShortDateString();
                        tempStruc.origFilterValue = tempStruc.FilterValue;
                        }
                    else
                        tempStruc.FilterValue = marsReaderFields.GetString(4).Trim();

                    break;

                default:
                    tempStruc.FilterValue = marsReaderFields.GetString(4).Trim();
                    break;
                }

            tempStruc.FilterConjunction = (FilterConjEnum)marsReaderFields.GetByte(5);
            tempStruc.C_ListTablesId = marsReaderFields.GetInt32(7);
            tempStruc.ColumnLabel = marsReaderFields.GetString(8).Trim();
            tempStruc.ColumnAlias = marsReaderFields.GetString(9).Trim();
            tempStruc.Label = marsReaderFields.GetString(10).Trim();
            tempStruc.IdCodeId = marsReaderFields.GetInt32(11);
            // A field tied to an id code gets its own join clause and alias.
            if (tempStruc.IdCodeId > 0)
                BuildIdJoin(currFilter, tempStruc, rowCount);
            tempStruc.C_ListTablesId = marsReaderFields.GetInt32(12);

            tempStruc.status = RecordStatus.Clean;
            return tempStruc;
            }

        private void BuildIdJoin(FilterStruc currFilter, FilterFieldsStruc flds, int RowCount)
            {
            bool present = false;
            string tempAlias = "cidc" + RowCount.ToString() + "_F_" + flds.IdCodeId.ToString();
            string param = "@inCidcF_" + flds.IdCodeId.ToString();

            flds.idJoinClause = new StringBuilder();

            if (currFilter.idCodeParams == null)
                currFilter.idCodeParams = new List<SortParams>();

            flds.idJoinClause.Append(" left outer join Cases.IdCodeEntry " + tempAlias +
                                " on " + tempAlias + ".CaseCaseId = cc.CaseCaseId and " +
                                tempAlias + ".CorpIdCodeId = " + param);

            for (int j = 0; j < currFilter.idCodeParams.Count; j++)
                {
                if (currFilter.idCodeParams[j].pLabel == param)
                    {
                    present = true;
                    break;
                    }
                }

            if (!present)
                {
                switch (flds.ColumnType)
                    {
                    case "System.String":
                        currFilter.idCodeParams.Add(new SortParams(param, flds.IdCodeId,
                                System.Data.DbType.String));
                        break;
                    case "System.Double":
                        currFilter.idCodeParams.Add(new SortParams(param, flds.IdCodeId,
                                System.Data.DbType.Double));
                        break;
                    case "System.DateTime":
                        currFilter.idCodeParams.Add(new SortParams(param, flds.IdCodeId,
                                System.Data.DbType.Date));
                        break;
                    }
                }

            flds.ColumnAlias = tempAlias;
            }

        /// <summary>
        /// Prepares the by-id load and then switches the command type to Text.
        /// </summary>
        private void setupRead(int sortId)
            {
            ado.clearParameters();

            setFilterCommand(sortId);

            ado.CmdType = CommandType.Text;
            }

        /// <summary>
        /// All three overloads clear parameters first because ado is shared by every call in this
        /// class.
        /// </summary>
        private void setFilterCommand()
            {
            ado.clearParameters();

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "caseList.LoadFilters";

            ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
            }

        /// <summary>
        /// Loads by id for the current user.
        /// </summary>
        private void setFilterCommand(int filterId)
            {
            ado.clearParameters();

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "caseList.LoadFiltersById";

            ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter<int>("inFilterId", filterId);
            }

        /// <summary>
        /// Loads by group label and label; these parameter names carry the "@" prefix.
        /// </summary>
        private void setFilterCommand(string grpLabel, string soLabel)
            {
            ado.clearParameters();

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "caseList.LoadFiltersByLabels";

            ado.clearParameters();
            ado.AddInputParameter<string>("@ingrpLabel", grpLabel);
            ado.AddInputParameter<string>("@inLabel", soLabel);
            }

        /// <summary>
        /// Binds the filter id on the groups command, clearing any earlier parameter first.
        /// </summary>
        private void setupFieldsParameter(int SortOrderId)
            {
            IDbDataParameter param;

            param = marsCmdGroups.CreateParameter();
            marsCmdGroups.Parameters.Clear();
            param.DbType = DbType.Int32;
            param.Direction = ParameterDirection.Input;
            param.ParameterName = "@inFilterId";
            param.Value = SortOrderId;
            marsCmdGroups.Parameters.Add(param);
            }

        /// <summary>
        /// Resets the flags for a new or re-inserted filter and marks it for insert.
        /// </summary>
        private void setNewFilterDefaults(ref FilterStruc newFilter)
            {
            newFilter.DoNotDelete = false;
            newFilter.FunctionLabel = string.Empty;
            newFilter.AllowFilterChange = true;
            newFilter.Status = RecordStatus.Insert;
        }

        /// <summary>
        /// Rebuilds filterDt with at most one row, and only for a filter with pending changes.
        /// </summary>
        private void fillFilterDataTable(FilterStruc so)
            {
            filterDt.Rows.Clear();

            if (so.Status != RecordStatus.Clean)
                AddFilterRow(so);
            }

        /// <summary>
        /// New filters get a negative row id from the row count: with an empty table rowCount is 1
        /// and the id is -2; saved filters keep their id. Column order must match makeDataTable.
        /// </summary>
        private void AddFilterRow(FilterStruc struc)
            {
            int rowCount;
            DataRow tempDr = filterDt.NewRow();

            rowCount = filterDt.Rows.Count + 1;

            if (struc.Status == RecordStatus.Insert)
                tempDr.SetField<int>(0, (rowCount + 1) * -1);
            else
                tempDr.SetField<int>(0, struc.C_ListFilterId);

            tempDr.SetField<string>(1, struc.GroupLabel);
            tempDr.SetField<string>(2, struc.Label);
            tempDr.SetField<string>(3, struc.description);
            tempDr.SetField<bool>(4, struc.DoNotDelete);
            tempDr.SetField<bool>(5, struc.IsFunction);
            tempDr.SetField<string>(6, struc.FunctionLabel);
            tempDr.SetField<bool>(7, struc.AllowFilterChange);
            tempDr.SetField<int>(8, (int)struc.Status);

            filterDt.Rows.Add(tempDr);
            }

        /// <summary>
        /// Column order in both tables is the order of these calls, which AddFilterRow relies on
        /// when it sets fields by position.
        /// </summary>
        private void makeDataTable()
            {
            filterDt = new System.Data.DataTable();
            ado.buildTableSchema("c_ListFilterId", "int", ref filterDt);
            ado.buildTableSchema("GroupLabel", "string", ref filterDt);
            ado.buildTableSchema("Label", "string", ref filterDt);
            ado.buildTableSchema("Description", "string", ref filterDt);
            ado.buildTableSchema("DoNotDelete", "bool", ref filterDt);
            ado.buildTableSchema("IsFunction", "bool", ref filterDt);
            ado.buildTableSchema("FunctionLabel", "string", ref filterDt);
            ado.buildTableSchema("AllowFilterChange", "bool", ref filterDt);
            ado.buildTableSchema("RowStatus", "int", ref filterDt);

            filterFieldsDt = new DataTable();
            ado.buildTableSchema("C_ListSortFieldsId", "int", ref filterFieldsDt);
            ado.buildTableSchema("c_ListSortOrderId", "int", ref filterFieldsDt);
            ado.buildTableSchema("c_ListColumnsId", "int", ref filterFieldsDt);
            ado.buildTableSchema("sortDir", "int", ref filterFieldsDt);
            ado.buildTableSchema("level", "int", ref filterFieldsDt);
            ado.buildTableSchema("totals", "bool", ref filterFieldsDt);
            ado.buildTableSchema("Place", "bool", ref filterFieldsDt);
            ado.buildTableSchema("groupdField", "bool", ref filterFieldsDt);
            ado.buildTableSchema("Sequence", "int", ref filterFieldsDt);
            ado.buildTableSchema("RowStatus", "int", ref filterFieldsDt);
            }

        /// <summary>
        /// Runs the label query under lockObj and reads its first row; the finally block turns list
        /// events back on, closes the reader and closes the connection only if it was opened here.
        /// </summary>
        private FilterStruc GetSortOrder(string grpLabel, string label)
            {
            FilterStruc ret = null;

            lock (lockObj)
                {
                setFilterCommand(grpLabel, label);
    
                bool closeAfter = false;
                try
                    {
                    if (ado.State != ConnectionState.Open)
                        {
                        ado.openConnection();
                        closeAfter = true;
                        }

                    ado.ExecuteReader();
                    ado.Read();

                    if (ret != null && ret.UserId > 0 && ret.UserId != currentUser.CurrentUserId)
                        ret.Clear();

                    return ret;
                    }
                catch (Exception e)
                    {
                    throw new Exception("Unable to read a single sort order by Group and Label.", e);
                    }
                finally
                    {
                    workList.AddEventsOff = false;
                    ado.CloseReader();

                    if (ado.State != ConnectionState.Closed)
                        {
                        if (closeAfter)
                            ado.closeConnection();
                        }
                    }
                }
            }

        /// <summary>
        /// Add rejects a label pair already loaded in workList. ModifyAndRename sets both ids to -1
        /// so setFilter skips the delete and inserts a new row. Delete does nothing for unsaved
        /// filters.
        /// </summary>
        public void Save(FilterStruc filter, SortFilterOperation operation)
            {
            // Add and Modify both need non-empty labels; Add also rejects a label pair already in
            // workList, while Modify keeps the filter's own labels so no duplicate check is made.
            switch (operation)
                {
                case SortFilterOperation.Add:
                    if (MissingName(filter))
                        throw new Exception("Attempt to add a Sort order with a Missing Group Label or Label.");

                    if (DuplicateName(filter))
                        throw new Exception("Attempt to add a Sort order with a Duplicate Group Label and Label.");

                    setFilter(filter);
                    return;

                case SortFilterOperation.Modify:
                    if (MissingName(filter))
                        throw new Exception("Attempt to add a Sort order with a Missing Group Label or Label.");

                    setFilter(filter);
                    return;

                case SortFilterOperation.Delete:
                    // Delete works on the database only and leaves workList unchanged.
                    if (filter.C_ListFilterId > 0)
                        deleteFilterFromDb(ref filter);
                    return;

                case SortFilterOperation.ModifyAndRename:
                    filter.C_ListFilterId = -1;
                    filter.FilterId = -1;
                    if (MissingName(filter))
                        throw new Exception("Attempt to add a Sort order with a Missing Group Label or Label.");

                    setFilter(filter);
                    return;
                }
            }

        /// <summary>
        /// Save-as: finds the source filter by its labels through Get, gives the copy the new
        /// labels and stores it as a new row through ModifyAndRename.
        /// </summary>
        public void Save(FilterStruc filter, string newGroupLabel, string newLabel, SortFilterOperation operation)
            {
            FilterStruc temp = new FilterStruc();

            if (MissingName(filter))
                throw new Exception("Attempt to add a Sort order with a Missing Group Label or Label.");

            temp = Get(filter);

            // Get clears a filter owned by another user, so an id below 1 here means the source
            // could not be used.
            if (temp.C_ListFilterId < 1)
                throw new Exception("Attempt to save a Sort Order with a Group Label and Label that already exists, "
                        + "but is currently marked as Private.");

            if (temp == null)
                throw new Exception("Attempt to load and copy a Sort Order for a Save As operation, "
                            + "but the input labels do not exist.");

            // Change labels and save.
            temp.GroupLabel = newGroupLabel;
            temp.Label = newLabel;
            Save(temp, SortFilterOperation.ModifyAndRename);
            filter = temp;
            }

        /// <summary>
        /// True when either label is null or empty.
        /// </summary>
        private bool MissingName(FilterStruc filter)
            {
            bool ret = false;

            if (filter.GroupLabel == null || filter.Label == null)
                ret = true;

            if (filter.GroupLabel == string.Empty || filter.Label == string.Empty)
                ret = true;

            return ret;
            }

        /// <summary>
        /// Checks only filters already loaded in workList, not the database.
        /// </summary>
        private bool DuplicateName(FilterStruc filter)
            {
            bool ret = false;

            if (findFilter(filter) >= 0)
                ret = true;

            return ret;
            }

        /// <summary>
        /// Reloads every filter for the current user, replacing whatever workList held.
        /// </summary>
        public IEnumerable<FilterStruc> GetAll()
            {
            return getFilters();
            }

        /// <summary>
        /// Looks in workList first, then queries by labels; a filter found in the database that
        /// belongs to another user is cleared, while public filters, which carry user id 0, are
        /// returned as read.
        /// </summary>
        public FilterStruc Get(FilterStruc itemToFind)
            {
            FilterStruc ret = null;

            int ndx = findFilter(itemToFind);

            if (ndx >= 0)
                ret = workList[ndx];
            else
                {
                ret = getFilter(itemToFind.GroupLabel, itemToFind.Label);

                if (ret.UserId > 0 && ret.UserId != currentUser.CurrentUserId)
                    ret.Clear();
                }

            return ret;
            }
        }
    }
