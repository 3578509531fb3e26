/*
 * Describes an item by id, external id, name and description in the culture given by CultureCode.
 * GetAuthorizedViewInfo returns one entry pairing Id with the Item type.
 */
using System;
using System.Collections.Generic;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class ItemDescriptor : IIdentifyableType, IAuthorizedViewEntity
    {
        public String Id { get; set; }
        public String ExternalId { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
        public String CultureCode { get; set; }


        public IEnumerable<AuthorizedViewInfo> GetAuthorizedViewInfo()
        {
            return new[]
            {
                new AuthorizedViewInfo(this.Id, typeof(Item))
            };
        }
    }
}
