using System.Linq;
using PRIVARA.PhdSql.Tables.Users;

namespace PRIVARA.Common
{
    /// <summary>
    /// State of the logged-in user's session shared by the main window and the merge.
    /// </summary>
    public static class UserUserCl
    {
        /// <summary>
        /// True while the economics engine is open for the user; set at login, cleared when the
        /// engine is closed.
        /// </summary>
        public static bool EcoOpen { get; set; }

        /// <summary>
        /// Writes where the user stands (project, scenario, case, sort, filter, home view, graph
        /// display flags) back to the user's row, so the next login starts there. A user with no
        /// row is not saved. The program calls it with exiting set while it closes down.
        /// </summary>
        public static void SaveCurrentUser(CurrentUserClass user, bool exiting = false)
        {
            var table = UserUserClass.UserUserClassInstance;
            var row = table.getAll().FirstOrDefault(u => u.UserId == user.CurrentUserId);
            if (row == null)
            {
                return;
            }
            row.ProjProjectId = user.ProjectId;
            row.CorpScenarioId = user.ScenarioId;
            row.CaseCaseId = user.CurrentCaseId;
            row.SortId = user.SortId;
            row.FilterId = user.FilterId;
            row.ViewHomeId = user.HomeViewId;
            row.ShowGraphTitle = user.ShowGraphTitles;
            row.ShowGraphAnnotations = user.ShowGraphAnnotations;
            row.Status = RecordStatus.Change;
            table.setById(row);
        }
    }
}
