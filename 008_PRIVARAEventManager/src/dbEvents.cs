/*
 * Defines string constants: labels that name the data-access source of an event, and the text of
 * the event manager's failure messages.
 */
using System;

namespace PRIVARA.EventManager
{
    /// <summary>
    /// Every public label is a table name followed by " DB Access". These values are compile-time
    /// constants, so code built against them holds its own copy of each string.
    /// </summary>
    public static class SenderLabels
    {
        private const String dbAccess = "DB Access";
        public const String RsvClass = "RsvClass DB Access";
        public const String RsvCategory = "RsvCategory DB Access";
        public const String Products = "Products DB Access";
        public const String Units = "Units DB Access";
        public const String Qualifier = "Qualifier DB Access";
        public const String Scenario = "Scenario DB Access";
        public const String BaseFluid = "BaseFluid DB Access";
        public const String CaseType = "CaseType DB Access";
        public const String Convention = "Convention DB Access";
        public const String ConventionUnit = "Convention Unit DB Access";
        public const String Currency = "Currency DB Access";
        public const String CurrencyExch = "CurrencyExch DB Access";
        public const String CorpConvert = "CorpConvert DB Access";
        public const String CorpConvertBase = "CorpConvertBase DB Access";
        public const String CorpConvertUnit = "CorpConvertUnit DB Access";
        public const String CorpConvertProduct = "CorpConvertProduct DB Access";
    }

    /// <summary>
    /// Internal use only of constant strings with common messsages and mesages.
    /// </summary>
    internal static class EventConst
    {
        /// <summary>
        /// Has the same text that the PhdEventArgs constructors assign as SenderLabel when they get
        /// no label, but those constructors write the literal themselves rather than reading this
        /// constant.
        /// </summary>
        public const String NoLabel = "No Label";
        /// <summary>
        /// This and the next two messages match the texts PhdEventMgrCl throws, which are also
        /// written there as literals, so editing them here changes nothing that is thrown.
        /// </summary>
        public const String CreateFireFailed = "Fire Event object was not created, this is a fatal error.";
        public const String CreateListFailed = "Event List object was not created, this is a fatal error.";
        public const String CreateEventMgrFailed =
            "Unable to allocate an instance of the Event Manager, this is a fatal error.";
    }
}
