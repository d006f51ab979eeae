namespace JsonFx.Json
{
	/// <summary>
	/// Defines an interface for an object which can find matching DataReaders.
	/// </summary>
	public interface IDataReaderProvider
	{
		#region Methods

		/// <summary>
		/// Finds a matching DataReader.
		/// </summary>
		/// <param name="contentTypeHeader"></param>
		/// <returns></returns>
		IDataReader Find(string contentTypeHeader);

		#endregion Methods
	}
}
