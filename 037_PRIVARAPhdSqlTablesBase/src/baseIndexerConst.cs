/*
 * Fixed error-message texts for the list indexer; three of them end in "method " so a caller can
 * append the method name to finish the sentence.
 */
namespace PRIVARA.PhdSql.Tables.Base
{
    public static class baseIndexerConst
    {
        public const string allocateList = "Unable to allocate the memory for the list, baseIndexer class.";
        public const string nullCompareParam = "IComparer Instance used as parameter is null, method ";
        public const string nullCompareMember = "IComparer Member of Base Indexer Class is null, method ";
        public const string elementNotFound = "Element was not found in the current list, method ";
    }
}
