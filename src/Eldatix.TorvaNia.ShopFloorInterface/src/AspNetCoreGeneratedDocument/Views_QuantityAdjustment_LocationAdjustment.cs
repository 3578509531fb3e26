/*
 * Renders the page where one storage location's quantity is checked and changed. It has a grid on
 * the left, a conditional quantity editor below it, a location-state panel on the right, and a
 * footer with cancel, lot-number and confirm buttons. ExecuteAsync writes fixed HTML and localized
 * labels in document order. Every condition, value and action is an AngularJS expression evaluated
 * against $ctrl, mostly its currentLocation object. The section is also an AngularJS form, and the
 * quantity spinner registers in it as realQuantity, which is how the confirm button learns whether
 * the entered quantity is valid.
 */
namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc.ApplicationParts;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;

    
    #nullable restore
#line 1 "/Views/QuantityAdjustment/LocationAdjustment.cshtml"
using Resources = Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;

#line default
#line hidden
    // The checksums are SHA-256 hashes of this view's file and the shared imports file. The
    // identifier is the path the page is found by.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"1e016673cfb32918bc87455fcd14c342eef7cfc0c5deec9ec598d79f216a9a39", @"/Views/QuantityAdjustment/LocationAdjustment.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/QuantityAdjustment/LocationAdjustment.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_QuantityAdjustment_LocationAdjustment : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Output order equals call order. Because there is no await, warning 1998 is suppressed
        /// and the returned task is already complete.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // Because ng-form has no value, the form takes its name from the name attribute and is
            // published on the scope as quantityAdjustmentLocation. The confirm button's
            // ng-disabled reads that name, so renaming the section changes what it checks. The
            // busy overlay follows only resourcePromise.
            WriteLiteral(@"
<section name=""quantityAdjustmentLocation""
         ng-form
         class=""stretch-vertically form-horizontal module-page inventory-location""
         cg-busy=""$ctrl.resourcePromise"">

    <div class=""flex-panel coldir module-page-box"">
        <div class=""module-page-header"">
            <div class=""page-label"">
                <span>");
#nullable restore
#line 16 "/Views/QuantityAdjustment/LocationAdjustment.cshtml"
                 // Here the alias points at the Resources class itself, so lookups use a single
                 // Resources prefix, unlike the views whose alias points at the namespace.
                 Write(Resources.ServerResources.PlaceOrWithdrawItem);

#line default
#line hidden
#nullable disable
            // With more than one row, the grid fills its container; otherwise it is one row tall
            // plus a pixel. For example, rowHeight 40 gives '41px' because the numbers are added
            // before the string is appended. The editor block depends on the location type: for
            // serialized locations it follows isConfirmVisible, otherwise isCurrentLocationOpen.
            // In both cases it appears only when manipulationGroupId is null or undefined.
            WriteLiteral(@"</span>
            </div>
        </div>

        <div class=""flex-item fill"">
            <div class=""flex-item-content"">
                <div class=""row stretch-vertically"">
                    <div class=""col-sm-7 row-sm-10 row-xs-6 bordered-right"">
                        <div class=""flex-panel coldir overflow-y-auto"">
                            <div id=""imageList""
                                ui-grid=""$ctrl.gridOptions""
                                ng-style=""{ 'height': $ctrl.gridOptions.data.length > 1 ? '100%' : ($ctrl.gridOptions.rowHeight + 1 + 'px') }""
                                ui-grid-selection
                                grid-resize=""$ctrl.onGridResized()""
                                grid-resize-watch=""true""></div>

                            <div class=""my-auto text-center""
                                 ng-if=""($ctrl.currentLocation.isSerialized ? $ctrl.isConfirmVisible : $ctrl.isCurrentLocationOpen) && $ctrl.currentLocation.manipulationGroupId == null"">
");
            // The expected quantity is shown as read-only text above the editor so the operator
            // can compare it with the new value.
            WriteLiteral(@"
                                <div class=""form-group text-center"">
                                    <span data-for=""expectedQuantity"" class=""text-label"">");
#nullable restore
#line 39 "/Views/QuantityAdjustment/LocationAdjustment.cshtml"
                                                                                    Write(Resources.ServerResources.QuantityCurrent);

#line default
#line hidden
#nullable disable
            // For durable items, the location rule's name is shown next to the quantity.
            WriteLiteral(@":</span>
                                    <span id=""expectedQuantity"">{{ $ctrl.currentLocation.expectedQuantity }}</span>
                                    <div ng-if=""$ctrl.currentLocation.isDurable"">
                                        <span data-for=""locationRule"" class=""text-label"">");
#nullable restore
#line 42 "/Views/QuantityAdjustment/LocationAdjustment.cshtml"
                                                                                    Write(Resources.ServerResources.ItemStatus);

#line default
#line hidden
#nullable disable
            WriteLiteral(@":</span>
                                        <span id=""locationRule"">{{ $ctrl.currentLocation.locationRule.name }}</span>
                                    </div>                                        
                                </div>
                                <div class=""form-group-center pt-3"">
                                    <label for=""realQuantity""
                                        class=""control-label"">");
#nullable restore
#line 47 "/Views/QuantityAdjustment/LocationAdjustment.cshtml"
                                                         Write(Resources.GlobalResources.QtyNew);

#line default
#line hidden
#nullable disable
            // The spinner's required attribute lets AngularJS mark realQuantity invalid when it is
            // empty. The other attributes ask for whole numbers from 0 to 999999, defaulting to 0.
            // Editing is blocked while the location is cancelled or a cancellation is running.
            WriteLiteral(@"</label>

                                    <div class=""qty-spinner-container m-auto"">
                                        <number-spinner class=""spinner component inline""
                                                        name=""realQuantity""
                                                        ng-model=""$ctrl.currentLocation.quantity""
                                                        required
                                                        min-value=""0""
                                                        max-value=""999999""
                                                        default-value=""0""
                                                        decimal-places=""0""
                                                        ng-disabled=""$ctrl.currentLocation.isCancelled || $ctrl.isCancellingManipulation""></number-spinner>
                                    </div>
                                </div>
                            </div>
                        </div>
                    </div>

                  ");
            // The state panel receives the current location, the storage device, the expected
            // quantity, and the open and closed message texts. The fields below are passed in as
            // its content.
            WriteLiteral(@"  <div class=""col-sm-5 row-sm-10 row-xs-4"">
                        <item-location-state class=""component fill""
                                        item-location=""$ctrl.currentLocation""
                                        storage-device=""$ctrl.currentStorageDevice""
                                        quantity=""$ctrl.currentLocation.expectedQuantity""
                                        state-messages=""{
                                            locationOpened: $ctrl.locationOpenMessage,
                                            locationClosed: $ctrl.locationClosedMessage
                                        }"">

                                <div class=""flex-panel autosize hcenter wrap"">
                                    <div class=""location-state-field"">
                                        <label class=""control-label""
                                            for=""quantity"">");
#nullable restore
#line 77 "/Views/QuantityAdjustment/LocationAdjustment.cshtml"
                                                      Write(Resources.ServerResources.Quantity);

#line default
#line hidden
#nullable disable
            // Shows the entered quantity only for a serialized location that is already confirmed,
            // and the expected quantity otherwise. For example, a confirmed serialized location
            // with quantity 0 and expected 1 displays 0.
            WriteLiteral(@"</label>
                                        <div id=""quantity""
                                            class=""location-state-value"">{{ $ctrl.currentLocation.isSerialized && $ctrl.currentLocation.isConfirmed ? $ctrl.currentLocation.quantity : $ctrl.currentLocation.expectedQuantity }}</div>
                                    </div>

                                    <div class=""location-state-field""
                                        ng-if=""$ctrl.currentLocation.isDurable"">
                                        <label class=""control-label""
                                                for=""locationRule"">");
#nullable restore
#line 84 "/Views/QuantityAdjustment/LocationAdjustment.cshtml"
                                                              Write(Resources.GlobalResources.Status);

#line default
#line hidden
#nullable disable
            // The lot number field exists only for locations that are not serialized and do track
            // lot numbers.
            WriteLiteral(@"</label>
                                        <div id=""locationRule""
                                                class=""location-state-value"">{{$ctrl.currentLocation.locationRule.name}}</div>
                                    </div>
    
                                    <div class=""location-state-field""
                                        ng-if=""!$ctrl.currentLocation.isSerialized && $ctrl.currentLocation.hasLotNumbersTracking"">
                                        <label class=""control-label""
                                            for=""lotNumber"">");
#nullable restore
#line 92 "/Views/QuantityAdjustment/LocationAdjustment.cshtml"
                                                        Write(Resources.GlobalResources.LotNumber);

#line default
#line hidden
#nullable disable
            // The switch is true when the quantity is positive and the lot number is missing or
            // empty. For example, quantity 5 with lotNumber '' shows the warning icon and a dash,
            // while quantity 0 falls to the default branch through ifNull with '-'. Only the
            // matching branch is in the DOM, so the repeated id lotNumber is never rendered twice.
            WriteLiteral(@"</label>

                                        <div ng-switch=""$ctrl.currentLocation.quantity > 0 && ($ctrl.currentLocation.lotNumber == null || $ctrl.currentLocation.lotNumber.length <= 0)"">
                                            <div class=""location-state-value"" ng-switch-when=""true"">
                                                <span class=""fa-solid fa-circle-exclamation ssicon ssicon-report_problem""></span>
                                                <span id=""lotNumber"" class=""ml-2""> - </span>
                                            </div>    
                                            <div id=""lotNumber"" ng-switch-default class=""location-state-value"">{{ $ctrl.currentLocation.lotNumber | ifNull:'-' }}</div>
                                        </div>  
                                    </div>
                                </div

                        </item-location-state>
                    </div>
                </div>
            </div>
        </div>

");
            // The cancel button uses ng-show, so it stays in the DOM and is only hidden when no
            // vending is in progress. It is disabled while a cancellation runs.
            WriteLiteral(@"        <div class=""flex-item"">
            <div class=""footer-toolbar bottom"">
                  <button class=""btn btn-default btn-touch btn-info inline-visibility""
                        ng-show=""$ctrl.deviceInfo.isVendingInProgress""
                        ng-disabled=""$ctrl.isCancellingManipulation""
                        type=""button""
                        ng-click=""$ctrl.cancel()"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span>
                    ");
#nullable restore
#line 111 "/Views/QuantityAdjustment/LocationAdjustment.cshtml"
               Write(Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // This button is present only for an open, lot-tracked, non-serialized location. It is
            // disabled while cancelling or when the quantity is 0 or less, so a lot number can
            // only be set for a positive quantity.
            WriteLiteral(@"
                </button>
                <button class=""btn btn-default btn-touch btn-info""
                        ng-if=""!$ctrl.currentLocation.isSerialized && $ctrl.currentLocation.hasLotNumbersTracking && $ctrl.isCurrentLocationOpen""
                        ng-disabled=""$ctrl.isCancellingManipulation || $ctrl.currentLocation.quantity <= 0""
                        type=""button""
                        ng-click=""$ctrl.onSetLotNumber($ctrl.currentLocation)"">
                    <span class=""fa-solid fa-tags ssicon ssicon-lotnumber""></span>
                    ");
#nullable restore
#line 119 "/Views/QuantityAdjustment/LocationAdjustment.cshtml"
               Write(Resources.GlobalResources.SetLotNumber);

#line default
#line hidden
#nullable disable
            // Confirm follows isConfirmVisible and is disabled while realQuantity is invalid. If
            // the editor block is not rendered, the form has no realQuantity control; the
            // expression then reads undefined and the button stays enabled.
            WriteLiteral(@"
                </button>                

                <div class=""flex-item fill""></div>

                <button type=""button""
                        ng-disabled=""quantityAdjustmentLocation.realQuantity.$invalid""
                        ng-show=""$ctrl.isConfirmVisible""
                        ng-click=""$ctrl.onConfirm()""
                        class=""btn btn-default btn-touch btn-primary inline-visibility"">
                    <span class=""fa-solid fa-check ssicon ssicon-ok""></span> ");
#nullable restore
#line 127 "/Views/QuantityAdjustment/LocationAdjustment.cshtml"
                                                                        Write(Resources.ServerResources.Confirm);

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n\r\n    </div>\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These injected helpers are assigned from the request's services when the page is
        /// activated, before ExecuteAsync.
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
