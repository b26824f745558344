/*
 * Declares the settings a form host reads: label, minimum and default sizes, and resize, move,
 * close and dock flags. It also declares a closing handshake made of two callbacks and two
 * notification methods, where the closing step returns a bool. PropertyChanged reports changes to
 * these values.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace PRIVARA.ViewModels.Forms
{
	public interface IFormViewModel
	{
		string Label { get; set; }

        bool CanResize { get; set; }

		bool CanMove { get; set; }

		bool AllowClose { get; set; }

		bool IsDocked { get; set; }

		double DefaultHeight { get; set; }

		double DefaultWidth { get; set; }

		Action<Object> ClosedCallback { get; set; }

		Func<bool> ClosingCallback { get; set; }

		void SendClosedNotification();

		bool SendClosingNotification();

		event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Minimum height of the Form
		/// </summary>
		double MinimumHeight { get; set; }

		/// <summary>
		/// Minimum width of the Form
		/// </summary>
		double MinimumWidth { get; set; }

	}
}
