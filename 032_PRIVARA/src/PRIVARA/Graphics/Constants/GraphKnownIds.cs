namespace PRIVARA.Graphics
{
    /// <summary>
    /// Fixed product ids that stand for reference products rather than case products.
    /// </summary>
    public enum KnownReferences
    {
        /// <summary>
        /// X product of every rate-cum graph: the cumulative of the scenario's reference product.
        /// </summary>
        RefCumScenarioReference = 10006
    }

    /// <summary>
    /// Negative stream ids that are not stream categories.
    /// </summary>
    public enum BaseStreamType
    {
        NetMultiple = -2
    }
}

namespace PRIVARA.Common
{
    /// <summary>
    /// Unit convert categories (a unit's CorpConvertId).
    /// </summary>
    public enum UnitConvertCategoriesEnum
    {
        UNITS_GAS_VOLUME = 1
    }

    /// <summary>
    /// Corporate product ids with a fixed meaning in the projection editors.
    /// </summary>
    public enum ProductIdEnum
    {
        BOE = 10008
    }
}
