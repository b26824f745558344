/*
 * Base view model that tracks a record's edit status, selection, edit and expansion flags, and
 * raises change notifications for them. A static loading counter, kept separately for each closed
 * generic type, forces every Dirty assignment to Clean while it is above zero, so records filled
 * during a load start unmodified. Callers must pair each increment with a decrement. Change events
 * that throw are logged rather than passed on. Dispose releases the per-instance local event
 * object.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Common;

using PRIVARA.EventManager;

namespace PRIVARA.ViewModels
{
    public partial class PhdBaseCl<t> : NotifyPropertyChangedBase, IComparable<t>, INotifyPropertyChanged, ISelectable, IDirty, IDropObject, IEditable, IDisposable
    {
        /// <summary>
        /// Tracks the record's persistence status; new instances start Clean.
        /// </summary>
        protected RecordStatus _dirty = RecordStatus.Clean;
        
        public PhdEventMgrCl EventMgr;
        public localEventCl LclEvent;

        protected bool _isSelection;
        protected bool _isEdit;
        protected bool _isExpanded;

        /// <summary>
        /// Static in a generic class, so each closed type such as PhdBaseCl&lt;A&gt; has its own
        /// counter.
        /// </summary>
        private static Int64 _loading;

        public PhdBaseCl()
        {
            // Every instance takes the shared manager from the static EventManager property, while
            // LclEvent is created per instance and released in Dispose.
            EventMgr = PhdEventMgrCl.EventManager;
            LclEvent = new localEventCl();
        }

        ~PhdBaseCl()
        {
            Dispose(false);
        }

        [System.ComponentModel.Bindable(true)]
        public int ProcessId => Process.GetCurrentProcess().Id;


        public bool IsDesignMode()
        {
            // Reads the default of the WPF design-mode property, which is true when running inside
            // a designer.
            return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
        }
        

        [System.ComponentModel.Bindable(true)]
        public virtual RecordStatus Dirty
        {
            get { return _dirty; }
            set 
            {
                // Outside loading, an Insert or Delete status is kept, so setting Update on an
                // Insert record leaves it Insert.
                if (Loading <= 0)
                {
                    if (_dirty != RecordStatus.Delete && _dirty != RecordStatus.Insert)
                    {
                        _dirty = value;
                    }
                    // A Delete record set to Insert or Clean becomes Clean; any other value leaves
                    // it Delete.
                    if (_dirty == RecordStatus.Delete)
                    {
                        if (value == RecordStatus.Insert || value == RecordStatus.Clean)
                        {
                            _dirty = RecordStatus.Clean;
                        }
                    }
                }
                else
                {
                    // During a load every assignment yields Clean, whatever value is passed.
                    _dirty = RecordStatus.Clean;
                }

                // Reset is the request to return the record to Clean, whatever its status.
                if (value == RecordStatus.Reset)
                {
                    _dirty = RecordStatus.Clean;
                }

                RaisePropertyChanged("Dirty");
            }
        }

        /// <summary>
        /// Uses Interlocked so loads on several threads can nest; returns the new count.
        /// </summary>
        public static Int64 IncrementLoading()
        {
            return Interlocked.Increment(ref _loading);
        }

        public static Int64 DecrementLoading()
        {
            Int64 less1 = Interlocked.Decrement(ref _loading);

            // On underflow the counter is reset to 0 before throwing, so later loads start from a
            // valid count.
            if (less1 < 0)
            {
                Interlocked.Exchange(ref _loading, 0);
                throw new Exception("PhdBaseCl.Loading was decremented below 0 in DecrementLoading. A Mismatch exists with IncrementLoading.");
            }

            return less1;
        }

        public static Int64 Loading => Interlocked.Read(ref _loading);

        public Int64 IncLoading()
        {
            return Interlocked.Increment(ref _loading);
        }

        public Int64 DecLoading()
        {
            // Same as DecrementLoading but silently resets underflow to 0 instead of throwing.
            Int64 less1 = Interlocked.Decrement(ref _loading);
            if (less1 < 0)
            {
                Interlocked.Exchange(ref _loading, 0);
            }

            return less1;
        }

        public Int64 IsLoading => Interlocked.Read(ref _loading);


        public bool IsEdit
        {
            get { return _isEdit; }
            set
            {
                _isEdit = value;
                RaisePropertyChanged("IsEdit");
            }
        }

        [System.ComponentModel.Bindable(true)]
        public virtual bool IsSelection
        {
            get { return _isSelection; }
            set
            {
                _isSelection = value;
                RaisePropertyChanged("IsSelection");
            }
        }

        [System.ComponentModel.Bindable(true)]
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }


        public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string propertyName)
        {
            // Copies the delegate so a handler removed on another thread between the check and the
            // call cannot null it.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                try
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
                catch (NullReferenceException)
                {
                    // Already Deleted
                }
                catch (Exception Ex)
                {
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "PhdBaseCl.RaisePropertyChanged", (new StackFrame(0, true)).GetFileLineNumber(), Ex.Message);
                }
            }
        }

        public virtual void BaseChanged()
        {
            // An empty property name tells WPF bindings that every property may have changed.
            RaisePropertyChanged("");
        }

        #region IDisposable Members

        public virtual void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool native)
        {
            // Runs from both Dispose and the finalizer, so LclEvent is disposed on either path.
            if (LclEvent != null)
            {
                LclEvent.Dispose();
            }
        }
        #endregion
    }
}
