/*
 * Wraps a CustomMapStruc as a bindable record. Each setter writes through to the struct only when
 * the value differs, raises a property change and marks the record as changed. Dirty reads and
 * writes the struct's Status, and both explicit conversions share the same struct object (it is a
 * reference type, since it is tested with "is null"). Status therefore travels with the struct.
 * The list load and both saves do nothing, and ordering compares CustomMapId.
 */
using System;
using System.Collections.Generic;

namespace PRIVARA.ViewModels
{
	using PhdSql.Tables;
	using Common;

	public class CustomMapCl : PhdBaseCl<CustomMapCl>, IComparer<CustomMapCl>
	{
		private CustomMapStruc _workStruc;
		public int CustomMapId
		{
			get { return _workStruc.CustomMapId; }
			set
			{
				if (_workStruc.CustomMapId != value)
				{
					_workStruc.CustomMapId = value;
					RaisePropertyChanged("CustomMapId");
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
		public int Sequence
		{
			get { return _workStruc.Sequence; }
			set
			{
				if (_workStruc.Sequence != value)
				{
					_workStruc.Sequence = value;
					RaisePropertyChanged("Sequence");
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
		public string SrcTable
		{
			get { return _workStruc.SrcTable; }
			set
			{
				if (_workStruc.SrcTable != value)
				{
					_workStruc.SrcTable = value;
					RaisePropertyChanged("SrcTable");
					Dirty = RecordStatus.Change; 
				}
			}
		}
		public string SrcColumn
		{
			get { return _workStruc.SrcColumn; }
			set
			{
				if (_workStruc.SrcColumn != value)
				{
					_workStruc.SrcColumn = value;
					RaisePropertyChanged("SrcColumn");
					Dirty = RecordStatus.Change; 
				}
			}
		}
		public int ActionItemId
		{
			get { return _workStruc.ActionItemId; }
			set
			{
				if (_workStruc.ActionItemId != value)
				{
					_workStruc.ActionItemId = value;
					RaisePropertyChanged("ActionItemId");
					Dirty = RecordStatus.Change; 
				}
			}
		}
		public bool Replace
		{
			get { return _workStruc.Replace; }
			set
			{
				if (_workStruc.Replace != value)
				{
					_workStruc.Replace = value;
					RaisePropertyChanged("Replace");
					Dirty = RecordStatus.Change; 
				}
			}
		}
		public double DefaultValue
		{
			get { return _workStruc.DefaultValue; }
			set
			{
				// Differences up to 1e-08 count as equal. Going from 1.0 to 1.000000001 differs by
				// 1e-09, so nothing is written, no change is raised and Dirty stays as it was.
				if (Math.Abs(_workStruc.DefaultValue - value) > 1e-08)
				{
					_workStruc.DefaultValue = value;
					RaisePropertyChanged("DefaultValue");
					Dirty = RecordStatus.Change; 
				}
			}
		}
		/// <summary>
		/// Changing Dirty raises no property change of its own.
		/// </summary>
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
		/// _workStruc is not assigned here, so the property getters need an instance built through
		/// the conversion from CustomMapStruc.
		/// </summary>
		public CustomMapCl()
		{
			IsDesignMode();
		}
		/// <summary>
		/// A null struct throws InvalidOperationException rather than producing an empty record.
		/// </summary>
		public static explicit operator CustomMapCl(CustomMapStruc x)
		{
			if (x is null)
            {
                throw new InvalidOperationException();
            }
            return new CustomMapCl {_workStruc = x};
    	}

		public static explicit operator CustomMapStruc(CustomMapCl x)
		{
			if (x is null)
            {
                throw new InvalidOperationException();
            }
            return x._workStruc;
    	}
		public override void LoadList(SortableObservableCollection<CustomMapCl> pList)
		{
		}

		public override void Save(SortableObservableCollection<CustomMapCl> pList)
		{
		}
		public override void Save()
		{
		}

		/// <summary>
		/// A null sorts before any record and two nulls are equal. For example, Compare(null, a) is
		/// -1 and Compare(a, null) is 1.
		/// </summary>
		public int Compare(CustomMapCl x, CustomMapCl y)
		{
			if (!(x is null))
			{
				return (!(y is null)) ? 
                    x.CustomMapId.CompareTo(y.CustomMapId) : 1;
			}
			return (!(y is null)) ? -1 : 0;
		}

		/// <summary>
		/// Expects a non-null other, unlike Compare.
		/// </summary>
		public override int CompareTo(CustomMapCl other)
		{
			return CustomMapId.CompareTo(other.CustomMapId);
		}
		/// <summary>
		/// Copies only the id into the given struct and leaves its other fields untouched.
		/// </summary>
		public void PrimeUnique(ref CustomMapStruc workStruc, CustomMapCl cv)
		{
			workStruc.CustomMapId = cv.CustomMapId;
		}

	}
}
