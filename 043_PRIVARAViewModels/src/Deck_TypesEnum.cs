namespace PRIVARA.ViewModels
{
    // Database ids of the deck types the deck editor's drop rules name. Their ids are not known
    // here; as with 036's Deck_Types they hold -1, which matches no deck type row, until set to the
    // database's ids.
    public enum Deck_TypesEnum
    {
        Transportation_Adj_Other_Cost = -1,
        MarketCenter_NetBack = -1,
        EnergyEquivalenceFactor = -1,
        CrossFromEquivalenceFactor = -1,
        ProcessingAllowanceAdj = -1,
        FractionationAllocation_Adj = -1,
        Forecast_AverageFees_Adj = -1,
        RevenueRecoveryFees = -1
    }
}
