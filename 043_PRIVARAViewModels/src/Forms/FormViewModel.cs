/*
 * Holds a form's display settings (label, resizing, moving, docking, close permission, default and
 * minimum size) and runs its close sequence through two optional delegates.
 * SendClosingNotification asks ClosingCallback whether closing may go ahead.
 * SendClosedNotification marks the form closed and calls ClosedCallback with a null result.
 * HasClosed links the two: once set, further closed notifications do nothing and closing requests
 * return false.
 */
using System;
using System.Collections.Generic;
using PRIVARA.ViewModels.Flyout;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.ViewModels.Forms
{
	public class FormViewModel : PhdBaseViewModel, IFormViewModel
    {
        public FormViewModel()
        {
	        Label = String.Empty;
			CanResize = false;
			CanMove = false;
	        IsDocked = false;
			AllowClose = true;
			DefaultHeight = Double.NaN;
			DefaultWidth = Double.NaN;
			MinimumHeight = 100;
	        MinimumWidth = 160;
        }

	    public string Label { get; set; }

	    public bool CanResize { get; set; }

	    public bool CanMove { get; set; }

	    public bool IsDocked { get; set; }

	    public bool AllowClose { get; set; }
		
	    public double DefaultHeight { get; set; }

		public double DefaultWidth { get; set; }

		public double MinimumHeight { get; set; }

		public double MinimumWidth { get; set; }

	    public bool HasClosed { get; set; }

	    public IEnumerable<IActionCommand> Commands { get; set; }

	    public Action<object> ClosedCallback { get; set; }

	    public Func<bool> ClosingCallback { get; set; }

	    protected void NotifyClosedCallback( object result )
	    {
		    if (ClosedCallback != null)
		    {
				ClosedCallback.Invoke(result);
		    }
	    }

	    protected bool NotifyClosingCallback()
	    {
			// Returns true when no closing callback is set, so callers get true by default.
			return ClosingCallback == null || ClosingCallback.Invoke();
	    }

	    public void SendClosedNotification()
	    {
		    // Setting HasClosed before invoking the callback makes ClosedCallback run at most
		    // once, even if the callback itself triggers another closed notification.
		    if (HasClosed) return;
			HasClosed = true;
		    NotifyClosedCallback(null);
	    }

	    public bool SendClosingNotification()
	    {
		    // After the form has closed, this returns false without calling ClosingCallback;
		    // before that, the callback's answer is returned, or true if none is set.
		    return !HasClosed && NotifyClosingCallback();
	    }
    }
}
