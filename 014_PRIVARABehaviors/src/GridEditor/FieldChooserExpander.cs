/*
 * Remembers each expander's expanded or collapsed state across instances, keyed by its string Tag,
 * in one dictionary shared by every FieldChooserExpander. When a new expander is initialized it
 * looks up its Tag and restores the stored state. Expanding or collapsing a loaded expander writes
 * the new state back. Expanders whose Tag is not a string, or is empty, neither restore nor record
 * a state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace PRIVARA.Behaviors.GridEditor
{
    /// <summary>
    /// Expander that keeps the last expanded state
    /// </summary>
    public class FieldChooserExpander : Expander
    {
        /// <summary>
        /// Static, so stored states outlive every expander instance; created lazily on the first
        /// recorded change, so it stays null until a loaded, tagged expander is toggled.
        /// </summary>
        private static Dictionary<string, bool> _cachedStates;

        public FieldChooserExpander() : base()
        {
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            bool? cachedState = GetCachedState(this);
            if (cachedState.HasValue)
            {
                IsExpanded = cachedState.Value;
            }
        }

        protected override void OnExpanded()
        {
            base.OnExpanded();
            UpdateState(this, true);
        }

        protected override void OnCollapsed()
        {
            base.OnCollapsed();
            UpdateState(this, false);
        }

        public static bool? GetCachedState(FieldChooserExpander e)
        {
            if (_cachedStates == null)
            {
                return null;
            }

            string tag = e.Tag as string;
            if (string.IsNullOrEmpty(tag))
            {
                return null;
            }

            if (_cachedStates.ContainsKey(tag))
            {
                return _cachedStates[tag];
            }

            return null;
        }

        private static void UpdateState(FieldChooserExpander e, bool state)
        {
            // Ignores changes made before load, such as IsExpanded being set from the cache in
            // OnInitialized, so restoring a state does not write it back.
            if (!e.IsLoaded)
            {
                return;
            }

            string tag = e.Tag as string;
            if (string.IsNullOrEmpty(tag))
            {
                return;
            }

            if (_cachedStates == null)
            {
                _cachedStates = new Dictionary<string, bool>();
            }

            if (_cachedStates.ContainsKey(tag))
            {
                _cachedStates[tag] = state;
            }
            else
            {
                _cachedStates.Add(tag, state);
            }
        }
    }
}
