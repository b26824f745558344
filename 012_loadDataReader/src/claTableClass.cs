using Clarion;
using PRIVARA.PhdSql.Framework.Dal;

namespace loadDataReader
{
    /// <summary>
    /// Base of the classes that import one legacy project file: it holds the data access and the
    /// file (with the key it is read by) and opens, positions and reads the file. Each call
    /// returns the ERRORCODE it left, 0 on success.
    /// </summary>
    public class claTableClass
    {
        public IPhdAdo iAdo;
        public CFile f;
        public CKey key;

        public claTableClass(IPhdAdo iAdo, CFile f)
        {
            this.iAdo = iAdo;
            this.f = f;
        }

        public claTableClass(IPhdAdo iAdo, CFile f, CKey key) : this(iAdo, f)
        {
            this.key = key;
        }

        public int Open()
        {
            RTLProcs.OPEN(f);
            return RTLProcs.ERRORCODE();
        }

        public void close()
        {
            RTLProcs.CLOSE(f);
        }

        /// <summary>Positions at the start of the file, in record order.</summary>
        public int set()
        {
            RTLProcs.SET(f);
            return RTLProcs.ERRORCODE();
        }

        /// <summary>Positions at the start of the file, in the order of its key.</summary>
        public int setKey()
        {
            RTLProcs.SET(key, key);
            return RTLProcs.ERRORCODE();
        }

        public int next()
        {
            RTLProcs.NEXT(f);
            return RTLProcs.ERRORCODE();
        }
    }
}
