/*
 * Reports the validation error state of a bound TextBox or Infragistics value editor to a callback
 * supplied by the caller, keyed by Id, and can clear that element's validation error on demand.
 * Attaching subscribes to the element's Validation.Error event, and each added or removed error
 * calls InputErrorAction with Id and the current flag. Setting ClearError to true clears the
 * invalid state of the element's Text or Value binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using Infragistics.Windows.Editors;
using PRIVARA.EventManager;

namespace PRIVARA.Behaviors
{
    public class ValidateTextBoxBehavior : Behavior<DependencyObject>
    {
        /// <summary>
        /// Callback that receives (Id, hasError); while it is null, error changes are observed but
        /// not reported.
        /// </summary>
        public static readonly DependencyProperty InputErrorActionProperty = DependencyProperty.Register("InputErrorAction", typeof(Action<int, bool>), typeof(ValidateTextBoxBehavior), new PropertyMetadata(null));
        public static readonly DependencyProperty IdProperty = DependencyProperty.Register("Id", typeof(int), typeof(ValidateTextBoxBehavior), new PropertyMetadata(0));
        /// <summary>
        /// Only a change of value runs OnClearError, so a ClearError left at true must be set back
        /// to false before setting it to true clears errors again.
        /// </summary>
        public static readonly DependencyProperty ClearErrorProperty = DependencyProperty.Register("ClearError", typeof(bool), typeof(ValidateTextBoxBehavior), new PropertyMetadata(false, OnClearError));

        public Action<int, bool> InputErrorAction
        {
            get { return (Action<int, bool>)GetValue(InputErrorActionProperty); }
            set { SetValue(InputErrorActionProperty, value); }
        }

        public int Id
        {
            get { return (int)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }

        public bool ClearError
        {
            get { return (bool)GetValue(ClearErrorProperty); }
            set { SetValue(ClearErrorProperty, value); }
        }

        /// <summary>
        /// Clears errors
        /// </summary>
        private static void OnClearError(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
                return;
            var that = d as ValidateTextBoxBehavior;
            if (that == null)
                return;
            if (Validation.GetHasError(that.AssociatedObject))
            {
                BindingExpression bindingExpression = null;

                // Only TextBox.Text and ValueEditor.Value bindings are cleared; any other element,
                // or one with no binding on that property, keeps its error.
                if (that.AssociatedObject is System.Windows.Controls.TextBox)
                {
                    bindingExpression = ((System.Windows.Controls.TextBox)that.AssociatedObject).GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
                }
                else if (that.AssociatedObject is ValueEditor)
                {
                    bindingExpression = ((ValueEditor)that.AssociatedObject).GetBindingExpression(ValueEditor.ValueProperty);
                }

                if(bindingExpression != null)
                    Validation.ClearInvalid(bindingExpression);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            Validation.AddErrorHandler(this.AssociatedObject, OnTextBoxValidationError);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            Validation.RemoveErrorHandler(this.AssociatedObject, OnTextBoxValidationError);
        }

        /// <summary>
        /// Textbox validation error
        /// </summary>
        private void OnTextBoxValidationError(object sender, ValidationErrorEventArgs e)
        {
            // A disabled or hidden element always reports false, so an error on a control the user
            // cannot reach does not count. Otherwise an added error reports true, and a removal
            // reports whether other errors still remain on the element.
            var error = false;
            var TBFE = this.AssociatedObject as FrameworkElement;
            if (TBFE != null && TBFE.IsEnabled && TBFE.IsVisible)
            {
                if (e.Action == ValidationErrorEventAction.Added)
                {
                    error = true;
                }
                else
                {
                    error = Validation.GetHasError(this.AssociatedObject);
                }
            }
            if (InputErrorAction != null)
            {
                InputErrorAction.Invoke(Id, error);
            }
        }
    }
}
