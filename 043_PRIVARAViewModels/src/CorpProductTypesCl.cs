/*
 * Wraps a CorpProductTypesStruc record so WPF can bind to it, and moves records between a bindable
 * list and the shared CorpProductTypesClass singleton. The edit state is kept in the record's own
 * Status field. LoadList fills a list from the singleton's WorkList and marks each item Clean.
 * Property setters then flip items to Change, and the two Save overloads push dirty records back
 * into WorkList through setAll or setById. Labels are made unique against that WorkList as they
 * are assigned, and items order by CorpProductTypesId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;


namespace PRIVARA.ViewModels
{
   public class CorpProductTypesCl : PhdBaseCl<CorpProductTypesCl>, IComparer<CorpProductTypesCl>
   {
      /// <summary>
      /// Backing record for every property; Dirty reads and writes its Status field, so the edit
      /// state travels with the record whenever it is converted to a struc.
      /// </summary>
      private CorpProductTypesStruc _workStruc;

      /// <summary> CorpProductTypesId </summary>
      public int CorpProductTypesId
      {
         get => _workStruc.CorpProductTypesId;
         set
         {
            // Any real change sets Dirty to Change, whatever the status was before, including
            // Insert; an equal value leaves both the record and its status untouched.
            if (_workStruc.CorpProductTypesId != value)
            {
               _workStruc.CorpProductTypesId = value;
               RaisePropertyChanged("CorpProductTypesId");
               Dirty = RecordStatus.Change;
            }
         }
      }

      /// <summary> Label </summary>
      public string Label
      {
         get => _workStruc.Label;
         set
         {
            if (_workStruc.Label == value)
               return;
            // The stored label can differ from value: spaces become underscores and the result is
            // checked against the singleton's labels. The equality test above compares the raw
            // value, so setting 'A B' when 'A_B' is stored still runs this and marks the record
            // changed.
            _workStruc.Label = GetUniquelabel(value);
            RaisePropertyChanged("Label");
            Dirty = RecordStatus.Change;
         }
      }

      /// <summary> Description </summary>
      public string Description
      {
         get => _workStruc.Description;
         set
         {
            if (_workStruc.Description == value)
               return;
            _workStruc.Description = value;
            RaisePropertyChanged("Description");
            Dirty = RecordStatus.Change;
         }
      }

      public string DbLabel
      {
         get => _workStruc.dbLabel;
         set
         {
            if (_workStruc.dbLabel == value)
               return;
            _workStruc.dbLabel = value;
            RaisePropertyChanged("DbLabel");
            Dirty = RecordStatus.Change;
         }
      }

      /// <summary>
      /// Uses the record's Status instead of separate state, so conversions and WorkList operations
      /// see the same status as the view.
      /// </summary>
      public override RecordStatus Dirty
      {
         get => _workStruc.Status;
         set => _workStruc.Status = value;
      }

      public CorpProductTypesCl()
      {
         _workStruc = new CorpProductTypesStruc();
      }

      /// <summary> Explicit conversion from CorpProductTypesStruc to CorpProductTypesCl </summary>
      /// <remarks>
      ///  Tedious, but required due ONLY to WPF hierarchal XAML bindings requiring a GetValue() interface
      /// </remarks>
      /// <exception cref="InvalidOperationException"></exception>
      public static explicit operator CorpProductTypesCl(CorpProductTypesStruc x)
      {
         // A null struc throws InvalidOperationException rather than yielding an item with no
         // backing record.
         if (x == null)
            throw new InvalidOperationException();
         return new CorpProductTypesCl
         {
            _workStruc = x
         };
      }

      /// <summary> Explicit conversion from CorpProductTypesCl to CorpProductTypesStruc </summary>
      /// <remarks>
      ///  Tedious, but required due ONLY to WPF hierarchal XAML bindings requiring a GetValue() interface
      /// </remarks>
      /// <exception cref="InvalidOperationException"></exception>
      public static explicit operator CorpProductTypesStruc(CorpProductTypesCl x)
      {
         if (x == null)
            throw new InvalidOperationException();
         // Hands back the backing record with its current Status, which Save relies on when
         // writing into WorkList.
         return x._workStruc;
      }

      /// <summary>LoadList</summary>
      /// <param name="pList"></param>
      public override void LoadList(SortableObservableCollection<CorpProductTypesCl> pList)
      {
         // Paired with DecrementLoading in finally, so the loading count is restored even when
         // getAll or a conversion throws; such errors are logged, not rethrown, leaving pList
         // empty or partly filled.
         IncrementLoading();
         try
         {
            pList.Clear();
            var entityClassInstance = CorpProductTypesClass.CorpProductTypesClassInstance;
            entityClassInstance.getAll();
            foreach (CorpProductTypesStruc t in entityClassInstance.WorkList)
            {
               CorpProductTypesCl item = (CorpProductTypesCl)t;
               // Conversion keeps whatever Status the stored record had, so it is reset here and
               // Save skips these items until they are edited.
               item.Dirty = RecordStatus.Clean;
               pList.Add(item);
            }
         }
         catch (Exception eX)
         {
            LogCl.Instance.GuiLogError(eX);
         }
         finally
         {
            DecrementLoading();
         }
      }

      /// <summary> Manage the individual changes to the entity</summary>
      /// <param name="pList">the pList of items to save</param>
      public override void Save(SortableObservableCollection<CorpProductTypesCl> pList)
      {
         try
         {
            var workList = pList;
            // Walks backwards because the Delete case removes the current item from pList; with
            // three items and index 1 deleted, index 0 is still visited next, whereas a forward
            // walk would skip the item shifting into the freed slot.
            for (int currentIndex = workList.Count - 1; currentIndex >= 0; currentIndex--)
            {
               CorpProductTypesCl entityClass = workList[currentIndex];
               if (entityClass.Dirty == RecordStatus.Clean)
                  continue;
               CorpProductTypesStruc tmpEntityStruc;
               switch (entityClass.Dirty)
               {
                  case RecordStatus.Change:
                     tmpEntityStruc = (CorpProductTypesStruc)entityClass;
                     tmpEntityStruc.Status = RecordStatus.Change;
                     // The WorkList indexer is keyed by the record itself, so the matching stored
                     // entry is overwritten.
                     CorpProductTypesClass.CorpProductTypesClassInstance.WorkList[tmpEntityStruc] = tmpEntityStruc;
                     break;
                  case RecordStatus.Insert:
                     tmpEntityStruc = (CorpProductTypesStruc)entityClass;
                     tmpEntityStruc.Status = RecordStatus.Insert;
                     CorpProductTypesClass.CorpProductTypesClassInstance.WorkList.Add(tmpEntityStruc);
                     break;
                  case RecordStatus.Delete:
                     tmpEntityStruc = (CorpProductTypesStruc)entityClass;
                     tmpEntityStruc.Status = RecordStatus.Delete;
                     CorpProductTypesClass.CorpProductTypesClassInstance.WorkList[tmpEntityStruc] = tmpEntityStruc;
                     // The deleted record is written into WorkList before leaving pList, so setAll
                     // below still sees it.
                     pList.Remove(entityClass);
                     break;
               }
               // Runs once per dirty item, inside the loop; an exception on any item is logged and
               // the remaining items are not processed.
               CorpProductTypesClass.CorpProductTypesClassInstance.setAll();
            }
         }
         catch (Exception eX)
         {
            LogCl.Instance.GuiLogError(eX);
         }
      }

      /// <summary> Save current CorpProductTypesClass record</summary>
      public override void Save()
      {
         try
         {
            if (Dirty == RecordStatus.Clean)
               return;
            // This fresh struc is filled by the DIRTY and ADD cases; the DELETED branch looks up
            // this record itself.
            var tmpEntityClassStruc = new CorpProductTypesStruc();
            switch (Dirty)
            {
               case RecordStatus.Change:
                  tmpEntityClassStruc = (CorpProductTypesStruc)this;
                  tmpEntityClassStruc.Status = RecordStatus.Change;
                  CorpProductTypesClass.CorpProductTypesClassInstance
                     .WorkList[tmpEntityClassStruc] = CorpProductTypesClass.CorpProductTypesClassInstance.setById(tmpEntityClassStruc);
                  break;
               case RecordStatus.Insert:
                  tmpEntityClassStruc = (CorpProductTypesStruc)this;
                  tmpEntityClassStruc.Status = RecordStatus.Insert;
                  CorpProductTypesClass.CorpProductTypesClassInstance
                     .WorkList.Add(CorpProductTypesClass.CorpProductTypesClassInstance.setById(tmpEntityClassStruc));
                  break;
            }
            if (Dirty == RecordStatus.Delete)
            {
               tmpEntityClassStruc = CorpProductTypesClass.CorpProductTypesClassInstance.WorkList[(CorpProductTypesStruc)this];
               tmpEntityClassStruc.Status = RecordStatus.Delete;
               CorpProductTypesClass.CorpProductTypesClassInstance
                  .WorkList.Remove(CorpProductTypesClass.CorpProductTypesClassInstance.setById(tmpEntityClassStruc));
               CorpProductTypesClass.CorpProductTypesClassInstance.WorkList.DeletedList.Clear();
            }
         }
         catch (Exception eX)
         {
            LogCl.Instance.GuiLogError(eX);
         }
      }

      /// <summary>Compare Function</summary>
      /// <param name="x"></param>
      /// <param name="y"></param>
      /// <returns></returns>
      public int Compare(CorpProductTypesCl x, CorpProductTypesCl y)
      {
         // Null sorts before any item and two nulls are equal; otherwise ids order ascending, so
         // ids 7 and 3 give a positive result.
         if (x == null)
         {
            if (y == null)
               return 0;
            return -1;
         }

         if (y == null)
            return 1;

         return x.CorpProductTypesId.CompareTo(y.CorpProductTypesId);
      }

      /// <summary> Compare </summary>
      /// <param name="other"></param>
      /// <returns></returns>
      public override int CompareTo(CorpProductTypesCl other)
      {
         // Unlike Compare, other must not be null, since its CorpProductTypesId is read directly.
         return this.CorpProductTypesId.CompareTo(other.CorpProductTypesId);
      }

      public static string GetUniquelabel(string newLabel)
      {
         // Spaces become underscores in the new label and in every existing label, so 'Oil Well'
         // and an existing 'Oil_Well' compare as the same text; newLabel and each existing label
         // must be non-null.
         newLabel = newLabel.Replace(" ", "_");
         
         // The extension gets '_{0}' as the suffix pattern for telling duplicates apart and 60 as
         // the maximum length.
         newLabel = newLabel.GetUniqueLabel(CorpProductTypesClass.CorpProductTypesClassInstance.WorkList.Select(pt => pt.Label.Replace(" ", "_")), iterationFormat: "_{0}", maxLength: 60);

         return newLabel;
      }
   }
}
