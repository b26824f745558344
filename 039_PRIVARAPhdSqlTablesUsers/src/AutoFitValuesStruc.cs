/*
 * Holds one user's autofit settings as mutable properties. AutofitValues fills it from a database
 * row, or from Clear when no row exists, and sends it back through setupParameters. Equals and
 * GetHashCode fall through to object, so == and != compare identity: two instances with identical
 * field values, such as two freshly cleared ones, are unequal.
 */
using System;

namespace PRIVARA.PhdSql.Tables.Users
{
    public class AutofitValuesStruc
    {
        #region Accessors
        private int userId;
        public int UserId   
            { 
                get { return userId; }
                set { userId = value; }
            }
        private bool dataToFitMostRecentTrend;
        public bool DataToFitMostRecentTrend
        {
            get { return dataToFitMostRecentTrend; }
            set { dataToFitMostRecentTrend = value; }
        }
        private bool overlapHistory;
        public bool OverlapHistory
        {
            get { return overlapHistory; }
            set { overlapHistory = value; }
        }
        private bool allowIncliningForecast;
        public bool AllowIncliningForecast
        {
            get { return allowIncliningForecast; }
            set { allowIncliningForecast = value; }
        }
        private double dm;
        public double Dm
        {
            get { return dm; }
            set { dm = value; }
        }
        private double minBFactor;
        public double MinBFactor
        {
            get { return minBFactor; }
            set { minBFactor = value; }
        }
        private double maxBFactor;
        public double MaxBFactor
        {
            get { return maxBFactor; }
            set { maxBFactor = value; }
        }
        private int maxYearsPastEop;
        public int MaxYearsPastEop
        {
            get { return maxYearsPastEop; }
            set { maxYearsPastEop = value; }
        }

        /// <summary>
        /// Clear does not reset Status, and the read and write paths shown never set or send it.
        /// </summary>
        public PRIVARA.Common.RecordStatus Status { get; set; }

        #endregion Accessors

        #region Functions
        /// <summary>
        /// Restores the defaults used when the database has no row for the user. UserId comes from
        /// the current user singleton, and Clear keeps MinBFactor (0) below MaxBFactor (2).
        /// </summary>
        public void Clear()
        {
            UserId = PRIVARA.Common.CurrentUserClass.Instance.CurrentUserId;
            DataToFitMostRecentTrend = true;
            OverlapHistory = true;
            AllowIncliningForecast = false;
            Dm = 5;

            MinBFactor = 0;
            MaxBFactor = 2;
            MaxYearsPastEop = 50;
        }
        #endregion Functions

        #region Overrides
        #region Base Class Overrides
        /// <summary>
        /// Both overrides defer to object, which keeps hashing consistent with reference equality.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public override bool Equals(object struc)
        {
            return base.Equals(struc);
        }
        #endregion Base Class Overrides

        #region Reference (==, !=) operators

        public static bool operator ==(AutofitValuesStruc leftSide, AutofitValuesStruc rightSide)
        {    
            if (ReferenceEquals(leftSide, rightSide))   { return true; }
            // Casting to object makes these null tests bypass this operator instead of recursing
            // into it. ReferenceEquals above has already returned true when both sides are null.
            if (leftSide as object == null || rightSide as object == null)  {   return false;   }
            
            // Equals is reference equality here, so this line returns false for any two distinct
            // non-null instances.
            return leftSide.Equals(rightSide);
        }
        public static bool operator !=(AutofitValuesStruc leftSide, AutofitValuesStruc rightSide)
        {
            return (leftSide == rightSide) == false;
        }
  
        #endregion Reference (==, !=) operators

        #endregion Overrides
    }
}
