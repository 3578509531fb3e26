/*
 * Renders the page for cancelling item quantities on an order as a fixed HTML fragment for an
 * AngularJS component reached through $ctrl. ExecuteAsync writes the literal markup in order, with
 * localized labels inserted between the pieces. The list id, filtering, sorting, the item grid and
 * both footer actions are bound on the client. The busy overlay tracks two promises, but the error
 * handler watches only the load promise. Confirm stays disabled until $ctrl.isValid is true.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line (1,2)-(1,48) "/Views/Restock/CancelQuantity.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources;

#line default
#line hidden
#nullable disable
#nullable restore
#line (2,2)-(2,40) "/Views/Restock/CancelQuantity.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface;

#line default
#line hidden
#nullable disable
#nullable restore
#line (3,2)-(3,55) "/Views/Restock/CancelQuantity.cshtml"
using static Eldatix.TorvaNia.Core.Runtime.AppConfig;

#line default
#line hidden
#nullable disable
#nullable restore
#line (4,2)-(4,54) "/Views/Restock/CancelQuantity.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Utility;

#line default
#line hidden
#nullable disable
#nullable restore
#line (5,2)-(5,49) "/Views/Restock/CancelQuantity.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line (6,2)-(6,35) "/Views/Restock/CancelQuantity.cshtml"
using Microsoft.AspNetCore.Mvc.Localization;

#line default
#line hidden
#nullable disable
#nullable restore
#line (7,2)-(7,51) "/Views/Restock/CancelQuantity.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Web.UI.ModelExpressionAccessor;

#line default
#line hidden
#nullable disable
    // Pairs a SHA-256 hash with each view path this class depends on, plus the shared imports, and
    // names the identifier the runtime resolves the view by.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"f3366d5c55c0a742b0efc3185eed0a0d615786c72fc8fc22b8f6483a24350b37", @"/Views/Restock/CancelQuantity.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Restock/CancelQuantity.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Restock_CancelQuantity : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Nothing is awaited, so the method completes synchronously. The literal pieces split
        /// elements and attributes between them, which means their order cannot change without
        /// breaking the markup.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // cg-busy receives an array, so the overlay stays up while either
            // $ctrl.resourcePromise or $ctrl.loadPromise is pending. promise-handler reports
            // errors from $ctrl.loadPromise only.
            WriteLiteral("\r\n<section name=\"cancelQuantity\"\r\n         class=\"stretch-vertically module-page\"\r\n         promise-handler=\"{error:$ctrl.loadPromise}\"\r\n         cg-busy=\"[$ctrl.resourcePromise, $ctrl.loadPromise]\">\r\n\r\n    <div class=\"flex-panel coldir\">\r\n        <div class=\"flex-item fill\">\r\n            <div class=\"flex-item-content\">\r\n                <div class=\"flex-panel coldir module-page-box\">\r\n                    <div class=\"module-page-header\">\r\n                        <span class=\"page-label fill\">\r\n                            <span>");
#nullable restore
#line (18,35)-(18,79) "/Views/Restock/CancelQuantity.cshtml"
// Write HTML-encodes the heading text. The sub-label that follows is bound on the client to
// $ctrl.displayListId.
Write(Resources.ServerResources.CancelItemsForOrder);

#line default
#line hidden
#nullable disable
            // The piece stops inside the sort button's title attribute, and the following Write
            // fills it in. Here the sort button sits before the text filter rather than inside it.
            WriteLiteral("</span><span class=\"sub-label\">{{$ctrl.displayListId}}</span>\r\n                        </span>\r\n\r\n                        <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                                type=\"button\"\r\n                                ng-click=\"$ctrl.openSortSelector()\"\r\n                                disable-focus \r\n                                title=\"");
#nullable restore
#line (26,39)-(26,74) "/Views/Restock/CancelQuantity.cshtml"
// HTML encoding escapes quotes, so the tooltip text cannot end the double-quoted title attribute
// early.
Write(Resources.ServerResources.SortBy);

#line default
#line hidden
#nullable disable
            // The text filter takes its model through a plain filter attribute and reports changes
            // to $ctrl.onFilter. The grid's id itemsList must match the quoted 'itemsList' passed
            // to shell-grid-scroll, or the scroll control loses its grid. This grid has no
            // ui-grid-selection, so rows are not selectable.
            WriteLiteral("\">\r\n                            <i class=\"fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes\"></i>\r\n                        </button>\r\n\r\n                        <text-filter filter=\"$ctrl.filter\" \r\n                                     class=\"text-filter\"\r\n                                     on-filter-changed=\"$ctrl.onFilter(filter)\"></text-filter>\r\n                    </div>\r\n\r\n                    <div class=\"flex-item fill section-separator\">\r\n                        <div class=\"flex-item-content\">\r\n                            <div id=\"itemsList\"\r\n                                 ui-grid=\"$ctrl.gridOptions\"\r\n                                 style=\"height: 100%;\"\r\n                                 grid-resize-watch=\"true\"\r\n                                 grid-resize=\"$ctrl.onGridResized($event)\"></div>\r\n                        </div>\r\n                    </div>\r\n                    <div class=\"flex-item end\">\r\n                        <shell-grid-scroll class=\"component\" grid-element=\"'itemsList'\" />\r\n     ");
            // Continues the preceding literal. This page's Cancel button calls $ctrl.close().
            WriteLiteral("               </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n\r\n        <div class=\"footer\">\r\n            <div class=\"footer-toolbar\">\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        ng-click=\"$ctrl.close()\">\r\n                    <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span> ");
#nullable restore
#line (56,55)-(56,83) "/Views/Restock/CancelQuantity.cshtml"
// The label follows the cancellation icon inside the button.
Write(Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // The fill item pushes Confirm to the far end of the toolbar.
            // ng-disabled="!$ctrl.isValid" keeps $ctrl.save() from being clicked until the
            // controller reports a valid state.
            WriteLiteral("\r\n                </button>\r\n\r\n                <div class=\"flex-item fill\"></div>\r\n                <button class=\"btn btn-navigation\"\r\n                        ng-disabled=\"!$ctrl.isValid\"\r\n                        ng-click=\"$ctrl.save()\">\r\n                    <span class=\"fa-regular fa-pen-to-square ssicon ssicon-ok\"></span> ");
#nullable restore
#line (62,92)-(62,120) "/Views/Restock/CancelQuantity.cshtml"
// Write HTML-encodes the Confirm label.
Write(Resources.ServerResources.Confirm);

#line default
#line hidden
#nullable disable
            // Closes every element opened in the earlier pieces.
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n\r\n</section>");
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// The runtime sets these injected helpers from dependency injection before the page
        /// executes, and the private setters prevent reassignment from page code.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
