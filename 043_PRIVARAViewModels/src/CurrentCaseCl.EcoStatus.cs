using System;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Economic results of the current case as last read from the engine (UpdateEcoStatus).
    /// </summary>
    public partial class CurrentCaseCl
    {
        /// <summary>
        /// Economic limit date.
        /// </summary>
        public DateTime Ecl => _ecoStatusStruct.eclDate;

        public string EclLabel => Ecl.ToShortDateString();

        /// <summary>
        /// Years from the report date to the economic limit.
        /// </summary>
        public double EclYears => (Ecl - RptDate).TotalDays / 365.25;

        public double DiscValue => _ecoStatusStruct.discValue;

        public double IROR => _ecoStatusStruct.IROR;

        public double Payout => _ecoStatusStruct.Payout;

        public double ROI => _ecoStatusStruct.ROI;

        /// <summary>
        /// The engine reported a new economic limit: the results are read again on the UI thread.
        /// </summary>
        private bool OnNewEcl(object sender, PhdEventArgs<EcoStatusStruct> ea)
        {
            if (OnMainThread())
                UpdateEcoStatus();
            else
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(UpdateEcoStatus));
            return true;
        }

        /// <summary>
        /// An ID code changed: the case's ID code list is rebuilt on its next read.
        /// </summary>
        private bool OnIdCodeUpdating(object sender, PhdEventArgs<string> ea)
        {
            _idCodesList = null;
            RaisePropertyChanged(nameof(IdCodesList));
            RaisePropertyChanged(nameof(IdCodesView));
            return true;
        }
    }
}
