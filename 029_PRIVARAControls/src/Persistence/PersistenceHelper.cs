/*
 * Routes load, unload, provider registration and save requests from a WPF element to the
 * persistence behavior attached to its nearest IPersistenceContainer ancestor. The load, unload
 * and provider calls first reject null elements and elements opted out through their Tag.
 * FindPersistenceBehavior then walks up the parent chain and optionally notes whether a TabControl
 * lies on the way. It returns the first IPersistenceBehavior among the container's Interaction
 * behaviors.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

using PRIVARA.Utilities;

namespace PRIVARA.Controls.Persistence
{
    public static class PersistenceHelper
    {
        /// <summary>
        /// An element whose Tag text equals this value is skipped by load, unload and provider
        /// registration.
        /// </summary>
        public const string DoNotPersist = "NoPersistence";

        // these are more convenient syntax for working with the persistence framework
        public static bool LoadPersistenceElement(this DependencyObject element)
        {
            if (element == null)
                return false;
            if (DoNotPersistElement(element))
                return false;

            // Starting at false rather than null turns on TabControl detection during the parent
            // walk, and the result is handed to the behavior's load.
            bool? useTabControl = false;
            IPersistenceBehavior behavior = FindPersistenceBehavior(element, ref useTabControl);
            if (behavior == null)
                return false;
            return behavior.LoadPersistenceElement(element, useTabControl.GetValueOrDefault());
        }

        public static bool UnloadPersistenceElement(this DependencyObject element)
        {
            if (element == null)
                return false;
            if (DoNotPersistElement(element))
                return false;

            // Null leaves TabControl detection off, since unloading does not use it.
            bool? useTabControl = null;
            IPersistenceBehavior behavior = FindPersistenceBehavior(element, ref useTabControl);
            if (behavior == null)
                return false;
            return behavior.UnloadPersistenceElement(element);
        }

        public static bool AddPersistenceProvider(this DependencyObject element, 
            ElementPersistenceProvider provider)
        {
            if (element == null)
                return false;
            if (DoNotPersistElement(element))
                return false;

            bool? useTabControl = null;
            IPersistenceBehavior behavior = FindPersistenceBehavior(element, ref useTabControl);
            if (behavior == null)
                return false;
            // The provider is added before reloading so that this load already includes it.
            behavior.Providers.Add(provider);
            return behavior.LoadPersistenceElement(element, false);
        }

        /// <summary>
        /// There is no DoNotPersist check here, so any element under a container can trigger a
        /// save-and-clear of all settings.
        /// </summary>
        public static bool SaveAllSettings(this DependencyObject element)
        {
            if (element == null)
                return false;
            bool? useTabControl = null;
            IPersistenceBehavior behavior = FindPersistenceBehavior(element, ref useTabControl);
            if (behavior == null)
                return false;
            behavior.SaveAndClearAllSettings();
            return true;
        }

        // find the container to grab the behavior off of
        private static IPersistenceBehavior FindPersistenceBehavior(this DependencyObject element, 
            ref bool? isInTabControl)
        {
            DependencyObject holder = null;
            DependencyObject curElement = element;
            while (curElement != null)
            {
                // The walk starts at the parent, so an element that is itself a container does not
                // find its own behavior; the loop ends when no parent remains.
                curElement = PHDWinWPFHelper.GetParentObject(curElement);
                // A TabControl matched here is not also tested as a container.
                if (isInTabControl.HasValue && curElement is TabControl)
                    isInTabControl = true;
                else if (curElement is IPersistenceContainer)
                {
                    holder = curElement;
                    break;
                }
            }

            if (holder == null)
                return null;
            var behaviors = Interaction.GetBehaviors(holder);
            if (behaviors == null)
                return null;
            // Only the first matching behavior is used; null is returned if none is attached.
            return behaviors.FirstOrDefault(b => b is IPersistenceBehavior) as IPersistenceBehavior;
        }

        // a convenient PersistenceElementLoaded event handler
        // gets called on loaded and only loads the element
        public static void OnPersistenceElementLoaded(object sender, RoutedEventArgs e)
        {
            var element = sender as DependencyObject;
            if (element == null)
                return;
            LoadPersistenceElement(element);
        }

        // Check if a given element is supposed to be persisted
        public static bool DoNotPersistElement(DependencyObject element)
        {
            var fe = element as FrameworkElement;
            // Elements without a Tag property are treated as not persisted.
            if (fe == null)
                return true;
            // For example, a Tag of "NoPersistence" returns true, while a null or other Tag
            // returns false.
            return fe.Tag != null && fe.Tag.ToString() == DoNotPersist;
        }
    }
}
