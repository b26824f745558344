namespace PRIVARA.Graphics
{
    // these ids are used as primary keys in rv_Corp_PDPCatList
    // these sets are defined in PRIVARA.PhdSql.Tables.Corp/Corp/Corp_PDPCatList.cs - see the IntPhdTbl type ConstDecl constructor
    // each set is a collection of PDPCategory ids
    public enum PDPCatListToCheckID
    {
        /// <summary>
        /// PDP Category ids for PDP Categories which are determined to be "shut in"
        /// </summary>
        eShutInList = 1,
    }
}
