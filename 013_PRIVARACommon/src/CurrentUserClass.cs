using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace PRIVARA.Common
{
    /// <summary>
    /// The signed-in user's session: who is logged in where, the open project, scenario and case,
    /// the qualifiers in use and the user's settings. Instance is the application's user; every
    /// setter that changes a value raises PropertyChanged unless EventsOff is set.
    /// </summary>
    public class CurrentUserClass : INotifyPropertyChanged
    {
        private static long _loading;

        public static CurrentUserClass Instance { get; } = new CurrentUserClass();

        /// <summary>
        /// The date that stands for no date.
        /// </summary>
        public static DateTime DefaultDate { get; } = new DateTime(1800, 1, 1);

        /// <summary>
        /// Above 0 while forms or a login are loading; the user is not saved then.
        /// </summary>
        public static long Loading => Interlocked.Read(ref _loading);

        public static bool Cancelling { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private CurrentUserClass() { }

        public static void IncrementLoading() { Interlocked.Increment(ref _loading); }

        public static void DecrementLoading() { Interlocked.Decrement(ref _loading); }

        /// <summary>
        /// A user context of its own for another data source (a merge source, a case read from
        /// another DAL label). It carries the signed-in user and starts with no project, scenario
        /// or case; the caller sets those.
        /// </summary>
        public static CurrentUserClass CreateCurrentUserClass(string dalLabel, bool allCasesInProject)
        {
            return new CurrentUserClass { CurrentUserId = Instance.CurrentUserId, CurrentUserName = Instance.CurrentUserName };
        }

        public bool EventsOff { get; set; }

        private int _currentUserId, _currentCaseId, _scenarioId, _projectId, _sortId, _previousSortId, _filterId;
        private int _currentTheme, _currentViewId, _homeViewId, _qualifierId, _currentPhdCase, _currentPhdScenario, _currentPhdTarget;
        private int _projectionQualifierId, _pricesQualiferId, _expensesQualiferId, _shrinkageQualifierId;
        private int _investmentQualifierId, _ownershipQualifierId, _fiscalModelsQualifierId, _prmsQualifierId;
        private string _currentUserName, _serverName, _databaseName, _databaseVersion, _ddUserName, _ddPassword;
        private string _scenarioLabel, _projectLabel;
        private bool _trustedConnection, _isPowerUser, _inSingleUser, _initialized, _isLoaded, _loginChangeCancelled;
        private bool _showGraphTitles, _showGraphAnnotations, _displayAPI, _openStartPage;
        private Guid _loginGuid;

        public int CurrentUserId { get => _currentUserId; set => Set(ref _currentUserId, value); }
        public string CurrentUserName { get => _currentUserName; set => Set(ref _currentUserName, value); }
        public bool IsPowerUser { get => _isPowerUser; set => Set(ref _isPowerUser, value); }
        public Guid LoginGuid { get => _loginGuid; set => Set(ref _loginGuid, value); }

        // The connection the user is logged in on.
        public string ServerName { get => _serverName; set => Set(ref _serverName, value); }
        public string DatabaseName { get => _databaseName; set => Set(ref _databaseName, value); }
        public string DatabaseVersion { get => _databaseVersion; set => Set(ref _databaseVersion, value); }
        public bool TrustedConnection { get => _trustedConnection; set => Set(ref _trustedConnection, value); }
        public string DdUserName { get => _ddUserName; set => Set(ref _ddUserName, value); }
        public string DdPassword { get => _ddPassword; set => Set(ref _ddPassword, value); }
        public bool InSingleUser { get => _inSingleUser; set => Set(ref _inSingleUser, value); }

        // Session state.
        public bool Initialized { get => _initialized; set => Set(ref _initialized, value); }
        public bool IsLoaded { get => _isLoaded; set => Set(ref _isLoaded, value); }
        public bool LoginChangeCancelled { get => _loginChangeCancelled; set => Set(ref _loginChangeCancelled, value); }
        public int ProjectId { get => _projectId; set => Set(ref _projectId, value); }
        public string ProjectLabel { get => _projectLabel; set => Set(ref _projectLabel, value); }
        public int ScenarioId { get => _scenarioId; set => Set(ref _scenarioId, value); }
        public string ScenarioLabel { get => _scenarioLabel; set => Set(ref _scenarioLabel, value); }
        public int CurrentCaseId { get => _currentCaseId; set => Set(ref _currentCaseId, value); }
        public int SortId { get => _sortId; set => Set(ref _sortId, value); }
        public int PreviousSortId { get => _previousSortId; set => Set(ref _previousSortId, value); }
        public int FilterId { get => _filterId; set => Set(ref _filterId, value); }
        public int CurrentViewId { get => _currentViewId; set => Set(ref _currentViewId, value); }
        public int HomeViewId { get => _homeViewId; set => Set(ref _homeViewId, value); }
        public int CurrentPhdCase { get => _currentPhdCase; set => Set(ref _currentPhdCase, value); }
        public int CurrentPhdScenario { get => _currentPhdScenario; set => Set(ref _currentPhdScenario, value); }
        public int CurrentPhdTarget { get => _currentPhdTarget; set => Set(ref _currentPhdTarget, value); }

        // The qualifier in use for each qualifier type.
        public int QualifierId { get => _qualifierId; set => Set(ref _qualifierId, value); }
        public int ProjectionQualifierId { get => _projectionQualifierId; set => Set(ref _projectionQualifierId, value); }
        public int PricesQualiferId { get => _pricesQualiferId; set => Set(ref _pricesQualiferId, value); }
        public int ExpensesQualiferId { get => _expensesQualiferId; set => Set(ref _expensesQualiferId, value); }
        public int ShrinkageQualifierId { get => _shrinkageQualifierId; set => Set(ref _shrinkageQualifierId, value); }
        public int InvestmentQualifierId { get => _investmentQualifierId; set => Set(ref _investmentQualifierId, value); }
        public int OwnershipQualifierId { get => _ownershipQualifierId; set => Set(ref _ownershipQualifierId, value); }
        public int FiscalModelsQualifierId { get => _fiscalModelsQualifierId; set => Set(ref _fiscalModelsQualifierId, value); }
        public int PRMSQualifierId { get => _prmsQualifierId; set => Set(ref _prmsQualifierId, value); }

        // User settings.
        /// <summary>
        /// The Theme value, as an int.
        /// </summary>
        public int CurrentTheme { get => _currentTheme; set => Set(ref _currentTheme, value); }
        public bool ShowGraphTitles { get => _showGraphTitles; set => Set(ref _showGraphTitles, value); }
        public bool ShowGraphAnnotations { get => _showGraphAnnotations; set => Set(ref _showGraphAnnotations, value); }
        public bool DisplayAPI { get => _displayAPI; set => Set(ref _displayAPI, value); }
        public bool OpenStartPage { get => _openStartPage; set => Set(ref _openStartPage, value); }

        /// <summary>
        /// The qualifier type of a deck stream: shrinkage, prices or expenses; Default for others.
        /// </summary>
        public CorpQualifierTypeEnum GetQualifierType(StreamTypeEnum streamType)
        {
            switch (streamType)
            {
                case StreamTypeEnum.Shr: return CorpQualifierTypeEnum.Shrinkage;
                case StreamTypeEnum.Rev: return CorpQualifierTypeEnum.Prices;
                case StreamTypeEnum.Exp: return CorpQualifierTypeEnum.Expenses;
                default: return CorpQualifierTypeEnum.Default;
            }
        }

        /// <summary>
        /// The qualifier in use for a deck stream; 0 for a stream without one.
        /// </summary>
        public int GetQualifierId(StreamTypeEnum streamType)
        {
            switch (streamType)
            {
                case StreamTypeEnum.Shr: return ShrinkageQualifierId;
                case StreamTypeEnum.Rev: return PricesQualiferId;
                case StreamTypeEnum.Exp: return ExpensesQualiferId;
                default: return 0;
            }
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            if (!EventsOff) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
