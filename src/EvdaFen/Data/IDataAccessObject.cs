namespace EvdaFen.Data
{
	/// <summary>
	/// Marks an object stored as one row of a table; Create, Save and Remove in
	/// EvdaFen.IO.IDataAccessObjectExtensionMethods write it through the current connection.
	/// </summary>
	public interface IDataAccessObject
	{
	}
}
