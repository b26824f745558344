/*
 * Wraps one case gravity record for binding and keeps its value, label, product and status in a
 * private record that the explicit operators convert to and from the database form. The parent
 * GravityViewModel supplies the display-unit flags, the unit conversion, the loading counter and
 * deletion, so the Gravity property reads as 0 and ignores writes until a parent is set. Outside
 * loading, a changed gravity marks the record as changed and is sent to CaseEco straight away.
 * Editing and deleting are allowed only while the current case is not read-only.
 */
using System;
using System.Windows.Input;

using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels
{
	/// <summary>
	/// ViewModel for a Case Gravity value (i.e. one record from the CaseGravity table)
	/// </summary>
	public class GravityCl : PhdBaseCl<GravityCl>
	{
		#region ================================= data members =================================
		/// <summary>
		/// Backing record that every property reads and writes; it is what the explicit conversion
		/// hands back.
		/// </summary>
		PRIVARA.PhdSql.Tables.CurrentCase.CaseGravityStruc		_workStruc;
		/// <summary>
		/// Set by the public constructor or SetParent; null after the private constructor until
		/// SetParent is called.
		/// </summary>
		GravityViewModel									_parent;
		#endregion ================================= data members =================================


		#region ================================= commands =================================
		ICommand _deleteGravityCommand;
		/// <summary>
		/// Deletes this Gravity entry.
		/// </summary>
		public ICommand DeleteGravityCommand {
			// Built on first access, with the current case's read-only flag as its can-execute
			// check.
			get { return _deleteGravityCommand ?? (_deleteGravityCommand = new DelegateCommand(DeleteGravityExecute, _canEditGravity)); }
		}

		bool _canEditGravity()
		{
			return (!CurrentCaseCl.Instance.IsReadOnly);
		}

		/// <summary>
		/// Return whether the command is ok.
		/// </summary>
		public bool CanEditGravity {
			get { return _canEditGravity(); }
		}
		#endregion ================================= commands =================================

		
		#region ================================= public properties =================================
		/// <summary>
		/// Gets and sets the CaseId for this Gravity entry.
		/// </summary>
		public int CaseId
		{
			get { return _workStruc.CaseId; }
			set {
				_workStruc.CaseId = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Gets and sets the productId for this Gravity entry.
		/// </summary>
		public int ProductId
		{
			get { return _workStruc.productId; }
			set
			{
				_workStruc.productId = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Gets and sets the Gravity Label for this Gravity entry.
		/// </summary>
		public string Label
		{
			get { return _workStruc.Label; }
			set
			{
				_workStruc.Label = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Gets and sets the Gravity value of this Gravity entry in the app's current display units.
		/// </summary>
		public double Gravity
		{
			get {
				// With no parent there are no unit settings, so the value reads as 0.
				if (_parent == null)
					return 0;
				// When the parent displays API the stored value is returned as is; otherwise it
				// goes through GetGravityValue with false and is rounded to 12 decimal places.
				if (!_parent.DisplayAPI)
					return Math.Round(_parent.GetGravityValue(_workStruc.Gravity, false),12);
				return _workStruc.Gravity;
			}
			set {
				if (_parent == null)
					return;
				// With DisplaySG the input goes through GetGravityValue with true and is rounded
				// to 12 decimal places before storing; otherwise it is stored as is under API
				// display, or converted without rounding.
				if (_parent.DisplaySG)
				{
					double grav = Math.Round(_parent.GetGravityValue(value, true),12);
					// A value equal to the stored one returns early, so there is no change event,
					// no status change and no database update.
					if (Utils.NumberEquals(_workStruc.Gravity, grav))
						return;
					_workStruc.Gravity = grav;
				}
				else
				{
					double grav = _parent.DisplayAPI ? value : _parent.GetGravityValue(value, true);
					if (Utils.NumberEquals(_workStruc.Gravity, grav))
						return;
					_workStruc.Gravity = grav;
				}

				// While the parent is loading, the value is stored and the change is raised, but
				// the record is not marked changed and nothing is written.
				if (_parent.Loading <= 0)
				{
					Dirty = RecordStatus.Change;

					// Passes this.Gravity, which reads back through the getter in display units. A
					// failed update is only logged at Info level and the new value stays in place.
					if (!CaseEco.Instance.UpdateCaseGravity(this.ProductId, this.Gravity, ActionType.Update))
						LogClExtension.GuiLogMsg(LogCl.Instance, "Failed to Update Gravity " + CaseEco.Instance.LastError, false, LogSubsysEnum.Database, LogLevelEnum.Info);
				}

				RaisePropertyChanged();
			}
		}

		public override RecordStatus Dirty
		{
			// The status is read from the record, so a status loaded from the database shows up
			// here without the setter being called.
			get { return _workStruc.Status;  }
			set
			{
				base.Dirty = value;
				// Copies the status that the base class ended up with into the record, so the two
				// stay in step.
				_workStruc.Status = base.Dirty;
			}
		}
		#endregion ================================= public properties =================================


		#region ================================= constructor(s) =================================
		/// <summary>
		/// Constructor
		/// </summary>
		public GravityCl(GravityViewModel pParent, int pProduct)
		{
			_parent = pParent;

			// initialize struc stuff
			CorpProductCl product = CorpProductViewModel.Instance.GetProductById(pProduct);
			_workStruc = new PRIVARA.PhdSql.Tables.CurrentCase.CaseGravityStruc {
				CaseId = CurrentCaseCl.Instance.CaseId,
				Label = product.Label,
				productId = pProduct
			};

			// Default gravity comes from the product: Oil gets 40, Gas gets 10 and any other
			// product gets 50.
			switch((e_Prod)pProduct)
			{
				case e_Prod.Oil:
					_workStruc.Gravity = 40.0;
					break;
				case e_Prod.Gas:
					_workStruc.Gravity = 10.0;
					break;
				default:
					_workStruc.Gravity = 50.0;
					break;
			}
		}

		/// <summary>
		/// Leaves _parent null; the conversion operator uses it and the caller must then call
		/// SetParent.
		/// </summary>
		GravityCl()  // for explicit conversions
		{ }
		#endregion ================================= constructor(s) =================================


		#region ================================= misc methods =================================
		public void DisplayChanged(bool caseDirty = true)
		{
			// Sets a flag shared by all instances, then makes bindings read Gravity again in the
			// current display units.
			GravityViewModel.UpdateCase = caseDirty;
			this.RaisePropertyChanged("Gravity");
		}

		void DeleteGravityExecute()
		{
			// Hands removal to the parent, so _parent must be set.
			_parent.DeleteGravity(this);
		}

		internal void SetParent(GravityViewModel gravityViewModel)
		{
			_parent = gravityViewModel;
		}
		#endregion ================================= misc methods =================================


		#region ================================= static methods =================================

		#region ---------------- implicit / explicit conversion operators -----------------

		/*---------------------------------------------------------------------*/
		// Conversion operator to convert from view-model struc to DB struc.
		/*---------------------------------------------------------------------*/
		public static explicit operator PRIVARA.PhdSql.Tables.CurrentCase.CaseGravityStruc(GravityCl x)
		{
			if (x == null)
				throw new InvalidOperationException();
			return x._workStruc;
		}

		/*---------------------------------------------------------------------*/
		// Conversion operator to convert from DB struc to view-model struc.
		/*---------------------------------------------------------------------*/
		public static explicit operator GravityCl(PRIVARA.PhdSql.Tables.CurrentCase.CaseGravityStruc x)
		{
			if (x == null)
				throw new InvalidOperationException();

			GravityCl row = new GravityCl { _workStruc = x };
			// A record loaded with no label takes the label of its product from the product list.
			if (string.IsNullOrEmpty(row.Label))
			{
				CorpProductCl product = CorpProductViewModel.Instance.GetProductById(row.ProductId);
				row.Label = product.Label;
			}

			// Just in case loaded / converted incorrectly.
			if (x.Gravity == 0.0)
			{
				switch ((e_Prod)row.ProductId)
				{
					case e_Prod.Oil:
						x.Gravity = 40.0;
						break;
					case e_Prod.Gas:
						x.Gravity = 10.0;
						break;
					default:
						x.Gravity = 50.0;
						break;
				}
			}

			return row;
		}
		#endregion ---------------- implicit / explicit conversion operators -----------------

		public void UpdateCanEditGravity()
		{
			// Lets bindings read CanEditGravity again after the case's read-only state changes.
			this.RaisePropertyChanged("CanEditGravity");
		}
		#endregion ================================= static methods =================================
	}
}
