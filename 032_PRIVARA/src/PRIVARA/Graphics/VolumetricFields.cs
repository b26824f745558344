/*
 * Numbers fourteen volumetric fields starting from 1, so no member has the value 0 and
 * default(VolumetricFields) matches no name.
 */
using PRIVARA.Common;
using PRIVARA.Graphics;
using System.Windows;
using PRIVARA.Graphics.ViewModels;
using Infragistics.Windows.Editors;

namespace PRIVARA.Graphics
{
    internal enum VolumetricFields
    {
        Sg = 1,
        So = 2,
        Sw = 3,
        Bg = 4,
        Bo = 5,
        Porosity = 6,
        DrainArea = 7,
        Thickness = 8,
        ReservoirPressure = 9,
        ReservoirTemp = 10,
        GasRecovery = 11,
        OilRecovery = 12,
        GasInPlace = 13,
        OilInPlace = 14,
    }
}
