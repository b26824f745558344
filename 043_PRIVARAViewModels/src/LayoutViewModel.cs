/*
 * Wraps layout table rows (LayoutStruc) in bindable LayoutCl records and serves them through
 * LayoutViewModel. Setters change the wrapped struct, raise a notice and mark the record Change,
 * and Dirty reads and writes the struct's own status. The Save methods write each non-clean record
 * back into the shared LayoutClass instance's WorkList according to its status, then call setAll
 * on that instance. Records are ordered and compared by LayoutId.
 */
namespace PRIVARA.ViewModels {
	using System;
	using System.Collections.Generic;
	using Infragistics.Windows.DataPresenter;
	using PRIVARA.EventManager;
	using Classes = Classes;
	using Common = PRIVARA.Common;
	using PRIVARA.PhdSql.Tables.Users;
	using PRIVARA.Utilities;
	using PRIVARA.Utilities.Extensions;
	using PRIVARA.PhdSql.CaseList;
	using PRIVARA.Constants;

	using System.Collections;
	using System.Linq;
	using PRIVARA.Common;
	using PRIVARA.ViewModels.Classes;
	using PRIVARA.PhdSql.Tables;
	using TblStruct = PRIVARA.PhdSql.Tables;

	public partial class LayoutCl : PhdBaseCl<LayoutCl>, IComparer<LayoutCl> {

		private TblStruct.LayoutStruc _workStruc;
		public Int32 LayoutId {
			get { return _workStruc.LayoutId; }
			set {
				if (_workStruc.LayoutId == value) {return;}
				_workStruc.LayoutId = value;
				RaisePropertyChanged(nameof(LayoutId));
				Dirty = RecordStatus.Change;
			}
		}

		public String Label {
			get { return _workStruc.Label; }
			set {
				if (_workStruc.Label == value) {return;}
				_workStruc.Label = value;
				RaisePropertyChanged(nameof(Label));
				Dirty = RecordStatus.Change;
			}
		}

		public override PRIVARA.Common.RecordStatus Dirty {
			get { return _workStruc.Status; }
			// Writes straight to the struct without going through base.Dirty.
			set {_workStruc.Status = value;}
		}
		/// <summary>
		/// No backing struct is created here; a record gets one through the explicit conversion
		/// from LayoutStruc.
		/// </summary>
		public LayoutCl()
			: base() {
		}

        public static explicit operator LayoutCl(TblStruct.LayoutStruc x) {
            if (x == null) {
                throw new InvalidOperationException();}
            return new LayoutCl {_workStruc = x};
        }
        public static explicit operator TblStruct.LayoutStruc(LayoutCl x) {
            if (x == null) {
                throw new InvalidOperationException();}
            return x._workStruc;
        }

        public override void Save(SortableObservableCollection<LayoutCl> pList) {
            try {
				// Walks from the end so that removing a deleted record from pList does not skip
				// the next one.
				for (int i = pList.Count - 1; i >= 0; i--) {
					LayoutCl b = pList[i];
					if (b.Dirty == RecordStatus.Clean) {continue;}
					TblStruct.LayoutStruc workClass = (TblStruct.LayoutStruc)b;
					switch (b.Dirty) {
						case RecordStatus.Change:
							workClass.Status = RecordStatus.Change;
							// Change and Delete store the struct in the table list through its
							// indexer, keyed by the struct; Insert appends it instead.
							LayoutClass.LayoutClassInstance.WorkList[workClass] = workClass;
							break;
						case RecordStatus.Insert:
							workClass.Status = RecordStatus.Insert;
							LayoutClass.LayoutClassInstance.WorkList.Add(workClass);
							break;
						case RecordStatus.Delete:
							workClass.Status = RecordStatus.Delete;
							LayoutClass.LayoutClassInstance.WorkList[workClass] = workClass;
							pList.Remove(b);
							break;
					}
					// Called inside the loop, so setAll runs once for every non-clean record, not
					// once per call.
					LayoutClass.LayoutClassInstance.setAll();
				}
			} catch (Exception ex) {
				LogCl.Instance.GuiLogError(ex);
			}
        }

        public override void Save() {
            try {
				TblStruct.LayoutStruc workClass = (TblStruct.LayoutStruc)this;
				switch (Dirty) {
					case RecordStatus.Change:
						workClass.Status = RecordStatus.Change;
						LayoutClass.LayoutClassInstance.WorkList[workClass] = workClass;
						break;
					case RecordStatus.Insert:
						workClass.Status = RecordStatus.Insert;
						LayoutClass.LayoutClassInstance.WorkList.Add(workClass);
						break;
					case RecordStatus.Delete:
						// For Delete, the entry the table list returns for this key is fetched
						// first and stamped Delete. The result of setById is then removed from the
						// list, and the list's DeletedList is cleared.
						workClass = LayoutClass.LayoutClassInstance.WorkList[workClass];
						workClass.Status = RecordStatus.Delete;
						LayoutClass.LayoutClassInstance.WorkList.Remove(LayoutClass.LayoutClassInstance.setById(workClass));
						LayoutClass.LayoutClassInstance.WorkList.DeletedList.Clear();
						break;
				}

				// A Clean record skips setAll, so saving an unchanged layout leaves the table
				// alone.
				if (Dirty != RecordStatus.Clean) {
					LayoutClass.LayoutClassInstance.setAll();
				}
			} catch (Exception ex) {
					LogCl.Instance.GuiLogError(ex);
			}
        }
            /// <summary>
            /// Null sorts before any layout, and two nulls compare equal.
            /// </summary>
            public Int32 Compare(LayoutCl x, LayoutCl y) {
				if (x != null) {
					if (y != null) {
						return x.LayoutId.CompareTo(y.LayoutId);
					}

					return 1;
				}
				
				if (y != null) {
					return -1;
				}
				return 0;
			}

			public override int CompareTo(LayoutCl other) {
				return LayoutId.CompareTo(other.LayoutId);
			}

			public void PrimeUnique(ref TblStruct.LayoutStruc workStruc, LayoutCl cv) {
				workStruc.LayoutId = cv.LayoutId;
			}

	}


	public class LayoutViewModel : PhdBaseViewModel<LayoutCl> {
		public LayoutViewModel ()
			: base() {
			WorkStruct = new LayoutCl();
			ViewModelName = "Layout";
		}

		public override void Load() {
			WorkStruct.LoadList(_workList);
		}
		public override LayoutCl this[LayoutCl index] {
			// Returns null when no layout has the same LayoutId.
			get {return _workList.FirstOrDefault(t => t.LayoutId == index.LayoutId );}
			set {
				var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.LayoutId == index.LayoutId));
				// Replaces the matching entry in place; nothing is added when there is no match.
				if (pos >= 0) _workList[pos] = value;
			}
		}

	}
}
