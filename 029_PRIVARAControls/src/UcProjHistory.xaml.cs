/*
 * Shows the current case's projection or history setting. The control binds to
 * CurrentCaseCl.Instance when it loads and exposes a dictionary mapping false to History and true
 * to Projection, built on first read. Outside design mode the constructor registers a Case_Changed
 * handler with a local event object, which Dispose releases.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.EventManager;

using PRIVARA.Converters;


namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcProjHistory.xaml
    /// </summary>
    public partial class UcProjHistory : FormBuilderClass
    {
        #region Fields
        /// <summary>
        /// Bool keys limit this to two entries at most.
        /// </summary>
        private IDictionary<bool, string> _projHistoryDict;
        private System.Func<object, PhdEventArgs<string>, bool> _onCaseChanging = null;
        private localEventCl _lclEvent = null;
        #endregion

        #region ctor
        public UcProjHistory()
        {
            InitializeComponent();

            // In design mode no event object is created, and Dispose handles the resulting null.
            if ((DesignerProperties.GetIsInDesignMode(this)))
            {
                return;
            }  
            _lclEvent = new localEventCl();
            _onCaseChanging = OnCaseChanging;
            _lclEvent.addEventItem("Case_Changed", _onCaseChanging);
        }
        #endregion

        #region IDisposable
        public override void Dispose()
        {
            this.DataContext = null;
            if (_lclEvent != null)
            {
                _lclEvent.Dispose();
            }
            _onCaseChanging = null;
            _lclEvent = null;
        }
        #endregion

        #region Public Properties
        public IDictionary<bool, string> ProjHistoryDict
        {
            get
            {
                // Also runs after the setter is given null, so the next read rebuilds the two
                // default entries.
                if (_projHistoryDict == null)
                {
                    _projHistoryDict = new Dictionary<bool, string>();
                    _projHistoryDict.Add(false, "History");
                    _projHistoryDict.Add(true, "Projection");
                }
                return _projHistoryDict;
            }
            set
            {
                _projHistoryDict = value;
            }
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Returns false without changing the DataContext, which stays bound to the case singleton
        /// set on load.
        /// </summary>
        private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
        {
            return false;
        }

        private void ProjHistory_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = PRIVARA.ViewModels.CurrentCaseCl.Instance;
        }
        #endregion 
    }
}
