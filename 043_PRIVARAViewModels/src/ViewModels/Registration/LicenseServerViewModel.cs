/*
 * Edits the network license server settings. Host and Port are read from the HKLM registration key
 * when the object is constructed and written back on apply. A single command either checks a
 * license out for Days days or checks it back in through CaseEco.Instance. The button caption is
 * not stored but asked of the engine on each read. CheckOut raises a change for it after every
 * toggle, so the caption follows the engine state.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.ViewModels.Registration
{
    public class LicenseServerViewModel : INotifyPropertyChanged
    {
        private string _host;
        private int _port;
        /// <summary>
        /// Checkout length passed to CheckoutLicense; it starts at 30 and is neither read from nor
        /// written to the registry.
        /// </summary>
        private int _days = 30;

        public string Host
        {
            get => _host;
            set
            {
                _host = value;
                OnPropertyChanged("Host");
            }
        }

        public int Port
        {
            get => _port;
            set
            {
                _port = value;
                OnPropertyChanged("Port");
            }
        }

        public int Days
        {
            get => _days;
            set
            {
                _days = value;
                OnPropertyChanged("Days");
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        #endregion
        public LicenseServerViewModel()
        {
            ReadRegistry();
            InitializeCommands();

        }

        public void ReadRegistry()
        {
            // Registry.GetValue returns null when the key is missing and the given default when
            // only the value name is missing; both cases end as an empty host here.
            var host = Registry.GetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "Network License Host",
                "")?.ToString();

            Host = host ?? string.Empty;

            var port = Registry.GetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "Network License Port",
                "5111")?.ToString();

            // A missing value name yields the default text 5111, while a missing key yields null
            // and so port 0; text that is not a whole number makes Convert.ToInt32 throw.
            Port = string.IsNullOrEmpty(port) ? 0 : Convert.ToInt32(port);
        }

        public void WriteRegistry()
        {
            Registry.SetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "Network License Host",
                _host);

            // The port is stored as text, matching how ReadRegistry parses it back.
            Registry.SetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "Network License Port",
                _port.ToString());
        }

        public string CheckOutButtonText
        {
            get
            {
                bool licCheckedOut;

                // Queried on every read of the caption; when the out flag says a license is held,
                // the check-in text is returned.
                CaseEco.Instance.IsLicenseCheckedOut(out licCheckedOut);

                return !licCheckedOut ? UIResources.CheckOutButtonText : UIResources.CheckInButtonText;
            }
        }

        private void InitializeCommands()
        {
            CheckOutCommand =
                new DelegateCommand(CheckOut, CheckOutCanExecute);
        }

        private bool CheckOutCanExecute()
        {
            // An int always formats to a non-empty string, so in practice the host test alone
            // decides.
            return !string.IsNullOrEmpty(_host) &&
                   !string.IsNullOrEmpty(_port.ToString());
        }

        private ICommand _applyCommand;
        public ICommand ApplyCommnad => 
            _applyCommand ?? (_applyCommand = new DelegateCommand(ApplyandCloseLicenseServer));

        private ICommand _closeCommand;
        public ICommand CloseCommand =>
            _closeCommand ?? (_closeCommand = new DelegateCommand(CloseLicenseServer));

        private ICommand _checkOutCommand;
        public ICommand CheckOutCommand
        {
            get { return _checkOutCommand; }
            private set
            {
                _checkOutCommand = value;
                OnPropertyChanged("CheckOutCommand");
            }
        }

        internal void ApplyandCloseLicenseServer()
        {
            WriteRegistry();

            CloseLicenseServer();
        }

        internal void CloseLicenseServer()
        {
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        internal void CheckOut()
        {
            bool licCheckedOut;

            CaseEco.Instance.IsLicenseCheckedOut(out licCheckedOut);

            // The current state picks the direction. The engine call reports failure by returning
            // false, and an error dialog appears only if LastError is also set.
            if (licCheckedOut)
            {
                if (!CaseEco.Instance.CheckinLicense())
                    if (CaseEco.Instance.LastError != null)
                        DialogService.Instance.ShowDetailedError(CaseEco.Instance.LastError, "License check-in error",
                            "Close", "Network License Server", false);
            }
            else
            {
                if (!CaseEco.Instance.CheckoutLicense(Days))
                    if (CaseEco.Instance.LastError != null)
                        DialogService.Instance.ShowDetailedError(CaseEco.Instance.LastError, "License check-out error",
                            "Close", "Network License Server", false);
            }

            // Raised after either branch, whether or not the call succeeded, so bindings reread
            // the caption from the engine.
            OnPropertyChanged("CheckOutButtonText");
        }
    }
}
