using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using PRIVARA.Core;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// The busy overlay: each owner (a window or a view model) starts and stops its own loading;
    /// the overlay shows while any owner is loading, with the message given last.
    /// </summary>
    public class LoadingViewModel : NotifyPropertyChangedBase
    {
        private readonly Dictionary<object, Action> _owners = new Dictionary<object, Action>();
        private string _message;

        public static LoadingViewModel Instance { get; } = new LoadingViewModel();

        public string ApplicationName { get; set; }

        public bool Loading => _owners.Count > 0;

        public string Message
        {
            get { return _message; }
            private set
            {
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        /// <summary>
        /// onEnded runs when this owner's loading is stopped.
        /// </summary>
        public void StartLoading(object owner, string message = null, Action onEnded = null)
        {
            _owners[owner ?? this] = onEnded;
            Message = message;
            OnPropertyChanged(nameof(Loading));
        }

        /// <summary>
        /// Stops the owner's loading, after delay milliseconds when one is given.
        /// </summary>
        public void StopLoading(object owner, string message = null, int delay = 0)
        {
            if (delay > 0)
            {
                var dispatcher = Application.Current?.Dispatcher;
                Task.Delay(delay).ContinueWith(t =>
                {
                    if (dispatcher != null) dispatcher.BeginInvoke(new Action(() => StopLoading(owner, message)));
                    else StopLoading(owner, message);
                });
                return;
            }

            Action onEnded;
            if (!_owners.TryGetValue(owner ?? this, out onEnded)) return;
            _owners.Remove(owner ?? this);
            if (message != null) Message = message;
            OnPropertyChanged(nameof(Loading));
            onEnded?.Invoke();
        }
    }
}
