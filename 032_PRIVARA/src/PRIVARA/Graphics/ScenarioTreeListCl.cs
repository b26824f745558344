/*
 * Builds and maintains the scenario rows, each with its projection qualifiers, that the scenario
 * tree shows as checkboxes. Each BuildScenarioTreeList overload clears and refills the list, from
 * the active scenario, scenario view models or a data-layer list; BuildQualifierTreeList supplies
 * every row's qualifiers, and the row matching GraphManager.ActiveScenario is marked default.
 * SetChecks then counts the active graph's displayed projections found in the list, moves the
 * default qualifier to the user's projection qualifier and recomputes each row's tri-state check.
 * UpdateScenarioTreeList and ScenarioCheckChanged apply later changes, the former to a case data
 * model's list, the latter to the shared ScenarioTreeViewModel list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Constants;
using System.Windows.Controls;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.Common;
using PRIVARA.ViewModels.ScenarioManager;
using PRIVARA.UiCore;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.Graphics
{
    public class ScenarioTreeListCl
    {
        private ScenarioTreeClNameComparer _scenTreeClComparer = new ScenarioTreeClNameComparer();  // sort ScenarioTreeCl class by name

        /// <summary>
        /// The list the tree binds to; each Build overload clears it first, so it holds only the
        /// latest build.
        /// </summary>
        public SortableObservableCollection<ScenarioTreeCl> ScenarioTreeList = new SortableObservableCollection<ScenarioTreeCl>();

        private class ScenarioTreeClNameComparer : IComparer<ScenarioTreeCl>
        {
            public int Compare(ScenarioTreeCl x, ScenarioTreeCl y)
            {
                // Culture-sensitive comparison of scenario names; a null name sorts before any
                // non-null one.
                return string.Compare(x.ScenarioName, y.ScenarioName);
            }
        }

        /// <summary>
        /// Linear search by id that returns the first match. On a miss the out value is a fresh
        /// empty row whose QualifierList is null, so the return value has to be checked before its
        /// qualifiers are read.
        /// </summary>
        public bool FindScenario(int corpScenarioId, out ScenarioTreeCl scenarioTreeClass)
        {
            for (int iScen = 0; iScen < ScenarioTreeList.Count; iScen++)
            {
                if (ScenarioTreeList[iScen].CorpScenarioId == corpScenarioId)
                {
                    scenarioTreeClass = ScenarioTreeList[iScen];
                    return true;
                }
            }
            scenarioTreeClass = new ScenarioTreeCl();
            return false;
        }

        /// <summary>
        /// Looks in the active scenario's row for the first qualifier flagged as a base-case
        /// projection. Fails with an empty qualifier when the active scenario is not in the list or
        /// has no such qualifier.
        /// </summary>
        public bool FindBaseCase(out QualifierTreeCl qualifierTreeClass)
        {
            ScenarioTreeCl sc;
            if (FindScenario(GraphManager.ActiveScenario, out sc) == false)
            {
                qualifierTreeClass = new QualifierTreeCl();
                return false;
            }

            for (int iQual = 0; iQual < sc.QualifierList.Count; iQual++)
            {
                if (sc.QualifierList[iQual].IsBaseCaseProjection == true)
                {
                    qualifierTreeClass = sc.QualifierList[iQual];
                    return true;
                }
            }
            qualifierTreeClass = new QualifierTreeCl();
            return false;
        }

        /// <summary>
        /// Finds the non-base-case qualifier with the given id inside the given scenario's row. A
        /// zero id is first replaced by the projection that has data for this scenario and case; if
        /// that lookup throws, the error is logged and the id stays 0, which then matches only a
        /// qualifier whose id is 0.
        /// </summary>
        public bool FindQualifier(int caseId, int corpScenarioId, int corpQualifierId, out QualifierTreeCl qualifierTreeClass)
        {
            ScenarioTreeCl sc;

            if (corpQualifierId == 0)
            {
                try
                {
                    corpQualifierId = CaseQualifierClass.CaseQualifierClassInstance.
                        ProjectionWithData(corpScenarioId, caseId, "");
                }
                catch (Exception ex)
                {
                    LogCl.Instance.LogMsg(LogSubsysEnum.Graphics, LogLevelEnum.Error, 0, 0, "ScenarioTreeList.FindQualifier", -1, ex);
                    corpQualifierId = 0;
                }
            }

            if (FindScenario(corpScenarioId, out sc) == false)
            {
                qualifierTreeClass = new QualifierTreeCl();
                return false;
            }

            for (int iQual = 0; iQual < sc.QualifierList.Count; iQual++)
            {
                if (sc.QualifierList[iQual].CorpQualifierId == corpQualifierId &&
                    sc.QualifierList[iQual].IsBaseCaseProjection == false)
                {
                    qualifierTreeClass = sc.QualifierList[iQual];
                    return true;
                }
            }
            qualifierTreeClass = new QualifierTreeCl();
            return false;
        }

        /// <summary>
        /// Rebuilds the list with just the active-case scenario. Its labels stay empty, and it is
        /// marked default only when its id equals GraphManager.ActiveScenario. A null scenario
        /// leaves the list empty.
        /// </summary>
        public void BuildScenarioTreeList(CaseScenarioStruc activeScenario, int caseId)
        {
            ScenarioTreeList.Clear();


            if (activeScenario == null)
                return;

            GetDataQualifier(caseId);

            ScenarioTreeCl scen = new ScenarioTreeCl();
            scen.CorpScenarioId = activeScenario.CorpScenarioId;
            scen.ScenarioAbbr = String.Empty;
            scen.ScenarioName = String.Empty;
            scen.ScenarioDisplay = String.Empty;
            if (scen.CorpScenarioId == GraphManager.ActiveScenario)
                scen.IsDefault = true;

            BuildQualifierTreeList(ref scen);
            
            ScenarioTreeList.Add(scen);
        }

        /// <summary>
        /// Rebuilds the list from scenario view models in their given order, trimming labels with
        /// SafeTrim. ScenarioDisplay comes from DisplayLabel, not composed from name and
        /// abbreviation as in the other overloads.
        /// </summary>
        public void BuildScenarioTreeList(ObservableCollection<ScenarioViewModel> scenarios, int caseId )
        {
            ScenarioTreeList.Clear();

            if (scenarios == null)
                return;

            foreach (var scenario in scenarios)
            {
                ScenarioTreeCl scen = new ScenarioTreeCl();
                scen.CorpScenarioId = scenario.Id;
                scen.ScenarioAbbr = scenario.Abbreviation.SafeTrim(); ;
                scen.ScenarioName = scenario.Label.SafeTrim();
                scen.ScenarioDisplay = scenario.DisplayLabel.SafeTrim();

                if (scen.CorpScenarioId == GraphManager.ActiveScenario)
                    scen.IsDefault = true;

                BuildQualifierTreeList(ref scen);

                ScenarioTreeList.Add(scen);
            }
        }

        /// <summary>
        /// Syncs an existing tree with the scenarios picked for a graph, working on the case data
        /// model's list, not on this instance's. When that list is empty it adds one selected row
        /// per picked scenario and stops; otherwise it keeps the rows and changes only their flags,
        /// so picked ids absent from the tree are not added.
        /// </summary>
        public void UpdateScenarioTreeList(
            List<ScenarioInfoStruct> scenarios, GraphsCaseDataModel caseDataModel)
        {
            // filter projections by scenarioId (since we know scenarioId)
            SortableObservableCollection<ScenarioTreeCl> scenarioTreeList = caseDataModel.ScenarioTreeList.ScenarioTreeList;

            if (scenarioTreeList.Count == 0) // first time calling UpdateScenarioTreeList, build additional scenario tree list from current qualifier
            {
                foreach (var scenario in scenarios)
                {
                    AddScenarioToTreeList(scenario, caseDataModel.ActiveScenario.CorpScenarioId, ref scenarioTreeList);
                }
                return;
            }

            for (int iScenario = 0; iScenario < scenarioTreeList.Count; iScenario++)
            {
                // An id above zero counts as a match. Example: picks {scenario 7, qualifier 0}
                // against rows 7 and 9: row 7 is selected with only its default qualifier checked,
                // and row 9 is fully cleared.
                var matchingScenario = scenarios.FirstOrDefault(s => s.corpScenarioId == scenarioTreeList[iScenario].CorpScenarioId);

                if (matchingScenario.corpScenarioId > 0)
                {
                    scenarioTreeList[iScenario].IsSelectedScenario = true;
                    // IsDefault is read from the case data model's own entry at this index.
                    scenarioTreeList[iScenario].IsDefault = scenarioTreeList[iScenario].CorpScenarioId ==
                        caseDataModel.ActiveScenario.CorpScenarioId;

                    if (matchingScenario.corpQualifierId == 0) // select only the default qualifier if corpQualifierId is 0
                    {
                        foreach (var q in scenarioTreeList[iScenario].QualifierList)
                        {
                            q.IsSelected = q.IsDefault; // new scenario so that it does not select unused qualifiers 
                        }
                        continue;
                    }

                    // Qualifiers already checked stay checked; only the picked one is switched on,
                    // so checks add up across calls.
                    var matchingQualifier = scenarioTreeList[iScenario].
                        QualifierList.FirstOrDefault(q => q.CorpQualifierId == matchingScenario.corpQualifierId);
                    if (matchingQualifier != null)
                        matchingQualifier.IsSelected = true;
                }
                else
                {
                    // Unpicked rows lose their scenario check, their default flag and every
                    // qualifier check.
                    scenarioTreeList[iScenario].IsSelectedScenario = false;
                    scenarioTreeList[iScenario].IsDefault = false;
                    foreach (var q in scenarioTreeList[iScenario].QualifierList)
                    {
                        q.IsSelected = false;
                    }
                }

            }
        }

        /// <summary>
        /// Creates a selected row for one picked scenario, marks it default when its id equals
        /// scenarioId, and fills its qualifiers. Because IsSelectedScenario is already true,
        /// BuildQualifierTreeList also checks its first qualifier. The ref parameter is used only
        /// to add to the passed list.
        /// </summary>
        private void AddScenarioToTreeList(ScenarioInfoStruct scenario, int scenarioId, 
            ref SortableObservableCollection<ScenarioTreeCl> scenarioTreeList)
        {
            ScenarioTreeCl scenarioTreeCl = new ScenarioTreeCl();
            scenarioTreeCl.CorpScenarioId = scenario.corpScenarioId;
            scenarioTreeCl.ScenarioAbbr = scenario.scenarioAbbr;
            scenarioTreeCl.ScenarioName = scenario.scenarioName.SafeTrim();
            scenarioTreeCl.ScenarioDisplay = scenarioTreeCl.ScenarioName + " (" +
                scenarioTreeCl.ScenarioAbbr + ")";
            scenarioTreeCl.IsSelectedScenario = true;

            if (scenarioTreeCl.CorpScenarioId == scenarioId) 
            {
                scenarioTreeCl.IsDefault = true;
            }
            else
            {
                scenarioTreeCl.IsDefault = false;
            }

            BuildQualifierTreeList(ref scenarioTreeCl);

            scenarioTreeList.Add(scenarioTreeCl);
        }

        /// <summary>
        /// Rebuilds from the data-layer scenario list, then sorts the rows by ScenarioName.
        /// Example: labels Low, Base, High end up in the order Base, High, Low.
        /// </summary>
        public void BuildScenarioTreeList(phdBaseListCl<CaseScenarioListStruc> dalAllScenarioList, int caseId)
        {
            ScenarioTreeList.Clear();

            GetDataQualifier(caseId);

            for (int i = 0; i < dalAllScenarioList.Count; i++)
            {
                ScenarioTreeCl scen = new ScenarioTreeCl();
                scen.CorpScenarioId = dalAllScenarioList[i].CorpScenarioId;
                scen.ScenarioAbbr = dalAllScenarioList[i].ScenarioAbbr;
                scen.ScenarioName = dalAllScenarioList[i].ScenarioLabel;
                scen.ScenarioDisplay = scen.ScenarioName + " (" + scen.ScenarioAbbr + ")";

                if (scen.CorpScenarioId == GraphManager.ActiveScenario)
                    scen.IsDefault = true;

                BuildQualifierTreeList(ref scen);
                ScenarioTreeList.Add(scen);
            }

            ScenarioTreeList.Sort(_scenTreeClComparer);
        }

        /// <summary>
        /// Asks CaseQualifierClass for the id of the projection qualifier holding data for the
        /// active scenario and this case; returns -1 when that call throws, after logging it.
        /// </summary>
        private int GetDataQualifier(int caseId)
        {
            int corpQualifierId = 0;
            try
            {
                corpQualifierId = CaseQualifierClass.CaseQualifierClassInstance.
                    ProjectionWithData(GraphManager.ActiveScenario, caseId, "");
            }
            catch (Exception ex)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.Graphics, LogLevelEnum.Error, 0, 0, "ScenarioTreeList.BuildScenarioTreeList", -1, ex);
                corpQualifierId = -1;
            }

            return corpQualifierId;
        }

        /// <summary>
        /// Replaces the row's QualifierList with one entry per projection qualifier of the
        /// scenario, in fetched order. A failed fetch yields an empty list instead of an exception,
        /// and labels are not trimmed here.
        /// </summary>
        private void BuildQualifierTreeList(ref ScenarioTreeCl scenClass)
        {
            //scenarios only have projections, we need to just get the CorpQualifierStruc for this scenario.

            phdBaseListCl<CorpQualifierStruc> actual;

            try
            {
                actual = CorpQualifierClass.CorpQualifierClassInstance.
                    getByQualifierType(scenClass.CorpScenarioId, (int)QualifierTypeId.Projection); // 1- projections only
            }
            catch
            {
                actual = new phdBaseListCl<CorpQualifierStruc>();
            }

            scenClass.QualifierList = new SortableObservableCollection<QualifierTreeCl>();
            for (int iQual = 0; iQual < actual.Count; iQual++)
            {
                // Fetched rows are filtered again on scenario id and projection type, so any other
                // rows returned are dropped.
                if (actual[iQual].ScenarioId == scenClass.CorpScenarioId && 
                    actual[iQual].QualTypeId == (int)QualifierTypeId.Projection)
                {
                    QualifierTreeCl qualifier = new QualifierTreeCl();
                    qualifier.CorpQualifierId = actual[iQual].CorpQualifierId;
                    qualifier.QualifierAbbr = actual[iQual].Abbr;
                    qualifier.QualifierName = actual[iQual].Label;
                    qualifier.QualifierDisplay = qualifier.QualifierName + " (" +
                        qualifier.QualifierAbbr + ")";
                    qualifier.IsBaseCaseProjection = false;
                    // Only the entry from fetched row 0 becomes default, and it starts checked
                    // unless the scenario row is already explicitly unchecked (false). If row 0
                    // fails the filter above, the scenario gets no default qualifier.
                    if (iQual == 0)
                    {
                        qualifier.IsDefault = true;
                        if ((scenClass.IsSelectedScenario is null) || (scenClass.IsSelectedScenario == true))
                            qualifier.IsSelected = true;
                    }
                    qualifier.HasData = false;  // this can be determined for each case when the program opens as needed.
                    qualifier.MinProjDate = CurrentUser.DefaultDate;  // Initial value. Will be overwritten only if HasData is true
                    scenClass.QualifierList.Add(qualifier);
                }
            }
        }

        // This is only called at app startup 
        // sets one and only one default in Scenario Tree List
        // Then checks are updated from selected scenario and qualifier
        // There might be more checked qualifiers so need to count those.
        public int SetChecks(int caseId)
        {
            // Returns how many of the active graph's displayed projections are found as
            // non-base-case qualifiers in this list. Returns 0 when there is no active graph or no
            // projection list.
            int countOfChecks = 0;
            if (GraphManager.ActiveGraph == null)
                return countOfChecks;

            // Below sets one and only one IsSelected checkbox true.
            // Some of those below are not really selected just initially selected.
            // That is IsDefault, but not IsSelected
            var scenarios = GraphManager.ActiveGraph.DisplayProjections.ScenarioList;
            if (scenarios == null) return countOfChecks;

            for (int iScen = 0; iScen < scenarios.Count; iScen++)
            {
                QualifierTreeCl qualifierTreeClass;
                // A base-case entry is skipped, and not counted, only when FindBaseCase succeeds;
                // otherwise it falls through and is looked up like any other entry.
                if (scenarios[iScen].isBaseCaseProjectionOnIncremental && FindBaseCase(out qualifierTreeClass))
                    continue;
                // FindQualifier only locates the row and changes no check, so this loop counts
                // without selecting anything.
                if (FindQualifier(caseId, scenarios[iScen].corpScenarioId, scenarios[iScen].corpQualifierId, out qualifierTreeClass))
                    countOfChecks++;
            }

            // In the default scenario the qualifier whose id is the user's ProjectionQualifierId
            // becomes default and is checked; the rest lose IsDefault but keep their checks.
            // Example: qualifiers 3 and 5 with 3 default from the build and user id 5: afterwards
            // 5 is default and checked, and 3 is no longer default but still checked.
            for (int i = 0; i < ScenarioTreeList.Count; i++)
            {
                if (ScenarioTreeList[i].IsDefault)
                {
                    for (int j = 0; j < ScenarioTreeList[i].QualifierList.Count; j++)
                    {
                        if (ScenarioTreeList[i].QualifierList[j].CorpQualifierId == CurrentUser.ProjectionQualifierId &&
                            ScenarioTreeList[i].QualifierList[j].IsBaseCaseProjection == false)
                        {
                            ScenarioTreeList[i].QualifierList[j].IsDefault = true;
                            ScenarioTreeList[i].QualifierList[j].IsSelected = true;
                        }
                        else
                        {
                            ScenarioTreeList[i].QualifierList[j].IsDefault = false;
                        }
                    }
                }
            }

            // Tri-state checks are recomputed for every row with qualifiers once all qualifier
            // flags are final.
            for (int i = 0; i < ScenarioTreeList.Count; i++)
            {
                if (ScenarioTreeList[i].QualifierList != null)
                    SetScenarioCheck(i);   
            }
            return countOfChecks;
        }

        // This is to update the ScenarioTree at start of distribution.
        //Sets scenario checkbox to checked/unchecked/indeterminate
        public void UpdateScenarioCheck(int scenarioIdx)
        {
            //qualifiers can be null here. ViewModel.ScenarioQualifierDisplayList
            if (scenarioIdx < 0 ||
                scenarioIdx >= ScenarioTreeList.Count ||
                ScenarioTreeList[scenarioIdx].QualifierList == null)
                return;

            // Out-of-range indexes and rows without qualifiers have already been turned away by
            // the guard above.
            SetScenarioCheck(scenarioIdx);
        }

        // This is used by all SetChecks everytime check is changed, at app startup
        // Sets scenario checkbox to checked/unchecked/indeterminate
        private void SetScenarioCheck(int scenarioIdx)
        {
            // Counts checked and unchecked qualifiers, stopping once both are seen because the
            // result is then mixed. Example: [true, false, true] stops after the second item and
            // gives null; [false, false] gives false; an empty list also gives false.
            int countNot = 0;
            int countChecked = 0;
            for (int j=0; j<ScenarioTreeList[scenarioIdx].QualifierList.Count; j++)
            {
                if (ScenarioTreeList[scenarioIdx].QualifierList[j].IsSelected == false)
                {
                    countNot++;
                }
                else
                    countChecked++;

                if (countNot > 0 && countChecked > 0) break;
            }

            if (countChecked == 0)
            {
                ScenarioTreeList[scenarioIdx].IsSelectedScenario = false;
            }
            else
            {
                if (countNot == 0)
                    ScenarioTreeList[scenarioIdx].IsSelectedScenario = true;
                else
                    ScenarioTreeList[scenarioIdx].IsSelectedScenario = null;
            }
        }

        // only works if scenario is default
        public void ScenarioCheckChanged(bool? isSelected, ScenarioTreeCl scenarioTreeCl)
        {
            // Applies a scenario checkbox change to the row of the shared ScenarioTreeViewModel
            // list that has the same scenario id, not to the passed object. Returns early without
            // marking dirty when the view model, its list or the row is missing, or when the new
            // state is null.
            if (ScenarioTreeViewModel.Instance is null)
                return;

            var listPreScreen = ScenarioTreeViewModel.Instance.ScenarioQualifierDisplayList;
            if (listPreScreen is null)
                return;

            var scenTreeCl = listPreScreen.FirstOrDefault(s => s.CorpScenarioId == scenarioTreeCl.CorpScenarioId);
            if (scenTreeCl is null)
                return;

            if (scenTreeCl.IsSelectedScenario != isSelected)
                scenTreeCl.IsSelectedScenario = isSelected;

            var idx = listPreScreen.IndexOf(scenTreeCl);
            if (idx < 0 || idx >= listPreScreen.Count)
                return;

            if (isSelected is null) return;
            var selected = isSelected.Value;
            bool bScenFound = false;

            // Only the default scenario pushes the change to its children: default qualifiers are
            // forced on and the rest take the new value. Other scenarios change only their own
            // flag.
            if (scenTreeCl.IsDefault)
            {
                if (listPreScreen[idx].QualifierList is null) return;
                for (int iQual = 0; iQual < listPreScreen[idx].QualifierList.Count; iQual++)
                {
                    if (listPreScreen[idx].QualifierList[iQual].IsDefault)
                    {
                        listPreScreen[idx].QualifierList[iQual].IsSelected = true; // always on. We cannot clear the default and select others.
                        bScenFound = true;
                    }
                    else if (listPreScreen[idx].QualifierList[iQual].IsDefault == false)
                    {
                        listPreScreen[idx].QualifierList[iQual].IsSelected = selected;
                    }
                }
            }

            // this is duplicate code from UcScenarioTree
            if (ScenarioTreeViewModel.Instance.IsDirty == false)
                ScenarioTreeViewModel.Instance.IsDirty = true;

            // The tri-state is recomputed only when a default qualifier was found;
            // SetScenarioCheck reads ScenarioTreeList at the index taken from the display list.
            if (bScenFound)
                SetScenarioCheck(idx);
        }
    }
}
