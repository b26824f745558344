/*
 * Maps arrow-key presses with Shift and Control modifiers to move and resize actions on a
 * SelectedObjectsHandler. The constructor fills a dictionary keyed by KeyShortcut, and HandleKey
 * builds a KeyShortcut from the event's key plus the modifiers held at that moment, then runs the
 * matching action if there is one. Plain arrows move by 10 units, Shift resizes by 10, Control
 * moves by 1 and Control+Shift resizes by 1; Left and Up shrink the selection, while Right and
 * Down grow it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using PRIVARA.Core.Extensions;

namespace PRIVARA.Controls.Windows.Handlers
{
    public class KeyboardHandler
    {
        /// <summary>
        /// Step for the unmodified and Shift-only shortcuts; the Control variants use 1.
        /// </summary>
        private const double LargeIncrement = 10;

        /// <summary>
        /// Lookup relies on KeyShortcut's GetHashCode and Equals overrides, which combine the key
        /// and the modifier set.
        /// </summary>
        private  readonly Dictionary<KeyShortcut, Action> _keyHandlers = new Dictionary<KeyShortcut, Action>();
        private readonly  SelectedObjectsHandler   _selectedObjectsHandler;

        /// <summary>
        /// With a null handler no arrow shortcuts are registered, so HandleKey ignores every key
        /// until AddKeyShortcut adds one.
        /// </summary>
        public KeyboardHandler(SelectedObjectsHandler selectedObjectsHandler)
        {
            _selectedObjectsHandler = selectedObjectsHandler;
            ConfigureKeys();
        }

        private void ConfigureKeys()
        {
            ConfigureLeftArrow();
            ConfigureUpArrow();
            ConfigureRightArrow();
            ConfigureDownArrow();
        }

        private void ConfigureLeftArrow()
        {
            if (_selectedObjectsHandler == null)
            {
                return;
            }

            AddKeyShortcut(ModifierKeys.None         , Key.Left, () => _selectedObjectsHandler.MoveLeft      (LargeIncrement));
            AddKeyShortcut(ModifierKeys.Shift        , Key.Left, () => _selectedObjectsHandler.DecreaseWidth (LargeIncrement));
            AddKeyShortcut(ModifierKeys.Control      , Key.Left, () => _selectedObjectsHandler.MoveLeft      (1));
            AddKeyShortcut(ModifierKeys.Control|ModifierKeys.Shift , Key.Left, () => _selectedObjectsHandler.DecreaseWidth (1));
        }

        private void ConfigureUpArrow()
        {
            if (_selectedObjectsHandler == null)
            {
                return;
            }

            AddKeyShortcut(ModifierKeys.None              , Key.Up, () => _selectedObjectsHandler.MoveUp       (LargeIncrement));
            AddKeyShortcut(ModifierKeys.Shift             , Key.Up, () => _selectedObjectsHandler.DecreaseHeight(LargeIncrement));
            AddKeyShortcut(ModifierKeys.Control           , Key.Up, () => _selectedObjectsHandler.MoveUp       (1));
            AddKeyShortcut(ModifierKeys.Control|ModifierKeys.Shift , Key.Up, () => _selectedObjectsHandler.DecreaseHeight(1));
        }

        private void ConfigureRightArrow()
        {
            if (_selectedObjectsHandler == null)
            {
                return;
            }

            AddKeyShortcut(ModifierKeys.None              , Key.Right, () => _selectedObjectsHandler.MoveRight    (LargeIncrement));
            AddKeyShortcut(ModifierKeys.Shift             , Key.Right, () => _selectedObjectsHandler.IncreaseWidth(LargeIncrement));
            AddKeyShortcut(ModifierKeys.Control           , Key.Right, () => _selectedObjectsHandler.MoveRight    (1));
            AddKeyShortcut(ModifierKeys.Control|ModifierKeys.Shift , Key.Right, () => _selectedObjectsHandler.IncreaseWidth(1));
        }

        private void ConfigureDownArrow()
        {
            if (_selectedObjectsHandler == null)
            {
                return;
            }

            AddKeyShortcut(ModifierKeys.None              , Key.Down, () => _selectedObjectsHandler.MoveDown      (LargeIncrement));
            AddKeyShortcut(ModifierKeys.Shift             , Key.Down, () => _selectedObjectsHandler.IncreaseHeight(LargeIncrement));
            AddKeyShortcut(ModifierKeys.Control           , Key.Down, () => _selectedObjectsHandler.MoveDown      (1));
            AddKeyShortcut(ModifierKeys.Control|ModifierKeys.Shift , Key.Down, () => _selectedObjectsHandler.IncreaseHeight(1));
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the same key and modifier set is registered
        /// twice, so the arrow shortcuts set up in the constructor cannot be replaced through this
        /// method.
        /// </summary>
        public void AddKeyShortcut(ModifierKeys modifiers, Key key, Action action)
        {
            _keyHandlers.Add( new KeyShortcut { Key = key, Modifiers = modifiers}, action);
        }

        public void HandleKey(KeyEventArgs e)
        {
            // Modifiers come from Keyboard.Modifiers, the state at handling time, not from the
            // event. The set must match exactly, so holding Alt with an arrow finds no entry.
            // e.Handled is left unchanged.
            var currentShortcut = new KeyShortcut
            {
                Key       = e.Key,
                Modifiers = Keyboard.Modifiers
            };

            if (_keyHandlers.ContainsKey(currentShortcut) == false)
            {
                return;
            }

            _keyHandlers[currentShortcut]();
        }
    }

    /// <summary>
    /// Specifies a potential key shortcut.
    /// </summary>
    public class KeyShortcut
    {
        /// <summary>
        /// Defaults to no key and no modifiers.
        /// </summary>
        public KeyShortcut()
        {
            Modifiers = ModifierKeys.None;
            Key       = Key.None;
        }

        /// <summary>
        /// The pressed key.
        /// </summary>
        public Key Key { get; set; }

        /// <summary>
        /// Modifiers on PC for the key combination.
        /// </summary>
        public ModifierKeys Modifiers { get; set; }

        /// <summary>
        /// Hash 
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Adds the key's hash to the hash of the modifiers' name text, for example "Control,
            // Shift" when both are held.
            return Key.GetHashCode() + Modifiers.ToString().GetHashCode();
        }

        /// <summary>
        /// Simple equality.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // When As yields null the result is false; otherwise equality is decided only by
            // comparing GetHashCode values.
            var keyShortcut = obj.As<KeyShortcut>();
            if (keyShortcut.IsNull())
            {
                return false;
            }
            return GetHashCode().Equals(keyShortcut.GetHashCode());
        }

        /// <summary>
        /// Override ToString for debugging.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "Modifiers: {0} Key: {1}".FormatWith(Modifiers, Key);
        }
    }
}
