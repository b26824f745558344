/*
 * Declares shared enums for database creation status, recovery model and five database indexes,
 * plus the file extensions, script names, paths and status strings the transfer code uses.
 */
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

using PRIVARA.Constants;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.ManageDatabase
{
   /// <summary>
   /// Both status enums number WasCreated 0, AlreadyPresent 1 and CreationFailed 2.
   /// </summary>
   public enum ReportDbStatus
    {
        WasCreated = 0,
        AlreadyPresent,
        CreationFailed
    }

    public enum StandardDbStatus
    {
        WasCreated = 0,
        AlreadyPresent,
        CreationFailed
    }

    /// <summary>
    /// Values match the recovery_model column of sys.databases: 1 full, 2 bulk-logged, 3 simple;
    /// readRecoveryMode compares against simple.
    /// </summary>
    public enum recoveryModelEnum
    {
        full = 1,
        bulk = 2,
        simple = 3
    }
    /// <summary>
    /// mainDb is 0 and the rest follow in order up to userDb at 4.
    /// </summary>
    public enum DbIndex
    {
        mainDb=0,
        reportDb,
        rulesDb,
        defaultsDb,
        userDb
      
    }

    public static class TransferConst
    {
        public const string dalLabel = "transferDatabase";
        public const string dataExt = ".expDat";             // extension for expoted file
        public const string logExt = ".errLog";             // extension for import file error log
        public const string transPath = @"\temp\transfer";  // path added to restall folder
        public const string sqlExt = ".sql";                // extension of file with sql commands

        public const string zipFileExt = ".phz3";            // zipped file extension

        /// <summary>
        /// Each script label starts with a backslash, so it fits plain concatenation onto a folder
        /// path without a trailing separator; the letter prefixes sort A_, B_, BB_, C_ through L_.
        /// </summary>
        public const string dbScriptLabel = @"\dbscript.sql";
        public const string SchemaScriptLabel = @"\A_SchemaScript.sql";
        public const string tableTypeScriptLabel = @"\B_tableTypesScript.sql";
        public const string sequenceTypeScriptLabel = @"\BB_sequenceTypesScript.sql";
        public const string checkFunctionsScriptLabel = @"\C_FunctionsScript.sql";
        public const string tableScriptLabel = @"\D_tableScript.sql";
        public const string functionsScriptLabel = @"\E_FunctionsScript.sql";
        public const string F_KeysScriptLabel = @"\F_F_KeysScript.sql";
        public const string proceduresScriptLabel = @"\H_proceduresScript.sql";
        public const string ViewScriptLabel = @"\I_ViewScript.sql";
        public const string AssyScriptLabel = @"\G_AssyScript.sql";
        public const string extendPropertyScriptLabel = @"\J_ExtendPropScript.sql";
        public const string triggersScriptLabel = @"\K_TriggersScript.sql";
        public const string tablesTriggersScriptLabel = @"\L_TriggersScript.sql";

        /// <summary>
        /// The Global\ prefix puts a named Windows kernel object in the namespace shared by all
        /// sessions.
        /// </summary>
        public const string transferIsActive = @"Global\TransferActive";
        public const string transferComplete = "TransferComplete";
        public const string transferAborted = "transferAborted";
        /// <summary>
        /// Relative paths with no leading separator, unlike transPath.
        /// </summary>
        public const string transErrorFileName = @"temp\transfer\transfererrors.txt";
        public const string consoleOutputFileName = @"log\transConsoleOut.Log";
        public const string transferOut = "Out";
        public const string transferIn = "In";
        public const string transferSchema = "Schema";
        public const string transferCacheDirLabel = @"TransferCached_";
        public const string versionNumFileLabel = @"version.number";
        public const string invalidPassword = "Invalid Password.";
    }
}
