namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// Response for preview file operation
	/// </summary>
	public class PreviewData
	{
		/// <summary>
		/// Id of file
		/// </summary>
		public string Id { get; set; }
	
		/// <summary>
		/// Name of file
		/// </summary>
		public string Name { get; set; }
	
		/// <summary>
		/// Full name of file
		/// </summary>
		public string FileName { get; set; }

		/// <summary>
		/// Relative url which should be used to download the file
		/// </summary>
		public string RelativeUrl { get; set; }
	}
}
