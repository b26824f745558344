namespace BralaNor
{
    /// <summary>
    /// Defines the visual theme of a graph annotation
    /// </summary>
    public enum AnnotationDataTheme
    {
        TextOnly = 0,
        Rectangle = 1,
        CurvedRectangle = 2,
        DashedRectangle = 3,
        NotePad = 4,
        ThreeDim = 5,
    }
}
