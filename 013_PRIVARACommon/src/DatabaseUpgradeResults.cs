/*
 * Holds a DatabaseUpgradeEnum outcome for each of five databases, plus a list of error strings.
 */
using System.Collections.Generic;

namespace PRIVARA.Common
{
	public class DatabaseUpgradeResults
	{
		public DatabaseUpgradeEnum MainDatabase;
		public DatabaseUpgradeEnum ReportDatabase;
		public DatabaseUpgradeEnum RulesDatabase;
		public DatabaseUpgradeEnum DefaultsDatabase;
		public DatabaseUpgradeEnum UserDatabase;
		public List<string> UpgradeErrors;
	}
}
