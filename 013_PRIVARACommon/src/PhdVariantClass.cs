/*
 * Holds one value tagged with its type, which can be an int, a string, a double or a DateTime.
 * Each setter records the type along with the value, and each getter throws unless the recorded
 * type matches, so a value has to be read back as the type it was stored as. Values of other types
 * stay in their fields but cannot be read until their type is set again.
 */
using System;
using System.Linq;

namespace PRIVARA.Common
{
    public class PhdVariantClass
    {
        private int intFld;
        private string strFld;
        private double doubleFld;
        private DateTime dateTimeFld;

        /// <summary>
        /// Because currentType has a public setter, it can be changed without storing a value, and
        /// a getter would then return whatever its field last held.
        /// </summary>
        public PhdVariantType currentType { get; set; }

        public int IntField
        {
            get
            {
                if (currentType != PhdVariantType.Int)
                {
                    throw new Exception("Invalid Integer get from the Variant Class");
                }
                return intFld;
            }
            set
            {
                currentType = PhdVariantType.Int;
                intFld = value;
            }
        } // IntField
        public string StringField
        {
            get
            {
                if (currentType != PhdVariantType.String)
                {
                    throw new Exception("Invalid String get from the Variant Class");
                }
                return strFld;
            }
            set
            {
                currentType = PhdVariantType.String;
                strFld = value;
            }
        } // StringField
        public double DoubleField
        {
            get
            {
                if (currentType != PhdVariantType.Double)
                {
                    throw new Exception("Invalid Double get from the Variant Class");
                }
                return doubleFld;
            }
            set
            {
                currentType = PhdVariantType.Double;
                doubleFld = value;
            }
        } // DoubleField
        public DateTime DateTimeField
        {
            get
            {
                if (currentType != PhdVariantType.DateTime)
                {
                    throw new Exception("Invalid DateTime get from the Variant Class");
                }
                return dateTimeFld;
            }
            set
            {
                currentType = PhdVariantType.DateTime;
               dateTimeFld = value;
            }
        } // dateTimeField

        /// <summary>
        /// With type None, every typed getter throws until a value is set.
        /// </summary>
        public PhdVariantClass()
        {
            this.currentType = PhdVariantType.None;
        }
        /// <summary>
        /// The time of day is dropped, so a value taken at 14:30 is stored as midnight of the same
        /// day.
        /// </summary>
        public PhdVariantClass(DateTime d)
        {
            // Only set the Date Class don't carry the time portion
            this.DateTimeField = new DateTime(d.Year, d.Month, d.Day);
        }
        public PhdVariantClass(double d)
        {
            this.DoubleField = d;
        }
        public PhdVariantClass(string s)
        {
            this.StringField = s;
        }
    }
}
