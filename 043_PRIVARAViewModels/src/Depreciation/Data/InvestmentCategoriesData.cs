using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.Depreciation.Data
{
    /// <summary>
    /// Loads, adds, saves and deletes investment categories, keeping a local list alongside the
    /// view model's collection.
    /// </summary>
    public class InvestmentCategoriesData
    {
        private List<InvestmentCategoryViewModel> _investmentCategories;

        private static CorpInvestmentCatClass Table => CorpInvestmentCatClass.CorpInvestmentCatClassInstance;

        public List<InvestmentCategoryViewModel> LoadInvestmentCategories()
        {
            _investmentCategories = Table.getAll().Select(model => new InvestmentCategoryViewModel(model)).ToList();
            return _investmentCategories;
        }

        public void SaveInvestmentCategory(InvestmentCategoryViewModel viewModel)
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
        /// Adds a new category with a name no other category has to the screen's list.
        /// </summary>
        public InvestmentCategoryViewModel AddInvestmentCategory(InvestmentCategoriesViewModel viewModel)
        {
            if (viewModel == null) { throw new ArgumentNullException(nameof(viewModel)); }

            var newCategory = new InvestmentCategoryViewModel();
            Table.WorkList.Add(newCategory.Model);
            newCategory.Label = DepreciationDataUtility.GetUniqueName(
                viewModel.InvestmentCategories.Select(category => category.Label).ToList(),
                UIResources.DepreciationNewInvestmentCategoryName);
            _investmentCategories?.Add(newCategory);
            viewModel.InvestmentCategories.Add(newCategory);
            return newCategory;
        }

        /// <summary>
        /// Marks the category deleted and takes it off the screen; the list's remove handler saves it.
        /// </summary>
        public void DeleteInvestmentCategory(InvestmentCategoriesViewModel viewModel, InvestmentCategoryViewModel category)
        {
            if (viewModel == null) { throw new ArgumentNullException(nameof(viewModel)); }
            if (category == null) { throw new ArgumentNullException(nameof(category)); }
            if (!viewModel.InvestmentCategories.Contains(category)) { return; }

            category.Model.Status = RecordStatus.Delete;
            _investmentCategories?.Remove(category);
            viewModel.InvestmentCategories.Remove(category);
        }
    }
}
