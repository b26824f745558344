namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Title group of a phdGrp.Titles row (its TitleType), as the graph title groups number them.
    /// </summary>
    internal enum GraphTitleTitleTypeEnum
    {
        Fluids = 2,
        Volumetric = 7
    }
}
