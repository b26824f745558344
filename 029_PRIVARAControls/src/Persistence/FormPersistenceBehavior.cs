using System;
using System.Windows;
using System.Windows.Threading;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.EventManager;

namespace PRIVARA.Controls.Persistence
{
	/// <summary>
	/// Persists edit form settings per saved view; the view id is part of FormId, so each view gets
	/// its own stored layout.
	/// </summary>
	public class FormPersistenceBehavior : PersistenceBehavior<UcEditForm>, IPersistenceBehavior
	{
		#region Public Methods

		/// <summary>
		/// Called when a form goes into the form cache, so its current layout is written out first.
		/// </summary>
		public void OnFormCached()
		{
			SaveAllSettings();
		}

		/// <summary>
		/// On leaving the cache the current view may have changed, so the view id is read again and
		/// the container is dropped before loading.
		/// </summary>
		public void OnFormUncached()
		{
			_viewId = CurrentUserClass.Instance.CurrentViewId;
			PersistenceContainer = null;
			LoadAllSettings();
		}

		#endregion


		#region AttachEvents / DetachEvents

		protected override void AttachEvents()
		{
			// _viewId is set before base.AttachEvents, which may already use FormId and ViewId.
			_viewId = CurrentUserClass.Instance.CurrentViewId; //  Forms are opened new only. Reloads always have NewView.ViewId==-1
			_lclEvent = new localEventCl();
			_onNewView = OnNewViewSaved;
			_lclEvent.addEventItem("New_View", _onNewView);
			base.AttachEvents();
		}

		/// <summary>
		/// The base detaches first, then the New_View handler is removed and the event object
		/// disposed.
		/// </summary>
		protected override void DetachEvents()
		{
			base.DetachEvents();

			if (_lclEvent != null)
			{
				_lclEvent.removeEventHandler(_onNewView);
				_onNewView = null;
				_lclEvent.Dispose();
				_lclEvent = null;
			}
		}

		#endregion

		#region New_View Message

		private PRIVARA.EventManager.localEventCl _lclEvent;
		private Action<object, PhdEventArgs<Tuple<string, int>>> _onNewView;

		/// <summary>
		/// Event message, sent from FormEdit ViewModel, that a new view has been saved.
		/// </summary>
		/// <param name="sender">Data Sender.</param>
		/// <param name="e">Tuple(ViewName, ViewId).</param>
		private void OnNewViewSaved(object sender, PhdEventArgs<Tuple<string, int>> e)
		{
			// Payload is (ViewName, ViewId).
			if (e.Data is Tuple<string, int>)
			{
				var dataTuple = (Tuple<string, int>)(e.Data);

				//  Handle case where a ViewName but no ViewId was passed.
				if (string.IsNullOrWhiteSpace(dataTuple.Item1) || dataTuple.Item2 <= 0)
				{
					// A missing name or a view id of 0 or below leaves the current view id and
					// container unchanged.
					return;
				}

				_viewId = dataTuple.Item2;
				// The next save or load builds a container under the new view's FormId.
				PersistenceContainer = null;
			}
		}

		#endregion

		#region Overrides of Persistence / LoadPersistenceElement

		/// <summary>
		/// Try to Create/Read and Apply Persisted Settings to a Persistence Control.
		/// </summary>
		/// <param name="element">Control requesting the Persistence Services</param>
		/// <param name="removeOnUnload">Optional. Remove the element from persistence Settings Container. Default is False</param>
		/// <returns>Success of Failure</returns>
		public override bool LoadPersistenceElement(DependencyObject element, bool removeOnUnload = false)
		{
			//  When forms are persisted in the Form Cache, we need to wait until the XamDataGrid caches are loaded, so that
			//  the persisted state of the form can be correctly applied to the XamDataGrids.
			//  If at some later point we add more forms that cache XamDataGrids, they would need to be added to this list.
			//  Forms that are not cached, such as the Form Designer, will not enter into this code.

			var formName = AssociatedObject?.FormName?.Replace(' ', '_');

			if (formName == "Production_Tests" || formName == "Monthly_Production" || formName == "Daily_Production")
			{
				// Only grids in these three forms are deferred; every other element loads at once.
				if (element is XamDataGrid)
				{
					// Returns true right away even though the load runs later, once the dispatcher
					// reaches Loaded priority.
					AssociatedObject.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => base.LoadPersistenceElement(element, removeOnUnload)));
					return true;
				}
			}

			return base.LoadPersistenceElement(element, removeOnUnload);
		}

		#endregion


		#region Protected Properties

		/// <summary>
		/// Spaces in the form name become underscores and the view id is appended, e.g. "Daily
		/// Production" with view 12 gives "Daily_Production-12".
		/// </summary>
		protected override string FormId
		{
			get
			{
				string formId;

				if (AssociatedObject != null)
				{
					formId = AssociatedObject.FormName;

					if (!string.IsNullOrEmpty(formId))
					{
						formId = formId.Replace(' ', '_');
					}
				}
				else
				{
					// Without an associated form the id falls back to "Form", so "Form--1" when no
					// view is set.
					formId = "Form";
				}

				formId += $"-{ViewId}";

				return formId;
			}
		}

		protected override int ViewId => _viewId;

		#endregion

		#region Intrinsic

		/// <summary>
		/// -1 until a view id is known.
		/// </summary>
		private int _viewId = -1;

		#endregion
	}
}
