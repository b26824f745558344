using System.Windows.Input;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Associates a graphics hot key with its command binding and the object that created it
    /// </summary>
    public struct GraphicsHotKeyStruct
    {
        /// <summary>
        /// Being a struct, a copy refers to the same binding and owner, so removing the binding
        /// through either copy affects both.
        /// </summary>
        public GraphicsHotKeyEnum hotKeyEnum;
        public CommandBinding commandBinding;
        public IGraphicsHotKey IGraphicsHotKeyIface;
    }
}
