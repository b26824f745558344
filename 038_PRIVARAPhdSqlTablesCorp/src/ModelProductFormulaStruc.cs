/*
 * Holds one formula row: its id, the owning product row id, an XML form and a binary form.
 * Assigning XMLForm keeps CanonicalFormula in step, setting it to an empty string for a null or
 * empty value and otherwise having CaseEco.Instance compute it. The configuration hash reads
 * CanonicalFormula, while Equals compares the stored fields and Compare uses the id alone.
 */
using EcoIface;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PHD.EcoEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace PRIVARA.PhdSql.Tables.Corp
{
    public class ModelProductFormulaStruc : RecordStatusClass<ModelProductFormulaStruc>,
                            IEquatable<ModelProductFormulaStruc>, IComparer<ModelProductFormulaStruc>,
                            IComparable<ModelProductFormulaStruc>
    {

        #region Live Members

        public int ModelProductFormulaId {  get; set; }

        public int ModelPhaseConfigProductsId {  get; set; }

        string _xmlForm;
        public string XMLForm
        {
            get
            {
                return _xmlForm;
            }

            set
            {
                // An equal value returns early, so CaseEco is not called again for the same text
                // and CanonicalFormula keeps its value.
                if (_xmlForm == value)
                    return;
                _xmlForm = value;
                if (string.IsNullOrEmpty(_xmlForm))
                {
                    _canonicalFormula = @"";
                }
                else
                {
                    // CaseEco.Instance fills _canonicalFormula through the out argument.
                    CaseEco.Instance.GetCanonicalFormula(_xmlForm, out _canonicalFormula);
                }
            }
        }

        public byte[] BinForm {  get; set; }

        #endregion

        string _canonicalFormula;
        public string CanonicalFormula
        {
            get
            {
                return _canonicalFormula;
            }

            // Outside this assembly the value changes only by assigning XMLForm.
            internal set
            {
                if (_canonicalFormula == value)
                    return;

                _canonicalFormula = value;
            }
        }

        public RecordStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                SetStatus(this, value);
            }
        }

        public void Clear()
        {
            ModelProductFormulaId = -1;
            ModelPhaseConfigProductsId = 0;
            // Assigning String.Empty to XMLForm also resets CanonicalFormula to an empty string
            // through the setter, unless XMLForm is already empty.
            XMLForm = String.Empty;
            BinForm = null;
            Status = RecordStatus.Clean;
        }


        public override bool Equals(Object struc)
        {
            return Equals((ModelProductFormulaStruc)struc);
        }
    
        public static bool operator ==(ModelProductFormulaStruc leftSide, ModelProductFormulaStruc rightSide)
        {
            if (ReferenceEquals(leftSide, rightSide))
            {
                return true;
            }
            if ((object)leftSide == null || (object)rightSide == null)
            {
                return false;
            }
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(ModelProductFormulaStruc leftSide, ModelProductFormulaStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override String ToString()
        {
            return "";
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// BinForm is compared by reference, so two records holding equal bytes in separate arrays
        /// are unequal, while XMLForm is compared by value. CanonicalFormula is not compared
        /// because it follows from XMLForm, and the argument must not be null.
        /// </summary>
        public bool Equals(ModelProductFormulaStruc struc)
        {
            bool ok = true;
            if (ModelProductFormulaId != struc.ModelProductFormulaId)
            {
                return false;
            }
            if (ModelPhaseConfigProductsId != struc.ModelPhaseConfigProductsId)
            {
                return false;
            }
            if (XMLForm != struc.XMLForm)
            {
                return false;
            }
            if (BinForm != struc.BinForm)
            {
                return false;
            }
            return ok;
        }

        public int CompareTo(ModelProductFormulaStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(ModelProductFormulaStruc ls, ModelProductFormulaStruc rs)
        {
            // Ordered by id only, e.g. 3 sorts before 10, and negative ids such as -1 sort before
            // all positive ones.
            return ls.ModelProductFormulaId.CompareTo(rs.ModelProductFormulaId);
        }
    }
}
