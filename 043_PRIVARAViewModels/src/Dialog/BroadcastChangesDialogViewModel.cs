/*
 * Holds the texts and recipient list that a broadcast confirmation dialog binds to, built on
 * DialogViewModel. Each setter stores the value and raises PropertyChanged under its own
 * property's name, so a bound view refreshes. No setter compares with the old value, so assigning
 * the same text still notifies. Values are not checked, and null is kept as given.
 */
using System;
using System.Collections.ObjectModel;
using PRIVARA.Core;

namespace PRIVARA.ViewModels.Dialog
{
    /// <summary>
    /// The dialog that asks before changes are broadcast to other users; each kind of change fills
    /// in its own texts.
    /// </summary>
    public class BroadcastChangesDialogViewModel : DialogViewModel
    {
        private string _message;
        private string _confirmMessage;
        private string _beingAppliedMessage;
        private string _applyButtonText;
        private string _sentMessage;
        /// <summary>
        /// Null until a caller assigns a collection.
        /// </summary>
        private ObservableCollection<string> _broadcastList;

        public string BroadcastChangesDialogMessage
        {
            get { return _message; }
            set { _message = value; OnPropertyChanged(nameof(BroadcastChangesDialogMessage)); }
        }

        public string BroadcastChangesDialogConfirmMessage
        {
            get { return _confirmMessage; }
            set { _confirmMessage = value; OnPropertyChanged(nameof(BroadcastChangesDialogConfirmMessage)); }
        }

        public string BroadcastChangesDialogBeingAppliedMessage
        {
            get { return _beingAppliedMessage; }
            set { _beingAppliedMessage = value; OnPropertyChanged(nameof(BroadcastChangesDialogBeingAppliedMessage)); }
        }

        public string BroadcastChangesDialogApplyButtonText
        {
            get { return _applyButtonText; }
            set { _applyButtonText = value; OnPropertyChanged(nameof(BroadcastChangesDialogApplyButtonText)); }
        }

        public string BroadcastChangesDialogSentMessage
        {
            get { return _sentMessage; }
            set { _sentMessage = value; OnPropertyChanged(nameof(BroadcastChangesDialogSentMessage)); }
        }

        /// <summary>
        /// The users or items the changes go to, as shown in the dialog.
        /// </summary>
        public ObservableCollection<string> BroadcastList
        {
            get { return _broadcastList; }
            // Assigning a new collection raises BroadcastList's change. Items added to or removed
            // from the current collection are announced by the collection's own events, not here.
            set { _broadcastList = value; OnPropertyChanged(nameof(BroadcastList)); }
        }
    }
}
