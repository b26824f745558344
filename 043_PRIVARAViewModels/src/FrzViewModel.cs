/*
 * Holds one lazily loaded, filterable list of fields and tracks which field, reservoir or zone
 * note the UI has selected. Setting SelectedItem rebuilds a top-down path from the item's
 * grandparent to the item. It also picks the nearest FieldsCl as SelectedField and marks the item
 * selected, clearing the previous note. Load installs FieldFilter on the list's view, and
 * FilterString refreshes that view, matching text in field, reservoir and zone labels. AddField
 * and Save write through the FieldsClass singleton.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.ScenarioManager;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.ViewModels
{
	public class FrzViewModel : PhdBaseViewModel<FieldsCl>
	{
		private static readonly object StopLock = new object();
		private static volatile FrzViewModel _csVm;
		public static FrzViewModel Instance
		{
			get
			{
				if (_csVm == null)
				{
					lock (StopLock)
					{
						if (_csVm == null)
						{
							var vm = new FrzViewModel();
							vm.Load();
							_csVm = vm;
						}
					}
				}

				return _csVm;
			}
		}

		public static void Clear()
		{
			_csVm?.Dispose(true);
			_csVm = null;
		}

		private ISelectedNote _selectedItem;
		public ISelectedNote SelectedItem
		{
			get => this._selectedItem;
			set
			{
				this._selectedItem = value;
				this.RaisePropertyChanged("SelectedItem");

				// The path list is replaced rather than cleared and assigned to the field
				// directly; the NotesList change is raised only when a non-null item is set.
				this._notesList = new SortableObservableCollection<ISelectedNote>();
				if (this._selectedItem == null)
					return;

				// Checks run grandparent, parent, then item, so the last FieldsCl found wins: the
				// item itself if it is a field, otherwise its nearest field ancestor; with none,
				// SelectedField keeps its old value.
				if (this._selectedItem.Parent != null)
				{
					if (this._selectedItem.Parent.Parent != null)
					{
						this._notesList.Add(this._selectedItem.Parent.Parent);
						if (this._selectedItem.Parent.Parent is FieldsCl)
							this.SelectedField = this._selectedItem.Parent.Parent;
					}

					this._notesList.Add(this._selectedItem.Parent);
					if (this._selectedItem.Parent is FieldsCl)
						this.SelectedField = this._selectedItem.Parent;
				}

				this._notesList.Add(this._selectedItem);
				if (this._selectedItem is FieldsCl)
					this.SelectedField = this._selectedItem;

				this.RaisePropertyChanged("NotesList");
				this.SelectedNote = _selectedItem;
			}
		}

		private ISelectedNote _selectedNote;
		public ISelectedNote SelectedNote
		{
			get => this._selectedNote;
			set
			{
				// The previous note's flag is cleared first, so notes set through this property
				// never stay flagged together.
				if (this._selectedNote != null)
					this._selectedNote.IsSelected = false;

				this._selectedNote = value;
				this.RaisePropertyChanged("SelectedNote");
				if (this._selectedNote != null)
					this._selectedNote.IsSelected = true;
			}
		}

		private ISelectedNote _selectedField;
		public ISelectedNote SelectedField
		{
			get => this._selectedField;
			set
			{
				this._selectedField = value;
				this.RaisePropertyChanged("SelectedField");
			}
		}

		private SortableObservableCollection<ISelectedNote> _notesList;
		public SortableObservableCollection<ISelectedNote> NotesList
		{
			get => this._notesList;
			set
			{
				this._notesList = value;
				this.RaisePropertyChanged("NotesList");
			}
		}

		public static bool IsDesignMode()
		{
			var prop = DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(System.Windows.DependencyObject));
			return (bool)prop.DefaultValue;
		}

		private FrzViewModel()
		{
			ViewModelName = "FRZ";
			// WorkStruct stays null in the designer, and Load depends on it.
			if (IsDesignMode())
				return;
			WorkStruct = new FieldsCl();
		}

		public override void Load()
		{
			WorkStruct.LoadList(_workList);
			// DeferRefresh folds the filter change into one refresh of the view when the block
			// ends.
			using (_workList.CollectionView.DeferRefresh())
			{
				_workList.CollectionView.Filter = FieldFilter;
			}
		}

		public override void Save()
		{
			FieldsClass.FieldsClassInstance.setAll();
			Load();
		}

		public FieldsCl AddField()
		{
			var entityClassInstance = FieldsClass.FieldsClassInstance;
			// Starting from 'Field', a label not yet in WorkList is chosen.
			FieldsCl tmpWorksStruc = new FieldsCl { Label = GetUniquelabel("Field"), Description = "New Field", Dirty = RecordStatus.Insert };
			entityClassInstance.WorkList.Add((FieldsStruc)tmpWorksStruc);
			entityClassInstance.setAll();
			SortableObservableCollection<FieldsCl> tmpFields = new SortableObservableCollection<FieldsCl>();
			// Reloading and matching by label hands the caller the record as loaded after setAll
			// rather than tmpWorksStruc; First throws if no loaded label matches.
			tmpWorksStruc.LoadList(tmpFields);
			return tmpFields.Where((x) => x.Label == tmpWorksStruc.Label).ToList().First();

		}

		private string GetUniquelabel(string newLabel)
		{
			newLabel = newLabel.Replace(" ", "_");

			// Only the new label has spaces replaced; existing labels are compared as stored, with
			// ' {0}' as the suffix pattern.
			newLabel = newLabel.GetUniqueLabel(WorkList.Select(w => w.Label), iterationFormat : " {0}", maxLength : 60);
			return newLabel;
		}

		public const string DeleteFieldInteractionKey = "FieldsDeleteKey";
		public const string DeleteReservoirInteractionKey = "ReservoirsDeleteKey";
		public const string DeleteZoneInteractionKey = "ZonesDeleteKey";
		public void ShowConfirmationDialog(string key, string message, Action<IInteractionViewModel> callback, System.Collections.IList pList, bool showDontShowAgain = true)
		{
			if (string.IsNullOrWhiteSpace(key))
				throw new ArgumentNullException("key");

			var confirm = new ConfirmInteractionViewModel
			{
				Message = message,
				CanSaveResponse = showDontShowAgain,
				ResultCallback = new Action<IInteractionViewModel>((IInteractionViewModel dialog) =>
				{
					// The callback is optional; EndInteraction runs after it on every dialog
					// result unless the callback throws.
					if (callback != null)
					{
						callback(dialog);
					}

					InteractionService.Instance.EndInteraction(key);
				})
			};

			InteractionService.Instance.BeginInteraction(key, confirm);
		}

		#region Indexer

		public override FieldsCl this[FieldsCl index]
		{
			get
			{
				var p = new FieldsCl();
				// Each read reloads the whole list and reinstalls the filter before matching by
				// Label; with no match a new empty FieldsCl is returned.
				this.Load();
				var query = from t in this._workList where t.Label == index.Label select t;
				foreach (var item in query)
				{
					p = item;
					break;
				}

				return p;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				// An unknown label leaves the list unchanged.
				var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.Label == index.Label));
				if (pos >= 0) _workList[pos] = value;
			}
		}
		#endregion
		
		private string _filterString;
		public string FilterString
		{
			get => _filterString;
			set
			{
				_filterString = value;
				RaisePropertyChanged("FilterString");
				FieldsView.Refresh();
			}
		}

		public System.Windows.Data.ListCollectionView FieldsView
		{
			get
			{
				// Installs FieldFilter if the view has none yet; with no WorkList an empty view is
				// returned, so bindings always get a view.
				if (this.WorkList != null && this.WorkList.CollectionView.Filter == null)
				{
					using (_workList.CollectionView.DeferRefresh())
					{
						_workList.CollectionView.Filter = FieldFilter;
					}
				}
				return this.WorkList == null
					? new System.Windows.Data.ListCollectionView(new List<FieldsCl>())
					: this.WorkList.CollectionView;
			}
		}

		private bool FieldFilter(object item)
		{
			var field = item as FieldsCl;
			if (field != null)
			{
				// A null or empty filter passes every field. Matching ignores case through
				// ToUpper, so 'north' matches 'North Sea'. A field also passes when any of its
				// reservoir labels, or any zone label within those reservoirs, contains the text.
				if (String.IsNullOrEmpty(_filterString))
					return true;

				if (field.Label.ToUpper().Contains(_filterString.ToUpper()))
					return true;

				foreach (var reservoir in field._reservoirs)
				{
					if (reservoir.Label.ToUpper().Contains(_filterString.ToUpper()))
						return true;

					if (reservoir._zones.Any(x => x.Label.ToUpper().Contains(_filterString.ToUpper())))
						return true;
				}
			}

			// Items that are not FieldsCl are always hidden.
			return false;
		}
	}
}
