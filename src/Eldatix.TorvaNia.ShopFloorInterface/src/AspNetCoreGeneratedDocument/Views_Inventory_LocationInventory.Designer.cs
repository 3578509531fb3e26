#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line hidden
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    #nullable restore
    #line (1,2)-(1,60) 1 "/Views/Inventory/LocationInventory.cshtml"
 using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources; 

#line default
#line hidden
#nullable disable
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"fae8bf5d9441e9ab02e168f8eae1035babdaaee4a8fa76711eb5571ad7139e6d", @"/Views/Inventory/LocationInventory.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", @"/Views/Inventory/LocationInventory.cshtml")]
    #nullable restore
    internal sealed class Views_Inventory_LocationInventory : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral(@"
<section name=""inventoryLocation""
         ng-form
         class=""stretch-vertically form-horizontal module-page inventory-location""
         cg-busy=""$ctrl.resourcePromise"">

    <div class=""flex-panel coldir module-page-box"">
        <div class=""module-page-header"">
            <div class=""page-label"">
                <span>");
#nullable restore
#line 9 "/Views/Inventory/LocationInventory.cshtml"
                 Write(ServerResources.InventoryOfItem);

#line default
#line hidden
#nullable disable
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
                                 ng-if=""($ctrl.currentLocation.isSerialized ? $ctrl.isConfirmVisible : $ctrl.isCurrentLocationOpen) && $ctrl.currentLocation.manipulationGroupId == null""""");
            WriteLiteral(">\r\n\r\n                                <div class=\"form-group text-center\">\r\n                                    <span data-for=\"expectedQuantity\" class=\"text-label\">");
#nullable restore
#line 25 "/Views/Inventory/LocationInventory.cshtml"
                                                                                    Write(ServerResources.ExpectedQty);

#line default
#line hidden
#nullable disable
            WriteLiteral(@":</span>
                                    <span id=""expectedQuantity"">{{ $ctrl.currentLocation.expectedQuantity }}</span>
                                    <div ng-if=""$ctrl.currentLocation.isDurable"">
                                        <span data-for=""locationRule"" class=""text-label"">");
#nullable restore
#line 28 "/Views/Inventory/LocationInventory.cshtml"
                                                                                      Write(ServerResources.ItemStatus);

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
#line 34 "/Views/Inventory/LocationInventory.cshtml"
                                                        Write(ServerResources.EnterQty);

#line default
#line hidden
#nullable disable
            WriteLiteral(@":</label>

                                    <div class=""qty-spinner-container m-auto"">
                                        <number-spinner class=""spinner component inline""
                                                        name=""realQuantity""
                                                        ng-model=""$ctrl.currentLocation.realQuantity""
                                                        required
                                                        min-value=""0""
                                                        max-value=""999999""
                                                        default-value=""0""
                                                        decimal-places=""0""
                                                        ng-disabled=""$ctrl.currentLocation.isCancelled || $ctrl.isCancellingManipulation""></number-spinner>
                                    </div>
                                </div>
                            </div>
                    ");
            WriteLiteral(@"    </div>
                    </div>

                    <div class=""col-sm-5 row-sm-10 row-xs-4"">
                        <item-location-state class=""component fill""
                                        item-location=""$ctrl.currentLocation""
                                        storage-device=""$ctrl.currentStorageDevice""
                                        state-messages=""{
                                            locationOpened: $ctrl.locationOpenMessage,
                                            locationClosed: $ctrl.locationClosedMessage
                                        }"">
                                <div class=""flex-panel autosize hcenter wrap"">                                        
                                    <div class=""location-state-field"">
                                        <label class=""control-label""
                                            for=""quantity"">");
#nullable restore
#line 58 "/Views/Inventory/LocationInventory.cshtml"
                                                   Write(ServerResources.Quantity);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"</label>
                                        <div id=""quantity""
                                            class=""location-state-value"">{{ $ctrl.currentLocation.isSerialized && $ctrl.currentLocation.isConfirmed ? $ctrl.currentLocation.realQuantity : $ctrl.currentLocation.quantity }}</div>
                                    </div>

                                    <div class=""location-state-field""
                                        ng-if=""$ctrl.currentLocation.isDurable"">
                                        <label class=""control-label""
                                                for=""locationRule"">");
#nullable restore
#line 64 "/Views/Inventory/LocationInventory.cshtml"
                                                               Write(GlobalResources.Status);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"</label>
                                        <div id=""locationRule""
                                                class=""location-state-value"">{{$ctrl.currentLocation.locationRule.name}}</div>
                                    </div>
    
                                    <div class=""location-state-field""
                                        ng-if=""!$ctrl.currentLocation.isSerialized && $ctrl.currentLocation.hasLotNumbersTracking"">
                                        <label class=""control-label""
                                            for=""lotNumber"">");
#nullable restore
#line 70 "/Views/Inventory/LocationInventory.cshtml"
                                                       Write(GlobalResources.LotNumber);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"</label>

                                        <div ng-switch=""$ctrl.currentLocation.realQuantity > 0 && ($ctrl.currentLocation.lotNumber == null || $ctrl.currentLocation.lotNumber.length <= 0)"">
                                            <div class=""location-state-value"" ng-switch-when=""true"">
                                                <span class=""fa-solid fa-circle-exclamation ssicon ssicon-report_problem""></span>
                                                <span id=""lotNumber"" class=""ml-2""> - </span>
                                            </div>    
                                            <div id=""lotNumber"" ng-switch-default class=""location-state-value"">{{ $ctrl.currentLocation.lotNumber | ifNull:'-' }}</div>
                                        </div>  
                                    </div>
                                </div>
                        </item-location-state>
                    </div>
                </div>
            </div>
        </div>
");
            WriteLiteral(@"
        <div class=""flex-item"">
            <div class=""footer-toolbar bottom"">
                <button class=""btn btn-default btn-touch btn-info""
                        ng-show=""$ctrl.deviceInfo.isVendingInProgress""
                        ng-disabled=""$ctrl.isCancellingManipulation""
                        type=""button""
                        ng-click=""$ctrl.cancel()"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span>
                    ");
#nullable restore
#line 99 "/Views/Inventory/LocationInventory.cshtml"
               Write(ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                </button>
                <button class=""btn btn-default btn-touch btn-info""
                        ng-if=""!$ctrl.currentLocation.isSerialized && $ctrl.currentLocation.hasLotNumbersTracking && $ctrl.isCurrentLocationOpen""
                        ng-disabled=""$ctrl.isCancellingManipulation || $ctrl.currentLocation.realQuantity <= 0""
                        type=""button""
                        ng-click=""$ctrl.onSetLotNumber($ctrl.currentLocation)"">
                    <span class=""fa-solid fa-tags ssicon ssicon-lotnumber""></span>
                    ");
#nullable restore
#line 106 "/Views/Inventory/LocationInventory.cshtml"
               Write(GlobalResources.SetLotNumber);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                </button>

                <div class=""flex-item fill""></div>

                <button type=""button""
                        ng-disabled=""inventoryLocation.realQuantity.$invalid""
                        ng-show=""$ctrl.isConfirmVisible""
                        ng-click=""$ctrl.onConfirm()""
                        class=""btn btn-default btn-touch btn-primary inline-visibility"">
                    <span class=""fa-solid fa-check ssicon ssicon-ok""></span> ");
#nullable restore
#line 116 "/Views/Inventory/LocationInventory.cshtml"
                                                                      Write(ServerResources.Confirm);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                </button>
            </div>
        </div>

    </div>
</section>");
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;

        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;

        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;

        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;

        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
