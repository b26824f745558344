namespace BralaNor
{
    /// <summary>
    /// How a graph note is drawn: Standard is the bordered box with small pointers (text only,
    /// rectangle, curved or dashed rectangle); the others are pictures with a wider pointer.
    /// </summary>
    public enum GraphNoteThemeEnum
    {
        Standard = 0,
        NotePad = 1,
        ThreeDim = 2,
    }
}
