/*
 * A toggle button that opens a context menu just below itself when clicked, with IsChecked bound
 * to the menu's IsOpen so the button shows pressed only while the menu is open. The menu is either
 * assigned through DropDown or created once the control has been initialized; the AddMenuItem
 * overloads and the GraphAdd setter then append items to it. An optional UpdateDynamicMenuCallback
 * is called before each opening and on key presses inside the open menu. The key and close
 * handlers that drive it are attached at each click and detached again when the menu closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PRIVARA.Common.Interfaces;
using PRIVARA.Core;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
	public class DropDownButton : ToggleButton, IDropDownButton
	{
		#region Dependecy Properties

		public static readonly DependencyProperty DropDownProperty =
			DependencyProperty.Register("DropDown", typeof(ContextMenu), typeof(DropDownButton), new UIPropertyMetadata(null));

		public ContextMenu DropDown
		{
			// Reads DropDownProperty only while the backing field is null; once the field holds a
			// menu, that menu is returned without reading the property again.
			get { return _dropDown ?? (_dropDown = (ContextMenu)GetValue(DropDownProperty)); }
			set
			{
				// Field and dependency property are written together so the cached value and the
				// property stay in step.
				_dropDown = value;
				SetValue(DropDownProperty, value);
			}
		}


		public static DependencyProperty GraphAddProperty =
			DependencyProperty.Register("GraphAdd", typeof(bool), typeof(DropDownButton),
				new UIPropertyMetadata(false, OnGraphAddChanged));

		private ContextMenu _dropDown;

		public bool GraphAdd
		{
			get
			{
				return (bool)GetValue(GraphAddProperty);
			}
			set
			{
				SetValue(GraphAddProperty, (value));
				// A true value fills an empty menu with two command items from the shared graphs
				// view model. The Count < 1 check stops repeated true assignments from adding
				// duplicates, and a false value leaves the menu as it is.
				if (value)
				{
					if (DropDown == null)
					{
						DropDown = new ContextMenu();
					}
					if (DropDown.Items.Count < 1)
					{
						DropDown.Items.Add(new MenuItem
						{
							Header = "Rate Time",
							Command = SearchableGraphsViewModel.Instance.NewRTCmd,
						});

						DropDown.Items.Add(new MenuItem
						{
							Header = "Rate CUM",
							Command = SearchableGraphsViewModel.Instance.NewRCCmd,
						});
					}
				}

			}
		}

		public static DependencyProperty OverrideBackgroundProperty =
			DependencyProperty.Register("OverrideBackground", typeof(bool), typeof(DropDownButton),
				new UIPropertyMetadata(false));

		public bool OverrideBackground
		{
			get
			{ return (bool)GetValue(OverrideBackgroundProperty); }
			set
			{
				SetValue(OverrideBackgroundProperty, value);
			}
		}

		/// <summary>
		/// Any change to GraphAddProperty, such as one from XAML or a binding, is routed through
		/// the CLR setter with true, whatever the new value, so the menu gets populated.
		/// </summary>
		private static void OnGraphAddChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((DropDownButton)d).GraphAdd = true;
		}
		#endregion
		#region Constructor



		/// <summary>
		/// Menu setup waits for Initialized so that DropDown and OverrideBackground values supplied
		/// in markup are already set when it runs.
		/// </summary>
		public DropDownButton()
		{
			Initialized += OnInitialized;
		}

		public static readonly DependencyProperty UpdateDynamicMenuCallbackProperty = DependencyProperty.Register(
		  nameof(UpdateDynamicMenuCallback), typeof(Action<CommandMenuCallbackCode>), typeof(DropDownButton), new PropertyMetadata(null));

		public Action<CommandMenuCallbackCode> UpdateDynamicMenuCallback
		{
			get { return (Action<CommandMenuCallbackCode>)GetValue(UpdateDynamicMenuCallbackProperty); }
			set { SetValue(UpdateDynamicMenuCallbackProperty, value); }
		}

		/// <summary>
		/// Creates a menu only if none was supplied. The background is set as a resource reference,
		/// so it follows later changes to that resource. IsChecked is then bound through this
		/// control's own DropDown property to the menu's IsOpen.
		/// </summary>
		private void OnInitialized(object sender, EventArgs e)
		{
			if (DropDown == null)
			{
				this.DropDown = new ContextMenu();
				this.DropDown.SetValue(AutomationProperties.AutomationIdProperty, "DropDownContextMenu");
			}
			if (!OverrideBackground)
			{
				this.DropDown.SetResourceReference(BackgroundProperty, "MainTreeCategoryBackgroundBrush");
			}
			var b = new System.Windows.Data.Binding("DropDown.IsOpen") { Source = this };
			SetBinding(IsCheckedProperty, b);
		}
		#endregion
		#region Dispose

		/// <summary>
		/// Undoes the constructor's subscription and the IsChecked binding, then drops the menu,
		/// content and data context.
		/// </summary>
		public void Dispose()
		{
			Initialized -= OnInitialized;
			System.Windows.Data.BindingOperations.ClearBinding(this, IsCheckedProperty);
			DropDown = null;
			Content = null;
			DataContext = null;
		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Base OnClick is not called, so the toggle step is skipped and IsChecked changes only
		/// through the binding to IsOpen.
		/// </summary>
		protected override void OnClick()
		{
			if (DropDown == null) { return; }
			// The callback runs before the menu opens, so it can rebuild the items first. Handlers
			// are attached on every click and removed in OnDropDownClosed, so they do not
			// accumulate across openings.
			if (UpdateDynamicMenuCallback != null)
			{
				UpdateDynamicMenuCallback(CommandMenuCallbackCode.DropDownOpening);
				DropDown.PreviewKeyDown += OnDropDownPreviewKeyDown;
				DropDown.PreviewKeyUp += OnDropDownPreviewKeyUp;
				DropDown.Closed += OnDropDownClosed;
			}
			DropDown.PlacementTarget = this;
			DropDown.Placement = PlacementMode.Bottom;
			DropDown.IsOpen = true;
		}

		/// <summary>
		/// Detaches the three handlers attached in OnClick from the menu that raised Closed.
		/// </summary>
		private void OnDropDownClosed(object sender, RoutedEventArgs e)
		{
			var contextMenu = sender as ContextMenu;
			if (contextMenu == null) { return; }

			contextMenu.PreviewKeyDown -= OnDropDownPreviewKeyDown;
			contextMenu.PreviewKeyUp -= OnDropDownPreviewKeyUp;
			contextMenu.Closed -= OnDropDownClosed;
		}

		private void OnDropDownPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (UpdateDynamicMenuCallback != null) { UpdateDynamicMenuCallback(CommandMenuCallbackCode.KeyDown); }
		}

		private void OnDropDownPreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (UpdateDynamicMenuCallback != null) { UpdateDynamicMenuCallback(CommandMenuCallbackCode.KeyUp); }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Every AddMenuItem overload needs DropDown to be non-null, which holds after
		/// initialization or once a menu has been assigned.
		/// </summary>
		public void AddMenuItem(string header, RoutedEventHandler clickEvent)
		{
			var menuItem = new MenuItem { Header = header };
			menuItem.Click += clickEvent;

			DropDown.Items.Add(menuItem);
		}

		public void AddMenuItem(string header, DelegateCommand buttonCommand)
		{
			var menuItem = new MenuItem { Header = header, Command = buttonCommand };

			DropDown.Items.Add(menuItem);
		}
		public void AddMenuItem(string header, DelegateCommand<object> buttonCommand, object commandParameter)
		{
			var menuItem = new MenuItem { Header = header, Command = buttonCommand, CommandParameter = commandParameter };

			DropDown.Items.Add(menuItem);
		}
		public void AddMenuItem(MenuItem menuItem)
		{
			DropDown.Items.Add(menuItem);
		}
		#endregion
	}
}
