/*
 * OData endpoint for comments on serialized item instances: a queryable list of comment views
 * scoped to the request's device, and a Post that turns the view into a domain entity, validates
 * it, adds it and returns it turned back into a view.
 */
using Eldatix.TorvaNia.Application.Extensions;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Validation;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;

using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
	public sealed class SerializedItemCommentsController : ODataController
	{
		private readonly IDailyUseSerializedItemInstanceCommentService _service;
		private readonly IDailyUseSerializedItemInstanceCommentValidationService _validationService;

		public SerializedItemCommentsController(IDailyUseSerializedItemInstanceCommentService service, IDailyUseSerializedItemInstanceCommentValidationService validationService)
		{
			_service = service;
			_validationService = validationService;
		}

		[HttpGet]
		[EnableQuery]
		public IQueryable<SerializedItemInstanceCommentView> Get(ODataQueryOptions options = null)
		{
			ModelState.ThrowIfNotValid();

			return _service.GetEntitiesIncludedViews(Request.GetDeviceId());
		}

		[HttpPost]
		public IHttpActionResult Post([FromBody]SerializedItemInstanceCommentView entity)
		{
			if (!ModelState.IsValid)
			{
				return BadRequest(ModelState);
			}

			var domainEntity = _service.Transform(entity);

			// Validation runs on the domain entity, so anything Transform fills in or changes is
			// what gets checked.
			var validationResult = _validationService.ValidateBeforeAdd(domainEntity);

			if (validationResult.IsCritical)
			{
				return BadRequest(validationResult.ToString());
			}

			_service.Add(domainEntity);

			// The response is built from the domain entity after Add, not from the posted view.
			return Ok(_service.Transform(domainEntity));
		}
	}
}
