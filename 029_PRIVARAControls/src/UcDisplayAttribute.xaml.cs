/*
 * Builds the display-attribute control and uses DialogLockBehavior to lock it according to the
 * current user's single-user state. The constructor first removes any lock already on the header
 * grid, body grid and both colour pickers. Unless the user is a power user and the database is in
 * single-user mode, it then attaches locks tied to CurrentUserClass.Instance.InSingleUser to those
 * four elements and to the control itself. The unload handler detaches all five.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.Controls
{
    public partial class UcDisplayAttribute
    {
        public UcDisplayAttribute()
        {
            InitializeComponent();
            
	        // Existing locks are cleared first, so the attach calls below start from elements with
	        // no lock behavior.
	        if (DialogLockBehavior.HasBehavior(HeaderGrid))
	        {
				DialogLockBehavior.DetachFromElement(HeaderGrid);
	        }

	        if (DialogLockBehavior.HasBehavior(BodyGrid))
	        {
				DialogLockBehavior.DetachFromElement(BodyGrid);
	        }

	        if (DialogLockBehavior.HasBehavior(ViewingColorPicker))
	        {
				DialogLockBehavior.DetachFromElement(ViewingColorPicker);
	        }

	        if (DialogLockBehavior.HasBehavior(PrintingColorPicker))
	        {
				DialogLockBehavior.DetachFromElement(PrintingColorPicker);
	        }

	        // The locks are skipped only when both conditions hold: the user is a power user and
	        // the database named by CurrentUser is in single-user mode.
	        if (!CurrentUserClass.Instance.IsPowerUser || !PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
	        {
		        DialogLockBehavior.AttachToElement(this, nameof(CurrentUserClass.Instance.InSingleUser), CurrentUserClass.Instance, true);
		        DialogLockBehavior.AttachToElement(BodyGrid, nameof(CurrentUserClass.Instance.InSingleUser), CurrentUserClass.Instance, true);
		        DialogLockBehavior.AttachToElement(HeaderGrid, nameof(CurrentUserClass.Instance.InSingleUser), CurrentUserClass.Instance, true);
				DialogLockBehavior.AttachToElement(ViewingColorPicker, nameof(CurrentUserClass.Instance.InSingleUser), CurrentUserClass.Instance, true);
				DialogLockBehavior.AttachToElement(PrintingColorPicker, nameof(CurrentUserClass.Instance.InSingleUser), CurrentUserClass.Instance, true);
		    }
        }

	    private void UcDisplayAttribute_OnUnloaded(object sender, RoutedEventArgs e)
	    {
		    // There is no HasBehavior check here, so the detach calls also run when the
		    // constructor attached nothing.
		    DialogLockBehavior.DetachFromElement(this);
		    DialogLockBehavior.DetachFromElement(HeaderGrid);
		    DialogLockBehavior.DetachFromElement(BodyGrid);
		    DialogLockBehavior.DetachFromElement(ViewingColorPicker);
		    DialogLockBehavior.DetachFromElement(PrintingColorPicker);
	    }
    }
}
