#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line hidden
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    #nullable restore
    #line (1,2)-(1,60) 1 "/Views/Inventory/GroupInventory.cshtml"
 using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources; 

#line default
#line hidden
#nullable disable
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"020dbbbe9bdc2e3bb3e03d2f606ff6dff7e9c7b7ec2b1eee1c696d501fcaafe9", @"/Views/Inventory/GroupInventory.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", @"/Views/Inventory/GroupInventory.cshtml")]
    #nullable restore
    internal sealed class Views_Inventory_GroupInventory : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n<section name=\"inventoryGroup\"\r\n         cg-busy=\"$ctrl.resourcePromise\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir module-page-box\">\r\n        <div class=\"module-page-header\">\r\n            <div class=\"page-label fill\">\r\n                <span>");
#nullable restore
#line 8 "/Views/Inventory/GroupInventory.cshtml"
                 Write(ServerResources.InventoryOf);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span><span class=\"sub-label\">{{$ctrl.storageModule}}</span>\r\n            </div>\r\n\r\n            <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                    type=\"button\"\r\n                    ng-click=\"$ctrl.openSortSelector()\"");
            BeginWriteAttribute("title", "\r\n                    title=\"", 617, "\"", 669, 1);
#nullable restore
#line 14 "/Views/Inventory/GroupInventory.cshtml"
WriteAttributeValue("", 646, ServerResources.SortBy, 646, 23, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(@"
                    disable-focus>
                <i class=""fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes""></i>
            </button>

            <text-filter filter=""$ctrl.filter"" 
                         class=""text-filter""
                         on-filter-changed=""$ctrl.onFilter(filter)""></text-filter>              
        </div>

        <div class=""flex-item fill section-separator"">
            <div class=""flex-item-content"">
                <div id=""imageList""
                        ui-grid=""$ctrl.gridOptions""
                        ui-grid-selection
                        style=""height: 100%""
                        grid-resize-watch=""true""
                        grid-resize=""$ctrl.onGridResized($event)"">
                </div>
            </div>
        </div>

        <div class=""flex-item end section-separator"">
                <shell-grid-scroll class=""component"" grid-element=""'imageList'"" />
        </div>

        <div class=""flex-item"">
");
            WriteLiteral(@"            <div class=""footer-toolbar bottom"">
                <button type=""button""
                        ng-show=""$ctrl.deviceInfo.isVendingInProgress""
                        ng-disabled=""$ctrl.isCancellingManipulation || $ctrl.isConfirmingManipulation""
                        ng-click=""$ctrl.cancel()""
                        class=""btn btn-default btn-touch btn-info"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span>
                    ");
#nullable restore
#line 70 "/Views/Inventory/GroupInventory.cshtml"
               Write(ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                </button>

                <button class=""btn btn-default btn-touch btn-info""
                        ng-show=""$ctrl.deviceInfo.isVendingInProgress""
                        ng-disabled=""!$ctrl.isCurrentLocationOpen""
                        ng-if=""$ctrl.isConfirmVisible""
                        type=""button""
                        ng-click=""$ctrl.confirm()"">
                    <span class=""fa-solid fa-check ssicon ssicon-ok""></span>
                    ");
#nullable restore
#line 79 "/Views/Inventory/GroupInventory.cshtml"
               Write(ServerResources.Confirm);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                </button>

                <button class=""btn btn-default btn-touch btn-info""
                        ng-if=""!$ctrl.lotNumberCell.unused && $ctrl.deviceInfo.isVendingInProgress""
                        ng-disabled=""$ctrl.selectedLocation.isSerialized || !$ctrl.selectedLocation.hasLotNumbersTracking || $ctrl.isCancellingManipulation || $ctrl.isConfirmingManipulation""
                        type=""button""
                        ng-click=""$ctrl.onSetLotNumber($ctrl.selectedLocation)"">
                    <span class=""fa-solid fa-tags ssicon ssicon-lotnumber""></span>
                    ");
#nullable restore
#line 88 "/Views/Inventory/GroupInventory.cshtml"
               Write(GlobalResources.SetLotNumber);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                </button>                

                <div class=""flex-item fill""></div>                

                <div class=""primary-icon-container""
                     ng-if=""!$ctrl.isConfirmVisible"">
                    <span class=""fa-solid fa-arrow-up-right-from-square ssicon ssicon-opened""></span>
                    <div ng-if=""$ctrl.isDoorDevice"">");
#nullable restore
#line 95 "/Views/Inventory/GroupInventory.cshtml"
                                               Write(ServerResources.CloseDoorToContinue);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\r\n                    <div ng-if=\"!$ctrl.isDoorDevice && $ctrl.isControlledStorageModule\">");
#nullable restore
#line 96 "/Views/Inventory/GroupInventory.cshtml"
                                                                                  Write(ServerResources.CloseDrawerToContinue);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\r\n                    <div ng-if=\"!$ctrl.isDoorDevice && !$ctrl.isControlledStorageModule\">");
#nullable restore
#line 97 "/Views/Inventory/GroupInventory.cshtml"
                                                                                      Write(ServerResources.CloseLocationToContinue);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>                    \r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</section>");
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
