/*
 * WPF user control that offers two drop-down choices, one for volume exclusion and one for
 * cash-flow exclusion, and stores them directly as flags on the shared CurrentCaseCl singleton.
 * SelectedVolume and SelectedFlow keep no state of their own: the getters read the case flags back
 * into a ComboOption and the setters write the flags. Outside the designer, the constructor
 * subscribes to the "Case_Changed" local event. When that event fires, the control raises
 * PropertyChanged for both properties so bindings re-read the newly loaded case. Dispose drops the
 * subscription and the DataContext.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;

using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
   /// <summary>
   ///   User interface to choose how volumes and cash flows are excluded
   ///   for the current case.
   /// </summary>
   public partial class UcEcoExclusions : IFormBuilderComponent, INotifyPropertyChanged
   {
      public ObservableCollection<ComboOption> Volumes { get; set; }

      public ComboOption SelectedVolume
      {
         get
         {
            // The checks run in a fixed order: Individual, then Summary, then Gross. If both
            // ExcludeSummary and ExcludeGross are true, option 2 is returned. If no flag is set,
            // option 0 is returned.
            if (CurrentCaseCl.Instance.ExcludeIndividual)
               return Volumes.FirstOrDefault(x => x.Value == 1);
            if (CurrentCaseCl.Instance.ExcludeSummary)
               return Volumes.FirstOrDefault(x => x.Value == 2);
            if (CurrentCaseCl.Instance.ExcludeGross)
               return Volumes.FirstOrDefault(x => x.Value == 3);

            return Volumes.FirstOrDefault(x => x.Value == 0);
         }
         set
         {
            // Each case sets exactly one of the four flags to true, so the getter afterwards
            // matches exactly one option. Any value other than 1, 2 or 3 falls to default and
            // marks the case NotExcluded.
            switch (value.Value)
            {
               case 1: // Exclude Individual
                  CurrentCaseCl.Instance.ExcludeIndividual = true;
                  CurrentCaseCl.Instance.ExcludeSummary = false;
                  CurrentCaseCl.Instance.ExcludeGross = false;
                  CurrentCaseCl.Instance.NotExcluded = false;
                  break;

               case 2: // Exclude Summary
                  CurrentCaseCl.Instance.ExcludeIndividual = false;
                  CurrentCaseCl.Instance.ExcludeSummary = true;
                  CurrentCaseCl.Instance.ExcludeGross = false;
                  CurrentCaseCl.Instance.NotExcluded = false;
                  break;

               case 3: // Exclude Gross
                  CurrentCaseCl.Instance.ExcludeIndividual = false;
                  CurrentCaseCl.Instance.ExcludeSummary = false;
                  CurrentCaseCl.Instance.ExcludeGross = true;
                  CurrentCaseCl.Instance.NotExcluded = false;
                  break;

               default:
                  CurrentCaseCl.Instance.ExcludeIndividual = false;
                  CurrentCaseCl.Instance.ExcludeSummary = false;
                  CurrentCaseCl.Instance.ExcludeGross = false;
                  CurrentCaseCl.Instance.NotExcluded = true;
                  break;
            }
         }
      }

      public ObservableCollection<ComboOption> Flows { get; set; }

      public ComboOption SelectedFlow
      {
         get
         {
            if (CurrentCaseCl.Instance.ExcludeCash)
               return Flows.FirstOrDefault(x => x.Value == 1);
            return Flows.FirstOrDefault(x => x.Value == 0);
         }
         set
         {
            // Only value 1 sets ExcludeCash. Any other value, including 0, clears it.
            CurrentCaseCl.Instance.ExcludeCash = value.Value == 1;
         }
      }

      public UcEcoExclusions()
      {
         // The values 0 to 3 must match the numbers tested in SelectedVolume. If a value were
         // missing, the getter would return null for that flag state.
         Volumes = new ObservableCollection<ComboOption>
         {
            new ComboOption
            {
               Value = 0,
               Label = PRIVARA.Resources.Properties.UIResources.VolumesNotExcluded
            },
            new ComboOption
            {
               Value = 1,
               Label = PRIVARA.Resources.Properties.UIResources.ExcludeVolumesIndividual
            },
            new ComboOption
            {
               Value = 2,
               Label = PRIVARA.Resources.Properties.UIResources.ExcludeVolumesSummary
            },
            new ComboOption
            {
               Value = 3,
               Label = PRIVARA.Resources.Properties.UIResources.ExcludeGross
            }
         };

         // The values 0 and 1 must match the numbers tested in SelectedFlow.
         Flows = new ObservableCollection<ComboOption>
         {
            new ComboOption
            {
               Value = 0,
               Label = PRIVARA.Resources.Properties.UIResources.IncludeCashIndividual
            },
            new ComboOption
            {
               Value = 1,
               Label = PRIVARA.Resources.Properties.UIResources.ExcludeCashIndividual
            }
         };

         InitializeComponent();
         // In the designer the constructor stops here, so no event subscription or DataContext is
         // set up. Dispose then skips the event cleanup because _lclEvent stays null.
         if (DesignerProperties.GetIsInDesignMode(this)) return;
         _lclEvent = new localEventCl();
         _onCaseChanging = OnCaseChanging;
         // The handler delegate is kept in _onCaseChanging alongside _lclEvent, and both are
         // released together in Dispose.
         _lclEvent.addEventItem("Case_Changed", _onCaseChanging);
         DataContext = CurrentCaseCl.Instance;
      }
      public void Dispose()
      {
         DataContext = null;
         // The null check makes repeated Dispose calls, and instances created in the designer,
         // skip the event cleanup.
         if (_lclEvent != null)
         {
            _lclEvent.Dispose();
            _onCaseChanging = null;
            _lclEvent = null;
         }
      }

      private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
      {
         // Both properties are computed from the case flags, so a case switch must announce them
         // explicitly. Otherwise the combos would keep showing the previous case's choice.
         RaisePropertyChanged(nameof(SelectedVolume));
         RaisePropertyChanged(nameof(SelectedFlow));
         return false;
      }

      public void OnFormDeactivated() { }

      public virtual event PropertyChangedEventHandler PropertyChanged;
      protected void RaisePropertyChanged(string propertyName)
      {
         // The handler is copied to a local, so the null check and the call use the same delegate.
         // An exception thrown by a subscriber is logged under EcoEngine and not passed back to
         // the caller.
         var handler = PropertyChanged;
         if (handler != null)
         {
            try
            {
               handler(this, new PropertyChangedEventArgs(propertyName));
            }
            catch (Exception ex)
            {
               LogCl.Instance.LogMsg(LogSubsysEnum.EcoEngine, LogLevelEnum.Error, 0, 0,
                  "UcEcoExclusions.RaisePropertyChanged", new StackFrame(0, true).GetFileLineNumber(), ex);
            }
         }
      }



      private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
      private localEventCl _lclEvent;
   }
}
