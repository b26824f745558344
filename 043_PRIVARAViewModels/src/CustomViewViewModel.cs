/*
 * Exposes CustomViewCl records through the base view model. Load fills the list from the shared
 * store through the record's LoadList. The indexer matches on CustomViewId and returns a new empty
 * record instead of null when nothing matches.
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
	using Resources;

	public class CustomViewViewModel : PhdBaseViewModel<CustomViewCl>
	{
		public CustomViewViewModel()
		{
			WorkStruct = new CustomViewCl();
			ViewModelName = "CustomView";
		}
		public override void Load()
		{
			WorkStruct.LoadList(_workList);
		}
		public override CustomViewCl this[CustomViewCl index]
		{
			get
            {
                var customViewCl = new CustomViewCl();
				foreach (var t in _workList.Where(t => t.CustomViewId == index.CustomViewId))
				{
					customViewCl = t;
					break;
				}
				return customViewCl;
			}
			set
			{
				// Replaces the matching row in place; without a match IndexOf(null) gives -1 and
				// nothing changes.
				var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.CustomViewId == index.CustomViewId));
				if (pos >= 0) _workList[pos] = value;
			}
		}
	}
}
