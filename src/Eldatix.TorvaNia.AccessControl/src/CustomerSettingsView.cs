/*
 * Entity view of customer-level settings that implements ICustomerBase. It carries brand, short
 * name, trial, state, cloud and Apex fields together with binary Content and its MimeType, and
 * takes its identity from Entity rather than an int Id as Customer does.
 */
using System;

using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;

namespace Eldatix.TorvaNia.AccessControl
{
	public class CustomerSettingsView : Entity, ICustomerBase
	{
		public int BrandId { get; set; }
		public string CustomerShortName { get; set; }
		public string MimeType { get; set; }
		public byte[] Content { get; set; }

		public bool IsTrial { get; set; }

		public DateTimeOffset? TrialExpiration { get; set; }

		public string MessageToCustomer { get; set; }

		public string CloudBaseUrl { get; set; }

		public string ApexClientId { get; set; }

		public string ApexSecret { get; set; }

		public CustomerState State { get; set; }

		public DateTimeOffset? LegalDocumentsAccepted { get; set; }
	}
}
