using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// A key gesture made of a series of keys pressed one after another (for example Ctrl+K, I);
    /// the modifiers must be held for the first key and each next key must follow within a second.
    /// </summary>
    public class MultiKeyGesture : KeyGesture
    {
        private static readonly TimeSpan MaximumDelayBetweenKeyPresses = TimeSpan.FromSeconds(1);
        private readonly IList<Key> _keys;
        private int _currentKeyIndex;
        private DateTime _lastKeyPress;

        public MultiKeyGesture(IEnumerable<Key> keys, ModifierKeys modifiers)
            : base(Key.None, modifiers)
        {
            _keys = new List<Key>(keys).AsReadOnly();
        }

        public IList<Key> Keys => _keys;

        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            var args = inputEventArgs as KeyEventArgs;
            if (args == null || _keys.Count == 0)
                return false;

            // Alt combinations arrive as Key.System.
            Key key = args.Key == Key.System ? args.SystemKey : args.Key;

            if (_currentKeyIndex != 0 && DateTime.Now - _lastKeyPress > MaximumDelayBetweenKeyPresses)
                _currentKeyIndex = 0;

            if (_currentKeyIndex == 0 && Modifiers != Keyboard.Modifiers)
                return false;

            if (_keys[_currentKeyIndex] != key)
            {
                _currentKeyIndex = 0;
                return false;
            }

            _currentKeyIndex++;
            if (_currentKeyIndex < _keys.Count)
            {
                // part of the series: wait for the next key
                _lastKeyPress = DateTime.Now;
                inputEventArgs.Handled = true;
                return false;
            }

            _currentKeyIndex = 0;
            return true;
        }
    }
}
