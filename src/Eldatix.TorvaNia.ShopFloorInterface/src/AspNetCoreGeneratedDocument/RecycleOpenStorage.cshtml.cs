/*
 * Renders the screen shown while a recycle storage location is open, as a fixed HTML fragment for
 * an AngularJS controller reached through pagectrl rather than $ctrl. ExecuteAsync writes the
 * literal markup with localized labels inserted between the pieces. The location name is bound on
 * the client. The footer lets the user cancel or report that recycling is finished. Only a busy
 * overlay on pagectrl.resourcePromise is attached, with no error handler.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line (1,2)-(1,48) "/Views/Recycle/RecycleOpenStorage.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources;

#line default
#line hidden
#nullable disable
#nullable restore
#line (2,2)-(2,40) "/Views/Recycle/RecycleOpenStorage.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface;

#line default
#line hidden
#nullable disable
#nullable restore
#line (3,2)-(3,55) "/Views/Recycle/RecycleOpenStorage.cshtml"
using static Eldatix.TorvaNia.Core.Runtime.AppConfig;

#line default
#line hidden
#nullable disable
#nullable restore
#line (4,2)-(4,54) "/Views/Recycle/RecycleOpenStorage.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Utility;

#line default
#line hidden
#nullable disable
#nullable restore
#line (5,2)-(5,49) "/Views/Recycle/RecycleOpenStorage.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line (6,2)-(6,35) "/Views/Recycle/RecycleOpenStorage.cshtml"
using Microsoft.AspNetCore.Mvc.Localization;

#line default
#line hidden
#nullable disable
#nullable restore
#line (7,2)-(7,51) "/Views/Recycle/RecycleOpenStorage.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Web.UI.ModelExpressionAccessor;

#line default
#line hidden
#nullable disable
    // Pairs a SHA-256 hash with each view path this class depends on, plus the shared imports, and
    // names the identifier used to resolve the view.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"6bf720ef24dbda76a9bcd27dab995fe2e1b44aa7880a760bda8623cac1bb3da3", @"/Views/Recycle/RecycleOpenStorage.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Recycle/RecycleOpenStorage.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Recycle_RecycleOpenStorage : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Completes synchronously because nothing is awaited, and the literal pieces must keep
        /// their order to form balanced markup.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Every binding on this page goes through the pagectrl alias. Switching to $ctrl here
            // without changing the controller setup would leave the bindings empty.
            WriteLiteral("\r\n<section name=\"recycleOpenStorage\"\r\n         cg-busy=\"pagectrl.resourcePromise\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir module-page-box\">\r\n\r\n        <div class=\"module-page-header\">\r\n            <div class=\"page-label\">\r\n                <span>");
#nullable restore
#line (8,23)-(8,71) "/Views/Recycle/RecycleOpenStorage.cshtml"
// Write HTML-encodes the description shown as the page label.
Write(Resources.ServerResources.RecycleItemsDescription);

#line default
#line hidden
#nullable disable
            // The heading uses data-ng-bind, which sets its text directly from
            // pagectrl.recycleLocation.name, so no curly-brace expression appears before Angular
            // runs. The piece breaks off inside the first footer button's attribute whitespace.
            WriteLiteral("</span>\r\n            </div>\r\n        </div>\r\n\r\n        <div class=\"flex-item fill section-separator\">\r\n            <div class=\"flex-item-content\">\r\n                <div class=\"row stretch-vertically\">\r\n                    <div class=\"flex-panel coldir hcenter\">\r\n                        <div class=\"flex-item\">\r\n                            <div class=\"col-md-6 col-md-offset-3 row-md-10\">\r\n                                <p class=\"text-center\">\r\n                                    <span class=\"fa-solid fa-trash-can ssicon ssicon-for_recycle font-size-icon-extralarge\"></span>\r\n                                </p>\r\n                                <h3 class=\"text-center\" data-ng-bind=\"pagectrl.recycleLocation.name\"></h3>\r\n                            </div>\r\n                        </div>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n\r\n        <div class=\"flex-item\">\r\n            <div class=\"footer-toolbar bottom\">\r\n                <button type=\"button\"\r\n                   ");
            // Picks up mid-tag from the previous piece. Cancel calls pagectrl.cancel().
            WriteLiteral("     ng-click=\"pagectrl.cancel()\"\r\n                        class=\"btn btn-default btn-touch btn-info\">\r\n                    <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span>\r\n                    ");
#nullable restore
#line (42,21)-(42,49) "/Views/Recycle/RecycleOpenStorage.cshtml"
// The label follows the cancellation icon in the button.
Write(Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // The fill item pushes the finish button to the far side. It calls pagectrl.finish()
            // and puts its label in a div beneath the icon.
            WriteLiteral("\r\n                </button>\r\n\r\n                <div class=\"flex-item fill\"></div>\r\n\r\n                <button type=\"button\"\r\n                        ng-click=\"pagectrl.finish()\"\r\n                        class=\"btn btn-default btn-touch primary\">\r\n                    <span class=\"fa-solid fa-check ssicon ssicon-for_recycle\"></span>\r\n                    <div>");
#nullable restore
#line (51,26)-(51,69) "/Views/Recycle/RecycleOpenStorage.cshtml"
// Write HTML-encodes the label inside that div.
Write(Resources.ServerResources.RecyclingFinished);

#line default
#line hidden
#nullable disable
            // Closes the toolbar, panel and section opened in the earlier pieces.
            WriteLiteral("</div>\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n\r\n\r\n\r\n</section>");
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// The runtime assigns these injected helpers from dependency injection before the page
        /// executes, and the private setters keep them fixed for the page.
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
