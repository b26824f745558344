namespace PRIVARA.Controls.Persistence
{
	/// <summary>
	/// An element holding a persistence behavior; persisted controls find the behavior of the nearest
	/// such element above them.
	/// </summary>
	public interface IPersistenceContainer
	{
	}
}
