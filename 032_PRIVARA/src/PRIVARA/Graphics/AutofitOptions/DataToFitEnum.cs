/*
 * Chooses which data an autofit uses; the Description attributes give each choice its display
 * text.
 */
using System.ComponentModel;
using PRIVARA.Common;
using PRIVARA.Graphics;

namespace PRIVARA.Graphics.AutofitOptions
{
    public enum DataToFitEnum
    {
        [Description("Most recent trend")]
        MostRecentTrend,
        [Description("All Data")]
        AllData
    }
}
