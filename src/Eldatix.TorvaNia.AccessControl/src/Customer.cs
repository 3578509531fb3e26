/*
 * Sealed, behaviour-free record of a customer that implements ICustomerBase. It holds identity and
 * brand, country and distributor, device count limits, offline time limits, disabled flag and
 * state, trial flag and expiry, cloud base URL, Apex client credentials, and when legal documents
 * were accepted. IsMaxOfflineTimeEnabled and MaxOfflineTime are separate properties, so nothing
 * here keeps them consistent.
 */
using System;

using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.AccessControl
{
	public sealed class Customer : ICustomerBase
	{
		public int Id { get; set; }

		public int BrandId { get; set; }

		public string ShortName { get; set; }

		public string Name { get; set; }

		public string Secret { get; set; }

		public string CountryCode { get; set; }

		public string DistributorId { get; set; }

		public bool IsMaxOfflineTimeEnabled { get; set; }

		public int? MaxOfflineTime { get; set; }

		public int? MaxCountOfDevices { get; set; }

		public int? MaxCountOfCloudDevices { get; set; }

		public int? MaxCountOfAllDevices { get; set; }

		public DateTimeOffset? LastMMAConnectTime { get; set; }

		public bool IsDisabled { get; set; }

		public CustomerState State { get; set; }

		public InstallationType? InstallationType { get; set; }

		public bool IsTrial { get; set; }

		public DateTimeOffset? TrialExpiration { get; set; }

		public string MessageToCustomer { get; set; }

		public string CloudBaseUrl { get; set; }

		public string ApexClientId { get; set; }

		public string ApexSecret { get; set; }

		public DateTimeOffset? LegalDocumentsAccepted { get; set; }
	}
}
