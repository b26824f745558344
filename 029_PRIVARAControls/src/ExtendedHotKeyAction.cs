using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using PRIVARA.Utilities;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Collects up to a fixed number of key presses within one second and then runs a single
    /// callback for the whole sequence.
    /// </summary>
    public class ExtendedHotKeyAction
    {
        private readonly int _keyCountMax;
        private readonly Func<bool> _completedAction;

        private bool _actionSucceeded;
        private bool _processingKeyAction;
        private readonly DispatcherTimer _timer;

        public ExtendedHotKeyAction(Func<bool> completedAction, int keyCountMax)
        {
            Keys = new List<Key>();
            _completedAction = completedAction;
            _keyCountMax = keyCountMax;
            // The one-second timer bounds the gap for a sequence; when it fires the collected keys
            // are processed.
            _timer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Normal, MultipleKeysTimerTick, Application.Current.Dispatcher);
        }

        public List<Key> Keys { get; }
        public bool ShiftKey { get; private set; }
        public bool ControlKey { get; private set; }
        public UIElement KeyDownElement { get; private set; }

        public bool OnKeyDown(Key key, object keyDownObject)
        {
            // A stopped timer means the previous sequence has finished, so state is reset before a
            // new one starts.
            if (!_timer.IsEnabled)
            {
                Keys.Clear();
                ShiftKey = false;
                ControlKey = false;
                KeyDownElement = null;
                _actionSucceeded = false;
                _processingKeyAction = false;
            }

            //don't do anything if only the ctrl, shift, or alt keys are pressed; the user may use a combination
            switch (key)
            {
                case Key.LeftCtrl:
                case Key.RightCtrl:
                case Key.LeftShift:
                case Key.RightShift:
                case Key.LeftAlt:
                case Key.RightAlt:
                case Key.System:
                    // Modifier presses alone are not recorded and are reported as unhandled.
                    return false;
            }

            //if the ctrl or shift keys are down at the start, it is likely that they are needed for the hot key action,
            //so turn the flag on and wait until key up to process the action
            if (PHDWinWPFHelper.ControlKeyIsDown)
                ControlKey = true;
            if (PHDWinWPFHelper.ShiftKeyIsDown)
                ShiftKey = true;

            // Once the limit is reached, a further key completes the action instead of being
            // added.
            if (Keys.Count < _keyCountMax)
            {
                //only allow the key count to be as many as this HotKeyAction has been initiated at
                Keys.Add(key);

                // start the timer that will trigger the action to occur
                if (!_timer.IsEnabled)
                {
                    _processingKeyAction = true;
                    KeyDownElement = keyDownObject as UIElement;
                    _timer.Start();
                }
            }
            else
            {
                //if the key count is past the max set at initiation, then just Complete the action
                CompleteAction();
            }

            //tell the calling method that the key is being handled
            return true;
        }

        public bool OnKeyUp()
        {
            // While a modifier recorded at key down is still held, completion waits so further
            // keys can join the sequence.
            if (ControlKey && PHDWinWPFHelper.ControlKeyIsDown)
                return false;
            if (ShiftKey && PHDWinWPFHelper.ShiftKeyIsDown)
                return false;

            CompleteAction();

            //if the action didn't happen, then this should return false
            return _actionSucceeded;
        }

        public void CompleteAction()
        {
            _timer.Stop();
            ProcessMultipleKeyActions();
        }

        private void MultipleKeysTimerTick(object sender, EventArgs e)
        {
            CompleteAction();
        }

        private void ProcessMultipleKeyActions()
        {
            // This guard makes completion run once per sequence, whether reached by the timer, key
            // up or the key limit.
            if (!_processingKeyAction)
                return;
            _processingKeyAction = false;
            
            // if keys were collected, invoke the completed action
            if (Keys.Any() && _completedAction != null)
            {
                _actionSucceeded = _completedAction.Invoke();
            }
        }
    }
}
