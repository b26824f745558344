using System.Data.SqlClient;

namespace sql_depend
{
    // this class is used to create a structure of DeleteCaseScenStruc this variable 
    // is then filled in the FillDeleteList routine and returned to deleteCases for use in DeleteTheCase, there the values are
    // used in the parameters for the call to the prc in the database.

    // The deleteList can be empty incase there are no cases to be deleted, it will be null only until it is initialized first time.

    // The CaseId member cannot be zero, there is no case zero.
    // The ScenarioId member cannot be zero, there is no scenario zero.

    public class DeleteCaseScenStruc
    {
        /// <summary>
        /// Both ids are read with GetInt32, so the columns must be int. A NULL value would throw
        /// inside FillDeleteList.
        /// </summary>
        public int ScenarioId;
        public int CaseId;
    }
}
