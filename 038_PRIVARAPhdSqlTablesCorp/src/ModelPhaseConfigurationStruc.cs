/*
 * Represents one model phase configuration with its product rows and can fingerprint its content
 * with SHA-256. UpdateSha256Hash builds a JSON-like text from the phase attribute, the major phase
 * and every product and formula not marked Delete, hashes its UTF-8 bytes and stores the result as
 * lowercase hex in SHA256Hash. Clear resets the stored fields and hands the helper labels and the
 * Products list to ClearAdditional, and Equals likewise ends in EqualsAdditional, so a new helper
 * member needs handling in both. Ordering is by Label alone, ignoring case.
 */
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Linq;

namespace PRIVARA.PhdSql.Tables.Corp
{
    public class ModelPhaseConfigurationStruc : RecordStatusClass<ModelPhaseConfigurationStruc>,
                        IEquatable<ModelPhaseConfigurationStruc>, IComparer<ModelPhaseConfigurationStruc>,
                        IComparable<ModelPhaseConfigurationStruc>
    {

        #region Live Members

        public int ModelPhaseConfigurationId {  get; set; }

        public string Label {  get; set; }

        public int MajorPhaseId {  get; set; }

        public int MinorPhaseId {  get; set; }

        public bool IsDefault {  get; set; }

        public bool DoNotDelete {  get; set; }

        public PhaseAttributesEnum PhaseAttribute {  get; set; }

        /// <summary>
        /// Written only by UpdateSha256Hash; Clear does not reset it and Equals does not compare
        /// it, so it keeps its old value until the hash is recomputed.
        /// </summary>
        public string SHA256Hash { get; set; }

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
        /// Sets -1 for the id and defaults for the other stored fields, then ClearAdditional resets
        /// the labels and empties Products before Status is set to Clean.
        /// </summary>
        public void Clear()
        {
            ModelPhaseConfigurationId = -1;
            Label = string.Empty;
            MajorPhaseId = 0;
            MinorPhaseId = 0;
            IsDefault = false;
            DoNotDelete = false;
            PhaseAttribute = PhaseAttributesEnum.None;
            ClearAdditional();
            Status = RecordStatus.Clean;
        }


        public override bool Equals(Object struc)
        {
            return Equals((ModelPhaseConfigurationStruc)struc);
        }

        public static bool operator ==(ModelPhaseConfigurationStruc leftSide, ModelPhaseConfigurationStruc rightSide)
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

        public static bool operator !=(ModelPhaseConfigurationStruc leftSide, ModelPhaseConfigurationStruc rightSide)
        {
            // Defined as the negation of ==, so null operands are handled the same way.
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
        /// Compares the seven stored fields in order, with Label compared case-sensitively, then
        /// defers to EqualsAdditional, which compares the helper labels ignoring case. Products and
        /// SHA256Hash are not compared, and the argument must not be null.
        /// </summary>
        public bool Equals(ModelPhaseConfigurationStruc struc)
        {
            if (ModelPhaseConfigurationId != struc.ModelPhaseConfigurationId)
            {
                return false;
            }
            if (Label != struc.Label)
            {
                return false;
            }
            if (MajorPhaseId != struc.MajorPhaseId)
            {
                return false;
            }
            if (MinorPhaseId != struc.MinorPhaseId)
            {
                return false;
            }
            if (IsDefault != struc.IsDefault)
            {
                return false;
            }
            if (DoNotDelete != struc.DoNotDelete)
            {
                return false;
            }
            if (PhaseAttribute != struc.PhaseAttribute)
            {
                return false;
            }
            return EqualsAdditional(struc);
        }

        public int CompareTo(ModelPhaseConfigurationStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Case-insensitive label order, so "alpha" and "Alpha" compare as 0; ids and phases play
        /// no part.
        /// </summary>
        public int Compare(ModelPhaseConfigurationStruc ls, ModelPhaseConfigurationStruc rs)
        {
            return String.Compare(ls.Label, rs.Label, true);
        }

        /// <summary>
        /// Only PhaseAttribute, MajorPhaseId and, for each live product, its label, type, history
        /// basis, projection basis and the canonical form of each live formula go into the text.
        /// MinorPhaseId, Label and all ids do not, so changing them leaves the hash unchanged. Enum
        /// values are written by name, so renaming an enum member changes the hash.
        /// </summary>
        private string GetHashStringValue()
        {
            //Build the hash string value (case and order of properties matters)
            var strBldr = new StringBuilder();
            strBldr.Append("{ ");
            strBldr.Append(@"""Phase Attribute"": ");
            strBldr.Append(@"""" + this.PhaseAttribute.ToString() + @""", ");

            strBldr.Append(@"""Major Phase"": ");
            strBldr.Append(@"""" + MajorPhaseId.ToString() + @""", ");

            //add the products
            strBldr.Append(@"""Products"": [{");
            // Products marked Delete are skipped, so a removal that has not yet been saved already
            // changes the hash.
            foreach (ModelPhaseConfigProductsStruc pcp in this.Products.Where(p => p.Status != RecordStatus.Delete))
            {
                strBldr.Append(@"""Label"": ");
                strBldr.Append(@"""" + pcp.ProductLabel + @""", ");

                strBldr.Append(@"""Type"": ");
                strBldr.Append(@"""" + pcp.ProductType.ToString() + @""", ");

                strBldr.Append(@"""History Basis"": ");
                strBldr.Append(@"""" + pcp.HistoryBasis.ToString() + @""", ");

                strBldr.Append(@"""Forecast Basis"": ");
                strBldr.Append(@"""" + pcp.ProjectionBasis.ToString() + @""", ");

                //add the formula
                strBldr.Append(@"""Formula"": [{");
                // Each live formula adds only its CanonicalFormula, which the formula's XMLForm
                // setter derives, so two XML texts with the same canonical form add the same text.
                foreach (ModelProductFormulaStruc pf in pcp.Formulas.Where(f => f.Status != RecordStatus.Delete))
                {
                    strBldr.Append(@"""Canonical Formula"": ");
                    strBldr.Append(@"""" + pf.CanonicalFormula + @""" ");
                }
                strBldr.Append("}]");
            }
            strBldr.Append("}] }");

            return strBldr.ToString();
        }

        /// <summary>
        /// The hash reflects Products and their Formulas, so those must be loaded first. SHA-256
        /// gives 32 bytes, which become 64 lowercase hex characters.
        /// </summary>
        public void UpdateSha256Hash()
        {
            string textToHash = GetHashStringValue();
            // Create a SHA256   
            using (SHA256 sha256Hash = SHA256.Create())
            {
                // ComputeHash - returns byte array  
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(textToHash));
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    // x2 writes each byte as two lowercase hex digits with a leading zero, e.g.
                    // byte 10 becomes 0a.
                    builder.Append(bytes[i].ToString("x2"));
                }
                SHA256Hash = builder.ToString();
            }
        }

        #region Helper Properties

        public string MajorLabel { get; set; }

        public string MinorLabel { get; set; }

        /// <summary>
        /// Backing field that ClearAdditional reads directly, creating the list when it is null and
        /// emptying it otherwise.
        /// </summary>
        phdBaseListCl<ModelPhaseConfigProductsStruc> products;
        public phdBaseListCl<ModelPhaseConfigProductsStruc> Products {
            get
            {
                return products;
            }
            set
            {
                products = value;
            }
        }

        #endregion

        #region Shallow Clone

        public ModelPhaseConfigurationStruc ShallowClone()
        {
            // The clone shares the same Products list object as the source, so adding or removing
            // products through either one affects both.
            return (ModelPhaseConfigurationStruc)this.MemberwiseClone();
        }

        #endregion

        #region others

        /// <summary>
        /// Called by Clear. Emptying an existing list with Clear, rather than replacing it, keeps
        /// other references to that list pointing at the same, now empty, list.
        /// </summary>
        public void ClearAdditional()
        {
            MajorLabel = string.Empty;
            MinorLabel = string.Empty;
            if (products == null)
            {
                products = new phdBaseListCl<ModelPhaseConfigProductsStruc>();
            }
            else
            {
                products.Clear();
            }
        }

        /// <summary>
        /// Compares both labels ignoring case; a null label and an empty label compare as
        /// different, because String.Compare orders null before every string.
        /// </summary>
        public bool EqualsAdditional(ModelPhaseConfigurationStruc struc)
        {
            bool ok = true;
            if (String.Compare(MajorLabel, struc.MajorLabel, true) != 0)
            {
                return false;
            }
            if (String.Compare(MinorLabel, struc.MinorLabel, true) != 0)
            {
                return false;
            }
            return ok;
        }

        #endregion

    }
}
