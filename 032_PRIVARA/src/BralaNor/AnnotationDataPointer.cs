namespace BralaNor
{
    /// <summary>
    /// Defines where the pointer of a graph annotation is attached
    /// </summary>
    public enum AnnotationDataPointer
    {
        /// <summary>
        /// Values 1 to 8 run round the box from top left to bottom right, with 0 meaning no
        /// pointer.
        /// </summary>
        None = 0,
        TopLeft = 1,
        Top = 2,
        TopRight = 3,
        Left = 4,
        Right = 5,
        BottomLeft = 6,
        Bottom = 7,
        BottomRight = 8,
    }
}
