using System;
using System.Collections.Generic;
using PRIVARA.EventManager;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;

namespace PRIVARA.PhdSql.Tables
{
    #region ModelCashFormulaStruc class
    /// <summary>This data structure holds the fields and properties for each model cash formula.</summary>
    public class ModelCashFormulaStruc : IEquatable<ModelCashFormulaStruc>, IComparer<ModelCashFormulaStruc>, IComparable<ModelCashFormulaStruc>, IModelCashFormula
    {
        /// <summary>The event manager.</summary>
        private PhdEventMgrCl evMgr = PhdEventMgrCl.EventManager;

        /// <summary>The XML form.</summary>
        private string xmlForm;

        /// <summary>The status.</summary>
        private RecordStatus status;

        /// <summary>Gets or sets a value indicating whether the events are off.  Used when Clearing the details, and in specific situations where changes to the details list can be controlled.</summary>
        public Boolean EventsOff { get; set; }

        /// <summary>Gets or sets the model cash formula identifier.</summary>
        public Int32 ModelCashFormulaId { get; set; }

        /// <summary>Gets or sets the model cash template identifier.</summary>
        public Int32 ModelCashTemplateId { get; set; }

        /// <summary>Gets or sets the label.</summary>
        public String Label { get; set; }

        /// <summary>Gets or sets the corporate product identifier.</summary>
        public Int32 CorpProductId { get; set; }

        /// <summary>Gets or sets the XML representation of the formula.</summary>
        public String XMLForm
        {
            get { return xmlForm; }
            set { xmlForm = value; }
        }

        /// <summary>Gets or sets the compressed XML representation of the formula.</summary>
        public byte[] BinForm { get; set; }

        /// <summary>Gets or sets a value indicating whether the is disabled.</summary>
        public Boolean IsDisabled { get; set; }

        /// <summary>Gets or sets the type of the interest.</summary>
        public Int32 InterestType { get; set; }

        /// <summary>Gets or sets a value indicating whether to convert currency.</summary>
        public Boolean ConvertCurrency { get; set; }

        /// <summary>Gets or sets a value indicating whether this instance is a type that must be summed across all cases at the DB level.</summary>
        public Boolean SumAcrossCases { get; set; }

        /// <summary>Gets or sets a value indicating whether this instance is a type that must be summed for annual reporting at the DB level.</summary>
        public Boolean AnnualSum { get; set; }

        /// <summary>Gets or sets the report product assignment, if any (0 indicates a formula that doesn't get assigned to a report stream, but simply passed along (a pass-thru))</summary>
        public Int32 ReportProduct { get; set; }

        /// <summary>Gets or sets the report stream assignment, if any (0 indicates a formula that doesn't get assigned to a report stream, but simply passed along  (a pass-thru))</summary>
        public Int32 ReportStream { get; set; }

        public string ProdcutLabel { get; set; }

        public string Formula { get; set; }

        public Boolean AffectEcl { get; set; }

        public string Description { get; set; }

        /// <summary>Gets or sets the status.</summary>
        public RecordStatus Status
        {
            get { return status; }
            set
            {
                // The field is assigned before EventsOff is checked, so the status always changes
                // even when no event is sent.
                status = value;
                if (EventsOff == false)
                {
                    PhdDbEventArgs<ModelCashFormulaStruc> ea = new PhdDbEventArgs<ModelCashFormulaStruc>(this, "ChangedFormula");

                    // Added and every status other than Original both fire EvtUpdateCashFormula;
                    // only a change back to Original stays silent.
                    if (status == RecordStatus.Insert)
                    {
                        evMgr.Fire("EvtUpdateCashFormula", this, ea);

                    }
                    else
                    {
                        if (status != RecordStatus.Clean)
                            evMgr.Fire("EvtUpdateCashFormula", this, ea);
                    }

                }
            }
        }

        /// <summary>Clears this instance.  Resets all properties to their base value, setting event status to off.</summary>
        public void Clear()
        {
            // An identifier of -1 marks a record that has no database row yet.
            ModelCashFormulaId = -1;
            ModelCashTemplateId = 0;
            Label = string.Empty;
            CorpProductId = 0;
            XMLForm = string.Empty;
            BinForm = null;
            IsDisabled = false;
            InterestType = 0;
            ConvertCurrency = false;
            SumAcrossCases = false;
            AnnualSum = false;
            ReportStream = 0;
            Description = string.Empty;
            // Setting Original goes through the Status setter, so Clear never fires
            // EvtUpdateCashFormula, whatever EventsOff holds.
            Status = RecordStatus.Clean;
        }

        public override Boolean Equals(object struc)
        {
            // The cast throws InvalidCastException for an object of another type, and a null
            // argument reaches the typed Equals, which dereferences it.
            return Equals((ModelCashFormulaStruc)struc);
        }
        public static bool operator ==(ModelCashFormulaStruc leftSide, ModelCashFormulaStruc rightSide)
        {
            // ReferenceEquals and the object casts keep these operators from calling themselves
            // recursively.
            if (ReferenceEquals(leftSide, rightSide))
                return true;
            else if ((object)leftSide == null || (object)rightSide == null)
                return false;

            return leftSide.Equals(rightSide);
        }
        public static bool operator !=(ModelCashFormulaStruc leftSide, ModelCashFormulaStruc rightSide)
        {
            if (ReferenceEquals(leftSide, rightSide))
                return false;
            else if ((object)leftSide == null || (object)rightSide == null)
                return true;

            return !leftSide.Equals(rightSide);
        }

        /// <summary>
        /// return a shallow copy of this
        /// </summary>
        /// <returns></returns>
        public ModelCashFormulaStruc ShallowClone() { return (ModelCashFormulaStruc)this.MemberwiseClone(); }
        public override String ToString()
        {
            return String.Empty;
        }
        public override Int32 GetHashCode()
        {
            // The hash is built from fields that Equals compares, so equal records share a hash.
            unchecked
            {
                Int32 hash = 17;
                hash = hash * 31 + ModelCashFormulaId;
                hash = hash * 31 + ModelCashTemplateId;
                hash = hash * 31 + CorpProductId;
                return hash;
            }
        }

        public Boolean Equals(ModelCashFormulaStruc struc)
        {
            Boolean returnVal = true;

            // Label, ReportProduct, ProdcutLabel, Formula, AffectEcl and Description play no part
            // in equality.
            if (ModelCashFormulaId != struc.ModelCashFormulaId)
                return false;
            if (ModelCashTemplateId != struc.ModelCashTemplateId)
                return false;
            if (CorpProductId != struc.CorpProductId)
                return false;
            if (XMLForm != struc.XMLForm)
                return false;
            // Arrays are compared by reference here, so two BinForm arrays with the same bytes
            // still count as different.
            if (BinForm != struc.BinForm)
                return false;
            if (IsDisabled != struc.IsDisabled)
                return false;
            if (InterestType != struc.InterestType)
                return false;
            if (ConvertCurrency != struc.ConvertCurrency)
                return false;
            if (SumAcrossCases != struc.SumAcrossCases)
                return false;
            if (AnnualSum != struc.AnnualSum)
                return false;
            if (ReportStream != struc.ReportStream)
                return false;

            return returnVal;
        }


        /** IComparable<ModelCashFormulaStruc> member. */
        public Int32 CompareTo(ModelCashFormulaStruc ls)
        {
            return Compare(this, ls);
        }


        /** IComparer<ModelCashFormulaStruc> members. */
        public Int32 Compare(ModelCashFormulaStruc ls, ModelCashFormulaStruc rs)
        {
            // Records sort by template first, then by label within it; a null Label on the left
            // side throws.
            Int32 retval = ls.ModelCashTemplateId.CompareTo(rs.ModelCashTemplateId);
            if (retval == 0)
                retval = ls.Label.CompareTo(rs.Label);
            return retval;
        }
    }
    #endregion
}
