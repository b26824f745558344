using System;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// This class holds the per-product forecast settings. Setting Status fires "updateQualList"
    /// through the shared event manager.
    /// </summary>
    public class ProductPropertiesStruc : IComparable<ProductPropertiesStruc>
    {
        private PhdEventMgrCl evtMgr;
        private RecordStatus status;

        /// <summary>
        /// Gets and sets the CaseProjectionQualifierId property
        /// </summary>
        public int CaseProjectionQualifierId { get; set; }
        /// <summary>
        /// Gets and sets the CaseCaseId property
        /// </summary>
        public int CaseCaseId { get; set; }
        /// <summary>
        /// Gets and sets the CorpQualifierId property
        /// </summary>
        public int CorpQualifierId { get; set; }
        /// <summary>
        /// Gets and sets the ProjectionHasPrecedence property
        /// </summary>
        public bool ProjectionHasPrecedence { get; set; }
        /// <summary>
        /// Gets and sets the ProductId property, property is not a part of the dbImg
        /// </summary>
        public int ProductId { get; set; }
        /// <summary>
        /// Gets and sets the Product Label property. This property is not a part of the dbImg but is readily available in
        /// in the dbo.Product Table and therefore will be loaded and cached during a load from cach session. During a load 
        /// from data layer, this property will be padded with a value by the data layer object.
        /// </summary>
        public string ProductLabel { get; set; }
        /// <summary>
        /// Gets and sets the Product Type property. This property is not a part of the dbImg but is readily available in
        /// in the dbo.Product Table and therefore will be loaded and cached during a load from cach session. During a load 
        /// from data layer, this property will be padded with a value by the data layer object.
        /// </summary>
        public Product_TypesEnum TypeOfProduct { get; set; }
        /// <summary>
        /// Gets and sets the Product Type Label. This property is not a part of the dbImg, Label is calulated based on the product type.
        /// During a load from the data layer the value needs to be determined from product type. For a cached session the value is a 
        /// readilly available property.
        /// </summary>
        public string TypeOfProductLabel { get; set; }
        /// <summary>
        /// Gets and sets the HistoryBasis property. This property is not a part of the dbImg but is readily available in the
        /// ModelPhasePropertiesStruc - Note that this property does not come from the dbo.ModelPhase table.
        /// </summary>
        public History_BasisEnum HistoryBasis { get; set; }
        /// <summary>
        /// Gets and sets the ProjectionBasis property. This property is not a part of the dbImg but is readily available in the
        /// ModelPhasePropertiesStruc - Note that this property does not come from the dbo.ModelPhase table.
        /// </summary>
        public Projection_BasisEnum ProjectionBasis { get; set; }
        /// <summary>
        /// Gets and sets the NUnitId property. This property is not a part of dbImg but is readily available in the Model designation
        /// window and is the only record of CorpNadaUnitId in the active window structure.
        /// </summary>
        public int NUnitId { get; internal set; }
        /// <summary>
        /// Gets and sets the NUnitLabel property. THis property is not a part of dbImg but is readily available in the
        /// forecasting program and in the cached data and is the only record of CorpNadaUnitLabel in the active window structure.
        /// </summary>
        public string NUnitLabel { get; internal set; }
        /// <summary>
        /// Gets and sets DUnitId property. This property is not a part of the dbImg class but is readily available in the model designation
        /// window and is the only record of CorpDepDecUnitId in the active window structure.
        /// </summary>
        public int DUnitId { get; internal set; }
        /// <summary>
        /// Gets and sets the DUnitLabel property. This property is not a part of the dbImg but is readily available in the forecasting program.
        /// It is the only record of the depreciable units label in the active window structure.
        /// </summary>
        public string DUnitLabel { get; internal set; }
        /// <summary>
        /// Gets the ModelPhaseConfigId property, property is not a part of the dbImg
        /// </summary>
        public int ModelPhaseConfigId { get; internal set; }
        public string XMLForm { get; set; }
        public string Formula { get; set; }
        /// <summary>
        /// XMLForm, Formula, BinForm and IsConfigured are not touched by Clear, Equals or Compare.
        /// </summary>
        public byte[] BinForm { get; set; }
        public bool IsConfigured { get; internal set; }
        /// <summary>
        /// Get and sets the value of the ProductEvaluationOrder from the active window.
        /// This property is not a part of the dbImg, property contains the ProductEvaluationOrder of items in 
        /// the active window.
        /// </summary>
        public int EvaluationOrder { get; set; }
        public RecordStatus Status 
        {
            get { return status; }
            set
            {
                // Once the status is InsertPending, later assignments are ignored, so that status
                // stays until a new instance is made. The event still fires on every set, even
                // when the value did not change.
                if (status != RecordStatus.Insert)
                {
                    status = value;
                }
                //Fire events so main program knows to update database.
                PhdDbEventArgs<ProductPropertiesStruc> args = new PhdDbEventArgs<ProductPropertiesStruc>(this, "elementUpd");
                // This runs on every assignment, including the one in Clear, so clearing a record
                // also raises "updateQualList". It needs evtMgr, which is set only in the
                // constructor.
                evtMgr.Fire("updateQualList", this, args);
            }
        }
        #region Constructor
        /// <summary>
        /// The event manager has to be captured before Status is first set. Otherwise the setter
        /// would fail on a null evtMgr.
        /// </summary>
        public ProductPropertiesStruc()
        {
            //Allow events to be fired for any record changes in this structure.
            evtMgr = PhdEventMgrCl.EventManager;
        }
        #endregion Constructor

        #region Methods

        /// <summary>
        /// Only the four stored fields and Status are reset. The product, basis, unit and formula
        /// fields keep their values.
        /// </summary>
        public void Clear()
        {
            CaseProjectionQualifierId = -1;
            CaseCaseId = 0;
            CorpQualifierId = 0;
            ProjectionHasPrecedence = false;
            Status = RecordStatus.Clean;
        }

        #endregion Methods
        #region Comparison, Compare & Equals

        public override bool Equals(object struc)
        {
            return this.Equals((ProductPropertiesStruc)struc);
        }

        public static bool operator ==(ProductPropertiesStruc leftSide, ProductPropertiesStruc rightSide)
        {
            //Per the instructions in CA1062 help page, always check leftSide for NULL before calling the .Equals method so that 
            // the second check for NULL happens. Otherwise, a run-time error will occur (Microsoft documentation asserts 
            // -2147467261 == 0x80004003 == E_POINTER == "The pointer is invalid." within the CLR 4.0 This Error - which is a bug).
            if (ReferenceEquals(leftSide, rightSide)) return true;
            if (((object)leftSide == null) || ((object)rightSide == null)) return false;
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(ProductPropertiesStruc leftSide, ProductPropertiesStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override string ToString()
        {
            return String.Format("");
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + CaseProjectionQualifierId;
                hash = hash * 31 + CaseCaseId;
                hash = hash * 31 + CorpQualifierId;
                hash = hash * 31 + (ProjectionHasPrecedence ? 1 : 0);
                return hash;
            }
        }

        /// <summary>
        /// Equality covers only the four stored qualifier fields. Two settings records for
        /// different products can compare equal.
        /// </summary>
        public bool Equals(ProductPropertiesStruc struc)
        {
            bool rtn = true;

            if (this.CaseProjectionQualifierId != struc.CaseProjectionQualifierId) { return false; }
            if (this.CaseCaseId != struc.CaseCaseId) { return false; }
            if (this.CorpQualifierId != struc.CorpQualifierId) { return false; }
            if (this.ProjectionHasPrecedence != struc.ProjectionHasPrecedence) { return false; }

            return rtn;
        }

        public int CompareTo(ProductPropertiesStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(ProductPropertiesStruc ls, ProductPropertiesStruc rs)
        {
            int rt = 0;
            // The sort order is product type, then product label (culture-sensitive and
            // case-sensitive). A null ProductLabel on the left throws NullReferenceException.
            rt = ls.TypeOfProduct.CompareTo(rs.TypeOfProduct);
            if (rt == 0) { rt = ls.ProductLabel.CompareTo(rs.ProductLabel); }
              
            return rt;
        }

        #endregion
    }
}
