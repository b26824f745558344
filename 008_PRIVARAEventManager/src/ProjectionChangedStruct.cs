using System;

namespace PRIVARA.EventManager
{
    /// <summary>
    /// 	Summary Description		: Projection Chnaged event Struct.
    /// 	Base Class				: None
    /// 	Implemented Interfaces	: IComparable{ProjectionChangedStruct}
    /// 	Creation Date			: 	01/31/2013
    /// </summary>
    public class ProjectionChangedStruct : IComparable<ProjectionChangedStruct>
    {
        /// <summary>
        /// A Read-Write property thar sets and returns the Case Id
        /// </summary>
        public int CasecaseId { get; set; }
        /// <summary>
        /// A Read-Write property thar sets and returns the Scenario Id
        /// </summary>
        public int CorpScenarioId { get; set; }
        /// <summary>
        /// A Read-Write property thar sets and returns the Product Id
        /// </summary>
        public int CorpProductId { get; set; }
        /// <summary>
        /// A Read-Write property thar sets and returns the Qualifier Id
        /// </summary>
        public int QualifierId { get; set; }

        /// <summary>
        /// 	Empty Constructor.
        /// 	Base Class				: None
        /// 	Implemented Interfaces	: IComparable{ProjectionChangedStruct}
        /// </summary>
        public ProjectionChangedStruct()
        {
            // Scenario, case and product start at -1; QualifierId is not touched by Clear and
            // stays at its default of 0.
            Clear();
        }

        /// <summary>
        /// 	Constructor W/IDS.
        /// 	Base Class				: None
        /// 	Implemented Interfaces	: IComparable{ProjectionChangedStruct}
        /// </summary>
        public ProjectionChangedStruct(int ScenId, int CaseId, int ProdId, int qualId)
        {
            // Scenario and case must be at least 1, product and qualifier at least 0. For example,
            // (1, 1, 0, 0) passes and (0, 1, 0, 0) throws.
            if(ScenId <= 0 || CaseId <= 0 || ProdId < 0 || qualId < 0)
            {
                throw new Exception("Scenario, Case, and Qualifier IDs must be above 0 and Product ID must be above -1.");
            }

            CorpScenarioId = ScenId;
            CasecaseId = CaseId;
            CorpProductId = ProdId;
            QualifierId = qualId;
        }

        /// <summary>
        /// 	Clear the internal properties.
        /// 	Base Class				: None
        /// 	Implemented Interfaces	: IComparable{ProjectionChangedStruct}
        /// </summary>
        public void Clear()
        {
            // QualifierId is left as it is, so clearing an object keeps its qualifier.
            CorpScenarioId = -1;
            CasecaseId = -1;
            CorpProductId = -1;
        }

        /// <summary>
        /// 	CompareTo to compare the two objects for relative position.
        /// 	Base Class				: None
        /// 	Implemented Interfaces	: IComparable{ProjectionChangedStruct}
        /// 	Note			: 	Comparison is done by scenario, case, product and qualifier id in that order.
        /// </summary>
        /// <param name="struc">ProjectionChangedStruct to compare</param>
        /// <returns>Return 0 if all ids are equal, otherwise the result of the first id comparison that differs.</returns>
        public int CompareTo(ProjectionChangedStruct struc)
        {
            // Order is scenario, then case, then product, then qualifier. For example, scenario 2
            // with case 1 sorts after scenario 1 with case 9, because the scenario decides first.
            int retValue = CorpScenarioId.CompareTo(struc.CorpScenarioId);
            if (retValue != 0)
            {
                return retValue;
            }

            retValue = CasecaseId.CompareTo(struc.CasecaseId);
            if (retValue != 0)
            {
                return retValue;
            }

            retValue = CorpProductId.CompareTo(struc.CorpProductId);
            if (retValue != 0)
            {
                return retValue;
            }

            // Reaching this point means the first three ids are equal, so the qualifier decides.
            retValue = QualifierId.CompareTo(struc.QualifierId);
            return retValue;
        }
    }
}
