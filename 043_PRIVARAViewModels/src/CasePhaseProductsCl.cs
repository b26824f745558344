/*
 * Wraps one CasePhaseProductsStruc record as a bindable row holding a product id and a label, with
 * change tracking, explicit casts and ordering by CorpProductId.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables;


namespace PRIVARA.ViewModels
{
    public class CasePhaseProductsCl : PhdBaseCl<CasePhaseProductsCl>, IComparer<CasePhaseProductsCl>
    {
        #region Declarations
        #region Fields

        private CasePhaseProductsStruc _workStruc;

        #endregion

        #region Properties

        public int CorpProductId
        {
            get => _workStruc.CorpProductId;
            set
            {
                if (_workStruc.CorpProductId != value)
                {
                    _workStruc.CorpProductId = value;
                    RaisePropertyChanged(nameof(CorpProductId));
                    Dirty = RecordStatus.Change;
                }
            }
        }

        public string Label
        {
            // The label is stored with underscores and shown with spaces, so "Net Sales" is stored
            // as "Net_Sales" and read back as "Net Sales".
            get => _workStruc.Label.Replace("_", " ");
            set
            {
                // The incoming value is compared with the stored form before it is converted, so
                // setting "Net Sales" over a stored "Net_Sales" still writes it and marks the row
                // Change.
                if (_workStruc.Label != value)
                {
                    _workStruc.Label = value.Replace(" ", "_");
                    RaisePropertyChanged(nameof(Label));
                    Dirty = RecordStatus.Change;
                }
            }
        }

        #endregion
        #endregion

        #region Constructors

        public CasePhaseProductsCl()
        {
            _workStruc = new CasePhaseProductsStruc();
        }

        #endregion

        #region Casts



        public static explicit operator CasePhaseProductsStruc(CasePhaseProductsCl x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            return x._workStruc;
        }
        /// <summary>
        /// A null record throws here instead of being wrapped.
        /// </summary>
        public static explicit operator CasePhaseProductsCl(CasePhaseProductsStruc x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            return new CasePhaseProductsCl
            {
                _workStruc = x
            };
        }

        #endregion
        #region Comparers
        /// <summary>
        /// Null rows sort first, two nulls are equal, and others are ordered by CorpProductId.
        /// </summary>
        public int Compare(CasePhaseProductsCl x, CasePhaseProductsCl y)
        {
            if (x != null)
            {
                return y != null ? x.CorpProductId.CompareTo(y.CorpProductId) : 1;
            }

            return y != null ? -1 : 0;
        }
        public override int CompareTo(CasePhaseProductsCl other)
        {
            return CorpProductId.CompareTo(other.CorpProductId);
        }
        #endregion
    }
}
