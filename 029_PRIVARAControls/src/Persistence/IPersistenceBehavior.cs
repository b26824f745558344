/*
 * Contract for a behavior that loads and unloads persisted element settings through its list of
 * providers, and saves and clears them all.
 */
using System.Collections.Generic;
using System.Windows;
using PRIVARA.Constants;
using PRIVARA.UiCore;

namespace PRIVARA.Controls.Persistence
{
	public interface IPersistenceBehavior
	{
		List<ElementPersistenceProvider> Providers { get; }

		bool LoadPersistenceElement(DependencyObject element, bool removeOnUnload = false);

		bool UnloadPersistenceElement(DependencyObject element);

		void SaveAndClearAllSettings();
	}
}
