using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Users;

namespace PRIVARA.Controls.Persistence
{
	/// <summary>
	/// Keeps the layout settings of the controls inside one form, dialog or list, for the current user's
	/// view: a control is read back when it loads and its settings are written when the holder saves.
	/// The settings of a form are held in one container, keyed by view, form and sort order.
	/// </summary>
	public abstract class PersistenceBehavior<T> : Behavior<T>, IPersistenceBehavior where T : FrameworkElement
	{
		#region intrinsic

		/// <summary>
		/// The loaded elements with the provider that persists each.
		/// </summary>
		private readonly List<KeyValuePair<DependencyObject, ElementPersistenceProvider>> _elements =
			new List<KeyValuePair<DependencyObject, ElementPersistenceProvider>>();

		private PersistenceContainersStruc _persistenceContainer;

		#endregion

		#region IPersistenceBehavior

		public List<ElementPersistenceProvider> Providers { get; } = new List<ElementPersistenceProvider>();

		/// <summary>
		/// Applies the persisted settings to the element and keeps it for the next save; false when no
		/// provider persists elements of its type.
		/// </summary>
		public virtual bool LoadPersistenceElement(DependencyObject element, bool removeOnUnload = false)
		{
			ElementPersistenceProvider provider = GetProvider(element);
			if (provider == null || !FormIdIsValid)
			{
				return false;
			}

			if (_elements.All(e => e.Key != element))
			{
				_elements.Add(new KeyValuePair<DependencyObject, ElementPersistenceProvider>(element, provider));
				provider.AttachEvents(element);

				if (removeOnUnload && element is FrameworkElement frameworkElement)
				{
					frameworkElement.Unloaded += OnRemovableElementUnloaded;
				}
			}

			ApplySettings(element, provider);
			return true;
		}

		/// <summary>
		/// Saves the element's settings and stops persisting it.
		/// </summary>
		public bool UnloadPersistenceElement(DependencyObject element)
		{
			int index = _elements.FindIndex(e => e.Key == element);
			if (index < 0)
			{
				return false;
			}

			ElementPersistenceProvider provider = _elements[index].Value;
			SaveSettings(element, provider);
			SaveDalSettings();

			provider.DetachEvents(element);
			if (element is FrameworkElement frameworkElement)
			{
				frameworkElement.Unloaded -= OnRemovableElementUnloaded;
			}
			_elements.RemoveAt(index);
			return true;
		}

		public void SaveAndClearAllSettings()
		{
			SaveAllSettings();

			foreach (KeyValuePair<DependencyObject, ElementPersistenceProvider> pair in _elements)
			{
				pair.Value.DetachEvents(pair.Key);
				if (pair.Key is FrameworkElement frameworkElement)
				{
					frameworkElement.Unloaded -= OnRemovableElementUnloaded;
				}
			}
			_elements.Clear();
			PersistenceContainer = null;
		}

		#endregion

		#region Behavior

		protected override void OnAttached()
		{
			base.OnAttached();
			AttachEvents();
		}

		protected override void OnDetaching()
		{
			DetachEvents();
			base.OnDetaching();
		}

		protected virtual void AttachEvents()
		{
		}

		protected virtual void DetachEvents()
		{
		}

		#endregion

		#region Protected Properties

		protected PersistenceService DataService => PersistenceService.Instance;

		/// <summary>
		/// The form whose settings are kept: by default the holder's name, else its type name.
		/// </summary>
		protected virtual string FormId
		{
			get
			{
				if (AssociatedObject == null)
				{
					return string.Empty;
				}

				return string.IsNullOrEmpty(AssociatedObject.Name) ? AssociatedObject.GetType().Name : AssociatedObject.Name.Replace(' ', '_');
			}
		}

		protected bool FormIdIsValid => !string.IsNullOrWhiteSpace(FormId);

		protected virtual int ViewId => CurrentUserClass.Instance.CurrentViewId;

		protected virtual int SortId => CurrentUserClass.Instance.SortId;

		/// <summary>
		/// The container of the form's settings, read on first use (or made new when none is stored);
		/// setting it to null makes the next use read it again.
		/// </summary>
		protected PersistenceContainersStruc PersistenceContainer
		{
			get
			{
				if (_persistenceContainer == null && FormIdIsValid)
				{
					_persistenceContainer = DataService.LoadContainer(ViewId, FormId, SortId) ?? DataService.CreateContainer(ViewId, FormId);
				}

				return _persistenceContainer;
			}
			set { _persistenceContainer = value; }
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Writes the settings of every loaded element into the container and the container to the store.
		/// </summary>
		protected void SaveAllSettings()
		{
			if (!FormIdIsValid)
			{
				return;
			}

			foreach (KeyValuePair<DependencyObject, ElementPersistenceProvider> pair in _elements.ToList())
			{
				SaveSettings(pair.Key, pair.Value);
			}

			SaveDalSettings();
		}

		/// <summary>
		/// Applies the container's settings to every loaded element.
		/// </summary>
		protected void LoadAllSettings()
		{
			if (!FormIdIsValid)
			{
				return;
			}

			foreach (KeyValuePair<DependencyObject, ElementPersistenceProvider> pair in _elements.ToList())
			{
				ApplySettings(pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Puts the settings of one element into the container, replacing the values it held for the
		/// provider; false when there is no container.
		/// </summary>
		protected bool SaveElementSettings(string providerId, string elementId, string elementName, List<PersistenceSettingsStruc> settings)
		{
			PersistenceControlsStruc control = ReadPersistenceSettings(providerId, elementId, elementName, true);
			if (control == null || settings == null)
			{
				return false;
			}

			foreach (PersistenceSettingsStruc setting in settings)
			{
				PersistenceSettingsStruc existing = control.PersistenceSettingsList.FirstOrDefault(s =>
					s.ProviderType == setting.ProviderType && s.PropertyInfo == setting.PropertyInfo);

				if (existing == null)
				{
					setting.PersistanceControlId = control.PersistenceControlId;
					setting.Status = RecordStatus.Insert;
					control.PersistenceSettingsList.Add(setting);
				}
				else if (existing.Value != setting.Value)
				{
					existing.Value = setting.Value;
					if (existing.Status == RecordStatus.Clean)
					{
						existing.Status = RecordStatus.Change;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Writes the container to the store.
		/// </summary>
		protected void SaveDalSettings()
		{
			DataService.SaveContainer(PersistenceContainer, SortId);
		}

		/// <summary>
		/// The stored control entry of one element; with create set, a missing entry is added.
		/// </summary>
		protected PersistenceControlsStruc ReadPersistenceSettings(string providerId, string elementId, string elementName, bool create)
		{
			PersistenceContainersStruc container = PersistenceContainer;
			if (container == null)
			{
				return null;
			}

			PersistenceControlsStruc control = container.PersistenceControlsList.FirstOrDefault(c =>
				c.ControlType == elementId && c.ControlMap == elementName);

			if (control == null && create)
			{
				control = DataService.CreateControlsStruc(ViewId, FormId, elementId, elementName, SortId);
				container.PersistenceControlsList.Add(control);
			}

			return control;
		}

		#endregion

		#region Private Methods

		private ElementPersistenceProvider GetProvider(DependencyObject element)
		{
			return element == null ? null : Providers.FirstOrDefault(p => p.ElementType.IsInstanceOfType(element));
		}

		private void ApplySettings(DependencyObject element, ElementPersistenceProvider provider)
		{
			PersistenceControlsStruc control = ReadPersistenceSettings(provider.ProviderId, provider.ElementId, provider.GetElementName(element), false);
			if (control?.PersistenceSettingsList == null)
			{
				return;
			}

			provider.ApplySettingsToControl(element, control.PersistenceSettingsList.Where(s => s.ProviderType == provider.ProviderId).ToList());
		}

		private void SaveSettings(DependencyObject element, ElementPersistenceProvider provider)
		{
			if (PersistenceHelper.DoNotPersistElement(element))
			{
				return;
			}

			List<PersistenceSettingsStruc> settings = provider.ReadSettingsFromControl(element);
			if (settings != null && settings.Count > 0)
			{
				SaveElementSettings(provider.ProviderId, provider.ElementId, provider.GetElementName(element), settings);
			}
		}

		private void OnRemovableElementUnloaded(object sender, RoutedEventArgs e)
		{
			UnloadPersistenceElement(sender as DependencyObject);
		}

		#endregion
	}
}
