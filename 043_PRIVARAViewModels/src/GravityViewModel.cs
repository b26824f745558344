using System;
using System.Collections.ObjectModel;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// The product gravities of the current case. Values are stored in API degrees and shown
    /// either in API or as specific gravity (SG), where API = 141.5 / SG - 131.5.
    /// </summary>
    public class GravityViewModel : PhdBaseViewModel
    {
        private bool _displayAPI;

        /// <summary>When false, a changed gravity does not mark the case dirty (see GravityCl.DisplayChanged).</summary>
        public static bool UpdateCase { get; set; } = true;

        /// <summary>Above zero while values are being restored; changes made then are not sent on.</summary>
        public new int Loading { get; set; }

        public ObservableCollection<GravityCl> Gravities { get; } = new ObservableCollection<GravityCl>();

        public bool DisplayAPI
        {
            get => _displayAPI;
            set
            {
                if (_displayAPI == value) return;
                _displayAPI = value;
                OnPropertyChanged(nameof(DisplayAPI));
                OnPropertyChanged(nameof(DisplaySG));
                // A unit switch changes only the display, never the case.
                foreach (var gravity in Gravities)
                    gravity.DisplayChanged(false);
                UpdateCase = true;
            }
        }

        public bool DisplaySG => !DisplayAPI;

        /// <summary>
        /// toApi: value is a specific gravity, returned in API degrees; else value is in API
        /// degrees, returned as a specific gravity.
        /// </summary>
        public double GetGravityValue(double value, bool toApi)
        {
            return toApi ? 141.5 / value - 131.5 : 141.5 / (value + 131.5);
        }

        public void DeleteGravity(GravityCl gravity)
        {
            if (gravity == null || !Gravities.Remove(gravity)) return;
            if (!CaseEco.Instance.UpdateCaseGravity(gravity.ProductId, gravity.Gravity, ActionType.Delete))
                LogClExtension.GuiLogMsg(LogCl.Instance, "Failed to Delete Gravity " + CaseEco.Instance.LastError, false, LogSubsysEnum.Database, LogLevelEnum.Info);
        }

        public void UpdateCanEditGravity()
        {
            foreach (var gravity in Gravities)
                gravity.UpdateCanEditGravity();
        }
    }
}
