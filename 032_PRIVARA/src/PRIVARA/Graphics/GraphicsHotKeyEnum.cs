namespace PRIVARA.Graphics
{
    /// <summary>
    /// this must match HOT_KEY_ID_Xxx in mt_.module_Globals.HardCodedIdsOnly.cs
    /// </summary>
    public enum GraphicsHotKeyEnum
    {
        /// <summary>
        /// The value must equal the matching HOT_KEY_ID constant, because both sides identify the
        /// same key by number.
        /// </summary>
        CtrlA = 1
    }
}
