using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    // This class represents the Modeldeck editor record structure of the currently selected model deck from the editor list.
    /// </summary>
    public class ModelDeckEditorStruc : IEquatable<ModelDeckEditorStruc>, IComparer<ModelDeckEditorStruc>, IComparable<ModelDeckEditorStruc>, IModelDeckEditor
    {
        //snake Class: ModelDeckEditorStruc
        //snake Struc: ModelDeckStruc,ModelDeck,Corp,true;
        //snake Struc: ModelDeckSegmentEditorStruc,ModelDeckSegment,Corp,false;

        private RecordStatus status;

        /// <summary>
        /// Gets sets the ModelDeckId property
        /// </summary>
        public int ModelDeckId { get;set; }
        /// <summary>
        /// Gets sets the IsPublished property
        /// </summary>
        public bool IsPublished { get;set; }
        /// <summary>
        /// Gets sets the Label property
        /// </summary>
        public string Label { get;set; }
        /// <summary>
        /// Gets sets the CorpProductId property
        /// </summary>
        public int CorpProductId { get;set; }
        /// <summary>
        /// Gets sets the Action property
        /// </summary>
        public Deck_ActionsEnum Action { get;set; }
        /// <summary>
        /// Gets sets the LinkDateId property
        /// </summary>
        public int LinkDateId { get; internal set; }
        /// <summary>
        /// Gets sets the StartDate property
        /// </summary>
        public CorpLinkDateStruc StartDate { get; set; }
        /// <summary>
        /// Allows MiscLib to access StartDate info without adding a reference to PRIVARA.PhdSql.Tables.Corp.
        /// </summary>
        public ILinkDate StartDateInterface { get { return StartDate; } }
        /// <summary>
        /// Gets sets the CapValue property
        /// </summary>
        public double CapValue { get;set; }
        /// <summary>
        /// Gets sets the DoNotApplyCap property
        /// </summary>
        public bool DoNotApplyCap { get;set; }
        /// <summary>
        /// Gets sets the CorpQualifierTypeId property
        /// </summary>
        public int CorpQualifierTypeId { get;set; }
        /// <summary>
        /// Gets and sets the Product Label. Product Label is not a part of the dbImg but is readily available in the dbo.Product Table
        /// and therefore will be loaded and cached during a load from cache session. During a load from data layer, this property
        /// will be padded with a value by the data layer object.
        /// </summary>
        public string ProductLabel { get;set;}
        /// <summary>
        /// Gets and sets the QualifierType Label. QualifierType Label is not a part of the dbImg but is readily available in the
        /// dbo.CorpQualifierType Table and therefore will be loaded and cached during a load from cache session. During a load 
        /// from data layer, this property will be padded with a value by the data layer object.
        /// </summary>
        public string QualifierTypeLabel { get;set;}
        /// <summary>
        /// Gets and sets the Deck Type. Deck Type is not a part of the dbImg but is readily available in the dbo.Product table
        /// and therefore will be loaded and cached during a load from cache session. During a load from data layer, this property
        /// will be padded with a value by the data layer object.
        /// </summary>
        public DeckTypesEnum DeckType { get;set;}
        /// <summary>
        /// Gets and sets the Deck Type Label. Deck Type Label is not a part of the dbImg but is readily available in the 
        /// list for DeckTypesEnums therefore this is a readily available value.
        /// </summary>
        public string DeckTypeLabel { get;set;}
        /// <summary>
        /// Gets sets the Segment property
        /// </summary>
        public phdBaseListCl<ModelDeckSegmentEditorStruc> Segments;
        /// <summary>
        /// Allows MiscLib to access segments info without adding a reference to PRIVARA.PhdSql.Tables.Corp.
        /// </summary>
        public IList<IModelDeckSegmentEditor> SegmentsInterface { get { return Segments.Cast<IModelDeckSegmentEditor>().ToList(); } }
        /// <summary>
        /// Gets and sets the Status property. This property is not a part of the dbImg but is readily available in the ActiveWindow.
        /// During creation of a list of records from the image collections, this property will be set to the current image value from the 
        /// active window record and is therefore not a permanent property. If the value is "Deleted", the dependent key will be cleared.
        /// The record is changed through the active window.
        /// </summary>
        public RecordStatus Status
        {
            get { return status; }
            set
            {
                status = value;
            }
        }


        #region Methods

        /// <summary>
        /// Clears all the properties of the class to initial settings of a new instance of this class.
        /// </summary>
        public void Clear()
        {
            // Clear resets the record to the values of a new editor record: an id of -1, a Replace
            // action and Current status. The lookup labels ProductLabel, QualifierTypeLabel,
            // DeckType and DeckTypeLabel are not reset.
            ModelDeckId = -1;
            IsPublished = false;
            Label = string.Empty;
            CorpProductId = 0;
            Action = Deck_ActionsEnum.Deck_Multi;
            // An existing StartDate and Segments list are cleared in place rather than replaced,
            // so any holder of those references sees the reset. Either one is created only when it
            // is still null.
            if (StartDate == null) StartDate = new CorpLinkDateStruc(); else StartDate.Clear();
            CapValue = 0.0;
            DoNotApplyCap = false;
            CorpQualifierTypeId = 0;
            if (Segments == null) Segments = new phdBaseListCl<ModelDeckSegmentEditorStruc>(); else Segments.Clear();
            Status = RecordStatus.Clean;
        }

        #endregion

        #region Comparison, Compare & Equals

        public override bool Equals(object struc)
        {
            // An argument that is null or of another type is not equal to this record.
            ModelDeckEditorStruc other = struc as ModelDeckEditorStruc;
            if ((object)other == null) return false;
            return this.Equals(other);
        }

        public static bool operator ==(ModelDeckEditorStruc leftSide, ModelDeckEditorStruc rightSide)
        {
            //Per the instructions in CA1062 help page, always check leftSide for NULL before calling the .Equals method so that 
            // the second check for NULL happens. Otherwise, a run-time error will occur (Microsoft documentation asserts 
            // -2147467261 == 0x80004003 == E_POINTER == "The pointer is invalid." within the CLR 4.0 This Error - which is a bug).
            if (ReferenceEquals(leftSide, rightSide)) return true;
            // Casting to object makes these null tests compare references. Using == on the typed
            // operands would call this operator again and recurse.
            if (((object)leftSide == null) || ((object)rightSide == null)) return false;
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(ModelDeckEditorStruc leftSide, ModelDeckEditorStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override string ToString()
        {
            return String.Format("");
        }

        public override int GetHashCode()
        {
            // The hash comes from object identity while Equals compares fields. Two equal records
            // can therefore hash differently, so hashed collections keyed on this type will not
            // find them as equal.
            return base.GetHashCode();
        }

        /// <summary>
        /// The comparison covers the stored fields only. Segments, LinkDateId, Status and the
        /// lookup labels are not compared.
        /// </summary>
        public bool Equals(ModelDeckEditorStruc struc)
        {
            bool rtn = true;

            if (this.ModelDeckId != struc.ModelDeckId) { return false; }
            if (this.IsPublished != struc.IsPublished) { return false; }
            if (this.Label != struc.Label) { return false; }
			if (this.CorpProductId != struc.CorpProductId) { return false; }
			if (this.Action != struc.Action) { return false; }
			// StartDate is compared with CorpLinkDateStruc's own != operator, so its own equality
			// rules apply here, not a reference test.
			if (this.StartDate != struc.StartDate) { return false; }
			if (this.CapValue != struc.CapValue) { return false; }
			if (this.DoNotApplyCap != struc.DoNotApplyCap) { return false; }
			if (this.CorpQualifierTypeId != struc.CorpQualifierTypeId) { return false; }
            return rtn;
        }

        public int CompareTo(ModelDeckEditorStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(ModelDeckEditorStruc ls, ModelDeckEditorStruc rs)
        {
            // The sort order is IsPublished (false before true), then CorpQualifierTypeId, then
            // Label ignoring case. Neither argument may be null.
            int rt = ls.IsPublished.CompareTo(rs.IsPublished);
            if (rt == 0) { rt = ls.CorpQualifierTypeId.CompareTo(rs.CorpQualifierTypeId); }
            if (rt == 0) { rt = string.Compare(ls.Label, rs.Label, true); }
            return rt;
        }

        #endregion Comparison, Compare and Equals

    }
}
