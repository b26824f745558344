/*
 * Holds one node of a fiscal model template tree: its ids, label and notes, links to its parent
 * and children, and its formula and static-variable lists. Clear resets the scalar fields and
 * empties the three lists in place, creating them only when they are missing, and the constructor
 * runs it. Setting Status fires a change event through the shared event manager unless EventsOff
 * is true. Equality and the operators match nodes on a few value fields, and comparison orders
 * them by label, then by parent id.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.Tables
{
    public class FiscalModelsStruc : IEquatable<FiscalModelsStruc>, IComparer<FiscalModelsStruc>, IComparable<FiscalModelsStruc>
    {
        public string hidStr { get; internal set; }
        public int ModelCashTemplateId { get; set; }
        public string Label { get; set; }
        public int ParentId { get; set; }
        public int QualifierId { get; set; }
        
        public short NodeLevel { get; internal set; }
        public bool InUse { get; set; }

        public bool DoNotDelete { get; set; }
        public string Notes { get; set; }
        public string TreePath { get; set; }
        public int CaseScenarioId { get; set; }
        public string Abbr { get; set; }
        public Common.FiscalModelsLinkEnum LinkedStatus { get; internal set; }

        public phdBaseListCl<ModelCashFormulaStruc> FormulaList;

        /// <summary>
        /// Filled from outside this class; Clear empties childModels but leaves parentModel as it
        /// is.
        /// </summary>
        public phdBaseListCl<FiscalModelsStruc> childModels;
        public phdBaseListCl<MCTemplateStaticVarStruc> StaticVariables;
        public FiscalModelsStruc parentModel;
        public short Depth { get; internal set; }

        /// <summary>
        /// Field initialisers run before the constructor body, so the event fired from Clear during
        /// construction already has a manager to go through.
        /// </summary>
        private PhdEventMgrCl evMgr = PhdEventMgrCl.EventManager;

        public FiscalModelsStruc()
        {
            Clear();
        }
        
        /// <summary>
        /// Defaults to false, so the Status assignment at the end of Clear fires an event even
        /// while the object is still being constructed.
        /// </summary>
        public bool EventsOff { get; set; }

        private RecordStatus status;
        public RecordStatus Status
        {
            set
            {
                // The value is stored before the event fires, so handlers see the new status; the
                // event fires on every assignment, even when the value is unchanged.
                status = value;

                if (!EventsOff)
                {
                    PhdDbEventArgs<FiscalModelsStruc> cashChange = new PhdDbEventArgs<FiscalModelsStruc>(this, "ModelCashTemplateFormula");

                    evMgr.Fire("EvtModelCashTemplate", this, cashChange);
                }
            }
            get { return status; }
        }

        public void Clear()
        {
            hidStr = string.Empty;
            ModelCashTemplateId = -5;
            ParentId = -1;
            Label = string.Empty;
            DoNotDelete = false;
            Notes = string.Empty;
            Depth = -1;
            NodeLevel = -1;

            // Existing lists are emptied rather than replaced, so any other holder of the same
            // list instance sees it emptied too.
            if (StaticVariables == null)
            {
                StaticVariables = new phdBaseListCl<MCTemplateStaticVarStruc>();
            }
            else
            {
                StaticVariables.Clear();
            }

            if (FormulaList == null)
            {
                FormulaList = new phdBaseListCl<ModelCashFormulaStruc>();
            }
            else
            {
                FormulaList.Clear();
            }

            if (childModels == null)
            {
                childModels = new phdBaseListCl<FiscalModelsStruc>();
            }
            else
            {
                childModels.Clear();
            }
            // Runs last, so an event handler sees the other fields already reset; QualifierId,
            // CaseScenarioId, InUse, TreePath, Abbr, LinkedStatus and parentModel keep their
            // values.
            Status = RecordStatus.Clean;
        }

        public override bool Equals(object struc)
        {
            return struc is FiscalModelsStruc && Equals((FiscalModelsStruc)struc);
        }

        public static bool operator ==(FiscalModelsStruc leftSide, FiscalModelsStruc rightSide)
        {
            // The reference check also covers both sides being null; casting to object makes the
            // null tests compare references instead of calling this operator again.
            if (ReferenceEquals(leftSide, rightSide))
                return true;
            else if ((object)leftSide == null || (object)rightSide == null)
                return false;
            else
                return leftSide.Equals(rightSide);
        }

        public static bool operator !=(FiscalModelsStruc leftSide, FiscalModelsStruc rightSide)
        {
            if (ReferenceEquals(leftSide, rightSide))
                return false;
            else if ((object)leftSide == null || (object)rightSide == null)
                return true;
            else
                return !(leftSide.Equals(rightSide));
        }

        public FiscalModelsStruc ShallowClone()
        {
            // MemberwiseClone copies field references, so the clone shares its formula, child and
            // static-variable lists and its parent with the original.
            return (FiscalModelsStruc)this.MemberwiseClone();
        }

        public override string ToString()
        {
            return "";
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool Equals(FiscalModelsStruc struc)
        {
            // Matches on ModelCashTemplateId, Label, DoNotDelete and Notes only; ParentId, the
            // lists and Status are ignored, so nodes under different parents with otherwise equal
            // values compare equal.
            bool structsAreEqual = true;

            if (this.ModelCashTemplateId != struc.ModelCashTemplateId)
                return false;
            
            if (this.Label != struc.Label)
                return false;

            if (this.DoNotDelete != struc.DoNotDelete )
                return false;

            if (this.Notes != struc.Notes)
                return false;
                        
            return structsAreEqual;
        }

        public int CompareTo(FiscalModelsStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(FiscalModelsStruc ls, FiscalModelsStruc rs)
        {
            // Orders by Label with string CompareTo, then uses ParentId as the tie-break: two
            // nodes labelled "Cash" with parents 3 and 7 give a negative result, which puts the
            // parent-3 node first.
            int retVal = ls.Label.CompareTo(rs.Label);

            if (retVal == 0)
                retVal = ls.ParentId.CompareTo(rs.ParentId);
            return retVal;
        }
    }

}
