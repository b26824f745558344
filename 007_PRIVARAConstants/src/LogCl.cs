using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;

namespace PRIVARA.Constants
{
    /// <summary>
    /// Lets the application supply its own error window; LogCl falls back to a message box when
    /// none is set.
    /// </summary>
    public interface ILogErrorDialog
    {
        void ShowLogError(string message);
    }

    /// <summary>
    /// Values start at 1 and are sent to the native log as ints, so the order of members must not
    /// change.
    /// </summary>
    public enum LogSubsysEnum
    {
        GUI = 1,
        Graphics,
        Conversion,
        DataLayer,
        Database,
        EcoEngine,
        EcoDataLayer,
        EcoInterface,
        ParamFunctions,
        CaseList
    };

    /// <summary>
    /// Starts at 1 and is passed to the native log as an int. Error also makes every LogMsg
    /// overload throw.
    /// </summary>
    public enum LogLevelEnum
    {
        Info = 1,
        Timing,
        Memory,
        Debug,
        Error
    };

    /// <summary>
    /// Lazily created singleton that wraps the native logging DLL; creating it opens the native
    /// log.
    /// </summary>
    public class LogCl
    {
        private static LogCl _instance = null;

        private static readonly object m_lock = new object();

        [DllImport("PHDPFuncs.dll", CharSet = CharSet.Unicode)]
        static extern void _LogMsg(int subsys, int level, int errorNum, string state, string proc, int errLine, string msg);
        [DllImport("PHDPFuncs.dll")]
        static extern void _LogInit();
        [DllImport("PHDPFuncs.dll")]
        static extern void _LogClose();
        [DllImport("PHDPFuncs.dll")]
        static extern void _LogDelete();

        public static LogCl Instance
        {
            get
            {
                lock (m_lock)
                {
                    // The lock makes sure only one instance is created, and so that _LogInit runs
                    // only once through construction.
                    return _instance ?? (_instance = new LogCl());
                }
            }
        }

        private LogCl()
        {
            _LogInit();
        }

        public void Init()
        {
            _LogInit();
        }

        public void Delete()
        {
            _LogDelete();
        }

        public void LogMsg(
            LogSubsysEnum subsys,
            LogLevelEnum level,
            int errorNum,
            int state,
            string caller,
            int errLine,
            string msg)
        {
            // errorNum and state are not passed on; the native call always gets 0 and an empty
            // state string.
            _LogMsg(Convert.ToInt32(subsys), Convert.ToInt32(level), 0, "", caller, errLine, msg);
            // Error-level messages are logged first, then raised as a new Exception with the same
            // text.
            if (level == LogLevelEnum.Error) throw new Exception(msg);
        }

        public void LogMsg(
            LogSubsysEnum subsys,
            LogLevelEnum level,
            int errorNum,
            int state,
            string caller,
            int errLine,
            Exception ex)
        {
            _LogMsg(Convert.ToInt32(subsys), Convert.ToInt32(level), 0, "", caller, errLine, ex.ExceptionInfo());
            // throw ex here resets the exception's stack trace to this method.
            if (level == LogLevelEnum.Error) throw ex;
        }

        public void LogMsg(
            LogSubsysEnum subsys,
            LogLevelEnum level,
            int errorNum,
            int state,
            string caller,
            int errLine,
            string msg,
            System.Exception ex)
        {
            _LogMsg(Convert.ToInt32(subsys), Convert.ToInt32(level), 0, "", caller, errLine, msg + ex.ExceptionInfo());
            if (level == LogLevelEnum.Error) throw ex;
        }

        public void DbgError(LogSubsysEnum subsys,
            string caller,
            string message)
        {
            // Without a WPF Application nothing is logged and nothing is thrown, so callers carry
            // on as if no error had happened.
            if (System.Windows.Application.Current == null)  //if statement added to bypass calls MergePackageUpload.exe as it does not depend on PHDGUI.dll
               return;
            
            if (string.IsNullOrEmpty(message)) message = "<No Message Provided>";
            // LogMsg throws at Error level, so the throw on the next line is never reached.
            LogMsg(subsys, LogLevelEnum.Error, 0, 0, caller, 0, message.Trim());
            throw new Exception(message);
        }

        /// <summary>
        /// Log exception information and throw exception
        /// </summary>
        /// <param name="subsys">log subsystem</param>
        /// <param name="caller">method that called this method</param>
        /// <param name="message">message to include with exception</param>
        /// <param name="ex">exception to include the details of</param>
        public void DbgError(LogSubsysEnum subsys,
            string caller,
            string message,
            System.Exception ex)
        {
            if (System.Windows.Application.Current == null)  //if statement added to bypass calls MergePackageUpload.exe as it does not depend on PHDGUI.dll
               return;

            
            
            // The native log is written directly, so the dialog and chain building below run
            // before ex is rethrown.
            _LogMsg(Convert.ToInt32(subsys), Convert.ToInt32(LogLevelEnum.Error), 0, "", caller, 0, ex.ExceptionInfo());
            var innerExceptionString = "<No Inner Exception>";
            if (ex.InnerException != null)
            {
                innerExceptionString = ex.InnerException.Message;
                // Chains every nested message, for example "A Inner: B Inner: C" for three levels
                // below ex.
                for (var innerException = ex.InnerException;
                    innerException.InnerException != null;
                    innerException = innerException.InnerException)
                {
                    innerExceptionString = innerExceptionString.Trim() + " Inner: " + innerException.InnerException.Message.Trim();
                }
            }
            _show(string.Format("{0}{1}{2}    Inner: {3}", message.Trim(), Environment.NewLine, ex.Message, innerExceptionString.Trim()));
            throw ex;
        }

        /// <summary>
        /// Log and throw last exception error and include both the exception message and another message.
        /// </summary>
        /// <param name="subsys">subsystem</param>
        /// <param name="caller">method that called this method</param>
        /// <param name="ex">exception to log along with it's inner exceptions</param>
        public void DbgError(LogSubsysEnum subsys,
            string caller,
            System.Exception ex)
        {
            if (System.Windows.Application.Current == null)  //if statement added to bypass calls MergePackageUpload.exe as it does not depend on PHDGUI.dll
               return;
            
            _LogMsg(Convert.ToInt32(subsys), Convert.ToInt32(LogLevelEnum.Error), 0, "", caller, 0, ex.ExceptionInfo());
            string message = string.IsNullOrEmpty(ex.Message) ? "<No Message Provided>" : ex.Message;
            string innerMessage = "<No Inner Exception>";
            if(ex.InnerException != null)
            {
                innerMessage = ex.InnerException.Message;
                for (System.Exception innerException = ex.InnerException; 
                    innerException.InnerException != null;
                    innerException = innerException.InnerException)
                {
                    innerMessage = innerMessage.Trim() + " Inner: " + innerException.InnerException.Message.Trim();
                }
            }
            _show(string.Format("{0}{1}{2}    Inner: {3}", message.Trim(),  Environment.NewLine, ex.Message, innerMessage.Trim()));
            throw ex;
        }

        public void Error(LogSubsysEnum subsys,
            string caller,
            string message,
            bool addToLog = true)
        {
            if (System.Windows.Application.Current == null)  //if statement added to bypass calls MergePackageUpload.exe as it does not depend on PHDGUI.dll
               return;
            
            
            if (string.IsNullOrEmpty(message)) message = "<No Message Provided>";
            // When addToLog is true, LogMsg throws on its own; when it is false, only the throw
            // below fires.
            if (addToLog) LogMsg(subsys, LogLevelEnum.Error, 0, 0, caller, 0, message.Trim());
            throw new Exception(message);
        }

        /// <summary>
        /// Static, so one dialog serves the whole process; when it is null a Windows Forms message
        /// box is used instead.
        /// </summary>
        public static ILogErrorDialog ErrorDialog { get; set; }

        private void _showToUser(string message)
        {
            try
            {
                // Runs synchronously on the UI thread at Send priority, so the caller blocks until
                // the user closes the dialog. Failures while showing it are swallowed.
                System.Windows.Application.Current?.Dispatcher.Invoke(DispatcherPriority.Send,
             new DispatcherOperationCallback(delegate
             {
                 if (ErrorDialog != null)
                 {
                     ErrorDialog.ShowLogError(message);
                     return null;
                 }

                 System.Windows.Forms.MessageBox.Show(message, @"Error",
                     System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                 return null;
             }), null);
            }
            catch (Exception)
            {

            }
        }

        public void Show( string message ) { _showToUser( message ); }

        // This provides us with a method to manage the logic for displaying issues
        // to the end user.
        private void _show( string message )
        {
            _showToUser( message );
        }
    }
}
