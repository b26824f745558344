using System;
using System.Windows.Input;

namespace PRIVARA.ViewModels.Flyout
{
	using Classes;
	using Dialog;
	using Interfaces;
	using Resources.Properties;

	/// <summary>
	/// Base for flyouts with Apply/Cancel commands and confirmation prompts keyed by an interaction
	/// key.
	/// </summary>
	public abstract class FlyoutViewModelBase : PhdBaseViewModel
	{
		/// <summary>
		/// Counts Initialize calls. Only the first call runs the setup.
		/// </summary>
		protected int Initialized;

		#region Public Properties
		public abstract string InteractionKey { get; }

		private ICommand _applyCommand;
		/// <summary>
		/// Command executed when Apply button is clicked
		/// </summary>
		public ICommand ApplyCommand
		{
			get { return _applyCommand; }
			protected set
			{
				_applyCommand = value;
				OnPropertyChanged("ApplyCommand");
			}
		}

		private ICommand _cancelCommand;
		/// <summary>
		/// Command executed when Cancel button is clicked
		/// </summary>
		public ICommand CancelCommand
		{
			get { return _cancelCommand; }
			protected set
			{
				_cancelCommand = value;
				OnPropertyChanged("CancelCommand");
			}
		}

		/// <summary>
		/// Label for indicating that a view has pending changes waiting to be applied, shown on the Apply button
		/// </summary>
		public string PendingChangesLabel { get { return UIResources.PendingChangesLabel; } }

		/// <summary>
		/// Label for the Apply command button
		/// </summary>
		public string ApplyLabel { get { return UIResources.OKButtonText; } }

		/// <summary>
		/// Label for the Cancel command button
		/// </summary>
		public string CancelLabel { get { return UIResources.CancelButtonText; } }
		#endregion

		#region Public Methods
		/// <summary>
		/// Perform initialization for the view model
		/// </summary>
		public void Initialize()
		{
			// Initialize only once
			if (Initialized <= 0)
			{
				// Commands are created before the view-model setup, so InitializeViewModel can
				// rely on them existing.
				InitializeCommands();
				InitializeViewModel();
			}
			Initialized++;
		}

		/// <summary>
		/// Method to initialize the view model instance
		/// </summary>
		protected virtual void InitializeViewModel() { }

		/// <summary>
		/// Method to initialize the commands
		/// </summary>
		protected virtual void InitializeCommands() { }
		#endregion

		/// <summary>
		/// The key identifies the interaction with InteractionService. It must not be blank, and
		/// the interaction is ended after the callback runs, whatever the response.
		/// </summary>
		protected void ShowConfirmationDialog(String key, String message, Action<IInteractionViewModel> callback, Boolean showDontShowAgain = true)
		{
			if (String.IsNullOrWhiteSpace(key)) throw new ArgumentNullException("key");

			var res = new ConfirmInteractionViewModel
			{
				Message = message,
				CanSaveResponse = showDontShowAgain,
				ResultCallback = res1 =>
				{
					if (callback != null)
					{
						callback(res1);
					}
					InteractionService.Instance.EndInteraction(key);
				}
			};
			// The dialog is shown asynchronously, and its result arrives only through
			// ResultCallback.
			InteractionService.Instance.BeginInteraction(key, res);
		}

		/// <summary>
		/// Uses this flyout's InteractionKey, so the derived class must return a non-blank key.
		/// </summary>
		protected void ShowConfirmationDialog(String message, Action<IInteractionViewModel> callback, Boolean showDontShowAgain = true)
		{
			ShowConfirmationDialog(InteractionKey, message, callback, showDontShowAgain);
		}
	}
}
