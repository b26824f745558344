#region using

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;

#endregion

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// This class is moved into PhdSql to run upgrade code that had references. 
    /// xx is added to the front of the name. in phdSql.CreateDal it is CseQualifierProductClass.cs
    /// </summary>
    public class xxCseQualifierProductClass : phdSqlBaseTable<xxCseQualifierProductStruc>
    {
        #region Publics

        #region Constructors

        /// <summary>
        /// Return the singleton instance of the class.
        /// </summary>
        public static xxCseQualifierProductClass CseQualifierProductClassInstance
        {
            get
            {
                // One shared instance serves all upgrade code; no SQL statements are set up, so
                // this class only supplies a table schema.
                return instance;
            }
        }

        /// <summary>
        /// Return a new instance of the class
        /// </summary>
        /// <returns></returns>
        public static xxCseQualifierProductClass CseQualifierProductClassNewInstance(string dalLabel)
        {
            return new xxCseQualifierProductClass(dalLabel);
        }

        #endregion

        #region Properties

        /// <summary>
        /// gets the NextInsertedId field.
        /// </summary>
        public int NextInsertedId
        {
            get
            {
                return base.WorkList.NextInsertedId;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// constructor
        /// </summary>
        internal xxCseQualifierProductClass()
        {
            // Both constructors build the schema before any rows are added.
            lockObj = new object();
            buildTableSchema();

        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="dalLabel"></param>
        internal xxCseQualifierProductClass(string dalLabel)
            : base(dalLabel)
        {
            lockObj = new object();
            buildTableSchema();
        }

        protected void buildTableSchema()
        {
            // The column order here sets the order that row arrays for this table must follow.
            base.createDataTable("CseQualifierProduct");

            base.buildTableSchema("CseQualifierProductId", "int", true);
            base.buildTableSchema("CaseProjectionQualifierId", "int");
            base.buildTableSchema("CaseProductId", "int");
            base.buildTableSchema("CaseBasisId", "int");
            base.buildTableSchema("EvaluationOrder", "int");
            base.buildTableSchema("LockMajorEUR", "bool");
            base.buildTableSchema("ProjectionBasis", "int");
            base.buildTableSchema("HistoryBasis", "int");
            // RowAction is an extra column at the end, beyond the product fields, in each row sent
            // through this schema.
            base.buildTableSchema("RowAction", "int");
        }

        #endregion

        #endregion

        #region Privates and Internals

        private object lockObj;

        static readonly xxCseQualifierProductClass instance = new xxCseQualifierProductClass();

        #endregion
    }
}
