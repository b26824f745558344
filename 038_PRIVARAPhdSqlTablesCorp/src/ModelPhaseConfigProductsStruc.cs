/*
 * Holds one product row of a model phase configuration: its own id, the owning configuration id,
 * the product id and the projection and history bases, plus a Formulas list and display fields
 * that travel with it. Equals looks only at the five stored fields, while Compare sorts by
 * configuration id and then product id, so two rows that compare as 0 can still be unequal. The
 * configuration's GetHashStringValue reads ProductLabel, ProductType, HistoryBasis,
 * ProjectionBasis and Formulas from instances of this type.
 */
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using System;
using System.Collections.Generic;

namespace PRIVARA.PhdSql.Tables.Corp
{
    public class ModelPhaseConfigProductsStruc : RecordStatusClass<ModelPhaseConfigProductsStruc>,
                            IEquatable<ModelPhaseConfigProductsStruc>, IComparer<ModelPhaseConfigProductsStruc>,
                            IComparable<ModelPhaseConfigProductsStruc>
    {

        #region Live Members

        public int ModelPhaseConfigProductsId {  get; set; }

        public int ModelPhaseConfigurationId {  get; set; }

        public int CorpProductId {  get; set; }

        public ProjectionBasisEnum ProjectionBasis {  get; set; }

        public History_BasisEnum HistoryBasis {  get; set; }

        #endregion

        #region Navigation Properties

        /// <summary>
        /// Child formulas; the configuration hash calls Where on this list and skips entries whose
        /// Status is Delete, so it must be non-null whenever UpdateSha256Hash runs.
        /// </summary>
        public phdBaseListCl<ModelProductFormulaStruc> Formulas { get; set; }

        #endregion

        #region Helper Properties

        /// <summary>
        /// The helper properties below are not part of Equals or Compare; ProductLabel and
        /// ProductType still feed the configuration hash, so changing them changes the hash.
        /// </summary>
        public string ProjectionBasisLabel { get; set; }
        
        public string HistoryBasisLabel { get; set; }

        public string XMLForm { get; set; }

        public string ProductLabel { get; set; }

        public Product_TypesEnum ProductType { get; set; }

        #endregion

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

        /// <summary>
        /// Sets -1 for the row's own id and 0 for both foreign ids, then sets Status last; bases,
        /// Formulas and the helper properties keep their values.
        /// </summary>
        public void Clear()
        {
            ModelPhaseConfigProductsId = -1;
            ModelPhaseConfigurationId = 0;
            CorpProductId = 0;
            Status = RecordStatus.Clean;
        }


        /// <summary>
        /// Another type or null compares as not equal.
        /// </summary>
        public override bool Equals(Object struc)
        {
            return Equals(struc as ModelPhaseConfigProductsStruc);
        }

        /// <summary>
        /// The reference check makes two nulls equal, a single null side is unequal, and otherwise
        /// field equality decides.
        /// </summary>
        public static bool operator ==(ModelPhaseConfigProductsStruc leftSide, ModelPhaseConfigProductsStruc rightSide)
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

        /// <summary>
        /// The negation of ==, so null sides are handled the same way.
        /// </summary>
        public static bool operator !=(ModelPhaseConfigProductsStruc leftSide, ModelPhaseConfigProductsStruc rightSide)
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
        /// Checks the five stored fields in order and stops at the first difference; a null
        /// argument returns false, and Formulas and the helper properties are ignored.
        /// </summary>
        public bool Equals(ModelPhaseConfigProductsStruc struc)
        {
            bool ok = true;
            if ((object)struc == null)
            {
                return false;
            }
            if (ModelPhaseConfigProductsId != struc.ModelPhaseConfigProductsId)
            {
                return false;
            }
            if (ModelPhaseConfigurationId != struc.ModelPhaseConfigurationId)
            {
                return false;
            }
            if (CorpProductId != struc.CorpProductId)
            {
                return false;
            }
            if (ProjectionBasis != struc.ProjectionBasis)
            {
                return false;
            }
            if (HistoryBasis != struc.HistoryBasis)
            {
                return false;
            }
            return ok;
        }

        public int CompareTo(ModelPhaseConfigProductsStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Orders by configuration id and uses product id only on a tie, e.g. (5, 12) sorts before
        /// (5, 30), and both sort before (6, 1); the row's own id plays no part.
        /// </summary>
        public int Compare(ModelPhaseConfigProductsStruc ls, ModelPhaseConfigProductsStruc rs)
        {
            int flag = ls.ModelPhaseConfigurationId.CompareTo(rs.ModelPhaseConfigurationId);
            if (flag == 0)
            {
                flag = ls.CorpProductId.CompareTo(rs.CorpProductId);
            }
            return flag;
        }

        public ModelPhaseConfigProductsStruc ShallowClone()
        {
            // MemberwiseClone copies references, so the clone shares the same Formulas list object
            // with the source.
            return (ModelPhaseConfigProductsStruc)this.MemberwiseClone();
        }

    }
}
