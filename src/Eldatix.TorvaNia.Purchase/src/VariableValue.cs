namespace Eldatix.TorvaNia.Purchase
{
	/// <summary>
	/// This value is serialized as JSON and then stored in the database
	/// It is used as a in-transit object between the scripting backend and clients.
	/// </summary>
	public class VariableValue
	{
		/// <summary>
		/// The name of the variable, can be any string
		/// The names is agreed upon between UI and scripts.
		/// 
		/// For instance UI could create multiple variables, and scripting engine would just pick the ones it knows.
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// If value set in the boolean type
		/// </summary>
		public bool? BooleanValue { get; set; }

		/// <summary>
		/// If value set in the single string type
		/// </summary>
		public string StringValue { get; set; }

		/// <summary>
		/// If value is a collection of strings
		/// </summary>
		public string[] ListValues { get; set; }
	}
}
