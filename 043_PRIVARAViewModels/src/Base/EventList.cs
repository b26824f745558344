namespace PRIVARA.Common.Events
{
    /// <summary>
    /// Names of the events of the screens, "Subject_Event"; publishers and subscribers use the
    /// same constant.
    /// </summary>
    public static class EventList
    {
        /// <summary>
        /// Events are matched by their string value, so each value must be unique; two constants
        /// with the same text would reach each other's subscribers.
        /// </summary>
        public static class Case
        {
            /// <summary>
            /// Const values are compiled into each caller, so changing a value needs every assembly
            /// that uses it rebuilt.
            /// </summary>
            public const string Changed = "Case_Changed";
        }

        public static class CashModel
        {
            public const string Export = "CashModel_Export";
            public const string Import = "CashModel_Import";
        }

        public static class CashTemplates
        {
            public const string Added = "CashTemplates_Added";
            public const string ImportCompleted = "CashTemplates_ImportCompleted";
        }

        public static class CorpProducts
        {
            public const string LabelChanged = "CorpProducts_LabelChanged";
            public const string NewProductAdded = "CorpProducts_NewProductAdded";
        }

        public static class IdCode
        {
            public const string Changed = "IdCode_Changed";
        }

        public static class ModelExport
        {
            public const string Completed = "ModelExport_Completed";
        }

        public static class ModelImport
        {
            public const string Completed = "ModelImport_Completed";
        }

        public static class Scenario
        {
            public const string ListChanged = "Scenario_ListChanged";
        }

        public static class StaticVariables
        {
            /// <summary>
            /// Each value is the class name and the constant name joined by an underscore, e.g.
            /// StaticVariables.Added is "StaticVariables_Added".
            /// </summary>
            public const string Added = "StaticVariables_Added";
            public const string Changed = "StaticVariables_Changed";
            public const string ExpandAll = "StaticVariables_ExpandAll";
            public const string LabelChanged = "StaticVariables_LabelChanged";
            public const string Removed = "StaticVariables_Removed";
            public const string SegmentAdded = "StaticVariables_SegmentAdded";
            public const string SegmentDeleted = "StaticVariables_SegmentDeleted";
        }

        public static class Streams
        {
            public const string Added = "Streams_Added";
            public const string EditorClosing = "Streams_EditorClosing";
            public const string Updated = "Streams_Updated";
        }

        public static class View
        {
            public const string Changing = "View_Changing";
        }
    }
}
