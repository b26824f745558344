using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.PhdSql.Tables.Users;

namespace PRIVARA.Controls.Persistence
{
	/// <summary>
	/// Base for per-control-type persistence; derived classes say how settings are read from and
	/// applied to one control type.
	/// </summary>
	public abstract class ElementPersistenceProvider
	{
		#region Constants

		protected const char PropertySplitChar = ';';
		protected const char NameSplitChar = ',';
		protected const string BlankNameId = "-";

		#endregion


		#region protected Constructor

		/// <summary>
		/// Calls the virtual LoadGlobalEventHandler and ElementType from the constructor, so
		/// overrides must not depend on state set in the derived constructor.
		/// </summary>
		protected ElementPersistenceProvider()
		{
			if (LoadGlobalEventHandler)
			{
				// Class handler, so every element of ElementType that loads goes to the shared
				// persistence handler.
				System.Windows.EventManager.RegisterClassHandler(ElementType, FrameworkElement.LoadedEvent,
					new RoutedEventHandler(PersistenceHelper.OnPersistenceElementLoaded));
			}
		}

		#endregion

		#region Public Properties and Virtual Functions

		/// <summary>
		/// Default: the name of the PersistenceManager
		/// </summary>
		public virtual string ProviderId => GetType().Name;

		/// <summary>
		/// Default: the name of the control type
		/// </summary>
		public virtual string ElementId => ElementType.Name;

		/// <summary>
		/// Default: true. Set to false if persistence should be handled by a Custom Persistence Behavior.
		/// </summary>
		public virtual bool LoadGlobalEventHandler => true;

		#endregion


		#region public abstract functions

		public abstract Type ElementType { get; }

		/// <summary>
		/// Loads the Persistence settings onto a Control
		/// </summary>
		/// <param name="element">Control to apply the settings to.</param>
		/// <param name="settings">Persisted settings.</param>
		public abstract void ApplySettingsToControl(DependencyObject element, IEnumerable<PersistenceSettingsStruc> settings);

		/// <summary>
		/// Reads the Persistence Setting from a Control. Does not add the Settings to the Persistence Container.
		/// </summary>
		/// <param name="element">Control to read the settings from.</param>
		/// <returns>The settings of the control.</returns>
		public abstract List<PersistenceSettingsStruc> ReadSettingsFromControl(DependencyObject element);

		#endregion


		#region Protected Properties

		/// <summary>
		/// Shared singleton service; providers hold no store of their own.
		/// </summary>
		protected PersistenceService DataService => PersistenceService.Instance;

		#endregion

		#region Public Virtual Functions

		/// <summary>
		/// Builds the persistence name of an element from its type and name.
		/// </summary>
		/// <param name="element">Element to name.</param>
		/// <param name="controlNumber">Optional Control Number if there is more than one control of this type to differ between.</param>
		/// <returns>The element name.</returns>
		public virtual string GetElementName(DependencyObject element, int? controlNumber = null)
		{
			string name = string.Empty;

			if (element != null)
			{
				name += element.GetType().Name;

				if (element is FrameworkElement fElement && !string.IsNullOrEmpty(fElement.Name))
				{
					name += $"-{fElement.Name}";
				}
			}

			if (string.IsNullOrEmpty(name))
			{
				name = ElementId;
			}

			if (controlNumber.HasValue)
			{
				name += $"-{controlNumber.Value}";
			}

			return name;
		}

		#endregion

		#region public Virtual Functions for special Cases

		public virtual void AttachEvents(DependencyObject element)
		{
		}

		public virtual void DetachEvents(DependencyObject element)
		{
		}

		#endregion
	}
}
