namespace BralaNor
{
    /// <summary>
    /// Defines the border thickness of a graph annotation
    /// </summary>
    public enum AnnotationDataBorder
    {
        /// <summary>
        /// 0 means no border, and the values increase with thickness.
        /// </summary>
        None = 0,
        Light = 1,
        Thick = 2,
        ExtraThick = 3,
    }
}
