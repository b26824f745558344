/*
 * Exposes CustomMapCl records through the base view model. Load hands the list to the record's
 * LoadList. The indexer matches on CustomMapId and returns null when no row matches.
 */
using System.Linq;
using System.Linq.Expressions;

namespace PRIVARA.ViewModels
{
	using Common;
	using Constants;
	using Core;
	using Utilities.Extensions;
	using EventManager;
	using PhdSql.Tables;

	public class CustomMapViewModel : PhdBaseViewModel<CustomMapCl>
	{
		public CustomMapViewModel()
		{
			WorkStruct = new CustomMapCl();
			ViewModelName = "CustomMap";
		}
		public override void Load()
		{
			WorkStruct.LoadList(_workList);
		}
		public override CustomMapCl this[CustomMapCl index]
		{
			get { return _workList.FirstOrDefault(t => t.CustomMapId == index.CustomMapId); }
			set
			{
				var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.CustomMapId == index.CustomMapId));
				if (pos >= 0) _workList[pos] = value;
			}
		}
	}
}
