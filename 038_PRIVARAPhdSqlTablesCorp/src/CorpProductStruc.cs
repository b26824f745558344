using System;
using System.Collections.Generic;
using System.ComponentModel;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// This structure is never returned empty.
    /// </summary>
    public struct CorpProductStruc : IEquatable<CorpProductStruc>, IComparer<CorpProductStruc>, IComparable<CorpProductStruc>
    {
        #region Fields

        int corpProductId;
        /// <summary>
        /// DefaultValue does not initialize the field. A default struct has a null label, which the
        /// getter turns into an empty string.
        /// </summary>
        [DefaultValue("")]
        String label;
        Product_TypesEnum typeOf;
        int doNotDelete;
        String typeOfLabel;

        #endregion

        #region Properties

        /// <summary>
        /// The corp product id.
        /// </summary>
        public int CorpProductId
        {
            get { return corpProductId; }
            set { corpProductId = value; }
        }

        /// <summary>
        /// The product label.
        /// </summary>
        public string Label
        {
            get
            {
                if (label == null)
                {
                    label = "";
                }
                // Spaces are stored as underscores and given back as spaces. For example, setting
                // "Raw Gas" stores "Raw_Gas" and reads back "Raw Gas", while an input of "A_B"
                // reads back as "A B".
                return label.Replace("_", " ");
            }
            set
            {
                if (value == null)
                {
                    value = "";
                }
                label = value.Replace(" ", "_");
            }
        }

        /// <summary>
        /// The product type id.
        /// </summary>
        public Product_TypesEnum TypeOf
        {
            get { return typeOf; }
            set { typeOf = value; }
        }

        /// <summary>
        /// Do not delete records where pramoted from the plant database.
        /// </summary>
        public int DoNotDelete
        {
            get { return doNotDelete; }
            set { doNotDelete = value; }
        }

        /// <summary>
        /// The producs type label.
        /// </summary>
        public string TypeOfLabel
        {
            get
            {
                return typeOfLabel;
            }
            set
            {
                typeOfLabel = value;
            }
        }

        public string Note { get; set; }

        /// <summary>
        /// Records status.
        /// </summary>
        public RecordStatus Status { get; set; }
        #endregion

        #region Structure methods

        /// <summary>
        /// Clears the stuct to an empty state.
        /// </summary>
        public void Clear()
        {
            CorpProductId = -1;
            Label = string.Empty;
            // Clear uses -1 for both the id and the type as its empty markers.
            TypeOf = Product_TypesEnum.None;
            DoNotDelete = 0;
            TypeOfLabel = string.Empty;
            Status = RecordStatus.Clean;
            Note = string.Empty;
        }

        /// <summary>
        /// Tests to see if the object equals this structure.
        /// </summary>
        /// <param name="struc">The object to compare with</param>
        /// <returns></returns>
        public override bool Equals(object struc)
        {
            // The argument must be a boxed CorpProductStruc; anything else makes the cast throw.
            return Equals((CorpProductStruc)struc);
        }

        /// <summary>
        /// tests if the left side struct and right side struct are equal
        /// </summary>
        /// <param name="leftSide">The left structure</param>
        /// <param name="rightSide">The right structure</param>
        /// <returns></returns>
        public static bool operator ==(CorpProductStruc leftSide, CorpProductStruc rightSide)
        {
            return leftSide.Equals(rightSide);
        }

        /// <summary>
        /// Tests to see if the right hand side does not equal the left hand side.
        /// </summary>
        /// <param name="rightSide">right hand operand</param>
        /// <param name="leftSide">left hand operand</param>
        /// <returns></returns>
        public static bool operator !=(CorpProductStruc leftSide, CorpProductStruc rightSide)
        {
            return !leftSide.Equals(rightSide);
        }

        /// <summary>
        /// Converts the struc to a descrition.
        /// </summary>
        /// <returns>A string description of the stucture</returns>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Returns a has code for the fields in the structure.
        /// </summary>
        /// <returns>a int</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion

        #region Structure comparable methods
        /// <summary>
        /// Tests to see if the right hand side equals the left hand side.
        /// </summary>
        /// <param name="struc">The struc to test with</param>
        /// <returns>True if right equals left, false if they are not equal</returns>
        public bool Equals(CorpProductStruc struc)
        {
            bool retVal = true;

            // Equality covers the id, Label, TypeOf and DoNotDelete only. TypeOfLabel, Note and
            // Status are ignored, and Label is compared in its space form.
            if (CorpProductId != struc.CorpProductId)
            {
                return false;
            }
            if (Label != struc.Label)
            {
                return false;
            }
            if(TypeOf != struc.TypeOf)
            {
                return false;
            }
            if (DoNotDelete != struc.DoNotDelete)
            {
                return false;
            }
            return retVal;
        }

        /// <summary>
        /// Compares this instance with the right hand side instance
        /// </summary>
        /// <param name="ls">The left side.</param>
        /// <returns>an integer value, equals 0 if right side and left side are equal, 
        /// less than 0 if left side less than right side,
        /// greater than 0 if left side gretaer than right side</returns>
        public int CompareTo(CorpProductStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Compares the left hand side instance with the right hand side instance.
        /// </summary>
        /// <param name="ls">The left side.</param>
        /// <param name="rs">the right side</param>
        /// <returns>an integer value, equals 0 if right side and left side are equal, 
        /// less than 0 if left side less than right side,
        /// greater than 0 if left side gretaer than right side</returns>
        public int Compare(CorpProductStruc ls, CorpProductStruc rs)
        {
            // Ordering is by id alone, so two strucs can compare as 0 and still not be Equal.
            return ls.CorpProductId.CompareTo(rs.CorpProductId);
        }

        #endregion
    }

}
