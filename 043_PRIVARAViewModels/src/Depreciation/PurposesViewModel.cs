using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.Depreciation
{
  /// <summary>
  /// View model for the depreciation purposes screen, where cash templates are grouped and
  /// purposes, investment categories and depreciation models are set up, shown as a data view plus
  /// per-purpose metadata.
  /// </summary>
  public class PurposesViewModel : DepreciationContentViewModel
  {
    #region [Class Variables]

    private ListCollectionView _investmentCategoriesView;
    private ListCollectionView _depreciationModelsView;
    private Tuple<ObservableCollection<PurposeConfigurationViewModel>, DataView> _purposes;
    private List<InvestmentCategoryViewModel> _investmentCategories;
    private List<DepreciationModelViewModel> _depreciationModels;
    private ObservableCollection<MenuItemViewModel> _addInvestmentCategoryMenuItems;
    private List<object> _lastExpandedItems;
    private string _modelsFilterText;
    private string _categoriesFilterText;
    private string _purposeToEdit;

    #endregion

    #region [Constructors]

    public PurposesViewModel()
    {
      _lastExpandedItems = new List<object>();
      InitializeSettings();
      InitializeCommands();
    }

    private void InitializeSettings()
    {
      Title = UIResources.DepreciationPurposesLabel;
      HeaderLabel = UIResources.DepreciationPurposesHeader;
      FilterLabel = UIResources.DepreciationPurposesFilterLabel;
      ShowExpansion = true;
      ShowGrouping = true;
      IsGrouped = true;
      ShowComplexAdd = true;
      DeleteToolTip = UIResources.DepreciationPurposesDeleteTemplateToolTip;
      AddToolTip = UIResources.DepreciationPurposesAddCashTemplateToolTip;
      SetPurposeNameCallback = SetPurposeName;
    }

    #endregion

    #region [Properties]

    #region [Commands]

    /// <summary>
    /// Delete a cash template.
    /// </summary>
    public ICommand DeleteCashTemplateCommand { get; private set; }

    /// <summary>
    /// Add purpose.
    /// </summary>
    public ICommand AddPurposeCommand { get; private set; }

    /// <summary>
    /// Delete a purpose.
    /// </summary>
    public ICommand DeletePurposeCommand { get; private set; }
    
    /// <summary>
    /// Menu item options for adding a new investment category
    /// </summary>
    public ICommand InvestmentCategoryMenuClickCommand { get; private set; }

    /// <summary>
    /// Add a specific investment category to a cash template.
    /// </summary>
    public ICommand AddInvestmentCategoryCommand { get; private set; }

    /// <summary>
    /// Add all investment categories to a cash template.
    /// </summary>
    public ICommand AddAllInvestmentCategoriesCommand { get; private set; }

    /// <summary>
    /// Handle dropping items.
    /// </summary>
    public ICommand DropItemsCommand { get; private set; }

    /// <summary>
    /// Handle dropping the add investment category item.
    /// </summary>
    public ICommand DropAddInvestmentCategoryCommand { get; private set; }

    /// <summary>
    /// Provides a function to name a Purpose.
    /// </summary>
    public Action<string, string> SetPurposeNameCallback { get; private set; }

    #endregion

    public Tuple<ObservableCollection<PurposeConfigurationViewModel>, DataView> Purposes 
    {
      get { return _purposes; }
      set
      {
        _purposes = value;
        OnPropertyChanged("Purposes");
      }
    }

    public string PurposeToEdit
    {
      get { return _purposeToEdit; }
      set
      {
        if (_purposeToEdit == value)
          return;
        _purposeToEdit = value;
        OnPropertyChanged("PurposeToEdit");
      }
    }

    public ListCollectionView InvestmentCategoriesView
    {
      get { return _investmentCategoriesView; }
      set
      {
        if (_investmentCategoriesView != null)
          _investmentCategoriesView.Filter = null;

        if (value != null)
          value.Filter = FilterInvestmentCategories;

        _investmentCategoriesView = value;
        OnPropertyChanged("InvestmentCategoriesView");
      }
    }

    public ListCollectionView DepreciationModelsView
    {
      get { return _depreciationModelsView; }
      set
      {
        if (_depreciationModelsView != null)
          _depreciationModelsView.Filter = null;

        if (value != null)
          value.Filter = FilterDepreciationModels;

        _depreciationModelsView = value;
        OnPropertyChanged("DepreciationModelsView");
      }
    }

    public ObservableCollection<MenuItemViewModel> AddInvestmentCategoryMenuItems
    {
      get { return _addInvestmentCategoryMenuItems; }
      set
      {
        _addInvestmentCategoryMenuItems = value;
        OnPropertyChanged(nameof(AddInvestmentCategoryMenuItems));
      }
    }

    public string ModelsFilterText
    {
      get { return _modelsFilterText; }
      set
      {
        if (_modelsFilterText == value)
          return;
        _modelsFilterText = value;
        OnPropertyChanged("ModelsFilterText");
        DepreciationModelsView.Refresh();
      }
    }

    public string CategoriesFilterText
    {
      get { return _categoriesFilterText; }
      set
      {
        if (_categoriesFilterText == value)
          return;
        _categoriesFilterText = value;
        OnPropertyChanged("CategoriesFilterText");
        InvestmentCategoriesView.Refresh();
      }
    }

    public override bool IsGrouped 
    { 
      get
      {
        return base.IsGrouped;
      }
      set
      {
        if (!value)
        {
          // Remember which groups were open before collapsing, so turning grouping back on can
          // reopen the same ones.
          _lastExpandedItems = ExpandedItems.ToList();
          CollapseAll();
        }

        //set the "is grouped" flag
        base.IsGrouped = value;

        //only allow expansion of items when grouping is true
        ShowExpansion = value;

        //reapply the expanded flag for each item now if we're back to grouping
        if (value)
        {
          // This list is the one saved when grouping was last turned off, or by the most recent
          // add or delete, so it can reopen items that no longer exist.
          foreach (object expandedItem in _lastExpandedItems)
          {
            ExpandItem(expandedItem);
          }
        }
      }
    }

    public string CashTemplateColumnName { get { return "Cash Template"; } }

    public string InvestmentCategoryColumnName { get { return "Investment"; } }

    #endregion
    
    #region [Methods]

    protected override string ValidateName(object dataItem, string oldValue, string newValue)
    {
      string labelValidationMsg = string.Empty;

      //can't allow empty names
      if (string.IsNullOrWhiteSpace(newValue))
      {
        labelValidationMsg = UIResources.DepreciationPurposesLabelEmptyError;
      }
      //can't allow same name as exists
      else if (Purposes.Item1.Any(config => string.Equals(config.PurposeLabel, newValue, StringComparison.CurrentCultureIgnoreCase) && !string.Equals(config.PurposeLabel, oldValue, StringComparison.CurrentCultureIgnoreCase)))
      {
        labelValidationMsg = UIResources.DepreciationPurposesLabelExistsError;
      }
      
      return labelValidationMsg;
    }

    private void AddPurposeExecute()
    {
      //get all expanded items and collapse them so group data model is refreshed
      _lastExpandedItems = ExpandedItems.ToList();
      // Collapsing before the data changes lets the grouped model be rebuilt; the saved list
      // reopens the same groups afterwards.
      CollapseAll();

      // The purpose is added first so that the reload below already contains it, along with its
      // metadata.
      var newPurposeName = DepreciationViewModel.PurposesData.AddPurpose();
      var newPurposes = DepreciationViewModel.PurposesData.LoadPurposes(false);
      var newPurposeConfigMetadata = DepreciationViewModel.PurposesData.LoadPurposeMetaData();
      Purposes = new Tuple<ObservableCollection<PurposeConfigurationViewModel>, DataView>(newPurposeConfigMetadata, newPurposes);

      //re-expand all items that where expanded
      foreach (object expandedItem in _lastExpandedItems)
      {
        ExpandItem(expandedItem);
      }

      // Queued on the dispatcher so that the edit request arrives after the view has bound to the
      // new Purposes tuple; set at once, the new row may not yet exist.
      Dispatcher.BeginInvoke(new Action(() =>
      {
        PurposeToEdit = newPurposeName;
      }));
    }

    private void AddCashTemplateExecute(int id)
    {
      //get all expanded items and collapse them so group data model is refreshed
      _lastExpandedItems = ExpandedItems.ToList();
      CollapseAll();
      
      DepreciationViewModel.PurposesData.AddCashTemplate(id);

      //re-expand all items that where expanded
      foreach (object expandedItem in _lastExpandedItems)
      {
        ExpandItem(expandedItem);
      }

      //expand the stuff in the new template so it's visible
      MenuItemViewModel menuItem = AddMenuItems.FirstOrDefault(menu => menu.Value == id);
      if (menuItem != null)
        ExpandCashTemplate(menuItem.Description);
    }

    private bool AddCashTemplateCanExecute(int id)
    {
      // Each cash template can be added once; its menu entry is disabled after that.
      return !DepreciationViewModel.PurposesData.CashTemplateExists(id);
    }

    private void InvestmentCategoryMenuClickExecute(string parameter)
    {
      // Selecting the clicked cash template name makes it the single selected item that the
      // add-category commands read as their target.
      SelectedItems.Clear();
      SelectedItems.Add(parameter);
    }

    private void AddInvestmentCategoryExecute(InvestmentCategoryViewModel parameter)
    {
      //re-validate that we can add this to the selected cash template
      if (!AddInvestmentCategoryCanExecute(parameter))
        return;

      //validate that we have some valid target data proceed
      string targetCashTemplate = SelectedItems[0] as string;
      if (string.IsNullOrEmpty(targetCashTemplate))
        return;

      //get all expanded items and collapse them so group data model is refreshed
      _lastExpandedItems = ExpandedItems.ToList();
      CollapseAll();

      DepreciationViewModel.PurposesData.AddInvestmentCategory(parameter.Model.InvestmentCatId, targetCashTemplate);

      //re-expand all items that where expanded
      foreach (object expandedItem in _lastExpandedItems)
      {
        ExpandItem(expandedItem);
      }

      //expand the stuff in the new template so it's visible
      ExpandCashTemplate(targetCashTemplate);
    }

    private bool AddInvestmentCategoryCanExecute(InvestmentCategoryViewModel parameter)
    {
      //if we don't have 1 selected item IE a Cash Template, then we can't do it
      if (SelectedItems == null || SelectedItems.Count != 1)
        return false;

      string targetCashTemplate = SelectedItems[0] as string;

      if (string.IsNullOrEmpty(targetCashTemplate))
        return false;

      return !DepreciationViewModel.PurposesData.InvestmentCategoryExists(parameter.Model.InvestmentCatId, targetCashTemplate);
    }

    private void AddAllInvestmentCategoriesExecute()
    {
      if (!AddAllInvestmentCategoriesCanExecute())
        return;

      //valid data, do the work if we can proceed
      string categoryName = SelectedItems[0] as string;
      if (string.IsNullOrEmpty(categoryName))
        return;

      //get all expanded items and collapse them so group data model is refreshed
      _lastExpandedItems = ExpandedItems.ToList();
      CollapseAll();

      // Categories already in the template are skipped, so running this again adds nothing twice.
      foreach (InvestmentCategoryViewModel item in _investmentCategories)
      {
        if (!DepreciationViewModel.PurposesData.InvestmentCategoryExists(item.Model.InvestmentCatId, categoryName))
          DepreciationViewModel.PurposesData.AddInvestmentCategory(item.Model.InvestmentCatId, categoryName);
      }

      //re-expand all items that where expanded
      foreach (object expandedItem in _lastExpandedItems)
      {
        ExpandItem(expandedItem);
      }

      //expand the stuff in the new template so it's visible
      ExpandCashTemplate(categoryName);
    }

    private bool AddAllInvestmentCategoriesCanExecute()
    {
      //if we don't have 1 selected item IE a Cash Template, then we can't do it
      if (SelectedItems == null || SelectedItems.Count != 1)
        return false;

      string categoryName = SelectedItems[0] as string;

      if (string.IsNullOrEmpty(categoryName))
        return false;

      //validate that all investments aren't already in this Cash Template
      return _investmentCategories.Any(item => !DepreciationViewModel.PurposesData.InvestmentCategoryExists(item.Model.InvestmentCatId, categoryName));
    }

    private void DeleteCashTemplateExecute(string parameter)
    {
      //can't delete empty string template
      if (string.IsNullOrWhiteSpace(parameter))
        return;

      string confirmation = string.Format(UIResources.DepreciationPurposesDeleteCashTemplateConfirmation, parameter);

      //give user a chance to cancel the operation
      ConfirmDelete(confirmation, response =>
      {
        if (!response)
          return;

        //delete the template from memory and DAL
        DepreciationViewModel.PurposesData.DeleteCashTemplate(parameter);
      });
    }

    protected override void DeleteExecute(object parameter)
    {
      //if the parameter isn't ok, we just skip this
      if (parameter == null)
        return;

      //get proper ViewModel
      DataRowView viewModel = parameter as DataRowView;

      if (viewModel == null)
        return;
      
      string investmentCategoryLabel = DepreciationViewModel.PurposesData.GetInvestmentCategoryLabel(viewModel);
      string cashTemplateLabel = DepreciationViewModel.PurposesData.GetCashTemplateLabel(viewModel);
      string confirmation = string.Format(UIResources.DepreciationPurposesDeleteInvestmentCategoryConfirmation, investmentCategoryLabel, cashTemplateLabel);

      //give the user a chance to cancel the operation
      ConfirmDelete(confirmation, response =>
      {
        if (!response)
          return;

        //get all expanded items and collapse them so group data model is refreshed
        _lastExpandedItems = ExpandedItems.ToList();
        CollapseAll();

        DepreciationViewModel.PurposesData.DeleteInvestment(viewModel);

        //re-expand all items that where expanded
        foreach (object expandedItem in _lastExpandedItems)
        {
          ExpandItem(expandedItem);
        }
      });
    }

    protected override void DeleteSelectedExecute()
    {
      //if we have no selected items this isn't a thing
      if (SelectedItems == null || SelectedItems.Count == 0)
        return;
      
      string confirmation;

      if (SelectedItems.Count == 1)
      {
        //get proper ViewModel
        DataRowView selectedItem = SelectedItems[0] as DataRowView;

        if (selectedItem == null)
          return;

        string investmentCategoryLabel = DepreciationViewModel.PurposesData.GetInvestmentCategoryLabel(selectedItem);
        string cashTemplateLabel = DepreciationViewModel.PurposesData.GetCashTemplateLabel(selectedItem);
        confirmation = string.Format(UIResources.DepreciationPurposesDeleteInvestmentCategoryConfirmation, investmentCategoryLabel, cashTemplateLabel);
      }
      else
      {
        //generic confirmation that is selection type agnostic
        confirmation = UIResources.DepreciationPurposesDeleteSelectedInvestmentCategoriesConfirmation;
      }

      //give the user a chance to cancel the operation
      ConfirmDelete(confirmation, response =>
      {
        if (!response)
          return;

        //get all expanded items and collapse them so group data model is refreshed
        _lastExpandedItems = ExpandedItems.ToList();
        CollapseAll();

        // Only data rows are deleted; selected cash template names and other objects are skipped.
        foreach (DataRowView selectedItem in SelectedItems.OfType<DataRowView>())
        {
          DepreciationViewModel.PurposesData.DeleteInvestment(selectedItem);
        }

        //re-expand all items that where expanded
        foreach (object expandedItem in _lastExpandedItems)
        {
          ExpandItem(expandedItem);
        }
      });
    }

    private void DeletePurposeExecute(string purposeName)
    {
      if (string.IsNullOrWhiteSpace(purposeName))
        return;

      //get all expanded items and collapse them so group data model is refreshed
      _lastExpandedItems = ExpandedItems.ToList();
      CollapseAll();

      DepreciationViewModel.PurposesData.DeletePurpose(purposeName);

      // The purposes are reloaded after deletion so the grid and the metadata no longer list the
      // deleted purpose.
      var newPurposes = DepreciationViewModel.PurposesData.LoadPurposes(false);
      var newPurposeConfigMetadata = DepreciationViewModel.PurposesData.LoadPurposeMetaData();
      Purposes = new Tuple<ObservableCollection<PurposeConfigurationViewModel>, DataView>(newPurposeConfigMetadata, newPurposes);

      //re-expand all items that where expanded
      foreach (object expandedItem in _lastExpandedItems)
      {
        ExpandItem(expandedItem);
      }
    }

    protected override bool ToggleAllExpandedCanExecute(bool allExpanded)
    {
      // Expanding or collapsing all only makes sense in grouped mode and when there is at least
      // one row.
      return IsGrouped && Purposes != null && Purposes.Item2 != null && Purposes.Item2.Count > 0;
    }

    private void DropItemsExecute(DropCommandParameterNew parameter)
    {
      // The drop arguments hold the column name of the target cell.
      string targetColumn = parameter.Arguments as string;

      if (string.IsNullOrWhiteSpace(targetColumn))
        return;

      if (parameter.Data == null)
        return;

      DataRowView cashTemplate = parameter.TargetObject as DataRowView;

      if (cashTemplate == null)
        return;

      InvestmentCategoryViewModel investmentCategory = parameter.Data as InvestmentCategoryViewModel;

      // An investment category takes priority; otherwise only a depreciation model can be set, in
      // the target column.
      if (investmentCategory != null)
      {
        DepreciationViewModel.PurposesData.SetInvestmentCategory(investmentCategory, cashTemplate);
        return;
      }

      DepreciationModelViewModel depreciationModel = parameter.Data as DepreciationModelViewModel;

      if (depreciationModel == null)
        return;

      DepreciationViewModel.PurposesData.SetDepreciationModel(depreciationModel, targetColumn, cashTemplate);
    }

    private bool DropItemsCanExecute(DropCommandParameterNew parameter)
    {
      // Drops are allowed only for power users while the database is in single-user mode.
      if (!CurrentUserClass.Instance.IsPowerUser ||
          !PRIVARA.PhdSql.Framework.Dal.PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
        return false;

      string targetColumn = parameter.Arguments as string;

      if (string.IsNullOrWhiteSpace(targetColumn))
        return false;

      if (parameter.TargetObject == null || parameter.Data == null)
        return false;

      DataRowView cashTemplate = parameter.TargetObject as DataRowView;

      if (cashTemplate == null)
        return false;


      InvestmentCategoryViewModel investmentCategory = parameter.Data as InvestmentCategoryViewModel;

      if (investmentCategory != null)
      {
        string cashTemplateName = DepreciationViewModel.PurposesData.GetCashTemplateLabel(cashTemplate);
        //if it's not investment or it already is in that cash template, we can't allow this drop to proceed
        return targetColumn == InvestmentCategoryColumnName && 
               !DepreciationViewModel.PurposesData.InvestmentCategoryExists(investmentCategory.Model.InvestmentCatId, cashTemplateName);
      }

      if (!(parameter.Data is DepreciationModelViewModel))
        return false;

      //depreciation models may only be dropped onto intangible or tangible columns
      return targetColumn.Contains("Intangible")
        || targetColumn.Contains("Tangible");
    }

    private void DropAddInvestmentCategoryExecute(DropCommandParameterNew parameter)
    {
      InvestmentCategoryViewModel category = parameter.Data as InvestmentCategoryViewModel;

      if (category == null)
        return;

      //get all expanded items and collapse them so group data model is refreshed
      _lastExpandedItems = ExpandedItems.ToList();
      CollapseAll();

      // The target is the cash template name, not a row, for this drop zone.
      string targetCashTemplate = parameter.TargetObject as string;
      DepreciationViewModel.PurposesData.AddInvestmentCategory(category.Model.InvestmentCatId, targetCashTemplate);
      // Once a real category is added, the placeholder "none" entry is removed from that template.
      DepreciationViewModel.PurposesData.RemoveNoneInvestmentCategory(targetCashTemplate);
      

      //re-expand all items that where expanded
      foreach (object expandedItem in _lastExpandedItems)
      {
        ExpandItem(expandedItem);
      }

      //expand the stuff in the new template so it's visible
      ExpandCashTemplate(targetCashTemplate);
    }

    private bool DropAddInvestmentCategoryCanExecute(DropCommandParameterNew parameter)
    {
      InvestmentCategoryViewModel category = parameter.Data as InvestmentCategoryViewModel;

      if (category == null)
        return false;

      if (!CurrentUserClass.Instance.IsPowerUser ||
          !PRIVARA.PhdSql.Framework.Dal.PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
        return false;

      // A category cannot be added twice to the same template.
      return !DepreciationViewModel.PurposesData.InvestmentCategoryExists(category.Model.InvestmentCatId, parameter.TargetObject as string);
    }
    
    /// <summary>
    /// Initialize Commands
    /// </summary>
    private void InitializeCommands()
    {
      DeleteCashTemplateCommand = new DelegateCommand<string>(DeleteCashTemplateExecute);
      AddPurposeCommand = new DelegateCommand(AddPurposeExecute);
      DeletePurposeCommand = new DelegateCommand<string>(DeletePurposeExecute);
      InvestmentCategoryMenuClickCommand = new DelegateCommand<string>(InvestmentCategoryMenuClickExecute);
      AddInvestmentCategoryCommand = new DelegateCommand<InvestmentCategoryViewModel>(AddInvestmentCategoryExecute, AddInvestmentCategoryCanExecute);
      AddAllInvestmentCategoriesCommand = new DelegateCommand(AddAllInvestmentCategoriesExecute, AddAllInvestmentCategoriesCanExecute);
      DropItemsCommand = new DelegateCommand<DropCommandParameterNew>(DropItemsExecute, DropItemsCanExecute);
      DropAddInvestmentCategoryCommand = new DelegateCommand<DropCommandParameterNew>(DropAddInvestmentCategoryExecute, DropAddInvestmentCategoryCanExecute);
    }

    /// <summary>
    /// Based on present cash templates, present quick insert menu options.
    /// </summary>
    /// <param name="cashTemplates">Cash Template options</param>
    private ObservableCollection<MenuItemViewModel> GenerateCashTemplateMenuItems(IEnumerable<KeyValuePair<int, string>> cashTemplates)
    {
      ObservableCollection<MenuItemViewModel> items = new ObservableCollection<MenuItemViewModel>();
      foreach (var template in cashTemplates)
      {
        items.Add(new MenuItemViewModel
        {
          Command = new DelegateCommand<int>(AddCashTemplateExecute, AddCashTemplateCanExecute),
          CommandParameter = template.Key,
          Description = template.Value,
          Value = template.Key
        });
      }
      return items;
    }

    /// <summary>
    /// Based on present investment categories, present quick insert buttons in column header
    /// </summary>
    private ObservableCollection<MenuItemViewModel> GenerateAddInvestmentCategoryMenuItems()
    {
      ObservableCollection<MenuItemViewModel> items = new ObservableCollection<MenuItemViewModel>();

      foreach (InvestmentCategoryViewModel investmentCategory in _investmentCategories)
      {
        items.Add(new MenuItemViewModel
        {
          Command = AddInvestmentCategoryCommand, 
          CommandParameter = investmentCategory,
          Description = investmentCategory.Label,
          Value = 0
        });
      }

      //add an "<Add All>" option at the top
      items.Insert(0, new MenuItemViewModel
      {
        Command = AddAllInvestmentCategoriesCommand,
        CommandParameter = null,
        Description = "<Add All>",
        Value = 1
      });

      return items;
    }
    
    /// <summary>
    /// Filter Investment Categories
    /// </summary>
    /// <param name="viewModel">View Model</param>
    /// <returns>Is present in the view</returns>
    private bool FilterInvestmentCategories(object viewModel)
    {
      // An empty or whitespace filter shows every item; otherwise matching is a case-insensitive
      // substring match on the label.
      if (string.IsNullOrWhiteSpace(CategoriesFilterText))
        return true;

      InvestmentCategoryViewModel investmentCategory = viewModel as InvestmentCategoryViewModel;

      if (investmentCategory == null)
        return false;

      string filter = CategoriesFilterText.ToLower();
      return investmentCategory.Label.ToLower().Contains(filter);
    }

    /// <summary>
    /// Filter Depreciation Models
    /// </summary>
    /// <param name="viewModel">View Model</param>
    /// <returns>Is present in the view</returns>
    private bool FilterDepreciationModels(object viewModel)
    {
      if (string.IsNullOrWhiteSpace(ModelsFilterText))
        return true;

      DepreciationModelViewModel depreciationModel = viewModel as DepreciationModelViewModel;

      if (depreciationModel == null)
        return false;

      string filter = ModelsFilterText.ToLower();
      return depreciationModel.Label.ToLower().Contains(filter);
    }

    /// <summary>
    /// Attempt to update a purpose name
    /// </summary>
    /// <param name="originalName">Old name</param>
    /// <param name="newName">New name</param>
    private void SetPurposeName(string originalName, string newName)
    {
      // The rename is dropped without a message when validation fails; the error is reported
      // through ValidateName during editing.
      string validationMessage = ValidateName(null, originalName, newName);

      if (!string.IsNullOrWhiteSpace(validationMessage))
        return;

      DepreciationViewModel.PurposesData.SetPurposeName(originalName, newName);
    }

    private void ExpandCashTemplate(string templateName)
    {
      if (string.IsNullOrWhiteSpace(templateName))
        return;

      //expand  only the newly created cash template
      var newItem = new GroupDataItemViewModel
      {
        Path = new List<string> { templateName }
      };

      if (ExpandedItems.OfType<GroupDataItemViewModel>().Any(expandedItem => expandedItem.Key == newItem.Key))
        return;

      ExpandedItems.Add(newItem);
    }

    /// <summary>
    /// LoadData
    /// </summary>
    protected override void LoadData()
    {
      // The view filters are attached through the property setters, so the collection views must
      // be made after the lists are loaded.
      var purposes = DepreciationViewModel.PurposesData.LoadPurposes(true);
      var purposesConfig = DepreciationViewModel.PurposesData.LoadPurposeMetaData();
      Purposes = new Tuple<ObservableCollection<PurposeConfigurationViewModel>, DataView>(purposesConfig, purposes);
      _investmentCategories = DepreciationViewModel.InvestmentCategoriesData.LoadInvestmentCategories();
      _depreciationModels = DepreciationViewModel.DepreciationModelsData.LoadDepreciationModels(false);
      InvestmentCategoriesView = new ListCollectionView(_investmentCategories);
      DepreciationModelsView = new ListCollectionView(_depreciationModels);
      var cashTemplates = DepreciationViewModel.PurposesData.LoadCashTemplates();
      // The category menu uses AddInvestmentCategoryCommand, so it must be built after
      // InitializeCommands has run, which the constructor ensures.
      AddMenuItems = GenerateCashTemplateMenuItems(cashTemplates);
      AddInvestmentCategoryMenuItems = GenerateAddInvestmentCategoryMenuItems();
    }

    #endregion
  }
}
