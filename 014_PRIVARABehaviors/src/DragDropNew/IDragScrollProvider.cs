using Infragistics.DragDrop;
using System;

namespace PRIVARA.Behaviors.DragDropNew
{

	#region ScrollDirection Enum

	/// <summary>
	/// Enum designating the direction to scroll
	/// </summary>
	public enum ScrollDirection
	{
		/// <summary>
		/// Scroll up one line.
		/// </summary>
		Up,

		/// <summary>
		/// Scroll down one line.
		/// </summary>
		Down,

		/// <summary>
		/// Scroll across to the left one line.
		/// </summary>
		Left,

		/// <summary>
		/// Scroll across to the right one line.
		/// </summary>
		Right
	}
	#endregion //ScrollDirection


	/// <summary>
	/// Interface defining required resources for support / interaction with DragScrollDecorations.
	/// </summary>
	public interface IDragScrollProvider : IDisposable
	{
		#region Properties

		#region IsScrolling

		/// <summary>
		/// Property used to return if scrolling is currently in progress.
		/// </summary>
		bool IsScrolling { get; }
		#endregion //IsScrolling
		#endregion //Properties

		#region Methods

		#region Equals
		/// <summary>
		/// Test equality against object.
		/// </summary>
		/// <param name="obj">Object to be tested against.</param>
		/// <returns>Boolean value indicating whether objects are equal.</returns>
		bool Equals(object obj);

		#endregion //Equals

		#region Update

		/// <summary>
		/// Utilized to update the DragScroll behavior based upon the position of the drag cursor during dragging operations.
		/// </summary>
		/// <param name="e">A <see cref="DragDropMoveEventArgs"/> instance.</param>
		void Update(DragDropMoveEventArgs e);
		#endregion //Update

		#region Cancel

		/// <summary>
		/// Utilized to cancel the DragScroll behavior.
		/// </summary>
		void Cancel();
		#endregion //Cancel
		#endregion //Methods
	}
}
