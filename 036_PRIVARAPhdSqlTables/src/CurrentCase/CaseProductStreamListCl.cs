using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  /// <summary>
  /// CaseProductStreamListCl is a helper class and is used to contain and administer 
  /// CaseProductStreamStruc structures.<br></br>
  /// This list is stored in the phdSqlController class and kept current with the database server. 
  /// The User Interface should access this list <b>READ ONLY</b> and call the DatabaseAccessLayer 
  /// or the <see cref="phdSqlController"/> public methods found 
  /// in <a href="../PRIVARA.PhdSql.DAL/APIPhdSqlControllerFunctions.htm">APIPhdSqlController</a>. 
  /// That said anyone can access this object for up-to-date information 
  /// on the CaseProductStreamListCl structures. The User Interface must not cache any reference to this object.<br></br>
  /// When the database becomes unavailable, this list will be cleared and any methods called from the User Interface
  /// will return null or false (bool)<br></br>
  /// </summary>
  public class CaseProductStreamListCl : phdBaseListCl<CaseProductStreamStruc>
  {
    /// <summary>
    /// Each list owns its own generator, so temporary ids are negative and only unique within this
    /// list, never against database ids.
    /// </summary>
    SequenceGenerator sg = new SequenceGenerator(-1, -1);

    /// <summary>
    /// Add
    /// </summary>
    /// <param name="item"></param>
    public void Add(CaseProductStreamStruc item)
    {
      // Any id already on the item is overwritten, so re-adding a record read from the database
      // marks it as new with a temporary id.
      item.CaseProductStreamId = sg.NextValue ;
      item.Status = RecordStatus.Insert;
      base.Add(item);
    }

    /// <summary>
    /// AddRange
    /// </summary>
    /// <param name="items"></param>
    public void AddRange(IEnumerable<CaseProductStreamStruc> items)
    {
      foreach (CaseProductStreamStruc item in items)
      {
        // Routed through Add so every item gets its own temporary id and the Added status.
        Add(item);
      }
    }

    /// <summary>
    /// Insert an element at the specified csIndex using a <see cref="CaseProductStreamStruc"/> object.
    /// </summary>
    /// <param name="csIndex">The location to be inserted.</param>
    /// <param name="item">A <see cref="CaseProductStreamStruc"/> object to be inserted.</param>
    public void Insert(int csIndex, CaseProductStreamStruc item)
    {
      item.CaseProductStreamId = sg.NextValue ;
      item.Status = RecordStatus.Insert;
      base.Insert(csIndex, item);
    }


    /// <summary>
    /// InsertRange
    /// </summary>
    /// <param name="csIndex"></param>
    /// <param name="items"></param>
    public void InsertRange(int csIndex, IEnumerable<CaseProductStreamStruc> items)
    {
      foreach ( CaseProductStreamStruc item in items)
      {
        // The ids are stamped before the base insert, so if the base insert throws the items keep
        // the new ids and status anyway.
        item.CaseProductStreamId = sg.NextValue ;
        item.Status = RecordStatus.Insert;
      }
      // The enumerable is walked twice, so it must yield the same objects both times; a lazily
      // built sequence would get ids on copies that are never inserted.
      base.InsertRange(csIndex, items);
    }

    /// <summary>
    /// Indexer, inherited.
    /// </summary>
    /// <param name="csIndex">The index of the element to retrieve</param>
    /// <returns>A <see cref="CaseProductStreamStruc"/> object.</returns>
    public new CaseProductStreamStruc this[int csIndex]
    {
      get
      {
        return (base[csIndex]);
      }
      set
      {
        base[csIndex] = value;
      }
    }

    /// <summary>
    /// Returns the element based on the index object. 
    /// <b>This object's Equals/CompareTo method must be implemented for this version to work.</b>
    /// </summary>
    /// <param name="index">An object of similar structure to <see cref="CaseProductStreamStruc"/> 
    /// with only the unique fields filled in. The compare method (Equals) should determine what is considered Unique.</param>
    /// <returns>A <see cref="CaseProductStreamStruc"/> object.</returns>
    /// <example>
    /// <code>   
    /// CaseProductStreamStruc item = new CaseProductStreamStruc();
    /// item.CorpProductId = 45; 
    /// item.QualifierType = CorpQualifierTypeEnum.Default;
    /// CaseProductStreamListCl caseProductStreamList = phdSqlController.CaseProductStreamList;
    /// CaseProductStreamStruc caseProductStreamStruc = caseProductStreamList[item];
    /// </code>
    /// </example>
    public CaseProductStreamStruc this[CaseProductStreamStruc index]
    {
      get
      {
        // BinarySearch assumes the list is already sorted by the element's CompareTo; on an
        // unsorted list a present element can be reported as missing.
        int cPIndex = this.BinarySearch(index);
        if (cPIndex < 0)
        {
          // A miss gives the bitwise complement of the insertion point, always negative, so the
          // message carries that value rather than a real index.
          throw new ArgumentOutOfRangeException("Index, Value " + cPIndex.ToString(),
                                    "Element was not found in the current list, method Getter.");
        }
        return this[cPIndex];
      }
      set
      {
        int cPIndex = this.BinarySearch(index);
        if (cPIndex < 0)
        {
          throw new ArgumentOutOfRangeException("Index, Value " + cPIndex.ToString(),
                                    "Element was not found in the current list, method Setter.");
        }
        this[cPIndex] = value;
      }
    }


    /// <summary>
    /// Returns the element based on the index object and a specific implementation of the comparer object. 
    /// </summary>
    /// <param name="index">An object of similar structure to <see cref="CaseProductStreamStruc"/> 
    /// with only the unique fields filled in. The compare method (Equals) should determine what is considered Unique.</param>
    /// <param name="IComp">A <see cref="IComparer{CaseProductStreamStruc}"/> object.</param>
    /// <returns>A <see cref="CaseProductStreamStruc"/> object.</returns>
    /// <example>
    /// <code>   
    /// CaseProductStreamStruc item = new CaseProductStreamStruc();
    /// item.CorpProductId = 45; 
    /// item.QualifierType = CorpQualifierTypeEnum.Default;
    /// CaseProductStreamListCl caseProductStreamList = phdSqlController.CaseProductStreamList;
    /// CaseProductStreamStruc caseProductStreamStruc = caseProductStreamList[item];
    /// </code>
    /// </example>
    public CaseProductStreamStruc this[CaseProductStreamStruc index, IComparer<CaseProductStreamStruc> IComp]
    {
      get
      {
        if (IComp == null)
        {
          // Checked up front, because a null comparer would otherwise make BinarySearch fall back
          // to the default ordering silently.
          throw new NullReferenceException("IComparer Instance used as parameter is null, method Getter.");
        }

        // The list must be sorted by this same comparer for the search result to be valid.
        int cPIndex = this.BinarySearch(index, IComp);
        if (cPIndex < 0)
        {
          throw new ArgumentOutOfRangeException("Index, Value " + cPIndex.ToString(),
                                    "Element was not found in the current list, method Getter.");
        }
        return this[cPIndex];
      }
      set
      {
        if (IComp == null)
        {
          throw new NullReferenceException("IComparer Instance used as parameter is null, method Setter.");
        }

        int cPIndex = this.BinarySearch(index, IComp);
        if (cPIndex < 0)
        {
          throw new ArgumentOutOfRangeException("Index, Value " + cPIndex.ToString(),
                                    "Element was not found in the current list, method Setter.");
        }
        this[cPIndex] = value;
      }
    }

    /// <summary>
    /// clear this, the existing object is cleared and ready to use again.
    /// </summary>
    public new void Clear()
    {
      for (int j = 0; j < this.Count; ++j)
      {
        // Child deck lists are emptied before the parent list is dropped, so anyone still holding
        // a stream sees an empty deck list.
        if ( this[j].ProdStreamDeckList != null)
        {
            this[j].ProdStreamDeckList.Clear();
        }
      }

      base.Clear();
    }




  }
}
