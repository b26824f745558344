/*
 * Wraps an indicator table row (IndicatorStruc) in a bindable record and serves a list of these
 * records through IndicatorViewModel. Each property setter writes into the wrapped struct, raises
 * a change notice and marks the record Change. Dirty keeps its status inside that struct, so
 * record and row report the same status. Explicit conversions move between record and struct, and
 * the view model's Load fills its list through the record's LoadList. The indexer finds records by
 * IndicatorId, and ListDirty reports whether any record still has unsaved status.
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

	public class IndicatorCl : PhdBaseCl<IndicatorCl>, IComparer<IndicatorCl> {

		private TblStruct.IndicatorStruc _workStruc;
		public Int32 IndicatorId {
			get { return _workStruc.IndicatorId; }
			set {
				// Assigning the same value returns early, so no notice fires and the status stays
				// as it was.
				if (_workStruc.IndicatorId == value) {return;}
				_workStruc.IndicatorId = value;
				RaisePropertyChanged(nameof(IndicatorId));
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

		public Int32 RuleSetId {
			get { return _workStruc.RuleSetId; }
			set {
				if (_workStruc.RuleSetId == value) {return;}
				_workStruc.RuleSetId = value;
				RaisePropertyChanged(nameof(RuleSetId));
				Dirty = RecordStatus.Change;
			}
		}

		/// <summary>
		/// Sets the base status first, then copies whatever base.Dirty holds back into the struct;
		/// the getter reads only the struct.
		/// </summary>
		public override PRIVARA.Common.RecordStatus Dirty {
			get { return _workStruc.Status; }
			set {
				base.Dirty = value;
				_workStruc.Status = base.Dirty;
			}
		}
		public IndicatorCl()
			: base() {
			// In design mode the constructor stops before creating the backing struct.
			if (IsDesignMode()) {return;}
			_workStruc = new TblStruct.IndicatorStruc();
		}

        public static explicit operator IndicatorCl(TblStruct.IndicatorStruc x) {
            if (x == null) {
                throw new InvalidOperationException();}
            // The object initializer runs after the parameterless constructor, so the struct that
            // constructor created is replaced by x.
            return new IndicatorCl {_workStruc = x};
        }
        public static explicit operator TblStruct.IndicatorStruc(IndicatorCl x) {
            if (x == null) {
                throw new InvalidOperationException();}
            return x._workStruc;
        }

        public override void LoadList(SortableObservableCollection<IndicatorCl> pList) {
            IncLoading();
            try {
            } finally {
	            DecLoading();
            }
        }

        public override void Save(SortableObservableCollection<IndicatorCl> pList) {
            try {
				// Walks the list from the end so that removing a Delete record does not shift the
				// records still to be visited.
				for (int i = pList.Count - 1; i >= 0; i--) {
					IndicatorCl b = pList[i];
					if (b.Dirty == RecordStatus.Clean) {continue;}
					TblStruct.IndicatorStruc workClass = (TblStruct.IndicatorStruc)b;
					switch (b.Dirty) {
						case RecordStatus.Delete:
							pList.Remove(b);
							break;
					}
				}
			} catch (Exception ex) {
				LogCl.Instance.GuiLogError(ex);
			}
        }

        public override void Save() {
            try {
				TblStruct.IndicatorStruc workClass = (TblStruct.IndicatorStruc)this;
			} catch (Exception ex) {
					LogCl.Instance.GuiLogError(ex);
			}
        }
            /// <summary>
            /// Null sorts before any record and two nulls are equal; e.g. x = null and y with
            /// IndicatorId 5 gives -1.
            /// </summary>
            public Int32 Compare(IndicatorCl x, IndicatorCl y) {
				if (x != null) {
					if (y != null) {
						return x.IndicatorId.CompareTo(y.IndicatorId);
					}

					return 1;
				}
				
				if (y != null) {
					return -1;
				}
				return 0;
			}

			public override int CompareTo(IndicatorCl other) {
				return IndicatorId.CompareTo(other.IndicatorId);
			}

			public void PrimeUnique(ref TblStruct.IndicatorStruc workStruc, IndicatorCl cv) {
				workStruc.IndicatorId = cv.IndicatorId;
			}

	}


	public class IndicatorViewModel : PhdBaseViewModel<IndicatorCl> {
		public IndicatorViewModel ()
			: base() {
			WorkStruct = new IndicatorCl();
			ViewModelName = "Indicator";
		}

		public override void Load() {
			WorkStruct.LoadList(_workList);
		}
		public override IndicatorCl this[IndicatorCl index] {
			get {
				// When no record has the same IndicatorId, the getter returns this fresh empty
				// record rather than null.
				IndicatorCl cv = new IndicatorCl();
				foreach(var rec in _workList.Where(t => t.IndicatorId == index.IndicatorId) ) {
					cv = rec;
					break;
				}
				return cv;
			}
			set {
				// FirstOrDefault gives null when nothing matches, IndexOf then gives -1, and the
				// assignment is skipped.
				var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.IndicatorId == index.IndicatorId));
				if (pos >= 0) _workList[pos] = value;
			}
		}

		public bool ListDirty {
			// True as soon as one record has any status other than Clean.
			get { return WorkList.Where(o => o.Dirty != RecordStatus.Clean).Any();}
		}
	}
}
