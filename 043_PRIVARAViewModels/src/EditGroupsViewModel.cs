/*
 * Edits a list of groups in a resizable dialog, building on a shared list editor that is set to
 * keep at least one item and reject duplicate names. Items are added as CustomOptionsListItem,
 * either with a group type and a count of assigned members or with a value text. The delete checks
 * allow removing only items with no assigned members, and only while MinItemCount items remain
 * afterwards. The IDialogViewModel settings are plain properties, and the result starts as Cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.ViewModels;

namespace PRIVARA.ViewModels
{
    public class EditGroupsViewModel : ItemsListEditorViewModel, IDialogViewModel
    {
        #region Constructor

        string _automationId;

        public EditGroupsViewModel() : base(true)
        {
            DialogTitle = "Edit Groups";
            DialogRightTitle = string.Empty;
            CanResize = true;
            MinimumHeight = 272;
            MinimumWidth = 380;
            DefaultWidth = 480;
            DefaultHeight = 348;
            // The result stays Cancel unless something sets it, so closing without an action
            // reports a cancel.
            DialogResult = PrivaraDialogResults.Cancel;

            MinItemCount = 1;
            DisallowDuplicateNames = true;
            
        }
        #endregion Constructor

        #region Methods

        /// <summary>
        /// Unlike the override below, this overload does not raise CanExecuteChanged on the add and
        /// delete commands.
        /// </summary>
        public void AddItem(string displayText, object data, int assignedCount, string groupType)
        {
            var item = new CustomOptionsListItem { Display = displayText, Data = data, GroupType = groupType, AssignedItemCount = assignedCount };

            Items.Add(item);
        }

        public override void AddItem(String displayText, String valueText, object data = null)
        {
            var item = new CustomOptionsListItem { Display = displayText, Value = valueText, Data = data };

            Items.Add(item);

            // Refreshing both commands lets delete become available once the item count exceeds
            // MinItemCount.
            AddItemCommand.RaiseCanExecuteChanged();
            DeleteItemCommand.RaiseCanExecuteChanged();

        }


        protected override bool CanDeleteSelection(CustomListItem selection)
        {
            var item = selection as CustomOptionsListItem;
            // Example with MinItemCount 1: among two items, one with zero assigned members can be
            // deleted; a lone item, or any item with assigned members, cannot.
            return item != null && item.AssignedItemCount == 0 && Items.Any() && Items.Count > MinItemCount;
        }

        protected override bool CanDeleteSelection(List<CustomListItem> selection)
        {
            // The selection must leave MinItemCount items behind: with 3 items and MinItemCount 1,
            // at most 2 may be selected, and every one must be a CustomOptionsListItem with no
            // assigned members.
            if(selection != null && selection.Any() && selection.Count <= Items.Count - MinItemCount)
                return selection.All(g => g is CustomOptionsListItem && ((CustomOptionsListItem) g).AssignedItemCount == 0);

            return false;
        }

        #endregion Methods

        #region Properties
        
        public string FormIdQualifier { get; set; }


        #endregion Properties        
        #region IDialogViewModel
        public string DialogTitle { get; set; }

        public string DialogRightTitle { get; set; }
        public bool CanResize { get; set; }
        public double DefaultHeight { get; set; }
        public double DefaultWidth { get; set; }
        public IEnumerable<IActionCommand> Commands { get; set; }
        public string AutomationId
        {
            get { return _automationId; }
            set
            {
                
                _automationId = value;
            }
        }

        public double MinimumHeight { get; set; }
        public double MinimumWidth { get; set; }
        public bool HasClosed { get; set; }
        public PrivaraDialogResults DialogResult { get; set; }
        public Action<PrivaraDialogResults> OnDialogClosed { get; set; }
        public Func<bool, bool> CanCloseDialog { get; set; }

        public bool HideDialogCloseButton
        {
            get { return false; }
        }

        public void Dispose()
        {            
        }
        #endregion
    }

}
