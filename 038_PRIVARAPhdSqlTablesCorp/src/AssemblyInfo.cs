using System.Runtime.CompilerServices;

// The scenario manager keeps its own scenario classes over 038's scenario structs and reads their
// column positions and internal setters.
[assembly: InternalsVisibleTo("PRIVARA.PhdSql.ScenarioManager")]
