/*
 * Presents one editor option as a list of action labels and, for the chosen action, a list of step
 * editors. Choosing an action writes that action back to the option's model, clears the old
 * editors and builds new ones: either every step, or only the comma-separated step indexes the
 * action lists. The view model listens to each editor's Value changes. When the following step
 * requires the one before, it asks the shared global editor to reload that step and refreshes its
 * editor. Lines follows the tallest editor built so far, so the view can size the row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PRIVARA.GlobalEditor;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities;

namespace PRIVARA.ViewModels.GlobalEditor
{
    public class ActionViewModel : PhdBaseViewModel
    {
        #region Members
        /// <summary>
        /// DisplaySteps value meaning every step of the option is shown, rather than a list of step
        /// indexes.
        /// </summary>
        private const string DisplayAllStepsString = "All";
        /// <summary>
        /// Property name an editor raises when its value changes; only this name triggers reloading
        /// of a dependent next step.
        /// </summary>
        private const string EditorValuePropertyName = "Value";

        private readonly StandardEditorOption _model;
        private ObservableCollection<EditorViewModel> _editors;
        private ObservableCollection<string> _actions;
        private string _selectedAction;
        private string _fieldName;
        private int _lines;
        #endregion

        #region Constructors
        /// <summary>
        /// A null model throws ArgumentNullException; initialization reads the model's label and
        /// actions, so it must be stored first.
        /// </summary>
        public ActionViewModel(StandardEditorOption model)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            _model = model;
            InitializeViewModel();
        }
        #endregion

        #region Public Properties
        public StandardEditorOption Model { get { return _model; } }

        public ObservableCollection<EditorViewModel> Editors
        {
            get { return _editors; }
            set
            {
                _editors = value;
                OnPropertyChanged("Editors");
            }
        }

        public ObservableCollection<string> Actions
        {
            get { return _actions; }
            set
            {
                _actions = value;
                OnPropertyChanged("Actions");
            }
        }

        /// <summary>
        /// Setting the same label again is ignored, so the editors are not rebuilt. A new label
        /// first updates the model's current action and then rebuilds the editor list.
        /// </summary>
        public string SelectedAction
        {
            get { return _selectedAction; }
            set
            {
                if (_selectedAction == value)
                    return;

                _selectedAction = value;
                OnPropertyChanged("SelectedAction");

                UpdateModelSelectedAction();
                PopulateEditors();
            }
        }

        public string FieldName
        {
            get { return _fieldName; }
            set
            {
                if (_fieldName == value)
                    return;

                _fieldName = value;
                OnPropertyChanged("FieldName");
            }
        }

        /// <summary>
        /// Text lines the row needs: reset to 1 when editors are cleared, then raised to the
        /// largest Lines of any editor created after that.
        /// </summary>
        public int Lines
        {
            get { return _lines; }
            set
            {
                if (_lines == value)
                    return;

                _lines = value;
                OnPropertyChanged("Lines");
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Handles an editor's Value change. It finds the next editor, skipping one static-text
        /// step, and reloads that step only if it requires the previous one. Example: with editors
        /// [A, static, C], changing A moves to C at index 2; if C requires previous, LoadNextStep
        /// gets index 2 and C then refreshes.
        /// </summary>
        private void EditorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var changedEditor = sender as EditorViewModel;

            if (e.PropertyName != EditorValuePropertyName)
                return;

            var editorIndex = Editors.IndexOf(changedEditor) + 1;
            if (editorIndex >= Editors.Count)
                return; // User changed the last editor.

            var nextEditor = Editors[editorIndex];
            // Only one static-text step is skipped; a second one in a row is treated as the next
            // step.
            if (nextEditor.StepType == ActionStepTypeEnum.StaticText)
            {
                // Skip the 'begintransaction' step and move to the next one
                editorIndex = Editors.IndexOf(nextEditor) + 1;
                if (editorIndex >= Editors.Count)
                    return; // User changed the last editor.

                nextEditor = Editors[editorIndex];
            }

            if (!nextEditor.RequiresPrevious)
                return;

            // map[0] is the group index and map[1] the field index within the selected options;
            // null means this option is not among them, so nothing is reloaded.
            var globalUtils = new GlobalEditorDataUtilities();
            var map = globalUtils.GetSelectedOptionIndexMap(Model);
            if (map == null)
                return;

            // Recalculate the next step
            GlobalEditors.Instance.LoadNextStep(map[0], map[1], editorIndex, Model);
            // Rebuilds the editor's values from its step, which LoadNextStep has just reloaded.
            nextEditor.Refresh();
        }

        /// <summary>
        /// Starts with an empty editor list and one label per model action. A lone action is
        /// selected at once, which builds its editors straight away.
        /// </summary>
        private void InitializeViewModel()
        {
            Editors = new ObservableCollection<EditorViewModel>();
            _actions = new ObservableCollection<string>();

            FieldName = _model.Label;
            foreach (var action in _model.UserFieldActions.Actions)
            {
                _actions.Add(action.Label);
            }

            // Set before any editors are built, so an editor that asks for more lines still
            // raises it.
            Lines = 1;

            // With two or more actions nothing is selected, so no editors exist until the user
            // picks one.
            if (_actions.Count == 1)
                SelectedAction = _actions[0];
        }

        /// <summary>
        /// Matches the selected label to a model action; when none matches, the model's current
        /// action is left as it was.
        /// </summary>
        private void UpdateModelSelectedAction()
        {
            var selectedAction = _model.UserFieldActions.Actions.FirstOrDefault(action => action.Label == SelectedAction);
            if (selectedAction == null)
                return;

            _model.UserFieldActions.CurrentSelectedAction = selectedAction.Action;
        }

        /// <summary>
        /// Rebuilds Editors for the selected action; an empty selection or an unknown label leaves
        /// the list empty.
        /// </summary>
        private void PopulateEditors()
        {
            ClearEditors();

            if (string.IsNullOrEmpty(SelectedAction))
                return;

            var action = _model.UserFieldActions.Actions.FirstOrDefault(x => x.Label == SelectedAction);
            if (action == null)
                return;

            if (action.DisplaySteps == DisplayAllStepsString)
            {
                // Collects the editors that already hold exactly one non-empty value and are not
                // the last step. Once all editors exist, a Value change is replayed for each of
                // them, so dependent next steps load from those preset values.
                var editors = new List<EditorViewModel>();
                foreach (var step in _model.GeActionSteps)
                {
                    var editor = CreateEditorViewModel(step);
                    editor.FunctionType = _model.ProcessFunction;
                    Editors.Add(editor);

                    if (editor.Values.Count == 1 && step != _model.GeActionSteps.Last() && editor.Values[0] != "")
                        editors.Add(editor);
                }

                editors.ForEach(x => EditorPropertyChanged(x, new PropertyChangedEventArgs(EditorValuePropertyName)));
                return;
            }

            // Otherwise DisplaySteps lists step indexes; for example "0,2" shows steps 0 and 2 in
            // that order. Entries that aren't numbers, or are negative, are skipped.
            var steps = action.DisplaySteps.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var step in steps)
            {
                int stepIndex;
                if (!int.TryParse(step, out stepIndex) || stepIndex < 0)
                    continue;

                var actionStep = _model.GeActionSteps[stepIndex];
                var editor = CreateEditorViewModel(actionStep);
                editor.FunctionType = _model.ProcessFunction;
                Editors.Add(editor);
            }
        }

        /// <summary>
        /// Creates the editor for a step, raises Lines if the editor needs more, and subscribes to
        /// its changes; ClearEditors and Dispose remove that subscription.
        /// </summary>
        private EditorViewModel CreateEditorViewModel(GeActionStep step)
        {
            var editor = new EditorViewModel(step, _model.ProcessFunction);
            if (Lines < editor.Lines)
                Lines = editor.Lines;
            editor.PropertyChanged += EditorPropertyChanged;

            return editor;
        }

        /// <summary>
        /// Lines is reset before the new editors are built, and handlers are removed before
        /// clearing, so old editors no longer trigger reloads.
        /// </summary>
        private void ClearEditors()
        {
            Lines = 1;
            UnregisterEditorEvents();
            Editors.Clear();
        }

        private void UnregisterEditorEvents()
        {
            foreach (var editor in Editors)
            {
                editor.PropertyChanged -= EditorPropertyChanged;
            }
        }

        #endregion

        /// <summary>
        /// Removes the handlers from all current editors after the base dispose.
        /// </summary>
        protected override void Dispose(bool native)
        {
            base.Dispose(native);
            UnregisterEditorEvents();
        }
    }
}
