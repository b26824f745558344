/*
 * Backs a deck options dialog: it holds option flags and reports the user's choice through
 * ResultCallback. Changing Fixed or MajorPhaseCap marks the model dirty, which is what enables
 * Apply. Apply passes true to the callback and Cancel passes false.
 */
using System;
using System.Windows.Input;
using PRIVARA.Core;
namespace PRIVARA.ViewModels.DeckEditor
{
	public class DeckOptionsViewModel : PhdBaseViewModel, ICloneable
	{
		private string _title;
		private bool _fixed;
		private bool _majorPhaseCap;
		private bool _displayFixed;
		private bool _displayMajorPhaseCap;
		private bool _enableMajorPhaseCap;
		public Action<bool> ResultCallback { get; set; }
		public ICommand ApplyCommand { get; private set; }
		public ICommand CancelCommand { get; private set; }
		public string Title
		{
			get { return _title; }
			set { _title = value; OnPropertyChanged(nameof(Title)); }
		}
		public bool MajorPhaseCap
		{
			get { return _majorPhaseCap; }
			// IsDirty becomes true on any assignment, even one that repeats the current value.
			set { _majorPhaseCap = value; OnPropertyChanged(nameof(MajorPhaseCap)); IsDirty = true; }
		}
		public bool Fixed
		{
			get { return _fixed; }
			set { _fixed = value; OnPropertyChanged(nameof(Fixed)); IsDirty = true; }
		}
		public bool DisplayFixed
		{
			get { return _displayFixed; }
			// The Display and Enable setters leave IsDirty alone, so they never enable Apply.
			set { _displayFixed = value; OnPropertyChanged(nameof(DisplayFixed)); }
		}
		public bool DisplayMajorPhaseCap
		{
			get { return _displayMajorPhaseCap; }
			set { _displayMajorPhaseCap = value; OnPropertyChanged(nameof(DisplayMajorPhaseCap)); }
		}
		public bool EnableMajorPhaseCap
		{
			get { return _enableMajorPhaseCap; }
			set { _enableMajorPhaseCap = value; OnPropertyChanged(nameof(EnableMajorPhaseCap)); }
		}
		public DeckOptionsViewModel()
		{
			InitializeCommands();
		}
		private void ApplyExecute()
		{
			// If no callback is set, Apply and Cancel do nothing.
			ResultCallback?.Invoke(true);
		}
		private bool CanApplyExecute()
		{
			return IsDirty;
		}
		private void CancelExecute()
		{
			ResultCallback?.Invoke(false);
		}
		protected override void Dispose(bool native)
		{
			base.Dispose(native);
			// Clearing the callback makes any later Apply or Cancel a no-op.
			ResultCallback = null;
		}
		public object Clone()
		{
			// IsDirty = false must stay last, because the Fixed and MajorPhaseCap setters above
			// set it to true.
			return new DeckOptionsViewModel
			{
				Title = _title,
				DisplayFixed = _displayFixed,
				DisplayMajorPhaseCap = _displayMajorPhaseCap,
				EnableMajorPhaseCap = _enableMajorPhaseCap,
				Fixed = _fixed,
				MajorPhaseCap = _majorPhaseCap,
				IsDirty = false
			};
		}
		private void InitializeCommands()
		{
			ApplyCommand = new DelegateCommand(ApplyExecute, CanApplyExecute);
			CancelCommand = new DelegateCommand(CancelExecute);
		}
	}
}
