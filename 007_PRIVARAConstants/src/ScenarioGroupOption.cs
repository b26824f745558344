/*
 * Choices for scenario groups: kept separate, summed, or summed and separate.
 */
namespace PRIVARA.Constants
{
    public enum ScenarioGroupOption
    {
        Separate,
        Summed,
        SummedSeparate
    }
}
