/*
 * Display entry for a phase with a fixed label and ids, plus a hot key whose changes notify
 * bindings.
 */
namespace PRIVARA.ViewModels
{
	public class DisplayPhaseConfig : NotifiableDataViewModel
	{
		private string _hotKey;

		public DisplayPhaseConfig( string label, int modelPhaseConfigurationId, int majorPhaseId )
		{
			Label = label;
			ModelPhaseConfigurationId = modelPhaseConfigurationId;
			MajorPhaseId = majorPhaseId;
		}

		public string Label { get; }
		public int ModelPhaseConfigurationId { get; }
		public int MajorPhaseId { get; }

		public string HotKey
		{
			get { return _hotKey; }
			set
			{
				// Setting an equal value raises no change notifications.
				if ( _hotKey == value )
				{
					return;
				}
				_hotKey = value;
				OnPropertyChanged( "HotKey" );
				// HasHotKey is derived from HotKey, so it is announced too; e.g. "F2" then null
				// flips it from true to false.
				OnPropertyChanged( "HasHotKey" );
			}
		}

		public bool HasHotKey
		{
			get { return !string.IsNullOrEmpty( HotKey ); }
		}
	}
}
