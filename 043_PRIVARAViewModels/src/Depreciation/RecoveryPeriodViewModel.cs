/*
 * Holds a recovery period's label, id and enabled flag as properties that raise a change notice
 * only when a new value differs, plus an AddedByUser flag that raises no notice.
 */
namespace PRIVARA.ViewModels.Depreciation
{
  /// <summary>
  /// Recovery Period View Model for Depreciation Asset
  /// </summary>
  public class RecoveryPeriodViewModel : PhdBaseViewModel
  {
    #region [Class Variables]

    private string _label;
    private bool _isEnabled;
    private int _id;

    #endregion

    #region [Properties]

    public string Label
    {
      get { return _label; }
      set
      {
        // Returning early on an equal value means setting the same label twice raises a change
        // notice only the first time.
        if (_label == value)
          return;
        _label = value;
        OnPropertyChanged("Label");
      }
    }

    public int Id
    {
      get { return _id; }
      set
      {
        if (_id == value)
          return;
        _id = value;
        OnPropertyChanged("Id");
      }
    }

    public bool IsEnabled
    {
      get { return _isEnabled; }
      set
      {
        if (_isEnabled == value)
          return;
        _isEnabled = value;
        OnPropertyChanged("IsEnabled");
      }
    }

    /// <summary>
    /// Was this recovery period added by the user?
    /// </summary>
    public bool AddedByUser { get; set; }
    #endregion
  }
}
