/*
 * Keeps one lazily created, already loaded list of corporate product types and offers lookups by
 * id over it. Instance builds, loads and positions the list under a lock before publishing it;
 * Clear disposes it, so the next access reloads.
 */
using System.Linq;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels
{
   public class CorpProductTypesViewModel : PhdBaseViewModel<CorpProductTypesCl>
   {
      private static readonly object StopLock = new object();
      private static volatile CorpProductTypesViewModel _csVm;
      public static CorpProductTypesViewModel Instance
      {
         get
         {
            if (_csVm == null)
            {
               lock (StopLock)
               {
                  if (_csVm == null)
                  {
                     var vm = new CorpProductTypesViewModel();
                     vm.Load();
                     vm.WorkList.MoveCurrentToFirst();
                     // Published only after loading, so a thread passing the unlocked check never
                     // sees a half-filled list.
                     _csVm = vm;
                  }
               }
            }
            return _csVm;
         }
      }
      public static void Clear()
      {
         _csVm?.Dispose(true);
         _csVm = null;
      }
      public CorpProductTypesViewModel()
      {
         WorkStruct = new CorpProductTypesCl();
         ViewModelName = "CorpProductTypes";
      }

      public override void Load()
      {
         WorkStruct.LoadList(_workList);
      }
        
      public override CorpProductTypesCl this[CorpProductTypesCl index]
      {
         get
         {
            // With no match the getter returns this new empty item, never null.
            var p = new CorpProductTypesCl();
            for (int i = 0; i < _workList.Count; i++)
            {
               {
                  if (_workList[i].CorpProductTypesId == index.CorpProductTypesId)
                  {
                     p = _workList[i];
                     break;
                  }
               }
            }
            return p;
         }
         set
         {
            // With no match, FirstOrDefault yields null, IndexOf returns -1 and nothing is
            // replaced.
            var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.CorpProductTypesId == index.CorpProductTypesId));
            if (pos >= 0) _workList[pos] = value;
         }
      }

      public static CorpProductTypesCl GetById(int prodType)
      {
         // Returns null for an unknown id; the first call loads the list through Instance.
         return Instance.WorkList.FirstOrDefault(x => x.CorpProductTypesId == prodType);
      }
	}
}
