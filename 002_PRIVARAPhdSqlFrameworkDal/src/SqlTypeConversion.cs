/*
 * Holds the lookup tables the data layer uses to pick database types for parameters, plus a small
 * holder for one parameter's name, value and type. The single shared instance fills five
 * dictionaries in its constructor: short labels to SqlDbType, CLR types to DbType, SqlDbType to
 * CLR type names for validation, CLR type names to SqlDbType, and short labels to full CLR names.
 * A sixth table, CLR names to OleDbType, is built on first request. Every get method throws a
 * plain Exception naming the input when the key is missing, rather than returning a default. Keys
 * are case-sensitive, so "Date" and "date" are separate entries.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace PRIVARA.PhdSql.Framework.Dal
{
    /// <summary>
    /// One parameter's name, value and types; the name is normalized to start with '@', while the
    /// other fields are stored as given.
    /// </summary>
    public class dataTableParams
    {
        private string paramName;
        public string ParamName
        {
            get
            {
                return paramName;
            }
            set
            {
                // Reads the first character, so an empty name throws IndexOutOfRangeException;
                // "id" becomes "@id" and "@id" stays as is.
                if (value[0] == '@')
                    paramName = value;
                else
                    paramName = "@" + value;
            }
        }
        public object ParamValue;
        public string TypeName;
        public SqlDbType dbType;
    }

    public class SqlTypeLabelCl                                                                             // Global dictionaries for converting between type labels and database types
    {
        /// <summary>
        /// Also exposed publicly, so callers may use this field or SqlTypeLabel; both return the
        /// same object.
        /// </summary>
        public static readonly SqlTypeLabelCl instance = new SqlTypeLabelCl();                              // SQL parameter types versus their dbType
        private Dictionary<string, SqlDbType> paramToDbType;                                                // Dictionary for Phd Code Entered Parameter Strings (Int, boolean, etc) and their SqlType equivlents
        private Dictionary<SqlDbType, string> validparamType;                                               // Dictionary for Checking a SqlDbType to a String Type
        /// <summary>
        /// This dictionary is replaced by primeSystemToDbType during construction.
        /// </summary>
        private Dictionary<System.Type, System.Data.DbType> SystemToDb = new Dictionary<Type, DbType>();    // Dictionary for converting a System label to Db Type
        private Dictionary<string, System.Data.SqlDbType> typeOfToDbType;                                   // Where the prime function is located.  (Typeof to DbType)
        /// <summary>
        /// Stays null until getOleDbFromTypeOf first needs it.
        /// </summary>
        private Dictionary<string, System.Data.OleDb.OleDbType> oleTypeOfToDbType;                          // Typeof to OleDbType
        private Dictionary<string, string> shortSysToLongSys;                                               // Short type label to full System type name
        private SqlTypeLabelCl()                                                                            // Load the Parameter and SQL Dictionaries
        {
            primeparamToDbType();
            primeSystemToDbType();
            primeValidParamType();
            primeTypeOfToDb();
            primeShortToLong();
        }

        public static SqlTypeLabelCl SqlTypeLabel { get { return instance; } }                              // Create a read-only parameter that refernces the instance.

        /// <summary>
        /// True only when the type has an entry and paraLabel equals its full CLR name exactly:
        /// (Int, "System.Int32") is true, (Int, "int") is false, and a type with no entry, such as
        /// Time, is false.
        /// </summary>
        public bool validParameter(SqlDbType type, string paraLabel)                                        // Checks to see if the SQL type is equal to the string parameter type
        {
            bool valid;
            string tmpObject;
            valid = validparamType.TryGetValue(type, out tmpObject);

            // A missing key leaves tmpObject null, which gives false whatever TryGetValue
            // returned.
            if (tmpObject == null)
                valid = false;
            else if (paraLabel == tmpObject)
                valid = true;
            else
                valid = false;

            return valid;
        }

        /// <summary>
        /// Maps labels as written in code: "numeric" and "decimal" both give Decimal, and "date"
        /// gives DateTime; "Int" is not a key and throws.
        /// </summary>
        public SqlDbType getParamToDbType(string paramType)
        {
            SqlDbType dbType;
            if (paramToDbType.TryGetValue(paramType, out dbType) == false)
                throw new Exception("Parameter type not found in the Database types dictionary, getParamToDbType type input " + paramType);
            return dbType;
        }

        /// <summary>
        /// Keys are exact Type objects, so bool, Guid and nullable types have no entry and throw.
        /// </summary>
        public DbType getTypeToDbType(System.Type type)
        {
            DbType dbType;
            if (SystemToDb.TryGetValue(type, out dbType) == false)
                throw new Exception("Parameter type not found in the Database types dictionary, getTypeToDbType type input " + type.ToString());
            return dbType;
        }

        /// <summary>
        /// Looks up by the type's full name, so typeof(string) always gives NChar whatever the
        /// column's real type, and typeof(int?) ("System.Nullable`1[System.Int32]") throws.
        /// </summary>
        public System.Data.SqlDbType getDbFromTypeOf(Type s)
        {
            // Database is imported as System.string regardless of whether the underlying database is NVarChar, Varchar, NChar, or Char.
            string typestring = s.ToString();
            SqlDbType dbType;
            if (typeOfToDbType.TryGetValue(s.ToString(), out dbType) == false)
                throw new Exception("Parameter type not found in the Database types dictionary, getDbFromTypeOf type input " + s.ToString());
            return dbType;
        }

        public System.Data.OleDb.OleDbType getOleDbFromTypeOf(Type s)
        {
            // Database is imported as System.string regardless of whether the underlying database is NVarChar, Varchar, NChar, or Char.
            string typestring = s.ToString();
            // Built on first call only; the dictionary made here is replaced inside
            // primeOleTypeOfToDb.
            if (oleTypeOfToDbType == null)
            {
                oleTypeOfToDbType = new Dictionary<string, System.Data.OleDb.OleDbType>();
                primeOleTypeOfToDb();
            }

            System.Data.OleDb.OleDbType dbType;
            if (oleTypeOfToDbType.TryGetValue(s.ToString(), out dbType) == false)
                throw new Exception("Parameter type not found in the Database types dictionary, getDbFromTypeOf type input " + s.ToString());
            return dbType;
        }

        /// <summary>
        /// Takes a full CLR name directly, so a short label must go through getSysShortToLong
        /// first: "int" becomes "System.Int32", which gives Int, whereas "int" passed here throws.
        /// </summary>
        public System.Data.SqlDbType getDbFromTypeOf(string s)
        {
            SqlDbType dbType;
            if (typeOfToDbType.TryGetValue(s, out dbType) == false)
                throw new Exception("Parameter type not found in the Database types dictionary, getDbFromTypeOf type input " + s.ToString());
            return dbType;
        }

        /// <summary>
        /// Note that "char" maps to System.String, not System.Char, so its database type later
        /// resolves to NChar, not Char.
        /// </summary>
        public string getSysShortToLong(string paramType)
        {
            string param;
            if (shortSysToLongSys.TryGetValue(paramType, out param) == false)
                throw new Exception("Parameter type not found in the Database types dictionary, getSysShortToLong Type input " + paramType);
            return param;
        }

        private void primeSystemToDbType()
        {
            SystemToDb = new Dictionary<Type, DbType>();
            if (SystemToDb == null)
                throw new Exception("Cannot allocate Dictionary Tables for the System to Db Type.");

            SystemToDb.Add(typeof(System.Int32), DbType.Int32);
            SystemToDb.Add(typeof(string), DbType.String);
            SystemToDb.Add(typeof(System.Byte), DbType.Byte);
            SystemToDb.Add(typeof(System.Int16), DbType.Int16);
            SystemToDb.Add(typeof(System.DateTime), DbType.DateTime);
            SystemToDb.Add(typeof(System.Double), DbType.Double);
            // A single char is sent as a fixed-length ANSI string.
            SystemToDb.Add(typeof(char), DbType.AnsiStringFixedLength);
            SystemToDb.Add(typeof(System.Decimal), DbType.Decimal);
            SystemToDb.Add(typeof(System.Int64), DbType.Int64);
        }

        private void primeparamToDbType()
        {
            paramToDbType = new Dictionary<string, SqlDbType>();
            if (paramToDbType == null)
                throw new Exception("Unable to allocate memory for Parameter to Database Type Conversion Tables.");

            // Add throws on a duplicate key, so each label appears once; aliases such as
            // "bool"/"bit" and "short"/"smallint" share a target instead.
            paramToDbType.Add("int", SqlDbType.Int);
            paramToDbType.Add("Guid", SqlDbType.UniqueIdentifier);
            paramToDbType.Add("bool", SqlDbType.Bit);
            paramToDbType.Add("nchar", SqlDbType.NChar);
            paramToDbType.Add("nvarchar", SqlDbType.NVarChar);
            paramToDbType.Add("byte", SqlDbType.TinyInt);
            paramToDbType.Add("smallint", SqlDbType.SmallInt);
            paramToDbType.Add("datetime", SqlDbType.DateTime);
            paramToDbType.Add("date", SqlDbType.DateTime);
            paramToDbType.Add("float", SqlDbType.Float);
            paramToDbType.Add("char", SqlDbType.Char);
            paramToDbType.Add("varchar", SqlDbType.VarChar);
            paramToDbType.Add("numeric", SqlDbType.Decimal);
            paramToDbType.Add("decimal", SqlDbType.Decimal);
            paramToDbType.Add("varbinary", SqlDbType.VarBinary);
            paramToDbType.Add("bigint", SqlDbType.BigInt);
            paramToDbType.Add("short", SqlDbType.SmallInt);
            paramToDbType.Add("tinyint", SqlDbType.TinyInt);
            paramToDbType.Add("bit", SqlDbType.Bit);
            paramToDbType.Add("uniqueidentifier", SqlDbType.UniqueIdentifier);
        }


        // Dictionary Used for Validation
        private void primeValidParamType()
        {
            // Gives the full CLR name that validParameter expects for each type; NChar, NVarChar,
            // VarChar and Char all expect "System.String".
            validparamType = new Dictionary<SqlDbType, string>();

            validparamType.Add(SqlDbType.Int, "System.Int32");
            validparamType.Add(SqlDbType.TinyInt, "System.Byte");
            validparamType.Add(SqlDbType.Float, "System.Double");
            validparamType.Add(SqlDbType.NChar, "System.String");
            validparamType.Add(SqlDbType.NVarChar, "System.String");
            validparamType.Add(SqlDbType.VarChar, "System.String");
            validparamType.Add(SqlDbType.DateTime, "System.DateTime");
            validparamType.Add(SqlDbType.Decimal, "System.Decimal");
            validparamType.Add(SqlDbType.Char, "System.String");
            validparamType.Add(SqlDbType.VarBinary, "System.Byte[]");
            validparamType.Add(SqlDbType.BigInt, "System.Int64");
            validparamType.Add(SqlDbType.Bit, "System.Boolean");
            validparamType.Add(SqlDbType.SmallInt, "System.Int16");
            validparamType.Add(SqlDbType.UniqueIdentifier, "System.Guid");
        }

        private void primeTypeOfToDb()
        {
            typeOfToDbType = new Dictionary<string, SqlDbType>();

            typeOfToDbType.Add("System.Int32", SqlDbType.Int);
            typeOfToDbType.Add("System.Boolean", SqlDbType.Bit);
            typeOfToDbType.Add("System.Int64", SqlDbType.BigInt);
            typeOfToDbType.Add("System.Double", SqlDbType.Float);
            // Going from NVarChar to "System.String" and back through this table gives NChar, not
            // NVarChar, so the round trip does not return the starting type.
            typeOfToDbType.Add("System.String", SqlDbType.NChar);
            typeOfToDbType.Add("System.Char", SqlDbType.Char);
            typeOfToDbType.Add("System.DateTime", SqlDbType.DateTime);
            typeOfToDbType.Add("System.TimeSpan", SqlDbType.Time);
            typeOfToDbType.Add("System.Decimal", SqlDbType.Decimal);
            typeOfToDbType.Add("System.Byte[]", SqlDbType.VarBinary);
            typeOfToDbType.Add("System.Byte", SqlDbType.TinyInt);
            typeOfToDbType.Add("System.Int16", SqlDbType.SmallInt);
            typeOfToDbType.Add("System.Guid", SqlDbType.UniqueIdentifier);
            // Lets this one enum type map to Int when looked up by its full name; any other enum
            // type throws.
            typeOfToDbType.Add("PRIVARA.Common.ProjectNotesEnum", SqlDbType.Int);
        }

        private void primeOleTypeOfToDb()
        {
            oleTypeOfToDbType = new Dictionary<string, System.Data.OleDb.OleDbType>();

            // Int32 maps to Numeric here, while the SQL table maps it to Int. TimeSpan maps to
            // DBTime.
            oleTypeOfToDbType.Add("System.Int32", System.Data.OleDb.OleDbType.Numeric);
            oleTypeOfToDbType.Add("System.Int64", System.Data.OleDb.OleDbType.BigInt);
            oleTypeOfToDbType.Add("System.Double", System.Data.OleDb.OleDbType.Double);
            oleTypeOfToDbType.Add("System.String", System.Data.OleDb.OleDbType.VarChar);
            oleTypeOfToDbType.Add("System.Char", System.Data.OleDb.OleDbType.Char);
            oleTypeOfToDbType.Add("System.DateTime", System.Data.OleDb.OleDbType.Date);
            oleTypeOfToDbType.Add("System.TimeSpan", System.Data.OleDb.OleDbType.DBTime);
            oleTypeOfToDbType.Add("System.Decimal", System.Data.OleDb.OleDbType.Decimal);
            oleTypeOfToDbType.Add("System.Byte[]", System.Data.OleDb.OleDbType.VarBinary);
            oleTypeOfToDbType.Add("System.Byte", System.Data.OleDb.OleDbType.TinyInt);
            oleTypeOfToDbType.Add("System.Int16", System.Data.OleDb.OleDbType.SmallInt);
            oleTypeOfToDbType.Add("System.Guid", System.Data.OleDb.OleDbType.Guid);
        }

        /// <summary>
        /// Includes "byte[]" and "Time"/"time", which paramToDbType lacks, so these labels resolve
        /// here but throw in getParamToDbType.
        /// </summary>
        private void primeShortToLong()
        {
            shortSysToLongSys = new Dictionary<string, string>();
            shortSysToLongSys.Add("int", "System.Int32");
            shortSysToLongSys.Add("smallint", "System.Int16");
            shortSysToLongSys.Add("byte", "System.Byte");
            shortSysToLongSys.Add("byte[]", "System.Byte[]");
            shortSysToLongSys.Add("varbinary", "System.Byte[]");
            shortSysToLongSys.Add("short", "System.Int16");
            shortSysToLongSys.Add("bit", "System.Boolean");
            shortSysToLongSys.Add("string", "System.String");
            shortSysToLongSys.Add("double", "System.Double");
            shortSysToLongSys.Add("DateTime", "System.DateTime");
            shortSysToLongSys.Add("date", "System.DateTime");
            shortSysToLongSys.Add("bool", "System.Boolean");
            shortSysToLongSys.Add("float", "System.Double");
            shortSysToLongSys.Add("bigint", "System.Int64");
            shortSysToLongSys.Add("long", "System.Int64");
            shortSysToLongSys.Add("uniqueidentifier", "System.Guid");
            shortSysToLongSys.Add("Guid", "System.Guid");
            shortSysToLongSys.Add("char", "System.String");
            shortSysToLongSys.Add("nchar", "System.String");
            shortSysToLongSys.Add("varchar", "System.String");
            shortSysToLongSys.Add("nvarchar", "System.String");
            shortSysToLongSys.Add("Date", "System.DateTime");
            shortSysToLongSys.Add("Time", "System.TimeSpan");
            shortSysToLongSys.Add("time", "System.TimeSpan");
        }
    }
}
