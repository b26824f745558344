using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.IRR
{
    /// <summary>
    /// This is the data structure that holds all of the descendant cases from an IRR Incremental or 
    /// Incremental + Recommendation case. 
    /// </summary>
    public class Descendants
    {
        /// <summary>
        /// Created empty in the constructor and emptied in place by Clear, so the same list
        /// instance stays in use.
        /// </summary>
        protected phdBaseListCl<IRRBaseStruct> caseDescendants;

        /// <summary>
        /// This is the structure that holds all of the descendants cases.
        /// </summary>
        public Descendants()
        {
            caseDescendants = new phdBaseListCl<IRRBaseStruct>();
        }

        /// <summary>
        /// This clears the table.
        /// </summary>
        public void Clear()
        {
            caseDescendants.Clear();
        }
    }
}
