using System;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.Dialog
{
    /// <summary>
    /// Dialog View Model Interface
    /// </summary>
    public interface IDialogViewModel
	{
		/// <summary>
		/// Qualifies the form identity of a dialog.
		/// </summary>
		string FormIdQualifier { get; set; }

		/// <summary>
		/// Dialog Title
		/// </summary>
		string DialogTitle { get; set; }

		/// <summary>
		/// Dialog right title
		/// </summary>
		string DialogRightTitle { get; set; }


		/// <summary>
		/// Show Maximize button on the dialog
		/// </summary>
		bool CanResize { get; set; }

		/// <summary>
		/// Default width of the dialog
		/// </summary>
		double DefaultWidth { get; set; }

		/// <summary>
		/// Automation identifier
		/// </summary>
		string AutomationId { get; set; }

		/// <summary>
		/// Default height of the dialog
		/// </summary>
		double DefaultHeight { get; set; }

		/// <summary>
		/// Minimum width of the dialog
		/// </summary>
		double MinimumWidth { get; set; }

		/// <summary>
		/// Minimum height of the dialog
		/// </summary>
		double MinimumHeight { get; set; }

		/// <summary>
		/// Indicates the dialog result
		/// </summary>
		PrivaraDialogResults DialogResult { get; set; }

		/// <summary>
		/// An action to be called when dialog closes
		/// </summary>
		Action<PrivaraDialogResults> OnDialogClosed { get; set; }

		/// <summary>
		/// A function to be called before the dialog is closed, 
		/// a returned value of true would close the dialog window, anything else would cause it to stay open
		/// The dialog results are passed as value to the action <see cref="OnDialogClosed"/> if all is well
		/// </summary>
		Func<bool, bool> CanCloseDialog { get; set; }

		/// <summary>
		/// Hide dialog close button
		/// </summary>
		bool HideDialogCloseButton { get; }

		/// <summary>
		/// Disposes the dialog view model
		/// </summary>
		void Dispose();

	}
}
