/*
 * Shared constants for a data-access layer that serves both Oracle and Microsoft SQL Server. They
 * cover parameter direction labels, default schemas, parameter prefixes, routine and parameter
 * names, user-facing error texts, label validation limits and message delimiters. Several values
 * duplicate literals written out in connectionLabelValidationCl.
 */
namespace PRIVARA.Constants
{
    public static class phdAdoConstCl
    {
        public const string inParamLabel = "IN";
        public const string outParamLabel = "OUT";
        public const string inOutParamLabel = "INOUT";
        public const string SqlMasterDb = "MASTER";
        public const string OraDefaultSchema = "PHD_SQL";
        public const string SqlDefaultSchema = "DBO";
        /// <summary>
        /// Bind-parameter prefixes: Oracle names begin with ':' and SQL Server names with '@'.
        /// </summary>
        public const char OraParaPrefix = ':';
        public const char SqlParaPrefix = '@';
        public const char PeriodChar = '.';
        public const string OraRetVLabel = ":RetV"; // Same for both Oracle and SQL
        public const string SqlRetVLabel = ":RetV"; // Same for both Oracle and SQL
        /// <summary>
        /// Oracle-style placeholder names, each starting with OraParaPrefix ':'.
        /// </summary>
        public const string ArgUserIdPl = ":UserIdStr";
        public const string ArgProcPl = ":procname";
        public const string ArgRefCursorPl = ":pCursor";
        public const string ArgSpName = "LoadSpParameters";
        public const string SqlSpName = "LoadParameters";
        /// <summary>
        /// SQL Server-style parameter names for a schema label and a procedure label, each starting
        /// with SqlParaPrefix '@'.
        /// </summary>
        public const string SqlShcemaParam = "@schemaLabel";
        public const string SqlProcParam = "@procLabel";

        public const string InvalidParamFirstChar = "Invalid first character for the parameter ";
        public const int retParamPosition = 0;


        public const string MSTextExt = " MS SQL Server.";
        public const string OraTextExt = " Oracle SQL Server.";
        public const string ConnnectionNotInit = "Call the Connection method with the Connection String Parameters to establish the first connection.";
        public const string CreateConnectionFailed = "Failed to create Connection Object for";
        public const string CreateCommandFailed = "Failed to create Command Object for";
        public const string CommandObjNotInit = "Command Object not initialized.";
        public const string CreateDataAdapterFailed = "Failed to create Data Adapter for";
        public const string CreateStringBuilderFailed = "Unable to create Connection String Builder.";
        public const string DatabaseTypeInvalid = "Database type is missing or an invalid type was selected.";

        /// <summary>
        /// minLength and maxLength give the same 1 to 30 range that connectionLabelValidationCl
        /// enforces and the nameLength messages state.
        /// </summary>
        public const int minLength = 1;
        public const int maxLength = 30;
        public const int startPos = 0;
        public const int MissingErrorCode = 0;
        public const int CharNotFound = -1;
        public const int firstChar = 0;
        /// <summary>
        /// Same pattern as connectionLabelValidationCl.validAlphaNumeric: a match means the text
        /// holds a character other than a letter, digit, space, underscore, hyphen or backslash.
        /// </summary>
        public const string alphaNumerics = "[^A-Z _a-z0-9\\-\\\\]";
        /// <summary>
        /// zeroChar and nineChar bound the leading-digit test, the same '0' to '9' range the label
        /// validation compares against.
        /// </summary>
        public const char zeroChar = '0';
        public const char nineChar = '9';
        /// <summary>
        /// spaceChar and underScoreChar mirror the DataBaseLabel setter, which replaces each space
        /// with an underscore.
        /// </summary>
        public const char spaceChar = ' ';
        public const char underScoreChar = '_';
        /// <summary>
        /// Each message has a server form and a database form, and the texts equal the literals in
        /// connectionLabelValidationCl. Editing only one copy makes the two disagree.
        /// </summary>
        public const string nameStartNumber = @"The Server Name cannot begin with a number.";
        public const string nameStartNumberDB = @"The Database Name cannot begin with a number.";
        public const string nonAplhaNumeric = @"The Server Name may only contain letters, numbers, the - and the \ characters.";
        public const string nonAplhaNumericDB = @"The Database Name may only contain letters, numbers, the - and the \ characters.";
        public const string nameLength = @"Length of the Server Name must between 1 to 30 characters.";
        public const string nameLengthDB = @"Length of the Database Name must between 1 to 30 characters.";

        /// <summary>
        /// Blank-name messages. The validation class reports an empty name with the length message
        /// instead.
        /// </summary>
        public const string missingSrvName = @"The Server Name cannot be blank.";
        public const string missingSrvNameDB = @"The Database Name cannot be blank.";

        public const string ProcParamShcema = "ProcedureParameters";
        public const string ProcShcema = "Procedures";

        public const string Yes = @"Yes";
        public const string No = @"No";
        public const string nullIPhdSqlMsg = @"The reference to the Primary PHD SQL Object is null.  This program cannot continue'";
					
        public const string phdSqlAdoFailed = @"Constructor for PHD SQL ADO Class failed. One or more objects could not be created.";
        public const string createReaderFailed = @"Unable to create a Data Reader Instance, PHD SQL Base Table.";
        public const string spNameNotFound = "The Stored Procedure was not found. Check spelling and try again.";
        public const string findOnEmptyList = "Attempt to locate a record with an empty list. Reload the list and try again.";
        public const string connectionFailed = "Unable to open or establish a connection to the server.";
        public const string StoredProcLoaded = "Stored Procedure list has already been loaded.";
        public const string NoSpLoaded = "No stored Procedures or Functions found.";
        public const string spFuncTypeLabel = "FUNCTION";
        public const string spProcTypeLabel = "PROCEDURE";

        public const string defaltExcptionTitle = "Database Error";
		/// <summary>
		/// Single-character delimiters for the message, title and number parts of a text.
		/// NumberDelimit is the same '@' as SqlParaPrefix.
		/// </summary>
		public const char MessageDelimit = '#';
		public const char TitleDelimit = '$';
		public const char NumberDelimit = '@';

        // Constant name for values stored in the PhdParameters SQL table.
        public const string IdStr = @"inId";
        public const string StartIdStr = @"InStartId";
        public const string LabelIdStr = @"InLabelStr";
        public const string EndIdStr = @"InEndId";
        public const string TableIdStr = @"InTableId";
        public const string LanguageIdStr = @"InLanguageId";
        public const string RetValueStr = @"RetV";
        public const string QualifierIdStr = @"inQualId";
        /// <summary>
        /// Row-origin codes: 0 for a row a user added, 1 for a default row.
        /// </summary>
        public const int UserAddedRow = 0;
        public const int DefaultAddedRow = 1;

        public const string removeOutOfRangeRange = @"Remove At called with an invalid index.";
        public const string insertOutOfRangeRange = @"Insert called with an invalid index.";
        /// <summary>
        /// 125 is well above the 30-character limit applied to server and database names.
        /// </summary>
        public const int DefaultLabelLength = 125;
    }
}
