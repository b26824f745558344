namespace PRIVARA.Graphics
{
    /// <summary>A rate display mode: its id and the label it is listed by.</summary>
    public struct NormalizeRateStruct
    {
        public int NormalizeRateId;
        public string Label;
    }
}
