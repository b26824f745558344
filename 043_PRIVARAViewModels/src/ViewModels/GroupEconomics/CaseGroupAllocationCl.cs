/*
 * Wraps a CaseGroupAllocationStruc record as an editable row whose five properties read and write
 * the wrapped record directly. Each setter returns early on an equal value; otherwise it stores
 * the value, marks the row changed and raises a property notification. Marking the row changed
 * also marks the current case changed, so an edit to any allocation is seen at case level.
 * Explicit casts move between the record and this wrapper.
 */
using System;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels.ViewModels.GroupEconomics
{
    public class CaseGroupAllocationCl : PhdBaseCl<CaseGroupAllocationCl>
    {
        #region Properties

        /// <summary>
        /// Backing record for every property; the casts set it and hand it back.
        /// </summary>
        private CaseGroupAllocationStruc _workStruc;

        public int ScenarioId
        {
            get => _workStruc.scenarioId;
            set
            {
                // Equal values return before Dirty is set, so assigning the same value marks
                // neither the row nor the current case as changed.
                if (_workStruc.scenarioId == value)
                {
                    return;
                }

                _workStruc.scenarioId = value;
                Dirty        = RecordStatus.Change;
                RaisePropertyChanged(nameof(ScenarioId));
            }
        }

        public int CaseId
        {
            get => _workStruc.caseId;
            set
            {
                if (_workStruc.caseId == value)
                {
                    return;
                }

                _workStruc.caseId = value;
                Dirty        = RecordStatus.Change;
                RaisePropertyChanged(nameof(CaseId));
            }
        }

        public int RsvCatSortNumber
        {
            get => _workStruc.rsvCatSortNumber;
            set
            {
                if (_workStruc.rsvCatSortNumber == value)
                {
                    return;
                }

                _workStruc.rsvCatSortNumber = value;
                Dirty        = RecordStatus.Change;
                RaisePropertyChanged(nameof(RsvCatSortNumber));
            }
        }

        public string SubcatLabel
        {
            get => _workStruc.subcatLabel;
            set
            {
                if (_workStruc.subcatLabel == value)
                {
                    return;
                }

                _workStruc.subcatLabel = value;
                Dirty        = RecordStatus.Change;
                RaisePropertyChanged(nameof(SubcatLabel));
            }
        }

        public bool IsOn
        {
            get => _workStruc.isOn;
            set
            {
                if (_workStruc.isOn == value)
                {
                    return;
                }

                _workStruc.isOn = value;
                Dirty        = RecordStatus.Change;
                RaisePropertyChanged(nameof(IsOn));
            }
        }

        #endregion

        #region Interface Methods

        /// <summary>
        /// A null record throws InvalidOperationException rather than yielding a wrapper with no
        /// backing record.
        /// </summary>
        public static explicit operator CaseGroupAllocationCl(CaseGroupAllocationStruc x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            return new CaseGroupAllocationCl { _workStruc = x };
        }


        /// <summary>
        /// Returns the wrapped record, which already holds every edit made through the setters; a
        /// null wrapper throws InvalidOperationException.
        /// </summary>
        public static explicit operator CaseGroupAllocationStruc(CaseGroupAllocationCl x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            return x._workStruc;
        }

        /// <summary>
        /// Stores every status through the base class, but only a stored status of Change also sets
        /// CurrentCaseCl.Instance to Change; other statuses leave the case as it was.
        /// </summary>
        public override RecordStatus Dirty
        {
            get => base.Dirty;
            set
            {
                base.Dirty = value;
                if(base.Dirty == RecordStatus.Change)
                    CurrentCaseCl.Instance.Dirty = RecordStatus.Change;
            }
        }

        #endregion
    }
}
