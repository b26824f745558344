/*
 * Describes one selectable decline curve option; of its properties, only IsEnabled raises
 * PropertyChanged when set.
 */
using System;
using System.ComponentModel;
using PRIVARA.ViewModels;

namespace PRIVARA.Graphics
{
  public class DeclineCurveItem : NotifiableDataViewModel
  {
    private bool _isEnabled;

    public DeclineCurveItem()
    {
      // New items start enabled.
      IsEnabled = true;
    }

    public DeclineCurveType Type { get; set; }
    public string Label { get; set; }
    public string Description { get; set; }

    public bool IsEnabled
    {
      get
      {
        return _isEnabled;
      }
      set
      {
        _isEnabled = value;
        OnPropertyChanged("IsEnabled");
      }
    }
  }
}
