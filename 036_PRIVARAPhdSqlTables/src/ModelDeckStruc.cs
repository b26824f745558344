using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;

namespace PRIVARA.PhdSql.Tables
{

    #region ModelDeckStruc class
    
    /// <summary>A data structure for holding model deck information.</summary>
    public class ModelDeckStruc : IEquatable<ModelDeckStruc>, IComparer<ModelDeckStruc>, IComparable<ModelDeckStruc>, IModelDeck
    {
        /// <summary>Initializes a new instance of the <see cref="ModelDeckStruc"/> class.</summary>
        public ModelDeckStruc() {}

        /// <summary>ModelDeck Identifier.  See <see cref="CorpDeckTypesId"/> for ModelDeckTypeId.</summary>
        public Int32 ModelDeckId { get; set; }

        /// <summary>CorpDeckTypes Identifier.  See <see cref="ModelDeckId"/> for the <c>Id</c> of the model deck itself.  </summary>
        public Int32 CorpDeckTypesId { get; set; }

        /// <summary>Is the ModelDeck Published.</summary>
        public Boolean IsPublished { get; set; }

        /// <summary>Label for the ModelDeck.</summary>
        public String Label { get; set; }

        /// <summary>CorpProduct Identifier.</summary>
        public Int32 CorpProductId { get; set; }

        /// <summary>CorpDeckType Identifier.</summary>
        public Int32 CorpDeckTypeId { get; set; }

        /// <summary>Sequence of the ModelDeck.  Decks will be ordered relative to other decks in the collection with the same product.</summary>
        public Int32 Sequence { get; set; }

        /// <summary>What is to be done with the ModelDeck.</summary>
        public Deck_ActionsEnum Action { get; set; }

        /// <summary>The valie of the cap.</summary>
        public Double CapValue { get; set; }

        /// <summary>CaseProductStream Identifier.</summary>
        public Int32 CaseProductStreamId { get; set; }

        /// <summary>Product Stream Identifier.</summary>
        public Int32 ProdStreamId { get; set; }

        /// <summary>Deck Qualifier Types Identifier.</summary>
        public Int32 CorpQualfierTypesId { get; set; }

        /// <summary>Link date identifier.</summary>
        public Int32 LinkDateId { get; set; }

        /// <summary>Startdate for the ModelDeck, as a Linkdate structure.</summary>
        public CorpLinkDateStruc StartDate { get; set; }

        /// <summary>Access the StartDate as an ILinkDate interface.</summary>
        public ILinkDate StartDateInterface { get { return StartDate; } }

        /// <summary>ModelDeckSegmentStructs stored in ModelDeckSegmentList.</summary>
        public ModelDeckSegmentListCl ModelDeckSegmentList;                
        
        /// <summary>Access the ModelDeckSegmentList as a list of IModelDeckSegment interfaces.</summary>
        public IList<IModelDeckSegment> ModelDeckSegmentListInterface { get { return ModelDeckSegmentList.Cast<IModelDeckSegment>().ToList(); } }

        /// <summary>Holds the record status of the data struct.</summary>
        public RecordStatus Status { get; set; }

        /// <summary>Identiifer of the next inserted model deck, a looping counter that will correspond to the next identifier assigned in the DB.</summary>
        private Int32 nextInsertedId;
        public Int32 NextInsertedId
        {
            get { return nextInsertedId; }
            set { nextInsertedId = value; }
        }

        /// <summary>Is this ModelDeck Type energy.</summary>
        public Boolean IsEnergy { get; set; }

        public String CurrencyLabel { get; set; }
        public Int32 CurrencyId { get; set; }
        public String DUnitLabel { get; set; }
        public Int32 DUnitId { get; set; }
        public String UnitLabel { get; set; }
        public Int32 UnitId { get; set; }

        public String ProductLabel { get; set; }
        public String DeckTypeLabel { get; set; }
        public Boolean DoNotApplyCap { get; set; }
        public CorpQualifierTypeEnum CorpQualifierTypeId { get; set; }

        /// <summary>Is this Deck FixedEscalation.</summary>
        public Boolean FixedEscalation { get; set; }
        /// <summary>Is this Deck Held until it reached its first MajorCap.</summary>
        public Boolean UntilMajorCap { get; set; }

        /// <summary>Resets all fields to their intialization values.</summary>
        public void Clear()
        {
            // Unlike the other records, ModelDeckStruc has no constructor that calls Clear, so
            // StartDate and ModelDeckSegmentList stay null until they are set.
            ModelDeckId = -1;
            CorpDeckTypesId = 0;
            IsPublished = false;
            Label = String.Empty;
            CorpProductId = 0;
            CorpDeckTypeId = 0;
            Sequence = 0;
            Action = Deck_ActionsEnum.None;
            CapValue = 0;
            NextInsertedId = 0;
            IsEnergy = false;
            // An existing StartDate object is reset in place rather than replaced, so other
            // holders of that reference see it cleared.
            if(StartDate == null)
                StartDate = new CorpLinkDateStruc();
            else
                StartDate.Clear();
            // Status is a plain auto-property here, so no event fires from any status change on a
            // deck.
            Status = RecordStatus.Clean;
        }

        /// <summary>Override of base <c>equality</c> test to 'unbox' variable and call typed method.</summary>
        public override Boolean Equals(object struc)
        {
            // A null or non-ModelDeckStruc argument is never equal.
            ModelDeckStruc other = struc as ModelDeckStruc;
            if ((object)other == null)
                return false;
            return Equals(other);
        }

        /// <summary>Overrides for <c>==</c> and <c>!=</c></summary>
        public static bool operator ==(ModelDeckStruc leftSide, ModelDeckStruc rightSide)
        {
            if (ReferenceEquals(leftSide, rightSide))
                return true;
            else if ((object)leftSide == null || (object)rightSide == null)
                return false;

            return leftSide.Equals(rightSide);
        }
        ///<inheritdoc/>
        public static bool operator !=(ModelDeckStruc leftSide, ModelDeckStruc rightSide)
        {
            if (ReferenceEquals(leftSide, rightSide))
                return false;
            else if ((object)leftSide == null || (object)rightSide == null)
                return true;

            return !leftSide.Equals(rightSide);
        }

        /// <summary>Create a shallow copy of <c>this</c>.</summary>
        public ModelDeckStruc ShallowClone() { return (ModelDeckStruc)this.MemberwiseClone(); }
        ///<inheritdoc/>
        public override String ToString()
        {
            return String.Empty;
        }
        ///<inheritdoc/>
        public override Int32 GetHashCode()
        {
            // Equal decks can have different hash codes, because the hash comes from object
            // identity.
            return base.GetHashCode();
        }


        /// <summary>Checks if one <c>ModelDeckStruc</c> equals another based on the ModelDeckId, CorpDeckTypeID, and the other compared fields.</summary>
        /// <remarks>Returns <c>true</c> in the event that all compared fields are equal, otherwise <c>false</c>.</remarks>
        public Boolean Equals(ModelDeckStruc struc)
        {
            Boolean returnVal = true;
            
            // The currency, unit, label-text, qualifier, escalation and segment fields do not
            // count toward equality.
            if (ModelDeckId != struc.ModelDeckId)
                return false;
            if (CorpDeckTypesId != struc.CorpDeckTypesId)
                return false;
            if (IsPublished != struc.IsPublished)
                return false;
            if (Label != struc.Label)
                return false;
            if (CorpProductId != struc.CorpProductId)
                return false;
            if (CorpDeckTypeId != struc.CorpDeckTypeId)
                return false;
            if (Sequence != struc.Sequence)
                return false;
            if (Action != struc.Action)
                return false;
            // StartDate is compared with the != operator defined for CorpLinkDateStruc, or by
            // reference if that type defines none.
            if (StartDate != struc.StartDate)
                return false;
            if (CapValue != struc.CapValue)
                return false;
            if (IsEnergy != struc.IsEnergy)
                return false;

            return returnVal;
        }


        /** IComparable<ModelDeckStruc> member. */
        ///<inheritdoc/>
        public Int32 CompareTo(ModelDeckStruc ls)
        {
            return Compare(this, ls);
        }


        /** IComparer<ModelDeckStruc> members. */
        ///<inheritdoc/>
        public Int32 Compare(ModelDeckStruc ls, ModelDeckStruc rs)
        {
            // Decks sort by ModelDeckId only; Sequence is not used here.
            return ls.ModelDeckId.CompareTo(rs.ModelDeckId);
        }
    }
    #endregion
}
