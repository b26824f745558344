/*
 * Holds one step of a global editor action: its sequencing, how its values are filled or called,
 * display text, and the item the user picked. Every setter is internal except StepResult's, so
 * only StepResult can be set from outside the assembly.
 */
using System.Collections.Generic;

namespace PRIVARA.GlobalEditor {
    using Common;


    public class GeActionStep {
        public int OptionStepId { get; internal set; }
        public int OptionFieldsId { get; internal set; }
        public int Sequence { get; internal set; }
        public int NextSequence { get; internal set; }
        public ActionStepTypeEnum ActionStepType { get; internal set; }
        public List<GeStepItem> StepValue { get; internal set; }
        /// <summary>
        /// The editor classes read StepResult.ItemId, ItemLabel or ItemValue from fixed step
        /// indexes to build their procedure parameters.
        /// </summary>
        public GeStepItem StepResult { get; set; }
        public bool HasOperators { get; internal set; }
        public string FillFunction { get; internal set; }
        public bool RequiresPrevious { get; internal set; }
        public bool NeedsLoad { get; internal set; }
        public string CallFunction { get; internal set; }
        public int CallType { get; internal set; }
        public int OptionFieldId { get; internal set; }
        public string RunTimeLabel { get; internal set; }
        public string FillParam { get; internal set; }
        public string SqlCode { get; internal set; }
        public byte DecimalPoints { get; internal set; }
        public string watermarkText { get; internal set; }
        public string StaticText { get; internal set; }
    }
}
