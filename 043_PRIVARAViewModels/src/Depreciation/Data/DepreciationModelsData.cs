using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Tbm;

namespace PRIVARA.ViewModels.Depreciation.Data
{
    /// <summary>
    /// Loads, adds, saves and deletes depreciation models and their segments through
    /// <see cref="ModelDepreciationClass"/>, and serves the method and convention lookups.
    /// </summary>
    public class DepreciationModelsData
    {
        private List<DepreciationModelViewModel> _models;
        private IList<KeyValuePair<int, string>> _methods;
        private IList<KeyValuePair<int, string>> _conventions;

        private static ModelDepreciationClass Table => ModelDepreciationClass.ModelDepreciationClassInstance;

        /// <summary>
        /// The models as view models; read again when reload is set or nothing was read yet.
        /// </summary>
        public List<DepreciationModelViewModel> LoadDepreciationModels(bool reload)
        {
            if (reload || _models == null)
            {
                _models = Table.getAll().Select(model => new DepreciationModelViewModel(model)).ToList();
            }
            return _models;
        }

        public IList<KeyValuePair<int, string>> LoadDepreciationMethods()
        {
            _methods = ModelDepreciationMethodsClass.ModelDepreciationMethodsClassInstance.getAll()
                .Select(method => new KeyValuePair<int, string>(method.ModelDepreciationMethodsId, method.Label)).ToList();
            return _methods;
        }

        public IList<KeyValuePair<int, string>> LoadConventions()
        {
            _conventions = Table.DeprConventions
                .Select(convention => new KeyValuePair<int, string>(convention.DeprConvetionId, convention.Label)).ToList();
            return _conventions;
        }

        /// <summary>
        /// The recovery periods offered for a model, sorted by years, with the optional period
        /// (-1) last. Each model gets its own list, since user periods are added to it.
        /// </summary>
        public ObservableCollection<RecoveryPeriodViewModel> LoadRecoveryPeriods()
        {
            var periods = new ObservableCollection<RecoveryPeriodViewModel>(
                new[] { 3, 5, 7, 10, 15, 20 }.Select(years => new RecoveryPeriodViewModel { Id = years, Label = $"{years} Years", IsEnabled = true }));
            periods.Add(new RecoveryPeriodViewModel { Id = -1, Label = "Optional", IsEnabled = true });
            return periods;
        }

        public KeyValuePair<int, string> GetDepreciationMethodById(int id)
        {
            return (_methods ?? LoadDepreciationMethods()).FirstOrDefault(method => method.Key == id);
        }

        public KeyValuePair<int, string> GetConventionById(int id)
        {
            return (_conventions ?? LoadConventions()).FirstOrDefault(convention => convention.Key == id);
        }

        /// <summary>
        /// Writes a new model ("New Model", "New Model 2", ...) and adds it to the screen's list.
        /// </summary>
        public DepreciationModelViewModel AddDepreciationModel(DepreciationModelsViewModel viewModel)
        {
            if (viewModel == null) { throw new ArgumentNullException(nameof(viewModel)); }
            var model = Table.AddModel();
            var newModel = new DepreciationModelViewModel(model);
            viewModel.Models.Add(newModel);
            _models?.Add(newModel);
            return newModel;
        }

        /// <summary>
        /// Marks the model deleted and takes it off the screen; the list's remove handler saves it.
        /// </summary>
        public void DeleteDepreciationModel(DepreciationModelsViewModel viewModel, DepreciationModelViewModel model)
        {
            model.Model.Status = RecordStatus.Delete;
            _models?.Remove(model);
            viewModel.Models.Remove(model);
            Table.WorkList.deleteElement(model.Model);
        }

        public void SaveDepreciationModel(DepreciationModelViewModel viewModel)
        {
            if (viewModel == null) { throw new ArgumentNullException(nameof(viewModel)); }
            try
            {
                Table.setById(viewModel.Model);
                viewModel.IsDirty = false;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Adds a segment for the next year, with a factor of 0, to the end of the model.
        /// </summary>
        public DepreciationModelSegmentViewModel AddSegmentToDepreciationModel(DepreciationModelViewModel model)
        {
            var segment = new ModelDepreciationSegmentStruc
            {
                ModelDepreciationId = model.Model.ModelsDepreciationId,
                Year = model.Segments.Count + 1,
                Value = 0,
                Status = RecordStatus.Insert
            };
            model.Model.segmentList.AddFromRead(segment);
            var segmentViewModel = new DepreciationModelSegmentViewModel(segment, model);
            model.Segments.Add(segmentViewModel);
            DepreciationDataUtility.SetDirty(model, model.Model);
            return segmentViewModel;
        }

        /// <summary>
        /// Takes the segment off the model; a saved one stays in the model's list marked deleted
        /// until the model is saved.
        /// </summary>
        public void DeleteSegmentFromDepreciationModel(DepreciationModelViewModel model, DepreciationModelSegmentViewModel segment)
        {
            model.Segments.Remove(segment);
            if (segment.Model.Status == RecordStatus.Insert) { model.Model.segmentList.deleteElement(segment.Model); }
            else { segment.Model.Status = RecordStatus.Delete; }
            DepreciationDataUtility.SetDirty(model, model.Model);
        }

        public void DeleteAllSegmentsFromDepreciationModel(DepreciationModelViewModel model)
        {
            foreach (var segment in model.Segments.ToList())
            {
                DeleteSegmentFromDepreciationModel(model, segment);
            }
        }
    }
}
