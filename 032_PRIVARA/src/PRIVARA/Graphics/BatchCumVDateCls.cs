/*
 * Gathers a sorted, duplicate-free set of dates for one forecast product. It asks the case
 * economics engine for the cumulative volume at each date in a single batch call, then answers
 * lookups from the two parallel arrays that call returns. Dates come in through AddDate or
 * SetDateArray, and FetchCums must run before any GetCum call. Every failure path in FetchCums
 * goes through Reset, so the arrays are either both set with equal lengths or both null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.Graphics
{
    public class BatchCumVDateCls
    {
        /// <summary>
        /// Only the starting capacity of the date list; the list still grows past 600 entries.
        /// </summary>
        private const int MaxCapacity = 600;

        /// <summary>
        /// AddDate keeps this list ascending with no duplicates, so FetchCums can hand it over
        /// without sorting.
        /// </summary>
        private List<DateTime> _dateList = new List<DateTime>(MaxCapacity);

        /// <summary>
        /// Filled by FetchCums; index i of _cumArray holds the cumulative for index i of
        /// _dateArray.
        /// </summary>
        private DateTime[] _dateArray;
        private double[] _cumArray;

        private ForecastProductViewModel _product;
        /// <summary>
        /// Picks Projection over History precedence when FetchCums queries the engine.
        /// </summary>
        private bool _projHasPrecedence;

        public BatchCumVDateCls (
            ForecastProductViewModel product, 
            bool projHasPrecedence)
        {
            _product = product;
            _projHasPrecedence = projHasPrecedence;
        }

        public void Reset()
        {
            _dateList.Clear();
            _dateArray = null;
            _cumArray = null;
        }

        public void AddDate (DateTime theDate)
        {
            // BinarySearch returns the bitwise complement of the insertion point when the date is
            // absent. With [d1, d3] and d2 it returns -2, ~(-2) is 1, and d2 is inserted between
            // them. A date already present returns a non-negative index and is skipped.
            int idx = _dateList.BinarySearch(theDate);
            if (idx < 0)                
            {
                _dateList.Insert(~idx, theDate);
            }
        }

        /// <summary>
        /// Replaces the list exactly as given, without sorting or removing duplicates. GetCum's
        /// binary search expects ascending dates, so the caller must supply them in order.
        /// </summary>
        public void SetDateArray(DateTime[] theDateArray)
        {
            _dateList = new List<DateTime>(theDateArray);
        }

        public bool FetchCums()
        {
            // With no dates there is nothing to ask the engine for, so the state is cleared and
            // false returned.
            if (_dateList.Count <= 0)
            {
                Reset();
                return false;
            }

            try
            {
                _dateArray = _dateList.ToArray();
                _cumArray = null;

                Precedence xPrec = Precedence.Projection;

                if (_projHasPrecedence)
                {
                    xPrec = Precedence.Projection;
                }
                else
                {
                    xPrec = Precedence.History;
                }

                // The dates go by ref, so the engine may return a different date array. The result
                // is accepted only if the cum array is non-null and has the same length, which
                // keeps the two arrays index-aligned.
                if (!GraphManager.CaseEcoInstance.GetCumVDate (_product.CaseId, _product.ScenarioId, 0, 
                                  _product.ProductId, 
                                  xPrec, ref _dateArray, out _cumArray) ||
                    _cumArray == null ||
                    _cumArray.Length != _dateArray.Length)
                {
                    Reset();
                    return false;
                }
            }
            catch (Exception xEx)
            {
                LogCl.Instance.DbgError(LogSubsysEnum.Graphics, "ProductsClass.FetchCums", xEx.ToString());
                Reset();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns -1.0 for any failure, including no fetch yet (null array) or an index outside
        /// the fetched range.
        /// </summary>
        public double GetCumByIdx(int idx) 
        {
            double retVal = -1.0;

            try
            {
                retVal = _cumArray[idx];
            }
            catch
            {
                retVal = -1.0;
            }

            return retVal;
        }

        public double GetCum(DateTime theDate)
        {
            double retVal = -1.0;

            if (!GraphUtil.DateIsValid(theDate) || _dateArray == null)
            { return -1.0; }

            try
            {
                int idx = Array.BinarySearch(_dateArray, theDate);
                // Only an exact date match counts. A date lying between two fetched dates yields a
                // negative index, and the result stays -1.0.
                if (idx >= 0)
                {
                    retVal = _cumArray[idx];
                }
            }
            catch (Exception e)
            {
                LogCl.Instance.GraphLogError(e, true, LogSubsysEnum.Graphics, LogLevelEnum.Debug, 0, 0, "GetCum");
            }

            return retVal;
        }

        /// <summary>
        /// False means an invalid date, no fetch yet, or an exception. A date that is simply absent
        /// from the array still returns true, with theCum left at -1.0.
        /// </summary>
        public bool GetCum(DateTime theDate, out double theCum)
        {
            theCum = -1.0;
            bool success = true;

            if (!GraphUtil.DateIsValid(theDate) || _dateArray == null)
            { return false; }

            try
            {
                int idx = Array.BinarySearch(_dateArray, theDate);
                if (idx >= 0)
                {
                    theCum = _cumArray[idx];
                }
            }
            catch 
            {
                success = false;
                theCum = -1.0;
            }

            return success;
        }
    }
}
