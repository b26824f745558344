/*
 * Holds one graph's definition record for a case and keeps it in step with the case's in-memory
 * lists. The constructor loads the definition, then the graph's product rows, then the display
 * scenario list, and later callers read and change the definition through properties whose setters
 * mark a clean record as changed. Scenario rows stored for the graph are filtered into a short
 * display list that ends with an interactive "current" row, and the case's scenario tree is
 * checked to match them. Titles, annotations and product rows are edited in place in case-owned
 * lists, with a record status that tells a later save whether to insert, change or delete. Start
 * and end limits come from start/end rules and go into either the year fields or the cumulative X
 * fields, depending on the graph style.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Media;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.GraphProducts;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.ScenarioManager;
using BralaNor;

namespace PRIVARA.Graphics.ProjectSettings
{
    /// <summary>
    /// Works on a private copy of the graph definition, held by value, and on lists reached through
    /// CaseData. Changes to the definition reach the case only through SaveGraphDefinitionData or
    /// the partial save in UpdateGraphStartEnd.
    /// </summary>
    public class GraphDataModel
    {
        /// <summary>
        /// Nullable lookups return this record by value, so edits here touch only this copy until
        /// it is written back into CaseData.Graphs.
        /// </summary>
        private GraphStruc _graphDefinitionData;
        /// <summary>
        /// The capacity of six fits the cap of five scenario rows in BuildScenarioList plus the
        /// interactive end row that is always appended.
        /// </summary>
        private List<ScenarioInfoStruct> _scenarioList = new(6);

        /// <summary>
        /// The same collection instance is cleared and refilled by LoadGraphProducts, so anything
        /// bound to it sees the reload rather than a new object.
        /// </summary>
        private ObservableCollection<GraphProductViewModel> GraphProducts { get; } = new();

        public List<GraphProductViewModel.MinMaxY> BiggleYValues { get; set; } = new();

        [SuppressMessage("Usage", "CA2214:Do not call overridable methods in constructors", Justification = "<Pending>")]
        public GraphDataModel(GraphsCaseDataModel caseData, int graphId, string label)
        {
            CaseData = caseData;
            LoadGraphData(graphId, label);
            LoadGraphProducts();
            BuildScenarioList(null);
        }

        /// <summary>
        /// When the case has a definition for the id and label, it is copied in and its own GraphId
        /// is adopted. Otherwise the field is cleared and seeded with the requested id and the
        /// label, with a null label stored as an empty string.
        /// </summary>
        public void LoadGraphData(int graphId, string label)
        {
            var g = CaseData.GetGraphDefinition(graphId, label);
            if (g != null)
            {
                _graphDefinitionData = g.Value;
                GraphId = _graphDefinitionData.GraphId;
                // Rate-versus-cumulative graphs always plot against the cumulative scenario
                // reference, so any other X product is replaced here. Status is not touched, so
                // this correction alone does not mark the record changed.
                if (_graphDefinitionData.GraphStyle == (int)GraphStyleEnum.rateCum && _graphDefinitionData.RCXProd != (int)KnownReferences.RefCumScenarioReference)
                {
                    _graphDefinitionData.RCXProd = (int)KnownReferences.RefCumScenarioReference;
                }
            }
            else
            {
                GraphId = graphId;
                _graphDefinitionData.Clear(false);
                _graphDefinitionData.GraphId = GraphId;
                _graphDefinitionData.Label = label ?? String.Empty;
            }
        }

        /// <summary>
        /// LoadGraphData overwrites the whole record, and the stored copy keeps BiggieOn false (see
        /// SaveGraphDefinitionData), so the current on-screen flag is captured first and put back
        /// afterwards.
        /// </summary>
        public void Reload(string label)
        {
            var biggieOn = _graphDefinitionData.BiggieOn;
            LoadGraphData(GraphId, label);
            _graphDefinitionData.BiggieOn = biggieOn;
        }

        /// <summary>
        /// Returns the case's rows for this GraphId as stored, including rows marked deleted, which
        /// BuildScenarioList skips.
        /// </summary>
        public List<GraphScenarioStruc> GetScenariosList()
        {
            return CaseData.GetScenariosList(GraphId);
        }

        /// <summary>
        /// Checks, in the case's scenario tree, each qualifier and parent scenario that this graph
        /// uses. A non-empty shared tree in GraphManager is copied in instead of rebuilding. Batch
        /// printing rebuilds from the scenario manager data under a lock and publishes the result,
        /// while the interactive path rebuilds from the case's own scenario list. Selections are
        /// only ever set to true here, never cleared.
        /// </summary>
        public void UpdateScenarioTree()
        {
            var needToRebuildScenarioList = true;
            // A cached tree makes a rebuild unnecessary, so the flag is cleared and both paths
            // below go straight to marking.
            if (GraphManager.ScenarioTreeList.ScenarioTreeList.Count > 0)
            {
                CaseData.FillScenarioListFromCachedData(GraphManager.ScenarioTreeList);
                needToRebuildScenarioList = false;
            }

            if (CaseData.IsBatchPrint)
            {
                // Batch print builds several graphs against the same shared tree, so building,
                // publishing and marking happen under the view model's shared lock.
                lock (BatchPrintGraphViewModel.ThreadLock)
                {
                    try
                    {
                        var scenarios = GetScenariosList();

                        if (needToRebuildScenarioList)
                        {
                            // With no scenarios loaded there is nothing to build the tree from, so
                            // the method returns before the default qualifier update, the marking
                            // and the sort.
                            var dbScens = ScenarioManagerViewModel.ScenariosData.Scenarios;
                            if (dbScens == null || dbScens.Count == 0)
                            {
                                return;
                            }

                            CaseData.ScenarioTreeList.BuildScenarioTreeList(dbScens, CaseData.CaseId);
                            // Publishing the rebuilt tree means the next graph finds a non-empty
                            // cache and takes the fill-from-cache path.
                            GraphManager.ScenarioTreeList = CaseData.ScenarioTreeList;
                        }

                        CaseData.UpdateDefaultQualifierId();

                        // For each scenario/qualifier in the graph scenario list, find it 
                        // in the ScenarioTreeList and check it.
                        foreach (var scenario in scenarios)
                        {
                            // Looks up the qualifier by case, scenario and qualifier id. When it
                            // is found, both it and its top-level scenario entry are marked, and a
                            // missing parent leaves just the qualifier checked.
                            CaseData.ScenarioTreeList.FindQualifier(CaseData.CaseId, scenario.CorpScenarioId, scenario.CorpQualifierId, out QualifierTreeCl qualifier);
                            if (qualifier != null)
                            {
                                qualifier.IsSelected = true;

                                var parent = CaseData.ScenarioTreeList.ScenarioTreeList.FirstOrDefault(s => s.CorpScenarioId == scenario.CorpScenarioId);
                                if (parent != null)
                                {
                                    parent.IsSelectedScenario = true;
                                }
                            }
                        }

                        SortQualifierListsByDefault();
                    }
                    catch 
                    {
                        // ignore sporadic issues, a lock should have addressed this
                        return;
                    }
                }
            }
            else
            {
                // Same marking as the batch path but without the lock or publishing, and the tree
                // is rebuilt from the case's scenarios instead of the scenario manager data.
                var scenarios = GetScenariosList();

                if (needToRebuildScenarioList)
                {
                    CaseData.ScenarioTreeList.BuildScenarioTreeList(CaseData.GetCaseScenariosList(), CaseData.CaseId);
                }

                CaseData.UpdateDefaultQualifierId();

                // For each scenario/qualifier in the graph scenario list, find it 
                // in the ScenarioTreeList and check it.
                foreach (var scenario in scenarios)
                {
                    CaseData.ScenarioTreeList.FindQualifier(CaseData.CaseId, scenario.CorpScenarioId, scenario.CorpQualifierId, out QualifierTreeCl qualifier);
                    if (qualifier != null)
                    {
                        qualifier.IsSelected = true;

                        var parent = CaseData.ScenarioTreeList.ScenarioTreeList.FirstOrDefault(s => s.CorpScenarioId == scenario.CorpScenarioId);
                        if (parent != null)
                        {
                            parent.IsSelectedScenario = true;
                        }
                    }
                }

                SortQualifierListsByDefault();
            }
        }

        /// <summary>
        /// Runs over every scenario in the tree and moves its first qualifier flagged IsDefault to
        /// index 0. In a scenario that is itself the default, that qualifier is also selected. For
        /// example, [A, B(default), C] becomes [B, A, C].
        /// </summary>
        private void SortQualifierListsByDefault ()
        {
            // Make sure the qualifier designated as default is the first item in the list
            foreach (var scenario in CaseData.ScenarioTreeList.ScenarioTreeList)
            {
                var list = scenario.QualifierList;
                var qualifier = list.FirstOrDefault(q => q.IsDefault);
                if (qualifier != null)
                {
                    if (scenario.IsDefault)
                    {
                        qualifier.IsSelected = true;
                    }

                    var index = list.IndexOf(qualifier);
                    // An index of 0 means the default is already first, so no move is needed.
                    if (index > 0 && index < list.Count)
                    {
                        list.RemoveAt(index);
                        list.Insert(0, qualifier);   // put in first position for the "default"
                    }
                }
            }
        }

        /// <summary>
        /// The stored list is reused only when reload is false, the list already has rows and no
        /// case model is given. Any other call rebuilds it. The same list instance is returned
        /// every time, so a caller holding it sees later rebuilds.
        /// </summary>
        public List<ScenarioInfoStruct> GetGraphScenariosList(GraphsCaseDataModel caseDataModel, bool reload)
        {
            if (reload || _scenarioList.Any() != true || caseDataModel != null)
            {
                BuildScenarioList(caseDataModel);
            }

            return _scenarioList;
        }

        /// <summary>
        /// Clears the display list, reads the graph's stored scenario rows and checks their
        /// qualifiers in the tree. It then drops base case projection rows when the case has no
        /// base case, turns the remaining rows into at most five display rows, and appends the
        /// interactive row last. It returns true once it completes.
        /// </summary>
        public bool BuildScenarioList(GraphsCaseDataModel caseDataModel)
        {
            _scenarioList.Clear();

            // The same zero is used to skip the active scenario's plain row below and as the
            // qualifier id of the interactive end row.
            const int hasDataQualifier = 0;     // this is a database primary key

            // this will always be as "Current" scenario/qualifier
            var interactiveRow = new ScenarioInfoStruct();

            // Build the scenario/qualifier list from DAL GraphScenario 
            List<GraphScenarioStruc> dalGraphScenarioList;
            // A failure while reading the rows or marking the tree replaces them with an empty
            // list, so the result is just the interactive row.
            try
            {
                dalGraphScenarioList = GetScenariosList();
                if (dalGraphScenarioList != null)
                {
                    // Check the DAL scenarios in the "close the tree"
                    foreach (var scenario in CaseData.ScenarioTreeList.ScenarioTreeList)
                    {
                        foreach (var qual in scenario.QualifierList)
                        {
                            // A qualifier is checked only when a stored row matches both its
                            // scenario id and its qualifier id.
                            if (dalGraphScenarioList.ToList().FindIndex(q => q.CorpQualifierId == qual.CorpQualifierId && q.CorpScenarioId == scenario.CorpScenarioId) >= 0)
                            {
                                qual.IsSelected = true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //if this fails, just make an empty list
                dalGraphScenarioList = new phdBaseListCl<GraphScenarioStruc>();
            }

            // A value of zero or less is treated as "no base case" for this case.
            var baseCase
                = CaseData.BaseCaseId;

            if (dalGraphScenarioList != null)
            {
                QualifierTreeCl qualifier;

                // Remove base case project if graph is not base case compatible
                if (baseCase <= 0)
                {
                    // Walks backwards so that RemoveAt does not shift rows that have not been
                    // visited yet. Only active-scenario rows carrying a projection flag are
                    // removed.
                    for (var i = dalGraphScenarioList.Count - 1; i >= 0; i--)
                    {
                        if (dalGraphScenarioList[i].CorpScenarioId == GraphManager.ActiveScenario)
                        {
                            if (dalGraphScenarioList[i].IsBaseCaseProjection != 0)
                            {
                                dalGraphScenarioList.RemoveAt(i);
                            }
                        }
                    }
                }

                // Rows are kept or dropped in this order: deleted rows are skipped, the cap is
                // checked, projection rows of other scenarios are skipped, the active scenario's
                // plain row is skipped, projection rows become a "Base" row, and any other row is
                // kept only if the tree knows its scenario and qualifier.
                for (var count = 0; count < dalGraphScenarioList.Count; count++)
                {
                    // deleted records for this scenario/qualifier, skip it
                    if (dalGraphScenarioList[count].Status == RecordStatus.Delete)
                    {
                        continue;
                    }

                    // We're limited to 5 grids as we need two character sets
                    if (_scenarioList.Count >= 5)
                    {
                        break;
                    }

                    // Skip normal scenario-less record and base case projection
                    if (dalGraphScenarioList[count].CorpScenarioId != GraphManager.ActiveScenario && dalGraphScenarioList[count].IsBaseCaseProjection != 0)
                    {
                        continue;
                    }

                    // Skip normal scenario-less record... but keep base case projection
                    if (dalGraphScenarioList[count].CorpScenarioId == GraphManager.ActiveScenario 
                        && dalGraphScenarioList[count].CorpQualifierId == hasDataQualifier 
                        && dalGraphScenarioList[count].IsBaseCaseProjection == 0)
                    {
                        continue;
                    }

                    // Set base case projection
                    if (dalGraphScenarioList[count].IsBaseCaseProjection != 0)
                    {
                        var row = dalGraphScenarioList[count];

                        // If it's not already a base case projection row, set it to one
                        if (row.IsBaseCaseProjection != 1 || row.CorpQualifierId != 0 || row.CorpScenarioId != GraphManager.ActiveScenario)
                        {
                            row.IsBaseCaseProjection = 1;
                            row.CorpQualifierId = 0;
                            row.CorpScenarioId = GraphManager.ActiveScenario;

                            if (row.Status != RecordStatus.Insert)
                            {
                                row.Status = RecordStatus.Change;
                            }

                            // The row was read out as a copy, so it is written back into the list
                            // to keep the normalized values.
                            dalGraphScenarioList[count] = row;
                        }

                        // Both qualifier fields use the "Base" label, while the scenario name and
                        // abbreviation come from the stored row, with placeholders if they are
                        // empty.
                        var baseCaseProjectionRow = new ScenarioInfoStruct
                        {
                            primaryKeyValue = dalGraphScenarioList[count].GraphScenarioId,
                            corpScenarioId = GraphManager.ActiveScenario,
                            corpQualifierId = 0,
                            qualifierName = (Graphics.Properties.Resources.EndLabel_Base),
                            qualifierAbbr = (Graphics.Properties.Resources.EndLabel_Base),
                            scenarioName = dalGraphScenarioList[count].Label,
                            scenarioAbbr = dalGraphScenarioList[count].Abbr
                        };

                        if (string.IsNullOrEmpty(baseCaseProjectionRow.scenarioName))
                        {
                            baseCaseProjectionRow.scenarioName = Graphics.Properties.Resources.UnknownScenario;
                        }

                        if (string.IsNullOrEmpty(baseCaseProjectionRow.scenarioAbbr))
                        {
                            baseCaseProjectionRow.scenarioAbbr = Graphics.Properties.Resources.UnknownScenarioOrQualiferAbreviation;
                        }

                        baseCaseProjectionRow.isBaseCaseProjectionOnIncremental = true;
                        baseCaseProjectionRow.isInteractive = false;

                        _scenarioList.Add(baseCaseProjectionRow);
                        qualifier = null;
                        continue;
                    }

                    // Rows whose scenario and qualifier are not in the tree are dropped without
                    // any message.
                    if (!CaseData.ScenarioTreeList.FindQualifier(CaseData.CaseId, dalGraphScenarioList[count].CorpScenarioId, dalGraphScenarioList[count].CorpQualifierId, out qualifier))
                    {
                        continue;
                    }

                    qualifier = null;
                    _ = CopyDalScenarios(count, ref dalGraphScenarioList);
                }
            }
            // this will always be as "Current" scenario/qualifier
            CreateInteractiveRecord(ref interactiveRow, caseDataModel, hasDataQualifier);

            // Add the "end" row now...
            _scenarioList.Add(interactiveRow);

            return true;
        }

        /// <summary>
        /// Fills the end row with primary key 0, the case model's active scenario when one is given
        /// (otherwise GraphManager's) and qualifier hasDataQualifier. Names start as placeholders
        /// and are replaced only by non-empty names from the tree. If the scenario is not found,
        /// the scenario name stays empty and the abbreviation keeps the default end label.
        /// </summary>
        private void CreateInteractiveRecord(ref ScenarioInfoStruct scenarioInfoStruct, GraphsCaseDataModel caseDataModel, int hasDataQualifier )
        {
                    scenarioInfoStruct.primaryKeyValue = 0;
                    scenarioInfoStruct.corpScenarioId = caseDataModel == null ? GraphManager.ActiveScenario : caseDataModel.ActiveScenario.CorpScenarioId;
                    scenarioInfoStruct.isBaseCaseProjectionOnIncremental = false;
                    scenarioInfoStruct.isInteractive = true;
                    scenarioInfoStruct.scenarioAbbr = Graphics.Properties.Resources.EndLabel_Default;
                    scenarioInfoStruct.scenarioName = String.Empty;
                    scenarioInfoStruct.corpQualifierId = hasDataQualifier;
                    scenarioInfoStruct.qualifierName = Graphics.Properties.Resources.UnknownQualifier;
                    scenarioInfoStruct.qualifierAbbr = Graphics.Properties.Resources.UnknownScenarioOrQualiferAbreviation;

                    if (CaseData.ScenarioTreeList.FindScenario(scenarioInfoStruct.corpScenarioId, out ScenarioTreeCl scenario))
                    {
                        if (!string.IsNullOrEmpty(scenario.ScenarioName))
                        {
                            scenarioInfoStruct.scenarioName = scenario.ScenarioName;
                        }

                        if (!string.IsNullOrEmpty(scenario.ScenarioAbbr))
                        {
                            scenarioInfoStruct.scenarioAbbr = scenario.ScenarioAbbr;
                        }
                    }

                    if (CaseData.ScenarioTreeList.FindQualifier(CaseData.CaseId,scenarioInfoStruct.corpScenarioId, hasDataQualifier, out QualifierTreeCl qual))
                    {
                        if (!string.IsNullOrEmpty(qual.QualifierName))
                        {
                            scenarioInfoStruct.qualifierName = qual.QualifierName;
                        }

                        if (!string.IsNullOrEmpty(qual.QualifierAbbr))
                        {
                            scenarioInfoStruct.qualifierAbbr = qual.QualifierAbbr;
                        }
                    }
        }

        /// <summary>
        /// Copies stored row i into a display row, putting placeholder resources in place of any
        /// empty name or abbreviation, and adds it to _scenarioList.
        /// </summary>
        private bool CopyDalScenarios(int i, ref List<GraphScenarioStruc> dalGraphScenarioList)
        {
            const int addToList = 1;
            ScenarioInfoStruct scenarioInfoStruct = default;

            scenarioInfoStruct.primaryKeyValue = dalGraphScenarioList[i].GraphScenarioId;
            scenarioInfoStruct.corpScenarioId = dalGraphScenarioList[i].CorpScenarioId;
            scenarioInfoStruct.corpQualifierId = dalGraphScenarioList[i].CorpQualifierId;
            scenarioInfoStruct.qualifierName = dalGraphScenarioList[i].QualifierLabel;
            scenarioInfoStruct.qualifierAbbr = dalGraphScenarioList[i].QualifierAbbr;
            scenarioInfoStruct.scenarioName = dalGraphScenarioList[i].Label;
            scenarioInfoStruct.scenarioAbbr = dalGraphScenarioList[i].Abbr;

            if (string.IsNullOrEmpty(scenarioInfoStruct.scenarioName))
            {
                scenarioInfoStruct.scenarioName = Graphics.Properties.Resources.UnknownScenario;
            }

            if (string.IsNullOrEmpty(scenarioInfoStruct.scenarioAbbr))
            {
                scenarioInfoStruct.scenarioAbbr = Graphics.Properties.Resources.UnknownScenarioOrQualiferAbreviation;
            }

            if (string.IsNullOrEmpty(scenarioInfoStruct.qualifierAbbr))
            {
                scenarioInfoStruct.qualifierAbbr = Graphics.Properties.Resources.UnknownScenarioOrQualiferAbreviation;
            }

            if (string.IsNullOrEmpty(scenarioInfoStruct.qualifierName))
            {
                scenarioInfoStruct.qualifierName = Graphics.Properties.Resources.UnknownQualifier;
            }

            // The display flag is set only when the stored flag is exactly 1, not for any other
            // non-zero value.
            scenarioInfoStruct.isBaseCaseProjectionOnIncremental = dalGraphScenarioList[i].IsBaseCaseProjection == 1;
            scenarioInfoStruct.isInteractive = false;

            if (addToList == 1)
            {
                _scenarioList.Add(scenarioInfoStruct);
            }

            return addToList == 1;
        }

        /// <summary>
        /// Set once by the constructor, and every lookup in this class goes through it.
        /// </summary>
        public GraphsCaseDataModel CaseData { get; }
        /// <summary>
        /// Returns a copy of the struct, so changes made to the returned value do not reach this
        /// model.
        /// </summary>
        public GraphStruc GraphDefinitionData => _graphDefinitionData;
        /// <summary>
        /// Comes from the stored record when LoadGraphData finds one, otherwise from the requested
        /// id.
        /// </summary>
        public int GraphId { get; private set; }

        // Gets title and subtitle (if any)
        // The DAL protects against returning a null list, but will return the list it creates if
        // it can't find the list in the case.
        public GraphTitleStruc? GetGraphTitles()
        {
            return CaseData.GetGraphTitles(GraphId);
        }

        /// <summary>
        /// Replaces the first entry whose GraphId matches the titles, keeping whatever Status the
        /// caller set on them. With no match, the titles are marked Insert and appended. A null
        /// list means nothing is stored. The match uses titles.GraphId, not this model's GraphId.
        /// </summary>
        public void SaveGraphTitles(GraphTitleStruc titles)
        {
            var list = CaseData.GetGraphTitlesList(GraphId);
            if (list != null)
            {
                for (var i = 0; i < list.Count; i++)
                {
                    if (list[i].GraphId == titles.GraphId)
                    {
                        list[i] = titles;
                        return;
                    }
                }

                titles.Status = RecordStatus.Insert;
                list.Add(titles);
            }
        }

        // Gets notes list for this graph (if any)
        public List<GraphCommentStruc> GetGraphAnnotations()
        {
            return CaseData.GetGraphAnnotations(GraphId);
        }

        /// <summary>
        /// An existing note is matched on both this GraphId and its NoteId and replaced by the
        /// note's stored form. An unsaved note stays Insert, and any other becomes Change.
        /// Otherwise a new note is added with the first unused negative id. Failures are logged,
        /// not thrown.
        /// </summary>
        public void SaveGraphAnnotation(AnnotationData data)
        {
            // does note already exist, modify it?
            try
            {
                var comments = CaseData.GetDalGraphComments();

                if (comments == null)
                {
                    LogCl.Instance.DbgError(LogSubsysEnum.Graphics, $"{nameof(GraphDataModel)}.{nameof(SaveGraphAnnotation)}",
                        "CurrentCaseClass.GraphCommentsList is null and should not be.");
                    return;
                }

                var saved = false;
                // A note with no NoteId, or an empty comment list, goes straight to the add branch
                // below.
                if (comments.Any() && data.NoteId.HasValue)
                {
                    for (var i = 0; i < comments.Count; i++)
                    {
                        if (comments[i].GraphId != GraphId) continue;
                        if (comments[i].GraphCommentId != data.NoteId.Value) continue;
                        
                        var graphComment = data.GetDalData();
                        graphComment.Status = comments[i].Status == RecordStatus.Insert ? RecordStatus.Insert : RecordStatus.Change;
                        comments[i] = graphComment;
                        comments.ListDirty = true;
                        saved = true;
                        break;
                    }
                }

                // otherwise, no existing match-- add a new one
                if (!saved)
                {
                    var newId = -1;
                    // Counts down from -1 past ids already used by any comment in the list,
                    // whatever graph it belongs to. For example, existing ids -1 and -2 give -3.
                    while (comments.Any(c => c.GraphCommentId == newId))
                    {
                        newId--;
                    }

                    // The new id is written back into the caller's data so that later saves of the
                    // same note take the replace branch.
                    data.NoteId = newId;
                    var dalData = data.GetDalData();
                    dalData.GraphCommentId = newId;
                    dalData.GraphId = GraphId;
                    dalData.Status = RecordStatus.Insert;
                    dalData.CaseId = CaseData.CaseId;
                    comments.Add(dalData);
                    comments.ListDirty = true;
                }
            }
            catch (Exception ex)
            {
                GraphManager.LogError(ex);
            }
        }

        /// <summary>
        /// Marks the first matching note of this graph as Delete and leaves it in the list,
        /// returning true. It returns false when no note matches or when an exception is caught and
        /// logged, which includes a null comment list.
        /// </summary>
        public bool DeleteGraphAnnotation(int noteId)
        {
            try
            {
                var comments = CaseData.GetDalGraphComments();

                for (var i = 0; i < comments.Count; i++)
                {
                    // The entry is read out as a copy, so the changed status is written back at
                    // the same index.
                    var comment = comments[i];
                    if (comments[i].GraphId != GraphId) continue;
                    if (comments[i].GraphCommentId != noteId) continue;

                    comment.Status = RecordStatus.Delete;
                    comments[i] = comment;
                    comments.ListDirty = true;
                    return true;
                }
            }
            catch (Exception ex)
            {
                GraphManager.LogError(ex);
            }

            return false;
        }

        // Gets linked data list for this graph (if any)
        public List<LinkedDataStruc> GetLinkedData()
        {
            return CaseData.GetLinkedData(GraphId);
        }

        /// <summary>
        /// Only the current case is written. The local record replaces the case's entry with the
        /// same GraphId, a clean record becomes Change, and the list is flagged dirty. BiggieOn is
        /// stored as false and the local value is restored in finally, even when the write throws.
        /// If no entry has this GraphId, nothing is stored.
        /// </summary>
        public void SaveGraphDefinitionData(bool makeCurrentCaseDirty = false)
        {
            var biggie = _graphDefinitionData.BiggieOn;

            try
            {
                // We don't want to save the Biggie state
                // in the database array
                _graphDefinitionData.BiggieOn = false;

                if (CaseData.IsCurrentCase)
                {
                    var index = CaseData.Graphs.FindIndex(x => x.GraphId == GraphId);
                    if (index >= 0)
                    {
                        if (_graphDefinitionData.Status == RecordStatus.Clean)
                        {
                            _graphDefinitionData.Status = RecordStatus.Change;
                        }

                        CaseData.Graphs.ListDirty = true;
                        // The order already in the case list overrides the local GraphOrder, so an
                        // order set through the property is not carried by this save.
                        _graphDefinitionData.GraphOrder = CaseData.Graphs[index].GraphOrder;
                        CaseData.Graphs[index] = _graphDefinitionData;

                        if (makeCurrentCaseDirty)
                        {
                            // Only marks GraphManager dirty when the caller asks, so a routine
                            // save does not flag the whole case.
                            GraphManager.IsDirty = true;
                        }
                    }
                }
            }
            finally
            {
                _graphDefinitionData.BiggieOn = biggie;
            }
        }

        /// <summary>
        /// Each definition setter below follows one pattern: it writes only when the value differs,
        /// then moves a Clean record to Change and leaves Insert or Delete as they are. For this
        /// flag, the stored copy still gets false from SaveGraphDefinitionData.
        /// </summary>
        public bool FitToWindow
        {
            get => _graphDefinitionData.BiggieOn;
            set
            {
                if (_graphDefinitionData.BiggieOn != value)
                {
                    _graphDefinitionData.BiggieOn = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        /// <summary>
        /// SaveGraphDefinitionData replaces this value with the order held in the case list.
        /// </summary>
        public int GraphOrder
        {
            get => _graphDefinitionData.GraphOrder;
            set
            {
                if (_graphDefinitionData.GraphOrder != value)
                {
                    _graphDefinitionData.GraphOrder = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        /// <summary>
        /// A template id of 0 means no template is applied.
        /// </summary>
        public bool IsTemplateApplied => _graphDefinitionData.GraphTemplateId != 0;

        public int GraphTemplateId
        {
            get => _graphDefinitionData.GraphTemplateId;
            set
            {
                if (_graphDefinitionData.GraphTemplateId != value)
                {
                    _graphDefinitionData.GraphTemplateId = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        public Guid TemplateVersion
        {
            get => _graphDefinitionData.TemplateVersion;
            set
            {
                if (_graphDefinitionData.TemplateVersion != value)
                {
                    _graphDefinitionData.TemplateVersion = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        public string Label
        {
            get => _graphDefinitionData.Label;
            set
            {
                if (_graphDefinitionData.Label != value)
                {
                    _graphDefinitionData.Label = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        public byte NumLogCycles
        {
            get => _graphDefinitionData.NumLogCycles;
            set
            {
                if (_graphDefinitionData.NumLogCycles != value)
                {
                    _graphDefinitionData.NumLogCycles = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }
        public int GraphBitMapId
        {
            get => _graphDefinitionData.GraphBitMapId;
            set
            {
                if (_graphDefinitionData.GraphBitMapId != value)
                {
                    _graphDefinitionData.GraphBitMapId = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        public Color GraphStartColor
        {
            get => _graphDefinitionData.GraphStartColor;
            set
            {
                if (_graphDefinitionData.GraphStartColor != value)
                {
                    _graphDefinitionData.GraphStartColor = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        public Color GraphEndColor
        {
            get => _graphDefinitionData.GraphEndColor;
            set
            {
                if (_graphDefinitionData.GraphEndColor != value)
                {
                    _graphDefinitionData.GraphEndColor = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        public Color GridColor
        {
            get => _graphDefinitionData.GridColor;
            set
            {
                if (_graphDefinitionData.GridColor != value)
                {
                    _graphDefinitionData.GridColor = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        /// <summary>
        /// Doubles are compared through Utils.NumberNotEquals instead of !=, so the record is
        /// marked changed only when that helper reports a difference.
        /// </summary>
        public double GraphOpacity
        {
            get => _graphDefinitionData.GraphOpacity;
            set
            {
                if (Utils.NumberNotEquals(_graphDefinitionData.GraphOpacity, value))
                {
                    _graphDefinitionData.GraphOpacity = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        public int GraphAlign
        {
            get => _graphDefinitionData.GraphAlign;
            set
            {
                if (_graphDefinitionData.GraphAlign != value)
                {
                    _graphDefinitionData.GraphAlign = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }
        /// <summary>
        /// The enum is cast to a byte before comparing and storing, so the definition holds only
        /// that byte.
        /// </summary>
        public SymbolPointSizeEnum SymbolPointSize
        {
            get => (SymbolPointSizeEnum)_graphDefinitionData.PointSize;
            set
            {
                var onlyPointSize = (byte)value;
                if (_graphDefinitionData.PointSize != onlyPointSize)
                {
                    _graphDefinitionData.PointSize = onlyPointSize;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        /// <summary>
        /// Backed by ComVsize, while the print size below is backed by ComPsize.
        /// </summary>
        public int AnnotationFontSize
        {
            get => _graphDefinitionData.ComVsize;
            set
            {
                if (_graphDefinitionData.ComVsize != value)
                {
                    _graphDefinitionData.ComVsize = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        public int AnnotationPrintFontSize
        {
            get => _graphDefinitionData.ComPsize;
            set
            {
                if (_graphDefinitionData.ComPsize != value)
                {
                    _graphDefinitionData.ComPsize = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        /// <summary>
        /// Read-only. Any stored value other than rateCum or spaghettiPlot, including unknown ones,
        /// is reported as rateTime.
        /// </summary>
        public GraphStyleEnum GraphStyle
        {
            get
            {
                return _graphDefinitionData.GraphStyle switch
                {
                    (int)GraphStyleEnum.rateCum => GraphStyleEnum.rateCum,
                    (int)GraphStyleEnum.spaghettiPlot => GraphStyleEnum.spaghettiPlot,
                    _ => GraphStyleEnum.rateTime
                };
            }
        }


        /// <summary>
        /// Unknown stored values read back as cartesian. The setter stores the enum's integer
        /// value.
        /// </summary>
        public GraphTypeEnum GraphType
        {
            get
            {
                return _graphDefinitionData.GraphType switch
                {
                    (int)GraphTypeEnum.loglog => GraphTypeEnum.loglog,
                    (int)GraphTypeEnum.semilog => GraphTypeEnum.semilog,
                    (int)GraphTypeEnum.cartLog => GraphTypeEnum.cartLog,
                    _ => GraphTypeEnum.cartesian
                };
            }

            set
            {
                var intValue = (int)value;
                if (_graphDefinitionData.GraphType != intValue)
                {
                    _graphDefinitionData.GraphType = intValue;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        /// <summary>
        /// True for cartesian and semilog, so loglog and cartLog have a logarithmic X axis.
        /// </summary>
        public bool IsXAxisLinear()
        {
            return GraphType == GraphTypeEnum.cartesian || GraphType == GraphTypeEnum.semilog;
        }

        /// <summary>
        /// True for semilog and loglog, so cartesian and cartLog have a linear Y axis.
        /// </summary>
        public bool IsYAxisLog()
        {
            return GraphType == GraphTypeEnum.semilog || GraphType == GraphTypeEnum.loglog;
        }



        public byte BaseUnit
        {
            get => _graphDefinitionData.BaseUnit;
            set
            {
                if (_graphDefinitionData.BaseUnit != value)
                {
                    _graphDefinitionData.BaseUnit = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }


        public int DailyVolumeIndex
        {
            get => _graphDefinitionData.DailyVolumeIndex;
            set
            {
                if (_graphDefinitionData.DailyVolumeIndex != value)
                {
                    _graphDefinitionData.DailyVolumeIndex = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        public int RCXProd
        {
            get => _graphDefinitionData.RCXProd;
            set
            {
                if (_graphDefinitionData.RCXProd != value)
                {
                    _graphDefinitionData.RCXProd = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }
        public double RCXMin
        {
            get => _graphDefinitionData.RCXMin;
            set
            {
                if (Utils.NumberNotEquals(_graphDefinitionData.RCXMin, value))
                {
                    _graphDefinitionData.RCXMin = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }
        public double RCXMax
        {
            get => _graphDefinitionData.RCXMax;
            set
            {
                if (Utils.NumberNotEquals(_graphDefinitionData.RCXMax, value))
                {
                    _graphDefinitionData.RCXMax = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }
        /// <summary>
        /// A negative stored count reads as GraphConst.DefaultGraphNumberYears. The setter compares
        /// against the raw stored value, so setting the default over a stored -1 still writes it
        /// and marks a change.
        /// </summary>
        public int RTNumberYears
        {
            get => _graphDefinitionData.RTNumberYears >= 0
                ? _graphDefinitionData.RTNumberYears
                : GraphConst.DefaultGraphNumberYears;
            set
            {
                if (_graphDefinitionData.RTNumberYears != value)
                {
                    _graphDefinitionData.RTNumberYears = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }
        public int RTStartYear
        {
            get => _graphDefinitionData.RTStartYear;
            set
            {
                if (_graphDefinitionData.RTStartYear != value)
                {
                    _graphDefinitionData.RTStartYear = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        /// <summary>
        /// These three values live only in this object and are never written into the definition
        /// record.
        /// </summary>
        public int BiggieStartYear { get; set; }
        public int BiggieNumberYears { get; set; }
        public int BiggieLogCycles { get; set; }

        /// <summary>
        /// Two ways to get the start: month-offset axes use the major phase product's earliest
        /// history date, then its earliest projection date, then the case start. Otherwise the
        /// result is 1 January of RTStartYear, first deriving that year from start/end rules when
        /// it is below 1800. On any failure it returns false and leaves startDate at the user's
        /// default date.
        /// </summary>
        public bool GetGraphStartDate(out DateTime startDate)
        {
            startDate = CurrentUser.DefaultDate;

            if (RtAxisStyle == RTXAxisStyleEnum.MonthsOfs 
                || RtAxisStyle == RTXAxisStyleEnum.MonthsOfs
                || RtAxisStyle == RTXAxisStyleEnum.MonthsOfs)
            {
                // Uses the active graph's major phase product, or, with no active graph, the
                // ribbon product for the major phase id. Without either, no date can be found.
                var majorPhaseProdModel = GraphManager.ActiveGraph != null ? GraphManager.ActiveGraph.MajorPhaseProduct : GraphManager.CurrentCaseData.GetRibbonProduct(GraphManager.MajorPhaseProductId);
                if (majorPhaseProdModel == null)
                {
                    return false;
                }

                if (!GraphManager.GetProdDates(GraphManager.CurrentCaseData, majorPhaseProdModel.ScenarioId, 0, majorPhaseProdModel.ProductId, false, out var dates))
                {
                    return false;
                }

                if (dates.minHistDate.DateIsValid())
                {
                    startDate = dates.minHistDate;
                }
                else if (dates.minProjDate.DateIsValid())
                {
                    startDate = dates.minProjDate;
                }
                else
                {
                    startDate = GraphManager.CurrentCaseData.StartDate;
                }

                if (!XAxisLimitsViewModel.Instance.XAxisIsLinear)
                {
                    var offsetVal = XAxisLimitsViewModel.Instance.LogOffsetSelectedValue;
                    // On a logarithmic X axis the start moves forward by 10 to the power of the
                    // offset, in days. For example, an offset of 2 adds 100 days, and 0 adds 1
                    // day.
                    startDate = startDate.AddDays(Math.Pow(10, offsetVal));
                }

                return true;
            }

            // Years below 1800 mean the start is unset, matching the 1799 written by the
            // cumulative update and the 1799 limit checked in UpdateGraphStartEnd.
            if (RTStartYear < 1800)
            {
                var graph = GraphManager.Graphs.FirstOrDefault(g => g.GraphId == GraphId);
                if (graph == null)
                {
                    return false;
                }

                // Evaluates the matching GraphManager graph's start/end rules, which set
                // RTStartYear when they yield a usable year range.
                if (!UpdateGraphStartEnd(graph.GraphStartEndData))
                {
                    return false;
                }
            }

            try
            {
                // Years outside the range DateTime allows throw here, which leads to false, with
                // startDate still holding the default set at the top.
                startDate = new DateTime(RTStartYear, 1, 1);
                return true;
            }
            catch
            {
                //if there is an error, just return unix 0 date
                return false;
            }
        }

        /// <summary>
        /// The end is 31 December of the start year plus RTNumberYears. For example, a start in
        /// 2020 with 5 years gives 31 December 2025. It fails when there is no start date, when the
        /// stored count is zero, or when the sum reaches DateTime's largest year.
        /// </summary>
        public bool GetGraphEndDate(out DateTime endDate)
        {
            endDate = CurrentUser.DefaultDate;
            if (GetGraphStartDate(out var startDate) && RTNumberYears > 0)
            {
                // The year check comes before construction, so an oversized sum returns false
                // instead of throwing.
                if (startDate.Year + RTNumberYears >= DateTime.MaxValue.Year)
                {
                    return false;
                }
                endDate = new DateTime(startDate.Year + RTNumberYears, 12, 31);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same rule as GetGraphEndDate, but it also hands back the start date. On failure,
        /// startDate is whatever GetGraphStartDate left in it.
        /// </summary>
        public bool GetGraphStartEndDates(out DateTime startDate, out DateTime endDate)
        {
            endDate = CurrentUser.DefaultDate;
            if (GetGraphStartDate(out startDate) && RTNumberYears > 0)
            {
                if (startDate.Year + RTNumberYears >= DateTime.MaxValue.Year)
                {
                    return false;
                }

                endDate = new DateTime(startDate.Year + RTNumberYears, 12, 31);
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Read-only view of the stored flag, with no setter.
        /// </summary>
        public bool IsIpPlot => _graphDefinitionData.IsIpPlot;

        public RTXAxisStyleEnum RtAxisStyle
        {
            get => _graphDefinitionData.RtAxisStyle;
            set
            {
                if (_graphDefinitionData.RtAxisStyle != value)
                {
                    _graphDefinitionData.RtAxisStyle = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        public int XLogCycles
        {
            get => _graphDefinitionData.XLogCycles;
            set
            {
                if (_graphDefinitionData.XLogCycles != value)
                {
                    _graphDefinitionData.XLogCycles = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        public bool ShowIncrRecomp
        {
            get => _graphDefinitionData.ShowIncrRecomp;
            set
            {
                if (_graphDefinitionData.ShowIncrRecomp != value)
                {
                    _graphDefinitionData.ShowIncrRecomp = value;
                    if (_graphDefinitionData.Status == RecordStatus.Clean)
                    {
                        _graphDefinitionData.Status = RecordStatus.Change;
                    }
                }
            }
        }

        /// <summary>
        /// The list is created on first access with capacity 10 and kept inside the local
        /// definition, so the next SaveGraphDefinitionData carries it into the case.
        /// </summary>
        public phdBaseListCl<GraphStartEndStruc> GraphStartEndList
        {
            get
            {
                if (_graphDefinitionData.GraphStartEndList == null)
                {
                    _graphDefinitionData.GraphStartEndList = new phdBaseListCl<GraphStartEndStruc>(10);
                }

                return _graphDefinitionData.GraphStartEndList;
            }
        }

        /// <summary>
        /// Returns the loaded collection when it has items. A graph with no products is reloaded
        /// from the case on every call.
        /// </summary>
        public ObservableCollection<GraphProductViewModel> GetGraphProducts()
        {
            if (GraphProducts.Any())
            {
                return GraphProducts;
            }

            return LoadGraphProducts();
        }

        /// <summary>
        /// Rebuilds the collection from the case's product rows. It skips rows with a negative
        /// product id, repairs out-of-range values, clears LockMajEUR on the major phase product
        /// and adds the results sorted by ProductOrder. If reading fails partway, the error is
        /// logged and the view models built so far are still added.
        /// </summary>
        public ObservableCollection<GraphProductViewModel> LoadGraphProducts()
        {
            GraphProducts.Clear();
            List<GraphProductData> dalGraphProductList = null;
            var graphProdsDbList = new List<GraphProductViewModel>();

            try
            {
                dalGraphProductList = CaseData.GetGraphProductsList(GraphId);
                if (dalGraphProductList != null)
                {
                    // The loop assigns members of the iteration variable, so GraphProductData is a
                    // reference type. The repairs below therefore change the objects held in
                    // dalGraphProductList, and only the list itself is copied.
                    foreach (var dbProduct in dalGraphProductList.ToList())   //ToList() to Copy because we modify the values
                    {
                        if (dbProduct.CorpProductId < 0)
                        {
                            continue;    // skip unselected channel boxes in this datarow
                        }

                        // Accepted range is -4 to 4 inclusive. For example, a stored 7 becomes
                        // GlobalConst.AUTOSCALE_UNITS, while -4 stays as it is.
                        if (dbProduct.AutoScale < -4 || dbProduct.AutoScale > 4)
                        {
                            dbProduct.AutoScale = GlobalConst.AUTOSCALE_UNITS;
                        }

                        if (dbProduct.CorpStreamId == 0 && dbProduct.CorpStreamCategoryId == -1)
                        {
                            // We need a default value to avoid problems when the case book is loaded up
                            dbProduct.CorpStreamCategoryId = 0;
                        }

                        var product = new GraphProductViewModel(dbProduct, CaseData.GetForecastProduct(dbProduct.CorpProductId), this);
                        // The lock flag is dropped for the case's major phase product even when it
                        // was stored as set.
                        if (product.LockMajEUR && product.ProductId == CaseData.MajorPhaseId)
                        {
                            product.LockMajEUR = false;
                        }
                        graphProdsDbList.Add(product);
                    }
                }
            }
            catch (Exception ex)
            {
                GraphManager.LogError(ex);
            }

            //place the products in order specified in DB
            graphProdsDbList = graphProdsDbList.OrderBy(p => p.ProductOrder).ToList();

            foreach (var vm in graphProdsDbList)
            {
                GraphProducts.Add(vm);
            }

            return GraphProducts;
        }

        /// <summary>
        /// Only the current case is written. The product is looked up in the list for its own
        /// GraphId, and if present it is marked Change (an unsaved Insert stays Insert) and put
        /// back. A product not in the list is ignored.
        /// </summary>
        public void SaveGraphProductData(GraphProductData product)
        {
            if (CaseData.IsCurrentCase == false)
            {
                return;
            }

            try
            {
                var dalGraphProductList = CaseData.GetGraphProductsList(product.GraphId);
                if (dalGraphProductList != null)
                {
                    var index = dalGraphProductList.IndexOf(product);
                    if (index >= 0)
                    {
                        if (product.Status != RecordStatus.Insert)
                        {
                            product.Status = RecordStatus.Change;
                        }

                        dalGraphProductList[index] = product;
                    }
                }
            }
            catch (Exception ex)
            {
                GraphManager.LogError(ex);
            }
        }

        /// <summary>
        /// Hands the product to the current case class's partial save, and does nothing when that
        /// class is not available.
        /// </summary>
        public void SavePartialGraphProductData(GraphProductData product)
        {
            if (CaseData.IsCurrentCase == false)
            {
                return;
            }

            try
            {
                var cc = CaseData.GetCurrentCaseClassData();
                cc?.Graph.savePartialProduct(ref product);
            }
            catch (Exception ex)
            {
                GraphManager.LogError(ex);
            }
        }

        /// <summary>
        /// A product already in its graph's list is replaced and marked Change. Otherwise it is
        /// marked Insert and appended. Non-current cases and a null list are left untouched.
        /// </summary>
        public void AddGraphProductData(GraphProductData product)
        {
            if (!CaseData.IsCurrentCase)
            {
                return;
            }

            try
            {
                var graphId = product.GraphId;

                var dalGraphProductList = CaseData.GetGraphProductsList(graphId);
                if (dalGraphProductList != null)
                {
                    var index = dalGraphProductList.IndexOf(product);
                    if (index >= 0)
                    {
                        product.Status = RecordStatus.Change;
                        dalGraphProductList[index] = product;
                    }
                    else
                    {
                        product.Status = RecordStatus.Insert;
                        dalGraphProductList.Add(product);
                    }
                }
            }
            catch (Exception ex)
            {
                GraphManager.LogError(ex);
            }
        }

        /// <summary>
        /// The Delete status is set on the caller's object and the entry is then taken out of the
        /// list, so the list no longer holds that record afterwards.
        /// </summary>
        public void RemoveGraphProductData(GraphProductData product)
        {
            if (!CaseData.IsCurrentCase)
            {
                return;
            }

            try
            {
                var graphId = product.GraphId;

                var dalGraphProductList = CaseData.GetGraphProductsList(graphId);
                if (dalGraphProductList != null)
                {
                    var index = dalGraphProductList.IndexOf(product);
                    if (index >= 0)
                    {
                        product.Status = RecordStatus.Delete;
                        dalGraphProductList.RemoveAt(index);
                    }
                }
            }
            catch (Exception ex)
            {
                GraphManager.LogError(ex);
            }
        }

        //this function calls either months or cumX start/end updates, based on the graph's mode
        public bool UpdateGraphStartEnd(GraphStartEndCls graphStartEndData)
        {
            if (graphStartEndData == null)
            {
                return false;
            }

            var buildGraphData = new BuildGraphOptions();

            //reset the start/end points of graph scenarios in the startend list.
            graphStartEndData.ValidateStartEndRules();

            //applies rules in startEndList and puts the result in startEndDataModel, for appropriate series override.
            graphStartEndData.EvaluateRules(buildGraphData);

            //store the data from startEndDataModel to the current graph save option
            UpdateGraphStartEnd(buildGraphData);

            //everything has been managed, routine ends here.
            if (GraphStyle == GraphStyleEnum.rateCum)
            {
                // For example, min 0 and max -999 fail, while min 10 and max 500 succeed.
                return RCXMax > RCXMin && Utils.NumberNotEquals(RCXMax, -999.0);
            }

            return RTStartYear > 1799;
        }

        /// <summary>
        /// Sends the evaluated limits to the cumulative or the year fields, depending on the style.
        /// The partial save runs only when that update reports the value was previously unset and
        /// the new limits are valid. So the setters always change the local record, but only a
        /// first assignment is pushed through savePartialGraph.
        /// </summary>
        public void UpdateGraphStartEnd(BuildGraphOptions buildGraphOptions)
        {
            var startEndDataHasYears = false;

            if (GraphStyle == GraphStyleEnum.rateCum)
            {
                // Valid here means the new RCXMax is above the new RCXMin.
                startEndDataHasYears = UpdateGraphStartEndCumX(buildGraphOptions.RCMinX, buildGraphOptions.RCMaxX) && _graphDefinitionData.RCXMax > _graphDefinitionData.RCXMin;
            }
            else
            {
                // Valid here means the new start year is 1800 or later and the year count is
                // positive.
                startEndDataHasYears = UpdateGraphStartEnd(buildGraphOptions.RTStartYear,
                    buildGraphOptions.RTNumberOfYears) && _graphDefinitionData.RTStartYear > 1799 && _graphDefinitionData.RTNumberYears > 0;
            }

            if (startEndDataHasYears)
            {
                try
                {
                    // The local definition is passed by reference, so the partial save works on
                    // this model's own record, and a failure is logged instead of thrown.
                    CurrentGraphClass.CurrentGraphClassInstance.savePartialGraph(ref _graphDefinitionData);
                }
                catch (Exception ex)
                {
                    LogCl.Instance.DbgError(LogSubsysEnum.Graphics, $"{nameof(GraphDataModel)}.{nameof(UpdateGraphStartEnd)}",
                      "savePartialGraph failed: " + ex);
                }
            }
        }

        /// <summary>
        /// set the graph start year and end year.
        /// </summary>
        ///
        /// this also resets the RCX min and max values to defaults (RCXMin = 0,RCXMax = -999); a cumversus graph is left unchanged.
        /// <param name="startYear">new value for graph start</param>
        /// <param name="numberOfYears">new value for number of years for graph</param>
        /// <returns>True if this graph previously had no valid start year</returns>
        public bool UpdateGraphStartEnd(int startYear, int numberOfYears)
        {
            // Rate-versus-cumulative graphs keep their settings, and false is returned.
            if (GraphStyle == GraphStyleEnum.rateCum)
            {
                return false;
            }

            // For example, with RTStartYear at 1799, setting 2010 and 10 years returns true, and a
            // second call returns false.
            var retVal = RTStartYear <= 1799;

            RTStartYear = startYear;
            RTNumberYears = numberOfYears;
            RCXMin = 0;
            RCXMax = -999.0;

            return retVal;
        }

        /// <summary>
        /// set the end rate max and min
        /// </summary>
        ///
        /// if this graph is not a cumversus graph, then this function won't have any effect.
        /// <param name="minCumX"> the value to set the Rate of X (RCXMin) to </param>
        /// <param name="maxCumX"> the value to set the Rate of X (RCXMax) to </param>
        /// <returns>True if this is a cum vs. graph whose RCXMax was previously unset</returns>

        public bool UpdateGraphStartEndCumX(double minCumX, double maxCumX)
        {
            // Any other style is left unchanged, and false is returned.
            if (GraphStyle != GraphStyleEnum.rateCum)
            {
                return false;
            }

            //Is RCXMax -999? if so returned value should be true
            var retVal = Utils.NumberEquals(RCXMax, -999);

            RCXMin = minCumX;
            RCXMax = maxCumX;

            // Writing 1799 puts the start year below the 1800 limit, so year-based code treats it
            // as unset, while the year count goes back to the default.
            RTStartYear = 1799;
            RTNumberYears = GraphConst.DefaultGraphNumberYears;

            return retVal;
        }
    }
}
