/*
 * Keeps the results grid's page size as a user-scoped setting, read and written by name through
 * the base indexer, defaulting to 100.
 */
using System.Configuration;

namespace VisualQueryBuilder.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>Rows shown on one page of the query results grid.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public int ResultsGridPageSize
        {
            // The key string must match the property name exactly, or the indexer cannot find the
            // setting.
            get { return (int)this["ResultsGridPageSize"]; }
            set { this["ResultsGridPageSize"] = value; }
        }
    }
}
