/*
 * Loads, validates and tracks one product formula record for a model phase configuration product.
 * Load fetches the row by its foreign key and gets the formula text from CaseEco. Validate
 * compiles the text through CaseEco, stores the resulting XML and binary forms, updates Validated
 * and ErrorPosition, and fires EvtUpdateProductFormula. Changes to the XML form also refresh the
 * hash of the phase configuration reached through Parent.
 */
namespace PRIVARA.ViewModels {
	using PRIVARA.Utilities.Extensions;
	using System;
	using PRIVARA.Constants;
	using System.Linq;
	using PRIVARA.Common.Interfaces;
	using PRIVARA.ViewModels.Classes;
	using PRIVARA.EventManager;
	using PRIVARA.Common;
	using PRIVARA.PHD.EcoEngine;
	using PRIVARA.PhdSql.Tables;
	using PRIVARA.PhdSql.Tables.Corp;
	using Common = PRIVARA.Common;
	using System.Data;

	public partial class ModelProductFormulaCl {
		public Int32 CorpProductId { get; set; }
		public ModelProductFormulaCl()
			: base() {
			if (IsDesignMode()) {return;}
			_workStruc = new ModelProductFormulaStruc();
			Validated = true;
		}

		public ModelProductFormulaCl(Int32 pCorpPhaseConfigProductsId)
			: base() {
			if (IsDesignMode()) {return;}
			_workStruc = new ModelProductFormulaStruc();
			Load(pCorpPhaseConfigProductsId);
			Validated = true;
		}
		public void Load(Int32 pModelPhaseConfigProductsId) {
			IncLoading();
			try {
				ModelProductFormulaClass.ModelProductFormulaClassInstance.WorkList.Clear();
				// Only the foreign key is filled in on the query struct.
				ModelProductFormulaClass.ModelProductFormulaClassInstance.getByFk(
					new ModelProductFormulaStruc{ ModelPhaseConfigProductsId = pModelPhaseConfigProductsId });

				// With no matching row the status becomes Insert. The ModelPhaseConfigProductsId
				// setter below then cannot turn it into Change, because Dirty ignores any
				// non-Clean value while the status is Insert.
				if (ModelProductFormulaClass.ModelProductFormulaClassInstance.WorkList.Count <= 0) {
					_workStruc.Status = RecordStatus.Insert;
				}
				ModelPhaseConfigProductsId = pModelPhaseConfigProductsId;
				foreach (ModelProductFormulaStruc modelProductFormulaStruc in ModelProductFormulaClass.ModelProductFormulaClassInstance.WorkList.Where(workClass => workClass.ModelPhaseConfigProductsId == pModelPhaseConfigProductsId)) {
					_workStruc = modelProductFormulaStruc;
					Dirty = RecordStatus.Clean;
					break;
				}
				CaseEco.Instance.GetModelFormula(ModelPhaseConfigProductsId, out var tStr);
				// Runs inside IncLoading, so the Formula setter does not mark the record dirty.
				Formula = tStr;


			} catch (System.Exception ex) {
				LogCl.Instance.GuiLogError(ex);
			} finally {
				DecLoading();
			}
		
		}

		public override FormulaType Type {
			get { return FormulaType.Product; }
		}

		public override String XmlForm {
			get { return _workStruc.XMLForm;}
			set {
				if (_workStruc.XMLForm == value) {return;}
				_workStruc.XMLForm = value;
				RaisePropertyChanged("XmlForm");					
				Dirty = RecordStatus.Change;
				// Keeps the phase configuration's hash in step with the stored form; this is
				// skipped when there is no parent.
				PhaseConfig?.UpdateSha256Hash();
			}
		}

		public override Int32 Validate() {
            // Without a CaseEco instance nothing is checked and -1 is returned.
            if (CaseEco.Instance == null) {return -1;}
            ErrorPosition = 0;
            LastError = String.Empty;
			if (CaseEco.Instance.ValidateProdFormula(CorpProductId, Formula, out CaseProductFormula prodFormula, out Int32 pos)) {
                ErrorPosition = -1;
            } else {
                ErrorPosition = pos;
            }
			
            // Only -1 counts as success.
            if (ErrorPosition < 0) {
                XmlForm = prodFormula.XMLForm;
                // A null binary form is replaced by a one-byte array.
                BinForm = prodFormula.BinForm ?? new Byte[1];
				if (PhaseConfig != null && !PhaseConfig.ValidatePhaseConfig()) {
					Validated = false;
				} else { 
					Validated = true;
					XmlForm = prodFormula.XMLForm;
					BinForm = prodFormula.BinForm ?? new Byte[1];
				}
				if (XmlForm == null) {
					Validated = false;
					ErrorPosition = -1;
				}
                RaisePropertyChanged("Validated");
            } else {
                // make sure there is a form
                if (CaseEco.Instance.ValidateProdFormula(CorpProductId, "/*" + Formula.Trim() + "*/\r\n 0 ", out prodFormula, out pos)) {
                    XmlForm = prodFormula.XMLForm;
                    BinForm = prodFormula.BinForm;
                }
                SetRecordDataError(CaseEco.Instance.LastError);
            }
            RaisePropertyChanged("ErrorPosition");

			PhdEventMgrCl.EventManager.Fire("EvtUpdateProductFormula", this, new PhdDbEventArgs<ModelProductFormulaStruc>(_workStruc, "Prodformula"));
			// pos comes from the last ValidateProdFormula call. After a failure that is the retry,
			// not the value kept in ErrorPosition.
			return pos;
		}
		public override Byte[] BinForm {
			get { return _workStruc.BinForm; }
			set {
				_workStruc.BinForm = value;
				// There is no equality check, so every assignment marks Change, subject to the
				// Insert guard in Dirty.
				base.Dirty = RecordStatus.Change;
				Dirty = base.Dirty;
			}
		}

		public ModelPhaseConfigProductsCl Parent { get; set; }

		public ModelPhaseConfigurationCl PhaseConfig => Parent?.PhaseConfig;

	}
}
