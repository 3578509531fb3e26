/*
 * Writes the AngularJS markup for the page that fills an item into a location. The page has a
 * title, a selectable ui-grid on the left, an item-location-state component on the right, and a
 * footer holding Cancel and Confirm buttons. ExecuteAsync emits literal HTML and localized
 * ServerResources text strictly in sequence, and each fragment continues or closes the tags the
 * previous one left open. All behaviour is bound in the browser to a controller named $ctrl:
 * visibility, disabling and clicks. The server supplies only the wording, including three messages
 * embedded in a script expression through the injected Html helper.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System.Text.Encodings.Web;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    #line default
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Eldatix.TorvaNia.ShopFloorInterface;
    using Eldatix.TorvaNia.ShopFloorInterface.Module;
    using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

    /// <summary>
    /// Links the page by SHA-256 hash to its .cshtml source and to the shared _ViewImports file.
    /// The Identifier value is the path under which the view engine finds this page.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"19951989f03b549a1d9597dbe4b2855d0e90cc79370fc08e7a9d3ee5c9b8944b", @"/Views/Assignments/FillItem.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Assignments/FillItem.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Assignments_FillItem : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Nothing is awaited, so the whole page is written before the returned task completes. The
        /// output order is exactly the order of the calls below.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (28,1)-(71,33) "ShopFloorInterface.Module/Views/Assignments/FillItem.cshtml"
// Opens the section with cg-busy bound to an array holding $ctrl.resourcePromise. The text stops
// inside the label span that the next call fills.
WriteLiteral("\r\n<section name=\"assignmentFillLocation\"\r\n         class=\"stretch-vertically form-horizontal module-page\"\r\n         cg-busy=\"[$ctrl.resourcePromise]\">\r\n\r\n    <div class=\"flex-panel coldir module-page-box\">\r\n        <div class=\"module-page-header\">\r\n            <div class=\"page-label\">\r\n                <span>");
#nullable restore
#line (34, 22) - (34, 90) "ShopFloorInterface.Module/Views/Assignments/FillItem.cshtml"
// Write HTML-encodes the resource string, so a translation containing < or & shows as text rather
// than markup.
Write(ServerResources.AssignItem);

#line default
#line hidden
#nullable disable
#nullable restore
#line (34,93)-(62,128) "ShopFloorInterface.Module/Views/Assignments/FillItem.cshtml"
// Closes the header and splits the body into Bootstrap columns 7 and 5, which together fill the
// 12-column row. The left column holds the ui-grid configured by $ctrl.gridOptions, with
// grid-resize calling $ctrl.onGridResized().
WriteLiteral("</span>\r\n            </div>\r\n        </div>\r\n\r\n        <div class=\"flex-item fill\">\r\n            <div class=\"flex-item-content\">\r\n\r\n                <div class=\"row stretch-vertically\">\r\n                    <div class=\"col-sm-7 row-sm-10 row-xs-3 bordered-right\">\r\n                        <div class=\"flex-panel coldir\">\r\n                            <div class=\"flex-item fill section-separator\">\r\n                                <div class=\"flex-item-content\">\r\n                                    <div ui-grid=\"$ctrl.gridOptions\"\r\n                                            style=\"height: 100%;\"\r\n                                            ui-grid-selection\r\n                                            grid-resize=\"$ctrl.onGridResized()\"\r\n                                            grid-resize-watch=\"true\"></div>\r\n                                </div>\r\n                            </div>\r\n                        </div>\r\n                    </div>\r\n\r\n                    <div class=\"col-sm-5 row-sm-10 row-xs-7\">\r\n   ");
#nullable restore
#line (54, 32) - (54, 43) "ShopFloorInterface.Module/Views/Assignments/FillItem.cshtml"
// Continues the indentation begun at the end of the previous literal and opens
// item-location-state. The start tag is deliberately left without its closing >, so that
// state-messages can be appended before it.
WriteLiteral("                     <item-location-state class=\"component fill\"\r\n                                        item-location=\"$ctrl.currentLocation\"\r\n                                        storage-device=\"$ctrl.currentStorageDevice\"");

#line default
#line hidden
#nullable disable
#nullable restore
#line (64, 55) - (74, 38) "ShopFloorInterface.Module/Views/Assignments/FillItem.cshtml"
// Builds state-messages from 15 parts, matching the last argument here and the 15 calls below.
// They join into { locationOpened: $ctrl.currentStorageDevice.allowsConfirm ? '…' : '…',
// locationCode:'…' }, so the browser, not the server, picks the confirm or close message.
BeginWriteAttribute("state-messages", "\r\n                                        state-messages=\"", 1689, "\"", 2259, 15);
WriteAttributeValue("", 1747, "{", 1747, 1, true);
WriteAttributeValue(" \r\n                                            ", 1748, "locationOpened:", 1795, 62, true);
// Parts flagged true are written as they stand, and each part's first argument is the whitespace
// put in front of it.
WriteAttributeValue(" ", 1810, "$ctrl.currentStorageDevice.allowsConfirm", 1811, 41, true);
WriteAttributeValue(" ", 1851, "?", 1852, 2, true);
WriteAttributeValue("\r\n                                                ", 1853, "'", 1903, 51, true);
WriteAttributeValue("", 1904, Html.Raw(JavaScriptEncoder.Default.Encode(ServerResources.FillItemAndConfirm)), 1904, 79, false);
WriteAttributeValue("", 1983, "'", 1983, 1, true);
WriteAttributeValue(" ", 1984, ":", 1985, 2, true);
WriteAttributeValue("\r\n                                                ", 1986, "'", 2036, 51, true);
// Message used when the device does not allow confirming, encoded the same way. The ',' written
// right after it separates the two object keys.
WriteAttributeValue("", 2037, Html.Raw(JavaScriptEncoder.Default.Encode(ServerResources.FillItemAndClose)), 2037, 77, false);
WriteAttributeValue("", 2114, "',", 2114, 2, true);
WriteAttributeValue("\r\n                                                ", 2116, "locationCode:'", 2166, 64, true);
// The locationCode message does not depend on allowsConfirm and is encoded like the other two.
WriteAttributeValue("", 2180, Html.Raw(JavaScriptEncoder.Default.Encode(ServerResources.UseLocationCode)), 2180, 76, false);
WriteAttributeValue("", 2256, "'", 2256, 1, true);
WriteAttributeValue(" ", 2257, "}", 2258, 2, true);
// Writes the closing quote. Without it the attribute would stay open and absorb the markup that
// follows.
EndWriteAttribute();

#line default
#line hidden
#nullable disable
#nullable restore
#line (74,40)-(110,61) "ShopFloorInterface.Module/Views/Assignments/FillItem.cshtml"
// Closes item-location-state and the body, then starts the footer. Cancel is visible only while
// $ctrl.deviceInfo.isVendingInProgress is truthy, and it is disabled while
// $ctrl.isCancellingManipulation is truthy.
WriteLiteral("></item-location-state>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n  \r\n        <div class=\"flex-item\">\r\n            <div class=\"footer-toolbar bottom\">\r\n                <button class=\"btn btn-default btn-touch btn-info inline-visibility\"\r\n                        ng-show=\"$ctrl.deviceInfo.isVendingInProgress\"\r\n                        ng-disabled=\"$ctrl.isCancellingManipulation\"\r\n                        type=\"button\"\r\n                        ng-click=\"$ctrl.cancel()\">\r\n                    <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span>\r\n                    ");
#nullable restore
#line (112, 21) - (112, 90) "ShopFloorInterface.Module/Views/Assignments/FillItem.cshtml"
Write(ServerResources.Cancel);

#line default
#line hidden
#nullable disable
#nullable restore
#line (112,93)-(122,108) "ShopFloorInterface.Module/Views/Assignments/FillItem.cshtml"
// A fill spacer pushes Confirm to the right. ng-if keeps Confirm only when allowsConfirm and
// $ctrl.isCurrentLocationOpen are both truthy, so an open location on a device with allowsConfirm
// false shows no Confirm.
WriteLiteral("\r\n                </button>\r\n\r\n                <div class=\"flex-item fill\"></div>\r\n\r\n                <button class=\"btn btn-default btn-touch btn-primary\"\r\n                        ng-if=\"$ctrl.currentStorageDevice.allowsConfirm && $ctrl.isCurrentLocationOpen\"\r\n                        ng-disabled=\"$ctrl.isCancellingManipulation\"\r\n                        type=\"button\"\r\n                        ng-click=\"$ctrl.confirm()\">\r\n                    <span class=\"fa-solid fa-check ssicon ssicon-ok\"></span>\r\n                    ");
#nullable restore
#line (124, 21) - (124, 92) "ShopFloorInterface.Module/Views/Assignments/FillItem.cshtml"
Write(ServerResources.Confirm);

#line default
#line hidden
#nullable disable
#nullable restore
#line (124,95)-(133,23) "ShopFloorInterface.Module/Views/Assignments/FillItem.cshtml"
// Closes the footer, the panel and the section opened by the first write.
WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n\r\n</section>");

#line default
#line hidden
#nullable disable
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Provides Html.Raw for the state-messages values. It is set through dependency injection
        /// before ExecuteAsync runs.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
