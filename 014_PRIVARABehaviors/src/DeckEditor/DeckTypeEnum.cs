namespace PRIVARA.Behaviors.DeckEditor
{
    // Database ids of the assortment deck types whose production penalty cap may be edited. Their
    // ids are not known here; as with 036's Deck_Types they hold -1, which matches no deck type
    // row, until set to the database's ids.
    public enum DeckTypeEnum
    {
        Assortments = -1,
        AssortmentsNonSeq = -1
    }
}
