/*
 * Keeps one shared, lazily created list of integrations and refills it from the user third-party
 * integration records on request. GetIntegrations clears that list, converts each record to an
 * IntegrationCl, and returns the same collection instance, so anything bound to it sees a reset
 * followed by one addition per record.
 */
using System.Collections.ObjectModel;
using PRIVARA.Common.Interfaces;
using PRIVARA.PhdSql.Tables.Users;

namespace PRIVARA.ViewModels.ViewModels.Integrations
{
    public class IntegrationsViewModel
    {
        private static IntegrationsViewModel _instance;
        private ObservableCollection<IIntegration> _integrationsList;
        /// <summary>
        /// The public constructor still allows other instances, each with its own list.
        /// </summary>
        public static IntegrationsViewModel Instance => _instance ??= new IntegrationsViewModel();

        public IntegrationsViewModel()
        {
            _integrationsList = new ObservableCollection<IIntegration>();
        }

        public ObservableCollection<IIntegration> IntegrationsList
        {
            get
            {
                // A null assigned through the setter is replaced here by a new empty list.
                if (_integrationsList == null)
                {
                    _integrationsList = new ObservableCollection<IIntegration>();
                }
                return _integrationsList;
            }
            set
            {
                if (_integrationsList != value)
                {
                    _integrationsList = value;
                }
            }
        }

        public ObservableCollection<IIntegration> GetIntegrations()
        {
            // Clearing first keeps results from earlier calls from piling up as duplicates.
            IntegrationsList.Clear();
            foreach (UserThirdPartyIntegrationStruc X in UserThirdPartyIntegrationsClass.UserThirdPartyIntegrationsInstance.getAll())
            {
                IntegrationsList.Add((IntegrationCl)X);
            }

            return IntegrationsList;
        }
    }
}
