/*
 * Wraps one scenario-qualifier link record so a view can bind to it and edit it. Each property
 * reads and writes the wrapped record directly. Each setter goes through Changed, which marks the
 * row as edited and raises the change. The record's own Status serves as the row's Dirty state, so
 * the wrapper and the record always report the same status.
 */
using System;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Scenario-qualifier link row: wraps a CorpScenarioQualifierLinkStruc.
    /// </summary>
    public class CorpScenarioQualifierLinkCl : PhdBaseCl<CorpScenarioQualifierLinkCl>
    {
        private CorpScenarioQualifierLinkStruc _workStruc;

        public CorpScenarioQualifierLinkCl() : this(new CorpScenarioQualifierLinkStruc()) { }

        public CorpScenarioQualifierLinkCl(CorpScenarioQualifierLinkStruc struc)
        {
            _workStruc = struc;
        }

        public static implicit operator CorpScenarioQualifierLinkCl(CorpScenarioQualifierLinkStruc x) => new CorpScenarioQualifierLinkCl(x);

        /// <summary>
        /// Hands back the wrapped record itself, with whatever Status the Dirty setter last gave
        /// it.
        /// </summary>
        public static implicit operator CorpScenarioQualifierLinkStruc(CorpScenarioQualifierLinkCl x) => x._workStruc;

        public override RecordStatus Dirty
        {
            get => _workStruc.Status;
            set
            {
                _workStruc.Status = value;
                RaisePropertyChanged("Dirty");
            }
        }

        public int CorpScenarioId { get => _workStruc.CorpScenarioId; set { _workStruc.CorpScenarioId = value; Changed("CorpScenarioId"); } }
        public int CorpQualifierId { get => _workStruc.CorpQualifierId; set { _workStruc.CorpQualifierId = value; Changed("CorpQualifierId"); } }
        public int CorpQualifierTypeId { get => _workStruc.CorpQualifierTypeId; set { _workStruc.CorpQualifierTypeId = value; Changed("CorpQualifierTypeId"); } }
        public int QualifierSequence { get => _workStruc.QualifierSequence; set { _workStruc.QualifierSequence = value; Changed("QualifierSequence"); } }

        private void Changed(string propertyName)
        {
            // Only a Clean row becomes Change, so an Insert or Delete status set earlier survives
            // later edits. While Loading is not 0, values filled in from the store leave the
            // status alone but still raise the change.
            if (Loading == 0 && Dirty == RecordStatus.Clean)
            {
                Dirty = RecordStatus.Change;
            }
            RaisePropertyChanged(propertyName);
        }
    }
}
