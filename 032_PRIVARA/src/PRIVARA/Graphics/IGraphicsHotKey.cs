/*
 * Lets an object create the WPF command binding for a graphics hot key.
 */
using System.Windows.Input;

namespace PRIVARA.Graphics
{
    public interface IGraphicsHotKey
    {
        void CreateBinding(out CommandBinding commandBinding);
    }
}
