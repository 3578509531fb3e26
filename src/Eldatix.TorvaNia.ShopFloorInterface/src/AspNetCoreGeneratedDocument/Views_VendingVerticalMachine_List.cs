/*
 * Renders the page that lists storage modules as selectable tiles, each showing location usage,
 * tray coverage and, when shelves exist, its shelf layout. ExecuteAsync writes fixed markup and
 * HTML-encoded resource strings in document order with no tag helpers, taking the shelf names from
 * Resources.GlobalResources and every other label from Resources.ServerResources. All per-module
 * values come from AngularJS bindings against a controller that supplies loadPromise,
 * storageModules, currentStorageModule, hasShelves, onSelectModule, cancel and confirm. Most of
 * those bindings are one-time (::) bindings, which stop updating once they have a defined value.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using Resources = global::Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
    #line hidden
    using System.Collections.Generic;
    using System.Runtime.Loader;
    using System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    #nullable restore
    #line (1,8)-(2,10) "/Views/VendingVerticalMachine/List.cshtml"
 using Eldatix.TorvaNia.ShopFloorInterface.Resources; 

#line default
#line hidden
#nullable disable
    
    #nullable restore
#line (4,11)-(5,78) "/Views/_ViewImports.cshtml"
 using Microsoft.AspNetCore.Razor; 
 using Microsoft.AspNetCore.Mvc.TagHelpers;

#line default
#line hidden
#nullable disable
    // Source hashes of this view and of the shared imports file, used the same way as in the other
    // views.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3aeb12c36e9aeac4dec9b47a1f27c37f1386d8f13f9a38f73840802bc7cf2fb0", @"/Views/VendingVerticalMachine/List.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/VendingVerticalMachine/List.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_VendingVerticalMachine_List : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page in one pass with nothing awaited, so warning 1998 is switched off.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // cg-busy is bound to $ctrl.loadPromise, the promise for the module list.
            WriteLiteral("\r\n<section name=\"trayList\"\r\n         cg-busy=\"$ctrl.loadPromise\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir\">\r\n        <div class=\"flex-panel coldir fill module-page-box\">\r\n            <div class=\"module-page-header\">\r\n                <div class=\"page-label\">\r\n                    <span>");
#nullable restore
#line (12,27)-(12,104) "/Views/VendingVerticalMachine/List.cshtml"
                     Write(Resources.ServerResources.ManageLocations);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span>\r\n                    <span class=\"sub-label\">");
#nullable restore
#line (13,47)-(13,123) "/Views/VendingVerticalMachine/List.cshtml"
                                        Write(Resources.ServerResources.SelectTray);

#line default
#line hidden
#nullable disable
            // There is one tile per storageModules entry, and ids come from the repeat index. The
            // first tile's container is tray0 and its counts are locationCount0 and
            // locationOccupied0, which the data-for attributes point to. A tile is active only
            // when it is the same object as currentStorageModule, because == on objects compares
            // references. A copy with equal fields would therefore not highlight, and clicking
            // passes the module object itself to onSelectModule.
            WriteLiteral(@"</span>                    
                </div>

            </div>

            <div class=""flex-item fill section-separator"">
                <div id=""trayList"" class=""flex-item-content scroll-vertically"">
                    <div class=""item-selector h-100"">
                        <div class=""item w-100 w-sm-2/5 w-md-3/5"" ng-repeat=""storageModule in $ctrl.storageModules"">
                            <div class=""item-content clearfix""
                                    id=""{{::'tray' + $index}}""
                                    ng-class=""{'active' : storageModule == $ctrl.currentStorageModule }""
                                    ng-click=""$ctrl.onSelectModule(storageModule)"">

                                    <div class=""pull-left stretch-vertically vertical-progress"">
                                        <vertical-progressbar class=""component fill""
                                                max=""::storageModule.locationCount""
                                           ");
            // The left bar takes locationCount as max and locationOccupied as value, so a module
            // with 40 locations and 10 occupied gets max 40 and value 10. Both are one-time
            // bindings, so later changes to these counts on the same object are not shown.
            WriteLiteral("     value=\"::storageModule.locationOccupied\"></vertical-progressbar>            \r\n                                    </div>\r\n                                    <div class=\"pull-left tray-module-container\">\r\n                                        <div class=\"text-center text-truncate\"\r\n                                              data-for-container=\"{{::\'tray\' + $index}}\">{{ ::storageModule.name }}</div>\r\n\r\n                                        <div class=\"clearfix tray-module-detail-container\">\r\n                                            <div class=\"pull-left w-50\">\r\n                                                <span class=\"text-label\" data-for=\"{{::\'locationCount\' + $index}}\">");
#nullable restore
#line (39,132)-(39,195) "/Views/VendingVerticalMachine/List.cshtml"
                                                                                Write(Resources.ServerResources.Locations);

#line default
#line hidden
#nullable disable
            WriteLiteral(@":</span>                                            
                                                <span id=""{{ ::'locationCount' + $index }}"">{{::storageModule.locationCount}}</span>
                                                <div>
                                                    <span class=""text-label"" data-for=""{{::'locationOccupied' + $index}}"">");
#nullable restore
#line (42,125)-(42,190) "/Views/VendingVerticalMachine/List.cshtml"
                                                                                    Write(Resources.ServerResources.Occupied);

#line default
#line hidden
#nullable disable
            // ng-switch on isGridLayout: a value of true shows the grid-layout text in place of a
            // figure, and any other value shows trayCoverage through the percentFormat filter with
            // 0 as its argument.
            WriteLiteral(@":</span>                                            
                                                    <span id=""{{::'locationOccupied' + $index}}"">{{::storageModule.locationOccupied}}</span>
                                                </div>                                            
                                            </div>
                                            <div class=""pull-right w-50"">
                                                <div ng-switch=""::storageModule.isGridLayout"">
                                                    <span class=""text-label"" data-for=""{{::'trayCoverage' + $index}}"">");
#nullable restore
#line (47,125)-(47,190) "/Views/VendingVerticalMachine/List.cshtml"
                                                                                    Write(Resources.ServerResources.TrayCoverage);

#line default
#line hidden
#nullable disable
            WriteLiteral(":</span>\r\n                                                    <span ng-switch-when=\"true\"\r\n                                                            id=\"{{::\'trayCoverage\' + $index}}\">");
#nullable restore
#line (49,104)-(49,177) "/Views/VendingVerticalMachine/List.cshtml"
                                                                                                                     Write(Resources.ServerResources.GridLocationLayout);

#line default
#line hidden
#nullable disable
            // The layout row is rendered only if hasShelves is truthy when first evaluated. A
            // shelfCount of 1, 2 or 3 picks the single, double or triple name from
            // GlobalResources. Any other count matches no case, and since there is no default
            // case, only the label remains.
            WriteLiteral(@"</span>                                                    
                                                    <span ng-switch-default
                                                            id=""{{::'trayCoverage' + $index}}"">{{::storageModule.trayCoverage | percentFormat : 0}}</span>
                                                </div>

                                                <div ng-if=""::$ctrl.hasShelves"">
                                                    <div ng-switch=""::storageModule.shelfCount"">
                                                        <span class=""text-label"" data-for=""{{::'shelfCount' + $index}}"">");
#nullable restore
#line (54,124)-(54,187) "/Views/VendingVerticalMachine/List.cshtml"
                                                                                    Write(Resources.ServerResources.Layout);

#line default
#line hidden
#nullable disable
            WriteLiteral(":</span>\r\n                                                        <span ng-switch-when=\"1\" id=\"{{::\'shelfCount\' + $index}}\">");
#nullable restore
#line (55,118)-(55,187) "/Views/VendingVerticalMachine/List.cshtml"
                                                                                 Write(Resources.GlobalResources.SingleShelf);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span>\r\n                                                        <span ng-switch-when=\"2\" id=\"{{::\'shelfCount\' + $index}}\">");
#nullable restore
#line (56,118)-(56,187) "/Views/VendingVerticalMachine/List.cshtml"
                                                                                 Write(Resources.GlobalResources.DoubleShelf);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span>\r\n                                                        <span ng-switch-when=\"3\" id=\"{{::\'shelfCount\' + $index}}\">");
#nullable restore
#line (57,118)-(57,187) "/Views/VendingVerticalMachine/List.cshtml"
                                                                                 Write(Resources.GlobalResources.TripleShelf);

#line default
#line hidden
#nullable disable
            // The right bar shows trayCoverage and is given no max attribute, unlike the left bar.
            WriteLiteral(@"</span>
                                                    </div> 
                                                </div>
                                            </div>
                                        </div>                                              
                                    </div>
                                    <div class=""pull-right stretch-vertically vertical-progress"">
                                        <vertical-progressbar class=""component fill""
                                                value=""::storageModule.trayCoverage""></vertical-progressbar>            
                                    </div>
                            </div>
                        </div>
                    </div>
                </div>
            </div>
            <div class=""flex-item end"">
                <shell-container-scroll class=""component"" selector=""'#trayList'"" />
            </div>
        </div>

        <div class=""footer"">
            <div class=");
            // This literal continues the class attribute opened at the end of the previous write,
            // so the two writes must stay adjacent for the markup to be valid.
            WriteLiteral("\"footer-toolbar\">\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        data-ng-click=\"$ctrl.cancel()\">\r\n                    <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span> ");
#nullable restore
#line (72,87)-(72,158) "/Views/VendingVerticalMachine/List.cshtml"
                                                                                 Write(Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            // Manage Tray stays disabled until a module is selected. The check is
            // currentStorageModule == null, which in an AngularJS expression is also true for
            // undefined.
            WriteLiteral(@"
                </button>
                <div class=""flex-item fill""></div>     
                <button class=""btn btn-navigation""
                        type=""button""
                        ng-disabled=""$ctrl.currentStorageModule == null""
                        ng-click=""$ctrl.confirm()"">
                    <span class=""fa-solid fa-play ssicon ssicon-proceed""></span> ");
#nullable restore
#line (78,87)-(78,163) "/Views/VendingVerticalMachine/List.cshtml"
                                                                                 Write(Resources.ServerResources.ManageTray);

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// The view activator sets these before ExecuteAsync runs.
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
