/*
 * Makes a grid commit its pending edit when a case save is announced through the Case_Saving local
 * event. After the grid's next edit mode ends, the behavior removes itself, so each attachment
 * covers one edit session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using PRIVARA.EventManager;

namespace PRIVARA.Behaviors
{
    public class XamDataGridAcceptEditOnCaseSaveBehavior : Behavior<XamDataGrid>
    {
        public localEventCl LclEvent;
        private Func<object, PhdEventArgs<string>, bool> _onCaseSaving;

        protected override void OnAttached()
        {
            base.OnAttached();
            _onCaseSaving = OnCaseSaving;
            // Handlers left from an earlier attach are removed before a new event holder replaces
            // them.
            LclEvent?.removeEventHandlers();
            LclEvent = new localEventCl();
            LclEvent.addEventItem("Case_Saving", _onCaseSaving);
            AssociatedObject.EditModeEnded += AssociatedObjectEditModeEnded;
        }


        private void AssociatedObjectEditModeEnded(object sender, Infragistics.Windows.DataPresenter.Events.EditModeEndedEventArgs e)
        {
            if (AssociatedObject == null)
            {
                return;
            }
            var behaviors = Interaction.GetBehaviors(AssociatedObject);
            if (behaviors != null && behaviors.Contains(this))
            {
                // Removing itself from the collection detaches the behavior and runs OnDetaching;
                // DetachEventHandlers is then called again and finds LclEvent already null.
                behaviors.Remove(this);
            }
            DetachEventHandlers();
        }


        protected override void OnDetaching()
        {
            base.OnDetaching();
            DetachEventHandlers();
        }

        private void DetachEventHandlers()
        {
            if (LclEvent != null)
            {
                LclEvent.Dispose();
                LclEvent = null;
                _onCaseSaving = null;
            }
        }

        /// <summary>
        /// Returns true in both cases; when no grid is attached, nothing is committed.
        /// </summary>
        private bool OnCaseSaving(object sender, PhdEventArgs<string> ea)
        {
            if (AssociatedObject == null) return true;
            AssociatedObject.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
            return true;
        }
    }
}
