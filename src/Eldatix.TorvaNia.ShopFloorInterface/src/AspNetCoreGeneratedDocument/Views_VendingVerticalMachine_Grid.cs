/*
 * Renders the tray location grid page for a vertical vending machine module as one fixed HTML
 * fragment. Every visible caption and button tooltip comes from ShopFloorInterfaceResources. The
 * server adds no per-request data. All dynamic behaviour lives in the client-side controller that
 * the markup binds to as $ctrl, through attributes such as ng-if, ng-disabled and ng-click, which
 * pass through the server as plain text. ExecuteAsync writes the page top to bottom in one pass,
 * alternating raw literal blocks with encoded resource strings, so the order of the calls is the
 * order of the output.
 */
namespace AspNetCoreGeneratedDocument
{
    #line hidden
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Security.Claims;
    using System.Text.Encodings.Web;
    using System.Threading.Tasks;
    using Eldatix.TorvaNia.ShopFloorInterface;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Abstractions;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Routing;
    using Microsoft.AspNetCore.StaticFiles;
    using Microsoft.Extensions.Caching.Memory;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Localization;
    #line 1 "C:\Jenkins_Workspace\Releases\TorvaNia_6_65\ShopFloorInterface\Views\VendingVerticalMachine\Grid.cshtml"
    using ShopFloorInterfaceResources=Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources.ServerResources;
    
    #line default
    #line hidden
    using Eldatix.TorvaNia.ShopFloorInterface.Resources.Resources;
    using Eldatix.TorvaNia;
    #nullable disable

    /// <summary>
    /// These attributes pair the view path with SHA-256 checksums of this view and of the shared
    /// imports file, and record the path as the item's Identifier. CreateNewOnMetadataUpdate asks
    /// the runtime to create a new instance of the type, rather than patch the existing one, when a
    /// hot reload update arrives. The page's model type is object and the page reads no model.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"e03ab94c661a867fa995adb633202d9aad0cdd86f077a7a3de44a5910f756da9", @"/Views/VendingVerticalMachine/Grid.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7a72fac3467d63c76ec6b0b6d668c114ca822a9bdb69e0805eef0b0f52972e0b", @"/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/VendingVerticalMachine/Grid.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_VendingVerticalMachine_Grid : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<object>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Produces the whole body synchronously. There is no await, so warning 1998 is silenced
        /// around the method and the returned task is already complete when it returns.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // WriteLiteral copies the block unencoded. The interpolation
            // {{$ctrl.moduleStore.storageModule.name}} and the cg-busy binding on
            // $ctrl.resourcePromise therefore reach the browser intact and are resolved there, not
            // on the server.
            WriteLiteral("\r\n<section name=\"trayGrid\"\r\n         cg-busy=\"[$ctrl.resourcePromise]\"\r\n         class=\"module-page form-horizontal\">\r\n\r\n    <div class=\"flex-panel coldir tray-container\">\r\n        <div class=\"flex-panel coldir fill module-page-box\">\r\n            <div class=\"module-page-header\">\r\n                <div class=\"page-label text-truncate\">\r\n                    <span>");
            // Write HTML-encodes the resource text, so a translated caption containing < or & is
            // shown as text instead of becoming markup.
            Write(ShopFloorInterfaceResources.ManageLocations);
            // shelf-nav exists only when shelfCount is greater than 1; with zero or one shelf it
            // is never created and onShelfChange cannot fire. The tray receives locations, margin,
            // selection and zoom state from the controller and reports back through the named
            // callback arguments location, level and origin. Everything inside the ng-if on
            // currentLocation is dropped while no location is current.
            WriteLiteral("</span>\r\n                    <span class=\"sub-label\">{{$ctrl.moduleStore.storageModule.name}}</span>\r\n                </div>\r\n            </div>\r\n\r\n            <shelf-nav class=\"component\" \r\n                    change=\"$ctrl.onShelfChange(shelfNumber, isGridLayout)\"\r\n                    ng-if=\"$ctrl.moduleStore.storageModule.shelfCount > 1\"></shelf-nav>\r\n\r\n            <div class=\"flex-item fill\">\r\n                <tray class=\"component flex-item-content\"\r\n                    locations=\"$ctrl.visibleLocations\"\r\n                    margin=\"$ctrl.margin\"\r\n                    selected=\"$ctrl.selectedLocation\"\r\n                    zoom-origin=\"$ctrl.moduleStore.zoomOrigin\"\r\n                    zoom-level=\"$ctrl.moduleStore.zoomLevel\"\r\n                    zoom-change=\"$ctrl.onZoomChange(level, origin)\"\r\n                    click=\"$ctrl.onClick(location)\">\r\n                </tray>\r\n            </div>\r\n            <div class=\"tray-detail-container\">\r\n                <div ng-if=\"$ctrl.currentLocation != null\">\r\n                    <div class=\"section-separator\">\r\n                        <button class=\"btn no-decore btn-default btn-icon\"\r\n                                id=\"btnSplit\"");
            // Opens a title attribute; the last argument, 1, declares that exactly one value
            // follows before EndWriteAttribute. With a single value the library leaves the whole
            // attribute out if that value is null or false, so a missing resource string removes
            // the tooltip instead of writing an empty title.
            BeginWriteAttribute("title", "\r\n                                title=\"", 1654, "\"", 1725, 1);
#nullable restore
#line 29 "C:\Jenkins_Workspace\Releases\TorvaNia_6_65\ShopFloorInterface\Views\VendingVerticalMachine\Grid.cshtml"
// isLiteral is false, so the resource string is HTML-encoded inside the quotes. The same resource
// is written again below as the visible label text.
WriteAttributeValue("", 1695, ShopFloorInterfaceResources.SplitLocation, 1695, 30, false);

#line default
#line hidden
#nullable disable
            // Writes the closing quote. It must follow the one declared value before any other
            // write to the page.
            EndWriteAttribute();
            // The Split button is always rendered inside the current-location block but stays
            // disabled until the controller sets isSplitEnabled to a truthy value.
            WriteLiteral(@"
                                disable-focus
                                type=""button""
                                ng-disabled=""!$ctrl.isSplitEnabled""
                                ng-click=""$ctrl.onSplit()"">
                            <span class=""fa-solid fa-table-cells-large ssicon ssicon-th""></span>
                        </button>
                        <label class=""pl-1 control-label"" for=""btnSplit"">");
            Write(ShopFloorInterfaceResources.SplitLocation);
            WriteLiteral("</span>\r\n                    </div> \r\n                    <div class=\"section-separator\">\r\n                        <button class=\"btn no-decore btn-default btn-icon\"\r\n                                id=\"btnMergeRight\"");
            // Same single-value title pattern as the Split button, here carrying the merge-right
            // tooltip.
            BeginWriteAttribute("title", "\r\n                                title=\"", 2405, "\"", 2481, 1);
#nullable restore
#line 38 "C:\Jenkins_Workspace\Releases\TorvaNia_6_65\ShopFloorInterface\Views\VendingVerticalMachine\Grid.cshtml"
WriteAttributeValue("", 2446, ShopFloorInterfaceResources.MergeLocationRight, 2446, 35, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Merge right and merge down use the same icon. They differ only in id, in the
            // enabling flag (isMergeRightEnabled versus isMergeDownEnabled) and in the handler
            // they call.
            WriteLiteral(@"
                                disable-focus
                                type=""button""
                                ng-disabled=""!$ctrl.isMergeRightEnabled""
                                ng-click=""$ctrl.onMergeRight()"">
                            <span class=""fa-solid fa-down-left-and-up-right-to-center ssicon ssicon-collapse""></span>
                        </button>
                        <label class=""pl-1 control-label"" for=""btnMergeRight"">");
            Write(ShopFloorInterfaceResources.MergeLocationRight);
            WriteLiteral("</span>\r\n                    </div>\r\n                    <div class=\"section-separator\">\r\n                        <button class=\"btn no-decore btn-default btn-icon\"\r\n                                id=\"btnMergeDown\"");
            BeginWriteAttribute("title", "\r\n                                title=\"", 3200, "\"", 3275, 1);
#nullable restore
#line 47 "C:\Jenkins_Workspace\Releases\TorvaNia_6_65\ShopFloorInterface\Views\VendingVerticalMachine\Grid.cshtml"
WriteAttributeValue("", 3241, ShopFloorInterfaceResources.MergeLocationDown, 3241, 34, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(@"
                                disable-focus
                                type=""button""
                                ng-disabled=""!$ctrl.isMergeDownEnabled""
                                ng-click=""$ctrl.onMergeDown()"">
                            <span class=""fa-solid fa-down-left-and-up-right-to-center ssicon ssicon-collapse""></span>
                        </button>
                        <label class=""pl-1 control-label"" for=""btnMergeDown"">");
            Write(ShopFloorInterfaceResources.MergeLocationDown);
            // This literal closes the ng-if block on currentLocation. Clear and Set tray margins
            // below are therefore shown even when no location is selected, and neither has an
            // ng-disabled guard.
            WriteLiteral("</span>\r\n                    </div>                                           \r\n                </div>\r\n\r\n                <div class=\"section-separator\">\r\n                    <button class=\"btn no-decore btn-default btn-icon\"\r\n                            id=\"btnClear\"");
            BeginWriteAttribute("title", "\r\n                            title=\"", 4043, "\"", 4111, 1);
#nullable restore
#line 57 "C:\Jenkins_Workspace\Releases\TorvaNia_6_65\ShopFloorInterface\Views\VendingVerticalMachine\Grid.cshtml"
WriteAttributeValue("", 4080, ShopFloorInterfaceResources.ClearLocations, 4080, 31, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Handler names such as onClear are looked up on $ctrl in the browser. Renaming one
            // here only works if the controller method is renamed to match.
            WriteLiteral(@"
                            disable-focus
                            type=""button""
                            ng-click=""$ctrl.onClear()"">
                        <span class=""fa-solid fa-trash-can ssicon ssicon-trash""></span>
                    </button>
                    <label class=""pl-1 control-label"" for=""btnClear"">");
            Write(ShopFloorInterfaceResources.ClearLocations);
            WriteLiteral("</span>\r\n                </div>\r\n\r\n                <div class=\"section-separator\">\r\n                    <button class=\"btn no-decore btn-default btn-icon\"\r\n                            id=\"btnSetTrayMargins\"");
            BeginWriteAttribute("title", "\r\n                            title=\"", 4683, "\"", 4751, 1);
#nullable restore
#line 67 "C:\Jenkins_Workspace\Releases\TorvaNia_6_65\ShopFloorInterface\Views\VendingVerticalMachine\Grid.cshtml"
WriteAttributeValue("", 4720, ShopFloorInterfaceResources.SetTrayMargins, 4720, 31, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(@"
                            disable-focus
                            type=""button""
                            ng-click=""$ctrl.onSetTrayMargin()"">
                        <span class=""fa fa-ruler-combined ssicon ssicon-rulers""></span>
                    </button>
                    <label class=""pl-1 control-label"" for=""btnSetTrayMargins"">");
            Write(ShopFloorInterfaceResources.SetTrayMargins);
            // The footer sits outside the detail panel, so Cancel is always present. It uses
            // data-ng-click, the data-prefixed spelling that AngularJS treats the same as
            // ng-click.
            WriteLiteral("</span>\r\n                </div> \r\n\r\n            </div>\r\n        </div>\r\n\r\n        <div class=\"footer\">\r\n            <div class=\"footer-toolbar\">\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        data-ng-click=\"$ctrl.cancel()\">\r\n                    <span class=\"fa-solid fa-xmark ssicon ssicon-cancellation\"></span> ");
            Write(ShopFloorInterfaceResources.Cancel);
            // Set tray layout appears only while $ctrl.hasShelves is truthy, unlike Save, which
            // has no condition.
            WriteLiteral("\r\n                </button>\r\n                <div class=\"flex-item fill\"></div>\r\n\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        ng-if=\"$ctrl.hasShelves\"\r\n                        ng-click=\"$ctrl.onSelectLayout()\">\r\n                    <span class=\"fa-solid fa-sliders ssicon ssicon-sliders\"></span> ");
            Write(ShopFloorInterfaceResources.SetTrayLayout);
            WriteLiteral("\r\n                </button>\r\n\r\n                <button class=\"btn btn-navigation\"\r\n                        type=\"button\"\r\n                        ng-click=\"$ctrl.save()\">\r\n                    <span class=\"fa-solid fa-floppy-disk ssicon ssicon-save\"></span> ");
            Write(ShopFloorInterfaceResources.Save);
            // Closes the section element opened by the first literal, so the fragment is balanced
            // at its outer level.
            WriteLiteral("\r\n                </button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</section>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// RazorInject properties are assigned by the framework when it activates the page, before
        /// ExecuteAsync runs. The private setters keep the page itself from replacing them.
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
