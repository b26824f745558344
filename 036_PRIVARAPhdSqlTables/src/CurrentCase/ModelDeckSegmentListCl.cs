using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  /// <summary>
  /// ModelDeckSegmentListCl is a helper class and is used to contain and administer 
  /// <see cref="ModelDeckSegmentStruc"/> structures.<br></br>
  /// <b>This is a Model Deck List, containing only one Model Deck Type</b>
  /// This list is stored in the phdSqlController class and kept current with the database server. 
  /// The User Interface should access this list <b>READ ONLY</b> and call the DatabaseAccessLayer 
  /// or the <see cref="phdSqlController"/> public methods found 
  /// in <a href="../PRIVARA.PhdSql.DAL/APIPhdSqlControllerFunctions.htm">APIPhdSqlController</a>. 
  /// That said anyone can access this object for up-to-date information 
  /// on the ModelDeckSegmentListCl structures. The User Interface must not cache any reference to this object.<br></br>
  /// When the database becomes unavailable, this list will be cleared and any methods called from the User Interface
  /// will return null or false (bool)<br></br>
  /// </summary>
  public class ModelDeckSegmentListCl : phdBaseListCl<ModelDeckSegmentStruc>
  {
    /// <summary>
    /// Temporary ids start at the generator's negative seed and are unique only within this list.
    /// </summary>
    SequenceGenerator sg = new SequenceGenerator(-1, -1);

    /// <summary>
    /// Add
    /// </summary>
    /// <param name="item"></param>
    public void Add(ModelDeckSegmentStruc item)
    {
      // Every added segment is renumbered and marked Added, even if it came from the database with
      // a real id.
      item.ModelDeckSegmentId = sg.NextValue ;
      item.Status = RecordStatus.Insert;
      base.Add(item);
    }

    /// <summary>
    /// AddRange
    /// </summary>
    /// <param name="items"></param>
    public void AddRange(IEnumerable<ModelDeckSegmentStruc> items)
    {
      foreach (ModelDeckSegmentStruc item in items )
      {
        // Each item passes through Add, so each gets its own id.
        Add(item);
      }
    }

    /// <summary>
    /// Insert an element at the specified csIndex using a <see cref="ModelDeckSegmentStruc"/> object.
    /// </summary>
    /// <param name="csIndex">The location to be inserted.</param>
    /// <param name="item">A <see cref="ModelDeckSegmentStruc"/> object to be inserted.</param>
    public void Insert(int csIndex, ModelDeckSegmentStruc item)
    {
      // Overwrites any existing id; the record is treated as new from here on.
      item.ModelDeckSegmentId = sg.NextValue ;
      item.Status = RecordStatus.Insert;
      base.Insert(csIndex, item);
    }


    /// <summary>
    /// InsertRange
    /// </summary>
    /// <param name="csIndex"></param>
    /// <param name="items"></param>
    public void InsertRange(int csIndex, IEnumerable<ModelDeckSegmentStruc> items)
    {
      foreach ( ModelDeckSegmentStruc item in items)
      {
        // Ids and status are set before insertion; an exception in the base insert leaves them
        // changed.
        item.ModelDeckSegmentId = sg.NextValue ;
        item.Status = RecordStatus.Insert;
      }
      // The sequence is enumerated a second time here, so it must produce the same instances.
      base.InsertRange(csIndex, items);
    }

    /// <summary>
    /// Indexer, inherited.
    /// </summary>
    /// <param name="csIndex">The index of the element to retrieve</param>
    /// <returns>A <see cref="ModelDeckSegmentStruc"/> object.</returns>
    public new ModelDeckSegmentStruc this[int csIndex]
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
    /// <param name="index">An object of similar structure to <see cref="ModelDeckSegmentStruc"/> 
    /// with only the unique fields filled in. The compare method (Equals) should determine what is considered Unique.</param>
    /// <returns>A <see cref="ModelDeckSegmentStruc"/> object.</returns>
    /// <example>
    /// <code>   
    /// ModelDeckSegmentStruc item = new ModelDeckSegmentStruc();
    /// item.CorpProductId = 45; 
    /// item.QualifierType = CorpQualifierTypeEnum.Default;
    /// ModelDeckSegmentListCl ModelDeckSegmentList = phdSqlController.ModelDeckSegmentList;
    /// ModelDeckSegmentStruc ModelDeckSegmentStruc = ModelDeckSegmentList[item];
    /// </code>
    /// </example>
    public ModelDeckSegmentStruc this[ModelDeckSegmentStruc index]
    {
      get
      {
        // The list must be sorted by ModelDeckSegmentStruc's CompareTo before this lookup.
        int cPIndex = this.BinarySearch(index);
        if (cPIndex < 0)
        {
          // A miss yields the negative complement of the insertion point, which is what the
          // message shows.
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
    /// <param name="index">An object of similar structure to <see cref="ModelDeckSegmentStruc"/> 
    /// with only the unique fields filled in. The compare method (Equals) should determine what is considered Unique.</param>
    /// <param name="IComp">A <see cref="IComparer{ModelDeckSegmentStruc}"/> object.</param>
    /// <returns>A <see cref="ModelDeckSegmentStruc"/> object.</returns>
    /// <example>
    /// <code>   
    /// ModelDeckSegmentStruc item = new ModelDeckSegmentStruc();
    /// item.CorpProductId = 45; 
    /// item.QualifierType = CorpQualifierTypeEnum.Default;
    /// ModelDeckSegmentListCl ModelDeckSegmentList = phdSqlController.ModelDeckSegmentList;
    /// ModelDeckSegmentStruc ModelDeckSegmentStruc = ModelDeckSegmentList[item];
    /// </code>
    /// </example>
    public ModelDeckSegmentStruc this[ModelDeckSegmentStruc index, IComparer<ModelDeckSegmentStruc> IComp]
    {
      get
      {
        if (IComp == null)
        {
          // Thrown explicitly rather than letting BinarySearch silently use the default comparer.
          throw new NullReferenceException("IComparer Instance used as parameter is null, method Getter.");
        }

        // Only valid when the list is sorted by the same comparer.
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
      // Segments own no child lists, so only the list itself is cleared.
      base.Clear();
    }
  }
}
