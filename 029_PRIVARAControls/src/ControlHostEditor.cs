using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Infragistics;
using Infragistics.Windows.Editors;

namespace PRIVARA.Controls
{
	/// <summary>
	/// An editor that can host a user control.
	/// </summary>
	public class ControlHostEditor : ValueEditor
	{
		#region Members

		/// <summary>
		/// Optional template parts that sit before and after the hosted content inside the editor.
		/// </summary>
		FrameworkElement _focusBefore, _focusAfter;
		IInputElement _focusSite;

		/// <summary>
		/// Identifies the <see cref="HasRenderDataTemplate"/> cached dependency property.
		/// </summary>
		public static readonly DependencyProperty HasRenderDataTemplateProperty;
		private static readonly DependencyPropertyKey HasRenderDataTemplatePropertyKey;

		/// <summary>
		/// Identifies the <see cref="RenderDataTemplate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RenderDataTemplateProperty;

		/// <summary>
		/// Identifies the <see cref="HasEditDataTemplate"/> cached dependency property.
		/// </summary>
		public static readonly DependencyProperty HasEditDataTemplateProperty;
		private static readonly DependencyPropertyKey HasEditDataTemplatePropertyKey;

		/// <summary>
		/// Identifies the <see cref="EditDataTemplate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty EditDataTemplateProperty;

		/// <summary>
		/// Identifies the Editor attached dependency property.
		/// </summary>
		public static readonly DependencyProperty EditorProperty;
		private static readonly DependencyPropertyKey EditorPropertyKey;

		#endregion // Members

		#region Constructor

		/// <summary>
		/// The Has* flags are read-only keys set only from the template change callbacks, so
		/// callers cannot set them out of step with the templates.
		/// </summary>
		static ControlHostEditor()
		{
			// Properties
			HasRenderDataTemplatePropertyKey = DependencyProperty.RegisterReadOnly("HasRenderDataTemplate", typeof(bool), typeof(ControlHostEditor), new FrameworkPropertyMetadata(KnownBoxes.FalseBox));
			HasRenderDataTemplateProperty = HasRenderDataTemplatePropertyKey.DependencyProperty;

			RenderDataTemplateProperty = DependencyProperty.Register("RenderDataTemplate", typeof(DataTemplate), typeof(ControlHostEditor), new FrameworkPropertyMetadata((DataTemplate)null, OnRenderDataTemplateChanged));

			HasEditDataTemplatePropertyKey = DependencyProperty.RegisterReadOnly("HasEditDataTemplate", typeof(bool), typeof(ControlHostEditor), new FrameworkPropertyMetadata(KnownBoxes.FalseBox));
			HasEditDataTemplateProperty = HasEditDataTemplatePropertyKey.DependencyProperty;

			EditDataTemplateProperty = DependencyProperty.Register("EditDataTemplate", typeof(DataTemplate), typeof(ControlHostEditor), new FrameworkPropertyMetadata((DataTemplate)null, OnEditDataTemplateChanged));

			// Inherits together with OverridesInheritanceBehavior lets descendants of the hosted
			// content, including ones in templates or popups, resolve the owning editor through
			// GetEditor.
			EditorPropertyKey = DependencyProperty.RegisterAttachedReadOnly("Editor", typeof(ControlHostEditor), typeof(ControlHostEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.OverridesInheritanceBehavior));
			EditorProperty = EditorPropertyKey.DependencyProperty;


			DefaultStyleKeyProperty.OverrideMetadata(typeof(ControlHostEditor), new FrameworkPropertyMetadata(typeof(ControlHostEditor)));

			HorizontalContentAlignmentProperty.OverrideMetadata(typeof(ControlHostEditor), new FrameworkPropertyMetadata(Infragistics.KnownBoxes.HorizontalAlignmentStretchBox));
			VerticalContentAlignmentProperty.OverrideMetadata(typeof(ControlHostEditor), new FrameworkPropertyMetadata(Infragistics.KnownBoxes.VerticalAlignmentStretchBox));

			// The value type is object because this editor accepts any type, matching CanEditType
			// and CanRenderType.
			ValueTypeProperty.OverrideMetadata(typeof(ControlHostEditor), new FrameworkPropertyMetadata(typeof(object)));
		}

		/// <summary>
		/// Initializes a new <see cref="ControlHostEditor"/>
		/// </summary>
		public ControlHostEditor()
		{
			// Each instance sets itself as the inherited Editor value so content inside it can
			// find it.
			SetValue(EditorPropertyKey, this);
		}

		#endregion //Constructor

		#region Base Class Overrides

		#region CanEditOrRender

		/// <summary>
		/// Override which indicates if this type of editor is able to edit a particular type.
		/// </summary>
		/// <param name="type">Type being checked.</param>
		/// <returns>Returns true if the type can be edited by this editor.</returns>
		public override bool CanEditType(Type type)
		{
			return true;
		}

		/// <summary>
		/// Indicates if this editor can render a value of the specified type. 
		/// </summary>
		public override bool CanRenderType(Type type)
		{
			return true;
		}

		#endregion //CanEditOrRender

        #region OnApplyTemplate

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _focusBefore = this.GetTemplateChild("PART_FocusBefore") as FrameworkElement;
            _focusAfter = this.GetTemplateChild("PART_FocusAfter") as FrameworkElement;
            // The focus parts stay visible only when the editor is embedded in a grid cell, where
            // they catch Tab focus at the edges.
            if (!this.IsEmbedded)
            {
                // disable these in normal situations so focus can easily move away from the control.
                if (null != _focusBefore)
                    _focusBefore.Visibility = Visibility.Collapsed;
                if (null != _focusAfter)
                    _focusAfter.Visibility = Visibility.Collapsed;
            }
        }

        #endregion //OnApplyTemplate

		#region  OnFocusSiteChanged
		/// <summary> 
		///  Called when the FocusSite property changes.
		/// </summary> 
		protected override void OnFocusSiteChanged()
		{
			base.OnFocusSiteChanged();

			// unhook this first
			if (null != _focusSite)
			{
				// The handler is detached from the old site before rebinding, so a focus site that
				// changes more than once is never left with a duplicate or stale handler.
				_focusSite.GotKeyboardFocus -= new KeyboardFocusChangedEventHandler(this.OnFocusSiteGotKeyboardFocus);
			}

			_focusSite = base.FocusSite as IInputElement;

			// hook GotKeyboardFocus to determine when somebody tabs onto this editor.
			if (null != _focusSite)
			{
				_focusSite.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(this.OnFocusSiteGotKeyboardFocus);
			}

		}
		#endregion  //OnFocusSiteChanged

        #region OnKeyDown

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Tab && this.IsEmbedded)
            {
                bool forward;

                // Only plain Tab and Shift+Tab are handled; any other modifier leaves the key to
                // the base editor.
                if (Keyboard.Modifiers == ModifierKeys.None)
                    forward = true;
                else if (Keyboard.Modifiers == ModifierKeys.Shift)
                    forward = false;
                else
                    return;

                IInputElement focused = Keyboard.FocusedElement;

                if (MoveFocus(focused, forward))
                {
                    // The key is handled only when focus really moved to an inner element; landing
                    // on a focus part or not moving lets the grid take Tab and leave the cell.
                    if (focused != Keyboard.FocusedElement && _focusBefore != Keyboard.FocusedElement && _focusAfter != Keyboard.FocusedElement)
                    {
                        e.Handled = true;
                    }
                }
            }

            base.OnKeyDown(e);
        }
        #endregion //OnKeyDown

        #region OnPreviewKeyDown

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Return always commits and ends edit mode here in preview, so the hosted content
            // never receives it while the editor is in edit mode in a grid.
            if (e.Key == Key.Return && this.IsEmbedded && this.IsInEditMode)
            {
                // since we preview the return, if the grid or an editor in this case cancels it, 
                // than we shouldn't do anything in response to the key like end editing mode or 
                // handle it which effectively eats it. but then this editor serves no purpose but
                // an edit mode indicator so let's try to end editing with a commit

                this.EndEditMode(true, false);
                e.Handled = true;
            }

            base.OnPreviewKeyDown(e);
        }
        #endregion // OnPreviewKeyDown
		#endregion //Base Class Overrides

		#region Editor

		#region HasRenderDataTemplate Property

		/// <summary>
		/// Returns a boolean indicating if the RenderDataTemplate was set.
		/// </summary>
		[Description("Returns a boolean indicating if the RenderDataTemplate was set.")]
		[Category("Behavior")]
		[Bindable(true), ReadOnly(true)]
		public bool HasRenderDataTemplate
		{
			get { return (bool)this.GetValue(HasRenderDataTemplateProperty); }
		}

		private static void OnRenderDataTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Clearing the template sets UnsetValue rather than false, so the flag goes back to
			// its default of false.
			d.SetValue(HasRenderDataTemplatePropertyKey, e.NewValue != null ? KnownBoxes.TrueBox : DependencyProperty.UnsetValue);
		}
		#endregion //HasRenderDataTemplate
		
		#region RenderDataTemplate Property

		/// <summary>
		/// Returns or sets the template used to provide the template when in edit mode
		/// </summary>
		[Description("Returns or sets the template used to provide the template when in edit mode")]
		[Category("Behavior")]
		[Bindable(true)]
		public DataTemplate RenderDataTemplate
		{
			get { return (DataTemplate)this.GetValue(RenderDataTemplateProperty); }
			set { this.SetValue(RenderDataTemplateProperty, value); }
		}

		#endregion //RenderDataTemplate

		#region HasEditDataTemplate Property

		/// <summary>
		/// Returns a boolean indicating if the EditDataTemplate was set.
		/// </summary>
		[Description("Returns a boolean indicating if the EditDataTemplate was set.")]
		[Category("Behavior")]
		[Bindable(true), ReadOnly(true)]
		public bool HasEditDataTemplate
		{
			get { return (bool)this.GetValue(HasEditDataTemplateProperty); }
		}

		private static void OnEditDataTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			d.SetValue(HasEditDataTemplatePropertyKey, e.NewValue != null ? KnownBoxes.TrueBox : DependencyProperty.UnsetValue);
		}
		#endregion //HasEditDataTemplate

		#region EditDataTemplate Property

		/// <summary>
		/// Returns or sets the template used to provide the template when in edit mode
		/// </summary>
		[Description("Returns or sets the template used to provide the template when in edit mode")]
		[Category("Behavior")]
		[Bindable(true)]
		public DataTemplate EditDataTemplate
		{
			get { return (DataTemplate)this.GetValue(EditDataTemplateProperty); }
			set { this.SetValue(EditDataTemplateProperty, value); }
		}

		#endregion //EditDataTemplate

		#region GetEditor

		/// <summary>
		/// Returns the <see cref="ControlHostEditor"/> instance associated with the specified object. 
		/// </summary>
		/// <param name="d"><see cref="DependencyObject"/> from which to retrieve the value</param>
		/// <returns><see cref="ControlHostEditor"/> associated with the specified object or null.</returns>
		public static ControlHostEditor GetEditor(DependencyObject d)
		{
			return (ControlHostEditor)d.GetValue(EditorProperty);
		}
		#endregion //GetEditor

		#endregion //Editor

		#region Private Methods

		#region MoveFocus

		/// <summary>
		/// Moves the focus either to the next/previous element
		/// </summary>
		/// <param name="src">The element from which focus is moving</param>
		/// <param name="next">True to move the focus forward, false to move it to the previous element. </param>
		/// <returns>true if the focus was moved</returns>
		private static bool MoveFocus(IInputElement src, bool next)
		{
			return MoveFocus(src, next ? FocusNavigationDirection.Next : FocusNavigationDirection.Previous);
		}

		/// <summary>
		/// Moves the focus to the next/previous element
		/// </summary>
		/// <param name="src">The element from which focus is moving</param>
		/// <param name="direction">The focus direction</param>
		/// <returns>true if the focus was moved</returns>
		private static bool MoveFocus(IInputElement src, FocusNavigationDirection direction)
		{
			// Only FrameworkElement and FrameworkContentElement can move focus; any other
			// IInputElement returns false.
			var fe = src as FrameworkElement;
			TraversalRequest tRequest = new TraversalRequest(direction);

			if (fe != null)
				return fe.MoveFocus(tRequest);

			var fce = src as FrameworkContentElement;
			return fce != null && fce.MoveFocus(tRequest);
		}
		#endregion //MoveFocus

		#region OnFocusSiteGotKeyboardFocus
		private void OnFocusSiteGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// if the focus site gets the focus via the keyboard when the focus previously wasnt on the editor then move the focus.
			if (e.NewFocus == _focusSite)
			{
				// Shift key down complicates -- Keyboard.Modifiers does not work because the focus moving is happening inside of the Keyboard.IsKeyDown method for Shift.
				var direction = (Keyboard.IsKeyDown(Key.Tab) && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))) ? FocusNavigationDirection.Last : FocusNavigationDirection.First;

				MoveFocus(_focusSite, direction);
			}
		}
		#endregion //OnFocusSiteGotKeyboardFocus

		#endregion // Private Methods
	}
}
