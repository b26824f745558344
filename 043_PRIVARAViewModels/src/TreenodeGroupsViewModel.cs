/*
 * Group node that marks itself as a category, never counts as a favourite, and reports user
 * expansion changes to its TreeParent. Bulk expansion through SetIsExpanded skips childless groups
 * and suppresses that report, so the parent does not recount for each node.
 */
namespace PRIVARA.ViewModels
{
	#region References

	using System;
	using PRIVARA.Core.Extensions;
	using PRIVARA.ViewModels.Interfaces;
	using Caliburn.Micro;
	using PRIVARA.PhdSql;
	using PRIVARA.Constants;
	using PRIVARA.PhdSql.Tables;
	using PRIVARA.PhdSql.Tables.Users;
	using PRIVARA.Core;

	#endregion

	public class TreenodeGroupsViewModel : TreenodeViewModel, IDisposable
	{
		private bool _ignoreNodeExpansionNotification;
		private bool _isReadOnly;

		public TreenodeGroupsViewModel()
		{
			IsCategory = true;
		}

		internal void SetIsExpanded(bool expandNodes)
		{
			if (Children == null)
				return;

			// Groups with no children keep their current expansion state.
			if (Children.Count == 0)
				return;

			_ignoreNodeExpansionNotification = true;
			IsExpanded = expandNodes;
			_ignoreNodeExpansionNotification = false;
		}

		public override bool IsInFavList
		{
			get
			{
				return false;
			}
			set
			{
			}
		}
		protected override void IsExpandedChanged(bool value)
		{
			// TreeParent must be set before a group is expanded outside SetIsExpanded.
			if (!_ignoreNodeExpansionNotification)
				TreeParent.GroupNodeExpansionChanged();
		}
		public ITreenodeGroupParent TreeParent { get; set; }

		public bool IsReadOnly
		{
			get { return _isReadOnly; }
			set { _isReadOnly = value; OnPropertyChanged("IsReadOnly"); }
		}
	}
}
