/*
 * Adapts the shared deployment window model for WPF binding by adding bool and Visibility
 * properties computed from base state. The OnPropertyChanged override is the only link between
 * them: the base first raises its own property name, then the switch raises each dependent name.
 * This way, bindings to the computed properties refresh without the base class knowing they exist.
 */
using System.Windows;
using Package.UI;

namespace DatabasePackage.UI
{
    public class WpfWindowModel : WindowModel
    {
        public WpfWindowModel(IDeploymentExecutor deploymentExecutor,
                              IDatabaseNameListProvider databaseNameListProvider,
                              IFileNamePicker fileNamePicker)
            : base(deploymentExecutor, databaseNameListProvider, fileNamePicker)
        {
        }

        /// <summary>
        /// The recursive calls pass the computed names, which match no case, so the cascade stops
        /// after one level. The null default reaches the base, which throws ArgumentNullException.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            switch (propertyName)
            {
                case "MakeDatabase":
                    OnPropertyChanged("UpgradeDatabaseSelected");
                    OnPropertyChanged("CreateDatabaseSelected");
                    break;
                case "DeploymentRunning":
                    OnPropertyChanged("ControlsEnabled");
                    OnPropertyChanged("DeploymentProgressBarVisibility");
                    break;
                case "AuthenticationType":
                    OnPropertyChanged("WindowsAuthSelected");
                    OnPropertyChanged("IntegratedAuthSelected");
                    OnPropertyChanged("UsernameAndPasswordEnabled");
                    break;
                case "DatabaseNameListPending":
                    OnPropertyChanged("DatabaseNameListProgressBarVisibility");
                    break;
                case "DeploymentFinishedSuccessfully":
                    OnPropertyChanged("CompleteIconVisibility");
                    OnPropertyChanged("CloseButtonVisibility");
                    OnPropertyChanged("RunButtonVisibility");
                    break;
            }
        }

        /// <summary>
        /// UpgradeDatabaseSelected is the inverse of MakeDatabase, so setting it true sets
        /// MakeDatabase false and raises both radio-button names.
        /// </summary>
        public bool UpgradeDatabaseSelected { get { return !MakeDatabase; } set { MakeDatabase = !value; } }
        public bool ControlsEnabled { get { return !DeploymentRunning; } }
        /// <summary>
        /// These setters act only on true, so a radio button being cleared passes false and changes
        /// nothing; only the newly checked button sets AuthenticationType. WindowsAuthSelected maps
        /// to Integrated and IntegratedAuthSelected to SqlServer.
        /// </summary>
        public bool WindowsAuthSelected { get { return AuthenticationType == AuthenticationType.Integrated; } set { if (value) AuthenticationType = AuthenticationType.Integrated; } }
        public bool IntegratedAuthSelected { get { return AuthenticationType == AuthenticationType.SqlServer; } set { if (value) AuthenticationType = AuthenticationType.SqlServer; } }
        public bool CreateDatabaseSelected { get { return MakeDatabase; } set { MakeDatabase = value; } }
        public Visibility DeploymentProgressBarVisibility { get { return DeploymentRunning ? Visibility.Visible : Visibility.Collapsed; } }
        public Visibility CompleteIconVisibility { get { return DeploymentFinishedSuccessfully ? Visibility.Visible : Visibility.Collapsed; } }
        public bool UsernameAndPasswordEnabled { get { return AuthenticationType == AuthenticationType.SqlServer; } }
        public Visibility CloseButtonVisibility { get { return DeploymentFinishedSuccessfully ? Visibility.Visible : Visibility.Collapsed; } }
        /// <summary>
        /// RunButtonVisibility is the inverse of CloseButtonVisibility, so exactly one of the two
        /// buttons is visible at any time.
        /// </summary>
        public Visibility RunButtonVisibility { get { return !DeploymentFinishedSuccessfully ? Visibility.Visible : Visibility.Collapsed; } }
    }
}
