using System;
using PRIVARA.Core;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Row of the conventions grid. An edit is offered to the owner's change callback, which may
    /// refuse it (false).
    /// </summary>
    public class ConventionBaseItem : PhdBaseViewModel
    {
        private readonly Func<ConventionBaseItem, bool> _onChange;

        protected ConventionBaseItem(Func<ConventionBaseItem, bool> onChange)
        {
            _onChange = onChange;
        }

        protected bool NotifyChange()
        {
            return _onChange == null || _onChange(this);
        }
    }
}
