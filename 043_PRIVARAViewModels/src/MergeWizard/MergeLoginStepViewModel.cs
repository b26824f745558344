using System;
using System.ComponentModel;
using System.Linq;

using PRIVARA.Resources.Properties;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Constants;


namespace PRIVARA.ViewModels.MergeWizard
{
  /// <summary>
  /// A MergeWizard StepView model for the login page
  /// </summary>
  public class MergeLoginStepViewModel : MergeWizardStepViewModelBase, INotifyPropertyChanged
  {
    private PhdSqlConnStrCl _mergeSourcePhdSqlConnStr;

    /// <summary>
    /// Constructor implementation
    /// </summary>
    public MergeLoginStepViewModel()
      : base()
    {
    }

    /// <summary>
    /// See <see cref="MergeWizardStepViewModelBase.Init"/>.
    /// </summary>
    protected internal override void Init() { }

    /// <summary>
    /// See <see cref="MergeWizardStepViewModelBase.CanToNextStep"/>.
    /// </summary>
    protected internal override bool CanToNextStep()
    {
      // With no check supplied, the step may always proceed.
      return (CanLoginFunction == null || CanLoginFunction());
    }

    public bool BackUpBeforeMerge { get; set; }

    /// <summary>
    /// See <see cref="MergeWizardStepViewModelBase.ProcessBeforeGoingToNextStep"/>.
    /// </summary>
    protected internal override void ProcessBeforeGoingToNextStep()
    {
      // Indicate that this step is done.  Only after the login is executed successfully
      if (LoginFunction != null && LoginFunction())
      {
        IsStepDone = true;
        // The backup choice is handed to the merge view model only after a successful login.
        Wizard.mergeVM.BackUpBeforeMerge = BackUpBeforeMerge;
        // The functions are cleared so a later pass cannot log in again.
        LoginFunction = null;
        CanLoginFunction = null;
      }
    }

    public void CloseWizard()
    {
      if (Wizard != null)
      {
        Wizard.CloseWizard();
      }
    }

    /// <summary>
    /// Saves data to the main Wizard and move to the next step.
    /// </summary>
    public void CompleteLoginStep()
    {
      // Wizard must be set here; both connection strings are pushed before moving on, and the
      // target one is read back from the wizard itself.
      Wizard.MergeSourcePhdSqlConnStr = MergeSourcePhdSqlConnStr;
      Wizard.MergeTargetPhdSqlConnStr = MergeTargetPhdSqlConnStr;
      IsStepDone = true;
      Wizard.GoToNextStep();
    }

    /// <summary>
    /// Returns true iff the connection set up by the input <paramref name="connectionInfo"/>
    /// creates a valid connection (may connect to an empty PHDWin db of the correct version,
    /// or to a version of PHDWin with contents).
    /// </summary>
    public bool TestConnectionSuccess(PhdSqlConnStrCl connectionInfo)
    {
      return Wizard.mergeCls.TestConnectionSuccessInst(connectionInfo);
    }

    private void CleanUp()
    {
      // Wizard is cleared only when its merge view model exists; otherwise the reference is kept.
      if (Wizard != null && Wizard.mergeVM != null)
      {
        Wizard.mergeVM.IsConnected = false;
        Wizard.mergeVM.CleanUp();
        Wizard = null;
      }
      LoginFunction = null;
      CanLoginFunction = null;
    }


    /// <summary>
    /// Disposes managed and/or unmanaged objects
    /// </summary>
    public override void Dispose()
    {
      // CleanUp runs first, before the event is released and before base disposal.
      CleanUp();

      if(LclEvent != null)
      {
        LclEvent.Dispose();
        LclEvent = null;
      }

      base.Dispose();
    }

    /// <summary>
    /// Gets or sets the function that tells whether the login can be performed.
    /// </summary>
    public Func<bool> CanLoginFunction
    {
      get;
      set;
    }
    
    /// <summary>
    /// Gets or sets the function that performs the login.
    /// </summary>
    public Func<bool> LoginFunction
    {
      get;
      set;
    }

    #region Other Properties

    /// <summary>
    /// See <see cref="MergeWizardStepViewModelBase.NextButtonText"/>.
    /// </summary>
    public override string NextButtonText
    {
      get{
        return UIResources.LoginButtonText; 
      }
    }

    /// <summary>
    /// Gets the PhdSqlConnStr used to connect to the target (destination PHD) database.
    /// </summary>
    public PhdSqlConnStrCl MergeTargetPhdSqlConnStr
    {
      get { return Wizard.MergeTargetPhdSqlConnStr; }
    }

    /// <summary>
    /// See <see cref="MergeWizardStepViewModelBase.IsBackButtonVisible"/>.
    /// </summary>
    public override bool IsBackButtonVisible
    {
      // There is no going back for the get started page
      get { return false; }
    }

    /// <summary>
    /// See <see cref="MergeWizardStepViewModelBase.IsCancelButtonVisible"/>.
    /// </summary>
    public override bool IsCancelButtonVisible
    {
      get { return true; }
    }

    /// <summary>
    /// Gets/sets the PhdSqlConnStr used to connect the source PHD to be merged, from the
    /// connection determined by the user's choosing options on the LoginWindow.
    /// </summary>
    public PhdSqlConnStrCl MergeSourcePhdSqlConnStr
    {
      get { return _mergeSourcePhdSqlConnStr; }
      set { _mergeSourcePhdSqlConnStr = value; OnPropertyChanged("MergeSourcePhdSqlConnStr"); }
    }

    /// <summary>
    /// See <see cref="MergeWizardStepViewModelBase.StepName"/>.
    /// </summary>
    public override string StepName
    {
      get { return UIResources.MergeWizardLoginStepName; }
    }
    
    /// <summary>
    /// See <see cref="MergeWizardStepViewModelBase.HeadingText"/>.
    /// </summary>
    public override string HeadingText
    {
      get { return UIResources.MergeWizardLoginStepViewHeadingText; }
    }

    

    #endregion
  }
}
