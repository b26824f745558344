using System;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.ViewModels.ScenarioManager
{
    /// <summary>
    /// One qualifier shown on the status bar: wraps a qualifierStatusBarStruc and the qualifier
    /// type it was read for.
    /// </summary>
    public class QualifierStatusBarCl : PhdBaseViewModel
    {
        public qualifierStatusBarStruc _workStruc;

        public QualifierStatusBarCl(qualifierStatusBarStruc struc, CorpQualifierTypeEnum qualifierType)
        {
            _workStruc = struc;
            QualifierType = qualifierType;
        }

        public CorpQualifierTypeEnum QualifierType { get; }
        public int QualifierId => _workStruc.QualifierId;
        public int Sequence => _workStruc.Sequence;
        public bool IsPrimary => _workStruc.IsPrimary;
        public string Label => _workStruc.Label;
        public bool HasData => _workStruc.hasData;
        public string TypeLabel => _workStruc.typeLabel;
    }
}
