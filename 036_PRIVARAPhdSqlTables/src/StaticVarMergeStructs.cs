using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// structure for holding Static Variables when merging into the Global Static Variables model cash templates
    /// </summary>
    public struct MM_GlobalStatVarStruc : IEquatable<MM_GlobalStatVarStruc>, IComparer<MM_GlobalStatVarStruc>, IComparable<MM_GlobalStatVarStruc>
    {
        /// <summary>
        /// As a struct, a new or default instance has every id at 0 and Status at its default
        /// value, so Clear must run to set the -1 markers. Copies are independent: changing an
        /// element read out of a list leaves the stored element unchanged.
        /// </summary>
        int corpStaticVariableId;
        /// <summary>
        /// Corp database Static Variable Id
        /// </summary>
        public int CorpStaticVariableId
        {
            get { return corpStaticVariableId; }
            set { corpStaticVariableId = value; }
        }
        int modelDeckId;
        /// <summary>
        /// Model Deck Id found in Corp database for the Global Static Variable
        /// </summary>
        public int ModelDeckId
        {
            get { return modelDeckId; }
            set { modelDeckId = value; }
        }
        private RecordStatus status;
        public RecordStatus Status
        {
            get { return status; }
            set { status = value; }
        }
        /// <summary>
        /// Compare sorts on this field before any id. Entries with 0 come after negative values and
        /// ahead of positive ones.
        /// </summary>
        private int nextInsertedId;
        /// <summary>
        /// Used to insert Obliterate po operation first.  Zero will indecate any Update Belongs to an insert in adhereance with the scert count optained
        /// </summary>
        public int NextInsertedId
        {
            get { return nextInsertedId; }
            set { nextInsertedId = value; }
        }
        /// <summary>
        /// clears the structure
        /// </summary>
        public void Clear()
        {
            // Cleared ids become -1, and NextInsertedId becomes 0, which places a cleared entry in
            // the zero group when sorting.
            CorpStaticVariableId = -1;
            ModelDeckId = -1;
            NextInsertedId = 0;
            Status = RecordStatus.Clean;
        }
        /// <summary>
        /// Compares the structure with another object
        /// </summary>
        /// <returns></returns>
        public override bool Equals(object struc)
        {
            // Unboxing means a null argument throws NullReferenceException and a value of another
            // type throws InvalidCastException.
            return Equals((MM_GlobalStatVarStruc)struc);
        }
        public static bool operator ==(MM_GlobalStatVarStruc leftSide, MM_GlobalStatVarStruc rightSide)
        {
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(MM_GlobalStatVarStruc leftSide, MM_GlobalStatVarStruc rightSide)
        {
            return (leftSide.Equals(rightSide) == false);
        }

        public override string ToString() { return ""; }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Equality uses only CorpStaticVariableId and ModelDeckId. NextInsertedId and Status are
        /// ignored, so two equal entries can still sort apart.
        /// </summary>
        public bool Equals(MM_GlobalStatVarStruc struc)
        {
            bool ret = true;
            if (this.CorpStaticVariableId != struc.CorpStaticVariableId) { return false; }
            if (this.ModelDeckId != struc.ModelDeckId) { return false; }
            return ret;
        }

        public int CompareTo(MM_GlobalStatVarStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Order is NextInsertedId, CorpStaticVariableId, ModelDeckId. For example, (next 0, var 7,
        /// deck 1) sorts before (next 2, var 3, deck 1), and (next 0, var 7, deck 1) sorts before
        /// (next 0, var 7, deck 4).
        /// </summary>
        public int Compare(MM_GlobalStatVarStruc ls, MM_GlobalStatVarStruc rs)
        {
            int ret = 0;
            ret = ls.NextInsertedId.CompareTo(rs.NextInsertedId); if (ret != 0) { return ret; }
            ret = ls.CorpStaticVariableId.CompareTo(rs.CorpStaticVariableId); if (ret != 0) { return ret; }
            ret = ls.ModelDeckId.CompareTo(rs.ModelDeckId); if (ret != 0) { return ret; }
            return ret;
        }
    }
    /// <summary>
    /// This structure is used to find out what Static Variables are already Overwritten during a merge
    /// </summary>
    public struct MM_TemplateStatVarStruc : IEquatable<MM_TemplateStatVarStruc>, IComparer<MM_TemplateStatVarStruc>, IComparable<MM_TemplateStatVarStruc>
    {
        /// <summary>
        /// Same value semantics as MM_GlobalStatVarStruc: a default instance has every id at 0, so
        /// Clear must run to set the markers. Changes to a copy do not reach the stored element.
        /// </summary>
        int corpStaticVariableId;
        /// <summary>
        /// Corp database Static Variable Id
        /// </summary>
        public int CorpStaticVariableId
        {
            get { return corpStaticVariableId; }
            set { corpStaticVariableId = value; }
        }
        int modelCashTemplateId;
        /// <summary>
        /// Model Deck Id found in Corp database for the Model cash template that is overwriting the Global Static Variable
        /// </summary>
        public int ModelCashTemplateId
        {
            get { return modelCashTemplateId; }
            set { modelCashTemplateId = value; }
        }
        int modelDeckId;
        /// <summary>
        /// Model Deck Id found in Corp database for the Global Static Variable
        /// </summary>
        public int ModelDeckId
        {
            get { return modelDeckId; }
            set { modelDeckId = value; }
        }
        private RecordStatus status;
        public RecordStatus Status
        {
            get { return status; }
            set { status = value; }
        }
        private int nextInsertedId;
        /// <summary>
        /// Used to insert Obliterate po operation first.  Zero will indecate any Update Belongs to an insert in adhereance with the scert count optained
        /// </summary>
        public int NextInsertedId
        {
            get { return nextInsertedId; }
            set { nextInsertedId = value; }
        }
        /// <summary>
        /// clears the structure
        /// </summary>
        public void Clear()
        {
            CorpStaticVariableId = -1;
            // This id is cleared to -5, not -1 like the other ids. Equality and ordering both
            // include it, so a cleared entry never equals one whose template id is -1.
            ModelCashTemplateId = -5;
            ModelDeckId = -1;
            NextInsertedId = 0;
            Status = RecordStatus.Clean;
        }
        /// <summary>
        /// Compares the structure with another object
        /// </summary>
        /// <returns></returns>
        public override bool Equals(object struc)
        {
            // Unboxing means null throws NullReferenceException and another type throws
            // InvalidCastException.
            return Equals((MM_TemplateStatVarStruc)struc);
        }
        public static bool operator ==(MM_TemplateStatVarStruc leftSide, MM_TemplateStatVarStruc rightSide)
        {
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(MM_TemplateStatVarStruc leftSide, MM_TemplateStatVarStruc rightSide)
        {
            return (leftSide.Equals(rightSide) == false);
        }

        public override string ToString() { return ""; }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// All three ids take part. NextInsertedId and Status do not.
        /// </summary>
        public bool Equals(MM_TemplateStatVarStruc struc)
        {
            bool ret = true;
            if (this.CorpStaticVariableId != struc.CorpStaticVariableId) { return false; }
            if (this.ModelCashTemplateId != struc.ModelCashTemplateId) { return false; }
            if (this.ModelDeckId != struc.ModelDeckId) { return false; }
            return ret;
        }

        public int CompareTo(MM_TemplateStatVarStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Order is NextInsertedId, CorpStaticVariableId, ModelCashTemplateId, ModelDeckId. The
        /// template id ranks above the deck id, so (next 0, var 5, template 2, deck 9) sorts before
        /// (next 0, var 5, template 3, deck 1).
        /// </summary>
        public int Compare(MM_TemplateStatVarStruc ls, MM_TemplateStatVarStruc rs)
        {
            int ret = 0;
            ret = ls.NextInsertedId.CompareTo(rs.NextInsertedId); if (ret != 0) { return ret; }
            ret = ls.CorpStaticVariableId.CompareTo(rs.CorpStaticVariableId); if (ret != 0) { return ret; }
            ret = ls.ModelCashTemplateId.CompareTo(rs.ModelCashTemplateId); if (ret != 0) { return ret; }
            ret = ls.ModelDeckId.CompareTo(rs.ModelDeckId); if (ret != 0) { return ret; }
            return ret;
        }
    }
    /// <summary>
    /// Used for Merging cash templates into the Static Variables Structures
    /// </summary>
    public class CaseOverStaticVarStruc : IEquatable<CaseOverStaticVarStruc>, IComparer<CaseOverStaticVarStruc>, IComparable<CaseOverStaticVarStruc>
    {
        /// <summary>        
        /// Scenario Id found in Case database
        /// </summary>
        public int ModelCashTemplateId { get; set; }
        /// <summary>
        /// Static Variable Id in the Corp Database
        /// </summary>
        public int StaticVariableId { get; set; }
        public bool CanOverRide { get; set; }
        /// <summary>
        /// Static Variable Label from the Corp Database
        /// </summary>
        public string StaticVariableLabel { get; set; }
        /// <summary>
        /// Constant, Llnks or Segements.  Static Variable type from the Corp Database
        /// </summary>
        public StaticVarTypeEnum TypeOf { get; set; }
        /// <summary>
        /// String from Corp database
        /// </summary>
        public string xmal { get; set; }
        /// <summary>
        /// Id found in the Corp database containing a one loop away Cash Template defaults
        /// </summary>
        public int ModelDeckId { get; internal set; }
        /// <summary>
        /// LinkDateId of the Model
        /// </summary>
        public int LinkDateId { get; set; }
        /// <summary>
        /// Link Date Structure for the LinkDateId of the Model 
        /// </summary>
        public CorpLinkDateStruc LinkDate { get; set; }
        public int CaseOverModelId { get; set; }
        public int CaseOverLinkDateId { get; set; }
        /// <summary>
        /// Link Date Structure for the LinkDateId of the Case 
        /// </summary>
        public CorpLinkDateStruc CaseOverLinkDate { get; set; }
        /// <summary>
        /// Option XMAL string default loaded from the Corp Database
        /// </summary>
        public List<CaseOverSegments> ModelSegments { get; set; }
        /// <summary>
        /// Option XMAL string loaded from the Case Database
        /// </summary>
        public List<CaseOverSegments> CaseOverrideSegments { get; set; }
        public RecordStatus Status { get; set; }

        /// <summary>
        /// default constructor
        /// </summary>
        public CaseOverStaticVarStruc()
        {
            // Clearing here makes StaticVariableLabel non-null and creates both segment lists
            // before Compare or any caller uses them.
            Clear();
        }
        /// <summary>
        /// clears the structure
        /// </summary>
        public void Clear()
        {
            ModelCashTemplateId = -1;
            StaticVariableId = -1;
            // Compare calls CompareTo on this label, so it must stay non-null whenever the
            // instance is the left-hand argument.
            StaticVariableLabel = String.Empty;
            TypeOf = StaticVarTypeEnum.None;
            ModelDeckId = -1;
            CaseOverModelId = -1;
            // Both lists are emptied in place, so other holders of the same references see the
            // reset.
            if (ModelSegments == null)
            {
                ModelSegments = new List<CaseOverSegments>();
            }
            else
            {
                ModelSegments.Clear();
            }
            if (CaseOverrideSegments == null)
            {
                CaseOverrideSegments = new List<CaseOverSegments>();
            }
            else
            {
                CaseOverrideSegments.Clear();
            }
            Status = RecordStatus.Clean;
        }

        /// <summary>
        /// Compares the structure with another object
        /// </summary>
        /// <returns></returns>
        public override bool Equals(object struc)
        {
            return Equals((CaseOverStaticVarStruc)struc);
        }
        public static bool operator ==(CaseOverStaticVarStruc leftSide, CaseOverStaticVarStruc rightSide)
        {

            // Two nulls are equal. The casts to object keep this operator from calling itself.
            if (Object.ReferenceEquals(leftSide, rightSide)) { return true; }
            if (((object)leftSide == null) || ((object)rightSide == null)) { return false; }
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(CaseOverStaticVarStruc leftSide, CaseOverStaticVarStruc rightSide)
        {
            // Mirrors == with the results inverted, so null handling is identical.
            if (Object.ReferenceEquals(leftSide, rightSide)) { return false; }
            if (((object)leftSide == null) || ((object)rightSide == null)) { return true; }
            return (leftSide.Equals(rightSide) == false);
        }

        public override string ToString() { return ""; }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Only ModelCashTemplateId takes part, so entries for different static variables of the
        /// same template are equal. The argument must not be null.
        /// </summary>
        public bool Equals(CaseOverStaticVarStruc struc)
        {
            bool ret = true;
            if (this.ModelCashTemplateId != struc.ModelCashTemplateId) { return false; }
            return ret;
        }

        public int CompareTo(CaseOverStaticVarStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Sorts by label using culture-sensitive string comparison, then by template id. For
        /// example, label "A" with template 9 sorts before label "B" with template 1.
        /// </summary>
        public int Compare(CaseOverStaticVarStruc ls, CaseOverStaticVarStruc rs)
        {
            int compare = ls.StaticVariableLabel.CompareTo(rs.StaticVariableLabel); if (compare != 0) { return compare; }
            compare = ls.ModelCashTemplateId.CompareTo(rs.ModelCashTemplateId); if (compare != 0) { return compare; }
            return compare;
        }

    }

    /// <summary>
    /// This structure is used for when a Cash Template is selected which pulls in a number of Static Variables from the Corp Database.  This returns both the
    /// template info aand the Static Variables that belong to it.
    /// </summary>
    public class MCTemplateStaticVarStruc : IEquatable<MCTemplateStaticVarStruc>, IComparer<MCTemplateStaticVarStruc>, IComparable<MCTemplateStaticVarStruc>
    {
        /// <summary>
        /// Model Cash Template found in Corp Database
        /// </summary>
        public ModelCashTemplateStruc ModelCashTemplate;
        /// <summary>
        /// Static Variables that belong to the Model Cash Template and which point to Global Static Variables.  Found in the Corp Database
        /// </summary>
        public phdBaseListCl<StaticVarDeckStruc> StaticVariableList;
        internal int CaseScenarioId { get; set; }

        public RecordStatus Status { get; set; }

        /// <summary>
        /// clears the structure
        /// </summary>
        public void Clear()
        {
            // No constructor calls Clear. A new instance has a null ModelCashTemplate and
            // StaticVariableList and a CaseScenarioId of 0 until this runs, and Compare
            // dereferences ModelCashTemplate.
            CaseScenarioId = -1;
            if (StaticVariableList == null)
            {
                StaticVariableList = new phdBaseListCl<StaticVarDeckStruc>();
            }
            else
            {
                StaticVariableList.Clear();
            }
            if (ModelCashTemplate == null)
            {
                ModelCashTemplate = new ModelCashTemplateStruc();
            }
            // Runs in both branches, so a reused template is reset as well as a newly created one.
            ModelCashTemplate.Clear();
            Status = RecordStatus.Clean;
        }

        /// <summary>
        /// Compares the structure with another object
        /// </summary>
        /// <returns></returns>
        public override bool Equals(object struc)
        {
            return Equals((MCTemplateStaticVarStruc)struc);
        }
        public static bool operator ==(MCTemplateStaticVarStruc leftSide, MCTemplateStaticVarStruc rightSide)
        {

            // Two nulls are equal. The casts to object keep this operator from calling itself.
            if (Object.ReferenceEquals(leftSide, rightSide)) { return true; }
            if (((object)leftSide == null) || ((object)rightSide == null)) { return false; }
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(MCTemplateStaticVarStruc leftSide, MCTemplateStaticVarStruc rightSide)
        {
            // Defined through ==, so its null handling matches that operator.
            return (leftSide == rightSide) == false;
        }

        public override string ToString() { return ""; }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool Equals(MCTemplateStaticVarStruc struc)
        {
            bool ret = true;

            return ret;
        }

        public int CompareTo(MCTemplateStaticVarStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Orders only by ModelCashTemplate.ModelCashTemplateId, so ModelCashTemplate must be
        /// non-null on both sides.
        /// </summary>
        public int Compare(MCTemplateStaticVarStruc ls, MCTemplateStaticVarStruc rs)
        {
            int compare = ls.ModelCashTemplate.ModelCashTemplateId.CompareTo(rs.ModelCashTemplate.ModelCashTemplateId); if (compare != 0) { return compare; }
            return compare;
        }

    }


}
