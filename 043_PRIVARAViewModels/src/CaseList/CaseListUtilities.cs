/*
 * Supports the case list view by building menu item view models, mapping sort direction values,
 * and timing an operation into a log file. StartTimedLog must run before StopTimedLog, because it
 * creates the message buffer and restarts the shared stopwatch that StopTimedLog reads.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Input;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Common;
using PRIVARA.PhdSql.CaseList;

namespace PRIVARA.ViewModels.CaseList
{
    public class CaseListUtilities
    {
        private readonly Stopwatch _timer;
        private StringBuilder _logMessage;

        public CaseListUtilities()
        {
            _timer = new Stopwatch();
        }      

        public MenuItemViewModel GenerateMenuItemViewModel(string description, ICommand command)
        {
            return new MenuItemViewModel { Description = description, Command = command };
        }

        public CaseListSortDirection TranslateSortDirection(PhdSortDirEnum sortDirection)
        {
            switch (sortDirection)
            {
                case PhdSortDirEnum.Asc:
                    return CaseListSortDirection.Ascending;
                case PhdSortDirEnum.Desc:
                    return CaseListSortDirection.Descending;
                // Any value other than Asc or Desc maps to None.
                default:
                    return CaseListSortDirection.None;
            }
        }

        public void StartTimedLog(string message)
        {
            _logMessage = new StringBuilder();
            // The leading blank line separates this entry from earlier entries in the file.
            _logMessage.AppendLine();
            _logMessage.AppendLine(DateTime.Now.ToString(CultureInfo.InvariantCulture) + ": " + message);

            // Reset before Start makes Elapsed cover only this run rather than adding to earlier
            // timings.
            _timer.Reset();
            _timer.Start();
        }

        public void StopTimedLog()
        {
            _timer.Stop();
            _logMessage.AppendLine(DateTime.Now.ToString(CultureInfo.InvariantCulture) + ": " + _timer.Elapsed.ToString());

            // Passing true appends to the file, which is resolved against the current working
            // directory, so each run adds an entry instead of overwriting.
            using (StreamWriter outfile = new StreamWriter("GridPerformanceLog.txt", true))
            {
                outfile.Write(_logMessage.ToString());
            }
        }
    }
}
