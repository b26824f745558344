using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.EventManager;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;

namespace PRIVARA.PhdSql.Tables
{
    #region ModelCashTemplateStruc class
    /// <summary>
    /// This datastructure holds the fields and properties for Model Cash Templates.
    /// </summary>
    public class ModelCashTemplateStruc : IEquatable<ModelCashTemplateStruc>, IComparer<ModelCashTemplateStruc>, IComparable<ModelCashTemplateStruc>, IModelCashTemplate
    {
        /// <summary>The event manager.</summary>
        private PhdEventMgrCl evMgr = PhdEventMgrCl.EventManager;

        /// <summary>The abbr.</summary>
        private string abbr;

        /// <summary>Initializes a new instance of the <see cref="ModelCashTemplateStruc"/> class.</summary>
        public ModelCashTemplateStruc()
        {
            // The constructor runs Clear, so a new template starts with an empty FormulaList and
            // Original status.
            Clear();
        }

        /// <summary>Gets or sets the model id.</summary>
        public Int32 ModelCashTemplateId { get; set; }

        /// <summary>
        /// Get or set the parent ID for the folders
        /// </summary>
        public Int32 parentId { get; set; }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        public String Label { get; set; }

        public String TreePath { get; set; }
        /// <summary>
        /// Gets or sets the abbrev.
        /// </summary>
        public String Abbr
        {
            // Abbr never returns null: null is stored as String.Empty and read back that way.
            get { if (abbr == null)
                return String.Empty;
                return abbr; }
            set {
                if (value == null)
                    abbr = String.Empty;
                else
                    abbr = value;
                }
        }
        public Boolean IsPublished { get; set; }
        public Boolean DoNotDelete { get; set; }
        public String Notes { get; set; }
        /// <summary>
        /// Gets the node level.
        /// </summary>
        public Int32 NodeLevel { get; set; }


        /// <summary>Gets or sets the collection of ModelCashFormulaStructs (formulas)</summary>
        public PRIVARA.PhdSql.Tables.Base.phdBaseListCl<ModelCashFormulaStruc> FormulaList;
        /// <summary>
        /// Each call builds a new list, so adding to the result leaves FormulaList unchanged.
        /// </summary>
        public IList<IModelCashFormula> FormulaListInterface { get { return FormulaList.Cast<IModelCashFormula>().ToList(); } }


        /// <summary>Gets or sets a value indicating whether the events are off.  Used when Clearing the details, and in specific situations where changes to the details list can be controlled.</summary>
        public Boolean EventsOff { get; set; }

        /// <summary>
        /// Gets or sets the status of the folder.
        /// </summary>
        public RecordStatus FolderStatus { get; set; }
        /// <summary>Gets or sets the status.</summary>
        private RecordStatus status;
        public RecordStatus Status
        {
            get { return status; }
            set
            {
                status = value;
                // Unlike the formula record, every status, Original included, fires
                // EvtModelCashTemplate while events are on.
                if (EventsOff == false)
                {
                    PhdDbEventArgs<ModelCashTemplateStruc> ea = new PhdDbEventArgs<ModelCashTemplateStruc>(this, "ModelCashTemplateFormula");

                    if (status == RecordStatus.Insert)
                    {
                        evMgr.Fire("EvtModelCashTemplate", this, ea);

                    }
                    else
                    {
                        evMgr.Fire("EvtModelCashTemplate", this, ea);
                    }

                }
            }
        }

        /// <summary>Clears this instance.  Resets all properties to their base value, setting event status to off.</summary>
        public void Clear()
        {
            // -5 is the identifier a cleared template carries, unlike the -1 used by the other
            // records.
            ModelCashTemplateId = -5;
            parentId = -1;
            Label = String.Empty;
            Abbr = String.Empty;
            IsPublished = false;
            DoNotDelete = false;
            Notes = String.Empty;
            TreePath = String.Empty;

            // A new list replaces the old one, so anyone holding the previous FormulaList keeps
            // the old formulas.
            FormulaList = new PRIVARA.PhdSql.Tables.Base.phdBaseListCl<ModelCashFormulaStruc>();
            // Clear fires EvtModelCashTemplate unless EventsOff is set, because Original also
            // raises the event here.
            Status = RecordStatus.Clean;
        }

        public override Boolean Equals(object struc)
        {
            return struc is ModelCashTemplateStruc && Equals((ModelCashTemplateStruc)struc);
        }
        public static bool operator ==(ModelCashTemplateStruc leftSide, ModelCashTemplateStruc rightSide)
        {
            if (ReferenceEquals(leftSide, rightSide))
                return true;
            else if ((object)leftSide == null || (object)rightSide == null)
                return false;

            return leftSide.Equals(rightSide);
        }
        public static bool operator !=(ModelCashTemplateStruc leftSide, ModelCashTemplateStruc rightSide)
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
        public ModelCashTemplateStruc ShallowClone() { return (ModelCashTemplateStruc)this.MemberwiseClone(); }
        public override String ToString()
        {
            return String.Empty;
        }
        public override Int32 GetHashCode()
        {
            return ModelCashTemplateId.GetHashCode();
        }

        public Boolean Equals(ModelCashTemplateStruc struc)
        {
            Boolean returnVal = true;

            // Formulas, parentId, TreePath, NodeLevel and FolderStatus are left out, so two
            // templates with different formula lists can compare equal.
            if (ModelCashTemplateId != struc.ModelCashTemplateId)
                return false;
            if (Label != struc.Label)
                return false;
            if (Abbr != struc.Abbr)
                return false;
            if (IsPublished != struc.IsPublished)
                return false;
            if (DoNotDelete != struc.DoNotDelete)
                return false;
            if (Notes != struc.Notes)
                return false;
            
            return returnVal;
        }


        /** IComparable<ModelCashTemplateStruc> member. */
        public Int32 CompareTo(ModelCashTemplateStruc ls)
        {
            return Compare(this, ls);
        }


        /** IComparer<ModelCashTemplateStruc> members. */
        public Int32 Compare(ModelCashTemplateStruc ls, ModelCashTemplateStruc rs)
        {
            // Sorted by label, then unpublished before published, since false compares lower than
            // true.
            Int32 retval = ls.Label.CompareTo(rs.Label);
            if (retval == 0)
                retval = ls.IsPublished.CompareTo(rs.IsPublished);
            return retval;
        }
    }
    #endregion
}
