using System.Data.SqlClient;
using System.Threading;
using System.Data;
using System.Diagnostics;
using System;
using System.IO;
using System.Text;

namespace sql_depend
{  
    /* The data connection string is used for the table data dependency and for the case deletions. */

    /* This Program class is
     *  an event driven control is
     *  a table data dependency (TDD) control for the purposes of event notification
     *  
     *  CaseDelete is started from the command line, it takes 4 or 6 arguments depending if you need a user id an password to access the database,
     *  or 5 with the user id alone, when the password comes as the first line of standard input
     */

    public class Program
    {

        // used internally
        private SqlConnectionStringBuilder sqlConnStr;

        private string guidLabel;

        private string handleName = string.Empty;

        private SqlCommand cmd;
        private SqlConnection conn;
        private SqlDependency dependency;
        private Mutex waitMutex;

        // used for signaling between the processes
        public const string UIdeleteRunning = "UIDeleteRunning";
        public const string ImportPause = "importPause";
        public const string DeletingComplete = "DeletingCompleted";
        // StartUp deletion is to signal between startupthread and the main thread
        public const string StartUpDelete = "StartupDeletion";

        // use this object to see the trace information 
        private DefaultTraceListener traceListener;
        // this switch is read from the application configuration (DeleteSwitch)
        private BooleanSwitch traceSw;

        /* this event will be shared to signal a UI instance of CaseDelete that Startup CaseDelete deletions are being processed */
        private EventWaitHandle deleteRunning;
        // this event will be searchable from the UI so the UI will know when Deleting of a case has completed.
        private EventWaitHandle DeletingCompleted;

        // datatable for sql dependency
        private DataTable dt;
        
        // Add sql Select Statement used to created the sql connection 
        private string selectStatement;

        // used to pause the subscribe refresh when exe was started from the delete cases menu option
        // during an import operation
        private EventWaitHandle importPause;
        private EventWaitHandle importPause_2;

        // this object finds and deletes the cases marked for deletion
        private DeleteCaseScenClass deleteCases;

        // main program start here
        static void Main(string[] args)
        {
            // initalize myself so we can use member variables directly
            Program myself = new Program();


            // Setup some logging for the default trace listener.
            myself.setupLogging();

            Trace.WriteLineIf(myself.traceSw.Enabled, "starting program");


            // parse the command line, setup database connect string and get the name of the mutex

            bool parseSuccess = myself.parseCommandLine(args);

            if (!parseSuccess)
            {
                Trace.WriteLineIf(myself.traceSw.Enabled, "Command line arguments failed.");
            }
            else
            {
                bool mut;
                // Open named events for interprocess communication
                myself.importPause = new EventWaitHandle(false, EventResetMode.ManualReset, ImportPause + myself.guidLabel, out mut);
                if (mut)
                {
                    Trace.WriteLineIf(myself.traceSw.Enabled, "Import pause handle was created locally.");
                }

                // This is the second event of the import pair, which the delete code waits on with
                // no timeout until the import finishes.
                myself.importPause_2 = new EventWaitHandle(false, EventResetMode.ManualReset, "importPause_2" + myself.guidLabel, out mut);

                // reset events 
                myself.DeletingCompleted = new EventWaitHandle(false, EventResetMode.ManualReset, Program.DeletingComplete + myself.guidLabel);
                myself.deleteRunning = new EventWaitHandle(false, EventResetMode.ManualReset, Program.UIdeleteRunning + myself.guidLabel);

                myself.deleteRunning.Reset();

                // setup the sql objects for use by the Main thread
                myself.SetupObjects();

                // DeletingCompleted is reset and deleteRunning is set before the startup
                // deletions, so the UI sees deletion as busy during them.
                myself.DeletingCompleted.Reset();
                myself.deleteRunning.Set();

                // used in the main thread, initalize with the database connect string and the import event wait handles
                myself.deleteCases = new DeleteCaseScenClass(myself.sqlConnStr, myself.traceSw.Enabled, myself.importPause, myself.importPause_2);
                // delete all the cases needing deletion at startup.
                myself.deleteCasesStartup();

                // startup deletions are done, signal the UI
                myself.deleteRunning.Reset();
                myself.DeletingCompleted.Set();
                
                // Setup our mutex
                bool mutexSuccess = myself.SetupMutex();
                
                // SetupMutex returns false when the named mutex did not already exist or could not
                // be created. In both cases the program ends without watching the database.
                if (!mutexSuccess)
                {
                    Trace.WriteLineIf(myself.traceSw.Enabled, "Mutex was created locally.");
                }
                else
                {

                    // ***********  Event driven Case Deletion  *****************
                    
                    try
                    {
                        // WatchDbStart registers for sql notifications.
                        // The changes made to the database are responded to in the DefaultChangeHandler function.

                        myself.WatchDbStart();

                        // The Waitmutex uses an OS safe way of keeping the program runninng until the mutex is released.
                        // infinite time to wait
                        myself.waitMutex.WaitOne(-1);
                        
                    }
                    catch (AbandonedMutexException)
                    {
                        Trace.WriteLineIf(myself.traceSw.Enabled, "Mutex was abandoned.");
                        // This sets importPause before the dependency is stopped, which releases
                        // any waiters polling it. Closing it drops only this process's handle.
                        myself.importPause.Set();
                        myself.importPause.Close();
                        myself.WatchDbEnd();
                    }

                    Trace.WriteLineIf(myself.traceSw.Enabled, "end program");
                }
            }

        }

        /* This routine is only run on start up of the case delete program 
         * It deletes the cases, if any, that need to be deleted prior to this 
         * run.
         * */
        private void deleteCasesStartup()
        {
            // The name here is StartUpDelete without the guid, the same fixed name that
            // DeleteCaseScenClass opens, so both signal one event.
            EventWaitHandle startUpDeletion = new EventWaitHandle(false, EventResetMode.ManualReset, StartUpDelete);

            if (this.deleteCases == null)
            {
                this.deleteCases = new DeleteCaseScenClass(this.sqlConnStr, this.traceSw.Enabled, this.importPause, this.importPause_2);
            }
            
            // we need to reset this at start of run
            startUpDeletion.Reset();

            Trace.WriteLineIf(this.traceSw.Enabled, "starting deletion on start up");
            try
            {
               
                // do we ... need to stop for mass import?
                if (this.importPause.WaitOne(0))
                {
                    this.importPause_2.WaitOne(-1);
                }

                Trace.WriteLineIf(this.traceSw.Enabled, "begin deletion loop");
                // Each pass loads at most one case (top 1) and deletes index 0. The loop ends when
                // the query finds no flagged case. If deleteTheCase fails and the row stays
                // flagged, the same case is fetched again.
                while (this.deleteCases.FillDeleteList())
                {
                    // do we ... need to stop for mass import?
                    if (this.importPause.WaitOne(0))
                    {
                        // if we are to wait fo mass import set signal that 
                        //  the deletion of case is complete and closed our connection
                        startUpDeletion.Set();

                        // the import will proceed then come back here
                        this.importPause_2.WaitOne(-1);
                    }
                    Trace.WriteLineIf(this.traceSw.Enabled, "Delete the case");
                    this.deleteCases.deleteTheCase(0);
                    Trace.WriteLineIf(this.traceSw.Enabled, "After Delete the case");
                }
            }
            finally
            {
                // signal caller we deleted all cases needing deletetion
                // this handle is shared with the caller's thread
                    startUpDeletion.Set();
            }

        }

        // This method determines what sql objects to be used for all subsequent work
        private void SetupObjects()
        {
            Trace.WriteLineIf(this.traceSw.Enabled, "Set up Objects Start.");

            // Create the dependency command, this will only be used to set up the sql connection
            this.cmd = new SqlCommand();

            // Set up the SQL stuff we need for the table dependency control creation
            this.conn = new SqlConnection();
            this.conn.ConnectionString = sqlConnStr.ConnectionString;
            cmd.Connection = conn;

            Trace.WriteLineIf(this.traceSw.Enabled, "Set up Objects End.");
        }

        // This function will build the Sql connection string
        // userId and pw are optional
        private void BuildConnStr(string srvName, string dbName, string userId = "", string pw = "")
        {
            this.sqlConnStr = new SqlConnectionStringBuilder();

            sqlConnStr.DataSource = srvName;
            sqlConnStr.InitialCatalog = dbName;

            if (userId == "")
            {
                sqlConnStr.IntegratedSecurity = true;
            }
            else
            {
                sqlConnStr.IntegratedSecurity = false;

                sqlConnStr.UserID = userId;
                sqlConnStr.Password = pw;
            }

        }

        /* This routine calls the SqlDependency.Stop routine to stop the watching of the db for changes.
         * Further db changes after this call will not trigger sql notification to this program */

        internal void WatchDbEnd()
        {
            // This stops the listener for this connection string. Pending notifications for it are
            // no longer delivered.
            SqlDependency.Stop(sqlConnStr.ConnectionString);
        }

        /* This routine calls the SqlDependency.Start routine to set up the watching of the db for changes
         * it also registers the DefaultChangeHandler on the dependency.
         * That means if the result of the select statement changes the DefaultChangeHandler is called.
         * 
         * The select statement to be watched is the one supplied on the command line.
         * this.dt is the place to put the results from the sql data reader interface.
         * 
         * This function throws an exception.
         */
        public virtual void WatchDbStart()
        {
            Trace.WriteLineIf(this.traceSw.Enabled, "Begin Watch Db Start.");

            try
            {
                // Start the sql table dependency control
                this.cmd.Parameters.Clear();

                this.cmd.CommandType = CommandType.Text;
                this.cmd.CommandText = this.selectStatement;

                // required to use sql table dependency
                this.cmd.Notification = null;

                // Set sql table dependency control
                this.dependency = new SqlDependency(cmd);
                // define the sql change event handler 
                this.dependency.OnChange += new OnChangeEventHandler(DefaultChangeHandler);

                // call the sql dependency start handler
                if (SqlDependency.Start(this.sqlConnStr.ConnectionString))
                {
                    Trace.WriteLineIf(this.traceSw.Enabled, "Sql Dependency Start returned true.");
                }
                else
                {
                    Trace.WriteLineIf(this.traceSw.Enabled, "Sql Dependency Start returned false.");
                }

                // Open our sql connection
                this.conn.Open();

                // now that we have our sql command with the sql currently running befor any changes open a data reader
                this.dt = new DataTable();

                // Executing the query registers the notification subscription. CloseConnection
                // closes conn once the DataTable has loaded, so Open can be called again on the
                // next re-registration.
                this.dt.Load(this.cmd.ExecuteReader(CommandBehavior.CloseConnection));

            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(this.traceSw.Enabled, "Watch Db Start threw an exception. " + ex.Message);

                throw new Exception("Failed to create Data Dependency control.", ex);
            }

            Trace.WriteLineIf(this.traceSw.Enabled, "End Watch Db Start.");
        }

        /* This routine is the event triggered hander for the table dependency.
         
         * called when table is changed
         * this is registered to OnChange event.
         * It is called from external source be cautious.
         * */

        private void DefaultChangeHandler(object sender, SqlNotificationEventArgs notif)
        {
            Trace.WriteLineIf(this.traceSw.Enabled, "Enter event handler.");

            SqlDependency dependency = sender as SqlDependency;

            // call "off" the dependency so we take no more events 
            dependency.OnChange -= new OnChangeEventHandler(DefaultChangeHandler);

            switch (notif.Type)
            {
                // the select on the database table data must be watchable
                // you cannot use the * form must use a field name. 

                // This is required by the SqlDependcy class to work.  
                case SqlNotificationType.Change:


                    Trace.WriteLineIf(this.traceSw.Enabled, "Begin Change in Switch Statement.");

                    if (this.deleteCases == null)
                    {
                        this.deleteCases = new DeleteCaseScenClass(this.sqlConnStr, this.traceSw.Enabled, this.importPause, this.importPause_2);
                    }

                    this.DeletingCompleted.Reset();
                    this.deleteRunning.Set();

                    // here is all the database data dependency work 
                    while (this.deleteCases.FillDeleteList())
                    {
                        deleteCases.deleteCases();
                    }

                    // signal that the delete is complete
                    this.deleteRunning.Reset();
                    this.DeletingCompleted.Set();

                    break;

                case SqlNotificationType.Subscribe:
                    // Subscribe notifications report a failed subscription. This prints and then
                    // returns without re-subscribing.
                    Console.WriteLine("Table was Changed"); 
                    Trace.WriteLineIf(this.traceSw.Enabled, "Subscription failed, not re-subscribing. " + notif.Info.ToString());
                    return;
                default:
                    break;
            }

            Trace.WriteLineIf(this.traceSw.Enabled, "Call to start watch.");

            // start watching for more changes.
            this.WatchDbStart();

            Trace.WriteLineIf(this.traceSw.Enabled, "Exit event handler.");

        }

        /* This method sets up the default trace listener and its log file */
        private void setupLogging()
        {
            // Any existing log is deleted, so the log file holds only the current run.
            string logFile = Path.GetTempPath().Trim() + "\\phd";
            if (!Directory.Exists(logFile))
            {
                Directory.CreateDirectory(logFile);
            }

            logFile += "\\casedelete.log";

            if (File.Exists(logFile))
            {
                File.Delete(logFile);
            }

            // The switch value comes from the application configuration under DeleteSwitch. When
            // it is off, no listener is added and the Trace calls write nothing to the file.
            this.traceSw = new BooleanSwitch("DeleteSwitch", "");

            if (this.traceSw.Enabled)
            {
                this.traceListener = new DefaultTraceListener();

                this.traceListener.LogFileName = logFile;

                Trace.AutoFlush = true;

                Trace.Listeners.Add(this.traceListener);
            }
        }

        /* This routine parses all the arugments in args for srv, database, [userid, [password]], select statement and mutex.
         * 
         * Then it calls the BuildConnStr routine to build the database connection string.
         * 
         * */

        private bool parseCommandLine(string[] args)
        {
            bool retVal = true;
            int count = 0;

            // variables for building the database connection string
            string server = string.Empty;
            string database = string.Empty;
            string user = string.Empty;
            string pw = string.Empty;

            // Four arguments mean integrated security, and six add /userId and /password. Five add
            // /userId alone; the password is then read from standard input. No check confirms which
            // names were given.
            if ((args.Length != 4) && (args.Length != 5) && (args.Length != 6))
            {
                Trace.WriteLineIf(this.traceSw.Enabled, "parseCommandLine, length count is wrong.");
                return false;
            }

            for (int i = 0; i < args.Length; i++)
            {
                // Password values are masked before they are logged.
                Trace.WriteLineIf(this.traceSw.Enabled, "parseCommandLine, argument " + (i + 1).ToString() + " " + (args[i].StartsWith("/password:") ? "/password:****" : args[i]));
            }
            

            for (int i = 0; i < args.Length; i++)
            {
                // split each commandline parameter name/value pair
                string[] remainingArgs = args[i].Split(new char[] { ':' }, 2);

                // work from a switch statement
                switch (remainingArgs[0])
                {
                    case "/server":
                        server = remainingArgs[1];
                        count++;
                        break;

                    case "/database":
                        database = remainingArgs[1];
                        count++;
                        break;

                    case "/userId":
                        user = remainingArgs[1];
                        count++;
                        break;

                    case "/password":
                        pw = remainingArgs[1];
                        count++;
                        break;

                    case "/sqlcode":
                        this.selectStatement = remainingArgs[1];
                        count++;
                        break;

                    case "/handleName":
                        this.handleName = remainingArgs[1];
                        count++;
                        break;

                }
            }

            // validate number of args is correct
            if (count != args.Length)
            {
                Trace.WriteLineIf(this.traceSw.Enabled, "parseCommandLine, Count of arguments is wrong, check for typo in the label.");

                retVal = false;
                return retVal;
            }
            else
            {
                if (args.Length == 4)
                {
                    this.BuildConnStr(server, database, "", "");
                }
                else
                {
                    // The starting program writes the password as the first line of standard input.
                    if (args.Length == 5 && user != string.Empty)
                    {
                        pw = new StreamReader(Console.OpenStandardInput(), Encoding.UTF8).ReadLine() ?? string.Empty;
                    }
                    this.BuildConnStr(server, database, user, pw);
                }

            }

            // based on how the guid is return as a string we are desecting the guid part of the handle and
            //  saving it for later in guidLabel

            int indx = this.handleName.IndexOf("rio") + 3;
            this.guidLabel = handleName.Substring(indx);

            Trace.WriteLineIf(this.traceSw.Enabled, "end of parseCommandLine.");

            return retVal;
        }

        /* This routine creates the mutex to be used in the entire program.  It also returns an error if the mutex was created locally and closes the mutex.
         * Done because the mutex must be held by the process that started this one. */
        private bool SetupMutex()
        {
            bool retVal = true;
            bool newMutex = false;

            Trace.WriteLineIf(this.traceSw.Enabled, "Set up mutex " + this.handleName);

            try
            {
                // create the shared mutex 
                this.waitMutex = new Mutex(false, this.handleName, out newMutex);
            }
            catch (Exception mex)
            {
                Trace.WriteLineIf(this.traceSw.Enabled, "New Mutex threw an exception. " + mex.Message);

                retVal = false;
            }

            // if it did not exist to right in it, then we close it 
            if (newMutex)
            {
                Trace.WriteLineIf(this.traceSw.Enabled, "Mutex created here, return an error.");
                // make sure we do not create deadlock situation
                this.waitMutex.Close();

                retVal = false;
            }
            else
            {
                Trace.WriteLineIf(this.traceSw.Enabled, "Mutes was NOT created locally.");
            }

            return retVal;
        }
    }
}
