/*
 * Attaches keyboard command bindings for graphics hotkeys to a UI element, or to its enclosing
 * Window. A handler for each key comes from GraphicsHotKeyHandlerFactory, which creates one only
 * for CtrlA. Each binding is created once and kept in hotKeyList, and later calls reuse the kept
 * binding for other elements. RemoveHotKey detaches the kept binding from an element but leaves it
 * in the cache.
 */
using System;
using System.Collections.Generic;
using System.Windows;


namespace PRIVARA.Graphics
{
	public class GraphicsHotkeysCls
	{
		#region properties
		/// <summary>
		/// Cache of created bindings, with at most one entry per key, shared across every element
		/// this instance has bound.
		/// </summary>
		List<GraphicsHotKeyStruct> hotKeyList = new List<GraphicsHotKeyStruct>();
		#endregion

		#region interface functions
		public bool AddAllHotKeys(UIElement uiElement, bool onParent)
		{
			bool worked = true;
			if (onParent)
				uiElement = FindParentWindow(uiElement);
			if (uiElement == null)
				return false;
			// Every enum value is tried even after a failure; the result is false if any key has
			// no handler.
			GraphicsHotKeyEnum[] hotEnums = (GraphicsHotKeyEnum[])Enum.GetValues(typeof(GraphicsHotKeyEnum));
			for(int i=0; i< hotEnums.Length; i++)
			{
				if (!AddHotKey(hotEnums[i], uiElement, false))
					worked = false;
			}
			return worked;
		}

		public bool AddHotKey(GraphicsHotKeyEnum hotKeyEnum, UIElement uiElement, bool onParent)
		{
			if (onParent)
				uiElement = FindParentWindow(uiElement);
			if (uiElement == null)
				return false;
			// A binding created earlier is reused rather than built again.
			for(int i=0; i< hotKeyList.Count; i++)
			{
				if (hotKeyList[i].hotKeyEnum == hotKeyEnum)
				{
					uiElement.CommandBindings.Add(hotKeyList[i].commandBinding);
					return true;
				}
			}
			GraphicsHotKeyStruct ghks = new GraphicsHotKeyStruct();
			ghks.hotKeyEnum = hotKeyEnum;
			ghks.IGraphicsHotKeyIface = GraphicsHotKeyHandlerFactory(hotKeyEnum);
			if (ghks.IGraphicsHotKeyIface == null)
				return false;
			ghks.IGraphicsHotKeyIface.CreateBinding(out ghks.commandBinding);
			hotKeyList.Add(ghks);
			uiElement.CommandBindings.Add(ghks.commandBinding);
			return true;
		}

		public void RemoveHotKey(GraphicsHotKeyEnum hotKeyEnum, UIElement uiElement, bool onParent)
		{
			if (onParent)
				uiElement = FindParentWindow(uiElement);
			if (uiElement == null)
				return;
			for(int i = 0; i< hotKeyList.Count; i++)
			{
				if (hotKeyList[i].hotKeyEnum == hotKeyEnum)
				{
					uiElement.CommandBindings.Remove(hotKeyList[i].commandBinding);
					return;
				}
			}
		}
		#endregion interface functions

		#region privates
		private IGraphicsHotKey GraphicsHotKeyHandlerFactory(GraphicsHotKeyEnum hotKeyEnum)
		{
			if (hotKeyEnum == GraphicsHotKeyEnum.CtrlA)
				return new GraphicsHotKey_CtrlA();
			return null;
		}

		/// <summary>
		/// Walks up the logical tree until it reaches a Window. Returns null when the top is
		/// reached without one, or when the cast fails because a parent is not a UIElement.
		/// </summary>
		private UIElement FindParentWindow(UIElement uiElement)
		{
			if (uiElement == null)
				return null;
			try
			{
				while(true)
				{
					if (uiElement is Window)
						return uiElement;
					DependencyObject parentObj = System.Windows.LogicalTreeHelper.GetParent(uiElement);
					if (parentObj == null)
						return null;
					uiElement = (UIElement)parentObj;
				}
			}
			catch { return null; }
		}
		#endregion privates
	}
}
