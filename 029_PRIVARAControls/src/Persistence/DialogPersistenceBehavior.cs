using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls.Controls;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.Controls.Windows.Surface;

namespace PRIVARA.Controls.Persistence
{
	/// <summary>
	/// Restores a dialog's position and size on load and saves them on close, keyed by dialog name
	/// for the current user.
	/// </summary>
	public class DialogPersistenceBehavior : PersistenceBehavior<Custom_Controls.DialogWindow>, IPersistenceBehavior
	{
		#region Constants

		private const string ProviderId = nameof(DialogPersistenceBehavior);
		private const string ElementId = "DialogWindow";
		private const string PropertyInfoPosition = "Position";
		private const string PropertyLeft = "Left";
		private const string PropertyTop = "Top";
		private const string DefaultDimensions = "Defaults";
		private const string PropertyInfoDimensions = "Dimensions";
		private const string PropertyWidth = "Width";
		private const string PropertyHeight = "Height";

		#endregion

		#region AttachEvents / DetachEvents

		protected override void AttachEvents()
		{
			base.AttachEvents();

			if (AssociatedObject != null)
			{
				AssociatedObject.Loaded += OnDialogWindowLoaded;
				AssociatedObject.Closing += OnDialogWindowClosing;
			}
		}

		protected override void DetachEvents()
		{
			if (AssociatedObject != null)
			{
				AssociatedObject.Loaded -= OnDialogWindowLoaded;
				AssociatedObject.Closing -= OnDialogWindowClosing;
			}

			base.DetachEvents();
		}

		#endregion

		#region Overrides of Persistence/LoadPersistenceElement


		/// <summary>
		/// Returns true for skipped or deferred elements, as though they had loaded.
		/// </summary>
		public override bool LoadPersistenceElement(DependencyObject element, bool removeOnUnload = false)
		{
			//  Elements on the design surface of the form builder are not persisted by the dialog.
			if (FormId == "FormbuilderViewModel" && PHDWinWPFHelper.TryFindParent<DesignSurfaceView>(element) != null)
			{
				return true;
			}

			//  The XamDataGrids of the grid editor get their persisted settings once the dialog content is loaded.
			if (FormId == "GridEditorDialogViewModel" && element is Infragistics.Windows.DataPresenter.XamDataGrid)
			{
				AssociatedObject.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => base.LoadPersistenceElement(element, removeOnUnload)));
				return true;
			}

			return base.LoadPersistenceElement(element, removeOnUnload);
		}

		#endregion

		#region Protected Properties

		/// <summary>
		/// Cached after the first non-empty result, so later changes to the content or the title do
		/// not change it.
		/// </summary>
		protected override string FormId
		{
			get
			{
				if (AssociatedObject == null)
				{
					// Empty while detached; FormIdIsValid is checked before any read or write.
					return string.Empty;
				}

				//	Use the View Model name as the FormId for the dialog.
				if (string.IsNullOrEmpty(_formId))
				{
					object dialogContent = AssociatedObject.GetContent();

					if (dialogContent != null)
					{
						_formId = dialogContent.GetType().Name;

						//	v1.9.7 - Add to the FormId, FormIdQualifier, which is needed to differentiate forms that all use the
						//					 dialog view model.  Without these the UI is forced into a common location, deactivating the
						//					 UI persistence service.
						if (dialogContent is DialogViewModel dialogVM && !string.IsNullOrEmpty(dialogVM.FormIdQualifier))
						{
							_formId += $"_{dialogVM.FormIdQualifier}";
						}
					}
				}

				//	Use the dialog title as the form id if the form id is not set.
				if (string.IsNullOrEmpty(_formId) && !string.IsNullOrEmpty(AssociatedObject.Title))
				{
					// Fallback when there is no content type name; spaces become underscores.
					_formId = AssociatedObject.Title.Replace(' ', '_');
				}

				return _formId;
			}
		}

		/// <summary>
		/// Storage name is FormId plus the title, e.g. FormId "X" and title "Edit Item" give
		/// "X-Edit_Item".
		/// </summary>
		private string GetDialogName()
		{
			if (AssociatedObject == null)
			{
				return string.Empty;
			}

			string dialogName = FormId;

			//	v1.9.7 - Add the title to the dialog name to differentiate dialogs that all use the dialog view model.
			//					 Without these the UI is forced into a common location, deactivating the UI persistence service.
			if (!string.IsNullOrEmpty(AssociatedObject.Title))
			{
				dialogName += $"-{AssociatedObject.Title.Replace(' ' , '_')}";
			}

			return dialogName;
		}

		#endregion

		#region Private Methods

		private string _formId;

		/// <summary>
		/// When dialog loads, check if there are persisted settings for the form and adjust dialog position and size accordingly.
		/// </summary>
		private void OnDialogWindowLoaded(object sender, RoutedEventArgs e)
		{
			// The sender must be this dialog, and a usable FormId is needed before any settings
			// can be read.
			if (AssociatedObject == null || AssociatedObject != sender || !FormIdIsValid)
			{
				return;
			}

			// Persisted settings belong to the current user, so nothing is applied until the user
			// is loaded.
			if (!CurrentUserClass.Instance.IsLoaded)
			{
				return;
			}

			(double? newLeft, double? newTop, double? newWidth, double? newHeight) = GetPersistedWindowDimensions();

			//	Need to set these to the initial values if the persisted values are not defined.  This ensures that the persisted
			//	width or height won't be applied to the wrong dimension.  Note that the existing dimension can't just be used, because
			//	we only know it once the window has been initialized.
			if (!newLeft.HasValue && AssociatedObject.Left > 0.0)
			{
				newLeft = AssociatedObject.Left;
			}

			if (!newTop.HasValue && AssociatedObject.Top > 0.0)
			{
				newTop = AssociatedObject.Top;
			}

			if (!newWidth.HasValue)
			{
				if (AssociatedObject.ActualWidth > 0.0)
				{
					newWidth = AssociatedObject.ActualWidth;
				}
				else if (!double.IsNaN(AssociatedObject.Width) && AssociatedObject.Width > 0.0)
				{
					newWidth = AssociatedObject.Width;
				}
			}

			if (!newHeight.HasValue)
			{
				if (AssociatedObject.ActualHeight > 0.0)
				{
					newHeight = AssociatedObject.ActualHeight;
				}
				else if (!double.IsNaN(AssociatedObject.Height) && AssociatedObject.Height > 0.0)
				{
					newHeight = AssociatedObject.Height;
				}
			}

			// Only a complete set of four values is applied; a missing one keeps the dialog's
			// default placement.
			if (newLeft.HasValue && newTop.HasValue && newWidth.HasValue && newHeight.HasValue)
			{
				double adjustedLeft = newLeft.Value;
				double adjustedTop = newTop.Value;
				double adjustedWidth = newWidth.Value;
				double adjustedHeight = newHeight.Value;

				if (ValidateDimensions(ref adjustedLeft, ref adjustedTop, ref adjustedWidth, ref adjustedHeight))
				{
					// Assigning unchanged values is skipped, so WindowStartupLocation is not
					// switched to Manual when nothing moves.
					if (adjustedLeft != AssociatedObject.Left ||
							adjustedTop != AssociatedObject.Top ||
							adjustedWidth != AssociatedObject.ActualWidth ||
							adjustedHeight != AssociatedObject.ActualHeight)
					{
						//  Position the dialog windows manually for the visual impression that by (re)starting the dialog, we are
						//  resuming the same location as it was persisted before.
						AssociatedObject.WindowStartupLocation = WindowStartupLocation.Manual;
						AssociatedObject.Left = adjustedLeft;
						AssociatedObject.Top = adjustedTop;


						// Size is only applied to resizable dialogs; position is always applied.
						if (AssociatedObject.IsResizable)
						{
							AssociatedObject.Width = adjustedWidth;
							AssociatedObject.Height = adjustedHeight;
						}
					}
				}
			}
		}

		/// <summary>
		/// Persists the location and dimensions of the dialog for this user.
		/// </summary>
		private void OnDialogWindowClosing(object sender, CancelEventArgs e)
		{
			// Skips saving without a window, a valid FormId or a loaded user.
			if (!(sender is Window dialogWindow) || !FormIdIsValid || !CurrentUserClass.Instance.IsLoaded)
			{
				return;
			}

			//	Check if Persistence Service will ignore this control. Also makes use of the custom provider.
			if (PersistenceHelper.DoNotPersistElement(dialogWindow))
			{
				return;
			}

			// Failures while saving are logged and swallowed, so closing the dialog is never
			// blocked.
			try
			{
				var settings = new System.Collections.Generic.List<PersistenceSettingsStruc>();

				//	Position
				settings.Add(DataService.CreateSettingsStruc(PropertyInfoPosition, FormattableString.Invariant($"{PropertyLeft},{dialogWindow.Left},{PropertyTop},{dialogWindow.Top}"), ProviderId));

				// A hosted control can report itself resizable even when the window's ResizeMode
				// is NoResize.
				bool resizable = dialogWindow.ResizeMode != ResizeMode.NoResize;

				//	Special Case for handling HostedControl Resizable property.
				if (!resizable && dialogWindow is UcDialogHostControl dialogHost && dialogHost.IsResizable)
				{
					resizable = true;
				}

				// Unset (NaN) or zero sizes are stored as "Defaults", which the reader skips, so
				// the dialog keeps its own size.
				string dimensions = resizable && !double.IsNaN(dialogWindow.Width) && dialogWindow.Width > 0 && !double.IsNaN(dialogWindow.Height) &&
				                    dialogWindow.Height > 0
					? FormattableString.Invariant($"{PropertyWidth},{dialogWindow.Width},{PropertyHeight},{dialogWindow.Height}")
					: DefaultDimensions;

				//Dimensions
				settings.Add(DataService.CreateSettingsStruc(PropertyInfoDimensions, dimensions, ProviderId));

				// The store is only written when the element settings were saved.
				if (SaveElementSettings(ProviderId, ElementId, GetDialogName(), settings))
				{
					SaveDalSettings();
				}
			}
			catch (Exception ex)
			{
				LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0);
			}
		}

		/// <summary>
		/// Each value is null when missing, malformed or under an unexpected label, so a partly
		/// damaged entry still returns the rest.
		/// </summary>
		private (double? left, double? top, double? width, double? height) GetPersistedWindowDimensions()
		{
			if (AssociatedObject == null || PersistenceHelper.DoNotPersistElement(AssociatedObject) || !FormIdIsValid)
			{
				return (null, null, null, null);
			}

			// Holding Control while the dialog opens ignores the persisted placement.
			if (PHDWinWPFHelper.ControlKeyIsDown)
			{
				return (null, null, null, null);
			}

			double? left = null;
			double? top = null;
			double? width = null;
			double? height = null;

			PersistenceControlsStruc persistenceElement = ReadPersistenceSettings(ProviderId, ElementId, GetDialogName(), false);

			if (persistenceElement != null && persistenceElement.PersistenceSettingsList != null)
			{
				//	Position
				PersistenceSettingsStruc setting = persistenceElement.PersistenceSettingsList.FirstOrDefault(p =>
					p.ProviderType == ProviderId && p.PropertyInfo == PropertyInfoPosition);

				if (setting != null && !string.IsNullOrEmpty(setting.Value))
				{
					string[] items = setting.Value.Split(',');

					// Expects exactly "label,value,label,value"; any other count is ignored.
					if (items?.Length == 4)
					{
						if (items[0] == PropertyLeft)
						{
							if (double.TryParse(items[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double doubleValue))
							{
								left = doubleValue;
							}
						}

						if (items[2] == PropertyTop)
						{
							if (double.TryParse(items[3], NumberStyles.Float, CultureInfo.InvariantCulture, out double doubleValue))
							{
								top = doubleValue;
							}
						}
					}
				}

				//	Dimensions
				if (AssociatedObject.IsResizable)
				{
					setting = persistenceElement.PersistenceSettingsList.FirstOrDefault(p =>
						p.ProviderType == ProviderId && p.PropertyInfo == PropertyInfoDimensions);

					if (setting != null && !string.IsNullOrEmpty(setting.Value) && setting.Value != DefaultDimensions)
					{
						string[] items = setting.Value.Split(',');

						if (items?.Length == 4)
						{
							if (items[0] == PropertyWidth)
							{
								if (double.TryParse(items[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double doubleValue))
								{
									width = doubleValue;
								}
							}

							if (items[2] == PropertyHeight)
							{
								if (double.TryParse(items[3], NumberStyles.Float, CultureInfo.InvariantCulture, out double doubleValue))
								{
									height = doubleValue;
								}
							}
						}
					}
				}
			}

			return (left, top, width, height);
		}

		/// <summary>
		/// Clamps size to the main window's screen and centres the dialog if it would not fit;
		/// returns false only when there is no main window.
		/// </summary>
		private bool ValidateDimensions(ref double left, ref double top, ref double width, ref double height)
		{
			if (AssociatedObject == null || Application.Current.MainWindow == null)
			{
				return false;
			}

			// e.g. on a 1920x1080 screen the width is capped at 1820 and the height at 980.
			double minmargins = 100;  //  Make sure that we're at least $minmargin away from the left, right, top and bottom border
			Rect effectiveBounds = PHDWinWPFHelper.GetWindowScreenBounds(Application.Current.MainWindow);
			
			//	This keeps dialogs on screens other than than the primary screen where they wouldn't be visible.
			if (width >= (effectiveBounds.Width - minmargins))
			{
				width = effectiveBounds.Width - minmargins;
			}
			
			if (height >= (effectiveBounds.Height - minmargins))
			{
				height = effectiveBounds.Height - minmargins;
			}

			//	V3.1.12 - This keeps dialogs fully within the main screen bounds.
			//									 This fixes problems if a user changes resolution on the machine where items
			//									 were last persisted.
			if (double.IsNaN(left) || left < effectiveBounds.Left || left > effectiveBounds.Right - width ||
					double.IsNaN(top) || top < effectiveBounds.Top || top > effectiveBounds.Bottom - height)
			{
				left = effectiveBounds.X + (effectiveBounds.Width * 0.5) - (width * 0.5);
				top = effectiveBounds.Y + (effectiveBounds.Height * 0.5) - (height * 0.5);
			}

			return true;
		}
		#endregion
	}
}
