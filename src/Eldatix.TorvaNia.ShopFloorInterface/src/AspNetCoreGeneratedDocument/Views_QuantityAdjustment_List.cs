/*
 * Renders the location-selection page of the quantity adjustment flow as markup for an AngularJS
 * component, whose controller the markup reaches as $ctrl. ExecuteAsync writes fixed HTML with
 * WriteLiteral. Between those writes it places localized labels through Write, which HTML-encodes
 * them, or through the attribute writer for the button tooltips. Filtering, sorting, row
 * selection, busy overlays and navigation are all bound to controller members inside the markup.
 * The server side therefore keeps no state, and the output varies only with the resource strings.
 * The injected helper properties are assigned by the framework before rendering.
 */
namespace AspNetCoreGeneratedDocument
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc.ApplicationParts;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;

    
    #nullable restore
#line 1 "/Views/QuantityAdjustment/List.cshtml"
using Resources = Eldatix.TorvaNia.ShopFloorInterface.Resources;

#line default
#line hidden
    // The checksum attributes record SHA-256 hashes of this page's view file and of the shared
    // imports file, keyed by path. The identifier names the view path used to find this page.
    // CreateNewOnMetadataUpdate makes hot reload create a new type instead of patching this one.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"333f992f2b175a9cb7f6ce738ba6da78f07f1ff7d2752f8b4ddcd075d4371175", @"/Views/QuantityAdjustment/List.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/QuantityAdjustment/List.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Views_QuantityAdjustment_List : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Appends the page in strict call order, so moving a Write or WriteLiteral moves its text
        /// in the markup. There is no await, which is why warning 1998 is suppressed, so the task
        /// is already complete when the method returns.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // The busy overlay covers the page while either the load promise or the resource
            // promise is pending, and the load promise is also passed to promise-handler as its
            // error source.
            WriteLiteral("\r\n<section name=\"quantityAdjustmentList\"\r\n         promise-handler=\"{error:$ctrl.loadPromise}\"\r\n         cg-busy=\"[$ctrl.loadPromise, $ctrl.resourcePromise]\"\r\n         class=\"module-page form-horizontal\">\r\n    <div class=\"flex-panel coldir\">\r\n        <div class=\"flex-item fill\">\r\n            <div class=\"flex-item-content\">\r\n                <div class=\"flex-panel coldir module-page-box\">\r\n                    <div class=\"module-page-header\">\r\n                        <div class=\"page-label fill\">\r\n                            <span>");
#nullable restore
#line 15 "/Views/QuantityAdjustment/List.cshtml"
                             // Resources is an alias for the namespace that holds the Resources
                             // class, which is why every lookup in this view carries the doubled
                             // Resources.Resources prefix.
                             Write(Resources.Resources.ServerResources.LocationsOf);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span>\r\n                            <item-alias class=\"sub-label\" item-identification=\"$ctrl.item\"></item-alias>\r\n                            <div class=\"description\">\r\n                                <span class=\"description\">");
#nullable restore
#line 17 "/Views/QuantityAdjustment/List.cshtml"
                                                      Write(Resources.Resources.ServerResources.SelectLocationToPlaceOrWithdraw);

#line default
#line hidden
#nullable disable
            // Each name span is rendered only when its name is not null, and AngularJS's loose !=
            // also hides it for undefined. The filter buttons that follow sit inside text-filter
            // as its content.
            WriteLiteral("</span><span class=\"description\" ng-if=\"$ctrl.storageDeviceName != null\">{{$ctrl.storageDeviceName}}</span><span class=\"description\" ng-if=\"$ctrl.storageModuleName != null\">{{$ctrl.storageModuleName}}</span>                                \r\n                            </div>\r\n                        </div>\r\n\r\n                        <text-filter filter=\"$ctrl.filter.text\" \r\n                                    class=\"text-filter\"\r\n                                    on-filter-changed=\"$ctrl.onFilter(filter)\">\r\n                                <button class=\"btn btn-flat btn-icon-small mr-3\"");
            // Opens the select-all button's title attribute, and the count of 1 says one value
            // part follows. When that single value is null, Razor leaves the whole attribute out.
            BeginWriteAttribute("title", "\r\n                                        title=\"", 1500, "\"", 1575, 1);
#nullable restore
#line 25 "/Views/QuantityAdjustment/List.cshtml"
// Passing false as the literal flag makes the resource string attribute-encoded, and
// EndWriteAttribute then writes the closing quote.
WriteAttributeValue("", 1549, Resources.Resources.ServerResources.SelectAll, 1549, 26, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral("\r\n                                        type=\"button\"\r\n                                        ng-click=\"$ctrl.onToggleSelectAll()\"\r\n                                        disable-focus>\r\n                                    <i class=\"fa-solid fa-reply-all ssicon ssicon-select_all\"></i>\r\n                                </button>\r\n\r\n                                <button class=\"btn btn-flat btn-icon-small mr-3\"\r\n                                        type=\"button\"");
            BeginWriteAttribute("title", "\r\n                                        title=\"", 2047, "\"", 2119, 1);
#nullable restore
#line 32 "/Views/QuantityAdjustment/List.cshtml"
WriteAttributeValue("", 2096, Resources.Resources.ServerResources.SortBy, 2096, 23, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // The grid's id locationList must equal the string given to shell-grid-scroll below,
            // which is quoted because grid-element takes an expression. This literal stops partway
            // through a tag name, so it and the next call must stay adjacent to produce one div.
            WriteLiteral("\r\n                                        ng-click=\"$ctrl.openSortSelector()\"\r\n                                        disable-focus>\r\n                                    <i class=\"fa-solid fa-arrow-down-short-wide ssicon ssicon-sort-by-attributes\"></i>\r\n                                </button>                                \r\n                        </text-filter>\r\n                    </div>\r\n\r\n                    <div class=\"flex-item fill section-separator\">\r\n                        <div class=\"flex-item-content\">\r\n                            <div id=\"locationList\"\r\n                                 ui-grid=\"$ctrl.gridOptions\"\r\n                                 style=\"height: 100%;\"\r\n                                 ui-grid-selection\r\n                                 grid-resize-watch=\"true\"\r\n                                 grid-resize=\"$ctrl.onGridResized($event)\">\r\n                            </div>\r\n                        </div>\r\n                    </div>\r\n                    \r\n                    <di");
            WriteLiteral(@"v class=""flex-item end section-separator"">
                        <shell-grid-scroll class=""component"" grid-element=""'locationList'"" />
                    </div>
                </div>
            </div>
        </div>

        <div class=""footer"">
            <div class=""footer-toolbar"">
                <button class=""btn btn-navigation""
                        type=""button""
                        data-ng-click=""$ctrl.cancel()"">
                    <span class=""fa-solid fa-arrow-left ssicon ssicon-a_backward""></span> ");
#nullable restore
#line 70 "/Views/QuantityAdjustment/List.cshtml"
                                                                                     // The back button calls $ctrl.cancel() with no other
                                                                                     // condition attached.
                                                                                     Write(Resources.Resources.ServerResources.Cancel);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                </button>
                <div class=""flex-item fill""></div>

                <button class=""btn btn-navigation""
                        type=""button""
                        ng-if=""$ctrl.canFilterLocations""
                        ng-click=""$ctrl.onFilterLocations()"">
                    <span class=""fa-solid fa-filter ssicon ssicon-advanced_filter""></span> ");
#nullable restore
#line 80 "/Views/QuantityAdjustment/List.cshtml"
                                                                                        // Unlike the other labels, this one comes from
                                                                                        // GlobalResources. The button exists only while
                                                                                        // canFilterLocations is truthy.
                                                                                        Write(Resources.Resources.GlobalResources.FilterLocations);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
                </button>

                <button class=""btn btn-navigation""
                        type=""button""
                        ng-disabled=""!$ctrl.selectedIds.length""
                        ng-click=""$ctrl.onStartAdjustment()"">
                    <span class=""fa-solid fa-chevron-right ssicon ssicon-b_forward""></span> ");
#nullable restore
#line 87 "/Views/QuantityAdjustment/List.cshtml"
                                                                                      // Proceed stays disabled until something is
                                                                                      // selected. With selectedIds empty, !0 is true and
                                                                                      // the button is disabled; with two ids, !2 is false
                                                                                      // and it is enabled.
                                                                                      Write(Resources.Resources.ServerResources.Proceed);

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                </button>\r\n\r\n            </div>\r\n        </div>\r\n    </div>\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// RazorInject properties are filled from the request's services when the page is
        /// activated, before ExecuteAsync runs.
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
