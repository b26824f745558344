/*
 * Holds the scenario manager's shared editing state as a lazily created singleton over the
 * CorpScenarioUIClass work lists. Load calls GetAll and rebuilds view models for scenarios,
 * qualifiers, per-type scenario qualifier rows and links. Edits change the underlying structs and
 * set their RecordStatus: Insert with a negative id for new records, Change or Delete for saved
 * ones. Case membership changes are kept apart in AddedRows and DeletedRows, keyed by scenario id
 * and case id. Save calls SetAll, and Cancel drops pending case rows, unlinks and copies. The link
 * methods keep each scenario's IsInLinks, IsParentLink and ParentId in step with the link tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.ScenarioManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Depreciation;

namespace PRIVARA.ViewModels.ScenarioManager
{
    /// <summary>
    /// One case added to or removed from a scenario, waiting for the save.
    /// </summary>
    public class CaseRow
    {
        public DataRow Row { get; set; }
        public int ScenarioId { get; set; }
        public string ScenarioLabel { get; set; }
    }

    /// <summary>
    /// The shared data of the scenario manager tabs: view models over the work lists of
    /// CorpScenarioUIClass (scenarios, qualifiers, scenario qualifiers, links) and the case rows
    /// added and deleted since the last save. Edits go into the work lists, marked with their
    /// record status, and Save writes them all.
    /// </summary>
    public class ScenarioManagerData
    {
        /// <summary>
        /// FindScenario strips this suffix from link labels, so a link label "Base (Default)"
        /// matches the scenario "Base".
        /// </summary>
        private const string DefaultSuffix = " (Default)";
        private static ScenarioManagerData _instance;

        /// <summary>
        /// Created on first access; every caller shares this one instance and its collections.
        /// </summary>
        public static ScenarioManagerData Instance => _instance ?? (_instance = new ScenarioManagerData());

        /// <summary>
        /// Every work list read or written in this class belongs to this shared UI singleton.
        /// </summary>
        private static CorpScenarioUIClass Ui => CorpScenarioUIClass.CorpScenarioUIClassInstance;

        public bool Initialized { get; set; }
        public ObservableCollection<ScenarioViewModel> Scenarios { get; set; } = new ObservableCollection<ScenarioViewModel>();
        public ObservableCollection<QualifierViewModel> Qualifiers { get; } = new ObservableCollection<QualifierViewModel>();
        public ObservableCollection<ScenarioQualifierViewModel> ScenarioQualifiers { get; } = new ObservableCollection<ScenarioQualifierViewModel>();
        public ObservableCollection<LinkViewModel> Links { get; } = new ObservableCollection<LinkViewModel>();
        /// <summary>Keyed by (scenario id, case id).</summary>
        public Dictionary<Tuple<int, int>, CaseRow> AddedRows { get; } = new Dictionary<Tuple<int, int>, CaseRow>();
        /// <summary>
        /// AddCases and RemoveCase take a key out of one dictionary instead of adding it to the
        /// other, so between them a key is never in both.
        /// </summary>
        public Dictionary<Tuple<int, int>, CaseRow> DeletedRows { get; } = new Dictionary<Tuple<int, int>, CaseRow>();
        /// <summary>Labels of scenarios unlinked since the last save.</summary>
        public List<string> RemovedLinks { get; } = new List<string>();

        /// <summary>
        /// Raised by CopyScenario after the copy has been added, with the copy's negative, not yet
        /// saved id as the target.
        /// </summary>
        public event EventHandler<CopyScenarioCasesEventArgs> CopyScenarioCasesEvent;

        public void Initialize()
        {
            // Set first: the link view models built by Load read this instance through
            // ScenarioManagerViewModel.ScenariosData, which would otherwise initialize again.
            Initialized = true;
            Load();
        }

        /// <summary>
        /// Same reload as Load, without touching Initialized.
        /// </summary>
        public void RefreshData()
        {
            Load();
        }

        /// <summary>
        /// Reads everything from the database and rebuilds the view models; pending case rows are
        /// dropped.
        /// </summary>
        public void Load()
        {
            // GetAll runs first so that every view model built below wraps the structs it has just
            // read.
            Ui.GetAll();
            AddedRows.Clear();
            DeletedRows.Clear();
            RemovedLinks.Clear();

            (Scenarios ??= new ObservableCollection<ScenarioViewModel>()).Clear();
            // Every scenario is wrapped whatever its status; the qualifier and link loops below
            // skip records marked Delete.
            foreach (var scenario in Ui.ScenariosList)
                Scenarios.Add(new ScenarioViewModel(scenario));

            Qualifiers.Clear();
            // InUse is taken from the struc here, but UpdateInUse below replaces it with a value
            // computed from the rows.
            foreach (var qualifier in Ui.QualifiersList.Where(q => q.Status != RecordStatus.Delete))
                Qualifiers.Add(new QualifierViewModel(qualifier) { InUse = qualifier.InUse });

            ScenarioQualifiers.Clear();
            foreach (var scenarioQualifier in Ui.ScenarioQualifierLinksList)
            {
                // One row for each scenario and qualifier type, so a scenario with three qualifier
                // types yields three rows, each holding only the qualifiers not marked Delete.
                foreach (var type in scenarioQualifier.QualifierTypes)
                {
                    var row = new ScenarioQualifierViewModel(scenarioQualifier.CorpScenarioId, scenarioQualifier.Label, type.CorpQualifierTypeId, type.Label);
                    foreach (var qualifier in type.Qualifiers.Where(q => q.Status != RecordStatus.Delete))
                        row.Qualifiers.Add(new QualifierViewModel(qualifier));
                    ScenarioQualifiers.Add(row);
                }
            }
            // Needs ScenarioQualifiers fully built, so it runs after the loop above.
            UpdateInUse();

            Links.Clear();
            foreach (var link in Ui.LinkedScenariosList.Where(l => l.Status != RecordStatus.Delete))
            {
                // Links are matched to scenarios by label; a label with no scenario gives parent
                // id -1, and SetLinkStatus then changes nothing.
                var parent = FindScenario(link.Label);
                var linkViewModel = new LinkViewModel(link, parent?.Id ?? -1);
                Links.Add(linkViewModel);
                SetLinkStatus(parent, true, -1);
                // Each child's scenario is marked as linked under the parent's scenario id.
                foreach (var child in linkViewModel.ChildLinks)
                    SetLinkStatus(FindScenario(child.Label), false, linkViewModel.ScenarioId);
            }
        }

        public void Save()
        {
            // SetAll writes the work-list records by their status; afterwards every scenario view
            // model is marked clean.
            Ui.SetAll();
            foreach (var scenario in Scenarios)
                scenario.IsDirty = false;
        }

        /// <summary>Drops the unsaved case rows, unlinks and scenario copies.</summary>
        public void Cancel()
        {
            // Only the pending state kept outside the records' statuses is dropped; edited structs
            // keep their statuses until the next Load.
            AddedRows.Clear();
            DeletedRows.Clear();
            RemovedLinks.Clear();
            Ui.CopiedScenarios.Clear();
        }

        public string ValidateNameString(IEnumerable<string> names, string oldValue, string newValue, string emptyError, string existsError)
        {
            // Passes straight through to the depreciation utility's name check.
            return DepreciationDataUtility.ValidateNameString(names, oldValue, newValue, emptyError, existsError);
        }

        #region Scenarios

        /// <summary>Adds a scenario, saved by SetAll as an Insert under a negative id.</summary>
        public ScenarioViewModel AddScenario(string label)
        {
            var struc = new ScenarioStruc();
            struc.Clear();
            // Negating NextInsertedId gives the new scenario a negative id, e.g. 3 becomes -3.
            struc.CorpScenarioId = -Ui.ScenariosList.NextInsertedId;
            // The label is made unique among the current scenario labels with the " {0}" pattern,
            // so the returned label can differ from the one asked for.
            struc.Label = label.GetUniqueLabel(Scenarios.Select(s => s.Label), " {0}", int.MaxValue);
            struc.settings = new ScenarioSettingsStruc();
            struc.settings.Clear();
            // The settings carry the same negative id as their scenario.
            struc.settings.CorpScenarioId = struc.CorpScenarioId;
            struc.Status = RecordStatus.Insert;
            Ui.ScenariosList.Add(struc);
            var scenario = new ScenarioViewModel(struc);
            Scenarios.Add(scenario);
            // Listeners get the new scenario view model as the event payload.
            PhdEventMgrCl.EventManager.Fire("NewScenarioAdded", this, new PhdEventArgs<string>("NewScenarioAdded", scenario));
            return scenario;
        }

        /// <summary>
        /// Adds a copy of the scenario: SetAll copies the source (recorded in CopiedScenarios under
        /// the copy's label) and the cases tab copies its cases.
        /// </summary>
        public ScenarioViewModel CopyScenario(ScenarioViewModel source)
        {
            if (source == null) return null;
            // The copy is a full new scenario: AddScenario has already fired NewScenarioAdded for
            // it.
            var copy = AddScenario(source.Label + " Copy");
            // Keyed by the copy's final, possibly altered label, which is why DeleteScenario
            // removes the entry by label.
            Ui.CopiedScenarios[copy.Label] = source.Id;
            CopyScenarioCasesEvent?.Invoke(this, new CopyScenarioCasesEventArgs(source.Id, copy.Id));
            return copy;
        }

        /// <summary>
        /// Deletes the scenario with its links and qualifiers; SetAll deletes a saved scenario marked
        /// Delete and drops one never saved.
        /// </summary>
        public void DeleteScenario(ScenarioViewModel scenario)
        {
            if (scenario == null) return;
            // The scenario's own parent link goes first, together with all of its children; then
            // any child link naming it under another parent.
            var parentLink = Links.FirstOrDefault(l => FindScenario(l.Label) == scenario);
            if (parentLink != null)
                DeleteParentLink(parentLink, true);
            foreach (var link in Links)
                foreach (var child in link.ChildLinks.Where(c => FindScenario(c.Label) == scenario).ToList())
                    DeleteChildLink(child, link, true);
            // ToList copies are needed because the loops remove from the collections they walk;
            // going through DeleteQualifierFromScenario leaves saved links marked Delete for the
            // save.
            foreach (var row in ScenarioQualifiers.Where(r => r.ScenarioId == scenario.Id).ToList())
            {
                foreach (var qualifier in row.Qualifiers.ToList())
                    DeleteQualifierFromScenario(qualifier);
                ScenarioQualifiers.Remove(row);
            }
            Ui.CopiedScenarios.Remove(scenario.Label);
            // A scenario never saved is dropped from the work list outright; a saved one stays in
            // it marked Delete for SetAll.
            if (scenario.Model.Status == RecordStatus.Insert)
                Ui.ScenariosList.deleteElement(scenario.Model);
            else
                scenario.Model.Status = RecordStatus.Delete;
            Scenarios.Remove(scenario);
            PhdEventMgrCl.EventManager.Fire("ScenarioRemoved", this, new PhdEventArgs<string>("ScenarioRemoved", scenario));
        }

        #endregion

        #region Cases

        public void AddCases(ScenarioListViewModel scenario, List<ScenarioCase> cases)
        {
            if (scenario == null || cases == null) return;
            foreach (var scenarioCase in cases)
            {
                // The key pairs scenario id and case id, e.g. (5, 12) for case 12 in scenario 5.
                var key = Tuple.Create(scenario.Scenario.Id, scenarioCase.Id);
                // Adding back a case deleted since the last save only cancels the delete.
                if (!DeletedRows.Remove(key))
                    AddedRows[key] = new CaseRow { Row = scenarioCase.Row, ScenarioId = scenario.Scenario.Id, ScenarioLabel = scenario.Scenario.Label };
                // A case already shown in the scenario is not added again, though the pending row
                // above is still recorded or cancelled.
                if (!scenario.Cases.Any(c => c.Id == scenarioCase.Id))
                {
                    scenarioCase.Parent = scenario;
                    scenario.Cases.Add(scenarioCase);
                }
                // CaseIds is updated only when the scenario has one.
                scenario.CaseIds?.Add(scenarioCase.Id);
            }
        }

        public void RemoveCase(ScenarioListViewModel scenario, ScenarioCase scenarioCase)
        {
            if (scenario == null || scenarioCase == null) return;
            var key = Tuple.Create(scenario.Scenario.Id, scenarioCase.Id);
            // Removing a case added since the last save only cancels the add.
            if (!AddedRows.Remove(key))
                DeletedRows[key] = new CaseRow { Row = scenarioCase.Row, ScenarioId = scenario.Scenario.Id, ScenarioLabel = scenario.Scenario.Label };
            // Removes the given case object from the shown list whether or not a pending row was
            // recorded.
            scenario.Cases.Remove(scenarioCase);
            scenario.CaseIds?.Remove(scenarioCase.Id);
        }

        public void RemoveCases(ScenarioListViewModel scenario, IEnumerable<ScenarioCase> cases)
        {
            if (cases == null) return;
            // ToList copies first, since cases may be the scenario's own Cases collection, which
            // RemoveCase shrinks; a null scenario is handled in RemoveCase.
            foreach (var scenarioCase in cases.ToList())
                RemoveCase(scenario, scenarioCase);
        }

        #endregion

        #region Qualifiers

        public QualifierViewModel AddQualifier()
        {
            var struc = new CorpQualifierStruc();
            struc.Clear();
            // Same negative-id scheme as AddScenario.
            struc.CorpQualifierId = -Ui.QualifiersList.NextInsertedId;
            struc.Status = RecordStatus.Insert;
            Ui.QualifiersList.Add(struc);
            var qualifier = new QualifierViewModel(struc);
            Qualifiers.Add(qualifier);
            return qualifier;
        }

        public void DeleteQualifier(QualifierViewModel qualifier)
        {
            if (qualifier == null) return;
            // Every application of the qualifier in any scenario row, matched by id, is removed
            // before the qualifier itself.
            foreach (var row in ScenarioQualifiers)
                foreach (var applied in row.Qualifiers.Where(q => q.Id == qualifier.Id).ToList())
                    DeleteQualifierFromScenario(applied);
            // A qualifier never saved leaves the work list; a saved one stays marked Delete, and
            // Load skips such records.
            if (qualifier.Model.Status == RecordStatus.Insert)
                Ui.QualifiersList.Remove(qualifier.Model);
            else
                qualifier.Model.Status = RecordStatus.Delete;
            Qualifiers.Remove(qualifier);
        }

        public void DeleteQualifiers(IEnumerable<QualifierViewModel> qualifiers)
        {
            // Copied first so the caller may pass the Qualifiers collection itself, which
            // DeleteQualifier shrinks.
            foreach (var qualifier in qualifiers.ToList())
                DeleteQualifier(qualifier);
        }

        /// <summary>Gives the new label to every place the qualifier is applied.</summary>
        public void UpdateQualifierLabels(int qualifierId, string label)
        {
            // Applied entries are matched by qualifier id across every scenario row.
            foreach (var row in ScenarioQualifiers)
                foreach (var qualifier in row.Qualifiers.Where(q => q.Id == qualifierId))
                    qualifier.Model.Label = label;
        }

        public ScenarioQualifierViewModel GetQualifierParent(QualifierViewModel qualifier)
        {
            // Returns null when the qualifier sits in no row, which makes the callers below do
            // nothing.
            return ScenarioQualifiers.FirstOrDefault(row => row.Qualifiers.Contains(qualifier));
        }

        /// <summary>Moves the dropped qualifier to the place of the target in the same row.</summary>
        public void ReorderQualifiers(QualifierViewModel dropped, QualifierViewModel target)
        {
            var row = GetQualifierParent(dropped);
            var type = GetTypeStruc(row);
            // Both qualifiers must be in the same row; a drop across rows or types is ignored.
            if (row == null || type == null || GetQualifierParent(target) != row) return;
            // Dropping A on C in [A, B, C] moves A to C's place, giving [B, C, A]; dropping C on A
            // gives [C, A, B].
            row.Qualifiers.Move(row.Qualifiers.IndexOf(dropped), row.Qualifiers.IndexOf(target));
            type.Qualifiers.Remove(dropped.Model);
            // After the move, if the dropped entry now sits below the target it goes after the
            // target's struc, otherwise before it; for A on C, the list [B, C] gets A at index 1 +
            // 1, so the struc order matches the view's [B, C, A].
            type.Qualifiers.Insert(type.Qualifiers.IndexOf(target.Model) + (row.Qualifiers.IndexOf(dropped) > row.Qualifiers.IndexOf(target) ? 1 : 0), dropped.Model);
            // The Remove above can leave the struc in DeletedList; taking it out keeps the reorder
            // from being saved as a delete.
            type.Qualifiers.DeletedList?.Remove(dropped.Model);
            // Sequence numbers follow the new view order.
            Renumber(row, type);
        }

        public void AddQualifierToScenario(ScenarioQualifierViewModel row, QualifierViewModel qualifier)
        {
            var type = GetTypeStruc(row);
            // A qualifier already applied to the row, by id, is not added twice.
            if (type == null || qualifier == null || row.Qualifiers.Any(q => q.Id == qualifier.Id)) return;
            // The applied entry is its own struc tied to this scenario and type; SysId 0 marks it
            // as never saved, which DeleteQualifierFromScenario relies on.
            var struc = qualifier.Model.ShallowClone();
            struc.ScenarioId = row.ScenarioId;
            struc.QualTypeId = row.QualifierTypeId;
            struc.SysId = 0;
            struc.Status = RecordStatus.Insert;
            type.Qualifiers.Add(struc);
            row.Qualifiers.Add(new QualifierViewModel(struc));
            Renumber(row, type);
            // Runs after the add so the master qualifier's InUse turns true.
            UpdateInUse();
        }

        public void DeleteQualifierFromScenario(QualifierViewModel qualifier)
        {
            var row = GetQualifierParent(qualifier);
            var type = GetTypeStruc(row);
            if (row == null || type == null) return;
            row.Qualifiers.Remove(qualifier);
            // Saved links stay in the list marked Delete, so the save deletes their rows.
            if (qualifier.Model.SysId > 0)
                qualifier.Model.Status = RecordStatus.Delete;
            else
                type.Qualifiers.Remove(qualifier.Model);
            // Renumbering closes the gap left by the removal and marks the row changed.
            Renumber(row, type);
            UpdateInUse();
        }

        /// <summary>Removes every qualifier but the default one from the row.</summary>
        public void ResetScenarioQualifiers(ScenarioQualifierViewModel row)
        {
            if (row == null) return;
            // The default qualifier is the only kind kept; ToList is needed because each delete
            // removes from row.Qualifiers.
            foreach (var qualifier in row.Qualifiers.Where(q => !q.IsDefault).ToList())
                DeleteQualifierFromScenario(qualifier);
        }

        /// <summary>Number of qualifiers applied to scenarios, not counting defaults and placeholders.</summary>
        public int GetValidQualifierCount()
        {
            // A row holding a default, a placeholder and two real qualifiers adds 2.
            return ScenarioQualifiers.Sum(row => row.Qualifiers.Count(q => !q.IsPlaceholder && !q.IsDefault));
        }

        private static CorpQualifierTypeStruc GetTypeStruc(ScenarioQualifierViewModel row)
        {
            if (row == null) return null;
            // Found by scenario id, then by qualifier type id; null when either is missing.
            var scenario = Ui.ScenarioQualifierLinksList.FirstOrDefault(s => s.CorpScenarioId == row.ScenarioId);
            return scenario?.QualifierTypes.FirstOrDefault(t => t.CorpQualifierTypeId == row.QualifierTypeId);
        }

        private static void Renumber(ScenarioQualifierViewModel row, CorpQualifierTypeStruc type)
        {
            // Sequences run from 1 in view order, so after removing the second of three, the other
            // two become 1 and 2.
            for (int i = 0; i < row.Qualifiers.Count; i++)
                row.Qualifiers[i].Sequence = i + 1;
            // Clean moves to Change so SetAll writes the new order; an Insert status is kept.
            if (type.Status == RecordStatus.Clean)
                type.Status = RecordStatus.Change;
            row.IsDirty = true;
        }

        private void UpdateInUse()
        {
            // A qualifier is in use when its id appears in any row of any scenario.
            var applied = new HashSet<int>(ScenarioQualifiers.SelectMany(row => row.Qualifiers).Select(q => q.Id));
            foreach (var qualifier in Qualifiers)
                qualifier.InUse = applied.Contains(qualifier.Id);
        }

        #endregion

        #region Links

        public LinkViewModel AddParentLink(ScenarioViewModel scenario)
        {
            if (scenario == null) return null;
            // A new top-level link under the scenario's label with an empty child list.
            var struc = new LinkedScenarioStruc
            {
                Label = scenario.Label,
                Status = RecordStatus.Insert,
                linkedScenarios = new phdBaseListCl<ChildLinkedScenariosStruc>()
            };
            Ui.LinkedScenariosList.Add(struc);
            var link = new LinkViewModel(struc, scenario.Id);
            Links.Add(link);
            // Top-level links carry parent id -1.
            SetLinkStatus(scenario, true, -1);
            return link;
        }

        public ChildLinkViewModel AddChildLink(ScenarioViewModel scenario, LinkViewModel parent)
        {
            if (scenario == null || parent == null) return null;
            var struc = new ChildLinkedScenariosStruc
            {
                ScenarioLabel = parent.Label,
                LinkedScenarioLabel = scenario.Label,
                Status = RecordStatus.Insert
            };
            parent.Model.linkedScenarios.Add(struc);
            var child = new ChildLinkViewModel(struc, parent.ScenarioId);
            parent.ChildLinks.Add(child);
            // The scenario becomes a child whose ParentId is the parent link's scenario id.
            SetLinkStatus(scenario, false, parent.ScenarioId);
            return child;
        }

        /// <summary>
        /// Removes the child link from its parent (found when not given); with removeStatus the
        /// child's scenario is marked as no longer linked.
        /// </summary>
        public void DeleteChildLink(ChildLinkViewModel child, LinkViewModel parent, bool removeStatus)
        {
            if (child == null) return;
            // When no parent is given, it is the first link holding this child; a child found
            // under none is left alone.
            parent = parent ?? Links.FirstOrDefault(l => l.ChildLinks.Contains(child));
            if (parent == null) return;
            parent.ChildLinks.Remove(child);
            // The list keeps removed children in its DeletedList, and the save deletes those
            // marked Delete.
            child.Model.Status = RecordStatus.Delete;
            parent.Model.linkedScenarios.Remove(child.Model);
            // Callers that relink the scenario right after pass false, since the new link sets its
            // status.
            if (removeStatus)
                SetLinkStatus(FindScenario(child.Label), null, -1);
        }

        public void DeleteParentLink(LinkViewModel link, bool removeStatus)
        {
            if (link == null) return;
            // Walks backwards because DeleteChildLink removes each child from ChildLinks.
            for (int i = link.ChildLinks.Count - 1; i >= 0; i--)
                DeleteChildLink(link.ChildLinks[i], link, removeStatus);
            // The parent record is marked deleted even when removeStatus is false; only the
            // scenario's link flags are kept.
            RemoveLinkStatus(link, removeStatus);
            Links.Remove(link);
        }

        /// <summary>Marks the parent link deleted and its scenario as no longer linked.</summary>
        public void RemoveLinkStatus(LinkViewModel link)
        {
            RemoveLinkStatus(link, true);
        }

        private void RemoveLinkStatus(LinkViewModel link, bool removeStatus)
        {
            if (link == null) return;
            // A link never saved leaves the work list; a saved one stays marked Delete for the
            // save.
            if (link.Model.Status == RecordStatus.Insert)
                Ui.LinkedScenariosList.Remove(link.Model);
            else
                link.Model.Status = RecordStatus.Delete;
            if (removeStatus)
                SetLinkStatus(FindScenario(link.Label), null, -1);
        }

        public void MoveChildLinkToParent(ChildLinkViewModel child)
        {
            var scenario = FindScenario(child?.Label);
            if (scenario == null) return;
            // The status is left as it is because AddParentLink below sets the scenario as a
            // parent.
            DeleteChildLink(child, null, false);
            AddParentLink(scenario);
        }

        public void MoveChildLinkToNewParent(ChildLinkViewModel child, LinkViewModel newParent)
        {
            var scenario = FindScenario(child?.Label);
            if (scenario == null || newParent == null) return;
            DeleteChildLink(child, null, false);
            // AddChildLink creates a fresh struc with default sync flags, so the old child's four
            // flags are copied onto it.
            var moved = AddChildLink(scenario, newParent);
            moved.Model.SyncScenarioSettings = child.Model.SyncScenarioSettings;
            moved.Model.SyncIncrementals = child.Model.SyncIncrementals;
            moved.Model.SyncRecompletions = child.Model.SyncRecompletions;
            moved.Model.SyncGroups = child.Model.SyncGroups;
        }

        /// <summary>The parent link and all its children become children of the new parent.</summary>
        public void MoveParentLinkToNewParent(LinkViewModel link, LinkViewModel newParent)
        {
            if (link == null || newParent == null || link == newParent) return;
            // Child scenarios are resolved before DeleteParentLink empties ChildLinks; labels
            // matching no scenario are dropped.
            var children = link.ChildLinks.Select(c => FindScenario(c.Label)).Where(s => s != null).ToList();
            var scenario = FindScenario(link.Label);
            // With removeStatus false the flags stay until AddChildLink below sets each scenario
            // as a child of the new parent.
            DeleteParentLink(link, false);
            if (scenario != null)
                AddChildLink(scenario, newParent);
            foreach (var childScenario in children)
                AddChildLink(childScenario, newParent);
        }

        /// <summary>A parent link can go under the parent link above it, unless it is the default scenario.</summary>
        public bool CanIndentParentLink(LinkViewModel link)
        {
            // False both for the first link (index 0) and for a link not in Links (index -1).
            if (Links.IndexOf(link) <= 0) return false;
            var scenario = FindScenario(link.Label);
            // A link whose label matches no scenario may still be indented.
            return scenario == null || !scenario.IsDefault;
        }

        public void IndentParentLink(LinkViewModel link)
        {
            if (!CanIndentParentLink(link)) return;
            // The new parent is the link directly above.
            MoveParentLinkToNewParent(link, Links[Links.IndexOf(link) - 1]);
        }

        /// <summary>Marks the link changed so the save writes its children.</summary>
        public void UpdateLinks(LinkViewModel link)
        {
            // Only Clean moves to Change; an Insert or Delete status is kept.
            if (link != null && link.Model.Status == RecordStatus.Clean)
                link.Model.Status = RecordStatus.Change;
        }

        private ScenarioViewModel FindScenario(string label)
        {
            if (label == null) return null;
            // "Base (Default)" becomes "Base", then the match ignores case under the current
            // culture.
            label = label.Replace(DefaultSuffix, string.Empty);
            return Scenarios.FirstOrDefault(s => string.Equals(s.Label, label, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>isParent null: the scenario is no longer linked.</summary>
        private static void SetLinkStatus(ScenarioViewModel scenario, bool? isParent, int parentId)
        {
            if (scenario == null) return;
            // true marks a parent link (ParentId -1 from callers), false a child under parentId,
            // and null clears both flags.
            scenario.IsInLinks = isParent.HasValue;
            scenario.IsParentLink = isParent == true;
            scenario.ParentId = parentId;
        }

        #endregion
    }
}
