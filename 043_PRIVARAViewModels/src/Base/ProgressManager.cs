/*
 * Keeps a shared, bindable list of progress entries. StartTask adds an entry and returns its id,
 * and the other methods use that id to change its label, value, total or cancel option. EndTask
 * removes one entry and RemoveReports removes all of them. Each lookup is a linear search of Tasks
 * by id, and an id that is not there makes the setters do nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Core;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One entry of the progress panel.
    /// </summary>
    public class ProgressTaskItem : NotifyPropertyChangedBase
    {
        private string _label;
        private double _value;
        private double _total;
        private bool _isIndeterminate;
        private bool _canCancel;

        /// <summary>
        /// Fixed when the entry is built; StartTask hands it back as the handle for every later
        /// call.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();

        /// <summary>
        /// Title, Description and CancelCommand raise no PropertyChanged, unlike the properties
        /// below; StartTask sets them once when it creates the entry.
        /// </summary>
        public string Title { get; set; }

        public string Description { get; set; }

        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// These setters notify on every assignment, even when the value is unchanged.
        /// </summary>
        public string Label
        {
            get { return _label; }
            set { _label = value; OnPropertyChanged(nameof(Label)); }
        }

        public double Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged(nameof(Value)); }
        }

        public double Total
        {
            get { return _total; }
            set { _total = value; OnPropertyChanged(nameof(Total)); }
        }

        public bool IsIndeterminate
        {
            get { return _isIndeterminate; }
            set { _isIndeterminate = value; OnPropertyChanged(nameof(IsIndeterminate)); }
        }

        public bool CanCancel
        {
            get { return _canCancel; }
            set { _canCancel = value; OnPropertyChanged(nameof(CanCancel)); }
        }

        /// <summary>
        /// A total of zero or less never completes. With Total 0 and Value 5 this is false; with
        /// Total 10 and Value 10 or more it is true.
        /// </summary>
        public bool Completed => Total > 0 && Value >= Total;
    }

    /// <summary>
    /// The entries of the progress panel, which binds to Tasks; each running job updates its own
    /// entry through the id StartTask gave it.
    /// </summary>
    public static class ProgressManager
    {
        public static ObservableCollection<ProgressTaskItem> Tasks { get; } = new ObservableCollection<ProgressTaskItem>();

        private static ProgressTaskItem Find(Guid id)
        {
            return Tasks.FirstOrDefault(task => task.Id == id);
        }

        /// <summary>
        /// A total of zero leaves the entry incomplete until ProgressTask supplies one.
        /// </summary>
        public static Guid StartTask(string title, string description, double total, ICommand cancelCommand, bool canCancel)
        {
            var task = new ProgressTaskItem { Title = title, Description = description, Total = total, CancelCommand = cancelCommand, CanCancel = canCancel };
            Tasks.Add(task);
            return task.Id;
        }

        public static void UpdateProgressLabel(Guid id, string label)
        {
            var task = Find(id);
            if (task != null) task.Label = label;
        }

        /// <summary>
        /// Switches the bar between running without a value and showing the value; reset also
        /// sets the value back to zero.
        /// </summary>
        public static void ShowIndeterminateProgress(Guid id, bool isIndeterminate, bool reset = false)
        {
            var task = Find(id);
            if (task == null) return;
            task.IsIndeterminate = isIndeterminate;
            if (reset) task.Value = 0;
        }

        /// <summary>
        /// Sets the value, and the total when one is given; true when the entry is complete.
        /// </summary>
        public static bool ProgressTask(Guid id, double value, double? total = null)
        {
            var task = Find(id);
            if (task == null) return false;
            // The total is set before the value so that Completed is judged against the new total;
            // for example, value 5 with total 5 returns true.
            if (total.HasValue) task.Total = total.Value;
            task.Value = value;
            return task.Completed;
        }

        public static bool ProgressTaskIncrement(Guid id, double step)
        {
            var task = Find(id);
            // Adds step to the current value: value 3, step 2 and total 10 store 5 and return
            // false. An unknown id returns false.
            return task != null && ProgressTask(id, task.Value + step);
        }

        public static bool ProgressTaskCompleted(Guid id)
        {
            var task = Find(id);
            // An id that is no longer in Tasks, such as one already passed to EndTask, counts as
            // completed.
            return task == null || task.Completed;
        }

        public static void RemoveCancelButton(Guid id)
        {
            var task = Find(id);
            // Only turns off the cancel option; CancelCommand stays on the entry.
            if (task != null) task.CanCancel = false;
        }

        public static void EndTask(Guid id)
        {
            var task = Find(id);
            if (task != null) Tasks.Remove(task);
        }

        /// <summary>
        /// Removes every entry.
        /// </summary>
        public static void RemoveReports()
        {
            Tasks.Clear();
        }
    }
}
