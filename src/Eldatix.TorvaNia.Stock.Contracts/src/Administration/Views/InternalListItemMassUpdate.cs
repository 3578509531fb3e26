/*
 * Carries one mass update row keyed by Id, with a nullable QuantityForService and a
 * ScrappedQuantity held as an OptionalNumber.
 */
using System;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public sealed class InternalListItemMassUpdate : IIdentifyableType
    {
        public String Id { get; set; }

        public Int32? QuantityForService { get; set; }

        public OptionalNumber ScrappedQuantity { get; set; }
    }
}
