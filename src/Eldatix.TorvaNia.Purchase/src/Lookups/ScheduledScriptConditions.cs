namespace Eldatix.TorvaNia.Purchase.Lookups
{
	/// <summary>
	/// When part of a custom script's confirmation option.
	/// </summary>
	public enum ScheduledScriptWhen
	{
	}

	/// <summary>
	/// Is part of a custom script's confirmation option.
	/// </summary>
	public enum ScheduledScriptIs
	{
	}

	/// <summary>
	/// Then part of a custom script's confirmation option.
	/// </summary>
	public enum ScheduledScriptThen
	{
	}
}
