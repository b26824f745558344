namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    using System;
    using System.Collections.Generic;

    using PRIVARA.Common;
    using PRIVARA.PhdSql.Framework.Dal;

    using PhdBase = PRIVARA.PhdSql.Tables.Base.phdBaseListCl<PRIVARA.PhdSql.Tables.CurrentCase.GraphProductItemStruct>;

    /// <summary>
    /// Base for chart product lists. Subclasses supply the command in PrepRead and build rows in
    /// fillWorkStruct.
    /// </summary>
    public class GraphProductList
    {
        protected IPhdAdo ado;
        internal PhdBase productList;
        internal SequenceGenerator sqg;
        protected CurrentUserClass currentUser = CurrentUserClass.Instance;

        #region Properites
        protected bool YAxisList { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// makeObjects runs before the connection is stored, so it must not use ado.
        /// </summary>
        internal GraphProductList(IPhdAdo ado)
        {
            this.makeObjects();
            this.ado = ado;
        }
        #endregion

        #region Class Functions
        public void Clear() { }

        #region Read Products

        /// <summary>
        /// Read the Product List for this Graph.
        /// </summary>
        /// <param name="qualId"></param>
        internal void ReadProductList(int qualId)
        {
            // Set only when this method opened the connection, so that a caller's open connection
            // is left open.
            bool promotingConnection = false;

            // Make Product List if it does not exist.
            if (this.productList == null)
            {
                // The list is cleared and reused rather than replaced, so existing references to
                // it see the new rows.
                this.productList = new PhdBase();
            }
            else
            {
                this.productList.Clear();
            }

            // Prepare Reads
            this.PrepRead(qualId);

            try
            {
                if (this.ado.State != System.Data.ConnectionState.Open)
                {
                    this.ado.openConnection();
                    promotingConnection = true;
                }

                this.ado.ExecuteReader();
                this.ReadRows();
                return;
            }
            catch (Exception ex)
            {
                // Every failure, including a failed open, is wrapped with this message. The
                // original error is kept as the inner exception.
                throw new Exception("Unable to read Graph Product Item List.", ex);
            }
            finally
            {
                if (promotingConnection)
                {
                    this.ado.closeConnection();
                }
            }
        }

        /// <summary>
        /// Setup Ado for reads in inherited classes.
        /// </summary>
        /// <param name="qualId"></param>
        internal virtual void PrepRead(int qualId){}

        /// <summary>
        /// This reads the rows for the X axis list.  It's done this way
        /// in case there are other lists(as in flow) in the current lists and
        /// you want to read the flow list for Y axis.
        /// </summary>
        internal virtual void ReadRows()
        {
            // The base fillWorkStruct returns null, so a subclass that does not override it fills
            // the list with nulls.
            while (this.ado.Read() == true)
            {
                GraphProductItemStruct workStruct = this.fillWorkStruct();
                this.productList.AddFromRead(workStruct);
            }
        }

        internal virtual GraphProductItemStruct fillWorkStruct()
        {
            return null;
        }


        /// <summary>
        /// Set Parameters.
        /// </summary>
        /// <param name="qualId"></param>
        /// <param name="yAxis"></param>
        internal void DefaultParameters(int qualId, bool yAxis = false)
        {
            ado.AddInputParameter<int>("inScenId", this.currentUser.ScenarioId);
            ado.AddInputParameter<int>("inQualId", qualId);
            ado.AddInputParameter<int>("inCaseId", this.currentUser.CurrentCaseId);
        }

        #endregion

        #endregion

        #region Instance Functions

        private void makeObjects()
        {
            this.productList = new PhdBase();
        }


        #endregion
    }
}
