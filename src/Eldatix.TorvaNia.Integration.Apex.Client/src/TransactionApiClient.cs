/*
 * Fetches transaction details for one site and time window from the Apex service and returns them
 * as Transaction models. GetTransactionsAsync builds a single GET query, logs it, and hands it to
 * the inherited ProcessApiRequestAsync together with an anonymous template object whose type fixes
 * the shape of the result. A non-empty message in that result is raised as an ApexApiException;
 * otherwise every detail row is copied field by field into a Transaction. The class keeps no state
 * of its own and relies on the base class for the HTTP client, the token and request handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
using Eldatix.TorvaNia.Integration.Apex.Client.Exceptions;
using Eldatix.TorvaNia.Integration.Apex.Client.Models;

namespace Eldatix.TorvaNia.Integration.Apex.Client
{
    /// <summary>
    /// Apex API Client.
    /// </summary>
    internal sealed class TransactionApiClient : ApexApiClient, ITransactionApiClient
    {
        /// <summary>
        /// Only forwards the credentials to ApexApiClient; this class adds no fields, so all
        /// authentication and connection setup lives in the base.
        /// </summary>
        public TransactionApiClient(string clientId, string clientSecret)
            : base(clientId, clientSecret)
        {
        }

        /// <summary>
        /// Gets the list of Apex transaction data.
        /// </summary>
        /// <param name="siteId">ApexSiteId.</param>
        /// <param name="from">DateTime from which data has to be fetched.</param>
        /// <param name="to">DateTime upto which data has to be fetched.</param>
        /// <returns>List of transactions.</returns>
        public async Task<IReadOnlyCollection<Transaction>> GetTransactionsAsync(
           string siteId,
            DateTimeOffset from,
            DateTimeOffset to)
        {
            // Template object passed to ProcessApiRequestAsync so that the compiler infers the
            // response type from it; the code below reads only message and transactionDetails from
            // the result. Its values are not used, only its type. The (double?) and (int?) casts
            // make packagePrice, packageQty, qtyDispensed, unitPrice and totalAmount nullable
            // members, while positionNum, isOffline and the two DateTime members stay
            // non-nullable. Renaming or retyping a member here changes the result type and must be
            // matched in the mapping below.
            var example = new
            {
                message = string.Empty,
                transactionDetails = new[]
                                        {
                                            new
                                            {
                                                // The single array element only defines the element
                                                // type of transactionDetails; a one-item array is
                                                // the way to give an anonymous array member a type.
                                                transactionId = string.Empty,
                                                actionDTM = DateTime.MinValue,
                                                allocationCodeId1 = string.Empty,
                                                allocationCodeName1 = string.Empty,
                                                allocationInstanceNum1 = string.Empty,
                                                allocationInstanceId1 = string.Empty,
                                                allocationInstanceName1 = string.Empty,
                                                allocationCodeId2 = string.Empty,
                                                allocationCodeName2 = string.Empty,
                                                allocationInstanceNum2 = string.Empty,
                                                allocationInstanceId2 = string.Empty,
                                                allocationInstanceName2 = string.Empty,
                                                allocationCodeId3 = string.Empty,
                                                allocationCodeName3 = string.Empty,
                                                allocationInstanceNum3 = string.Empty,
                                                allocationInstanceId3 = string.Empty,
                                                allocationInstanceName3 = string.Empty,
                                                positionGroupName = string.Empty,
                                                isOffline = true,
                                                transactionType = string.Empty,
                                                createDTM = DateTime.MinValue,
                                                employeeId= string.Empty,
                                                currencyCd = string.Empty,
                                                deviceName = string.Empty,
                                                deviceSn = string.Empty,
                                                deviceOwnerCompanyId = string.Empty,
                                                deviceOwnerCompanyName = string.Empty,
                                                deviceUserCompanyId = string.Empty,
                                                deviceUserCompanyName = string.Empty,
                                                dispenseRuleId = string.Empty,
                                                dispenseRuleName = string.Empty,
                                                expirationDate = string.Empty,
                                                mfgName = string.Empty,
                                                positionNum = 0,
                                                packagePrice = (double?)0D,
                                                packageQty = (int?)0,
                                                productGroupName = string.Empty,
                                                productName = string.Empty,
                                                productSku = string.Empty,
                                                mfgProductNum = string.Empty,
                                                customerPartNum = string.Empty,
                                                qtyDispensed = (int?)0,
                                                reportingGroup = string.Empty,
                                                unitPrice = (double?)0D,
                                                userName = string.Empty,
                                                userInput = string.Empty,
                                                totalAmount = (double?)0D
                                            }
                                        }
            };
            // Both bounds are converted to UTC before formatting with the "s" pattern, which
            // writes yyyy-MM-ddTHH:mm:ss with no offset; for example 10:30:00 at +02:00 becomes
            // 08:30:00. Without the conversion the local clock time would be sent and the offset
            // lost. siteId is appended as given. responseSet=EXTENDED and limit=999 are fixed, and
            // this method sends exactly one request with no follow-up calls.
            var method = "transactions/details?startDTM=" + from.ToUniversalTime().ToString("s") + "&endDTM=" + to.ToUniversalTime().ToString("s") + "&siteId=" + siteId + "&responseSet=EXTENDED&limit=999";
            // Logs the relative request path with the current token before the call is made; the
            // second argument is passed as null.
            ApexClientEventSource.Log.CallingApiMethod("GET: " + method, null, this.Token);
            // The lambda is handed over unexecuted, so the base class decides when the GET is
            // sent. ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context.
            var response = await this.ProcessApiRequestAsync(() => this.ApiHttpClient.GetAsync(method), example).ConfigureAwait(false);
            // Logs the deserialized response object against the same method string so request and
            // response entries can be paired.
            ApexClientEventSource.Log.GettingResponse(method, response);
        
            // A non-empty message is treated as an error reported by the service, even if
            // transaction details were also returned. A null response passes this check without
            // throwing and falls through to the empty result below.
            if (!string.IsNullOrEmpty(response?.message))
            {
                // response cannot be null here, because the null-conditional check above only
                // returns a non-empty string when response exists.
                throw new ApexApiException(response.message);
            }

            // If response or transactionDetails is null the whole chain yields null, and the
            // coalesce returns an empty array, so callers never receive null. ToArray runs the
            // projection immediately, so the mapping finishes before the method returns. Each row
            // maps one to one, with transactionId becoming Id and every other member copied to the
            // property of the same name with its first letter capitalized. Nullable numeric
            // members pass their null through unchanged.
            var transactions = response?.transactionDetails?.Select(
                                    transaction => new Transaction
                                    {
                                        Id = transaction.transactionId,
                                        ActionDTM = transaction.actionDTM,
                                        AllocationCodeId1 = transaction.allocationCodeId1,
                                        AllocationCodeName1 = transaction.allocationCodeName1,
                                        AllocationInstanceNum1 = transaction.allocationInstanceNum1,
                                        AllocationInstanceId1 = transaction.allocationInstanceId1,
                                        AllocationInstanceName1 = transaction.allocationInstanceName1,
                                        AllocationCodeId2 = transaction.allocationCodeId2,
                                        AllocationCodeName2 = transaction.allocationCodeName2,
                                        AllocationInstanceNum2 = transaction.allocationInstanceNum2,
                                        AllocationInstanceId2 = transaction.allocationInstanceId2,
                                        AllocationInstanceName2 = transaction.allocationInstanceName2,
                                        AllocationCodeId3 = transaction.allocationCodeId3,
                                        AllocationCodeName3 = transaction.allocationCodeName3,
                                        AllocationInstanceNum3 = transaction.allocationInstanceNum3,
                                        AllocationInstanceId3 = transaction.allocationInstanceId3,
                                        AllocationInstanceName3 = transaction.allocationInstanceName3,
                                        PositionGroupName = transaction.positionGroupName,
                                        IsOffline = transaction.isOffline,
                                        TransactionType = transaction.transactionType,
                                        CreateDTM = transaction.createDTM,
                                        EmployeeId = transaction.employeeId,
                                        CurrencyCd = transaction.currencyCd,
                                        DeviceName = transaction.deviceName,
                                        DeviceSn = transaction.deviceSn,
                                        DeviceOwnerCompanyId = transaction.deviceOwnerCompanyId,
                                        DeviceOwnerCompanyName = transaction.deviceOwnerCompanyName,
                                        DeviceUserCompanyId = transaction.deviceUserCompanyId,
                                        DeviceUserCompanyName = transaction.deviceUserCompanyName,
                                        DispenseRuleId = transaction.dispenseRuleId,
                                        DispenseRuleName = transaction.dispenseRuleName,
                                        ExpirationDate = transaction.expirationDate,
                                        MfgName = transaction.mfgName,
                                        PositionNum = transaction.positionNum,
                                        PackagePrice = transaction.packagePrice,
                                        PackageQty = transaction.packageQty,
                                        ProductGroupName = transaction.productGroupName,
                                        ProductName = transaction.productName,
                                        ProductSku = transaction.productSku,
                                        MfgProductNum = transaction.mfgProductNum,
                                        CustomerPartNum = transaction.customerPartNum,
                                        QtyDispensed = transaction.qtyDispensed,
                                        ReportingGroup = transaction.reportingGroup,
                                        UnitPrice = transaction.unitPrice,
                                        UserName = transaction.userName,
                                        UserInput = transaction.userInput,
                                        TotalAmount = transaction.totalAmount
                                    })
                                .ToArray() ?? Array.Empty<Transaction>();
            // The array is returned through the IReadOnlyCollection interface, and its element
            // count equals the number of detail rows in the response.
            return transactions;
        }
    }
}
