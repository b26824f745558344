/*
 * Wraps a CustomViewStruc as a bindable record and moves records between a UI list and the shared
 * CustomViewClass store. Each setter writes to the struct only on a real change and marks the
 * record as changed. Dirty is the struct's Status, and both conversions share one struct object.
 * LoadList refills a list from the store and marks every row Clean. The list Save writes each
 * non-clean row back by its status and calls setAll, and the instance Save does the same for a
 * single record.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Utilities.Extensions;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels
{
	using PhdSql.Tables;
	using Common;

	public class CustomViewCl : PhdBaseCl<CustomViewCl>, IComparer<CustomViewCl>
	{
		private CustomViewStruc _workStruc;
		public int CustomViewId
		{
			get { return _workStruc.CustomViewId; }
			set
			{
				if (_workStruc.CustomViewId != value)
				{
					_workStruc.CustomViewId = value;
					RaisePropertyChanged("CustomViewId");
					Dirty = RecordStatus.Change; 
				}
			}
		}
		public int LayoutId
		{
			get { return _workStruc.LayoutId; }
			set
			{
				if (_workStruc.LayoutId != value)
				{
					_workStruc.LayoutId = value;
					RaisePropertyChanged("LayoutId");
					Dirty = RecordStatus.Change; 
				}
			}
		}
		public string Label
		{
			get { return _workStruc.Label; }
			set
			{
				if (_workStruc.Label != value)
				{
					_workStruc.Label = value;
					RaisePropertyChanged("Label");
					Dirty = RecordStatus.Change; 
				}
			}
		}
		public string QueryStr
		{
			get { return _workStruc.QueryStr; }
			set
			{
				if (_workStruc.QueryStr != value)
				{
					_workStruc.QueryStr = value;
					RaisePropertyChanged("QueryStr");
					Dirty = RecordStatus.Change; 
				}
			}
		}
		public override RecordStatus Dirty
		{
			get { return _workStruc.Status; }
			set
			{
				if(value != Dirty)
					_workStruc.Status = value;
			}
		}

		/// <summary>
		/// Unlike CustomMapCl, a struct is created here, so a new record can be edited straight
		/// away.
		/// </summary>
		public CustomViewCl()
		{
			_workStruc = new CustomViewStruc();
		}
		public static explicit operator CustomViewCl(CustomViewStruc x)
		{
			if (x is null)
            {
                throw new InvalidOperationException();
            }
            return new CustomViewCl {_workStruc = x};
    	}

		public static explicit operator CustomViewStruc(CustomViewCl x)
		{
			if (x is null)
            {
                throw new InvalidOperationException();
            }
            return x._workStruc;
    	}
		public override void LoadList(SortableObservableCollection<CustomViewCl> pList)
		{
            // The loading counter stays raised for the whole refill and is lowered in finally even
            // on failure. A failure is logged and can leave the list partly filled.
            IncLoading();
            try
			{
                // The target list is emptied first, so a failed getAll leaves it empty.
                pList.Clear();
                CustomViewClass.CustomViewClassInstance.getAll();
                foreach (var struc in CustomViewClass.CustomViewClassInstance.WorkList)
                {
                    var cv = (CustomViewCl)struc;
                        // The conversion shares the store's struct, so this also sets that
                        // struct's Status to Clean.
                        cv.Dirty = RecordStatus.Clean;
                        pList.Add(cv);
                }
			}
			catch (Exception e)
			{
				LogCl.Instance.GuiLogError(e, true, LogSubsysEnum.GUI, LogLevelEnum.Error);
			}

			finally
            {
                DecLoading();
            }
		}

		public override void Save(SortableObservableCollection<CustomViewCl> pList)
		{
			try
			{
				// Walks backwards because the Delete case removes the current row. With three rows
				// where row 2 is deleted, index 1 still points at the same row afterwards.
				for (int wlIdx = pList.Count - 1; wlIdx >= 0; wlIdx--)
				{
					CustomViewCl wStruc = pList[wlIdx];
					if (wStruc.Dirty != RecordStatus.Clean)
					{
						// The conversion returns the same struct, so its Status already equals
						// wStruc.Dirty before the switch sets it.
						CustomViewStruc defStruc = (CustomViewStruc)wStruc;

                        switch (wStruc.Dirty)
						{
							case RecordStatus.Change:
								defStruc.Status = RecordStatus.Change;
								CustomViewClass.CustomViewClassInstance.WorkList[defStruc] = defStruc;
								break;

							case RecordStatus.Insert:
								defStruc.Status = RecordStatus.Insert;
								CustomViewClass.CustomViewClassInstance.WorkList.Add(defStruc);
								break;

							case RecordStatus.Delete:
								defStruc.Status = RecordStatus.Delete;
								CustomViewClass.CustomViewClassInstance.WorkList[defStruc] = defStruc;
								pList.Remove(wStruc);
								break;
						}
						// Called after each dirty row, so n dirty rows lead to n setAll calls.
						CustomViewClass.CustomViewClassInstance.setAll();
					}
				}
			}
			catch (Exception e)
			{
				LogCl.Instance.GuiLogError(e, true, LogSubsysEnum.GUI, LogLevelEnum.Error);
			}
		}
		public override void Save()
		{
			try
			{
				// Shares this record's struct, so the switch below acts on the record's own
				// Status.
				CustomViewStruc defStruc = (CustomViewStruc)this;
				switch (Dirty)
				{
					case RecordStatus.Change:
						defStruc.Status = RecordStatus.Change;
						CustomViewClass.CustomViewClassInstance.WorkList[defStruc] = defStruc;
						break;

					case RecordStatus.Insert:
						defStruc.Status = RecordStatus.Insert;
						CustomViewClass.CustomViewClassInstance.WorkList.Add(defStruc);
						break;

					case RecordStatus.Delete:
						// For Delete, the stored struct is looked up through the indexer before it
						// is marked and removed, and DeletedList is cleared afterwards.
						defStruc = CustomViewClass.CustomViewClassInstance.WorkList[defStruc];
						defStruc.Status = RecordStatus.Delete;
						CustomViewClass.CustomViewClassInstance.WorkList.Remove(CustomViewClass.CustomViewClassInstance.setById(defStruc));
						CustomViewClass.CustomViewClassInstance.WorkList.DeletedList.Clear();
						break;
				}
                // Nothing is sent to the store for a Clean record.
                if (RecordStatus.Clean != Dirty)
                {
                    CustomViewClass.CustomViewClassInstance.setAll();
                }
			}
			catch (Exception e)
			{
				LogCl.Instance.GuiLogError(e, true, LogSubsysEnum.GUI, LogLevelEnum.Error);
			}
		}

		/// <summary>
		/// A null sorts before any record and two nulls are equal, the same order as CustomMapCl.
		/// </summary>
		public int Compare(CustomViewCl x, CustomViewCl y)
		{
			if (!(x is null))
			{
				return (!(y is null)) ? 
                    x.CustomViewId.CompareTo(y.CustomViewId) : 1;
			}
			return (!(y is null)) ? -1 : 0;
		}

		public override int CompareTo(CustomViewCl other)
		{
			return CustomViewId.CompareTo(other.CustomViewId);
		}
		public void PrimeUnique(ref CustomViewStruc workStruc, CustomViewCl cv)
		{
			workStruc.CustomViewId = cv.CustomViewId;
		}

	}
}
