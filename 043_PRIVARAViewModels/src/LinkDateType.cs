/*
 * Kinds of link date, each pinned to an explicit value from 0 to 10.
 */
namespace PRIVARA.ViewModels
{
	public enum LinkDateType
	{
		Investment = 0,
		ProjectionStart = 1,
		ProjectionRecompletionStart = 2,
        Ownership = 3,
		Deck = 4,
		CaseStart = 5,
		CaseKill = 6,
		StaticVariable = 7,
        InitialOwnership = 8,
		DateStaticVariable = 9,
		GlobalEditorProjectionStart = 10,

	}
}
