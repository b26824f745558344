using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using PRIVARA.Core;
using PRIVARA.EventManager;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Base of the view models: property notification, the pending-changes flag, the loading
    /// counter that keeps loads from marking anything changed, and the event managers.
    /// </summary>
    public abstract class PhdBaseViewModel : NotifyPropertyChangedBase, IDisposable
    {
        public const string IsDirtyPropertyName = nameof(IsDirty);

        private static long _loading;
        private bool _isDirty;

        public PhdEventMgrCl EventMgr;
        public localEventCl LclEvent;

        protected PhdBaseViewModel()
        {
            EventMgr = PhdEventMgrCl.EventManager;
            LclEvent = new localEventCl();
        }

        /// <summary>
        /// Name of the screen; events of the view model are named after it.
        /// </summary>
        public string ViewModelName { get; set; } = string.Empty;

        public virtual bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (_isDirty == value) return;
                _isDirty = value;
                OnPropertyChanged(nameof(IsDirty));
            }
        }

        private PRIVARA.Common.RecordStatus _dirty = PRIVARA.Common.RecordStatus.Clean;

        /// <summary>
        /// Record state of the screen as a whole; any state but Clean makes it dirty.
        /// </summary>
        public PRIVARA.Common.RecordStatus Dirty
        {
            get { return _dirty; }
            set
            {
                _dirty = value;
                IsDirty = value != PRIVARA.Common.RecordStatus.Clean;
            }
        }

        protected virtual void SetDirty()
        {
            IsDirty = true;
        }

        public virtual void ClearDirty()
        {
            IsDirty = false;
        }

        /// <summary>
        /// Above zero while any view model is loading.
        /// </summary>
        public static long Loading => Interlocked.Read(ref _loading);

        /// <summary>
        /// The loading depth, as IDirty records report it.
        /// </summary>
        public long IsLoading => Loading;

        public static long IncrementLoading()
        {
            return Interlocked.Increment(ref _loading);
        }

        /// <summary>
        /// Never leaves the counter below zero.
        /// </summary>
        public static long DecrementLoading()
        {
            long less1 = Interlocked.Decrement(ref _loading);
            if (less1 < 0) Interlocked.Exchange(ref _loading, 0);
            return less1;
        }

        public long IncLoading() => IncrementLoading();

        public long DecLoading() => DecrementLoading();

        /// <summary>
        /// The dispatcher of the application's UI thread.
        /// </summary>
        protected Dispatcher Dispatcher => Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool native)
        {
            LclEvent?.Dispose();
        }
    }

    /// <summary>
    /// View model over a list of records of type t: WorkList is the bound list, WorkStruct the
    /// record object that loads and saves it.
    /// </summary>
    public abstract class PhdBaseViewModel<t> : PhdBaseViewModel where t : PhdBaseCl<t>
    {
        protected SortableObservableCollection<t> _workList = new SortableObservableCollection<t>();

        public SortableObservableCollection<t> WorkList
        {
            get { return _workList; }
            set
            {
                _workList = value;
                OnPropertyChanged(nameof(WorkList));
            }
        }

        public t WorkStruct { get; set; }

        /// <summary>
        /// Fills WorkList through the record object.
        /// </summary>
        public virtual void Load()
        {
            WorkStruct.LoadList(_workList);
        }

        /// <summary>
        /// Writes the pending records of WorkList through the record object.
        /// </summary>
        public virtual void Save()
        {
            WorkStruct.Save(_workList);
            IsDirty = false;
        }

        /// <summary>
        /// Applies the pending records of WorkList to the record object's list without writing.
        /// </summary>
        public virtual void Update()
        {
            WorkStruct.Update(_workList);
        }

        /// <summary>
        /// Rebuilds WorkList from the record object's list, dropping local edits.
        /// </summary>
        public virtual void Refresh()
        {
            WorkStruct.Refresh(_workList);
        }

        /// <summary>
        /// The record of WorkList equal to the given one; record types override this to match on
        /// their key.
        /// </summary>
        public virtual t this[t index]
        {
            get { return _workList.FirstOrDefault(w => Equals(w, index)); }
            set
            {
                int position = _workList.IndexOf(index);
                if (position >= 0) _workList[position] = value;
            }
        }

        /// <summary>
        /// The record of WorkList that the comparer finds equal to index; null when there is none.
        /// </summary>
        public virtual t this[t index, System.Collections.Generic.IComparer<t> comparer]
        {
            get { return _workList.FirstOrDefault(w => comparer.Compare(w, index) == 0); }
        }

        protected override void Dispose(bool native)
        {
            base.Dispose(native);
        }
    }
}
