/*
 * Renders the expandable detail panel of a ui-grid row on a restock page. It shows the dispense
 * quantity and, for some items, how a purchase package converts into dispense units. Every value
 * is read in the browser through grid.appScope.$ctrl, which gives the row template access to the
 * page controller. Only the three captions come from ServerResources on the server. resize-watch
 * reports the section's new height to $ctrl.onDetailResize, and cg-busy is tied to
 * $ctrl.loadDetailPromise.
 */
namespace AspNetCoreGeneratedDocument
{
    using Microsoft.AspNetCore.Razor;
    using global::System;
    using System.Threading.Tasks;
    using global::System.Linq;
    using global::System.Collections.Generic;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.RazorPages;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    #nullable restore
    using global::Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
    #line default
    #line hidden
    #nullable disable
    // The checksums hash the view source and the shared imports, and the identifier binds this
    // class to its view path.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"0d7853390b5aa9e5f1f9a60392b0a8f7c1f8e4982ea3a4dad771cedf1dea6025", @"/Views/Restock/_ItemDetailRow.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Restock/_ItemDetailRow.cshtml")]
    #nullable restore
    internal sealed class Views_Restock__ItemDetailRow : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #nullable restore
        /// <summary>
        /// Assigned by MVC view activation after construction; these properties stay null until
        /// then.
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
        #pragma warning disable 1998
        /// <summary>
        /// Writes only literals and encoded resource text. Nothing is awaited and the dynamic model
        /// is not read.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
WriteLiteral("\r\n<section class=\"ui-grid-row-detail-content\"\r\n        resize-watch=\"grid.appScope.$ctrl.onDetailResize(newHeight)\"\r\n        cg-busy=\"[grid.appScope.$ctrl.loadDetailPromise]\">\r\n    <div class=\"table\">\r\n        <div class=\"table-row\">\r\n            <div class=\"table-cell table-cell-header\">\r\n                <span data-for=\"dispenseQuantity\" class=\"font-bold text-label\">");
            Write(
#nullable restore
Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.DispenseQuantity
#line default
#line hidden
#nullable disable
            );
// packageQuantity || 1 falls back to 1 when the value is 0, null or undefined. For example, a
// packageQuantity of 6 shows 6, and a missing value shows 1. The dispense unit follows with format
// ($1).
WriteLiteral(@":</span>
            </div>
            <div class=""table-cell"">
                <span id=""dispenseQuantity"">{{ grid.appScope.$ctrl.itemModel.packageQuantity || 1  }}</span>
                <unit value=""grid.appScope.$ctrl.itemModel.units.dispenseUnit"" format=""($1)""></unit>
                <span>");
            Write(
#nullable restore
Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.QuantityPerDispensePackage
#line default
#line hidden
#nullable disable
            );
// This row is rendered only for non-assembly items whose purchase unit id differs from the
// dispense unit id; when the two ids match, ng-if drops the row.
WriteLiteral(@"</span>                
            </div>
        </div>                
        <div class=""table-row""
             ng-if=""!grid.appScope.$ctrl.itemModel.isAssembly && grid.appScope.$ctrl.itemModel.units.purchaseUnit.id != grid.appScope.$ctrl.itemModel.units.dispenseUnit.id"">
            <div class=""table-cell table-cell-header"">
                <span data-for=""purchaseQuantity"" class=""font-bold text-label"">");
            Write(
#nullable restore
Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.PurchaseQuantity
#line default
#line hidden
#nullable disable
            );
// Shows purchasePackageQuantity in purchase units, then that quantity divided by conversionRatio
// in dispense units. For example, 12 with a ratio of 4 is shown as 12 = 3.
WriteLiteral(@":</span>
            </div>
            <div id=""purchaseQuantity"" class=""table-cell"">
                <span>{{ grid.appScope.$ctrl.itemModel.itemVendor.purchasePackageQuantity  }}</span>
                <unit value=""grid.appScope.$ctrl.itemModel.units.purchaseUnit"" format=""($1)""></unit>
                <span>=</span>
                <span>{{ grid.appScope.$ctrl.itemModel.itemVendor.purchasePackageQuantity / grid.appScope.$ctrl.itemModel.units.conversionRatio }}</span>
                <unit value=""grid.appScope.$ctrl.itemModel.units.dispenseUnit"" format=""($1)""></unit>
            </div>
        </div>
    </div>
</section>

");
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
