/*
 * Renders the recycle step for a controlled storage location as a fixed HTML fragment for an
 * AngularJS component reached through $ctrl. The right column hosts an item-location-state
 * component that receives the current location, the storage device and a set of state messages.
 * Those messages are localized strings embedded as JavaScript string literals inside an Angular
 * expression. The footer offers Cancel and Confirm, and each is shown only in certain device and
 * location states. No busy or error handler is attached here.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line (1,2)-(1,48) "/Views/Recycle/RecycleLocationControlled.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Resources;

#line default
#line hidden
#nullable disable
#nullable restore
#line (2,2)-(2,40) "/Views/Recycle/RecycleLocationControlled.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface;

#line default
#line hidden
#nullable disable
#nullable restore
#line (3,2)-(3,55) "/Views/Recycle/RecycleLocationControlled.cshtml"
using static Eldatix.TorvaNia.Core.Runtime.AppConfig;

#line default
#line hidden
#nullable disable
#nullable restore
#line (4,2)-(4,54) "/Views/Recycle/RecycleLocationControlled.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Utility;

#line default
#line hidden
#nullable disable
#nullable restore
#line (5,2)-(5,49) "/Views/Recycle/RecycleLocationControlled.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Models;

#line default
#line hidden
#nullable disable
#nullable restore
#line (6,2)-(6,35) "/Views/Recycle/RecycleLocationControlled.cshtml"
using Microsoft.AspNetCore.Mvc.Localization;

#line default
#line hidden
#nullable disable
#nullable restore
#line (7,2)-(7,51) "/Views/Recycle/RecycleLocationControlled.cshtml"
using Eldatix.TorvaNia.ShopFloorInterface.Web.UI.ModelExpressionAccessor;

#line default
#line hidden
#nullable disable
    // Pairs a SHA-256 hash with each view path this class depends on, including the shared
    // imports, and gives the identifier the runtime uses for the view.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"e0d0bb7eb4030293b454d131b17ff838be75b25ba9f5f3721fe0288d9674a66c", @"/Views/Recycle/RecycleLocationControlled.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Recycle/RecycleLocationControlled.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_Recycle_RecycleLocationControlled : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Completes synchronously, since nothing is awaited. Several literal pieces end inside a
        /// quoted JavaScript string, so each encoded Write must stay between the same two pieces.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Write HTML-encodes the page title placed in the header span.
            WriteLiteral("\r\n<div name=\"recycleLocationStorage\"\r\n     class=\"stretch-vertically form-horizontal module-page\">\r\n    <div class=\"flex-panel coldir module-page-box\">\r\n        <div class=\"module-page-header\">\r\n            <div class=\"page-label\">\r\n                <span>");
#nullable restore
#line (8,23)-(8,58) "/Views/Recycle/RecycleLocationControlled.cshtml"
Write(Resources.ServerResources.RecycleItems);

#line default
#line hidden
#nullable disable
            // The left column is emitted empty. state-messages is an Angular object expression.
            // locationOpened takes the confirm message when any of the four manufacturer flags on
            // $ctrl.currentStorageDevice.manufacturer is true, and the close message otherwise.
            // The piece ends just after an opening single quote.
            WriteLiteral("</span>\r\n            </div>\r\n        </div>\r\n        <div class=\"flex-item fill\">\r\n            <div class=\"flex-item-content\">\r\n                <div class=\"row stretch-vertically\">\r\n                    <div class=\"col-sm-7 row-sm-10 row-xs-3 bordered-right\">\r\n                    </div>\r\n                    <div class=\"col-sm-5 row-sm-10 row-xs-7\">\r\n                        <item-location-state class=\"component fill\"\r\n                                        item-location=\"$ctrl.currentLocation\"\r\n                                        storage-device=\"$ctrl.currentStorageDevice\"                        \r\n                                        state-messages=\"{\r\n                                                locationOpened: $ctrl.currentStorageDevice.manufacturer.isKardex || $ctrl.currentStorageDevice.manufacturer.isModulaLift || $ctrl.currentStorageDevice.manufacturer.isGalritoCompact || $ctrl.currentStorageDevice.manufacturer.isHanelLift ?\r\n                                                    \'");
#nullable restore
#line (41,52)-(41,117) "/Views/Recycle/RecycleLocationControlled.cshtml"
Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(Resources.ServerResources.FillItemAndConfirm)));

#line default
#line hidden
#nullable disable
            // Closes the first string and adds the ternary's else branch, again ending on an
            // opening quote.
            WriteLiteral("\' :\r\n                                                    \'");
#nullable restore
#line (42,55)-(42,118) "/Views/Recycle/RecycleLocationControlled.cshtml"
// Encoded the same way as the confirm message, so the text stays inside its JavaScript string
// literal.
Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(Resources.ServerResources.FillItemAndClose)));

#line default
#line hidden
#nullable disable
            // Closes the locationOpened value and opens the string for the locationCode message.
            WriteLiteral("\',\r\n                                                locationCode:\'");
#nullable restore
#line (43,65)-(43,128) "/Views/Recycle/RecycleLocationControlled.cshtml"
// Encoded the same way as the other two messages.
Write(Html.Raw(global::System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(Resources.ServerResources.UseLocationCode)));

#line default
#line hidden
#nullable disable
            // The Cancel button uses ng-show, so it stays in the DOM and is only hidden unless
            // $ctrl.deviceInfo.isVendingInProgress is true. It is disabled while
            // $ctrl.isCancellingManipulation is set.
            WriteLiteral("\' }\"></item-location-state>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n\r\n        <div class=\"flex-item\">\r\n            <div class=\"footer-toolbar bottom\">\r\n                <button class=\"btn btn-default btn-touch btn-info inline-visibility\"\r\n                        ng-show=\"$ctrl.deviceInfo.isVendingInProgress\"\r\n                        ng-disabled=\"$ctrl.isCancellingManipulation\"\r\n                        type=\"button\"\r\n                        ng-click=\"$ctrl.cancel()\">\r\n                    <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span>\r\n                    ");
#nullable restore
#line (56,21)-(56,49) "/Views/Recycle/RecycleLocationControlled.cshtml"
// Unlike the encoded messages, this label sits in element content, so plain HTML encoding is
// enough.
Write(Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // Confirm uses ng-if, so it exists only while the device allows confirmation and
            // $ctrl.isCurrentLocationOpen is true. It shares the Cancel button's disabled state
            // during a cancellation.
            WriteLiteral("\r\n                </button>\r\n\r\n                <div class=\"flex-item fill\"></div>\r\n\r\n                <button class=\"btn btn-default btn-touch btn-primary\"\r\n                        ng-if=\"$ctrl.currentStorageDevice.allowsConfirm && $ctrl.isCurrentLocationOpen\"\r\n                        ng-disabled=\"$ctrl.isCancellingManipulation\"\r\n                        type=\"button\"\r\n                        ng-click=\"$ctrl.confirm()\">\r\n                    <span class=\"fa-solid fa-check ssicon ssicon-ok\"></span>\r\n                    ");
#nullable restore
#line (70,21)-(70,50) "/Views/Recycle/RecycleLocationControlled.cshtml"
// Write HTML-encodes the Confirm label.
Write(Resources.ServerResources.Confirm);

#line default
#line hidden
#nullable disable
            // Closes the toolbar, panels and root div opened in the earlier pieces.
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n\r\n    </div>\r\n</div>");
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// These injected helpers are set by the runtime from dependency injection before
        /// rendering. Among them, Html provides the Raw call used for the state messages.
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
