using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
	/// <summary>
	///  CorpRsvCategory ViewModel
	/// </summary>
	public class CorpRsvCategoryCl: PhdBaseCl<CorpRsvCategoryCl>, IComparer<CorpRsvCategoryCl>
	{		
		#region DataWorkArea

		/// <summary>
		/// Holds the row's column values and its edit status; the explicit conversions hand this
		/// same object across instead of copying it.
		/// </summary>
		private CorpRsvCategoryStruc _workStruc;

		#endregion

		#region Properties

		/// <summary>
		/// RsvCat primary column property
		/// </summary>
		public int RsvCategoryId
		{
			get { return _workStruc.RsvCategoryId; }

			set
			{
				// Assigning an equal value returns early, so an unchanged row keeps its status and
				// raises no change notice.
				if (_workStruc.RsvCategoryId == value) return;
				_workStruc.RsvCategoryId = value;
				RaisePropertyChanged(nameof(RsvCategoryId));
				// Any real change marks the row Modified; a row still to be inserted stays Insert.
				Dirty = RecordStatus.Change;
			}
		}
		/// <summary>
		/// RsvCatDesc column property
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
		/// RsvCatAbbr column property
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
		/// RsvCatSortNbr column property
		/// </summary>
		public int RsvCatSortNumber
		{
			get { return _workStruc.RsvCatSortNumber; }

			set
			{
				if (_workStruc.RsvCatSortNumber == value) return;
				_workStruc.RsvCatSortNumber = value;
				RaisePropertyChanged(nameof(RsvCatSortNumber));
				Dirty = RecordStatus.Change;
			}
		}
		/// <summary>
		/// Status enum property
		/// </summary>
		public override RecordStatus Dirty
		{
			// The edit status lives on the work struc, so it travels with the row when converted
			// for saving.
			get { return _workStruc.Status; }
			set
			{
				// An edit of a new row keeps it Insert, so the save still inserts it.
				if (value == RecordStatus.Change && _workStruc.Status == RecordStatus.Insert) return;
				_workStruc.Status = value;
			}
		}

		#endregion
		
		#region Constructor(s)
		/// <summary>
		/// Blank Constructor
		/// </summary>
		public CorpRsvCategoryCl()
		{
			_workStruc = new CorpRsvCategoryStruc();
		}			
		#endregion
        #region Integral Conversions
		/// <summary>
		/// Explicit CorpRsvCategoryStruc to CorpRsvCategoryCl conversion
		/// </summary>
		/// <param name="x"></param>
		public static explicit operator CorpRsvCategoryCl(CorpRsvCategoryStruc x)
		{
			if (x == null)
				throw new InvalidOperationException(); 

			// The row wraps the given struc itself, so edits through this row change the struc
			// held in the work list.
			return new CorpRsvCategoryCl{_workStruc = x};
		}
		/// <summary>
		/// Explicit CorpRsvCategoryCl to CorpRsvCategoryStruc conversion
		/// </summary>
		/// <param name="x"></param>
		public static explicit operator CorpRsvCategoryStruc(CorpRsvCategoryCl x)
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
		public override void LoadList(SortableObservableCollection<CorpRsvCategoryCl> pList)
		{
			// The loading count goes up here and comes down in finally, so a failed load still
			// releases it.
			IncLoading();
			try
			{
				// clear array
				pList.Clear();

				// get data
				CorpRsvCategoryClass.CorpRsvCategoryClassInstance.getAll();

                foreach (var vx in CorpRsvCategoryClass.CorpRsvCategoryClassInstance.WorkList.Select(
                    workClass => (CorpRsvCategoryCl) workClass))
                {
                    // Rows just read from the database start as Unmodified, so Save skips them
                    // until edited.
                    vx.Dirty = RecordStatus.Clean;
					pList.Add(vx);
				}
			}
			catch (Exception ex)
			{
			    // Load errors are logged and not rethrown, so the list may be left empty or part
			    // filled.
			    LogCl.Instance.GuiLogError(ex);
			}
			finally
			{
				DecLoading();
			}			
		}

		/// <summary>
		/// LoadList method to filter Categories by RsvClass
		/// </summary>
		/// <param name="pList"></param>
		/// <param name="pClassId"></param>
		/// <param name="pCatId"></param>
		public void LoadList(SortableObservableCollection<CorpRsvCategoryCl> pList, int pClassId,  int pCatId)
		{
			IncLoading();
			try
			{
				// clear array
				pList.Clear();
					
				// get data
				CorpRsvCategoryClass.CorpRsvCategoryClassInstance.getByCategory(pClassId, pCatId);

                foreach (var vx in CorpRsvCategoryClass.CorpRsvCategoryClassInstance.WorkList.Select(
                    workClass => (CorpRsvCategoryCl) workClass))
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
		public override void Save(SortableObservableCollection<CorpRsvCategoryCl> pList)
		{
			var written = false;
			try
			{
				// Walks from the end because Delete rows are removed from pList inside the loop;
				// counting up would skip the row after each removal.
				for (var index = pList.Count - 1; index >= 0; index--)
				{
					// get the client struc
					var vm = pList[index];

					// Unmodified rows are skipped and cause no write.
					if (vm.Dirty == RecordStatus.Clean) continue;

					// cast it to workstruc
					var workStruc = (CorpRsvCategoryStruc)vm;

					switch(vm.Dirty)
					{
						case RecordStatus.Change:
							workStruc.Status = RecordStatus.Change;                            										
							// Replaces the matching entry in the work list with this row's struc
							// before writing.
							CorpRsvCategoryClass.CorpRsvCategoryClassInstance.WorkList[workStruc] = workStruc;
							break;
						case RecordStatus.Insert:
							workStruc.Status = RecordStatus.Insert;
							CorpRsvCategoryClass.CorpRsvCategoryClassInstance.WorkList.Add(workStruc);
							break;
						case RecordStatus.Delete:
							workStruc.Status = RecordStatus.Delete;
							CorpRsvCategoryClass.CorpRsvCategoryClassInstance.WorkList[workStruc] = workStruc;
							// The row leaves the screen list once its Delete status is in the work
							// list.
							pList.Remove(vm);
							break;
					}

					written = true;
				}

                // write them all at once, then read back the ids the server gave the new rows
                if (written)
                {
                    CorpRsvCategoryClass.CorpRsvCategoryClassInstance.setAll();
                    LoadList(pList);
                }
			}
			catch (Exception ex)
			{
			    // A failure is logged and the list is not read back.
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
				var workStruc = (CorpRsvCategoryStruc)this;

				switch(Dirty)
				{
					case RecordStatus.Change:
						workStruc.Status = RecordStatus.Change;                            										
						CorpRsvCategoryClass.CorpRsvCategoryClassInstance.WorkList[workStruc] = workStruc;
						break;
					case RecordStatus.Insert:
						workStruc.Status = RecordStatus.Insert;
						CorpRsvCategoryClass.CorpRsvCategoryClassInstance.WorkList.Add(workStruc);
						break;
					case RecordStatus.Delete:
						// Uses the entry held in the work list, not this row's struc, so the
						// Delete status lands on the listed object.
						workStruc = CorpRsvCategoryClass.CorpRsvCategoryClassInstance.WorkList[workStruc]; //pull the wk object from the list and save the state
						workStruc.Status = RecordStatus.Delete;										
						CorpRsvCategoryClass.CorpRsvCategoryClassInstance.WorkList.Remove(CorpRsvCategoryClass.CorpRsvCategoryClassInstance.setById(workStruc));                            
						CorpRsvCategoryClass.CorpRsvCategoryClassInstance.WorkList.DeletedList.Clear();
						break;
				}

				// An Unmodified row changes nothing and triggers no write.
				if (Dirty != RecordStatus.Clean)
				{
                    // write it
                    CorpRsvCategoryClass.CorpRsvCategoryClassInstance.setAll();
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
		public int Compare(CorpRsvCategoryCl x, CorpRsvCategoryCl y)
		{
			if (x != null)
            {
				// A null sorts before any row; two nulls are equal.
				return y != null ? x.RsvCategoryId.CompareTo(y.RsvCategoryId) : 1;
            }

		    return y != null ? -1 : 0;
		}

		/// <summary>
		/// Base-Level CompareTo 
		/// </summary>
		/// <param name="other">The other object to compare with</param>
		/// <returns></returns>
		public override int CompareTo(CorpRsvCategoryCl other)
		{
			// Unlike Compare, this throws when other is null.
			return (RsvCategoryId.CompareTo(other.RsvCategoryId));
		}
		/// <summary>
		/// Method to set the appropriate id properties to the specified viewmodel
		/// </summary>
		/// <param name="workStruc">CorpRsvCategory workstruc</param>
		/// <param name="cv">CorpRsvCategory ClientStruc to use for uniqueness</param>
		public void PrimeUnique(ref CorpRsvCategoryStruc workStruc, CorpRsvCategoryCl cv)
		{          
			// Only the key column is copied; the other columns of workStruc are left as they were.
			workStruc.RsvCategoryId = cv.RsvCategoryId;
		}
		#endregion		
	}
}
