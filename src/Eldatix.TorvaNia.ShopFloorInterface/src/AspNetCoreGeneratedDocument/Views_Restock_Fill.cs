/*
 * Renders the restock page for a single location. On the left is an item grid with a scroll
 * helper. On the right is an item-location-state component showing expected quantity, status,
 * restock quantity and lot number, and the footer holds cancel, inventory and confirm buttons.
 * Labels come from ServerResources and GlobalResources. The state-messages attribute is assembled
 * piece by piece into an AngularJS object expression whose text values are JavaScript-encoded. All
 * visibility and enabled state is decided in the browser through $ctrl bindings such as
 * isCurrentLocationOpen, allowsConfirm and isCancellingManipulation.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
    using Eldatix.TorvaNia.ShopFloorInterface.Resources;
    using System.Text.Encodings.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Text.Json;
using Microsoft.Extensions.Options;
    /// <summary>
    /// SHA-256 hashes of Fill.cshtml and the shared imports file identify the exact sources this
    /// class corresponds to.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"eb0af946082367cce870dd3695836f5324f8ca3eabbfaf1545b4b27f5af22f08", @"/Views/Restock/Fill.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Restock/Fill.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Restock_Fill : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Warning 1998 is silenced because the method never awaits. Every write appends to the
        /// response in order, so the attribute sequence in the middle must run between its Begin
        /// and End calls without other writes in between.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // cg-busy receives an array holding the single resource promise, so the overlay stays
            // up while that promise is pending.
            WriteLiteral(@"
<div name=""restockFill""
     class=""stretch-vertically form-horizontal module-page""
     cg-busy=""[$ctrl.resourcePromise]"">

    <div class=""flex-panel coldir module-page-box"">
        <div class=""module-page-header"">
            <div class=""page-label"">
                <span>");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.RestockItems);
            WriteLiteral(@"</span>
            </div>
        </div>

        <div class=""flex-item fill"">
            <div class=""flex-item-content"">

                <div class=""row stretch-vertically"">
                    <div class=""col-sm-7 row-sm-10 row-xs-3 bordered-right"">
                        <div class=""flex-panel coldir"">
                            <div class=""flex-item fill section-separator"">
                                <div class=""flex-item-content"">
                                    <div id=""imageList""
                                        ui-grid=""$ctrl.gridOptions""
                                        style=""height: 100%;""
                                        ui-grid-selection
                                        grid-resize=""$ctrl.onGridResized()""
                                        grid-resize-watch=""true""></div>
                                </div>
                            </div>
                            <div class=""flex-item end"">
                               ");
            // This write continues the markup straight from the previous one. The "'imageList'"
            // passed to grid-element is an Angular string literal and must equal the grid's id
            // above for scrolling to work.
            WriteLiteral(@" <shell-grid-scroll class=""component"" grid-element=""'imageList'"" />
                            </div>
                        </div>
                    </div>

                    <div class=""col-sm-5 row-sm-10 row-xs-7"">
                        <item-location-state class=""component fill""
                                        item-location=""$ctrl.currentLocation""
                                        storage-device=""$ctrl.currentStorageDevice""");
            // Opens state-messages with fourteen value pieces that together form an object
            // expression. Example result: {locationOpened:
            // $ctrl.currentStorageDevice.allowsConfirm ? 'text A' : 'text B', locationCode:'text
            // C'}. The offsets are positions in the view source and play no part in the emitted
            // text.
            BeginWriteAttribute("state-messages", "                        \r\n                                        state-messages=\"", 1901, "\"", 2490, 14);
            WriteAttributeValue("", 1983, "{", 1983, 1, true);
            // Each piece's prefix carries the whitespace that sat before it in the source, so the
            // emitted attribute keeps the same line breaks and spacing.
            WriteAttributeValue(" \r\n                                            ", 1984, "locationOpened:", 2031, 62, true);
// The ternary picks the message for an opened location from the device's allowsConfirm flag. This
// is the same flag that decides whether the Confirm button further down is shown.
WriteAttributeValue(" ", 2046, "$ctrl.currentStorageDevice.allowsConfirm", 2047, 41, true);
            WriteAttributeValue(" ", 2087, "?", 2088, 2, true);
            WriteAttributeValue("\r\n                                                ", 2089, "'", 2139, 51, true);
WriteAttributeValue("", 2140, Html.Raw(JavaScriptEncoder.Default.Encode(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.FillItemAndConfirm)), 2140, 79, false);
            WriteAttributeValue("", 2219, "'", 2219, 1, true);
            WriteAttributeValue(" ", 2220, ":", 2221, 2, true);
            WriteAttributeValue("\r\n                                                ", 2222, "'", 2272, 51, true);
// This is the false branch of the ternary, used when the device does not allow confirmation. The
// closing "'," that follows ends this literal and separates it from the next key.
WriteAttributeValue("", 2273, Html.Raw(JavaScriptEncoder.Default.Encode(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.FillItemAndClose)), 2273, 77, false);
            WriteAttributeValue("", 2350, "',", 2350, 2, true);
            // The locationCode message is unconditional and goes through the same encode-then-Raw
            // treatment. The final "'}" closes both the literal and the object.
            WriteAttributeValue("\r\n                                            ", 2352, "locationCode:'", 2398, 60, true);
WriteAttributeValue("", 2412, Html.Raw(JavaScriptEncoder.Default.Encode(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.UseLocationCode)), 2412, 76, false);
            WriteAttributeValue("", 2488, "'}", 2488, 2, true);
            // Closing here writes the suffix quote. Any value piece added after this call would be
            // written as plain page text instead of belonging to the attribute.
            EndWriteAttribute();
            WriteLiteral(">\r\n\r\n                            <div class=\"flex-panel autosize hcenter wrap\">\r\n                                <div class=\"location-state-field\">\r\n                                    <label class=\"control-label\"\r\n                                           for=\"expectedQuantity\">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.GlobalResources.ExpectedQuantityBeforeRestock);
            // Quantities are Angular interpolations evaluated in the browser; this view receives
            // no model, so the server never sees these numbers.
            WriteLiteral(@"</label>
                                    <div id=""expectedQuantity""
                                         class=""location-state-value"">{{$ctrl.currentLocation.availableQuantity}}</div>
                                </div>

                                <div class=""location-state-field""
                                     ng-if=""$ctrl.currentLocation.isDurable"">
                                    <label class=""control-label""
                                            for=""locationRule"">");
            // The status field exists only for durable locations. ng-if removes it from the DOM
            // otherwise, so the remaining fields reflow in the wrapping panel.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.GlobalResources.Status);
            WriteLiteral(@"</label>
                                    <div id=""locationRule""
                                            class=""location-state-value"">{{$ctrl.currentLocation.locationRule.name}}</div>
                                </div>

                               <div class=""location-state-field"">
                                    <label class=""control-label""
                                           for=""quantity"">");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.GlobalResources.RestockQuantity);
            WriteLiteral(@"</label>
                                    <div id=""quantity""
                                         class=""location-state-value"">{{$ctrl.currentLocation.quantity}}</div>
                                </div>

                               <div class=""location-state-field""
                                    ng-if=""!$ctrl.currentLocation.isSerialized && $ctrl.currentLocation.hasLotNumbersTracking"">
                                    <label class=""control-label""
                                           for=""lotNumber"">");
            // Lot number is shown only for a non-serialized item with lot tracking. For example,
            // isSerialized false and hasLotNumbersTracking true shows it. The ifNull filter prints
            // '-' when the lot number is absent.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.GlobalResources.LotNumber);
            WriteLiteral(@"</label>
                                    <div id=""lotNumber""
                                         class=""location-state-value"">{{$ctrl.currentLocation.lotNumber | ifNull:'-'}}</div>
                                </div>
                            </div>                                        
                        </item-location-state>
                    </div>
                </div>
            </div>
        </div>
 
        <div class=""flex-item"">
            <div class=""footer-toolbar bottom"">
                <button class=""btn btn-default btn-touch btn-info inline-visibility""
                        type=""button""
                        ng-disabled=""$ctrl.isCancellingManipulation""
                        ng-show=""$ctrl.deviceInfo.isVendingInProgress""
                        ng-click=""$ctrl.cancel()"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span>");
            // Cancel uses ng-show, so it stays in the DOM and only hides when no vending is in
            // progress. It is disabled while a cancellation is already running, which stops
            // repeated clicks.
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Cancel);
            // The inventory button combines both mechanisms. ng-if drops it entirely when
            // inventory during restock is not allowed, and ng-show hides it unless the location is
            // open and vending is in progress.
            WriteLiteral(@"
                </button>

                <button class=""btn btn-default btn-touch btn-info inline-visibility""
                        ng-if=""$ctrl.canPerformInventoryDuringRestock""
                        type=""button""
                        ng-disabled=""$ctrl.isCancellingManipulation""
                        ng-show=""$ctrl.isCurrentLocationOpen && $ctrl.deviceInfo.isVendingInProgress""
                        ng-click=""$ctrl.onLocationInventory()"">
                    <span class=""fa-solid fa-inbox ssicon ssicon-inventory""></span>");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.InventoryLocation);
            // Confirm appears only when the device allows confirmation and the location is open.
            // This matches the ternary in state-messages, which shows the confirm-style message
            // for such devices.
            WriteLiteral(@"
                </button>                

               <div class=""flex-item fill""></div>

                <button class=""btn btn-default btn-touch btn-primary""
                        ng-if=""$ctrl.currentStorageDevice.allowsConfirm && $ctrl.isCurrentLocationOpen""
                        ng-disabled=""$ctrl.isCancellingManipulation""
                        type=""button""
                        ng-click=""$ctrl.confirm()"">
                    <span class=""fa-solid fa-check ssicon ssicon-ok""></span>
                    ");
            Write(Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources.Confirm);
            WriteLiteral("\r\n                </button>                \r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>\r\n\r\n\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Html is populated at activation and is required by the Html.Raw calls that build
        /// state-messages. Rendering without it set would fail at the first encoded message.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
