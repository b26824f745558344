/*
 * Keeps purpose id and label pairs in a SortedList keyed by insertion position. GetPurpose returns
 * a new item with id -1 and an empty label instead of failing when a key is missing.
 */
using System.Collections.Generic;

namespace PRIVARA.PhdSql.Tables.Tbm
{
  public class PurposeItem
  {
    public int PurposeId { get; set; }
    public string Label { get; set; }
  }

  public class PurposeList : SortedList<int, PurposeItem>
  {
    PRIVARA.Common.SequenceGenerator sg;

    public PurposeList()
    {
      sg = new PRIVARA.Common.SequenceGenerator(-1, -1);
    }

    public int AddPurpose(int pid, string lbl)
    {
      PurposeItem pi = new PurposeItem();
      pi.PurposeId = pid;
      pi.Label = lbl;

      // The key is the count before adding, so keys run 0, 1, 2 in insertion order while nothing
      // is removed. The method returns the new count, not the key.
      this.Add(Count, pi);
      return this.Count;
    }
    
    public int AddNewPurpose(string lbl)
    {
      PurposeItem pi = new PurposeItem();
      pi.PurposeId = sg.NextValue;
      pi.Label = lbl;
      
      this.Add(Count, pi);
      return this.Count;
    }
    //===============================================================
    public PurposeItem GetPurpose(int keyValue)
    {
      int k = IndexOfKey(keyValue);
      PurposeItem pi;

      if (k >= 0)
      { pi = this.Values[k]; }
      else
      {
        pi = new PurposeItem();
        pi.PurposeId = -1;
        pi.Label = string.Empty;
      }

      return pi;
    }

  }
}
