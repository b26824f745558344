/*
 * Holds one scenario's key, id, name and abbreviation, with its qualifier's id, name and
 * abbreviation. It also records whether the scenario is interactive and whether it is a base case
 * projection on incremental.
 */
namespace PRIVARA.Graphics
{
    public struct ScenarioInfoStruct
    {
        public int primaryKeyValue;
        public int corpScenarioId;
        public string scenarioName;
        public string scenarioAbbr;
        public int corpQualifierId;
        public string qualifierName;
        public string qualifierAbbr;
        public bool isInteractive;
        public bool isBaseCaseProjectionOnIncremental;
    }
}
