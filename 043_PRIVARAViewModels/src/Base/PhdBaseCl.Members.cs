using PRIVARA.Common;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// The list operations of a record object; each record type overrides those it has.
    /// </summary>
    public partial class PhdBaseCl<t>
    {
        /// <summary>
        /// Notifications of the base class's property store go to this class's event.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            RaisePropertyChanged(propertyName);
        }

        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Raises PropertyChanged for the property now, from outside the record.
        /// </summary>
        public void RaisePropertyChangedEventImmediately(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        public virtual int CompareTo(t other)
        {
            return 0;
        }

        public virtual void LoadList(SortableObservableCollection<t> pList)
        {
        }

        public virtual void Save(SortableObservableCollection<t> pList)
        {
        }

        public virtual void Save()
        {
        }

        public virtual void Update(SortableObservableCollection<t> pList)
        {
        }

        public virtual void Update()
        {
        }

        public virtual void Refresh(SortableObservableCollection<t> pList)
        {
        }

        public virtual void Refresh()
        {
        }

        public virtual void Load()
        {
        }
    }
}
