/*
 * Writes product data to the Apex API: it creates a product for a site and assigns products to
 * device positions. Both methods build an anonymous request object and log it. They then send it
 * through the inherited ProcessApiRequestAsync with ModelToStringContent as the body and log the
 * response. The two calls report errors differently: creation uses a message field and the
 * assignment PATCH uses an error array. Both kinds of error are raised as ApexApiException.
 */
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
using Eldatix.TorvaNia.Integration.Apex.Client.Exceptions;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Net.Http;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Integration.Apex.Client
{
	internal sealed class ProductsApiClient : ApexApiClient, IProductsApiClient
	{
		#region Constructors and Destructors

		public ProductsApiClient(string clientId, string clientSecret) : base(clientId, clientSecret) { }

		#endregion

		#region Methods

		/// <summary>
		/// Returns the productSku taken from the response, not the itemId passed in.
		/// </summary>
		public async Task<string> CreateProductAsync(string siteId, string productGroup, string itemId, string description)
		{
			// These field names become the body's keys, and description takes its name from the
			// parameter. reorder_point and singulate have the same fixed values for every product.
			var requestModel = new
			{
				sku = itemId,
				site_id = siteId,
				product_group = productGroup,
				description,
				reorder_point = 1,
				singulate = false
			};
			
			var responseModel = new
			{
				message = string.Empty,
				productSku = string.Empty,
				productGroup = string.Empty
			};
			
			var method = $"products";

			ApexClientEventSource.Log.CallingApiMethod("POST: " + method, requestModel, this.Token);
			
			var response = await this.ProcessApiRequestAsync(() => this.ApiHttpClient.PostAsync(method, ModelToStringContent(requestModel)), responseModel);

			ApexClientEventSource.Log.GettingResponse(method, response);
			
			if (!string.IsNullOrEmpty(response?.message))
			{
				throw new ApexApiException(response.message);
			}

			return response.productSku;
		}

		public async Task AssignItemsToLocationsAsync(string deviceSerialNumber, IReadOnlyCollection<ItemPositionAssignment> assignments)
		{
			// There is one entry per assignment, in the collection's order. A null collection
			// makes Select throw ArgumentNullException, and an empty one sends an empty positions
			// array. QuantityChange becomes reorderQuantity in both includeReq and
			// productUpdateReq, while the threshold values are fixed.
			var requestModel = new
			{
				positions = assignments
					.Select(assignment => new
					{
						position = assignment.Position,
						refType = "productSku",
						refId = assignment.ProductId,
						includeReq = new
						{
							status = "ENABLED",
							singulate = false,
							minMax = new
							{
								reorderQuantity = assignment.QuantityChange,
								reorderPoint = 9999,
								okMin = 1000,
								critLow = 500,
								critHigh = 0
							}
						},
						updateReq = new
						{
							reorderPoint = 9999,
							okMin = 0,
							critLow = 0
						},
						productUpdateReq = new
						{
							status = "ENABLED",
							minMax = new
							{
								reorderQuantity = assignment.QuantityChange,
								reorderPoint = 9999,
								okMin = 1000,
								critLow = 500,
								critHigh = 0
							}
						},
						positionGroupId = assignment.PositionGroupId,
						enclosureId = assignment.EnclosureId
					})
					.ToArray()
			};
			
			var responseModel = new
			{
				error = new[]
				{
					new
					{
						errorMessage = string.Empty
					}
				}
			};
			
			// Unlike the device reads, the serial number is URL-encoded here, so a space becomes
			// '+'.
			var method = $"devices/{HttpUtility.UrlEncode(deviceSerialNumber)}/pog";

			ApexClientEventSource.Log.CallingApiMethod("PATCH: " + method, requestModel, this.Token);
			
			var response = await this.ProcessApiRequestAsync(() =>
			{
				// The message is built inside the delegate so that each call of it gets a new
				// HttpRequestMessage, because one message cannot be sent twice.
				var request = new HttpRequestMessage(new HttpMethod("PATCH"), method)
				{
					Content = ModelToStringContent(requestModel)
				};

				return this.ApiHttpClient.SendAsync(request);
			}, responseModel);
			
			ApexClientEventSource.Log.GettingResponse(method, response);
			
			// Only the first error's message is thrown. A null response or an empty error array
			// counts as success.
			if (response?.error?.Any() == true)
			{
				throw new ApexApiException(response.error.First().errorMessage);
			}
		}

		#endregion
	}
}
