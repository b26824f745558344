/*
 * Holds one product line of a phase configuration and converts it to and from the
 * ModelPhaseConfigProductsStruc record. On the way in, the record's formula list is flattened to a
 * single formula; on the way out, a list of at most one row is rebuilt. Products compare equal by
 * their settings: the label, ignoring case and surrounding spaces, the product type, the history
 * and projection bases, and the canonical formula. Ids and the XML and binary formula forms are
 * ignored.
 */
using System;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhaseConfig.Matching
{
    public class PhaseConfigProductModel : IPhaseConfigProductModel, IEquatable<IPhaseConfigProductModel>
    {
        public string Label { get; set; }

        public Product_TypesEnum ProductType { get; set; }

        public History_BasisEnum HistoryBasis { get; set; }

        public ProjectionBasisEnum ProjectionBasis { get; set; }

        public string XMLForm { get; set; }

        public byte[] BinForm { get; set; }

        public string CanonicalFormula { get; set; }

        public RecordStatus Status { get; set; }

        public int ModelPhaseConfigProductsId { get; set; }

        public int ModelPhaseConfigurationId { get; set; }

        public int CorpProductId { get; set; }

        public int ModelProductFormulaId { get; set; }

        public static explicit operator PhaseConfigProductModel(ModelPhaseConfigProductsStruc struc)
        {
            var model = new PhaseConfigProductModel();
            // A null record yields a model with default values, including a null BinForm and a
            // null CanonicalFormula.
            if(struc == null)
            {
                return model;
            }
            model.ModelPhaseConfigProductsId = struc.ModelPhaseConfigProductsId;
            model.ModelPhaseConfigurationId = struc.ModelPhaseConfigurationId;
            model.CorpProductId = struc.CorpProductId;
            model.Label = struc.ProductLabel;
            model.ProductType = struc.ProductType;
            model.HistoryBasis = struc.HistoryBasis;
            model.ProjectionBasis = struc.ProjectionBasis;
            // Only the first formula is read. With no formulas, XMLForm falls back to the record's
            // own XMLForm, BinForm to an empty array, the formula id to 0 and CanonicalFormula to
            // an empty string.
            model.XMLForm = struc.Formulas != null && struc.Formulas.Count > 0 ? struc.Formulas.FirstOrDefault().XMLForm : struc.XMLForm;
            model.BinForm = struc.Formulas != null && struc.Formulas.Count > 0 ? struc.Formulas.FirstOrDefault().BinForm : new byte[0];
            model.ModelProductFormulaId = struc.Formulas != null && struc.Formulas.Count > 0 ? struc.Formulas.FirstOrDefault().ModelProductFormulaId : 0;
            model.CanonicalFormula = struc.Formulas != null && struc.Formulas.Count > 0 ? struc.Formulas.FirstOrDefault().CanonicalFormula : "";

            return model;
        }

        public static explicit operator ModelPhaseConfigProductsStruc(PhaseConfigProductModel model)
        {
            var struc = new ModelPhaseConfigProductsStruc();
            // Cast to Object so the test is a reference check, because the overloaded == returns
            // false whenever either side is null.
            if((Object)model == null)
            {
                return struc;
            }
            struc.CorpProductId = model.CorpProductId;
            struc.ModelPhaseConfigurationId = model.ModelPhaseConfigurationId;
            struc.ModelPhaseConfigProductsId = model.ModelPhaseConfigProductsId;
            struc.ProductLabel = model.Label;
            struc.ProductType = model.ProductType;
            struc.HistoryBasis = model.HistoryBasis;
            struc.ProjectionBasis = model.ProjectionBasis;
            struc.XMLForm = model.XMLForm;
            struc.Status = model.Status;
            // Starts empty, so Formulas is never null on the returned record. It stays empty when
            // BinForm is the empty array that the inbound conversion sets when a record has no
            // formulas.
            var productFormulaStrucs = new phdBaseListCl<ModelProductFormulaStruc>();
            // A formula row is written only when BinForm has bytes. A null BinForm writes no row,
            // which can happen if it was assigned directly rather than set by the conversion.
            if(model.BinForm != null && model.BinForm.Length != 0)
            {
                // The single formula row reuses the product's XMLForm and Status and carries the
                // formula id, which is 0 when the model came from a record without formulas.
                productFormulaStrucs.Add(new ModelProductFormulaStruc()
                {
                    XMLForm = model.XMLForm,
                    BinForm = model.BinForm,
                    Status = model.Status,
                    ModelProductFormulaId = model.ModelProductFormulaId
                });
            }
            struc.Formulas = productFormulaStrucs;
            return struc;
        }

        #region :: Overrides ::
        /// <summary>
        /// A null operand gives false, even when both are null. Both Labels must be non-null,
        /// because Trim on a null Label throws NullReferenceException.
        /// </summary>
        public static bool operator == (PhaseConfigProductModel first, PhaseConfigProductModel second)
        {
            if ((Object)first == null || (Object)second == null)
            {
                return false;
            }
            
            // Example: the labels " Sales " and "sales" match after Trim and ToLower. The
            // canonical formula, by contrast, must match exactly, including case.
            return ((first.Label.Trim().ToLower() == second.Label.Trim().ToLower()) &&
                    (first.ProductType == second.ProductType) &&
                    (first.HistoryBasis == second.HistoryBasis) &&
                    (first.ProjectionBasis == second.ProjectionBasis) &&
                    (first.CanonicalFormula == second.CanonicalFormula));
        }

        /// <summary>
        /// Returns true for any null operand. Otherwise it negates each comparison made by ==, so
        /// for non-null operands it is always the exact opposite of ==.
        /// </summary>
        public static bool operator != (PhaseConfigProductModel first, PhaseConfigProductModel second)
        {
            if ((Object)first == null || (Object)second == null)
            {
                return true;
            }            
            return((first.Label.Trim().ToLower() != second.Label.Trim().ToLower())||
                    (first.ProductType != second.ProductType) ||
                    (first.HistoryBasis != second.HistoryBasis) ||
                    (first.ProjectionBasis != second.ProjectionBasis) ||
                    (first.CanonicalFormula != second.CanonicalFormula));
        }

        /// <summary>
        /// Same comparison as ==, reached through the interface. A null Label on either side
        /// throws.
        /// </summary>
        public bool Equals(IPhaseConfigProductModel other)
        {
            if (other == null)
            {
                return false;
            }

            return ((Label.Trim().ToLower() == other.Label.Trim().ToLower()) &&
                    (ProductType == other.ProductType) &&
                    (HistoryBasis == other.HistoryBasis) &&
                    (ProjectionBasis == other.ProjectionBasis) &&
                    (CanonicalFormula == other.CanonicalFormula));
        }

        public override bool Equals(object obj)
        {
            // Objects that are not an IPhaseConfigProductModel become null through as, so they
            // compare unequal.
            return Equals(obj as IPhaseConfigProductModel);
        }

        public override int GetHashCode()
        {
            // Combines the same settings that Equals compares, so products equal by settings
            // get the same hash code.
            unchecked
            {
                // Multiply-by-31-and-add scheme starting from 17. Because of unchecked, the value
                // wraps past int.MaxValue instead of throwing. Unlike Equals, a null Label is
                // treated here as an empty string.
                int hash = 17;
                hash = hash * 31 + (Label ?? "").Trim().ToLower().GetHashCode();
                hash = hash * 31 + ProductType.GetHashCode();
                hash = hash * 31 + HistoryBasis.GetHashCode();
                hash = hash * 31 + ProjectionBasis.GetHashCode();
                hash = hash * 31 + (CanonicalFormula == null ? 0 : CanonicalFormula.GetHashCode());
                return hash;
            }
        }
        #endregion
    }
}
