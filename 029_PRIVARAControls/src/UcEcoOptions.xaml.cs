/*
 * Code-behind for an options panel whose text boxes accept only numbers. A key filter lets through
 * digits and editing or navigation keys, reverts the box to its bound value on Escape, and
 * swallows every other key. A TextChanged handler replaces empty text with "0" and reverts text
 * that does not parse as a double. The _textChanging flag stops these handlers from reacting to
 * their own edits.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    public partial class UcEcoOptions : IFormBuilderComponent
    {
#region "Private Members"

		/// <summary>
		/// Set while the code itself rewrites a box's text; setting Text raises TextChanged again,
		/// and the nested call returns at once.
		/// </summary>
		private bool _textChanging;

#endregion //End of Private Members

#region "Constructors"

		public UcEcoOptions ()
		{
            InitializeComponent ();
            if (DesignerProperties.GetIsInDesignMode(this))
            { return; }

            IncrementalLock.SetLockType(this, StaticIncrementalPropertyEnum.EcoOptions);
            DataContext = CurrentCaseCl.Instance;
        }

        #endregion //End of Constructors

        public void Dispose()
        {
            DataContext = null;
        }

        public void OnFormDeactivated()
        { }

        private void OnNumberTextChanged(object sender, TextChangedEventArgs e)
		{
			if (_textChanging) { return; }
			// Keys pressed with any modifier held are not filtered, so text such as "abc" can
			// still arrive here; TryParse fails and the box reverts.
			if (!(sender is TextBox TextBox)) { return; }
			_textChanging = true;
			if (string.IsNullOrWhiteSpace(TextBox.Text))
			{
				TextBox.Text = "0";
				e.Handled = true;
			}
			if (ValidateValue(TextBox))
			{
				e.Handled = true;
			}
			_textChanging = false;
		}

		private void OnFilterKeyDown(object sender, KeyEventArgs e)
		{
			if (_textChanging) { return; }
			// Only unmodified keys are filtered; Shift or Ctrl combinations pass through to the
			// TextChanged check.
			if (Keyboard.Modifiers != ModifierKeys.None) { return; }
			switch (e.Key)
			{
				case Key.Back:
				case Key.Tab:
				case Key.Left:
				case Key.Up:
				case Key.Right:
				case Key.Down:
				case Key.Delete:
				case Key.NumPad0:
				case Key.NumPad1:
				case Key.NumPad2:
				case Key.NumPad3:
				case Key.NumPad4:
				case Key.NumPad5:
				case Key.NumPad6:
				case Key.NumPad7:
				case Key.NumPad8:
				case Key.NumPad9:
				case Key.D0:
				case Key.D1:
				case Key.D2:
				case Key.D3:
				case Key.D4:
				case Key.D5:
				case Key.D6:
				case Key.D7:
				case Key.D8:
				case Key.D9:
					break;
				case Key.Escape:
					_textChanging = true;
					RevertValue(sender as TextBox);
					_textChanging = false;
					e.Handled = true;
					break;
				// The decimal point and minus keys fall here too, so typed values are non-negative
				// whole numbers.
				default:
					e.Handled = true;
					break;
			}
		}

		/// <summary>
		/// Returns true when the text was rejected and reverted.
		/// </summary>
		private bool ValidateValue(TextBox textBox)
		{
			if (!double.TryParse(textBox.Text, out double value))
			{
				RevertValue(textBox);
				return true;
			}
			return false;
		}

		private void RevertValue(TextBox textBox)
		{
			if (textBox == null) { return; }
			// UpdateTarget copies the source value back into the box, discarding the user's text;
			// unbound boxes are left unchanged.
			BindingExpression be = textBox.GetBindingExpression(TextBox.TextProperty);
			if (be != null) { be.UpdateTarget(); }
		}
	}
}
