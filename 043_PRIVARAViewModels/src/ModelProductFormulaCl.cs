/*
 * Binds a model product formula table row (ModelProductFormulaStruc) to the formula editing base
 * class. The struct holds the status, IDs and compiled forms, while the formula text lives in a
 * separate field that marks the record dirty only on real edits. Dirty keeps a pending Insert from
 * being downgraded, and the conversions fill in empty forms. LoadList, the Save methods and the
 * ordering members work against the shared ModelProductFormulaClass instance. Saving a single
 * record also re-hashes and saves the parent phase configuration.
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
	using PRIVARA.PhdSql.CaseList;
	using PRIVARA.Constants;

	using System.Collections;
	using System.Diagnostics;
	using PRIVARA.Common;
	using PRIVARA.ViewModels.Classes;
	using PRIVARA.PhdSql.Tables;
	using TblStruct = PRIVARA.PhdSql.Tables;

	public partial class ModelProductFormulaCl : FormulaCl<ModelProductFormulaCl>, IComparer<ModelProductFormulaCl> {

		private TblStruct.Corp.ModelProductFormulaStruc _workStruc;
		/// <summary>
		/// Always reports true; assignments are ignored.
		/// </summary>
		public override Boolean IsCorpData {
			get { return true; }
			set { }
		}
		public Int32 ModelProductFormulaId {
			get { return _workStruc.ModelProductFormulaId; }
			set {
				if (_workStruc.ModelProductFormulaId == value) {return;}
				_workStruc.ModelProductFormulaId = value;
				RaisePropertyChanged(nameof(ModelProductFormulaId));
				Dirty = RecordStatus.Change;
			}
		}

		public Int32 ModelPhaseConfigProductsId {
			get { return _workStruc.ModelPhaseConfigProductsId; }
			set {
				if (_workStruc.ModelPhaseConfigProductsId == value) {return;}
				_workStruc.ModelPhaseConfigProductsId = value;
				RaisePropertyChanged(nameof(ModelPhaseConfigProductsId));
				Dirty = RecordStatus.Change;
			}
		}


		private String _formula;
		public override String Formula {
			get {return _formula ?? String.Empty;}
			set {
				if (_formula == value) {return;}
				// Records whether the previous text was empty before it is overwritten.
				var oldVal = String.IsNullOrEmpty(_formula);
				_formula = value ?? String.Empty;
				RaisePropertyChanged(nameof(Formula));
				if (Loading > 0) {return;}
				// Marks Change only outside loading, with old and new text both non-empty: "" to
				// "x+1" stays clean, while "x+1" to "x+2" becomes Change. The status is written
				// directly, not through the Dirty override, so the Insert guard there does not
				// apply.
				if (oldVal) {return;}
				if (String.IsNullOrEmpty(value)) {return;}
				base.Dirty = RecordStatus.Change;
				_workStruc.Status = base.Dirty;
			}
		}


		public override PRIVARA.Common.RecordStatus Dirty {
			get { return _workStruc.Status; }
			set {
				// While the status is Insert only Clean is accepted; e.g. Insert then Change stays
				// Insert, and Insert then Clean becomes Clean.
				if (_workStruc.Status == RecordStatus.Insert && value != RecordStatus.Clean) {return;}
				base.Dirty = value;
				_workStruc.Status = base.Dirty;
			}
		}

        public static explicit operator ModelProductFormulaCl(TblStruct.Corp.ModelProductFormulaStruc x) {
            if (x == null) {throw new InvalidOperationException();}
			// Null forms on the incoming struct are replaced in place with an empty string and a
			// one-byte array.
			if (x.XMLForm == null) { x.XMLForm = String.Empty; }
            if (x.BinForm == null) { x.BinForm = new Byte[1]; }
            return new ModelProductFormulaCl(){_workStruc = x};
        }
        public static explicit operator TblStruct.Corp.ModelProductFormulaStruc(ModelProductFormulaCl x) {
            if (x == null) {throw new InvalidOperationException();}
			// These go through the XmlForm and BinForm setters. Converting a record with null
			// forms therefore marks it Change (unless it is Insert) and refreshes the phase
			// configuration hash.
			if (x.XmlForm == null) { x.XmlForm = String.Empty; }
            if (x.BinForm == null) { x.BinForm = new Byte[1]; }
            return x._workStruc;
        }

        public override void LoadList(SortableObservableCollection<ModelProductFormulaCl> pList) {
            IncLoading();
            try {
           		pList.Clear();
				TblStruct.Corp.ModelProductFormulaClass.ModelProductFormulaClassInstance.Clear();
				TblStruct.Corp.ModelProductFormulaClass.ModelProductFormulaClassInstance.getAll();
				foreach (var pdbStruct in TblStruct.Corp.ModelProductFormulaClass.ModelProductFormulaClassInstance.WorkList) {
					var cl = (ModelProductFormulaCl)pdbStruct;
					cl.Dirty = RecordStatus.Clean;
					pList.Add(cl);
				}
			} catch (System.Exception ex) {
				// The error is logged with the method name and the line from the current stack
				// frame; the exception is not rethrown.
				LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ModelProductFormulaCl.LoadList", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
			} finally {
	            DecLoading();
			}
        }

		protected override void Dispose(bool native) {
			base.Dispose(native);
			// The null check allows disposal when LclEvent was never created.
			LclEvent?.Dispose();
		}
        public override void Save(SortableObservableCollection<ModelProductFormulaCl> pList) {
            try {
				// Reverse order keeps removals from pList from skipping records.
				for (int i = pList.Count - 1; i >= 0; i--) {
					ModelProductFormulaCl b = pList[i];
					if (b.Dirty == RecordStatus.Clean) {continue;}
					var workClass = (TblStruct.Corp.ModelProductFormulaStruc)b;
					switch (b.Dirty) {
						// Change has no case of its own; such records only reach setAll below.
						case RecordStatus.Insert:
							TblStruct.Corp.ModelProductFormulaClass.ModelProductFormulaClassInstance.WorkList.Add(workClass);
							break;
						case RecordStatus.Delete:
							pList.Remove(b);
							break;
					}
					// Called once for each non-clean record.
					TblStruct.Corp.ModelProductFormulaClass.ModelProductFormulaClassInstance.setAll();
				}
			} catch (System.Exception ex) {
				LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ModelProductFormulaCl.Save", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
			}
        }

        public override void Save() {
            try {
				// The status is captured before the Insert forcing below, so the switch acts on
				// the status the record had on entry.
				var status = Dirty;
				if (status != RecordStatus.Clean) {
					// An ID of zero or less is treated as new. For example, a Change record with
					// ID 0 is stamped Insert before setById, but the switch still sees Change and
					// does not add it.
					if (_workStruc.ModelProductFormulaId <= 0) { _workStruc.Status = RecordStatus.Insert; }
					// The struct returned by setById replaces the working struct.
					_workStruc = TblStruct.Corp.ModelProductFormulaClass.ModelProductFormulaClassInstance.setById(_workStruc);
				}
				switch (status) {
					case RecordStatus.Insert:
						TblStruct.Corp.ModelProductFormulaClass.ModelProductFormulaClassInstance.WorkList.Add(_workStruc);
						break;
					case RecordStatus.Delete:
						TblStruct.Corp.ModelProductFormulaClass.ModelProductFormulaClassInstance.WorkList.Remove(_workStruc);
						TblStruct.Corp.ModelProductFormulaClass.ModelProductFormulaClassInstance.WorkList.DeletedList.Clear();
						break;
				}
				// Whenever a parent is set, the phase configuration is re-hashed, marked Change
				// and saved, whether or not this record was dirty.
				if (PhaseConfig != null) {
					((TblStruct.Corp.ModelPhaseConfigurationStruc)PhaseConfig).UpdateSha256Hash();
					((TblStruct.Corp.ModelPhaseConfigurationStruc)PhaseConfig).Status = RecordStatus.Change;
					PhaseConfig.Save();
				}
			} catch (Exception ex) {
					LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "ModelProductFormulaCl.Save", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
			}
        }
        /// <summary>
        /// Null sorts before any formula, and two nulls compare equal.
        /// </summary>
        public Int32 Compare(ModelProductFormulaCl x, ModelProductFormulaCl y) {
			if (x != null) {
				if (y != null) {
					return x.ModelProductFormulaId.CompareTo(y.ModelProductFormulaId);
				}

				return 1;
			}
				
			if (y != null) {
				return -1;
			}
			return 0;
		}

		public override int CompareTo(ModelProductFormulaCl other) {
			return ModelProductFormulaId.CompareTo(other.ModelProductFormulaId);
		}

		public void PrimeUnique(ref TblStruct.Corp.ModelProductFormulaStruc workStruc, ModelProductFormulaCl cv) {
			// Copies only the ID into the caller's struct.
			workStruc.ModelProductFormulaId = cv.ModelProductFormulaId;
		}

	}


}
