using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Tables.Base;
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  /// <summary>
  /// A class containing database structure and related business knowledge for the 
  /// Model.Deck database table.
  /// </summary>
  public class ccModelDeckSegmentStruc : IComparer<ccModelDeckSegmentStruc>
  {
    public int ModelDeckSegmentId { get; set;}
    public int ModelDeckId { get; set;}
    private int sequence;
    public int Sequence 
    {
      get { return this.sequence; }
      set
      {
        // Dirty is only raised on a real change; setting the same value leaves it as it was.
        if (this.sequence != value)
        {
          Dirty = true;
        }
        this.sequence = value;
      }
    }


    private int length;
    public int Length 
    {
      get { return this.length; }
      set
      {
        if (this.length != value)
        {
          Dirty = true;
        }
        this.length = value;
      }  
    }


    private double segmentaValue;
    public double SegmentaValue
    {
      get { return this.segmentaValue; }
      set
      {
        if (this.segmentaValue != value)
        {
          Dirty = true;
        }
        this.segmentaValue = value;
      }
    }


    internal bool Dirty { get; set; }

    /// <summary>
    /// Clear this object and set up for reading. 
    /// </summary>
    public void Clear()
    {
      // Clear resets fields directly, bypassing the setters, so Dirty is not raised by clearing.
      ModelDeckId = -1;
      ModelDeckSegmentId = -1;
      this.segmentaValue = 0.0;
      this.sequence = -1;
      this.length = 0;
      Dirty = false;
    }

    /// <summary>
    /// A helper function, used to compare outgoing objects to incoming objects
    /// during read operations.
    /// </summary>
    /// <param name="ls"></param>
    /// <param name="rs"></param>
    /// <returns></returns>
    public int Compare(ccModelDeckSegmentStruc ls, ccModelDeckSegmentStruc rs)
    {

      // Orders segments by deck, then by sequence within the deck.
      int retval = ls.ModelDeckId.CompareTo(rs.ModelDeckId);
      if (retval == 0)
      {
        retval = ls.sequence.CompareTo(rs.sequence);
      }
      return retval;
    }

  }
}
