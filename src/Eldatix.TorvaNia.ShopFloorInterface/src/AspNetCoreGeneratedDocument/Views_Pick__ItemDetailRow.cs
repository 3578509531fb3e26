/*
 * Renders the expanded detail area of one ui-grid row in the pick list. Each binding is evaluated
 * per row: row.entity is that row's item, and grid.appScope.$ctrl reaches the page controller that
 * owns the grid. That controller supplies the busy promise, the price settings, the relation state
 * and the button handlers. The upper part shows item info, the unit, an optional price and the
 * quantity per dispense package. The lower part offers related items, locations and select
 * actions, all acting on the same entity.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"276ffd23ca75d7c41556ec6b4f23af226b6a853c38f4729a6d73f57949d38f37", @"/Views/Pick/_ItemDetailRow.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Pick/_ItemDetailRow.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Pick__ItemDetailRow : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<object>
    #nullable disable
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // resize-watch passes the detail's new height to onDetailResize, and the busy overlay
            // covers the row while expandItemPromise is pending. The price block shows only when
            // arePricesShown is true and the chosen price is above zero. For example, with
            // showGrossPrice true and grossPricePerPiece 0, the block stays hidden even if
            // pricePerPiece is 4.2.
            WriteLiteral(@"
<section class=""ui-grid-row-detail-content flex-panel coldir autosize""
        resize-watch=""grid.appScope.$ctrl.onDetailResize(newHeight)""
        cg-busy=""[grid.appScope.$ctrl.expandItemPromise]"">
    <div class=""flex-item"">
        <div class=""flex-panel"">
            <div class=""flex-item fill cutoff"">
                <item-info class=""component mb-1"" value=""row.entity""></item-info>
            </div>                
            <div class=""flex-item pr-2"">
                <div>
                    <unit value=""row.entity.unitOfMeasure""/>
                </div>
                    <div ng-if=""grid.appScope.$ctrl.arePricesShown && (grid.appScope.$ctrl.deviceInfo.showGrossPrice ? row.entity.grossPricePerPiece : row.entity.pricePerPiece) > 0"">
                        <span data-for=""price"" class=""text-label"">");
            // The Price label is HTML-encoded before it is written.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Price);
            // The currency value repeats the gross-or-net choice from the visibility test above.
            // If one is changed without the other, the page could display a price other than the
            // one that was checked for being above zero.
            WriteLiteral("</span>\r\n                        <unit-per value=\"row.entity.unitOfMeasure\" />:\r\n                        <currency-format id=\"price\" value=\"grid.appScope.$ctrl.deviceInfo.showGrossPrice ? row.entity.grossPricePerPiece : row.entity.pricePerPiece\"></currency-format>\r\n                        </div>\r\n                <div>\r\n                    <span id=\"packageQuantity\" ng-bind=\"row.entity.packageQuantity\"></span>\r\n                    <span data-for=\"packageQuantity\" class=\"text-label\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.QuantityPerDispensePackage);
            // The related-items button appears only when itemRelationState.hasRelations is true.
            // That flag lives on the controller, not on row.entity, so it applies to every
            // expanded row alike.
            WriteLiteral("</span>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n    <div class=\"flex-item\">\r\n        <div class=\"clearfix\">\r\n            <button type=\"button\"\r\n                    class=\"btn btn-default btn-touch btn-info\"\r\n                    data-ng-if=\"grid.appScope.$ctrl.itemRelationState.hasRelations\"\r\n                    data-ng-click=\"grid.appScope.$ctrl.onShowRelatedItems(row.entity)\">\r\n                ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RelatedItems);
            // The button labelled with the Locations text calls onShowAlternativeItems with the
            // row's entity.
            WriteLiteral("\r\n            </button>\r\n\r\n            <button type=\"button\"\r\n                    data-ng-click=\"grid.appScope.$ctrl.onShowAlternativeItems(row.entity)\"\r\n                    class=\"btn btn-default btn-touch btn-info\">\r\n                ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Locations);
            // Select stays disabled while isRowDisabled(row.entity) returns true; otherwise it
            // passes the entity to selectItem.
            WriteLiteral("\r\n            </button>\r\n\r\n            <div class=\"pull-right\">\r\n                <button type=\"button\"\r\n                        data-ng-disabled=\"grid.appScope.$ctrl.isRowDisabled(row.entity)\"\r\n                        data-ng-click=\"grid.appScope.$ctrl.selectItem(row.entity)\"\r\n                        class=\"btn btn-default btn-touch btn-info\">\r\n                    ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Select);
            WriteLiteral(@"
                </button>
            </div>
        </div>
    </div>
</section>

");
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// Filled by the page activator before ExecuteAsync, as are the other RazorInject
        /// properties here.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
