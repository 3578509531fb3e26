/*
 * Wraps the device-access endpoints of a remote HTTP API: product quantity limits and per-device
 * position-group access. Every method follows the same path: build an anonymous request body where
 * one is needed, declare an anonymous response object, log the call with the current token, send
 * it through the inherited ProcessApiRequestAsync on ApiHttpClient, log the result, and raise
 * ApexApiException when the result carries a non-empty message. Quantity limits are created per
 * site or per item, listed, and removed by their product access ID. Position-group access is
 * listed by device serial number, created for a device, and later replaced by its own ID.
 */
namespace Eldatix.TorvaNia.Integration.Apex.Client
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Web;

	using Contracts;
	using Exceptions;
	using Models;

	/// <summary>Device access api client.</summary>
	internal sealed class DeviceAccessApiClient
		: ApexApiClient, IDeviceAccessApiClient
	{
		/// <summary>Initializes a new instance of the <see cref="DeviceAccessApiClient"/> class.</summary>
		/// <param name="clientId">The client identifier.</param>
		/// <param name="clientSecret">The client secret.</param>
		public DeviceAccessApiClient(string clientId, string clientSecret)
			: base(clientId, clientSecret)
		{
		}

		/// <summary>Sets product default quantity limit asynchronous.</summary>
		/// <param name="siteId">The site identifier.</param>
		/// <param name="costAllocationInstanceId">The allocation instance identifier.</param>
		/// <param name="quantity">The quantity.</param>
		/// <returns>Created product access ID.</returns>
		public async Task<string> SetProductDefaultQuantityLimitAsync(string siteId, string costAllocationInstanceId, int quantity = 0)
		{
			// The site-default body wraps a single productQty entry in productQtyList, with
			// periodCode "1H" and accessMode "quantity"; quantity defaults to 0 when the caller
			// omits it.
			var requestModel = new
			{
				siteId,
				alloInstanceId = costAllocationInstanceId,
				productQtyList = new[]
				{
					new
					{
						itemType = "productQty",
						periodCode = "1H",
						accessMode = "quantity",
						quantity,
					},
				},
			};

			// Only the anonymous type of this object matters: result takes the same type, which is
			// why result.productAccessId and result.message can be read below.
			var response = new
			{
				productAccessId = string.Empty,
				message = string.Empty,
			};

			var method = "deviceaccess/product/sitedefault";
			// Logs the verb and path together with the request model and the token in effect for
			// this call.
			ApexClientEventSource.Log.CallingApiMethod($"POST: {method}", requestModel, this.Token);

			// The request is passed as a lambda, so ModelToStringContent builds fresh content each
			// time ProcessApiRequestAsync invokes it.
			var result = await this.ProcessApiRequestAsync(() => this.ApiHttpClient.PostAsync(method, ApexApiClient.ModelToStringContent(requestModel)), response, tryNumber: 1);

			ApexClientEventSource.Log.GettingResponse(method, result);

			// The API reports failure through the message field, so any non-empty message becomes
			// an exception instead of a returned ID.
			if (!string.IsNullOrEmpty(result?.message))
			{
				throw new ApexApiException(result.message);
			}

			return result.productAccessId;
		}

		/// <summary>Sets product quantity limit asynchronous.</summary>
		/// <param name="siteId">The site identifier.</param>
		/// <param name="costAllocationInstanceId">The allocation instance identifier.</param>
		/// <param name="itemId">The item identifier.</param>
		/// <param name="quantity">The quantity.</param>
		/// <returns>Created product access ID.</returns>
		public async Task<string> SetProductQuantityLimitAsync(string siteId, string costAllocationInstanceId, string itemId, int quantity = -1)
		{
			// The per-item body is flat rather than a list, names the itemId, and uses accessMode
			// "user"; quantity defaults to -1 here, unlike the site-default call.
			var requestModel = new
			{
				siteId,
				alloInstanceId = costAllocationInstanceId,
				itemId,
				periodCode = "1H",
				accessMode = "user",
				quantity,
			};

			var response = new
			{
				productAccessId = string.Empty,
				message = string.Empty,
			};

			var method = "deviceaccess/product/productqty";
			// Logs the same request model that is serialized in the next step, so the log shows
			// exactly what was sent.
			ApexClientEventSource.Log.CallingApiMethod($"POST: {method}", requestModel, this.Token);

			var result = await this.ProcessApiRequestAsync(() => this.ApiHttpClient.PostAsync(method, ApexApiClient.ModelToStringContent(requestModel)), response, tryNumber: 1);

			ApexClientEventSource.Log.GettingResponse(method, result);

			if (!string.IsNullOrEmpty(result?.message))
			{
				throw new ApexApiException(result.message);
			}

			return result.productAccessId;
		}

		/// <summary>Removes product quantity limit asynchronous.</summary>
		/// <param name="productAccessId">The product access identifier.</param>
		/// <returns>Task.</returns>
		public async Task RemoveProductQuantityLimitAsync(string productAccessId)
		{
			// A delete returns nothing else to use, so the response shape holds only the message
			// that signals failure.
			var response = new
			{
				message = string.Empty,
			};

			// The product access ID comes from SetProduct…Async or GetProductsQuantityLimitsAsync
			// and is placed into the path as given.
			var method = $"deviceaccess/product/{productAccessId}";
			// There is no body, and the cast gives the null argument a type for the logging call.
			ApexClientEventSource.Log.CallingApiMethod($"DELETE: {method}", (string)null, this.Token);

			var result = await this.ProcessApiRequestAsync(() => this.ApiHttpClient.DeleteAsync(method), response, tryNumber: 1);

			ApexClientEventSource.Log.GettingResponse(method, result);

			if (!string.IsNullOrEmpty(result?.message))
			{
				throw new ApexApiException(result.message);
			}
		}

		/// <summary>Gets products quantity limits asynchronous.</summary>
		/// <param name="siteId">The site identifier.</param>
		/// <param name="costAllocationInstanceId">The allocation instance identifier.</param>
		/// <returns>Products quantity limits.</returns>
		public async Task<IReadOnlyCollection<ProductQuantityLimit>> GetProductsQuantityLimitsAsync(string siteId, string costAllocationInstanceId)
		{
			// The response shape nests the product ID under detail.entity for each entry in
			// productAccesses.
			var response = new
			{
				message = string.Empty,
				productAccesses = new[]
				{
					new
					{
						productAccessId = string.Empty,
						detail = new
						{
							entity = string.Empty,
						},
					},
				},
			};

			// Site and allocation values go into the query unencoded, and the single request asks
			// for at most 999 entries; no further pages are fetched.
			var method = $"deviceaccess/product/productqty?siteId={siteId}&alloInstanceId={costAllocationInstanceId}&limit=999";
			ApexClientEventSource.Log.CallingApiMethod($"GET: {method}", (string)null, this.Token);

			var result = await this.ProcessApiRequestAsync(() => this.ApiHttpClient.GetAsync(method), response, tryNumber: 1);

			ApexClientEventSource.Log.GettingResponse(method, result);

			if (!string.IsNullOrEmpty(result?.message))
			{
				throw new ApexApiException(result.message);
			}

			// Each access becomes a ProductQuantityLimit pairing its access ID with detail.entity;
			// a null result or null list yields an empty array instead of null.
			return result?.productAccesses?.Select(x => new ProductQuantityLimit
			{
				ProductAccessId = x.productAccessId,
				ProductId = x.detail.entity,
			})
			.ToArray() ?? new ProductQuantityLimit[0];
		}

		/// <summary>Gets position groups access asynchronous.</summary>
		/// <param name="deviceSerialNumber">The device serial number.</param>
		/// <param name="allocationInstanceId">The cost allocation instance identifier.</param>
		/// <returns>Position group accesses.</returns>
		public async Task<IReadOnlyCollection<PositionGroupAccess>> GetPositionGroupsAccessAsync(string deviceSerialNumber, string allocationInstanceId)
		{
			// The response nests three levels: positionGrpCtlList, then a positionGrpCtl array,
			// then each entry's accessiblePositionGrps.
			var response = new
			{
				message = string.Empty,
				positionGrpCtlList = new
				{
					positionGrpCtl = new[]
					{
						new
						{
							positionGrpCtlId = string.Empty,
							allocationInstanceId = string.Empty,
							allocationInstanceName = string.Empty,
							accessiblePositionGrps = new[]
							{
								new
								{
									enclosureId = string.Empty,
									id = string.Empty,
								},
							},
						},
					},
				},
			};

			// Only the serial number is URL-encoded; for example, "AB 12/3" becomes "AB+12%2f3",
			// so the slash cannot split the path.
			var method = $"deviceaccess/positiongroup/device/{HttpUtility.UrlEncode(deviceSerialNumber)}?alloInstanceId={allocationInstanceId}";
			ApexClientEventSource.Log.CallingApiMethod($"GET: {method}", (string)null, this.Token);

			var result = await this.ProcessApiRequestAsync(() => this.ApiHttpClient.GetAsync(method), response, tryNumber: 1);

			ApexClientEventSource.Log.GettingResponse(method, result);

			if (!string.IsNullOrEmpty(result?.message))
			{
				throw new ApexApiException(result.message);
			}

			// A null at any level yields an empty array, and an entry with no
			// accessiblePositionGrps gets an empty PositionGroups array.
			return result?.positionGrpCtlList?.positionGrpCtl?
				.Select(x => new PositionGroupAccess
				{
					Id = x.positionGrpCtlId,
					AllocationInstanceId = x.allocationInstanceId,
					AllocationInstanceName = x.allocationInstanceName,
					PositionGroups = x.accessiblePositionGrps?
					.Select(y => new PositionGroup
					{
						Id = y.id,
						EnclosureId = y.enclosureId,
					})
					.ToArray() ?? new PositionGroup[0],
				})
				.ToArray() ?? new PositionGroupAccess[0];
		}

		/// <summary>Creates position groups access asynchronous.</summary>
		/// <param name="deviceSerialNumber">The device serial number.</param>
		/// <param name="allocationInstance">The allocation instance.</param>
		/// <param name="positions">The positions.</param>
		/// <returns>Created position group access ID.</returns>
		public async Task<string> CreatePositionGroupAccessAsync(string deviceSerialNumber, string allocationInstance, IReadOnlyCollection<PositionGroup> positions)
		{
			// EnclosureId is sent as a number, so "07" becomes 7, while a non-numeric or null
			// value throws before any HTTP call is made.
			var requestModel = new
			{
				alloInstanceId = allocationInstance,
				accessiblePositionGrps = positions
				.Select(x => new
				{
					id = x.Id,
					enclosureId = int.Parse(x.EnclosureId),
				})
				.ToArray(),
			};

			var response = new
			{
				positionGrpCtlId = string.Empty,
				message = string.Empty,
			};

			// Here the serial number is inserted into the path as given, without encoding.
			var method = $"deviceaccess/positiongroup/device/{deviceSerialNumber}";
			ApexClientEventSource.Log.CallingApiMethod($"POST: {method}", requestModel, this.Token);

			var result = await this.ProcessApiRequestAsync(() => this.ApiHttpClient.PostAsync(method, ApexApiClient.ModelToStringContent(requestModel)), response, tryNumber: 1);

			ApexClientEventSource.Log.GettingResponse(method, result);

			if (!string.IsNullOrEmpty(result?.message))
			{
				throw new ApexApiException(result.message);
			}

			// The returned ID is what UpdatePositionGroupAccessAsync takes to change this access
			// later.
			return result.positionGrpCtlId;
		}

		/// <summary>Updates position group access asynchronous.</summary>
		/// <param name="positionGroupAccessId">The position group access identifier.</param>
		/// <param name="positions">The positions.</param>
		/// <returns>Task.</returns>
		public async Task UpdatePositionGroupAccessAsync(string positionGroupAccessId, IReadOnlyCollection<PositionGroup> positions)
		{
			// The update body carries only the position list, mapped the same way as on creation,
			// including the integer parse of EnclosureId.
			var requestModel = new
			{
				accessiblePositionGrps = positions
				.Select(x => new
				{
					id = x.Id,
					enclosureId = int.Parse(x.EnclosureId),
				})
				.ToArray(),
			};

			var response = new
			{
				message = string.Empty,
			};

			// The access is addressed by its own ID rather than by device serial number, using
			// PUT.
			var method = $"deviceaccess/positiongroup/{positionGroupAccessId}";
			ApexClientEventSource.Log.CallingApiMethod($"PUT: {method}", requestModel, this.Token);

			var result = await this.ProcessApiRequestAsync(() => this.ApiHttpClient.PutAsync(method, ApexApiClient.ModelToStringContent(requestModel)), response, tryNumber: 1);

			// The result is logged before the message check, so failed updates are logged as well.
			ApexClientEventSource.Log.GettingResponse(method, result);

			if (!string.IsNullOrEmpty(result?.message))
			{
				throw new ApexApiException(result.message);
			}
		}
	}
}
