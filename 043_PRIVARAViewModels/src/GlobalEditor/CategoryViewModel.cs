/*
 * Wraps a group option as a category node. It copies the group's id and label into CategoryId and
 * CategoryName and starts with an empty Actions list for the actions shown under it. IsExpanded
 * holds the node's expansion state.
 */
using System;
using System.Collections.ObjectModel;
using PRIVARA.GlobalEditor;

namespace PRIVARA.ViewModels.GlobalEditor
{
    public class CategoryViewModel : PhdBaseViewModel
    {
        #region Members
        private readonly GeGroupOption _model;
        private ObservableCollection<ActionViewModel> _actions;
        private string _categoryName;
        private bool _isExpanded;
        #endregion

        #region Constructors
        /// <summary>
        /// A null group option throws ArgumentNullException.
        /// </summary>
        public CategoryViewModel(GeGroupOption model)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            _model = model;

            InitializeViewModel();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Set from the model's GroupOptionId at construction; as a plain auto-property it raises
        /// no change notice when set later.
        /// </summary>
        public int CategoryId { get; set; }

        public GeGroupOption Model { get { return _model; } }

        public ObservableCollection<ActionViewModel> Actions
        {
            get { return _actions; }
            set
            {
                _actions = value;
                OnPropertyChanged("Actions");
            }
        }

        public string CategoryName
        {
            get { return _categoryName; }
            set
            {
                if (_categoryName == value)
                    return;

                _categoryName = value;
                OnPropertyChanged("CategoryName");
            }
        }

        /// <summary>
        /// Unlike CategoryName, raises a change notice even when the new value is the same as the
        /// old one.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }
        #endregion

        #region Private Methods
        private void InitializeViewModel()
        {
            Actions = new ObservableCollection<ActionViewModel>();

            CategoryId = _model.GroupOptionId;
            CategoryName = _model.Label;
        }
        #endregion
    }
}
