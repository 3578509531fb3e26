#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line hidden
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    #nullable restore
    #line (1,2)-(1,60) 1 "/Views/Inventory/ItemList.cshtml"
 using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources; 

#line default
#line hidden
#nullable disable
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"e8c47ff1274be6b653fd8e1afe595ba18c187ba0b390e2a118120d9d32abb5f3", @"/Views/Inventory/ItemList.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", @"/Views/Inventory/ItemList.cshtml")]
    #nullable restore
    internal sealed class Views_Inventory_ItemList : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n<section name=\"inventoryItemList\"\r\n         promise-handler=\"{error:$ctrl.loadPromise}\"\r\n         cg-busy=\"[$ctrl.loadPromise, $ctrl.resourcePromise]\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir\">\r\n        <div class=\"flex-item fill\">\r\n            <div class=\"flex-item-content\">\r\n                <div class=\"flex-panel coldir module-page-box\">\r\n                    <div class=\"flex-item\">\r\n                        <div class=\"module-page-header\">\r\n                            <div class=\"page-label fill\">\r\n                                <span>");
#nullable restore
#line 10 "/Views/Inventory/ItemList.cshtml"
                                 Write(ServerResources.InventoryItemsOn);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span><span class=\"sub-label\" data-ng-bind=\"$ctrl.deviceInfo.name\"></span>\r\n                                <div class=\"description\">\r\n                                    <span ng-if=\"$ctrl.storageDeviceName != null\" class=\"description\">{{$ctrl.storageDeviceName}}</span><span ng-if=\"$ctrl.storageModuleName != null\" class=\"description\">{{$ctrl.storageModuleName}}</span>\r\n                                </div>\r\n                            </div>\r\n\r\n                            <text-filter filter=\"$ctrl.filter\" \r\n                                        class=\"text-filter\"\r\n                                        on-filter-changed=\"$ctrl.onFilter(filter)\">\r\n                                    <button class=\"btn btn-flat btn-icon-small mr-3\"");
            BeginWriteAttribute("title", "\r\n                                            title=\"", 1435, "\"", 1514, 1);
#nullable restore
#line 18 "/Views/Inventory/ItemList.cshtml"
WriteAttributeValue("", 1488, ServerResources.SelectAll, 1488, 26, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(@"
                                            type=""button""
                                            ng-click=""$ctrl.onToggleSelectAll()""
                                            disable-focus>
                                        <i class=""fa-solid fa-reply-all ssicon ssicon-select_all""></i>
                                    </button>

                                    <button class=""btn btn-flat btn-icon-small mr-3""
                                            type=""button""");
            BeginWriteAttribute("title", "\r\n                                            title=\"", 2014, "\"", 2090, 1);
#nullable restore
#line 26 "/Views/Inventory/ItemList.cshtml"
WriteAttributeValue("", 2067, ServerResources.SortBy, 2067, 23, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(@"
                                            ng-click=""$ctrl.openSortSelector()""
                                            disable-focus>
                                        <i class=""fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes""></i>
                                    </button>                                
                            </text-filter>
                        </div>
                    </div>

                    <div class=""flex-item fill section-separator"">
                        <div class=""flex-item-content"">
                            <div id=""imageList""
                                ui-grid=""$ctrl.gridOptions""
                                style=""height: 100%""
                                ui-grid-selection
                                grid-resize-watch=""true""
                                grid-resize=""$ctrl.onGridResized($event)"">
                            </div>
                        </div>
                    </div>

");
            WriteLiteral(@"                    <div class=""flex-item end"">
                        <shell-grid-scroll class=""component"" grid-element=""'imageList'"" />
                    </div>
                </div>        
            </div>
        </div>

        <div class=""footer"">
            <div class=""footer-toolbar"">
                <button class=""btn btn-navigation""
                        type=""button""
                        data-ng-click=""$ctrl.cancel()"">
                    <span class=""fa-solid fa-xmark ssicon ssicon-cancellation""></span> ");
#nullable restore
#line 74 "/Views/Inventory/ItemList.cshtml"
                                                                                 Write(ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                </button>
                <div class=""flex-item fill""></div>

                <button class=""btn btn-navigation""
                        type=""button""
                        ng-if=""$ctrl.canFilterLocations""
                        ng-click=""$ctrl.filterLocations()"">
                    <span class=""fa-solid fa-filter ssicon ssicon-advanced_filter""></span> ");
#nullable restore
#line 81 "/Views/Inventory/ItemList.cshtml"
                                                                                    Write(GlobalResources.FilterLocations);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                </button>

                <button class=""btn btn-navigation""
                        type=""button""
                        ng-if=""$ctrl.canOpenDoor""
                        ng-click=""$ctrl.openDoors()"">
                    <span class=""fa-solid fa-unlock ssicon ssicon-open-door""></span> ");
#nullable restore
#line 87 "/Views/Inventory/ItemList.cshtml"
                                                                      Write(ServerResources.OpenDoors);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                </button>

                <button class=""btn btn-navigation""
                        type=""button""
                        data-ng-disabled=""!$ctrl.canStartInventory""
                        data-ng-click=""$ctrl.startInventory()"">
                    <span class=""fa-solid fa-chevron-right ssicon ssicon-b_forward""></span> ");
#nullable restore
#line 93 "/Views/Inventory/ItemList.cshtml"
                                                                                 Write(ServerResources.InventoryStart);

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
