/*
 * Console helpers for the executable: a banner line, and a ShowMsg extension that logs any
 * exception and then prints it. A PackageSqlException gets a detailed layout with its assembly,
 * script name and SQL text, and a SqlException numbered 15416 is shown with a compatibility-level
 * explanation instead of its own message.
 */
using System;
using System.Data.SqlClient;
using DatabasePackage.Package;

namespace Package
{
    static class PackageUtils
    {
        static void ShowSqlException(PackageSqlException x)
        {
            Console.WriteLine("SQL error: {0}", x.Message);
            Console.WriteLine("Assembly: {0}", x.FileName);
            Console.WriteLine("SQL script name: {0}", x.SqlScriptName);
            // Long batches are cut to their first 2000 characters; a 5000-character batch prints
            // only characters 0 to 1999.
            Console.WriteLine("SQL text:\n{0}",TrimLongSqlBatch(x.ExecutedSql));
        }

        private static string TrimLongSqlBatch(string sql)
        {
            // Substring is reached only when Length exceeds 2000, so it never runs out of range.
            return sql.Length > 2000 ? sql.Substring(0, 2000) : sql;
        }

        public static void DisplayCopyrightMessage()
        {
            Console.WriteLine("Fabrikam SQL Packager");
        }

        /// <summary>
        /// Written as an extension method, so callers write ex.ShowMsg(); the exception is logged
        /// before anything is printed.
        /// </summary>
        public static void ShowMsg(this Exception x)
        {
            DebugLogger.Log("Showing exception ", x);
            var pkgSqlException = x as PackageSqlException;
            if (pkgSqlException != null)
            {
                ShowSqlException(pkgSqlException);
            }
            else
            {
                const string excInfo = "Error: ";
                string errorMessage = x.Message;
                // Only SqlException number 15416 gets the replacement text; every other exception
                // prints its own Message.
                if (x is SqlException && ((SqlException) x).Number == 15416)
                {
                    errorMessage = "Error setting database compatibility level.\n" +
                                   "You may have selected a compatibility level that is later than the version of the database being deployed to.";
                }
                Console.WriteLine("\n\n" + excInfo);
                Console.Write(errorMessage + "\r\n");
            }
        }
    }
}
