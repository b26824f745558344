/*
 * Holds one model deck row with its segments and change tracking. Each data setter marks Dirty
 * only when the new value differs, and nothing here clears Dirty. Status locks once it reaches
 * Insert, but Clear writes the backing fields directly, so it resets status to Clean without
 * raising Dirty. Compare orders decks by deck type, then label.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  /// <summary>
  /// A class containing database structure and related business knowledge for the 
  /// Model.Deck database table.
  /// </summary>
  public class ccModelDeckStruc : IComparer<ccModelDeckStruc>
  {
    /// <summary>
    /// Assigned by the owner, not by this class; it must be non-null before Clear, which empties it
    /// directly.
    /// </summary>
    public phdBaseListCl<ccModelDeckSegmentStruc> modelDeckSegments;

    public string  QualiferTypeLabel { get; set; }
    public int ProdStreamDeckId { get; set; }
    public int CorpQualifierId { get; set; }
    public int CaseProductStreamId { get; set; }

    /// <summary>
    /// Set by CaseModelDeckList.Add from its sequence when zero or below, or read from the database
    /// row.
    /// </summary>
    public int ModelDeckId { get; internal set; }
  

    private RecordStatus status;
    public RecordStatus Status
    {
        get { return status; }
        set
        {
            // Dirty is raised on any requested change, even when an Insert status then refuses it;
            // Insert set to Clean stays Insert but sets Dirty.
            if (status != value)
            {
                Dirty = true;
            }
            // An Insert record keeps Insert through this setter; within this class only Clear
            // moves it back.
            if (status != RecordStatus.Insert)
            {
                status = value;
            }
        }
    }


    private int corpDeckTypesId;
    public int CorpDeckTypesId
    {
        get { return this.corpDeckTypesId; }
        set
        {
            if (this.corpDeckTypesId != value)
            {
                Dirty = true;
            }
            this.corpDeckTypesId = value;
        }
    }


    private bool isPublished;
    public bool IsPublished
    {
        get { return this.isPublished; }
        set
        {
            if (this.isPublished != value)
            {
                Dirty = true;
            }
            this.isPublished = value;
        }
    }


    private string label;
    public string Label
    {
        get { return this.label; }
        set
        {
            // A plain string compare, so null replaced by empty counts as a change.
            if (this.label != value)
            {
                Dirty = true;
            }
            this.label = value;
        }
    }

    private int corpProductId;
    public int CorpProductId
    {
        get { return this.corpProductId; }
        set
        {
            if (this.corpProductId != value)
            {
                Dirty = true;
            }
            this.corpProductId = value;
        }
    }

    private int sequence;
    public int Sequence
    {
        get { return this.sequence; }
        set
        {
            if (this.sequence != value)
            {
                Dirty = true;
            }
            this.sequence = value;
        }
    }

    private int action;
    public int Action
    {
        get { return this.action; }
        set
        {
            if (this.action != value)
            {
                Dirty = true;
            }
            this.action = value;
        }
    }

    private DateTime startDate;
    public DateTime StartDate
    {
        get { return this.startDate; }
        set
        {
            if (this.startDate != value)
            {
                Dirty = true;
            }
            this.startDate = value;
        }
    }

    private double capValue;
    public double CapValue
    {
        get { return this.capValue; }
        set
        {
            // Exact compare: 1.0 followed by 1.0000001 marks Dirty.
            if (this.capValue != value)
            {
                Dirty = true;
            }
            this.capValue = value;
        }
    }


    internal bool Dirty { get; set; }

    /// <summary>
    /// Clear this object and set up for reading. 
    /// </summary>
    public void Clear()
    {
      // Writes backing fields, not properties, so clearing neither sets Dirty nor is blocked by an
      // Insert status.
      action = (int)OpdCode.Success;
      isPublished = false;
      label = string.Empty;
      corpProductId = (int)OpdCode.Failure;
      sequence = (int)OpdCode.Failure;
      startDate = CurrentUser.DefaultDate;
      capValue = 0.0; 
      corpDeckTypesId = (int)OpdCode.Failure;
      QualiferTypeLabel = string.Empty;
      ProdStreamDeckId = (int)OpdCode.Failure;
      CorpQualifierId = (int)OpdCode.Failure;
      CaseProductStreamId = (int)OpdCode.Failure;
      ModelDeckId = (int)OpdCode.Failure;
      // Throws if modelDeckSegments was never assigned, as after the default constructor.
      this.modelDeckSegments.Clear();
      status = RecordStatus.Clean;
    }
    /// <summary>
    /// A helper function, used to compare outgoing objects to incoming objects
    /// during read operations.
    /// </summary>
    /// <param name="ls"></param>
    /// <param name="rs"></param>
    /// <returns></returns>
    public int Compare(ccModelDeckStruc ls, ccModelDeckStruc rs)
    {

      // Deck type decides first: types 2 and 3 order by type alone; within one type the labels
      // decide, so a null label on the left throws.
      int retval = ls.corpDeckTypesId.CompareTo(rs.corpDeckTypesId);
      if (retval == 0)
      {
        retval = ls.label.CompareTo(rs.label);
      }
      return retval;
    }
  }
}
