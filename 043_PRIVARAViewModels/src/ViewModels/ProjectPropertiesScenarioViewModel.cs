/*
 * Holds the project scenarios that a ProjectScenarioCl work struct loads into the inherited
 * _workList. Load() loads without an id. The Load overloads that take pId reload for that id
 * unless a load is already in progress, clear the list first and move the current position to the
 * first item when anything was loaded. The indexer looks up and replaces entries by
 * ProjectScenarioId.
 */
#region

using System;
using System.Data;
using System.Linq;
using PRIVARA.Constants;

#endregion

namespace PRIVARA.ViewModels.ViewModels
{
    public class ProjectPropertiesScenarioViewModel : PhdBaseViewModel<ProjectScenarioCl>
    {
        public ProjectPropertiesScenarioViewModel()
        {
            WorkStruct = new ProjectScenarioCl();
            ViewModelName = "ProjectPropertiesScenarioViewModel";
        }

        public override void Load()
        {
            WorkStruct.LoadList(_workList);
        }

        public override ProjectScenarioCl this[ProjectScenarioCl index]
        {
            get
            {
                // Returns the first entry with a matching ProjectScenarioId. When nothing matches,
                // it returns a new empty ProjectScenarioCl rather than null.
                var rValue = new ProjectScenarioCl();
                foreach (var workItem in _workList.Where(t => t.ProjectScenarioId == index.ProjectScenarioId))
                {
                    rValue = workItem;
                    break;
                }

                return rValue;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Replaces the first matching entry in place. The list changes only when a
                // position is found.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ProjectScenarioId == index.ProjectScenarioId));
                if (pos >= 0) _workList[pos] = value;
            }
        }

        public void Load(int pId, bool pLoad)
        {
            // Does nothing while any load is in progress; with pLoad true, Loading is on while the
            // list is reloaded.
            if (Loading != 0)
            {
                return;
            }

            if (pLoad)
            {
                IncLoading();
            }

            ReloadList(pId);

            if (pLoad)
            {
                DecLoading();
            }
        }

        public void Load(int pId)
        {
            // Does nothing while any load is in progress.
            if (Loading != 0)
            {
                return;
            }

            ReloadList(pId);
        }

        private void ReloadList(int pId)
        {
            // Cleared first so that the list holds only the scenarios loaded for pId.
            _workList.Clear();
            WorkStruct.LoadList(_workList, pId);

            if (!WorkList.Any())
            {
                return;
            }

            // The first loaded scenario becomes the current item. An empty list leaves the
            // position as it is.
            WorkList.MoveCurrentToFirst();
        }
    }
}
