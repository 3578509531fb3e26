/*
 * Reads device data from the Apex API with GET requests and maps the JSON into the client's
 * DeviceInfo, PositionInfo and DeviceLog models. Each method declares an anonymous object whose
 * shape gives the fields to read. It then logs the call, sends the request through the inherited
 * ProcessApiRequestAsync and logs the response. A non-empty message field in a response becomes an
 * ApexApiException before any mapping is done. GetPositionsAsync calls GetDeviceInfoAsync first,
 * so one positions lookup makes two requests in sequence.
 */
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
using Eldatix.TorvaNia.Integration.Apex.Client.Exceptions;
using Eldatix.TorvaNia.Integration.Apex.Client.Models;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Eldatix.TorvaNia.Integration.Apex.Client
{
	/// <summary>
	/// Gets its HttpClient, Token and request pipeline from ApexApiClient.
	/// </summary>
	internal sealed class DevicesApiClient : ApexApiClient, IDevicesApiClient
	{
		#region Constructors and Destructors

		/// <summary>
		/// The credentials are passed straight to the base class and nothing is stored here.
		/// </summary>
		public DevicesApiClient(string clientId, string clientSecret) : base(clientId, clientSecret) { }

		#endregion

		#region Methods

		public async Task<DeviceInfo> GetDeviceInfoAsync(string deviceSerialNumber)
		{
			// The placeholder values only fix the property types, and the response comes back
			// typed as this shape. Nested positions are declared but are not copied into the
			// result.
			var responseModel = new
			{
				message = string.Empty,
				deviceInfo = new
				{
					deviceSn = string.Empty,
					name = string.Empty,
					type = string.Empty,
					deviceRegInfo = new
					{
						siteId = string.Empty,
						siteName = string.Empty
					},
					deviceConfig = new
					{
						positionGroups = new[] {
							new
							{
								id = string.Empty,
								enclosureId = string.Empty,
								name = string.Empty,
								positions = new[]
								{
									new
									{
										id = string.Empty,
										name = string.Empty
									}
								}
							}
						}
					}
				}
			};
			
			var method = $"devices/{deviceSerialNumber}";

			ApexClientEventSource.Log.CallingApiMethod("GET: " + method, null, this.Token);
			
			var response = await this.ProcessApiRequestAsync(() => this.ApiHttpClient.GetAsync(method), responseModel);

			ApexClientEventSource.Log.GettingResponse(method, response);
			
			// The null-conditional stops a null response from throwing at this check. A null or
			// empty message counts as success.
			if (!string.IsNullOrEmpty(response?.message))
			{
				throw new ApexApiException(response.message);
			}
			
			return new DeviceInfo
			{
				SerialNumber = response.deviceInfo.deviceSn,
				Name = response.deviceInfo.name,
				Type = response.deviceInfo.type,
				SiteId = response.deviceInfo.deviceRegInfo.siteId,
				SiteName = response.deviceInfo.deviceRegInfo.siteName,
				PositionGroups = response.deviceInfo.deviceConfig.positionGroups?
					.Select(positionGroup => new PositionGroup
					{
						Id = positionGroup.id,
						EnclosureId = positionGroup.enclosureId,
						Name = positionGroup.name
					})
					.ToArray()
			};
		}

		public async Task<IReadOnlyCollection<PositionInfo>> GetPositionsAsync(string deviceSerialNumber)
		{
			// This call comes first because the pog response only carries positionGroupId. If it
			// throws, the positions request is never sent.
			var deviceInfo = await GetDeviceInfoAsync(deviceSerialNumber);

			var responseModel = new
			{
				message = string.Empty,
				pog = new
				{
					id = string.Empty,
					positions = new[]
					{
						new
						{
							positionNum = 0,
							positionGroupId = string.Empty,
							type = string.Empty,
							status = string.Empty,
							lockerPosition = new
							{
								size = string.Empty,
								productInfo = new
								{
									currentCount = 0,
								}
							},
							sensorPosition = new
							{
								productInfo = new
								{
									currentCount = 0,
								}
							},
							binPosition = new
							{
								productInfo = new
								{
									currentCount = 0,
								}
							}
						}
					}
				}
			};

			var method = $"devices/{deviceSerialNumber}/pog";

			ApexClientEventSource.Log.CallingApiMethod("GET: " + method, null, this.Token);
			
			var response = await this.ProcessApiRequestAsync(() => this.ApiHttpClient.GetAsync(method), responseModel);

			ApexClientEventSource.Log.GettingResponse(method, response);
			
			if (!string.IsNullOrEmpty(response?.message))
			{
				throw new ApexApiException(response.message);
			}

			return response.pog.positions
						.Select(position =>
						{
							var positionInfo = new PositionInfo
							{
								Position = position.positionNum,
								Module = deviceInfo.PositionGroups?.FirstOrDefault(positionGroup => positionGroup.Id == position.positionGroupId),
								Status = position.status
							};

							if (position.lockerPosition != null)
							{
								// Size is read as width x height. For example, "12x8" gives Width
								// 12 and Height 8, "12" gives Width 12 and Height 0, and a null or
								// non-numeric part gives 0.
								var size = position.lockerPosition.size?.Split(new[] { "x" }, StringSplitOptions.None);
								positionInfo.Width = int.TryParse(size?[0], out var width) ? width : default(int);
								positionInfo.Height = int.TryParse(size != null && size.Length > 1 ? size[1] : null, out var height) ? height : default(int);
								positionInfo.Quantity = position.lockerPosition.productInfo?.currentCount;
							}

							// These checks run in order and each one overwrites Quantity. When
							// several sections are present, bin wins over sensor and sensor wins
							// over locker. A section without productInfo sets Quantity to null.
							if (position.sensorPosition != null)
							{
								positionInfo.Quantity = position.sensorPosition.productInfo?.currentCount;
							}

							if (position.binPosition != null)
							{
								positionInfo.Quantity = position.binPosition.productInfo?.currentCount;
							}

							return positionInfo;
						})
						.ToArray();
		}

		public async Task<IReadOnlyCollection<DeviceLog>> GetDeviceLogAsync(string deviceSerialNumber, string logType, DateTimeOffset from, DateTimeOffset to)
		{
			var responseModel = new
			{
				message = string.Empty,
				deviceLogDetails = new[]
				{
					new
					{
						actionDTM = string.Empty,
						assetId = string.Empty,
						authSource = string.Empty,
						createDTM = string.Empty,
						currentCount = (int?)0,
						description = string.Empty,
						deviceName = string.Empty,
						deviceSn = string.Empty,
						failureCode = (int?)0,
						logId = string.Empty,
						logType = string.Empty,
						location = string.Empty,
						positionNum = (int?)0,
						productSku = string.Empty,
						userInput = string.Empty,
						userName = string.Empty,
						invAdjustedQty = (int?)0
					}
				}
			};
			
			// Both bounds are converted to UTC and written in the sortable "s" format
			// (yyyy-MM-ddTHH:mm:ss) with no offset. limit=999 asks for at most that many records
			// in one call.
			var method = $"devicelogs/details?startDTM={from.ToUniversalTime():s}&endDTM={to.ToUniversalTime():s}&deviceSn={deviceSerialNumber}&logType={logType}&limit=999";
			
			ApexClientEventSource.Log.CallingApiMethod("GET: " + method, null, this.Token);
			
			var response = await this.ProcessApiRequestAsync(() => this.ApiHttpClient.GetAsync(method), responseModel).ConfigureAwait(false);
			
			ApexClientEventSource.Log.GettingResponse(method, response);
			
			if (!string.IsNullOrEmpty(response?.message))
			{
				throw new ApexApiException(response.message);
			}

			var result = response?.deviceLogDetails?
				.Select(x => new DeviceLog
				{
					ActionDTM = x.actionDTM,
					AssetId = x.assetId,
					AuthSource = x.authSource,
					CreateDTM = x.createDTM,
					CurrentCount = x.currentCount,
					Description = x.description,
					DeviceName = x.deviceName,
					DeviceSn = x.deviceSn,
					FailureCode = x.failureCode,
					LogId = x.logId,
					LogType = x.logType,
					Location = x.location,
					PositionNum = x.positionNum,
					ProductSku = x.productSku,
					UserInput = x.userInput,
					UserName = x.userName,
					InvAdjustedQty = x.invAdjustedQty
				})
				.ToArray();
			
			// A missing deviceLogDetails gives an empty array, never null.
			return result ?? new DeviceLog[0];
		}

		#endregion

		#region Type: PositionType

		/// <summary>
		/// There is one member for each of the bin, locker and sensor sections that
		/// GetPositionsAsync reads.
		/// </summary>
		private enum PositionType
		{
			bin,
			locker,
			sensor
		}

		#endregion
		
		#region Type: Status

		/// <summary>
		/// ENABLED matches the status string that ProductsApiClient sends when it assigns items.
		/// </summary>
		private enum Status
		{
			ENABLED,
			UNASSIGNED,
			TAUGHT,
			NOTTAUGHT,
			LOW,
			FULL,
			OK,
			REPLENISH,
			CRITICAL,
			EMPTY,
			NOTCALIBRATED,
			CALIBRATED
		}

		#endregion
	}
}
