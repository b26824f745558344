using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.ViewModels.MergeWizard
{
  /// <summary>
  /// Initializes the text of the BroadcastChangesDialog, when the dialog is used by the Merge
  /// Wizard.
  /// </summary>
  public class MergeBroadcastChangesDialogViewModel : BroadcastChangesDialogViewModel
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public MergeBroadcastChangesDialogViewModel()
      : base()
    {
      DialogTitle = UIResources.MergeWizardBroadcastChangesDialogTitle;
      BroadcastChangesDialogConfirmMessage = UIResources.MergeWizardBroadcastChangesDialogConfirmMessage;
      BroadcastChangesDialogApplyButtonText = UIResources.MergeWizardBroadcastChangesDialogApplyButtonText;
      BroadcastChangesDialogSentMessage = UIResources.MergeWizardBroadcastChangesDialogSentMessage;
    }

    /// <summary>
    /// Sets the Database used on the server this PHDWin is connected to.
    /// </summary>
    public string Database
    {
      get { return _database; }
      set
      {
        _database = value;
        UpdateBroadcastMessages();
      }
    }

    /// <summary>
    /// Sets the Server used.
    /// </summary>
    public string Server
    {
      get { return _server; }
      set
      {
        _server = value;
        UpdateBroadcastMessages();
      }
    }

    private string _server;
    private string _database;


    /// <summary>
    /// Change the dialog message and text to contain the server and database.
    /// </summary>
    private void UpdateBroadcastMessages()
    {
      // Server is format argument 0 and Database is argument 1; the being-applied message takes
      // only Database as argument 0. Either setter rebuilds both, so an unset value formats as
      // empty.
      BroadcastChangesDialogMessage = string.Format(UIResources.MergeWizardBroadcastChangesDialogMessage, Server, Database);
      BroadcastChangesDialogBeingAppliedMessage = string.Format(UIResources.MergeWizardBroadcastChangesDialogBeingAppliedMessage, Database);
    }
  }
}
