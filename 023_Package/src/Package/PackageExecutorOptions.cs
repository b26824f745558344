/*
 * Holds the connection and deployment settings for one package run, built either from explicit
 * values or from command-line arguments. The public constructor and FromArgs both end in Validate,
 * which derives IntegratedSecurity and MakeDatabase and throws PackageException when a required
 * setting is missing, so any instance they return has passed those checks. FromArgs starts from an
 * empty private instance and registers one CommandlineOption per switch; each option's callback
 * writes straight into that instance through the private setters.
 */
using System;
using System.Collections.Generic;
using Packager;

namespace Package
{
    public class PackageExecutorOptions
    {
        public string ServerName { get; private set; }
        public string DatabaseName { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }
        /// <summary>
        /// Never passed in by callers; Validate sets it to true when neither UserName nor Password
        /// is set, and otherwise leaves it false.
        /// </summary>
        public bool IntegratedSecurity { get; private set; }
        /// <summary>
        /// Validate also forces this to true whenever CustomCreateFile is set, so a custom create
        /// script implies creating the database.
        /// </summary>
        public bool MakeDatabase { get; private set; }
        public string CustomCreateFile { get; private set; }
        public string PreSqlFile { get; private set; }
        public string PostSqlFile { get; private set; }

        /// <summary>
        /// Values are assigned first and Validate runs last, so a missing server or database, or a
        /// user name without a password, throws PackageException from the constructor itself.
        /// </summary>
        public PackageExecutorOptions(string serverName, string databaseName, string userName, string password, bool makedatabase, string customCreateFile, string presqlFile, string postsqlFile)
        {
            ServerName = serverName;
            DatabaseName = databaseName;
            UserName = userName;
            Password = password;
            MakeDatabase = makedatabase;
            CustomCreateFile = customCreateFile;
            PreSqlFile = presqlFile;
            PostSqlFile = postsqlFile;
            Validate();
        }

        /// <summary>
        /// Used only by FromArgs, which fills the properties through the option callbacks before
        /// validating the result.
        /// </summary>
        private PackageExecutorOptions()
        {
        }

        public static PackageExecutorOptions FromArgs(string[] args)
        {
            // The lambdas below capture this instance, so whatever the parser passes to a callback
            // lands directly in these properties.
            var options = new PackageExecutorOptions();
            // The last argument of each option is false only for server and database, the two
            // settings Validate insists on; the makedatabase callback ignores its value and just
            // sets MakeDatabase to true.
            var options_parser = new CommandlineParser(new List<CommandlineOption>
                                                           {
                                                               new CommandlineOption("server", "server", x => { options.ServerName = x; },
                                                                                     "The name of the SQL Server.\nThe default is (local).",
                                                                                     false),
                                                               new CommandlineOption("database", "database", x => { options.DatabaseName = x; },
                                                                                     "The name of the database you want to create or upgrade.",
                                                                                     false),
                                                               new CommandlineOption("username", "username", x => { options.UserName = x; },
                                                                                     "The user name for the SQL Server.\r\n" +
                                                                                     "Note that if you don't specify a user name and password, \n" +
                                                                                     "Windows authentication will be used.", true),
                                                               new CommandlineOption("password", "password", x => { options.Password = x; },
                                                                                     "The password for the SQL Server.\r\n" +
                                                                                     "Note that if you don't specify a user name and password, \n" +
                                                                                     "Windows authentication will be used.", true),
                                                               new CommandlineOption("makedatabase", null, x => {options.MakeDatabase = true; },
                                                                                     "Creates the database on the SQL Server.\r\n" +
                                                                                     "Note that the database will be created with the default settings. \n" +
                                                                                     "If you want to create a database with custom settings, you \n" +
                                                                                     "must specify /createdatabasesql instead.",
                                                                                     true),
                                                               new CommandlineOption("presql", "file path", x => { options.PreSqlFile = x; },
                                                                                     "A SQL script to run before the package is run.\r\n" +
                                                                                     "Note that you can’t specify multiple scripts.",
                                                                                     true),
                                                               new CommandlineOption("postsql", "file path", x => { options.PostSqlFile = x; },
                                                                                     "A SQL script to run after the package is run.\r\n" +
                                                                                     "Note that you can’t specify multiple scripts.",
                                                                                     true),
                                                               new CommandlineOption("createdatabasesql", "file path", x => { options.CustomCreateFile = x; },
                                                                                     "A SQL script to create a database before running the package. \r\n" +
                                                                                     "This is useful, for example, if you don’t want to use the default collation\r\n" +
                                                                                     "The script is run against tempdb.\r\n" +
                                                                                     "Note that you can’t specify multiple scripts.",
                                                                                     true),

                                                           },
                                                       "Examples\r\n" +
                                                       "To run the package WidgetSales.exe to create the database WidgetSales:\r\n" +
                                                       "WidgetSales.exe /server:MyServer /database:WidgetSales /makedatabase /username:MyUserName /password:MyPassword\r\n" +
                                                       "\r\n" +
                                                       "To run the package WidgetSalesUpgrade.exe to upgrade the database WidgetSales:\r\n" +
                                                       "WidgetSalesUpgrade.exe /server:MyServer /database:WidgetSales /username:MyUserName /password:MyPassword\r\n" +
                                                       "\r\n" +
                                                       "To run the package WidgetSales.exe to create the database WidgetSales with custom settings:\r\n" +
                                                       "WidgetSales.exe /server:MyServer /database:WidgetSales /createdatabasesql:C:\\Scripts\\widgetsales.sql /username:MyUserName /password:MyPassword ");

            // The callbacks run during Parse; until it returns, options holds nothing taken from
            // args.
            options_parser.Parse(args);

            // Validation comes after parsing so the derived flags see every switch, whatever order
            // they were given in on the command line.
            options.Validate();
            return options;
        }

        /// <summary>
        /// Derived flags are set before any check throws, and the checks run in a fixed order:
        /// credential pairing, then server, then database; only the first failure is reported.
        /// </summary>
        private void Validate()
        {
            // Example: no /username and no /password gives IntegratedSecurity true; passing both
            // leaves it false.
            if (!IsSet(UserName) && !IsSet(Password))
                IntegratedSecurity = true;

            // /createdatabasesql therefore does not need /makedatabase alongside it.
            if (IsSet(CustomCreateFile))
                MakeDatabase = true;

            // Throws when exactly one of the pair is set, e.g. /username:sa with no /password; a
            // whitespace-only value counts as not set.
            if (IsSet(UserName) != IsSet(Password))
                throw new PackageException("You must specify both /username and /password");
            if (!IsSet(ServerName))
                throw new PackageException("You must specify /server");
            if (!IsSet(DatabaseName))
                throw new PackageException("You must specify /database");
        }

        /// <summary>
        /// Null, empty and whitespace-only strings all count as unset, so a value of "  " is
        /// treated like a missing switch.
        /// </summary>
        private static bool IsSet(string optionValue)
        {
            return !String.IsNullOrWhiteSpace(optionValue);
        }
    }
}
