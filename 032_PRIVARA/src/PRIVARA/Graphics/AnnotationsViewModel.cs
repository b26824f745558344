using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BralaNor;
using PRIVARA.Core;
using PRIVARA.Graphics.Annotations;
using PRIVARA.ViewModels;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Bindings for the notes tab of the graph properties dialog. The tab edits copies of the
    /// active graph's notes; applying saves the changed ones, cancelling drops the copies.
    /// </summary>
    public class AnnotationsViewModel : NotifiableDataViewModel, IGraphPropertyViewModel
    {
        private static AnnotationsViewModel _instance;
        private AnnotationDataWrapper _selectedAnnotation;

        private AnnotationsViewModel()
        {
            EditNoteCommand = new DelegateCommand<AnnotationDataWrapper>(item => SelectedAnnotation = item, item => item != null);
        }

        public static AnnotationsViewModel Instance => _instance ?? (_instance = new AnnotationsViewModel());

        public ObservableCollection<AnnotationDataWrapper> Annotations { get; } = new ObservableCollection<AnnotationDataWrapper>();

        /// <summary>
        /// Gets or sets the note being edited.
        /// </summary>
        public AnnotationDataWrapper SelectedAnnotation
        {
            get => _selectedAnnotation;
            set
            {
                _selectedAnnotation = value;
                OnPropertyChanged(nameof(SelectedAnnotation));
            }
        }

        public ICommand EditNoteCommand { get; }

        /// <summary>
        /// Fills the list with copies of the active graph's notes.
        /// </summary>
        public void Initialize()
        {
            Annotations.Clear();
            SelectedAnnotation = null;

            var graph = GraphManager.ActiveGraph;
            if (graph == null)
                return;

            foreach (var data in graph.AnnotationsList)
                Annotations.Add(new AnnotationDataWrapper(new AnnotationData(data), graph));
        }

        /// <summary>
        /// Adds a note, placed at the given plot fraction (the middle of the plot when none), and
        /// selects it for editing.
        /// </summary>
        public void AddNewAnnotation(Point? atRelativePoint)
        {
            var graph = GraphManager.ActiveGraph;
            if (graph == null)
                return;

            var data = new AnnotationData
            {
                X = atRelativePoint?.X ?? 0.5,
                Y = atRelativePoint?.Y ?? 0.5,
                GraphId = graph.GraphId,
                CaseId = graph.CaseId
            };
            var item = new AnnotationDataWrapper(data, graph);
            Annotations.Add(item);
            SelectedAnnotation = item;
        }

        /// <summary>
        /// Selects the note with the given id for editing.
        /// </summary>
        public void EditAnnotation(int commentId)
        {
            SelectedAnnotation = Annotations.FirstOrDefault(a => a.Data.NoteId == commentId);
        }

        public GraphPropertyViewModelSaveFlag SaveChanges()
        {
            var graph = GraphManager.ActiveGraph;
            if (graph == null)
                return GraphPropertyViewModelSaveFlag.SaveFailed;

            bool changed = false;
            foreach (var item in Annotations)
            {
                var saved = graph.AnnotationsList.FirstOrDefault(a => a.NoteId != null && a.NoteId == item.Data.NoteId);
                if (saved != null && saved.GetDalData().Equals(item.Data.GetDalData()))
                    continue;

                graph.GraphData.SaveGraphAnnotation(item.Data);
                changed = true;
            }

            if (!changed)
                return GraphPropertyViewModelSaveFlag.SaveSuccessful;

            GraphManager.IsDirty = true;
            Initialize();
            return GraphPropertyViewModelSaveFlag.RebuildGraph;
        }

        /// <summary>
        /// Drops the edited copies; the graph's notes stay as saved. Closing may always go on.
        /// </summary>
        public bool CancelChanges()
        {
            Annotations.Clear();
            SelectedAnnotation = null;
            return true;
        }

        public bool CanSaveChanges()
        {
            return true;
        }

        public bool TabHasError(out string error)
        {
            error = string.Empty;
            return false;
        }

        public void ReloadProductList()
        {
            foreach (var item in Annotations)
                item.UpdateLayers(item.Graph);
        }
    }
}
