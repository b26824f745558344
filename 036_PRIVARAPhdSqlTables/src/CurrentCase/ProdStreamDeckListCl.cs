using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  /// <summary>
  /// ProdStreamDeckListCl is a helper class and is used to contain and administer 
  /// <see cref="ProdStreamDeckStruc"/> structures.<br></br>
  /// <b>This is a Model Deck List, containing only one Model Deck Type</b>
  /// This list is stored in the phdSqlController class and kept current with the database server. 
  /// The User Interface should access this list <b>READ ONLY</b> and call the DatabaseAccessLayer 
  /// or the <see cref="phdSqlController"/> public methods found 
  /// in <a href="../PRIVARA.PhdSql.DAL/APIPhdSqlControllerFunctions.htm">APIPhdSqlController</a>. 
  /// That said anyone can access this object for up-to-date information 
  /// on the ProdStreamDeckListCl structures. The User Interface must not cache any reference to this object.<br></br>
  /// When the database becomes unavailable, this list will be cleared and any methods called from the User Interface
  /// will return null or false (bool)<br></br>
  /// </summary>
  public class ProdStreamDeckListCl : phdBaseListCl<ProdStreamDeckStruc>
  {
    /// <summary>
    /// Negative temporary ids separate unsaved stream decks from stored ones.
    /// </summary>
    SequenceGenerator sg = new SequenceGenerator(-1, -1);

    /// <summary>
    /// Add
    /// </summary>
    /// <param name="item"></param>
    public void Add(ProdStreamDeckStruc item)
    {
      // Any prior id is replaced and the record becomes Added, including records read from the
      // database.
      item.ProdStreamDeckId = sg.NextValue;
      item.Status = RecordStatus.Insert;
      base.Add(item);
    }


    /// <summary>
    /// AddRange
    /// </summary>
    /// <param name="items"></param>
    public void AddRange(IEnumerable<ProdStreamDeckStruc> items)
    {
      foreach (ProdStreamDeckStruc item in items)
      {
        // Add does the id and status stamping for each element.
        Add(item);
      }
    }

    /// <summary>
    /// Insert an element at the specified csIndex using a <see cref="ProdStreamDeckStruc"/> object.
    /// </summary>
    /// <param name="csIndex">The location to be inserted.</param>
    /// <param name="item">A <see cref="ProdStreamDeckStruc"/> object to be inserted.</param>
    public void Insert(int csIndex, ProdStreamDeckStruc item)
    {
      // Same stamping as Add before the positional insert.
      item.ProdStreamDeckId = sg.NextValue;
      item.Status = RecordStatus.Insert;
      base.Insert(csIndex, item);
    }


    /// <summary>
    /// InsertRange
    /// </summary>
    /// <param name="csIndex"></param>
    /// <param name="items"></param>
    public void InsertRange(int csIndex, IEnumerable<ProdStreamDeckStruc> items)
    {
      foreach (ProdStreamDeckStruc item in items)
      {
        // Stamped in a first pass; the enumerable must yield the same objects again for the base
        // insert.
        item.ProdStreamDeckId = sg.NextValue;
        item.Status = RecordStatus.Insert;
      }
      // If this throws, the items already carry new ids and Added status.
      base.InsertRange(csIndex, items);
    }

    /// <summary>
    /// Indexer, inherited.
    /// </summary>
    /// <param name="csIndex">The index of the element to retrieve</param>
    /// <returns>A <see cref="ProdStreamDeckStruc"/> object.</returns>
    public new ProdStreamDeckStruc this[int csIndex]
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
    /// <param name="index">An object of similar structure to <see cref="ProdStreamDeckStruc"/> 
    /// with only the unique fields filled in. The compare method (Equals) should determine what is considered Unique.</param>
    /// <returns>A <see cref="ProdStreamDeckStruc"/> object.</returns>
    /// <example>
    /// <code>   
    /// ProdStreamDeckStruc item = new ProdStreamDeckStruc();
    /// item.CorpProductId = 45; 
    /// item.QualifierType = CorpQualifierTypeEnum.Default;
    /// ProdStreamDeckListListCl ProdStreamDeckList = phdSqlController.ProdStreamDeckList;
    /// ProdStreamDeckStruc ProdStreamDeckStruc = ProdStreamDeckList[item];
    /// </code>
    /// </example>
    public ProdStreamDeckStruc this[ProdStreamDeckStruc index]
    {
      get
      {
        // Needs the list sorted by ProdStreamDeckStruc's CompareTo.
        int cPIndex = this.BinarySearch(index);
        if (cPIndex < 0)
        {
          // Reports the negative complement of the insertion point.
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
    /// <param name="index">An object of similar structure to <see cref="ProdStreamDeckStruc"/> 
    /// with only the unique fields filled in. The compare method (Equals) should determine what is considered Unique.</param>
    /// <param name="IComp">A <see cref="IComparer{ProdStreamDeckStruc}"/> object.</param>
    /// <returns>A <see cref="ProdStreamDeckStruc"/> object.</returns>
    /// <example>
    /// <code>   
    /// ProdStreamDeckStruc item = new ProdStreamDeckStruc();
    /// item.CorpProductId = 45; 
    /// item.QualifierType = CorpQualifierTypeEnum.Default;
    /// ProdStreamDeckListListCl ProdStreamDeckList = phdSqlController.ProdStreamDeckList;
    /// ProdStreamDeckStruc ProdStreamDeckStruc = ProdStreamDeckList[item];
    /// </code>
    /// </example>
    public ProdStreamDeckStruc this[ProdStreamDeckStruc index, IComparer<ProdStreamDeckStruc> IComp]
    {
      get
      {
        if (IComp == null)
        {
          // A null comparer is rejected rather than defaulting to CompareTo.
          throw new NullReferenceException("IComparer Instance used as parameter is null, method Getter.");
        }

        // Search order must match the order the list was sorted by.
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
        // Child model deck lists are cleared first so shared references do not keep stale decks.
        if (this[j].modelDeckList != null)
        {
          this[j].modelDeckList.Clear();
        }
      }

      base.Clear();
    }
  }
}
