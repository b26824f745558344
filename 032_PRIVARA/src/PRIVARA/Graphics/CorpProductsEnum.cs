namespace PRIVARA.Common
{
    /// <summary>
    /// Corporate product ids of the standard products the graph titles report; MajorPhase stands
    /// for the case's major phase product, whichever it is.
    /// </summary>
    public enum CorpProductsEnum
    {
        MajorPhase = 0,
        Gas = 1,
        Oil = 2,
        Water = 3,
        NGL = 11,
    }
}
