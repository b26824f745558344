/*
 * Two named choices of which data to fit, each carrying a display description.
 */
using System.ComponentModel;

namespace PRIVARA.ViewModels
{
    public enum AutoDataToFitEnum
	{
		[Description("Most recent trend")]
		MostRecentTrend = 0,
		[Description("All Data")]
		AllData =1
	}
}
