namespace Eldatix.TorvaNia.AccessControl.DailyUse
{
	public enum DailyUseUserKeyType
	{
		Cardholder,
		Rfid,
		Biometric,
		Fingerprint,
		ExternalService,
	}
}
