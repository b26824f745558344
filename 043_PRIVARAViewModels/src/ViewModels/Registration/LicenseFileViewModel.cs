/*
 * Collects a license string in a dialog and, on apply, writes it with the system id to a fixed
 * .lic file in a Config folder relative to the process's current directory, then closes the dialog
 * through DialogService. The file is rewritten whole each time. The folder is created if absent
 * and any existing file is deleted. Then a fixed header, the SysID and License lines and an empty
 * Expires line are written.
 */
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.ViewModels.Registration
{
    public class LicenseFileViewModel : INotifyPropertyChanged
    {
        private string _licenseString;
        private readonly string _systemId;

        public string LicenseString
        {
            get => _licenseString;
            set
            {
                _licenseString = value;
                OnPropertyChanged("LicenseString");
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        #endregion

        public LicenseFileViewModel(string systemId)
        {
            _systemId = systemId;
            InitializeCommands();
        }

        private void InitializeCommands()
        {
            
        }

        private ICommand _applyCommand;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand ApplyCommnad =>
            _applyCommand ?? (_applyCommand = new DelegateCommand(ApplyandCloseLicenseFile));

        private ICommand _closeCommand;

        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(CloseLicenseFile));

        internal void ApplyandCloseLicenseFile()
        {
            // The file is written before the dialog closes; if writing throws, the close call is
            // never reached.
            WriteLicense();

            CloseLicenseFile();
        }

        internal void CloseLicenseFile()
        {
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        public void WriteLicense()
        {
            if (!Directory.Exists(@".\Config\"))
            {
                Directory.CreateDirectory(@".\Config\");
            }

            // Both the system id and LicenseString are trimmed, so neither may be null when this
            // runs.
            string[] content = {
                "!----------------------------------------" ,
                "!" ,
                "!         PHDwin License File" ,
                "!" ,
                "!" ,
                $"SysID: {_systemId.Trim()}" ,
                $"License: {LicenseString.Trim()}" ,
                "Expires: "
            };

            if (File.Exists(@".\Config\PHDwin.lic"))
            {
                File.Delete(@".\Config\PHDwin.lic");
            }

            File.WriteAllLines(@".\Config\PHDwin.lic", content);
        }
    }
}
