/*
 * Keeps chart data for each segment in two static dictionaries keyed by the segment's product id
 * and segment index: one holds date and rate lists, the other cumulative and rate lists. The
 * update methods add or overwrite an entry. The get methods return the stored lists, or new empty
 * ones, and report whether both lists have items. The clear methods drop one segment's entry or,
 * given null, every entry. Only the cumulative dictionary is read, written and cleared under
 * BatchPrintGraphViewModel.ThreadLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIVARA.Graphics
{
  public static class CacheSegmentValues
  {
    /// <summary>
    /// The struct holds the caller's list references as given, with no copying, so later changes to
    /// those lists also show in the cache.
    /// </summary>
    public struct SegmentValues
    {
      public List<DateTime> Dates;
      public List<double> Rates;
    }

    public struct CumSegmentValues
    {
      public List<double> Cums;
      public List<double> Rates;
    }

    /// <summary>
    /// Tuple compares its items by value, so a new key built from the same product id and segment
    /// index finds the existing entry.
    /// </summary>
    public static Dictionary<Tuple<int, int>, SegmentValues> CachedSegmentValues { get; } = new Dictionary<Tuple<int, int>, SegmentValues>();
    public static Dictionary<Tuple<int, int>, CumSegmentValues> CachedCumSegmentValues { get; } = new Dictionary<Tuple<int, int>, CumSegmentValues>();

    public static void UpdateSegmentValues(ViewModels.SegmentViewModel segment, List<DateTime> dates, List<double> rates)
    {
      var d = new SegmentValues()
      {
        Dates = dates,
        Rates = rates
      };

      var key = new Tuple<int, int>(segment.ProductId, segment.SegmentIndex);

      // Calling Add with a key that is already present would throw, so an existing entry is
      // overwritten instead.
      if (CachedSegmentValues.ContainsKey(key))
      {
        CachedSegmentValues[key] = d;
      }
      else
      {
        CachedSegmentValues.Add(key, d);
      }
    }

    public static void UpdateCumSegmentValues(ViewModels.SegmentViewModel segment, List<double> cums, List<double> rates)
    {
      var d = new CumSegmentValues()
      {
        Cums = cums,
        Rates = rates
      };

      var key = new Tuple<int, int>(segment.ProductId, segment.SegmentIndex);

      //accessed from BackgroundWorker so lock
      lock (ViewModels.BatchPrintGraphViewModel.ThreadLock)
      {
        if (CachedCumSegmentValues.ContainsKey(key))
        {
          CachedCumSegmentValues[key] = d;
        }
        else
        {
          CachedCumSegmentValues.Add(key, d);
        }
      }
    }

    public static bool GetSegmentValues(ViewModels.SegmentViewModel segment, out List<DateTime> dates, out List<double> rates)
    {
      var key = new Tuple<int, int>(segment.ProductId, segment.SegmentIndex);

      if(CachedSegmentValues.ContainsKey(key))
      {
        var d = CachedSegmentValues[key];
        dates = d.Dates;
        rates = d.Rates;
      }
      else
      {
        dates = new List<DateTime>();
        rates = new List<double>();
      }

      // Returns true only when both lists have items. For example, a cached entry with 3 dates and
      // no rates gives false, even though the out parameters hold the cached lists.
      return dates.Count > 0 && rates.Count > 0;
    }

    public static bool GetCumSegmentValues(ViewModels.SegmentViewModel segment, out List<double> cums, out List<double> rates)
    {
      var key = new Tuple<int, int>(segment.ProductId, segment.SegmentIndex);

      // This is the same lock UpdateCumSegmentValues takes, so this lookup never runs at the same
      // moment as a write made under that lock.
      lock (ViewModels.BatchPrintGraphViewModel.ThreadLock)
      {
        if (CachedCumSegmentValues.ContainsKey(key))
        {
          var d = CachedCumSegmentValues[key];
          cums = d.Cums;
          rates = d.Rates;
        }
        else
        {
          cums = new List<double>();
          rates = new List<double>();
        }
      }

      return cums.Count > 0 && rates.Count > 0;
    }

    public static void ClearCachedSegmentValues(ViewModels.SegmentViewModel segment = null)
    {
      // A null segment clears every cached entry. Otherwise only that segment's entry is removed,
      // and a key that is not present is ignored.
      if(segment == null)
      {
        CachedSegmentValues.Clear();
        return;
      }
      var key = new Tuple<int, int>(segment.ProductId, segment.SegmentIndex);      

      if (CachedSegmentValues.ContainsKey(key))
      {
        CachedSegmentValues.Remove(key);
      }
    }

    /// <summary>
    /// Clearing here is locked, like the update above.
    /// </summary>
    public static void ClearCachedCumSegmentValues(ViewModels.SegmentViewModel segment = null)
    {
      lock (ViewModels.BatchPrintGraphViewModel.ThreadLock)
      {
        if (segment == null)
        {
          CachedCumSegmentValues.Clear();
          return;
        }

        var key = new Tuple<int, int>(segment.ProductId, segment.SegmentIndex);

        if (CachedCumSegmentValues.ContainsKey(key))
        {
          CachedCumSegmentValues.Remove(key);
        }
      }
    }
  }
}
