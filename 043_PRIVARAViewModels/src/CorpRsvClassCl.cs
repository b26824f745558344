using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
	/// <summary>
	///  CorpRsvClass ViewModel
	/// </summary>
	public class CorpRsvClassCl: PhdBaseCl<CorpRsvClassCl>, IComparer<CorpRsvClassCl>
	{
		#region DataWorkArea

		/// <summary>
		/// Row values and edit status; the constructor gives it empty Abbr and Label outside design
		/// mode.
		/// </summary>
		private CorpRsvClassStruc _workStruc;
		#endregion

		#region Properties

		/// <summary>
		/// RsvClassId primary column property
		/// </summary>
		public int RsvClassId
		{
			get { return _workStruc.RsvClassId; }

			set
			{
				// An equal value returns early, so loading or reassigning the same data does not
				// mark the row Modified.
				if (_workStruc.RsvClassId == value) return;
				_workStruc.RsvClassId = value;
				RaisePropertyChanged(nameof(RsvClassId));
				// Any real change sets Modified, overwriting an Insert or Delete status.
				Dirty = RecordStatus.Change;
			}
		}

		/// <summary>
		/// RsvClassAbbr column property
		/// </summary>
		public string Abbr
		{
			get { return _workStruc.Abbr; }

			set
			{
				if (_workStruc.Abbr == value) return;
				_workStruc.Abbr = value;
				RaisePropertyChanged(nameof(Abbr));
				Dirty = RecordStatus.Change;
			}
		}

		/// <summary>
		/// RsvClassDesc column property
		/// </summary>
		public string Label
		{
			get { return _workStruc.Label; }

			set
			{
				if (_workStruc.Label == value) return;
				_workStruc.Label = value;
				RaisePropertyChanged(nameof(Label));
				Dirty = RecordStatus.Change;
			}
		}
		/// <summary>
		/// RsvClassSortNbr column property
		/// </summary>
		public int RsvClassSortNumber
		{
			get { return _workStruc.RsvClassSortNumber; }

			set
			{
				if (_workStruc.RsvClassSortNumber == value) return;
				_workStruc.RsvClassSortNumber = value;
				RaisePropertyChanged(nameof(RsvClassSortNumber));
				Dirty = RecordStatus.Change;
			}
		}
		/// <summary>
		/// Status enum property
		/// </summary>
		public override RecordStatus Dirty
		{
			get { return _workStruc.Status; }
			set
			{
				_workStruc.Status = value;
			}
		}
		/// <summary>
        /// Categories
        /// </summary>
		public SortableObservableCollection<CorpRsvCategoryCl> SubCategories { get; private set; }
		#endregion
		
		#region Constructor(s)
		/// <summary>
		/// Blank Constructor
		/// </summary>
		public CorpRsvClassCl()
		{
			// In the designer no struc or SubCategories are made, so the properties must not be
			// read there.
			if (!IsDesignMode())
			{
				_workStruc = new CorpRsvClassStruc
				{
					Abbr = String.Empty,
					Label = String.Empty
				};

				SubCategories = new SortableObservableCollection<CorpRsvCategoryCl>();
			}
		}			
		#endregion
        #region Integral Conversions
		/// <summary>
		/// Explicit CorpRsvClassStruc to CorpRsvClassCl conversion
		/// </summary>
		/// <param name="x"></param>
		public static explicit operator CorpRsvClassCl(CorpRsvClassStruc x)
		{
			if (x == null)
				throw new InvalidOperationException(); 

			// Object initializer replaces the struc the constructor made, so this row shares the
			// given struc.
			return new CorpRsvClassCl{_workStruc = x};
		}
		/// <summary>
		/// Explicit CorpRsvClassCl to CorpRsvClassStruc conversion
		/// </summary>
		/// <param name="x"></param>
		public static explicit operator CorpRsvClassStruc(CorpRsvClassCl x)
		{
			if (x == null)
				throw new InvalidOperationException();

			return x._workStruc;
		}
		#endregion
        
        #region Base Override(s)
		/// <summary>
		/// Override of the Base LoadList() Method
		/// </summary>
		/// <param name="pList"></param>
		public override void LoadList(SortableObservableCollection<CorpRsvClassCl> pList)
		{
			// Balanced by DecLoading in finally, whether the load succeeds or fails.
			IncLoading();
			try
			{
				// clear array
				pList.Clear();

				// get data
				CorpRsvClassClass.CorpRsvClassClassInstance.getAll();

				foreach (var w in CorpRsvClassClass.CorpRsvClassClassInstance.WorkList)
				{
					var cls = (CorpRsvClassCl) w;
                    // Fresh rows start Unmodified so Save leaves them alone until edited.
                    cls.Dirty = RecordStatus.Clean;
					pList.Add(cls);
				}

			}
			catch (Exception ex)
			{
			    // Errors are logged, not thrown; the caller may get a partial list.
			    LogCl.Instance.GuiLogError(ex);
			}
			finally
			{
				DecLoading();
			}			
		}

		/// <summary>
		/// LoadList method to filter Classes by ClassId
		/// </summary>
		/// <param name="pList"></param>
		/// <param name="pClassSort"></param>
		public void LoadList(SortableObservableCollection<CorpRsvClassCl> pList, int pClassSort)
		{
			IncLoading();
			try
			{
				// clear array
				pList.Clear();
					
				// get data
				CorpRsvClassClass.CorpRsvClassClassInstance.getByClassId(pClassSort);

                foreach (var vx in CorpRsvClassClass.CorpRsvClassClassInstance.WorkList.Select(
                    workClass => (CorpRsvClassCl) workClass))
                {
                    vx.Dirty = RecordStatus.Clean;
					pList.Add(vx);
				}
			}
			catch (Exception ex)
			{
			    LogCl.Instance.GuiLogError(ex);
			}
			finally
			{
				DecLoading();
			}			
		}

		/// <summary>
		/// Save method
		/// </summary>
		/// <param name="pList"></param>
		public override void Save(SortableObservableCollection<CorpRsvClassCl> pList)
		{
			try
			{
				// Counts down so removing a deleted row does not skip the next one.
				for (var index = pList.Count - 1; index >= 0; index--)
				{
					// get the client struc
					var vm = pList[index];

					// Rows with no edits are not written.
					if (vm.Dirty == RecordStatus.Clean) continue;

					// cast it to workstruc
					var workStruc = (CorpRsvClassStruc)vm;

					switch(vm.Dirty)
					{
						case RecordStatus.Change:
							workStruc.Status = RecordStatus.Change;                            										
							CorpRsvClassClass.CorpRsvClassClassInstance.WorkList[workStruc] = workStruc;
							break;
						case RecordStatus.Insert:
							workStruc.Status = RecordStatus.Insert;
							CorpRsvClassClass.CorpRsvClassClassInstance.WorkList.Add(workStruc);
							break;
						case RecordStatus.Delete:
							workStruc.Status = RecordStatus.Delete;
							CorpRsvClassClass.CorpRsvClassClassInstance.WorkList[workStruc] = workStruc;
							// The deleted row is dropped from the screen list once its status is
							// in the work list.
							pList.Remove(vm);
							break;
					}


                    // write it
                    CorpRsvClassClass.CorpRsvClassClassInstance.setAll();
				}
			}
			catch (Exception ex)
			{
			    // An exception ends the loop; rows before it are already written.
			    LogCl.Instance.GuiLogError(ex);
			}
		}

		/// <summary>
		/// This is the save method that will be overridden if needed
		/// </summary>
		public override void Save()
		{
			try
			{										
				// cast it to workstruc
				var workStruc = (CorpRsvClassStruc)this;

				switch(Dirty)
				{
					case RecordStatus.Change:
						workStruc.Status = RecordStatus.Change;                            										
						CorpRsvClassClass.CorpRsvClassClassInstance.WorkList[workStruc] = workStruc;
						break;
					case RecordStatus.Insert:
						workStruc.Status = RecordStatus.Insert;
						CorpRsvClassClass.CorpRsvClassClassInstance.WorkList.Add(workStruc);
						break;
					case RecordStatus.Delete:
						// Takes the listed entry so the Delete status is set on the object the
						// work list holds.
						workStruc = CorpRsvClassClass.CorpRsvClassClassInstance.WorkList[workStruc]; //pull the wk object from the list and save the state
						workStruc.Status = RecordStatus.Delete;										
						CorpRsvClassClass.CorpRsvClassClassInstance.WorkList.Remove(CorpRsvClassClass.CorpRsvClassClassInstance.setById(workStruc));                            
						// Clears the deleted list right after removal, so this delete is not kept
						// there for a later write.
						CorpRsvClassClass.CorpRsvClassClassInstance.WorkList.DeletedList.Clear();
						break;
				}

				// Only a changed row is written.
				if (Dirty != RecordStatus.Clean)
				{
                    // write it
                    CorpRsvClassClass.CorpRsvClassClassInstance.setAll();
				}
			}
			catch (Exception ex)
			{
			    LogCl.Instance.GuiLogError(ex);
			}
		}

		/// <summary>
		/// Compare Interface
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public int Compare(CorpRsvClassCl x, CorpRsvClassCl y)
        {
            if (x != null)
            {
                // Nulls sort first; two nulls compare equal.
                return y != null ? x.RsvClassId.CompareTo(y.RsvClassId) : 1;
            }

            return y != null ? -1 : 0;
        }

        /// <summary>
		/// Base-Level CompareTo 
		/// </summary>
		/// <param name="other">The other object to compare with</param>
		/// <returns></returns>
		public override int CompareTo(CorpRsvClassCl other)
		{
			// Throws when other is null, unlike Compare.
			return RsvClassId.CompareTo(other.RsvClassId);
		}
		/// <summary>
		/// Method to set the appropriate id properties to the specified viewmodel
		/// </summary>
		/// <param name="workStruc">CorpRsvClass workstruc</param>
		/// <param name="cv">CorpRsvClass ClientStruc to use for uniqueness</param>
		public void PrimeUnique(ref CorpRsvClassStruc workStruc, CorpRsvClassCl cv)
		{          
			// Copies only the key column onto workStruc.
			workStruc.RsvClassId = cv.RsvClassId;
		}
		#endregion		
	}
}
