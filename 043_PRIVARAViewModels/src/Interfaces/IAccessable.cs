/*
 * Lets an item expose its current and initial protection levels, and whether its access type may
 * change.
 */
using System;
using PRIVARA.Common;

namespace PRIVARA.ViewModels.Interfaces
{
    public interface IAccessable
    {
        ProtectionLevels ProtectionLevel { get; set; }
        ProtectionLevels InitialProtection { get; set; }
        Boolean CanChangeAccessType { get; set; }
    }
}
