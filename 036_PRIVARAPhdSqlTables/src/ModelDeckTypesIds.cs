namespace PRIVARA.PhdSql.Tables
{
    // Database ids the model deck types read. The ids of the EEDI and AOIT deck types and of the
    // energy-per-throughput product are not known here; they hold -1, which matches no row, until
    // set to the database's ids.
    internal enum Deck_Types
    {
        EEDI = -1,
        AOIT_PER = -1,
        AOIT_CE = -1
    }

    internal enum Product_Flow_WHPP_Ids
    {
        ENERGY_PER_THROUGHPUT = -1
    }

    internal enum Corp_Products
    {
        NO_PRODUCT = 0
    }

    internal enum yesNoEnum
    {
        no = 0,
        yes = 1
    }
}
