/*
 * Sets up the merge wizard step where the user chooses which kinds of case data the merge may
 * overwrite. LoadAvailableOptionsList builds a fixed tree: an "all case data" root, a group for
 * unqualified data with 8 leaves, and a group for qualified data with 12 leaves, each node
 * carrying a nullable overwrite flag. A property-changed handler on the tree sets OptionsSelected
 * from whichever option last changed. When AddAsNewOnNoMatch on Wizard.mergeVM is false and
 * OptionsSelected is false, it shows a warning, and CanToNextStep refuses to advance. On
 * advancing, the leaf flags are flattened into a label-to-bool dictionary stored on
 * Wizard.mergeVM.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.MergeWizard
{
    public class SelectMergeOptionsStepViewModel : MergeWizardStepViewModelBase
    {
        /// <summary>
        /// Starts true, and Init sets it to true again after loading the tree.
        /// </summary>
        private bool _DefaultOverwriteOption = true;
        /// <summary>
        /// Starts true, so CanToNextStep allows advancing until some option is switched off.
        /// </summary>
        private bool _optionsSelected = true;
        private Visibility _warningVisibility = Visibility.Collapsed;

        public SelectMergeOptionsStepViewModel()
        {
            InitializeCommands();
        }

        private void InitializeCommands()
        {
        }
        public override string StepName
        {
            get { return UIResources.MergeWizardSelectOptionsStepName; }
        }

        public override string HeadingText
        {
            get { return UIResources.MergeWizardSelectOptionsStepViewHeadingText; }
        }

        public override string NextButtonText
        {
            get { return UIResources.MergeWizardNextButtonTextMerge; }
        }

        public SortableObservableCollection<MergeMatchOptionViewModel> AvailableOptionsList { get; private set; }

        /// <summary>
        /// The setter does not raise PropertyChanged. It calls SetOverwriteForAllOptions, which
        /// needs AvailableOptionsList to be loaded first.
        /// </summary>
        public bool DefaultOverwriteOption
        {
            get { return _DefaultOverwriteOption; }
            set
            {
                _DefaultOverwriteOption = value;
                SetOverwriteForAllOptions();
            }
        }

        private void SetOverwriteForAllOptions()
        {
            // Only the top-level entries are set here. In the tree built below, that is the single
            // "all case data" root.
            foreach (var top in AvailableOptionsList)
            {
                top.IsAttributeOverWrittenDuringMerge = DefaultOverwriteOption;
            }
        }

        // Init
        protected internal override void Init()
        {
            LoadAvailableOptionsList();
            // Must come after LoadAvailableOptionsList, because the setter loops over
            // AvailableOptionsList, which is null before loading.
            DefaultOverwriteOption = true;

            OnPropertyChanged("AvailableOptionsList");
        }

        private void LoadAvailableOptionsList()
        {
            // Each child gets a Parent link to its group node, and each group links to this root.
            var allCaseData = new MergeMatchOptionViewModel { OptionLabel = UIResources.Allcasedata };

            var unqualifiedCaseData = new MergeMatchOptionViewModel { OptionLabel = UIResources.Unqualifiedcasedata, Parent = allCaseData };
            unqualifiedCaseData.ChildOptions = new SortableObservableCollection<MergeMatchOptionViewModel> {
                new MergeMatchOptionViewModel { OptionLabel = UIResources.GeneralInfo, Parent = unqualifiedCaseData },
                new MergeMatchOptionViewModel { OptionLabel = UIResources.CaseIdCodes, Parent = unqualifiedCaseData }, 
                new MergeMatchOptionViewModel { OptionLabel = UIResources.CaseMemos, Parent = unqualifiedCaseData }, 
                new MergeMatchOptionViewModel { OptionLabel = UIResources.MonthlyHistory, Parent = unqualifiedCaseData }, 
                new MergeMatchOptionViewModel { OptionLabel = UIResources.DailyData, Parent = unqualifiedCaseData }, 
                new MergeMatchOptionViewModel { OptionLabel = UIResources.TestData, Parent = unqualifiedCaseData }, 
                new MergeMatchOptionViewModel { OptionLabel = UIResources.GraphMerge, Parent = unqualifiedCaseData }, 
                new MergeMatchOptionViewModel { OptionLabel = UIResources.GraphNotes, Parent = unqualifiedCaseData }
            };

            var qualifiedCaseData = new MergeMatchOptionViewModel { OptionLabel = UIResources.Qualifiedcasedata, Parent = allCaseData };
            qualifiedCaseData.ChildOptions = new SortableObservableCollection<MergeMatchOptionViewModel> {
                new MergeMatchOptionViewModel { OptionLabel = UIResources.Projections, Parent = qualifiedCaseData },
                new MergeMatchOptionViewModel { OptionLabel = UIResources.Ownership, Parent = qualifiedCaseData }, 
                new MergeMatchOptionViewModel { OptionLabel = UIResources.Investments, Parent = qualifiedCaseData }, 
                new MergeMatchOptionViewModel { OptionLabel = UIResources.Prices, Parent = qualifiedCaseData }, 
                new MergeMatchOptionViewModel { OptionLabel = UIResources.Expenses, Parent = qualifiedCaseData }, 
                new MergeMatchOptionViewModel { OptionLabel = UIResources.Shrinkage, Parent = qualifiedCaseData }, 
                new MergeMatchOptionViewModel { OptionLabel = UIResources.PRMS, Parent = qualifiedCaseData }, 
                new MergeMatchOptionViewModel { OptionLabel = UIResources.EcoOptions, Parent = qualifiedCaseData }, 
                new MergeMatchOptionViewModel { OptionLabel = UIResources.Fiscalmodellinks, Parent = qualifiedCaseData }, 
                new MergeMatchOptionViewModel { OptionLabel = UIResources.Incrementals, Parent = qualifiedCaseData }, 
                new MergeMatchOptionViewModel { OptionLabel = UIResources.Recompletions, Parent = qualifiedCaseData }, 
                new MergeMatchOptionViewModel { OptionLabel = UIResources.Groupcasesettings, Parent = qualifiedCaseData }
            };

            allCaseData.ChildOptions = new SortableObservableCollection<MergeMatchOptionViewModel>();
            allCaseData.ChildOptions.Add(unqualifiedCaseData);
            allCaseData.ChildOptions.Add(qualifiedCaseData);

            AvailableOptionsList = new SortableObservableCollection<MergeMatchOptionViewModel>();
            AvailableOptionsList.Add(allCaseData);
            // Hooks OnOptionsChanged up as a property-changed handler on the options. Dispose
            // removes it before disposing the options.
            AvailableOptionsList.AddHandler(OnOptionsChanged);
        }

        /// <summary>
        /// Only the sender's flag counts, so the option that changed last decides the result. For
        /// example, switching off one leaf sets OptionsSelected to false even if every other leaf
        /// is still on. A null flag compares unequal to false, so it counts as selected.
        /// </summary>
        private void OnOptionsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (((MergeMatchOptionViewModel)sender).IsAttributeOverWrittenDuringMerge == false)
            {
                this.OptionsSelected = false;
            }
            else
            {
                this.OptionsSelected = true;
            }

            // The warning shows only when records with no match will not be added as new and the
            // last changed option is off. This is the same condition under which CanToNextStep
            // returns false.
            if (Wizard.mergeVM.AddAsNewOnNoMatch == false && this.OptionsSelected == false)
            {
                this.WarningVisibility = Visibility.Visible;
            }
            else
            {
                this.WarningVisibility = Visibility.Collapsed;
            }
        }

        public bool OptionsSelected
        {
            get { return _optionsSelected; }
            set
            {
                _optionsSelected = value;
                OnPropertyChanged("OptionsSelected");
            }
        }

        public override Visibility WarningVisibility
        {
            get { return _warningVisibility; }
            set
            {
                _warningVisibility = value;
                OnPropertyChanged("WarningVisibility");
            }
        }

        /// <summary>
        /// Only leaf options become dictionary entries, with a null flag stored as false. With the
        /// tree built above, the dictionary has 20 entries, keyed by their resource labels.
        /// </summary>
        protected internal override void ProcessBeforeGoingToNextStep()
        {
            this.IsStepDone = true;
            var optionsList = new Dictionary<string, bool>();

            foreach (var option in AvailableOptionsList)
            {
                if (option.ChildOptions.Any())
                {
                    GetChildOptions(option.ChildOptions, ref optionsList);
                }
                else
                {
                    // Dictionary.Add throws ArgumentException if two leaves share a label.
                    optionsList.Add(option.OptionLabel, option.IsAttributeOverWrittenDuringMerge.GetValueOrDefault());
                }
            }

            Wizard.mergeVM.MergeOverwriteOptions = optionsList;
        }

        // helper:
        private void GetChildOptions(SortableObservableCollection<MergeMatchOptionViewModel> mmoVmChildOptions, ref Dictionary<string, bool> mergeOverwriteOptions)
        {
            foreach (var childItem in mmoVmChildOptions)
            {
                if (childItem.ChildOptions.Any())
                {
                    GetChildOptions(childItem.ChildOptions, ref mergeOverwriteOptions);
                }
                else
                {
                    mergeOverwriteOptions.Add(childItem.OptionLabel, childItem.IsAttributeOverWrittenDuringMerge.GetValueOrDefault());
                }
            }
        }

        /// <summary>
        /// Returns false only when AddAsNewOnNoMatch is false and OptionsSelected is false. All
        /// other combinations allow advancing.
        /// </summary>
        protected internal override bool CanToNextStep()
        {
            var noneSelected = false;
            if(Wizard.mergeVM.AddAsNewOnNoMatch == false && this.OptionsSelected == false)
            {
                noneSelected = true;
            }

            if(noneSelected == true)
            {
                return false;
            }

            return true;
        }

        public override void Dispose()
        {
            AvailableOptionsList?.RemoveHandler(OnOptionsChanged);
            AvailableOptionsList?.ToList().ForEach(o => o.Dispose());
            AvailableOptionsList = null;
            Wizard?.CloseWizard();
            Wizard = null;
            LclEvent?.Dispose();
            base.Dispose();
        }
    }
}
