/*
 * Groups model deck records under one deck type, identified by ModelDeckTypesId and named by
 * ModelDeckLabel, with the records held in ModelDeckList. There is no constructor, so
 * ModelDeckList stays null and the id stays 0 until Clear is called. Equals and hashing use both
 * the label and the id, while sorting uses only the label and ignores case.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Framework.Dal;
using System.Data.SqlClient;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    public class ModelDeckTypesStruc : IEquatable<ModelDeckTypesStruc>, IComparer<ModelDeckTypesStruc>, IComparable<ModelDeckTypesStruc>
    {
        #region Data Structure
        public string ModelDeckLabel { get; set; }
        public int ModelDeckTypesId { get; set; }

        public phdBaseListCl<ModelDeckModelsStruc> ModelDeckList;
        #endregion

        #region Methods

        /// <summary>
        /// An existing ModelDeckList is reused by emptying it, so code holding that list sees it
        /// cleared rather than replaced.
        /// </summary>
        public void Clear()
        {
            ModelDeckTypesId = -1;
            ModelDeckLabel = string.Empty;

            if (ModelDeckList == null)
            {
                ModelDeckList = new phdBaseListCl<ModelDeckModelsStruc>();
            }
            else
            {
                ModelDeckList.Clear();
            }
        }

        #region overloaded operators
        public override bool Equals(object struc)
        {
            return Equals((ModelDeckTypesStruc)struc);
        }

        public static bool operator ==(ModelDeckTypesStruc leftSide, ModelDeckTypesStruc rightSide)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(leftSide, rightSide))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)leftSide == null) || ((object)rightSide == null))
            {
                return false;
            }

            // Return true if the fields match:
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(ModelDeckTypesStruc leftSide, ModelDeckTypesStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override string ToString()
        {
            return "";
        }
        public override int GetHashCode()
        {
            // The hash is the XOR of the label hash and the id, with a null label counting as 0.
            return (ModelDeckLabel == null ? 0 : ModelDeckLabel.GetHashCode()) ^ ModelDeckTypesId.GetHashCode();
        }

        public bool Equals(ModelDeckTypesStruc struc)
        {
            bool bReturn = true;

            if (ModelDeckLabel != struc.ModelDeckLabel) { return false; }
            if (ModelDeckTypesId != struc.ModelDeckTypesId) { return false; }

            return bReturn;
        }
        #endregion


        #region phdBaseClass Overrides

        public int CompareTo(ModelDeckTypesStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Sorts by ModelDeckLabel alone, ignoring case, so a null label comes before any text.
        /// Labels "Oil" and "OIL" compare as 0 here, even though Equals, which uses case-sensitive
        /// string !=, treats them as different.
        /// </summary>
        public int Compare(ModelDeckTypesStruc ls, ModelDeckTypesStruc rs)
        {
            return string.Compare(ls.ModelDeckLabel, rs.ModelDeckLabel, true);
        }
        #endregion
        #endregion
    }
}
