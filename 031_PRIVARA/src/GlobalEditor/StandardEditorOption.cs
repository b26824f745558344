/*
 * Describes one selectable editor option, along with the steps and actions attached to it. Its
 * setters are mostly internal, so code outside this assembly can read them but cannot assign them.
 */
using System;
using System.Collections.Generic;

namespace PRIVARA.GlobalEditor {
    public class StandardEditorOption {
        public StandardEditorOption() {
            // Each new instance gets a fresh Guid, so two options with identical fields can still
            // be told apart by UniqueId.
            UniqueId = Guid.NewGuid();
        }

        public Guid UniqueId { get; internal set; }
        public int SysId { get; internal set; }
        public int OptionFieldId { get; internal set; }
        public string Label { get; internal set; }
        public int FieldAction { get; internal set; }
        public string OptionHint { get; internal set; }
        public bool LoadAll { get; internal set; }
        public UserFieldAction UserFieldActions;
        public List<GeActionStep> GeActionSteps;
        internal string ActualColumn { get; set; }
        public int CurrentStep { get; set; }

        public string ProcessNamespace { get; set; }
        public string ProcessClass { get; set; }
        public string ProcessFunction { get; set; }

        
    }

    /// <summary>
    /// SelectedOptions starts as null rather than an empty list, so callers must check it before
    /// adding to it.
    /// </summary>
    public class SelectedListItem {
        public int OptionId { get; set; }
        public string Label { get; set; }
        public List<StandardEditorOption> SelectedOptions = null;
    }
}
