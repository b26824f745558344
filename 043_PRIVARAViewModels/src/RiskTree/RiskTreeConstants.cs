/*
 * Column names for the risk tree grid and a default incremental value of zero; the case column
 * shares the "Case Name" header used elsewhere.
 */
using System;

namespace PRIVARA.ViewModels.RiskTree
{
    public static class RiskTreeConstants
    {
        public const String LeaseColumnName = "Case Name";
        public const String IncrementalColumnName = "RiskOfCase";
        public const String InheritedColumnName = "Inherited";
        public const String CompoundedColumnName = "Combined";

        public const Double DefaultIncrementalValue = 0;
    }
}
