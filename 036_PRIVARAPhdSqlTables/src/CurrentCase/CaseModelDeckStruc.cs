/*
 * Holds one row that links a case product stream to a model deck, along with its labels, deck
 * type, sequence, start date, cap value, segment list and record status. Identity rests on four
 * integer ids: Equals and the == and != operators compare only those. Sorting orders by
 * ProdStreamDeckId and then by DeckType. Clear resets the ids and sets Status to Insert, so a
 * cleared value is marked as a new row.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;


namespace PRIVARA.PhdSql.Tables.CurrentCase
{
   public struct CaseModelDeckStruc : IEquatable<CaseModelDeckStruc>, IComparer<CaseModelDeckStruc>, IComparable<CaseModelDeckStruc>
   {
      private int _prodStreamDeckId;
      private int _caseProductStreamId;
      private int _corpQualifierId;
      private int _modelDeckId;
      private bool _isPublished;
      public int ProdStreamDeckId           { get { return _prodStreamDeckId; } set { _prodStreamDeckId  = value; } }
      public int CaseProductStreamId        { get { return _caseProductStreamId; } set { _caseProductStreamId  = value; } }
      public int CorpQualifierId            { get { return _corpQualifierId; } set { _corpQualifierId  = value; } }
      public int ModelDeckId                { get { return _modelDeckId; } set { _modelDeckId  = value; } }
      public bool IsPublished               { get { return _isPublished;   } set { _isPublished    = value; } }
      private string _label;          public string Label              { get { return _label;  } set { _label   = value; } }
      private int _corpProductId;     public int    CorpProductId      { get { return _corpProductId;  } set { _corpProductId   = value; } }
      private string _productLabel;   public string ProductLabel       { get { return _productLabel;  } set { _productLabel   = value; } }
      private PRIVARA.Common.DeckTypesEnum _deckType; public PRIVARA.Common.DeckTypesEnum     DeckType { get { return _deckType; } set { _deckType = value; } }
      private string _deckTypeLabel;  public string DeckTypeLabel      { get { return _deckTypeLabel;  } set { _deckTypeLabel   = value; } }
      private int _sequence;          public int    Sequence           { get { return _sequence;  } set { _sequence   = value; } }
      private int _action;            public int    Action             { get { return _action;  } set { _action   = value; } }
      private DateTime _startDate;    public DateTime StartDate        { get { return _startDate;  } set { _startDate   = value; } }
      private double _capValue;       public double CapValue           { get { return _capValue;  } set { _capValue   = value; } }
      /// <summary>
      /// Segments of this deck, held in a public field. Neither Clear nor Equals touches it.
      /// </summary>
      public phdBaseListCl<ModelDeckSegmentStruc> modelDeckSegmentList;
      private PRIVARA.Common.RecordStatus _status;      public PRIVARA.Common.RecordStatus Status { get { return _status; } set { _status = value; } }

      private int nextInsertedId;   public int NextInsertedId { get { return nextInsertedId; } set { nextInsertedId = value; } }

      /// <summary>
      /// Resets only the four ids, NextInsertedId and Status. Label, DeckType, Sequence, StartDate,
      /// CapValue and the segment list keep their values. Because this is a struct, only the
      /// variable it is called on changes.
      /// </summary>
      public void Clear()
      {
         // The deck id becomes -1 while the other ids become 0.
         ProdStreamDeckId              = -1;
         CaseProductStreamId           = 0;                                                          
         CorpQualifierId               = 0;
         ModelDeckId                   = 0;
         NextInsertedId                = 0;
         Status                        = PRIVARA.Common.RecordStatus.Insert;       
      }


      #region Object Overrides to support IEquateable

      public override bool Equals(object struc)
      {
         return this.Equals((CaseModelDeckStruc)struc);
      }
      /// <summary>
      /// Both operators go through Equals(CaseModelDeckStruc), so they follow the same four-id
      /// rule.
      /// </summary>
      public static bool operator ==(CaseModelDeckStruc leftSide, CaseModelDeckStruc rightSide)
      {
         return leftSide.Equals(rightSide);
      }
      public static bool operator !=(CaseModelDeckStruc leftSide, CaseModelDeckStruc rightSide)
      {
         return !leftSide.Equals(rightSide);
      }
      public override string ToString()
      {
         return "";
      }

      public override int GetHashCode()
      {
         return base.GetHashCode();
      }

      #endregion


      #region IEquatable member

      /// <summary>
      /// Two values match when ProdStreamDeckId, CaseProductStreamId, CorpQualifierId and
      /// ModelDeckId are all equal. Labels, DeckType, Status and every other field are ignored.
      /// Each check returns false at the first difference.
      /// </summary>
      public bool Equals(CaseModelDeckStruc struc)
      {
         bool match = true;
         if (this.ProdStreamDeckId != struc.ProdStreamDeckId) return false;
         if (this.CaseProductStreamId != struc.CaseProductStreamId) return false;
         if (this.CorpQualifierId != struc.CorpQualifierId) return false;
         if (this.ModelDeckId != struc.ModelDeckId) return false;
         return match;
      }

      #endregion


      #region IComparer members

      /// <summary>
      /// Passes this value as the left side of Compare, so a negative result means this value sorts
      /// before the argument.
      /// </summary>
      public int CompareTo(CaseModelDeckStruc ls)
      {
         return this.Compare(this, ls);
      }

      // This cmd supports sorting a list of CaseModelDeckStruc by ProdStreamDeckId. There will be at most one deck of each DeckType per ProdStreamId
      public int Compare(CaseModelDeckStruc ls, CaseModelDeckStruc rs) 
      {
         // Example: ids 3 and 7 give a negative result and stop here. Ids 5 and 5 give 0 and fall
         // through to the DeckType check.
         int result = ls.ProdStreamDeckId.CompareTo(rs.ProdStreamDeckId);
         if (result == 0)
         {
            // A tie on the id is broken by the enum order of DeckType, so decks of different types
            // under one ProdStreamDeckId get a fixed order. Only an equal id together with an
            // equal DeckType returns 0.
            result = ls.DeckType.CompareTo(rs.DeckType);
         }
         return result;
      }
      #endregion
   }
}
