using System.IO;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Stock.DailyUse;

namespace Eldatix.TorvaNia.Stock.Contracts.Services
{
	public interface ISupportService
	{
		/// <summary>
		/// Sends the support contact with the optional image attached.
		/// </summary>
		Task SendSupportEmailAsync(SupportContact data, Stream image, string imageMediaType);
	}
}
