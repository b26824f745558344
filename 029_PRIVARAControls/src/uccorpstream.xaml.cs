/*
 * Editor for corporate streams: a grid bound to the shared stream view model, with add, confirmed
 * delete and an option to switch to single-user mode. Stream added and updated events come through
 * a local event helper. An added stream is put into edit mode on its Label cell, and an update
 * sets a flag. When the window closes, the pending edit is committed and validated first. If the
 * flag is set, the new stream labels are copied into the current case's product streams and their
 * decks, and an editor-closing event fires. Dispose undoes the subscriptions, behaviors and
 * bindings the constructor set up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.Common.Events;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.Controls
{
    public partial class UcCorpStream : UserControl, IFormBuilderComponent
    {
        // Local Variables:
        private Func<object, PhdEventArgs<string>, bool> _onStreamAdded;
        /// <summary>
        /// The handler delegates are kept in fields so that Dispose can pass the same instances
        /// back to removeEventHandler.
        /// </summary>
        private Func<object, PhdEventArgs<CorpStreamCl>, bool> _onStreamUpdated;
        private localEventCl _lclEvent;
        /// <summary>
        /// Once the user ticks the box that skips the delete confirmation, later deletes in this
        /// control run without asking.
        /// </summary>
        private bool _doNotShowDelete;
        /// <summary>
        /// Set by a stream-updated event and cleared on close, so the case labels are synced at
        /// most once for each batch of edits.
        /// </summary>
        private bool _notifyOnCompletion;

        public static readonly DependencyProperty CategoriesProperty =
            DependencyProperty.Register("Categories", typeof(IEnumerable), typeof(UcCorpStream));

        public static readonly DependencyProperty NetInterestsProperty =
            DependencyProperty.Register("NetInterests", typeof(IEnumerable), typeof(UcCorpStream));
        //******************************************************
        //------------------------------------------ Constructor
        //******************************************************
        public UcCorpStream()
        {
            // CanDeleteStream decides whether the delete command is enabled for the stream passed
            // as its parameter.
            this.DeleteStreamCommand = new DelegateCommand<CorpStreamCl>(DeleteStream, CanDeleteStream);

            this.Categories = CorpStreamCategoryViewModel.Instance.WorkList;
            this.NetInterests = CorpStreamViewModel.GetInterestList();

            // The view model is loaded before it becomes the DataContext.
            CorpStreamViewModel.Instance.Load();
            this.DataContext = CorpStreamViewModel.Instance;

            _lclEvent = new localEventCl();
            this.InitializeComponent();

            _onStreamAdded = OnStreamAdded;
            _onStreamUpdated = OnStreamUpdated;
            _lclEvent.addEventItem(EventList.Streams.Added, _onStreamAdded);
            _lclEvent.addEventItem(EventList.Streams.Updated, _onStreamUpdated);
            _notifyOnCompletion = false;

            // The dialog lock is attached in every case except a power user whose database is
            // already in single-user mode.
            if (!CurrentUserClass.Instance.IsPowerUser || !PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
                DialogLockBehavior.AttachToElement(this, "InSingleUser", CurrentUserClass.Instance, true);

            // The single-user prompt and button stay visible only for a power user whose database
            // is not yet in single-user mode.
            if (!CurrentUserClass.Instance.IsPowerUser || PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
            {
                this.SingleUserText.Visibility = Visibility.Collapsed;
                this.SingleUserButton.Visibility = Visibility.Collapsed;
            }
        }

        public void Dispose()
        {
            DialogLockBehavior.DetachFromElement(this);

            if (_lclEvent != null)
            {
                _lclEvent.removeEventHandler(_onStreamAdded);
                _lclEvent.removeEventHandler(_onStreamUpdated);
                _lclEvent.Dispose();

                _lclEvent = null;
                _onStreamAdded = null;
                _onStreamUpdated = null;
            }

            this.DataContext = null;
            this.DeleteStreamCommand = null;
            this.Categories = null;
            this.NetInterests = null;

            // The key matches the one DeleteStream uses for its confirmation.
            InteractionService.RemoveBehavior("StreamDeleteGroupConfirmation");
            DialogWindow.DetachBehaviors(this);
            DialogWindow.RemoveCustomCellValuePresenterStyles(this.CorpStreamGrid);
        }

        public void OnFormDeactivated()
        {
            // Do Nothing.
        }
        //******************************************
        //----------------------------------- Commands
        //******************************************
        public ICommand DeleteStreamCommand { get; private set; }

        public IEnumerable Categories
        {
            get => (IEnumerable)GetValue(CategoriesProperty);
            set => SetValue(CategoriesProperty, value);
        }

        public IEnumerable NetInterests
        {
            get => (IEnumerable)GetValue(NetInterestsProperty);
            set => SetValue(NetInterestsProperty, value);
        }
        //********************************************************
        //------------------------------------------ Event Handlers
        //********************************************************
        private void DeleteStream(CorpStreamCl stream)
        {
            if (_doNotShowDelete == false)
            {
                // The confirmation's DoNotShowAgain answer is stored only when the user applies
                // the delete.
                var config = new ConfirmInteractionViewModel
                {
                    CanResize = false,
                    CanSaveResponse = true,
                    CancelButtonContent = "Cancel",
                    OkButtonContent = "Apply",
                    Message =
                        "This Action will delete the '" + stream.Label +
                        "' Stream from the Database.\r\n \r\nDo you want to apply your changes?\r\n",
                    ResultCallback = (dialog) =>
                    {
                        if (dialog.Result == true)
                        {
                            CorpStreamViewModel.Instance.DeleteStream(stream);
                            var dialogResult = dialog as ConfirmInteractionViewModel;
                            if (dialogResult != null)
                                _doNotShowDelete = dialogResult.DoNotShowAgain;
                        }
                        // The interaction is ended whether the user applied or cancelled.
                        InteractionService.Instance.EndInteraction("StreamDeleteGroupConfirmation");
                    }
                };

                InteractionService.Instance.BeginInteraction("StreamDeleteGroupConfirmation", config);
            }
            else
                CorpStreamViewModel.Instance.DeleteStream(stream);
        }

        private bool CanDeleteStream(CorpStreamCl stream)
        {
            // Returns false for a null stream or a nonzero DoNotDelete flag, so protected streams
            // cannot be deleted.
            if (stream != null && stream.DoNotDelete == 0)
                return true;
            else
                return false;
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            DialogService.Instance.CloseDialogView(this);
        }

        public void WindowClosingHandler(object sender, CancelEventArgs e)
        {
            // The flag is set to true before the commit. If validation during the commit clears
            // it, closing is cancelled.
            CorpStreamViewModel.Instance.CheckProductsAreValidOnClose = true;
            this.CorpStreamGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
            if (!CorpStreamViewModel.Instance.CheckProductsAreValidOnClose)
            {
                e.Cancel = true;
                return;
            }
            if (_notifyOnCompletion)
            {
                // The flag is cleared before syncing, so a later closing event does not repeat the
                // work.
                _notifyOnCompletion = false;
                UpdateCaseStreams();
                PhdEventMgrCl.EventManager.Fire(EventList.Streams.EditorClosing, this, new PhdEventArgs<CorpStreamCl>("Streams Editor Closing"));
            }
        }
        
        private void UpdateCaseStreams()
        { 
        foreach(var stream in CorpStreamViewModel.Instance.WorkList)
        { 
        
        // The double negation means any case stream refers to this corporate stream.
        if(!CurrentCaseClass.CurrentCaseClassInstance.CaseProductStreamList.All(s => s.CorpStreamId != stream.StreamId))
        {
        
        // For example, if stream 7 is renamed from "A" to "B", every case stream with CorpStreamId
        // 7, and each of its decks with CorpStreamId 7, gets the label "B".
        var modifiedList =  CurrentCaseClass.CurrentCaseClassInstance.CaseProductStreamList.Where(s => s.CorpStreamId == stream.StreamId).ToList();
                 foreach (var caseStream in modifiedList)
                 {
                     if(caseStream.StreamLabel != stream.Label) caseStream.StreamLabel = stream.Label;
                     foreach (ProdStreamDeckStruc deck in caseStream.ProdStreamDeckList)
                     {
                         if (deck.CorpStreamId == stream.StreamId && deck.CorpStreamLabel!=stream.Label)
                             deck.CorpStreamLabel = stream.Label;
                     }
                 }
        
                   }
        }
            }
        private void AddStreamButtonClick(object sender, RoutedEventArgs e)
        {
            CorpStreamViewModel.Instance.AddStream();
        }

        private bool OnStreamUpdated(object sender, PhdEventArgs<CorpStreamCl> ea)
        {
            _notifyOnCompletion = true;
            return false;
        }

        private bool OnStreamAdded(object sender, PhdEventArgs<string> ea)
        {
            // The grid row is found from the event data and is created if needed. Every exit
            // returns false.
            var record = this.CorpStreamGrid.GetRecordFromDataItem(ea.Data, true);
            if (record == null)
                return false;

            Cell cell;
            try
            {
                // If the record has no Label cell, the lookup can throw; that is treated as
                // "nothing to focus".
                cell = record.Cells["Label"];
            
            }
            catch { return false; }

            if (cell == null)
                return false;

            this.CorpStreamGrid.ActiveRecord = record;
            this.CorpStreamGrid.ActiveCell = cell;
            this.CorpStreamGrid.BringCellIntoView(cell);
            // Edit mode starts on the new row's Label cell, so the user can name the stream
            // straight away.
            this.CorpStreamGrid.ExecuteCommand(DataPresenterCommands.StartEditMode);

            return false;
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            bool goSingle = true;
            // A dirty case is offered for saving first. Yes saves it, and Cancel abandons the
            // switch to single-user mode.
            if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
            {
                CaseUtilities.Instance.CheckForSave(result =>
                                                {
                                                    if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
                                                    {
                                                        if (result == PrivaraDialogResults.Yes)
                                                        {
                                                            CurrentCaseCl.Instance.Save(false, false, true);
                                                        }
                                                        else if (result == PrivaraDialogResults.Cancel)
                                                        {
                                                            goSingle = false;
                                                        }
                                                    }


                                                }, true, null);

            }
            // goSingle is read right after CheckForSave returns, so a Cancel answer stops the
            // switch only if the callback has run by then.
            if (goSingle)
            {
                // The mouse transaction brackets the UI change and the mode switch, and
                // single-user input mode is entered only outside database mode.
                MouseManager.StartTransaction();
                this.SingleUserText.Visibility = Visibility.Collapsed;
                this.SingleUserButton.Visibility = Visibility.Collapsed;
                if (!ViewManager.InDatabaseMode)
                    ViewManager.EnterSingleUserInputMode();
                MouseManager.EndTransaction(true);
            }

        }
        #region IFormBuilderComponent Implement
        ControlTemplate IFormBuilderComponent.Template { get => Template; set => Template = value; }
        #endregion IFormBuilderComponent Implement
    }
}
