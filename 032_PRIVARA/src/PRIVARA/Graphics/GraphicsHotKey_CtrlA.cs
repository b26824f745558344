/*
 * A shared routed command, bound to Ctrl+A by default, whose handler only marks the event as
 * handled, so the key press is consumed and goes no further. The ChangeKeyCodes overloads rebind
 * it at runtime by replacing the first input gesture, or by adding one when there is none. CtrlA
 * is static, so a rebinding done through any instance applies to every binding that uses the
 * command. Hosts obtain the CommandBinding through the IGraphicsHotKey.CreateBinding
 * implementation.
 */
using System.Windows.Input;
using PRIVARA.Core;

namespace PRIVARA.Graphics
{

    public class GraphicsHotKey_CtrlA : IGraphicsHotKey
    {
        /// <summary>
        /// Static and shared: every GraphicsHotKey_CtrlA instance and every CommandBinding built
        /// from it refer to this one command and its gesture collection.
        /// </summary>
        public static RoutedUICommand CtrlA = new RoutedUICommand(
            "GraphicsHotKey_CtrlA",
            "GraphicsHotKey_CtrlA",
            typeof(GraphicsHotKey_CtrlA),
            new InputGestureCollection(new[] { new KeyGesture(Key.A, ModifierKeys.Control) }));

        private RoutedUICommand GetCommand()
        {
            return CtrlA;
        }

        /// <summary>
        /// Example: ChangeKeyCodes(new []{ Key.K, Key.I}, ModifierKeys.Control);
        /// </summary>
        /// <param name="keys"></param>
        /// <param name="modifierKeys"></param>
        public void ChangeKeyCodes(Key[] keys, ModifierKeys modifierKeys)
        {
            var command = GetCommand();
            // Only slot 0 is replaced, so any further gestures in the collection stay active
            // alongside the new one.
            if (command.InputGestures.Count >= 1)
                command.InputGestures[0] = new MultiKeyGesture(keys, modifierKeys);
            else
                command.InputGestures.Add(new MultiKeyGesture(keys, modifierKeys));
        }

        /// <summary>
        /// Example: ChangeKeyCodes(Key.A, ModifierKeys.Control);
        /// </summary>
        /// <param name="key"></param>
        /// <param name="modifierKeys"></param>
        public void ChangeKeyCodes(Key key, ModifierKeys modifierKeys)
        {
            var command = GetCommand();
            if (command.InputGestures.Count >= 1)
                command.InputGestures[0] = new KeyGesture(key, modifierKeys);
            else
                command.InputGestures.Add(new KeyGesture(key, modifierKeys));
        }

        void IGraphicsHotKey.CreateBinding(out CommandBinding commandBinding)
        {
            commandBinding = new CommandBinding(GetCommand(), CtrlA_Handler);
        }

        private void CtrlA_Handler(object sender, ExecutedRoutedEventArgs e)
        {
            // The handler does no work, so the command exists only to swallow the gesture and stop
            // its routing.
            e.Handled = true;
        }
    }
}
