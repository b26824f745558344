/*
 * Internal string constants, so the same key text is reused wherever these names are needed in the
 * assembly.
 */
namespace Package
{
    static class Constants
    {
        public const string SqlScriptCount = "SqlScriptCount";
        public const string BatchType = "ScriptType";
        public const string Sql = "SqlScript";
        public const string Script = "Script";
        public const string SourceFileName = "SourceFileName";
        public const string Summary = "Summary";
    }
}
