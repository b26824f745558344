/*
 * Does the reverse lookup in batch: it collects a sorted, duplicate-free set of non-negative
 * cumulative volumes for one forecast product. It then asks the case economics engine for the date
 * each one is reached, in one call, and answers lookups from the two parallel arrays returned.
 * FetchDates either fills both arrays or clears everything through Reset. SetZeroCumDate, GetDate
 * and GetDateArray only find data after a successful fetch. Failed lookups fall back to
 * CurrentUser.DefaultDate.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.Graphics
{
    public class BatchDateAtCumCls
    {
        /// <summary>
        /// Starting capacity only; the list grows beyond it.
        /// </summary>
        private const int maxCapacity = 600;

        /// <summary>
        /// Kept ascending and unique, so after a fetch the smallest cum sits at index 0.
        /// </summary>
        private List<double> _cumList = new List<double>(maxCapacity);

        private DateTime[] _dateArray;
        private double[] _cumArray;

        private ForecastProductViewModel _product;
        private bool _projHasPrecedence;

        public BatchDateAtCumCls(ForecastProductViewModel product,
                                 bool projHasPrecedence)
        {
            _product = product;
            _projHasPrecedence = projHasPrecedence;
        }

        public void Reset()
        {
            _cumList.Clear();
            _dateArray = null;
            _cumArray = null;
        }

        /// <summary>
        /// Has an effect only after a successful FetchDates, and only when the smallest cum is
        /// exactly 0.0. In that case that entry's date is overwritten. Reset or a new fetch
        /// discards the override.
        /// </summary>
        public void SetZeroCumDate (DateTime zeroCumDate)
        {
            if (_cumArray != null &&
                _dateArray != null &&
                _cumArray.Length > 0 &&
                _dateArray.Length > 0 &&
                _cumArray[0] == 0.0)
            {
                _dateArray[0] = zeroCumDate;
            }
        }

        public void AddCum(double theCum)
        {
            // Negative cums are dropped; zero is kept.
            if (theCum < 0) { return; }

            // Sorted insert: with [100, 300], adding 200 makes BinarySearch return -2, so 200 goes
            // in at index 1. A value already present is ignored.
            int idx = _cumList.BinarySearch(theCum);
            if (idx < 0)
            {
                _cumList.Insert(~idx, theCum);
            }
        }

        public bool FetchDates()
        {
            if (_cumList.Count <= 0)
            {
                Reset();
                return false;
            }

            try
            {
                _cumArray = _cumList.ToArray();
                _dateArray = null;

                Precedence prec = Precedence.Projection;

                if (_projHasPrecedence)
                {
                    prec = Precedence.Projection;
                }
                else
                {
                    prec = Precedence.History;
                }

                // The cums go by ref and the dates come back out. Anything other than a non-null
                // date array of equal length is logged and treated as failure, so after success
                // the indexes in the two arrays line up.
                if (!GraphManager.CaseEcoInstance.GetDateAtCum(_product.CaseId,
                                                          _product.ScenarioId,
                                                          0,
                                                          _product.ProductId,
                                                          prec,
                                                          ref _cumArray,
                                                          out _dateArray) ||
                    _dateArray == null ||
                    _dateArray.Length != _cumArray.Length)
                {
                    LogCl.Instance.GraphLogError("Batch GetDateAtCum failed.", 
                                         true, LogSubsysEnum.Graphics, 
                                         LogLevelEnum.Debug, 0, 0, "FetchDates");

                    Reset();
                    return false;
                }
            }
            catch (Exception xEx)
            {
                LogCl.Instance.DbgError(LogSubsysEnum.Graphics, "ProductsClass.FetchDates", xEx.ToString());
                Reset();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns CurrentUser.DefaultDate for a negative cum or a cum not fetched exactly. It does
        /// the same before any fetch: the null array makes BinarySearch throw, and the empty catch
        /// keeps the default.
        /// </summary>
        public DateTime GetDate(double theCum)
        {
            DateTime retVal = CurrentUser.DefaultDate;

            if (theCum < 0) { return retVal; }  // Allow 0.0

            try
            {
                int idx = Array.BinarySearch(_cumArray, theCum);
                if (idx >= 0)
                {
                    retVal = _dateArray[idx];
                }
            }
            catch
            {
            }

            return retVal;
        }

        /// <summary>
        /// idx receives the raw BinarySearch result, which is negative when the cum is not in the
        /// array. The method still returns true in that case, with theDate at the default. It
        /// returns false for a negative cum, or when the lookup throws, as it does before any
        /// fetch.
        /// </summary>
        public bool GetDate(double theCum, out DateTime theDate, out int idx)
        {
            idx = -1;
            bool retVal = true;
            theDate = CurrentUser.DefaultDate;

            if (theCum < 0) { return false; }  // Allow 0.0

            try
            {
                idx = Array.BinarySearch(_cumArray, theCum);
                if (idx >= 0)
                {
                    theDate = _dateArray[idx];
                }
            }
            catch
            {
                retVal = false;
                theDate = CurrentUser.DefaultDate;
            }

            return retVal;
        }

        /// <summary>
        /// Returns the internal array itself, which is null before a fetch. Changes the caller
        /// makes to it show up in later GetDate results.
        /// </summary>
        public DateTime[] GetDateArray()
        {
            return _dateArray;
        }
    }
}
