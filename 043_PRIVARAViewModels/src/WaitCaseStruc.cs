using System;
using PRIVARA.Core;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// A case asked to load while another load was running.
    /// </summary>
    public struct WaitCaseStruc
    {
        public int CaseId { get; set; }
    }
}
