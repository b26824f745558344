/*
 * Backs the registration dialog. Contact fields and the expiration reminder are loaded from the
 * HKLM registration key, and the system id comes from CaseEco.Instance when the initial
 * placeholder value is passed. Commands compose license request and license deletion emails
 * through MapiEmail, addressed to the license address in UIResources. Requesting needs every
 * contact field and the system id to be non-empty. Deleting asks for a Yes first, then gets a
 * release code from the engine and mails it. Saving only closes the dialog, since WriteRegistry is
 * a separate public method that the command does not call.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.ViewModels.ViewModels.Registration
{
    public class RegistrationViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Initial placeholder value; while the field still holds it, reading SystemId asks the
        /// engine.
        /// </summary>
        private string _systemId = "00000000";

        private string _address;
        private string _email;
        private string _user;
        private string _cityStateZip;
        private string _company;
        private string _phone;
        /// <summary>
        /// Reminder day count; ReadRegistry sets it to 30 when the registry holds no value.
        /// </summary>
        private int _days;

        public string Address
        {
            get => _address;
            set
            {
                _address = value;
                OnPropertyChanged("Address");
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }

        public string UserName
        {
            get => _user;
            set
            {
                _user = value;
                OnPropertyChanged("UserName");
            }
        }

        public string CityStateZip
        {
            get => _cityStateZip;
            set
            {
                _cityStateZip = value;
                OnPropertyChanged("CityStateZip");
            }
        }

        public string Company
        {
            get => _company;
            set
            {
                _company = value;
                OnPropertyChanged("Company");
            }
        }

        public string Phone
        {
            get => _phone;
            set
            {
                _phone = value;
                OnPropertyChanged("Phone");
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

        public string SystemId
        {
            get
            {
                // The fetched id is stored without raising PropertyChanged; if the engine returns
                // the same placeholder, every read queries again.
                if (_systemId == "00000000")
                {
                    string systemId;
                    int status;

                    CaseEco.Instance.GetLicense(out systemId, out status);

                    _systemId = systemId;
                }

                return _systemId;
            }
            private set
            {
                _systemId = value;
                OnPropertyChanged("SystemId");
            }
        }

        public ICommand RequestLicenseCommand { get; }
        public ICommand DeleteLicenseCommand { get; }
        public ICommand SaveCommand { get; }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        #endregion

        public RegistrationViewModel(string systemId)
        {
            RequestLicenseCommand = new DelegateCommand(RequestLicense, RequestLicenseCanExecute);
            DeleteLicenseCommand = new DelegateCommand(DeleteLicenseExecute);
            SaveCommand = new DelegateCommand(SaveRegistration);
            // The argument is resolved before ReadRegistry and stored last through the setter, so
            // bindings are notified of the final id.
            if (systemId == "00000000")
            {
                string licensedString;
                int status;

                CaseEco.Instance.GetLicense(out licensedString, out status);

                systemId = licensedString;
            }

            ReadRegistry();

            SystemId = systemId;
        }

        public void ReadRegistry()
        {
            // Each value falls back to an empty string, whether the name is missing (the GetValue
            // default) or the whole key is missing (GetValue returns null and the ?? below
            // applies).
            var user = Registry.GetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "User",
                "")?.ToString();

            var address = Registry.GetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "Address",
                "")?.ToString();

            var cityStateZip = Registry.GetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "City State Zip",
                "")?.ToString();

            var company = Registry.GetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "Company",
                "")?.ToString();

            var email = Registry.GetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "Email",
                "")?.ToString();

            var phone = Registry.GetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "Phone",
                "")?.ToString();

            UserName = user ?? string.Empty;
            Address = address ?? string.Empty;
            CityStateZip = cityStateZip ?? string.Empty;
            Company = company ?? string.Empty;
            Email = email ?? string.Empty;
            Phone = phone ?? string.Empty;

            var days = Registry.GetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "Expiration Reminder",
                "")?.ToString();

            // An empty or missing value gives 30. WriteRegistry stores the int as a DWORD, which
            // reads back as its decimal text, so 45 round-trips as 45. Any other non-numeric text
            // makes Convert.ToInt32 throw.
            Days = string.IsNullOrEmpty(days) ? 30 : Convert.ToInt32(days);
        }

        public void WriteRegistry()
        {
            // Registry.SetValue rejects null values, so these fields must be non-null;
            // ReadRegistry leaves them as at least empty strings.
            Registry.SetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "User",
                _user);

            Registry.SetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "Address",
                _address);

            Registry.SetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "City State Zip",
                _cityStateZip);

            Registry.SetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "Company",
                _company);

            Registry.SetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "Email",
                _email);

            Registry.SetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "Phone",
                _phone);

            // Passed as an int, so it is stored as a DWORD rather than the string form the other
            // values use.
            Registry.SetValue(
                @"HKEY_LOCAL_MACHINE\Software\PRIVARA Consultants\PHDwin\Registration",
                "Expiration Reminder",
                _days);
        }

        private bool RequestLicenseCanExecute()
        {
            // Reads SystemId through its getter, so evaluating this can itself query the engine
            // while the id is still the placeholder.
            return !(string.IsNullOrEmpty(UserName) ||
                     string.IsNullOrEmpty(Company) ||
                     string.IsNullOrEmpty(Address) ||
                     string.IsNullOrEmpty(CityStateZip) ||
                     string.IsNullOrEmpty(Phone) ||
                     string.IsNullOrEmpty(Email) ||
                     string.IsNullOrEmpty(SystemId));
        }

        private void RequestLicense()
        {
            // Subject and body are built from the current fields; the license address is given
            // both as recipient and to the popup call.
            var email = new MapiEmail();

            email.AddRecipientTo(UIResources.LicenseEmail);
            email.SendMailPopup(BuildSubject(), BuildBody(), UIResources.LicenseEmail);
        }

        private void DeleteLicenseExecute()
        {
            var confirmViewModel = new ConfirmViewModel()
            {
                Message = UIResources.RegistrationFormDeleteLicenseConfirm,
                DialogTitle = UIResources.RegistrationFormDeleteLicenseConfirmTitle,
                CanSaveResponse = true,
                MessageBoxButtons = PrivaraMessageBoxButtons.YesNo,
                Mode = PrivaraMessageBoxModes.Question
            };

            DialogService.Instance.Show(confirmViewModel, null, false);

            // Any answer but Yes returns before the engine is touched, leaving the license in
            // place.
            if (confirmViewModel.DialogResult != PrivaraDialogResults.Yes) return;
            var releaseCode = "";
            // The engine fills releaseCode, which goes into the delete email body unchanged.
            CaseEco.Instance.DeleteLicense(out releaseCode);

            var email = new MapiEmail();

            email.AddRecipientTo(UIResources.LicenseEmail);
            email.SendMailPopup(BuildDeleteSubject(), BuildDeleteBody(releaseCode), UIResources.LicenseEmail);

        }

        private void SaveRegistration()
        {
            // No registry values are written here; only the dialog closes.
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        private string BuildSubject()
        {
            // Both fields are trimmed and joined by a slash, so surrounding spaces never reach the
            // subject line.
            return $"PHDwin License Request for {UserName.Trim()}/{Company.Trim()}";
        }

        private string BuildBody()
        {
            // Version comes from the assembly holding MsConnectData and prints as Major.Minor
            // followed by Build.Revision; the label's leading space leaves two spaces after the
            // product name.
            var version = typeof(MsConnectData).Assembly.GetName().Version;
            var versionLabel = $" Version {version.Major}.{version.Minor}, Build {version.Build}.{version.Revision}";
            // Trim on each field needs non-null values, which RequestLicenseCanExecute ensures for
            // this path.
            return $"PHDwin {versionLabel} License Request{Environment.NewLine}{Environment.NewLine}" +
                   $"User: {UserName.Trim()}{Environment.NewLine}" +
                   $"Company: {Company.Trim()}{Environment.NewLine}" +
                   $"Address: {Address.Trim()}{Environment.NewLine}" +
                   $"City, State/Prov, Zip: {CityStateZip.Trim()}{Environment.NewLine}" +
                   $"Phone: {Phone.Trim()}{Environment.NewLine}" +
                   $"Email: {Email.Trim()}{Environment.NewLine}" +
                   $"System ID: {SystemId.Trim()}";
        }


        private string BuildDeleteSubject()
        {
            return $"PHDwin Delete License Request for {UserName.Trim()}/{Company.Trim()}";
        }

        private string BuildDeleteBody(string releaseCode)
        {
            var version = typeof(MsConnectData).Assembly.GetName().Version;
            var versionLabel = $" Version {version.Major}.{version.Minor}, Build {version.Build}.{version.Revision}";
            // Same layout as BuildBody with a final Release Code line that is not trimmed. This
            // path is not gated by RequestLicenseCanExecute, so it relies on the non-null values
            // ReadRegistry sets.
            return $"PHDwin {versionLabel} Delete License Request{Environment.NewLine}{Environment.NewLine}" +
                   $"User: {UserName.Trim()}{Environment.NewLine}" +
                   $"Company: {Company.Trim()}{Environment.NewLine}" +
                   $"Address: {Address.Trim()}{Environment.NewLine}" +
                   $"City, State/Prov, Zip: {CityStateZip.Trim()}{Environment.NewLine}" +
                   $"Phone: {Phone.Trim()}{Environment.NewLine}" +
                   $"Email: {Email.Trim()}{Environment.NewLine}" +
                   $"System ID: {SystemId.Trim()}{Environment.NewLine}" +
                   $"Release Code: {releaseCode}";
        }

    }
}
