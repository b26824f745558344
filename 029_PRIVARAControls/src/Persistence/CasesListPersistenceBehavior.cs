/*
 * Ties the case list grid's persisted settings to the user's sort order, using three named
 * messages registered in AttachEvents. Before a sort change, the settings are saved under the old
 * sort id. After the change, they are reloaded under the new sort id once the grid has loaded. A
 * "persist current" message copies the current sort id into PreviousSortId and saves. The SortId
 * override returns PreviousSortId only while UsePreviousSortId is set, and SortChangingHandler
 * sets it just for the length of its save.
 */
using System;

using System.Windows.Threading;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.ViewModels.CaseList;

namespace PRIVARA.Controls.Persistence
{
	public class CasesListPersistenceBehavior : PersistenceBehavior<CaseListGridControl>, IPersistenceBehavior
	{
		#region intrinsic

		private PRIVARA.EventManager.localEventCl _lclEvent;

		#endregion


		#region AttachEvents / DetachEvents

		protected override void AttachEvents()
		{
			base.AttachEvents();

			_lclEvent = new localEventCl();
			// The delegates are kept in fields so that DetachEvents can pass the same instances to
			// removeEventHandler.
			_onSortOrderLoading = SortChangingHandler;
			_onSortOrderLoaded = SortChangedHandler;
			_onPersistCurrentSort=PersistCurrentSortHandler;
			_lclEvent.addEventItem("CaseList_SortOrderPreProcess", _onSortOrderLoading);
			_lclEvent.addEventItem("CaseList_SortOrderPostProcess", _onSortOrderLoaded);
			_lclEvent.addEventItem("CaseList_SortOrderPersistsCurrent", _onPersistCurrentSort);
		}

		protected override void DetachEvents()
		{
			base.DetachEvents();

			if (_lclEvent != null)
			{
				_lclEvent.removeEventHandler(_onSortOrderLoading);
				_lclEvent.removeEventHandler(_onSortOrderLoaded);
				_lclEvent.removeEventHandler(_onPersistCurrentSort);
				_onSortOrderLoading = null;
				_onSortOrderLoaded = null;
				_onPersistCurrentSort = null;
				_lclEvent.Dispose();
				_lclEvent = null;
			}
		}

		#endregion

		#region Sort Channel

		private Func<object, PhdEventArgs<bool>, bool> _onSortOrderLoading;
		private Func<object, PhdEventArgs<SortFieldViewModelCollection>, bool> _onSortOrderLoaded;
		private Func<object, PhdEventArgs<string>, bool> _onPersistCurrentSort;

		/// <summary>
		/// When setting a new sort order, make sure we are saving the settings of the current sort order.
		/// </summary>
		private bool SortChangingHandler(object sender, PhdEventArgs<bool> ea)
		{
			if (AssociatedObject == null || !AssociatedObject.TemplateIsLoaded)
			{
				return false;
			}

			try
			{
				// The pattern is true only for a boxed true value; null or false means the save
				// uses the current SortId.
				UsePreviousSortId = ea.Data is true;
				PersistenceContainer = null;
				SaveAllSettings();
			}
			finally
			{
				// The flag is reset in finally, so later SortId reads fall back to the current
				// sort even if SaveAllSettings throws.
				UsePreviousSortId = false;
			}

			return false;
		}

		/// <summary>
		/// After a new sort order has been loaded, load the persisted settings for the new sort order.
		/// </summary>
		private bool SortChangedHandler(object sender, PhdEventArgs<SortFieldViewModelCollection> ea)
		{
			if (AssociatedObject == null || !AssociatedObject.TemplateIsLoaded)
			{
				return false;
			}

			//  The grid has to load the cases from the database before we can load the persisted settings.
			AssociatedObject.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
			{
				PersistenceContainer = null;
				LoadAllSettings();
			}));

			return false;
		}

		private bool PersistCurrentSortHandler(object sender, PhdEventArgs<string> e)
		{
			// UsePreviousSortId is false here, so SaveAllSettings keys on the current SortId,
			// which now also equals PreviousSortId.
			CurrentUserClass.Instance.PreviousSortId =CurrentUserClass.Instance.SortId;
			SaveAllSettings();
			return false;
		}

		#endregion


		#region Protected Properties

		/// <summary>
		/// Supplies the sort id that keys the persisted settings, switching to the previous sort
		/// only during SortChangingHandler.
		/// </summary>
		protected override int SortId
		{
			get {
				if (UsePreviousSortId)
				{
					return CurrentUserClass.Instance.PreviousSortId;
				}

				return CurrentUserClass.Instance.SortId; }
		}

		#endregion

		#region Private Properties

		private bool UsePreviousSortId { get; set; }

		#endregion
	}
}
