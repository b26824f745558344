/*
 * Holds one phase configuration and its product list, converting both ways to and from the
 * ModelPhaseConfigurationStruc record, with each product going through PhaseConfigProductModel's
 * own conversions. Two configurations count as equal only when both carry the same non-empty
 * Sha256Hash. Ids, label, flags and products play no part in that comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhaseConfig.Matching
{
    public class PhaseConfigModel : IPhaseConfigModel, IEquatable<IPhaseConfigModel>
    {
        public PhaseAttributesEnum PhaseAttribute { get; set; }

        public int MajorPhaseId { get; set; }

        public string Sha256Hash { get; set; }

        /// <summary>
        /// Backing list for Products. It is null before the first read, or after the setter was
        /// given null.
        /// </summary>
        private IList<IPhaseConfigProductModel> _products;

        public RecordStatus Status { get; set; }

        public string Label { get; set; }

        public bool IsDefault { get; set; }

        public IList<IPhaseConfigProductModel> Products
        {
            get
            {
                // Creates an empty list on first read, so Products never returns null and callers
                // can add to it straight away, even after it was set to null.
                if (_products == null)
                {
                    _products = new List<IPhaseConfigProductModel>();
                }
                return _products;     
            }
            set { _products = value; }
        }

        public int ModelPhaseConfigurationId { get; set; }

        public int MinorPhaseId { get; set; }

        public bool DoNotDelete { get; set; }

        public static explicit operator PhaseConfigModel(ModelPhaseConfigurationStruc struc)
        {
            var model = new PhaseConfigModel();
            // A null record gives a model with default values and an empty product list, not null.
            if(struc == null)
            {
                return model;
            }
            model.ModelPhaseConfigurationId = struc.ModelPhaseConfigurationId;
            model.PhaseAttribute = struc.PhaseAttribute;
            model.MajorPhaseId = struc.MajorPhaseId;
            model.Sha256Hash = struc.SHA256Hash;
            model.Label = struc.Label;
            model.IsDefault = struc.IsDefault;
            model.MinorPhaseId = struc.MinorPhaseId;
            model.DoNotDelete = struc.DoNotDelete;
            // Each product record goes through PhaseConfigProductModel's explicit conversion,
            // which takes its formula fields from the record's first formula.
            model.Products = struc.Products.Select(p => (PhaseConfigProductModel)p).ToList<IPhaseConfigProductModel>();
            return model;
        }

        public static explicit operator ModelPhaseConfigurationStruc(PhaseConfigModel model)
        {
            var struc = new ModelPhaseConfigurationStruc();
            // Cast to Object so the null test is a reference check. The overloaded == below
            // returns false for any null operand, so it would hide a null model.
            if ((Object)model == null)
            {
                return struc;
            }
            struc.ModelPhaseConfigurationId = model.ModelPhaseConfigurationId;
            struc.PhaseAttribute = model.PhaseAttribute;
            struc.MajorPhaseId = model.MajorPhaseId;
            struc.SHA256Hash = model.Sha256Hash;
            struc.Status = model.Status;
            struc.Label = model.Label;
            struc.IsDefault = model.IsDefault;
            struc.DoNotDelete = model.DoNotDelete;
            struc.MinorPhaseId = model.MinorPhaseId;
            var modelPhaseConfigProductsStrucs = new phdBaseListCl<ModelPhaseConfigProductsStruc>();
            foreach (var iPhaseConfigProductModel in model.Products)
            {
                // Every product must be a PhaseConfigProductModel. Any other
                // IPhaseConfigProductModel implementation makes this cast throw
                // InvalidCastException.
                var modelPhaseConfigProductsStruc = (ModelPhaseConfigProductsStruc)(PhaseConfigProductModel)iPhaseConfigProductModel;
                modelPhaseConfigProductsStrucs.Add(modelPhaseConfigProductsStruc);
            }
            struc.Products = modelPhaseConfigProductsStrucs;
            return struc;
        }

        #region :: Overrides ::
        /// <summary>
        /// Compares only Sha256Hash. A null operand or a null or empty hash gives false, so two
        /// nulls, or a model without a hash compared with itself, are not equal.
        /// </summary>
        public static bool operator == (PhaseConfigModel first, PhaseConfigModel second)
        {
            if((Object)first == null || (Object)second == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(first.Sha256Hash) || string.IsNullOrEmpty(second.Sha256Hash))
            {
                return false;
            }
            return (first.Sha256Hash == second.Sha256Hash);
        }

        /// <summary>
        /// Mirrors ==, returning true in each case where == returns false.
        /// </summary>
        public static bool operator != (PhaseConfigModel first, PhaseConfigModel second)
        {
            if ((Object)first == null || (Object)second == null)
            {
                return true;
            }
            if (string.IsNullOrEmpty(first.Sha256Hash) || string.IsNullOrEmpty(second.Sha256Hash))
            {
                return true;
            }
            return (first.Sha256Hash != second.Sha256Hash);
        }

        public bool Equals(IPhaseConfigModel other)
        {
            if (other == null)
            {
                return false;
            }
            if(string.IsNullOrEmpty(Sha256Hash) || string.IsNullOrEmpty(other.Sha256Hash))
            {
                return false;
            }
            return (Sha256Hash == other.Sha256Hash);
        }

        public override bool Equals(object obj)
        {
            // An object that is not an IPhaseConfigModel becomes null through as, so it compares
            // unequal.
            return Equals(obj as IPhaseConfigModel);
        }

        public override int GetHashCode()
        {
            // Hashes only Sha256Hash, the one field Equals compares. A null hash gives 0.
            return Sha256Hash == null ? 0 : Sha256Hash.GetHashCode();
        }
        #endregion
    }
}
