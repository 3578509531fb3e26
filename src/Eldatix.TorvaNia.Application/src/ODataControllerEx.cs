namespace Eldatix.TorvaNia.Application
{
    using System;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Web.Http;
    using Microsoft.AspNet.OData;
    using Microsoft.AspNetCore.JsonPatch;
    using Microsoft.AspNetCore.JsonPatch.Exceptions;
    using Microsoft.AspNetCore.JsonPatch.Operations;
    using Eldatix.TorvaNia.Application.Extensions;
    using Eldatix.TorvaNia.Domain.Model.Validation;
    using Eldatix.TorvaNia.Domain.Services.Extensions;
    using Eldatix.TorvaNia.Infrastructure.Application;
    using Eldatix.TorvaNia.Infrastructure.Data;
    using Eldatix.TorvaNia.Security;

    /// <summary>
    /// Represents the basic OData controller for TorvaNia.
    /// </summary>
    public class ODataControllerEx : ODataController
    {
        /// <summary>
        /// Creates the <code>JsonPatchDocument</code> from the given <code>ExpandoObject</code>.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="operations">The operations.</param>
        /// <param name="parentPath">The parent path.</param>
        /// <typeparam name="T">The generic parameter.</typeparam>
        /// <returns>The <code>JsonPatchDocument</code> from the given <code>ExpandoObject</code>.</returns>
        protected JsonPatchDocument<T> GetJsonPatchDocument<T>(ExpandoObject entity, List<Operation<T>> operations = null, string parentPath = null)
            where T : class
        {
            // Since Expando will deliver a list of KeyValuePairs that also can be expandos, we need to treat them accordingly.
            JsonPatchDocument<T> result = null;
            // Only the outermost call sees a null list, so only it creates and returns the
            // document. Recursive calls pass the shared list and return null, and their operations
            // land in the same document.
            if (operations == null)
            {
                operations = new List<Operation<T>>();
                result = new
                    JsonPatchDocument<T>(operations, new Newtonsoft.Json.Serialization.DefaultContractResolver());
            }

            // A null entity gives an empty document from the outermost call, and null from a
            // recursive one.
            if (entity == null)
            {
                return result;
            }

            // Go through all the KeyValuePairs in the Expando
            foreach (KeyValuePair<string, object> pars in entity)
            {
                // Check if we have a collection or just an expando as a value
                if (pars.Value is ExpandoObject childEntity)
                {
                    // Nested objects are flattened into path segments. For example, { Name: "A",
                    // Address: { City: "B" } } gives "/Name" and "/Address/City". A null
                    // parentPath adds nothing, so top-level paths start with a single slash.
                    this.GetJsonPatchDocument(childEntity, operations, $"{parentPath}/{pars.Key}");
                }
                else
                {
                    // Every leaf becomes a "replace", so each path must already exist on the
                    // target. No add or remove operations are produced.
                    var op = new Operation<T>()
                    {
                        op = "replace",
                        path = $"{parentPath}/{pars.Key}",
                        value = pars.Value
                    };

                    operations.Add(op);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the patched entity.
        /// </summary>
        /// <param name="existing">The existing.</param>
        /// <param name="entity">The entity.</param>
        /// <typeparam name="TEntity">The corresponding generic type.</typeparam>
        /// <returns>The patched entity.</returns>
        protected TEntity GetPatchedEntity<TEntity>(TEntity existing, ExpandoObject entity)
            where TEntity : class
        {
            // existing must not be null. A null is answered with 400 and the text "NotFound", not
            // with 404.
            TEntity data = default(TEntity);
            if (existing != null)
            {
                data = ObjectDeepCopier.Default.Copy<TEntity>(existing);
            }
            else
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent("NotFound")
                });
            }

            var jsonPatchDocument = this.GetJsonPatchDocument<TEntity>(entity);
            try
            {
                // The patch is applied to what Copy returned, not to existing itself.
                jsonPatchDocument.ApplyTo(data);
            }
            catch (JsonPatchException eJsonPatchException)
            {
                // Patch failures, such as a path that matches no property, are logged with the
                // caller's customer id and returned as 400 with the patch error text.
                TorvaNiaEventSource.Log.Failure(Thread.CurrentPrincipal.GetCustomerId(), eJsonPatchException);
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent(eJsonPatchException.Message)
                });
            }

            return data;
        }

        /// <summary>
        /// Bad requests from validation result.
        /// </summary>
        /// <param name="validationResult">The validation result.</param>
        /// <returns>The response message with bad request and content.</returns>
        protected IHttpActionResult BadRequest(EntityValidationResult validationResult)
        {
            return this.ResponseMessage(validationResult.GetResponseMessageFromValidationResult());
        }

        /// <summary> Runs an operation and retries it on database update concurrency conflicts. </summary>
        /// <typeparam name="T"> Type of the result.</typeparam>
        /// <param name="retrayAction"> The operation.</param>
        /// <param name="tryNumber"> (Optional) The try number.</param>
        /// <returns> A T.</returns>
        protected T RetryOperation<T>(Func<T> retrayAction, int tryNumber = 1)
        {
            // Makes at most four calls in all, with tryNumber running from 1 to 4.
            try
            {
                return retrayAction();
            }
            catch (Exception ex) when (tryNumber > 3)
            {
                // This filter is listed first, so on the fourth try any exception, conflict or
                // not, is wrapped in RetryLimitExceededException.
                var message = "Resolving db update concurrency of 'User' failed after maximum of 3 retries.";
                throw new System.Data.Entity.Infrastructure.RetryLimitExceededException(message, ex);
            }
            catch (Exception ex) when (ex.IsDbUpdateConcurrencyException())
            {
                // On tries 1 to 3 only concurrency conflicts are retried, and other exceptions
                // pass up unchanged. The pause grows linearly: 50, 100, then 150 ms.
                Thread.Sleep(50 * tryNumber);
                // The conflict is resolved client-wins before the same action runs again.
                ex.ResolveDbUpdateConcurrencyExceptionAsClientWin();
                return this.RetryOperation(retrayAction, tryNumber + 1);
            }
        }
    }
}
