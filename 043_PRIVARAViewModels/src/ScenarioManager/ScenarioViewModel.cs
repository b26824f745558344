using System;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.ScenarioManager
{
    /// <summary>
    /// One scenario of the scenario manager: wraps a ScenarioStruc and holds its place in the
    /// scenario links (parent link, child link or none).
    /// </summary>
    public class ScenarioViewModel : PhdBaseViewModel
    {
        private bool _isInLinks, _isParentLink, _isReadOnly, _allCases;
        private int _parentId = -1;

        public ScenarioViewModel(ScenarioStruc model)
        {
            Model = model;
        }

        public ScenarioStruc Model { get; private set; }

        public int Id => Model.CorpScenarioId;

        public string Label
        {
            get => Model.Label;
            set
            {
                if (Model.Label == value) return;
                var oldLabel = Model.Label;
                Model.Label = value;
                SetDirty();
                OnPropertyChanged("Label");
                // CorpScenarioUIClass renames the label-keyed links; the cases tab renames the
                // pending case rows.
                PhdEventMgrCl.EventManager.Fire("ScenarioLabelChanged", this, new PhdDbEventArgs<ScenarioStruc>(Model, "ScenarioLabelChanged"));
                PhdEventMgrCl.EventManager.Fire("ScenarioRenamed", this, new PhdEventArgs<string>("ScenarioRenamed", new[] { oldLabel, value }));
            }
        }

        public string Abbreviation
        {
            get => Model.Abbr;
            set
            {
                if (Model.Abbr == value) return;
                Model.Abbr = value;
                SetDirty();
                OnPropertyChanged("Abbreviation");
                OnPropertyChanged("DisplayLabel");
            }
        }

        /// <summary>Name and abbreviation as shown in lists: Name (Abbr).</summary>
        public string DisplayLabel => Label + " (" + Abbreviation + ")";

        /// <summary>The scenario named Default.</summary>
        public bool IsDefault => Label == UIResources.Default;

        /// <summary>True when the scenario is a parent or a child in the scenario links.</summary>
        public bool IsInLinks
        {
            get => _isInLinks;
            set { _isInLinks = value; OnPropertyChanged("IsInLinks"); }
        }

        public bool IsParentLink
        {
            get => _isParentLink;
            set { _isParentLink = value; OnPropertyChanged("IsParentLink"); }
        }

        /// <summary>Id of the parent-link scenario a child-link scenario follows; -1 when none.</summary>
        public int ParentId
        {
            get => _parentId;
            set { _parentId = value; OnPropertyChanged("ParentId"); }
        }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set { _isReadOnly = value; OnPropertyChanged("IsReadOnly"); }
        }

        /// <summary>True when the scenario holds every case.</summary>
        public bool AllCases
        {
            get => _allCases;
            set { _allCases = value; OnPropertyChanged("AllCases"); }
        }

        protected override void SetDirty()
        {
            if (IsDirty)
                return;
            if (Model.Status == PRIVARA.Common.RecordStatus.Clean)
            {
                Model.Status = PRIVARA.Common.RecordStatus.Change;
            }
            IsDirty = true;
        }

        public override string ToString()
        {
            return Label ?? string.Empty;
        }
    }
}
