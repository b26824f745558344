using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
namespace PRIVARA.PhdSql.Tables.CurrentCase
{
  /// <summary>
  /// ModelDeckListListCl is a helper class and is used to contain and administer 
  /// <see cref="ModelDeckStruc"/> structures.<br></br>
  /// <b>This is a Model Deck List, containing only one Model Deck Type</b>
  /// This list is stored in the phdSqlController class and kept current with the database server. 
  /// The User Interface should access this list <b>READ ONLY</b> and call the DatabaseAccessLayer 
  /// or the <see cref="phdSqlController"/> public methods found 
  /// in <a href="../PRIVARA.PhdSql.DAL/APIPhdSqlControllerFunctions.htm">APIPhdSqlController</a>. 
  /// That said anyone can access this object for up-to-date information 
  /// on the ModelDeckListListCl structures. The User Interface must not cache any reference to this object.<br></br>
  /// When the database becomes unavailable, this list will be cleared and any methods called from the User Interface
  /// will return null or false (bool)<br></br>
  /// </summary>
  public class ModelDeckListListCl : phdBaseListCl<ModelDeckStruc>
  {
    /// <summary>
    /// Negative temporary ids keep new decks apart from database ids, which this list treats as any
    /// value above zero.
    /// </summary>
    SequenceGenerator sg = new SequenceGenerator(-1, -1);

    /// <summary>
    /// Add
    /// </summary>
    /// <param name="item"></param>
    public void Add(ModelDeckStruc item)
    {
      // Only items with no database id are renumbered and marked Added; decks read from the
      // database keep their id and status.
      if (item.ModelDeckId <= 0)
      {
        item.ModelDeckId = sg.NextValue ;
        item.Status = RecordStatus.Insert;
      }
  
      base.Add(item);
    }

    /// <summary>
    /// AddRange
    /// </summary>
    /// <param name="items"></param>
    public void AddRange(IEnumerable<ModelDeckStruc> items)
    {
      foreach (ModelDeckStruc item in items )
      {
        // Goes through Add so existing database ids are preserved here as well.
        Add(item);
      }
    }

    /// <summary>
    /// Insert an element at the specified csIndex using a <see cref="ModelDeckStruc"/> object.
    /// </summary>
    /// <param name="csIndex">The location to be inserted.</param>
    /// <param name="item">A <see cref="ModelDeckStruc"/> object to be inserted.</param>
    public void Insert(int csIndex, ModelDeckStruc item)
    {
      // Same rule as Add: a positive id is kept and the status is left unchanged.
      if (item.ModelDeckId <= 0)
      {
        item.ModelDeckId = sg.NextValue ;
        item.Status = RecordStatus.Insert;
      }
 
      base.Insert(csIndex, item);
    }


    /// <summary>
    /// InsertRange
    /// </summary>
    /// <param name="csIndex"></param>
    /// <param name="items"></param>
    public void InsertRange(int csIndex, IEnumerable<ModelDeckStruc> items)
    {
      foreach ( ModelDeckStruc item in items)
      {
        // Same rule as Add and Insert: a positive id is kept and the status is left unchanged.
        if (item.ModelDeckId <= 0)
        {
          item.ModelDeckId = sg.NextValue ;
          item.Status = RecordStatus.Insert;
        }
      }
      // The enumerable is enumerated twice, so it must return the same objects on both passes.
      base.InsertRange(csIndex, items);
    }

    /// <summary>
    /// Indexer, inherited.
    /// </summary>
    /// <param name="csIndex">The index of the element to retrieve</param>
    /// <returns>A <see cref="ModelDeckStruc"/> object.</returns>
    public new ModelDeckStruc this[int csIndex]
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
    /// <param name="index">An object of similar structure to <see cref="ModelDeckStruc"/> 
    /// with only the unique fields filled in. The compare method (Equals) should determine what is considered Unique.</param>
    /// <returns>A <see cref="ModelDeckStruc"/> object.</returns>
    /// <example>
    /// <code>   
    /// ModelDeckStruc item = new ModelDeckStruc();
    /// item.CorpProductId = 45; 
    /// item.QualifierType = CorpQualifierTypeEnum.Default;
    /// ModelDeckListListCl ModelDeckList = phdSqlController.ModelDeckList;
    /// ModelDeckStruc ModelDeckStruc = ModelDeckList[item];
    /// </code>
    /// </example>
    public ModelDeckStruc this[ModelDeckStruc index]
    {
      get
      {
        // Requires the list sorted by ModelDeckStruc's CompareTo; otherwise an existing deck may
        // be reported missing.
        int cPIndex = this.BinarySearch(index);
        if (cPIndex < 0)
        {
          // The value shown is the complement of the insertion point, always negative.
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
    /// <param name="index">An object of similar structure to <see cref="ModelDeckStruc"/> 
    /// with only the unique fields filled in. The compare method (Equals) should determine what is considered Unique.</param>
    /// <param name="IComp">A <see cref="IComparer{ModelDeckStruc}"/> object.</param>
    /// <returns>A <see cref="ModelDeckStruc"/> object.</returns>
    /// <example>
    /// <code>   
    /// ModelDeckStruc item = new ModelDeckStruc();
    /// item.CorpProductId = 45; 
    /// item.QualifierType = CorpQualifierTypeEnum.Default;
    /// ModelDeckListListCl ModelDeckList = phdSqlController.ModelDeckList;
    /// ModelDeckStruc ModelDeckStruc = ModelDeckList[item];
    /// </code>
    /// </example>
    public ModelDeckStruc this[ModelDeckStruc index, IComparer<ModelDeckStruc> IComp]
    {
      get
      {
        if (IComp == null)
        {
          // Guards against a null comparer, which would otherwise make BinarySearch use the
          // default ordering.
          throw new NullReferenceException("IComparer Instance used as parameter is null, method Getter.");
        }

        // The list must already be sorted by this same comparer.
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
        // Each deck's segment list is emptied first, so references held elsewhere also see no
        // segments.
        if ( this[j].ModelDeckSegmentList != null)
        {
            this[j].ModelDeckSegmentList.Clear();
        }
      }

      base.Clear();
    }

  }
}
