/*
 * A dialog view model whose Apply command passes the dialog to the FinishEditing callback and
 * closes the dialog only when that callback returns true. The callback accepts everything by
 * default, and the name and type flags are plain properties with no change notification, for the
 * caller to read inside that callback.
 */
using System;

using PRIVARA.Core;
using PRIVARA.Common;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.ViewModels;

namespace PRIVARA.ViewModels
{
    public class EditGroupsAssignViewModel : DialogViewModel
    {
        #region Events

        /// <summary>
        /// Replace this before showing the dialog to validate or save the input; returning false
        /// keeps the dialog open with its edits.
        /// </summary>
        public Func<EditGroupsAssignViewModel, bool> FinishEditing = v => true;

        #endregion Events

        #region Constructor

        public EditGroupsAssignViewModel()
        {
            DialogTitle = "Add ID Code";

            ApplyCommand = new DelegateCommand(Apply);
        }
        #endregion Constructor

        #region Properties

        public string GroupName { get; set; }

        public string IdCodeName { get; set; }
        public bool IsPortfolio { get; set; }
        public bool IsCase { get; set; }

        public bool IsString { get; set; }
        public bool IsDate { get; set; }
        public bool IsNumber { get; set; }


        #endregion Properties

        #region Commands

        public DelegateCommand ApplyCommand { get; set; }
                
        #endregion Commands
        
        #region Methods

        private void Apply()
        {
            // On false nothing happens, so the user stays in the dialog.
            if (FinishEditing(this))
            {
                DialogService.Instance.CloseDialogByViewModel(this);
            }
            
        }
        #endregion Methods
    }
}
