using System.Collections.Generic;
using System.Linq;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.Depreciation.Data
{
    /// <summary>
    /// Loads, edits, adds and deletes report categories, keeping a local list alongside the view
    /// model's collection.
    /// </summary>
    public class ReportCategoriesData
    {
        #region - [Members]

        /// <summary>
        /// List of report category view models backed by the report category model data.
        /// </summary>
        private IList<ReportCategoryViewModel> _reportCategories;

        #endregion
        #region - [Methods]

        public IList<ReportCategoryViewModel> LoadReportCategories()
        {
            var categories = ReportCategoryClass.ReportCategoryClassInstance.getAll();
            // Replaces the cached list, so view models handed out earlier are no longer in it.
            _reportCategories = categories.Select(model => new ReportCategoryViewModel(model)).ToList();
            return _reportCategories;
        }

        /// <summary>
        /// Saves the report category contained in the specified view model to the database.
        /// </summary>
        /// <param name="viewModel"><see cref="ReportCategoryViewModel"/> which contains the
        /// model data which will be saved.</param>
        public void SaveReportCategory(ReportCategoryViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new System.ArgumentNullException("viewModel");
            }

            try
            {
                ReportCategoryClass.ReportCategoryClassInstance.setById(viewModel.Model);
                // The dirty flag is cleared only when setById returns without throwing.
                viewModel.IsDirty = false;
            }
            catch (System.Exception ex)
            {
                // Rewrapping keeps the original as the inner exception but changes the outer type
                // to Exception.
                throw new System.Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Adds a new report category to the specified model's collection of report categories
        /// and the database's collection of report categories.
        /// </summary>
        /// <param name="viewModel">View model containing the collection of report categories which
        /// a new will be applied to.</param>
        /// <returns>The newly added report category.</returns>
        public ReportCategoryViewModel AddReportCategory(ReportCategoriesViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new System.ArgumentNullException("viewModel");
            }

            var newCategory = new ReportCategoryViewModel();
            // The model goes into the shared work list at once; the name is assigned afterwards on
            // the view model.
            ReportCategoryClass.ReportCategoryClassInstance.WorkList.Add(newCategory.Model);
            
            // Generate a default name for the new report which does not conflict with existing report category names.
            var name = DepreciationDataUtility.GetUniqueName(
                   viewModel.ReportCategories.Select(category => category.Label).ToList(),
                   UIResources.DepreciationNewReportCategoryName);
            
            newCategory.Label = name;
            // Throws if nothing has been loaded yet, since _reportCategories is still null.
            _reportCategories.Add(newCategory);
            viewModel.ReportCategories.Add(newCategory);
            return newCategory;
        }

        public void DeleteReportCategory(ReportCategoriesViewModel viewModel, ReportCategoryViewModel reportCategory)
        {
            if (viewModel == null)
            {
                throw new System.ArgumentNullException("viewModel");
            }

            if (reportCategory == null)
            {
                throw new System.ArgumentNullException("reportCategory");
            }

            // A category not in the collection is ignored without error; deletion only marks the
            // model's status and the view model as dirty, it saves nothing.
            if (viewModel.ReportCategories.Contains(reportCategory))
            { 
                reportCategory.Model.Status = Common.RecordStatus.Delete;
                viewModel.ReportCategories.Remove(reportCategory);
                if (_reportCategories != null)
                {
                    _reportCategories.Remove(reportCategory);
                }
                reportCategory.Dispose();
                viewModel.IsDirty = true;
            }
        }

        public ReportCategoryViewModel GetReportCategoryById(int id)
        {
            if (_reportCategories == null || _reportCategories.Count == 0)
            {
                // An empty list triggers a reload on every call, so an empty table hits the
                // database each time.
                LoadReportCategories();
            }

            if (_reportCategories == null || _reportCategories.Count == 0)
            {
                return null;
            }

            return _reportCategories.FirstOrDefault(reportCategory => reportCategory.ReportCategoryId == id);
        }

        public ReportCategoryViewModel GetFirstReportCategory()
        {
            if (_reportCategories == null || _reportCategories.Count == 0)
            {
                LoadReportCategories();
            }

            if (_reportCategories == null || _reportCategories.Count == 0)
            {
                return null;
            }

            return _reportCategories[0];
        }

        #endregion
    }
}
