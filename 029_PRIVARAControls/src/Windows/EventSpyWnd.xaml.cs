/*
 * A window that lists events reported by the shared event spy. The spy singleton is both the data
 * context and the target of the window's callback. Each report is added to the spy's Fired
 * collection on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Controls.Windows
{
    /// <summary>
    /// Interaction logic for EventSpyWnd.xaml
    /// </summary>
    public partial class EventSpyWnd : Window
    {
        public EventSpyWnd()
        {
            DataContext = EventManager.EventSpyCl.Instance;
            EventManager.EventSpyCl.Instance.FireDelegate = new EventManager.EventSpyCl._fireDelegate(FireDelegate);
            InitializeComponent();
        }

        private void FireDelegate(string e, object s)
        {
            // Callbacks can arrive on any thread, so the add is queued on the grid's dispatcher at
            // Background priority. EventTime is therefore taken when the queued action runs, not
            // when the event fired.
            FiredGrid.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                PRIVARA.EventManager.EventSpyCl.Instance.Fired.Add(new EventManager.FiredEvent()
                {
                    EventTime = DateTime.Now,
                    EventName = e,
                    EventSender = s.ToString()
                });
            }));
        }

        /// <summary>
        /// Unhooks the callback when the window is finalized.
        /// </summary>
        ~EventSpyWnd()
        {
            EventManager.EventSpyCl.Instance.FireDelegate = null;
        }
    }
}
