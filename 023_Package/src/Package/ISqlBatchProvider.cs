/*
 * Contract supplying schema and data SqlBatch lists, plus reading a file by name.
 */
using System.Collections.Generic;

namespace Package
{
    public interface ISqlBatchProvider
    {
        string ReadFile(string fileName);
        IList<SqlBatch> SchemaBatches { get; }
        IList<SqlBatch> DataBatches { get; }
    }
}
