/*
 * Every property forwards to the one CurrentUserClass.Instance, so code that reads or writes
 * through this class works on the same session object that views bind to. A context made by
 * CreateCurrentUserClass is never reached from here. Writes go through that instance's setters, so
 * they raise PropertyChanged there unless EventsOff is set. The connection and login values are
 * read-only here; the project, scenario, case, sort, filter and DisplayAPI values can also be set.
 */
using System;

namespace PRIVARA.Common
{
    /// <summary>
    /// Static access to the application's user, CurrentUserClass.Instance.
    /// </summary>
    public static class CurrentUser
    {
        /// <summary>
        /// Unlike the other members, this reads the static DefaultDate on CurrentUserClass rather
        /// than a value on Instance.
        /// </summary>
        public static DateTime DefaultDate => CurrentUserClass.DefaultDate;
        public static int CurrentUserId => CurrentUserClass.Instance.CurrentUserId;
        public static string CurrentUserName => CurrentUserClass.Instance.CurrentUserName;
        public static string ServerName => CurrentUserClass.Instance.ServerName;
        public static string DatabaseName => CurrentUserClass.Instance.DatabaseName;
        public static bool TrustedConnection => CurrentUserClass.Instance.TrustedConnection;
        public static string DdUserName => CurrentUserClass.Instance.DdUserName;
        public static string DdPassword => CurrentUserClass.Instance.DdPassword;
        public static int ProjectionQualifierId => CurrentUserClass.Instance.ProjectionQualifierId;
        public static bool OpenStartPage => CurrentUserClass.Instance.OpenStartPage;
        /// <summary>
        /// Setting the value it already holds raises no PropertyChanged, because Instance's Set
        /// returns early on an equal value.
        /// </summary>
        public static int ProjectId { get => CurrentUserClass.Instance.ProjectId; set => CurrentUserClass.Instance.ProjectId = value; }
        public static string ProjectLabel { get => CurrentUserClass.Instance.ProjectLabel; set => CurrentUserClass.Instance.ProjectLabel = value; }
        public static int ScenarioId { get => CurrentUserClass.Instance.ScenarioId; set => CurrentUserClass.Instance.ScenarioId = value; }
        public static int CurrentCaseId { get => CurrentUserClass.Instance.CurrentCaseId; set => CurrentUserClass.Instance.CurrentCaseId = value; }
        public static int SortId { get => CurrentUserClass.Instance.SortId; set => CurrentUserClass.Instance.SortId = value; }
        public static int FilterId { get => CurrentUserClass.Instance.FilterId; set => CurrentUserClass.Instance.FilterId = value; }
        public static bool DisplayAPI { get => CurrentUserClass.Instance.DisplayAPI; set => CurrentUserClass.Instance.DisplayAPI = value; }
    }
}
