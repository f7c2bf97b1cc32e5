namespace SybeDex.BL.Contracts
{
	/// <summary>
	/// Marks an entity that is kept in the local database.
	/// </summary>
	public interface IBusinessEntity
	{
	}
}
