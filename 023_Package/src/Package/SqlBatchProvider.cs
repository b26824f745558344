/*
 * Reads the SQL scripts embedded in the package assembly as resources and sorts them into schema
 * and data batches when constructed. A Summary resource gives the script count N, and the
 * resources Script1 to ScriptN each carry a script type, a source file name and a
 * deflate-compressed UTF-8 script body. The type, name and body lookups catch any exception and
 * return an empty string, so a missing name or body becomes empty text, while a missing type makes
 * the constructor throw PackageException. ReadFile separately loads an external script file from
 * disk.
 */
using System; 
using System.Collections.Generic; 
using System.IO; 
using System.IO.Compression; 
using System.Reflection; 
using System.Resources; 
using System.Text;

namespace Package
{
    public class SqlBatchProvider : ISqlBatchProvider
    {
        readonly Assembly m_PackageAssembly;
        readonly string m_ResourceNameWithoutIndex;

        public SqlBatchProvider(Assembly packageAssembly)
        {
            m_PackageAssembly = packageAssembly;
            
            var packageName =  m_PackageAssembly.GetName().Name;

            // Base name for the per-script resources: a package named Pkg gives Pkg.Script1,
            // Pkg.Script2 and so on.
            m_ResourceNameWithoutIndex = packageName + ".Script";
            SchemaBatches = new List<SqlBatch>();
            DataBatches = new List<SqlBatch>();

            // Indexes run from 1 to count inclusive; a count of 0 leaves both lists empty.
            var count = GetResourcePackageCount();
            for (int i = 1; i <= count; ++i)
            {
                var batchtype = GetPackageBatchType(i);
                var sourceName = GetSourceFileName(i);
                var sql = GetSqlFromPackage(i);

                // Every batch gets BatchIndex 1 and the package name as its assembly name; order
                // is kept by list position, which follows resource index order.
                if (batchtype == "Schema")
                    SchemaBatches.Add(new SqlBatch(sql, 1, sourceName, packageName));
                else if (batchtype == "Data")
                    DataBatches.Add(new SqlBatch(sql, 1, sourceName, packageName));
                else
                    throw new PackageException("Found unrecognised batch type");
            }
        }

        public IList<SqlBatch> SchemaBatches { get; private set; }
        public IList<SqlBatch> DataBatches { get; private set; }

        private string GetSourceFileName(int pkgIndex)
        {
            try
            {
                // A new ResourceManager is created for each lookup; any failure, such as a missing
                // resource set or key, falls through to the empty string.
                var resourceManager = new ResourceManager(m_ResourceNameWithoutIndex + pkgIndex, m_PackageAssembly);
                return resourceManager.GetString("SourceFileName");
            }
            catch
            { 
                return ""; 
            }
        } 

        private string GetPackageBatchType(int pkgIndex)
        {
            try
            {
                var resourceManager = new ResourceManager(m_ResourceNameWithoutIndex + pkgIndex, m_PackageAssembly);
                return resourceManager.GetString("ScriptType");
            }
            catch
            { 
                return ""; 
            }
		} 

		/// <summary>
		/// Decompresses the SqlScript bytes into memory with DeflateStream and then decodes them as
		/// UTF-8.
		/// </summary>
		private string GetSqlFromPackage(int pkgIndex)
        { 
			try 
			{ var resourceManager = new ResourceManager(m_ResourceNameWithoutIndex + pkgIndex, m_PackageAssembly);

			    using (var outStream = new MemoryStream())
                { 
					// A missing SqlScript object casts to null, and the MemoryStream constructor
					// then throws inside the try, so the script becomes empty text.
					using (var sourceStreamBase = new MemoryStream((byte[])resourceManager.GetObject("SqlScript")))
					{ using (var sourceStream = new DeflateStream(sourceStreamBase, CompressionMode.Decompress))
					  { 
						 sourceStream.CopyTo(outStream);
					   }
					} 
			        // outStream is still open here after the inner streams are disposed, so
			        // ToArray returns everything that was copied into it.
			        return new UTF8Encoding(false).GetString(outStream.ToArray()); 
			} 
            } 
		    catch 
			{ 
              return ""; 
            } 
		} 

		private int GetResourcePackageCount() 
		{ 
			// Unlike the per-script lookups this has no try, so a missing Summary resource set
			// throws to the constructor, while a missing SqlScriptCount key yields null, which
			// Convert.ToInt32 turns into 0.
			var resourceirectory = m_PackageAssembly.GetName().Name + ".Summary"; 
			var resourceManager = new ResourceManager(resourceirectory, m_PackageAssembly); 
			return Convert.ToInt32(resourceManager.GetString("SqlScriptCount"));
        }

        /// <summary>
        /// A null path returns null instead of throwing; relative paths resolve against the current
        /// directory, which PackageExecutor points at the assembly folder.
        /// </summary>
        public string ReadFile(string fileName)
        {
            if (fileName == null)
                return null;
            return File.ReadAllText(fileName);
        }
    }
}
