/*
 * Carries the ids of a scenario being copied and of its new copy, so a listener can copy the
 * source scenario's cases into the copy.
 */
using System;
using PRIVARA.Core;

namespace PRIVARA.ViewModels.ScenarioManager
{
    public class CopyScenarioCasesEventArgs : System.EventArgs
    {
        public CopyScenarioCasesEventArgs(int sourceScenarioId, int targetScenarioId)
        {
            SourceScenarioId = sourceScenarioId;
            TargetScenarioId = targetScenarioId;
        }

        public int SourceScenarioId { get; }
        public int TargetScenarioId { get; }
    }
}
