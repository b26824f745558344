/*
 * Fills a layout list from the layout table. Each row is converted to a LayoutCl and given its own
 * collection of custom maps, converted from the row's maps. The record is then marked Clean and
 * added.
 */
using PRIVARA.PhdSql.Tables;
using PRIVARA.Utilities.Extensions;
using TblStructs=PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels {
	public partial class LayoutCl {
		private SortableObservableCollection<CustomMapCl> _customMaps;
		public SortableObservableCollection<CustomMapCl> CustomMaps {
			get { return _customMaps;}
			set {_customMaps = value;}
		}
		public override void LoadList(SortableObservableCollection<LayoutCl> pList) {
			IncLoading();
			try {
				pList.Clear();
				TblStructs.LayoutClass.LayoutClassInstance.getAll();
				foreach (var pdbStruct in TblStructs.LayoutClass.LayoutClassInstance.WorkList) {
					LayoutCl cl = (LayoutCl)pdbStruct;
					cl.CustomMaps = new SortableObservableCollection<CustomMapCl>();
					foreach (var mapStruct in pdbStruct.CustomMaps) {
						cl.CustomMaps.Add((CustomMapCl)mapStruct);
					}
					cl.Dirty = PRIVARA.Common.RecordStatus.Clean;
					pList.Add(cl);
				}

			} catch (System.Exception ex) {
				PRIVARA.Constants.LogCl.Instance.GuiLogError(ex);
			} finally {
				// Runs even when loading throws, keeping the loading counter balanced; the error
				// itself is only logged.
				DecLoading();
			}
		}

	}
}
