/*
 * Adds custom field columns to import-export entity configurations. Unlike the other
 * configurations, it takes the service and validator directly and passes them to the base. A
 * derived configuration calls HasCustomFieldsProperty with a selector for a dictionary-valued
 * property. That marks the property as a dynamic container and adds one dynamic column for each
 * custom field defined for the configured CustomFieldEntity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Autofac;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.ImportExport.Contracts;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services.Administration.ImportExport
{
    public class ImportExportCustomFieldsEntityConfiguration<T> : EntityConfiguration<T>
        where T : class, IIdentifyableType, IRemovableType
    {
        private readonly IContainer _container;
        /// <summary>
        /// Selects which custom field definitions apply; only fields whose Entity equals this value
        /// become columns.
        /// </summary>
        private readonly CustomFieldEntity _entity;

        public ImportExportCustomFieldsEntityConfiguration(
            CustomFieldEntity entity,
            IContainer container,
            IDataTransferStorage<T> service, IEntityValidationService<T> validator, string entityName, bool isIdRequired = false)
            : base(service, validator, entityName, isIdRequired)
        {
            _container = container;
            _entity = entity;
        }

        protected void HasCustomFieldsProperty(Expression<Func<T, object>> expression)
        {
            // The selected property is registered even when no custom fields match, in which case
            // it is the only thing added.
            HasProperty(expression).AsDynamicPropertyContainer();

            // Resolved from the root container, not a lifetime scope. The definitions are read
            // once per call, so fields created later are not picked up by this configuration.
            var customFields = _container.Resolve<ICustomFieldRepository>()
                .Get().Where(x => x.Entity == _entity);

            foreach (var cf in customFields)
            {
                // Builds x => selector(x)[cf.Id] by calling the Dictionary<string, object> indexer
                // on the selector's body. For a field with Id "c7" and Name "Colour", the column
                // reads that dictionary entry and is shown as "Colour [c7]".
                var res = HasDynamicProperty(
                    Expression.Lambda<Func<T, object>>(Expression.Call(expression.Body, typeof(Dictionary<string, object>).GetMethod("get_Item", new[] { typeof(string) }), Expression.Constant(cf.Id)), expression.Parameters.First()),
                    cf.Id,
                    cf.Type == CustomFieldType.Boolean ? typeof(bool) :
                        cf.Type == CustomFieldType.DateTime ? typeof(DateTimeOffset) :
                        cf.Type == CustomFieldType.Lookup ? typeof(string) :
                        typeof(string),
                        cf.InternalId)
                        .WithDisplayName(cf.Name + " [" + cf.Id + "]")
                        .AsInvisible();

                // Mandatory custom fields become required columns and all others optional, with
                // the rule taken from each field's definition.
                if (cf.IsMandatory)
                {
                    res.IsRequired();
                }
                else
                {
                    res.IsOptional();
                }
            }
        }
    }
}
