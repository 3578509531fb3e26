/*
 * Turns a domain validation result into an HTTP 400 response. It either throws that response when
 * the result is critical or returns it for the caller to send. The builder merges the placeholders
 * of every message into one key-value map. When that map has entries, the body is JSON with an
 * innererror object holding the result's text and the map; otherwise the body is the result's text
 * alone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Domain.Model.Validation;

namespace Eldatix.TorvaNia.Application.Extensions
{
    public static class EntityValidationResultExtension
    {
        /// <summary>
        /// The response is built only when IsCritical is true; a non-critical result returns
        /// without any effect.
        /// </summary>
        public static void ThrowIfCritical(this EntityValidationResult validationResult)
        {
            if (validationResult.IsCritical)
            {
                throw new HttpResponseException(GetResponseMessageFromValidationResult(validationResult));
            }
        }

        public static HttpResponseMessage GetResponseMessageFromValidationResult(this EntityValidationResult validationResult)
        {
            var validationMessageDictionary = new Dictionary<string, string>();
            if (validationResult?.Messages != null)
            {
                foreach (var message in validationResult.Messages)
                {
                    if (message.PlaceHolders != null)
                    {
                        foreach (var placeHolder in message.PlaceHolders)
                        {
                            // Indexer assignment is used instead of Add, so a key repeated across
                            // messages keeps the last value instead of throwing; e.g. two messages
                            // carrying A=1 and A=2 leave A=2.
                            validationMessageDictionary[placeHolder.Key] = placeHolder.Value;
                        }
                    }
                }
            }

            if (validationMessageDictionary != null && validationMessageDictionary.Any())
            {
                // code is always an empty string, and message carries the result's ToString text.
                var responseContent = new { innererror = new {code = string.Empty, message= validationResult?.ToString(),details = validationMessageDictionary } };
                return new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent(JsonConvert.SerializeObject(responseContent),
                        Encoding.UTF8,
                        "application/json")
                };
            }
            else
            {
                // This branch runs when no message has placeholders; the body is plain text with
                // no JSON media type.
                return new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent(validationResult.ToString())
                };
            }
        }
    }
}
